using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using BrameBex.Managers;
using BrameBex.Model;
using BrameBex.ViewModel;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using Newtonsoft.Json.Linq;
using TalreRia;
using TalreRia.Enums;
using TalreRia.Managers;
using Xunit;

namespace Security.Tests.BrameBex
{
    // The jobs of the BIOS-update wizard below its view model (which needs WPF): the catalog and
    // download calls of TalreRia as MainViewModel makes them, then BrameBex's SccmFunctionManager
    // and DeployGroupViewModel over the in-memory site of the SCCM stand-in. Picking a model goes
    // through MainViewModel, whose model list and information touch no WPF type; cancelling a
    // download is TalreRia's work alone, tested in tests/TalreRia.
    public class BiosUpdateTaskSequenceTests : IDisposable
    {
        private static readonly CCWebApiManager _webApi = Security.Tests.TalreRia.TalreRiaTestEnvironment.CatalogClient();
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "bramebex-" + Guid.NewGuid().ToString("N"));
        private readonly string _name = "BIOS-" + Guid.NewGuid().ToString("N").Substring(0, 8);

        public void Dispose()
        {
            if (Directory.Exists(_folder))
            {
                Directory.Delete(_folder, true);
            }
        }

        [Fact]
        public async Task PickModel_ByCategoryAndSearch_ShowsItsLatestBios()
        {
            var vm = new MainViewModel(null, new FakeFileDownloader(), _webApi, null, null);
            await vm.ShowModelList();
            vm.SelectedModelCategory = ModelCategory.Notebook;
            vm.SearchModelText = "1400";
            vm.SelectedModel = Assert.Single(vm.ModelListResult);
            vm.SearchModelText = "500";
            Assert.Empty(vm.ModelListResult);

            await vm.ShowInformation();
            for (int i = 0; i < 50 && !vm.InformationStr.Contains("• Version: 311"); i++)
            {
                await Task.Delay(100);
            }
            Assert.Contains("• Version: 311", vm.InformationStr);
            Assert.Contains("• Release Date: 2024-03-05 10:20", vm.InformationStr);
        }

        [Fact]
        public async Task PickModel_WithNoBiosInTheCatalog_LogsTheCatalogErrorOnce_AndKeepsNextOff()
        {
            var vm = new MainViewModel(null, new FakeFileDownloader(), _webApi, null, null);
            await vm.ShowModelList();
            vm.SearchModelText = "TB 100";
            vm.SelectedModel = Assert.Single(vm.ModelListResult);
            int before = File.ReadAllLines(LogTool.GetCurrLogFile()).Length;

            await vm.ShowInformation();

            Assert.Single(File.ReadAllLines(LogTool.GetCurrLogFile()).Skip(before), l => l.Contains("[ShowInformation]") && l.Contains("404"));
            Assert.False(vm.IsCanInformationNext);
        }

