/*
 * Stands in for ICCWebApiManager with canned model, OS, driver and BIOS data, ignoring every
 * argument it receives. The list, dictionary and response methods build a new object on each call,
 * so callers may modify a result without affecting later calls, and the methods share no state.
 * Five methods block the calling thread with Thread.Sleep, for one or three seconds, before
 * returning.
 */
using TalreRia;
using TalreRia.Interfaces;
using System;
using System.Collections.Generic;
using System.Threading;
using TalreRia.Enums;

namespace BrameBex.Fake
{
    public class FakeCCWebApiManager: ICCWebApiManager
    {
        public List<DriverDetailResponse> GetDriverDetailResponses(SupportedOS os, string model, List<DriverCategory> category)
        {
            List<DriverDetailResponse> resoponses = new List<DriverDetailResponse>();

            // Only Link is assigned on these three responses, so their other properties keep
            // default values; the first and third get the same link.
            var chipset = new DriverDetailResponse();
            var me = new DriverDetailResponse();
            var rapid = new DriverDetailResponse();

            chipset.Link = "https://downloads.example/drivers/sccm/iSST_CC_Intel_C_V10.29.00.7767Sub1_29613_b002a2dd.zip";
            me.Link = "https://downloads.example/drivers/sccm/MEI_Corporate_CC_Intel_C_V2220.3.1.0_29610_f962fd7e.zip"; 
            rapid.Link = "https://downloads.example/drivers/sccm/iSST_CC_Intel_C_V10.29.00.7767Sub1_29613_b002a2dd.zip";

            resoponses.Add(chipset);
            resoponses.Add(me);
            resoponses.Add(rapid);

            return resoponses;
        }
                

        /// <summary>
        /// Returns three fixed strings whatever the OS, model or categories; the third differs from
        /// the third link in GetDriverDetailResponses.
        /// </summary>
        public List<string> GetDriverDownloadLink(SupportedOS os, string model, List<DriverCategory> category)
        {
            return new List<string>()
            {
                "https://downloads.example/drivers/sccm/iSST_CC_Intel_C_V10.29.00.7767Sub1_29613_b002a2dd.zip",
                "https://downloads.example/drivers/sccm/MEI_Corporate_CC_Intel_C_V2220.3.1.0_29610_f962fd7e.zip",
                "https://downloads.example/drivers/sccm/Audio_CC_Realtek_C_V6.0.9394.1_29614_91f33805.zip"
            };
        }

        /// <summary>
        /// These three names match the three Notebook entries returned by GetModelDetail.
        /// </summary>
        public List<string> GetModelList()
        {
            return new List<string>()
            {
                "B9403CBA",
                "B9403CVA",
                "B1402CGA"
            };
        }

        public List<ModelDetailResponse> GetModelDetail()
        {
            // Blocks the caller for three seconds, so a caller on a UI thread stays unresponsive
            // for that time.
            Thread.Sleep(3000);
            // Seven entries: three Notebook, three Desktop and one AllInOnePcs.
            return new List<ModelDetailResponse>()
            {                
                new ModelDetailResponse() { Name = "B9403CBA", Category = ModelCategory.Notebook },
                new ModelDetailResponse() { Name = "B9403CVA", Category = ModelCategory.Notebook },
                new ModelDetailResponse() { Name = "B1402CGA", Category = ModelCategory.Notebook },
                new ModelDetailResponse() { Name = "AAAAAAAA", Category = ModelCategory.Desktop },
                new ModelDetailResponse() { Name = "BBBBBBBB", Category = ModelCategory.Desktop },
                new ModelDetailResponse() { Name = "CCCCCCC",  Category = ModelCategory.Desktop },
                new ModelDetailResponse() { Name = "TestModel1",  Category = ModelCategory.AllInOnePcs }
            };
        }

        public Dictionary<SupportedOS, bool> GetSupportedOS(string model)
        {
            Thread.Sleep(3000);
            // Only Windows_10 maps to true, so a consumer filtering on the value finds one
            // supported OS.
            return new Dictionary<SupportedOS, bool>() {
                { SupportedOS.Windows_10, true },
                { SupportedOS.Windows_11, false }
            };
        }

        public Dictionary<DriverCategory, int> GetDriverCategoryCount(SupportedOS os, string model)
        {
            Thread.Sleep(3000);
            // Counts 3, 5 and 1 for three categories only; any other category has no key, so
            // reading it through the indexer throws KeyNotFoundException.
            return new Dictionary<DriverCategory, int>()
            {
                { DriverCategory.Chipset, 3 },
                { DriverCategory.Networking, 5 },
                { DriverCategory.Pointing_Device, 1 },
            };
        }

        public BiosDetailResponse GetBiosUpdateDetailResponses(string model)
        {
            Thread.Sleep(1000);
            // Release_date is this fixed date rendered with the yyyy-MM-dd pattern, giving a
            // ten-character year-month-day string.
            DateTime date = new DateTime(2023, 10,01);
            return new BiosDetailResponse()
            {
                Link = "https://downloads.example/drivers/sccm/iSST_CC_Intel_C_V10.29.00.7767Sub1_29613_b002a2dd.zip",
                Version = "311",
                Release_date = date.ToString("yyyy-MM-dd"),
            };
        }

        public string GetDefaultBiosSettingFile(string model)
        {
            return "";
        }

        public List<ModelDetailResponse> GetBIOSConfigupportedModelDetail()
        {
            Thread.Sleep(3000);
            // Same seven names and categories as GetModelDetail after the same three-second block,
            // but as a separate list instance.
            return new List<ModelDetailResponse>()
            {
                new ModelDetailResponse() { Name = "B9403CBA", Category = ModelCategory.Notebook },
                new ModelDetailResponse() { Name = "B9403CVA", Category = ModelCategory.Notebook },
                new ModelDetailResponse() { Name = "B1402CGA", Category = ModelCategory.Notebook },
                new ModelDetailResponse() { Name = "AAAAAAAA", Category = ModelCategory.Desktop },
                new ModelDetailResponse() { Name = "BBBBBBBB", Category = ModelCategory.Desktop },
                new ModelDetailResponse() { Name = "CCCCCCC",  Category = ModelCategory.Desktop },
                new ModelDetailResponse() { Name = "TestModel1",  Category = ModelCategory.AllInOnePcs }
            };
        }
    }
}
