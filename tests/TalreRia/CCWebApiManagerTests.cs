using System.Collections.Generic;
using System.IO;
using System.Linq;
using TalreRia;
using TalreRia.Enums;
using TalreRia.Managers;
using Xunit;

namespace Security.Tests.TalreRia
{
    // CCWebApiManager against the web catalog stand-in (stubs/CatalogServer, catalog.json).
    [Collection("TalreRia")]
    public class CCWebApiManagerTests
    {
        private readonly CCWebApiManager _manager;

        public CCWebApiManagerTests()
        {
            _manager = TalreRiaTestEnvironment.CatalogClient();
        }

        [Fact]
        public void GetModelList_ReturnsTheCatalogModels()
        {
            Assert.Equal(new[] { "NB 1400", "DT 500", "AIO 240", "TB 100" }, _manager.GetModelList());
        }

        [Fact]
        public void GetModelDetail_MapsGroupsToCategories_OtherGroupsToAll()
        {
            Dictionary<string, ModelCategory> models = _manager.GetModelDetail().ToDictionary(m => m.Name, m => m.Category);

            Assert.Equal(ModelCategory.Notebook, models["NB 1400"]);
            Assert.Equal(ModelCategory.Desktop, models["DT 500"]);
            Assert.Equal(ModelCategory.AllInOnePcs, models["AIO 240"]);
            Assert.Equal(ModelCategory.All, models["TB 100"]);
        }

        [Fact]
        public void GetSupportedOS_MarksTheModelsSystems()
        {
            Dictionary<SupportedOS, bool> os = _manager.GetSupportedOS("DT 500");

            Assert.True(os[SupportedOS.Windows_10]);
            Assert.False(os[SupportedOS.Windows_11]);
        }

        [Fact]
        public void GetDriverCategoryCount_FlagsEveryCategoryWithDrivers()
        {
            Dictionary<DriverCategory, int> count = _manager.GetDriverCategoryCount(SupportedOS.Windows_11, "NB 1400");

            DriverCategory[] withDrivers = { DriverCategory.Audio, DriverCategory.Bluetooth, DriverCategory.Card_Reader, DriverCategory.Software_and_Utility };
            Assert.Equal(11, count.Count);
            Assert.All(count, pair => Assert.Equal(withDrivers.Contains(pair.Key) ? 1 : 0, pair.Value));
        }

        [Fact]
        public void GetDriverDetailResponses_GivesTheLatestDriversOfTheChosenCategories()
        {
            List<DriverDetailResponse> drivers = _manager.GetDriverDetailResponses(SupportedOS.Windows_11, "NB 1400",
                new List<DriverCategory> { DriverCategory.Audio, DriverCategory.Card_Reader, DriverCategory.USB });

            Assert.Equal(new[] { "NB1400_Audio_602.zip", "NB1400_CardReader_1003.zip" }, drivers.Select(d => Path.GetFileName(d.Link)));
            Assert.Equal(new[] { "Sound Co", "Reader Co" }, drivers.Select(d => d.Vendor));
            Assert.All(drivers, d => Assert.StartsWith(TalreRiaTestEnvironment.Catalog.BaseUrl, d.Link));
        }

        [Fact]
        public void GetBiosUpdateDetailResponses_TakesTheTypeOneFileOfTheLatestBios()
        {
            BiosDetailResponse bios = _manager.GetBiosUpdateDetailResponses("NB 1400");

            Assert.Equal("311", bios.Version);
            Assert.Equal("2024-03-05 10:20", bios.Release_date);
            Assert.EndsWith("/NB1400_311.bin", bios.Link);
            Assert.Null(_manager.GetBiosUpdateDetailResponses("AIO 240").Link);
        }

        [Fact]
        public void GetBIOSConfigupportedModelDetail_ListsTheModelsWithSettingsByChassis()
        {
            Dictionary<string, ModelCategory> models = _manager.GetBIOSConfigupportedModelDetail().ToDictionary(m => m.Name, m => m.Category);

            Assert.Equal(3, models.Count);
            Assert.Equal(ModelCategory.Notebook, models["NB 1400"]);
            Assert.Equal(ModelCategory.Desktop, models["DT 500"]);
            Assert.Equal(ModelCategory.AllInOnePcs, models["AIO 240"]);
        }

        [Fact]
        public void GetDefaultBiosSettingFile_SavesTheModelsSettingsInAppData()
        {
            string path = _manager.GetDefaultBiosSettingFile("nb 14");

            Assert.Equal(Path.Combine(GlobalVariable.AppDataFolder, "wcts.json"), path);
            Assert.Contains("Wake on LAN", File.ReadAllText(path));
        }
    }
}
