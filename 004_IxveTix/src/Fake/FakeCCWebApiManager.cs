using TalreRia;
using TalreRia.Enums;
using TalreRia.Interfaces;
using System.Collections.Generic;
using System.Threading;

namespace IxveTix.Fake
{
    public class FakeCCWebApiManager : ICCWebApiManager
    {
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

        public Dictionary<SupportedOS, bool> GetSupportedOS(string model)
        {
            Thread.Sleep(3000);
            return new Dictionary<TalreRia.Enums.SupportedOS, bool>()
            {
                {TalreRia.Enums.SupportedOS.Win10 ,true},{TalreRia.Enums.SupportedOS.Win11 ,false}
            };
        }

        public Dictionary<DriverCategory, int> GetDriverCategoryCount(SupportedOS os, string model)
        {
            Thread.Sleep(3000);
            return new Dictionary<TalreRia.Enums.DriverCategory, int>()
            {
                {TalreRia.Enums.DriverCategory.BIOS ,3 },{TalreRia.Enums.DriverCategory.Wireless ,5 },
                {TalreRia.Enums.DriverCategory.BRIVERIAAppSoftware ,1 }
            };
        }

        public List<string> GetDriverDownloadLink(SupportedOS os, string model, List<DriverCategory> category)
        {
            return new List<string>
            {
                @"https://downloads.example/drivers/sccm/iSST_CC_Intel_C_V10.29.00.7767Sub1_29613_b002a2dd.zip",
                @"https://downloads.example/drivers/sccm/MEI_Corporate_CC_Intel_C_V2220.3.1.0_29610_f962fd7e.zip",
                @"https://downloads.example/drivers/sccm/Audio_CC_Realtek_C_V6.0.9394.1_29614_91f33805.zip",
            };
        }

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
        public List<ModelDetailResponse> GetModelDetail()
        {
            Thread.Sleep(3000);
            return new List<ModelDetailResponse>()
            {
                new ModelDetailResponse()
                {
                    Name = "B9403CBA" ,
                    Category = ModelCategory.Brand1,
                },
                new ModelDetailResponse()
                {
                    Name = "B9403CVA" ,
                    Category = ModelCategory.Brand1,
                },
                new ModelDetailResponse()
                {
                    Name = "B1402CGA" ,
                    Category = ModelCategory.Brand1,
                },
                new ModelDetailResponse()
                {
                    Name = "AAAAAAAA" ,
                    Category = ModelCategory.Brand2,
                },
                new ModelDetailResponse()
                {
                    Name = "BBBBBBBB" ,
                    Category = ModelCategory.Brand2,
                },
                new ModelDetailResponse()
                {
                    Name = "CCCCCCC" ,
                    Category = ModelCategory.Brand2,
                },
                new ModelDetailResponse()
                {
                    Name = "TestModel1" ,
                    Category = ModelCategory.Brand3,
                },
            };
        }
        public BiosDetailResponse GetBiosUpdateDetailResponses(string model)
        {
            return new BiosDetailResponse();
        }
        public string GetDefaultBiosSettingFile(string model)
        {
            return "";
        }
        public List<ModelDetailResponse> GetBIOSConfigupportedModelDetail()
        {
            Thread.Sleep(3000);
            return new List<ModelDetailResponse>()
            {
                new ModelDetailResponse()
                {
                    Name = "B9403CBA" ,
                    Category = ModelCategory.Brand1,
                },
                new ModelDetailResponse()
                {
                    Name = "B9403CVA" ,
                    Category = ModelCategory.Brand1,
                },
                new ModelDetailResponse()
                {
                    Name = "B1402CGA" ,
                    Category = ModelCategory.Brand1,
                },
                new ModelDetailResponse()
                {
                    Name = "AAAAAAAA" ,
                    Category = ModelCategory.Brand2,
                },
                new ModelDetailResponse()
                {
                    Name = "BBBBBBBB" ,
                    Category = ModelCategory.Brand2,
                },
                new ModelDetailResponse()
                {
                    Name = "CCCCCCC" ,
                    Category = ModelCategory.Brand2,
                },
                new ModelDetailResponse()
                {
                    Name = "TestModel1" ,
                    Category = ModelCategory.Brand3,
                },
            };
        }
    }
}
