// The programs keep process-wide state (environment settings, GlobalVariable, the in-memory SCCM site),
// so the test classes run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
