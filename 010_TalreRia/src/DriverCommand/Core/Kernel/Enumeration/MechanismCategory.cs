namespace DriverCommand.Core.Kernel.Enumeration
{
    /// <summary>
    /// The Mechanism Category
    /// </summary>
    public enum MechanismCategory
    {
        reg_key,
        hw_id,
        inf
    }

    /// <summary>
    /// The Driver severity
    /// </summary>
    public enum DriverSeverity
    {
        HIGH,
        MEDIUM,
        LOW
    }
}
