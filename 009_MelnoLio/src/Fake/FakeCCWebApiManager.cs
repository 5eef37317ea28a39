/*
 * Implements ICCWebApiManager with hard-coded driver, OS, model and BIOS data, and every method
 * ignores its arguments. Most methods build a new collection on each call, so callers may change
 * results without affecting later calls. GetSupportedOS, GetDriverCategoryCount, GetModelList,
 * GetModelDetail and GetBIOSConfigupportedModelDetail first block the calling thread for three
 * seconds. No state is shared between methods.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;
using TalreRia;
using TalreRia.Enums;
using TalreRia.Interfaces;

namespace MelnoLio.Fake
{
    public class FakeCCWebApiManager:ICCWebApiManager
    {
        /// <summary>
        /// Returns three responses whatever the OS, model and categories are; the first and third
        /// carry the same link, so a caller gets that entry twice.
        /// </summary>
        public List<DriverDetailResponse> GetDriverDetailResponses(SupportedOS os, string model, List<DriverCategory> category)
        {
            List<DriverDetailResponse> result = new List<DriverDetailResponse>();
            DriverDetailResponse response1 = new DriverDetailResponse()
            {
                Link = "https://downloads.example/drivers/sccm/iSST_CC_Intel_C_V10.29.00.7767Sub1_29613_b002a2dd.zip"
            };
            
            DriverDetailResponse response2 = new DriverDetailResponse()
            {
                Link = "https://downloads.example/drivers/sccm/MEI_Corporate_CC_Intel_C_V2220.3.1.0_29610_f962fd7e.zip"
            };
            
            DriverDetailResponse response3 = new DriverDetailResponse()
            {
                Link = "https://downloads.example/drivers/sccm/iSST_CC_Intel_C_V10.29.00.7767Sub1_29613_b002a2dd.zip"
            };
            result.Add(response1);
            result.Add(response2);
            result.Add(response3);
            return result;
        }

        public Dictionary<SupportedOS, bool> GetSupportedOS(string model)
        {
            // Thread.Sleep blocks the calling thread itself; if called on a UI thread, that thread
            // stops responding for the full three seconds.
            Thread.Sleep(3000);
            // Only Windows 10 (true) and Windows 11 (false) are keys, so indexing with any other
            // SupportedOS value throws KeyNotFoundException.
            return new Dictionary<SupportedOS, bool>()
            {
                [SupportedOS.Windows_10]= true,
                [SupportedOS.Windows_11] = false
            };
        }
        
        public Dictionary<DriverCategory, int> GetDriverCategoryCount(SupportedOS os, string model)
        {
            Thread.Sleep(3000);
            // Only three categories are keys, totalling 3 + 5 + 1 = 9 drivers; other categories
            // are absent rather than zero, so lookups need TryGetValue or ContainsKey.
            return new Dictionary<DriverCategory, int>()
            {
                [DriverCategory.Audio] = 3,
                [DriverCategory.Card_Reader] = 5,
                [DriverCategory.Networking] = 1,
            };
        }

        public List<string> GetDriverDownloadLink(SupportedOS os, string model, List<DriverCategory> category)
        {
            // Three distinct links are returned for any category list, including an empty or null
            // one.
            return new List<string>()
            {
                "https://downloads.example/drivers/sccm/iSST_CC_Intel_C_V10.29.00.7767Sub1_29613_b002a2dd.zip",
                "https://downloads.example/drivers/sccm/MEI_Corporate_CC_Intel_C_V2220.3.1.0_29610_f962fd7e.zip",
                "https://downloads.example/drivers/sccm/Audio_CC_Realtek_C_V6.0.9394.1_29614_91f33805.zip"
            };
        }

        public List<string> GetModelList()
        {
            Thread.Sleep(3000);
            // Nine names, two more than GetModelDetail returns: DDDDDDDD and TestModel2 appear
            // here but have no detail entry, so a lookup from this list into the details can come
            // back empty.
            return new List<string>()
            {
                "B9403CBA",
                "B9403CVA",
                "B1402CGA",
                "AAAAAAAA",
                "BBBBBBBB",
                "CCCCCCC",
                "DDDDDDDD",
                "TestModel1",
                "TestModel2"
            };
        }
        
        public List<ModelDetailResponse> GetModelDetail()
        {
            Thread.Sleep(3000);
            // Seven entries: three Notebook, three Desktop and one AllInOnePcs.
            return new List<ModelDetailResponse>()
            {
                new ModelDetailResponse()
                {
                    Name = "B9403CBA",
                    Category=ModelCategory.Notebook
                },
                new ModelDetailResponse()
                {
                    Name = "B9403CVA",
                    Category=ModelCategory.Notebook
                },
                new ModelDetailResponse()
                {
                    Name = "B1402CGA",
                    Category=ModelCategory.Notebook
                },
                new ModelDetailResponse()
                {
                    Name = "AAAAAAAA",
                    Category=ModelCategory.Desktop
                },
                new ModelDetailResponse()
                {
                    Name = "BBBBBBBB",
                    Category=ModelCategory.Desktop
                },
                new ModelDetailResponse()
                {
                    Name = "CCCCCCC",
                    Category=ModelCategory.Desktop
                },
                new ModelDetailResponse()
                {
                    Name = "TestModel1",
                    Category=ModelCategory.AllInOnePcs
                }
            };
        }

        public BiosDetailResponse GetBiosUpdateDetailResponses(string model)
        {
            // A default-constructed response, so its members hold only whatever defaults the type
            // sets.
            return new BiosDetailResponse();
        }

        public string GetDefaultBiosSettingFile(string model)
        {
            // Builds the path under GlobalVariable.AppFolder without checking that the file
            // exists; the same path is returned for every model.
            return Path.Combine(GlobalVariable.AppFolder, "testplan.json");
        }

        public List<ModelDetailResponse> GetBIOSConfigupportedModelDetail()
        {
            Thread.Sleep(3000);
            // Same seven name and category pairs as GetModelDetail, but built as a separate list,
            // so a change made to one result does not show up in the other.
            return new List<ModelDetailResponse>()
            {
                new ModelDetailResponse()
                {
                    Name = "B9403CBA",
                    Category=ModelCategory.Notebook
                },
                new ModelDetailResponse()
                {
                    Name = "B9403CVA",
                    Category=ModelCategory.Notebook
                },
                new ModelDetailResponse()
                {
                    Name = "B1402CGA",
                    Category=ModelCategory.Notebook
                },
                new ModelDetailResponse()
                {
                    Name = "AAAAAAAA",
                    Category=ModelCategory.Desktop
                },
                new ModelDetailResponse()
                {
                    Name = "BBBBBBBB",
                    Category=ModelCategory.Desktop
                },
                new ModelDetailResponse()
                {
                    Name = "CCCCCCC",
                    Category=ModelCategory.Desktop
                },
                new ModelDetailResponse()
                {
                    Name = "TestModel1",
                    Category=ModelCategory.AllInOnePcs
                }
            };
        }
    }
}
