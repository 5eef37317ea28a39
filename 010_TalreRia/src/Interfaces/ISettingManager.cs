/*
 * Declares getters that return the folder path for drivers, driver packages, software packages,
 * BIOS updates and BIOS settings.
 */
namespace TalreRia.Interfaces
{
    /// <summary>
    /// SettingManager Implements
    /// </summary>
    public interface ISettingManager
    {
        string GetDriverSourceFolderPath();
        string GetDriverPackageSourceFolderPath();
        string GetSoftwarePackageSourceFolderPath();
        string GetBiosUpdateSourceFolderPath();
        string GetBiosSettingSourceFolderPath();
    }
}
