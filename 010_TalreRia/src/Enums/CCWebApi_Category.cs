/*
 * Enumerations used with the web API: model categories, driver categories, whether a driver
 * selection is full or custom, and the supported operating systems. Members whose display text
 * cannot be an identifier carry a System.ComponentModel Description attribute with readable text
 * that holds spaces or hyphens.
 */
using TalreRia.Extentions;
using System.ComponentModel;

namespace TalreRia.Enums
{
    /// <summary>
    /// Function: CCWebApi_Category
    /// </summary>
    public enum ModelCategory
    {
        All,
        Notebook,
        Desktop,
        [Description("All-In-One Pcs")]
        AllInOnePcs,
    }

    /// <summary>
    /// Function: CCWebApi_Category
    /// </summary>
    public enum DriverCategory
    {
        Audio,
        [Description("Biometric Authentication")]
        Biometric_Authentication,
        Bluetooth,
        Camera,
        [Description("Card Reader")]
        Card_Reader,
        [Description("Pointing Device")]
        Pointing_Device,
        [Description("Software and Utility")]
        Software_and_Utility,
        USB,
        Graphics,
        Chipset,
        Networking,
    }

    /// <summary>
    /// Function: DriverCategory Selection
    /// </summary>
    public enum DriverCategoryType
    {
        Full,
        Custom
    }

    /// <summary>
    /// Function: The OS to be supported
    /// </summary>
    public enum SupportedOS
    {
        /// <summary>
        /// Windows_11 is declared first, so its underlying value is 0 and Windows_10 is 1.
        /// </summary>
        [Description("Windows 11 (64-bit)")]
        Windows_11,
        [Description("Windows 10 (64-bit)")]
        Windows_10,
    }
}
