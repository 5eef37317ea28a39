/*
 * Implements ISystemService by delegating the ARM64 check to SystemHelper.
 */
namespace DalneLia.Win32
{
    /// <inheritdoc />
    public class SystemService : ISystemService
    {
        /// <inheritdoc />
        public bool IsArm64()
        { 
            return SystemHelper.IsArm64();
        }   
    }
}
