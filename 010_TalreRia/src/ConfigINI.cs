/*
 * Holds the section name, the key names and the default values for the tool's settings in
 * config.ini, all as compile-time string constants that the other setting code can read.
 */
namespace TalreRia
{
    /// <summary>
    /// config.ini settings
    /// </summary>
    public static class ConfigINI
    {
        /// <summary>
        /// config.ini settings
        /// </summary>
        public const string SectionTool = "BRIVERIASccmPlugin";
        /// <summary>
        /// Key names inside the SectionTool section, one for the version and one for each kind of
        /// source folder.
        /// </summary>
        public const string KeyVer = "Version";
        public const string KeyDriverSourceFolder = "DriverSourceFolder";
        public const string KeyDriverPackageSourceForder = "DriverPackageSourceForder";
        public const string KeySoftwarePackageSourceForder = "SoftwarePackageSourceForder";
        public const string KeyBiosUpdateSourceFolder = "BiosUpdateSourceFolder";
        public const string KeyBiosSettingSourceFolder = "BiosSettingSourceFolder";

        /// <summary>
        /// Each default pairs with the key of the same suffix. The folder defaults are backslash
        /// paths with no drive or share root, and the version default is the string "6".
        /// </summary>
        public const string valueDefaultVer = "6";
        public const string valueDefaultDriverSourceFolder = @"BriveriaSccmShare\DriverSource";
        public const string valueDefaultDriverPackageSourceForder = @"BriveriaSccmShare\PackageSource";
        public const string valueDefaultSoftwarePackageSourceForder = @"BriveriaSccmShare\SoftwarePackageSource";
        public const string valueDefaultBiosUpdateSourceFolder = @"BriveriaSccmShare\BiosUpdateSource";
        public const string valueDefaultBiosSettingSourceFolder = @"BriveriaSccmShare\BiosSetting";
    }
}