        [Fact]
        public void CreateNew_DownloadsTheBiosAndWritesTheUpdateSteps()
        {
            BiosUpdateInfo info = DownloadBios("NB 1400", out string file);
            string source = Path.Combine(_folder, _name + "_20240101000000");

            Assert.True(new SccmFunctionManager().CreateCapsuleupdateTaskSequence(_name, "BRIVERIA NB 1400 bios update Task Sequence", info, "", file, source, true));

            List<IResultObject> steps = Steps(_name);
            Assert.Equal(new[] { "Disable Client Log Collection", "Start ACT Log Collection", "Copy Files", "Update Bios", "Delete Files", "Exit with fault", "Stop ACT Log Collection", "Restart Computer" },
                steps.Select(s => s["Name"].StringValue));
            Assert.Equal(("OSDDoNotLogCommand", "True"), (steps[0]["VariableName"].StringValue, steps[0]["VariableValue"].StringValue));
            Assert.Equal($"cmd /c xcopy \"{source}\" \"c:\\ccmtemp\\\" /Y", steps[2]["CommandLine"].StringValue);
            JObject json = UpdateBiosArgument(steps[3], "cmd /c act.exe --update_bios ");
            Assert.Equal(("NB 1400", 311, "NB1400_311.bin", info.Target.Hash), ((string)json["prerequisite"]["model"], (int)json["target"]["version"], (string)json["target"]["file"], (string)json["target"]["hash"]));
            Assert.Equal(("EXECUTE_RESULT", @"c:\ccmtemp"), (steps[3]["OutputVariableName"].StringValue, steps[3]["WorkingDirectory"].StringValue));
            Assert.Equal("notEquals", Condition(steps[5])["Operator"].StringValue);
            Assert.Equal(("EXECUTE_RESULT", "equals", "0"), (Condition(steps[7])["Variable"].StringValue, Condition(steps[7])["Operator"].StringValue, Condition(steps[7])["Value"].StringValue));
            Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(Path.Combine(source, "NB1400_311.bin")));
        }

        [Fact]
        public void AddToExisting_AppendsTheStepsWithTheBiosPasswordAndWithoutRestart()
        {
            CreateExistingTaskSequence(_name);
            BiosUpdateInfo info = DownloadBios("DT 500", out string file);
            var manager = new SccmFunctionManager();

            Assert.Contains(_name, manager.GetTaskSequenceNameList());
            Assert.False(manager.AddCapsuleupdateTaskActions2TaskSequence(_name, info, "Bios#Pw1", file + ".missing", Path.Combine(_folder, "src1"), true));
            Assert.Single(Steps(_name));
            Assert.True(manager.AddCapsuleupdateTaskActions2TaskSequence(_name, info, "Bios#Pw1", file, Path.Combine(_folder, "src2"), false));

            List<IResultObject> steps = Steps(_name);
            Assert.Equal(new[] { "Existing Step", "Disable Client Log Collection", "Start ACT Log Collection", "Copy Files", "Update Bios", "Delete Files", "Exit with fault", "Stop ACT Log Collection" },
                steps.Select(s => s["Name"].StringValue));
            Assert.Equal("DT500_1202.bin", (string)UpdateBiosArgument(steps[4], "cmd /c act.exe --pwd Bios#Pw1 --update_bios ")["target"]["file"]);
        }

        [Fact]
        public void Deploy_AdvertisesTheTaskSequenceToTheChosenUserAndDeviceCollections()
        {
            CreateExistingTaskSequence(_name);
            var manager = new SccmFunctionManager();
            var groups = new DeployGroupViewModel(manager) { ActConfirm = () => { } };
            groups.RefreshGroup();
            groups.SearchText = "all users";

            Assert.Equal(new[] { "All Users", "All Users and User Groups" }, groups.UserCollectionsResult.Select(g => g.Name));
            Assert.Empty(groups.DeviceCollectionsResult);
            groups.UserCollectionsResult[0].IsSelected = true;
            groups.SearchText = "";
            groups.DeviceCollectionsResult.First(g => g.Name == "All Systems").IsSelected = true;
            groups.CmdConfirm.Execute(null);
            Assert.Equal(new[] { "SMS00002" }, groups.ConfirmSelectDeployUserGroupList.Select(g => g.CollectionID));
            Assert.Equal(new[] { "SMS00001" }, groups.ConfirmSelectDeployDeviceGroupList.Select(g => g.CollectionID));
            Assert.True(manager.DeployTaskSequence(_name, "SMS00002", true));
            Assert.True(manager.DeployTaskSequence(_name, "SMS00001", false));
            Assert.False(manager.DeployTaskSequence(_name + "-missing", "SMS00001", false));

            WqlConnectionManager site = Site();
            string packageId = Package(site, _name)["PackageID"].StringValue;
            Assert.Equal(new[] { "SMS00002 35192864", "SMS00001 43581472" },
                site.QueryProcessor.ExecuteQuery($"SELECT * FROM SMS_Advertisement WHERE PackageID = '{packageId}'").Cast<IResultObject>()
                    .Select(a => a["CollectionID"].StringValue + " " + a["AdvertFlags"].IntegerValue));
        }

        // What MainViewModel.StartDownloadProcess does before it creates the task sequence: the
        // latest BIOS file into <folder>\<model>, and the update information with its SHA-256.
        private BiosUpdateInfo DownloadBios(string model, out string file)
        {
            BiosDetailResponse bios = _webApi.GetBiosUpdateDetailResponses(model);
            string folder = Path.Combine(_folder, model);
            Directory.CreateDirectory(folder);
            Assert.True(new FileDownloader().DownloadUrlsAsync(new List<Uri> { new Uri(bios.Link) }, folder, CancellationToken.None, false).Result);
            file = Path.Combine(folder, bios.Link.Substring(bios.Link.LastIndexOf('/') + 1));
            return new BiosUpdateInfo
            {
                Prerequisite = new BiosUpdatePrerequisite { Model = model },
                Target = new BiosUpdateTarget { Version = int.Parse(bios.Version), File = Path.GetFileName(file), Hash = Convert.ToHexString(SHA256.HashData(File.ReadAllBytes(file))) }
            };
        }

        private static JObject UpdateBiosArgument(IResultObject step, string prefix)
        {
            string commandLine = step["CommandLine"].StringValue;
            Assert.StartsWith(prefix, commandLine);
            return JObject.Parse(commandLine.Substring(prefix.Length).Replace("\\\"", "\""));
        }

        private static IResultObject Condition(IResultObject step)
        {
            return step.GetSingleItem("Condition").GetArrayItems("Operands").Single();
        }

        private static WqlConnectionManager Site()
        {
            var site = new WqlConnectionManager(new SmsNamedValuesDictionary());
            site.Connect(Environment.MachineName);
            return site;
        }

        private static IResultObject Package(WqlConnectionManager site, string name)
        {
            return site.QueryProcessor.ExecuteQuery($"SELECT * FROM SMS_TaskSequencePackage WHERE Name = '{name}'").Cast<IResultObject>().Single();
        }

        private static List<IResultObject> Steps(string name)
        {
            WqlConnectionManager site = Site();
            var parameters = new Dictionary<string, object> { { "TaskSequencePackage", Package(site, name) } };
            return site.ExecuteMethod("SMS_TaskSequencePackage", "GetSequence", parameters).GetSingleItem("TaskSequence").GetArrayItems("Steps");
        }

        // A task sequence an administrator made before, with one step of its own.
        private static void CreateExistingTaskSequence(string name)
        {
            WqlConnectionManager site = Site();
            IResultObject step = site.CreateEmbeddedObjectInstance("SMS_TaskSequence_RunCommandLineAction");
            step["Name"].StringValue = "Existing Step";
            IResultObject sequence = site.CreateInstance("SMS_TaskSequence");
            sequence.SetArrayItems("Steps", new List<IResultObject> { step });
            IResultObject package = site.CreateInstance("SMS_TaskSequencePackage");
            package["Name"].StringValue = name;
            site.ExecuteMethod("SMS_TaskSequencePackage", "SetSequence", new Dictionary<string, object> { { "TaskSequencePackage", package }, { "TaskSequence", sequence } });
        }
    }
}
