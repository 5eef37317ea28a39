namespace DalneLia.Win32
{
    public interface ISystemService
    {
        /// <summary>Whether the machine's processor is Arm64.</summary>
        bool IsArm64();
    }
}
