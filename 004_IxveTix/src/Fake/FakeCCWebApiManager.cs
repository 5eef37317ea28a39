/*
 * Implements ICCWebApiManager with hard-coded results. Every method ignores its arguments and
 * builds a new result on each call, so no state is shared between calls or callers.
 * GetSupportedOS, GetDriverCategoryCount, GetModelList, GetModelDetail and
 * GetBIOSConfigupportedModelDetail block the calling thread for three seconds before they return.
 * If they are called on a UI thread, that thread stalls for that long.
 */
using TalreRia;
using TalreRia.Enums;
using TalreRia.Interfaces;
using System.Collections.Generic;
using System.Threading;

namespace IxveTix.Fake
{
    public class FakeCCWebApiManager : ICCWebApiManager
    {
        /// <summary>
        /// Returns three responses with only Link set. The first and third carry the same link, so
        /// a caller that deduplicates by link ends up with two downloads, not three.
        /// </summary>
        public List<TalreRia.DriverDetailResponse> GetDriverDetailResponses(SupportedOS os, string model, List<DriverCategory> category)
        {
            List<TalreRia.DriverDetailResponse> resultList = new List<TalreRia.DriverDetailResponse>();
            TalreRia.DriverDetailResponse newDriver = new TalreRia.DriverDetailResponse();
            newDriver.Link = @"https://downloads.example/drivers/sccm/iSST_CC_Intel_C_V10.29.00.7767Sub1_29613_b002a2dd.zip";
            resultList.Add(newDriver);

            TalreRia.DriverDetailResponse newDriver1 = new TalreRia.DriverDetailResponse();
            newDriver1.Link = @"https://downloads.example/drivers/sccm/MEI_Corporate_CC_Intel_C_V2220.3.1.0_29610_f962fd7e.zip";
            resultList.Add(newDriver1);

            TalreRia.DriverDetailResponse newDriver2 = new TalreRia.DriverDetailResponse();
            newDriver2.Link = @"https://downloads.example/drivers/sccm/iSST_CC_Intel_C_V10.29.00.7767Sub1_29613_b002a2dd.zip";
            resultList.Add(newDriver2);

            return resultList;
        }

        /// <summary>
        /// For any model, reports Windows_10 as supported and Windows_11 as not, after a
        /// three-second block. No other SupportedOS value is a key, so reading one through the
        /// indexer throws KeyNotFoundException.
        /// </summary>
        public Dictionary<SupportedOS, bool> GetSupportedOS(string model)
        {
            Thread.Sleep(3000);
            return new Dictionary<TalreRia.Enums.SupportedOS, bool>()
            {
                {TalreRia.Enums.SupportedOS.Windows_10 ,true},{TalreRia.Enums.SupportedOS.Windows_11 ,false}
            };
        }

        /// <summary>
        /// For any OS and model, returns counts Chipset 3, Networking 5 and Software_and_Utility 1.
        /// Other categories are missing keys, not zero entries.
        /// </summary>
        public Dictionary<DriverCategory, int> GetDriverCategoryCount(SupportedOS os, string model)
        {
            Thread.Sleep(3000);
            return new Dictionary<TalreRia.Enums.DriverCategory, int>()
            {
                {TalreRia.Enums.DriverCategory.Chipset ,3 },{TalreRia.Enums.DriverCategory.Networking ,5 },
                {TalreRia.Enums.DriverCategory.Software_and_Utility ,1 }
            };
        }

        /// <summary>
        /// Returns three distinct links whatever the inputs. Unlike GetDriverDetailResponses, no
        /// link repeats here, and two of the three match links found there.
        /// </summary>
        public List<string> GetDriverDownloadLink(SupportedOS os, string model, List<DriverCategory> category)
        {
            return new List<string>
            {
                @"https://downloads.example/drivers/sccm/iSST_CC_Intel_C_V10.29.00.7767Sub1_29613_b002a2dd.zip",
                @"https://downloads.example/drivers/sccm/MEI_Corporate_CC_Intel_C_V2220.3.1.0_29610_f962fd7e.zip",
                @"https://downloads.example/drivers/sccm/Audio_CC_Realtek_C_V6.0.9394.1_29614_91f33805.zip",
            };
        }

        /// <summary>
        /// Returns nine names after a three-second block. DDDDDDDD and TestModel2 have no entry in
        /// GetModelDetail, so a join of the two lists by name finds no category for them.
        /// </summary>
        public List<string> GetModelList()
        {
            Thread.Sleep(3000);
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
                "TestModel2",
            };
        }
        /// <summary>
        /// Returns seven name and category pairs, using names from GetModelList: three Notebook,
        /// three Desktop and one AllInOnePcs.
        /// </summary>
        public List<ModelDetailResponse> GetModelDetail()
        {
            Thread.Sleep(3000);
            return new List<ModelDetailResponse>()
            {
                new ModelDetailResponse()
                {
                    Name = "B9403CBA" ,
                    Category = ModelCategory.Notebook,
                },
                new ModelDetailResponse()
                {
                    Name = "B9403CVA" ,
                    Category = ModelCategory.Notebook,
                },
                new ModelDetailResponse()
                {
                    Name = "B1402CGA" ,
                    Category = ModelCategory.Notebook,
                },
                new ModelDetailResponse()
                {
                    Name = "AAAAAAAA" ,
                    Category = ModelCategory.Desktop,
                },
                new ModelDetailResponse()
                {
                    Name = "BBBBBBBB" ,
                    Category = ModelCategory.Desktop,
                },
                new ModelDetailResponse()
                {
                    Name = "CCCCCCC" ,
                    Category = ModelCategory.Desktop,
                },
                new ModelDetailResponse()
                {
                    Name = "TestModel1" ,
                    Category = ModelCategory.AllInOnePcs,
                },
            };
        }
        /// <summary>
        /// Returns a default-constructed BiosDetailResponse with no properties assigned, for any
        /// model.
        /// </summary>
        public BiosDetailResponse GetBiosUpdateDetailResponses(string model)
        {
            return new BiosDetailResponse();
        }
        /// <summary>
        /// Returns an empty string for any model, with no delay.
        /// </summary>
        public string GetDefaultBiosSettingFile(string model)
        {
            return "";
        }
        /// <summary>
        /// Returns the same seven pairs as GetModelDetail, built as a separate list, after the same
        /// three-second block.
        /// </summary>
        public List<ModelDetailResponse> GetBIOSConfigupportedModelDetail()
        {
            Thread.Sleep(3000);
            return new List<ModelDetailResponse>()
            {
                new ModelDetailResponse()
                {
                    Name = "B9403CBA" ,
                    Category = ModelCategory.Notebook,
                },
                new ModelDetailResponse()
                {
                    Name = "B9403CVA" ,
                    Category = ModelCategory.Notebook,
                },
                new ModelDetailResponse()
                {
                    Name = "B1402CGA" ,
                    Category = ModelCategory.Notebook,
                },
                new ModelDetailResponse()
                {
                    Name = "AAAAAAAA" ,
                    Category = ModelCategory.Desktop,
                },
                new ModelDetailResponse()
                {
                    Name = "BBBBBBBB" ,
                    Category = ModelCategory.Desktop,
                },
                new ModelDetailResponse()
                {
                    Name = "CCCCCCC" ,
                    Category = ModelCategory.Desktop,
                },
                new ModelDetailResponse()
                {
                    Name = "TestModel1" ,
                    Category = ModelCategory.AllInOnePcs,
                },
            };
        }
    }
}
