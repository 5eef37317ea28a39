/*
 * Lists three states of a generating process: in progress, failed and complete.
 */
namespace ValneTo.Enumeration
{
    public enum GeneratingStatus
    {
        Generating,
        GeneratingFailed,
		GeneratingComplete
	}
}
