using TalreRia.Enums;
using System.Collections.Generic;

namespace TalreRia.Interfaces
{
    /// <summary>
    /// webApi interfaces
    /// </summary>
    public interface ICCWebApiManager
    {
        /// <summary>
        /// Get Full ModelList (SupportedOS.win11)
        /// </summary>
        /// <returns></returns>
        List<string> GetModelList();

        /// <summary>
        /// Get Full ModelDetail
        /// </summary>
        /// <returns></returns>
        List<ModelDetailResponse> GetModelDetail();

        /// <summary>
        /// Get BIOSConfig Supported ModelDetail
        /// </summary>
        /// <returns></returns>
        List<ModelDetailResponse> GetBIOSConfigupportedModelDetail();

        /// <summary>
        /// Get DriverDetailResponses
        /// </summary>
        /// <param name="os">SupportedOS</param>
        /// <param name="model">Model</param>
        /// <param name="category">if category is null, get all driver's data </param>
        /// <returns></returns>
        List<DriverDetailResponse> GetDriverDetailResponses(SupportedOS os, string model, List<DriverCategory> category);

        /// <summary>
        /// Get DriverDetailResponses Category Count
        /// </summary>
        /// <param name="os">SupportedOS</param>
        /// <param name="model">Model</param>
        /// <returns></returns>
        Dictionary<DriverCategory, int> GetDriverCategoryCount(SupportedOS os, string model);

        /// <summary>
        /// Get Supported OS by Model
        /// </summary>
        /// <param name="model">Model</param>
        /// <returns></returns>
        Dictionary<SupportedOS, bool> GetSupportedOS(string model);

        /// <summary>
        /// Get BiosDetailResponses
        /// </summary>
        /// <param name="model">Model</param>
        /// <returns></returns>
        BiosDetailResponse GetBiosUpdateDetailResponses(string model);

        /// <summary>
        /// Get Default Bios Setting File
        /// </summary>
        /// <param name="model">Model</param>
        /// <returns></returns>
        string GetDefaultBiosSettingFile(string model);
    }
}
