using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IxveTix.Fake;
using IxveTix.Managers;
using IxveTix.ViewModel;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using TalreRia.Enums;
using TalreRia.Helper;
using TalreRia.Managers;
using TalreRia.SMSClass;
using Xunit;
using static Security.Tests.TalreRia.TalreRiaTestEnvironment;

namespace Security.Tests.IxveTix
{
    // IxveTix's jobs as MainViewModel hands them on: the real SccmFunctionManager over the SCCM
    // stand-in's site of this machine, CCWebApiManager and FileDownloader over the catalog stand-in.
    // The site lives as long as the test process, so every name is unique.
    public class IxveTixTests : IDisposable
    {
        private static readonly string _run = Guid.NewGuid().ToString("N").Substring(0, 8);
        private readonly List<string> _folders = new List<string>();

        public void Dispose()
        {
            _folders.ForEach(f => Directory.Delete(f, true));
        }

        [Fact]
        public async Task DriverPackage_FromCatalogDrivers_NewTaskSequenceThenExisting_Distributed()
        {
            string downloads = TempFolder();
            var drivers = CatalogClient().GetDriverDetailResponses(SupportedOS.Windows_11, "NB 1400", new List<DriverCategory> { DriverCategory.Audio, DriverCategory.Bluetooth });
            Assert.Equal(2, drivers.Count);
            Assert.True(await new FileDownloader().DownloadUrlsAsync(drivers.Select(d => new Uri(d.Link)).ToList(), downloads, CancellationToken.None, true));
            // The folders DownloadDriverLink hands on: <category>\<vendor>\<link's file name up to its last '_'>.
            List<string> folders = drivers.Select(d => Path.Combine(downloads, d.Internal_category, d.Vendor, Path.GetFileName(d.Link).Remove(Path.GetFileName(d.Link).LastIndexOf('_')))).ToList();

            var manager = new SccmFunctionManager();
            List<DistributionPointInfo> dps = manager.GetDistributionPoints();
            string ts = "IxTS-D-" + _run;
            Assert.True(manager.CreateNewDrvierPackageTaskSequence(folders, "IxDrv1-" + _run, "d", TempFolder(), ts, "t", CancellationToken.None, dps));
            Assert.True(manager.AddApplyDrvierPackageAction2TaskSequence(folders, "IxDrv2-" + _run, "d", TempFolder(), ts, CancellationToken.None, dps));

            Assert.Contains(ts, manager.GetTaskSequenceNameList());
            List<IResultObject> steps = Steps(ts);
            Assert.Equal(new[] { "ApplyDriverPackage_IxDrv1-" + _run, "ApplyDriverPackage_IxDrv2-" + _run }, steps.Select(s => s["Name"].StringValue));
            foreach (string name in new[] { "IxDrv1-", "IxDrv2-" })
            {
                string id = Single("SMS_DriverPackage", "Name", name + _run)["PackageID"].StringValue;
                Assert.Contains(steps, s => s["DriverPackageID"].StringValue == id);
                Assert.Equal(2, Query("SMS_PackageToContent", "PackageID", id).Count);
                Assert.Single(Query("SMS_DistributionPoint", "PackageID", id));
            }
        }

        [Fact]
        public void SoftwarePackage_NewTaskSequenceWithRestart_ThenAddedToItWithoutRestart()
        {
            var manager = new SccmFunctionManager();
            List<DistributionPointInfo> dps = manager.GetDistributionPoints();
            string ts = "IxTS-S-" + _run;

            Assert.True(manager.CreateInstallPackageTaskSequence("IxSw1-" + _run, "d", TempFolder(), ts, "t", "InstallAll.cmd", dps, true));
            Assert.True(manager.AddInstallPackageAction2TaskSequence("IxSw2-" + _run, "d", TempFolder(), ts, "InstallAll.cmd", dps, false));

            Assert.Equal(new[] { "Install Package", "Restart Computer", "Install Package" }, Steps(ts).Select(s => s["Name"].StringValue));
            string id = Single("SMS_Package", "Name", "IxSw1-" + _run)["PackageID"].StringValue;
            IResultObject program = Single("SMS_Program", "PackageID", id);
            Assert.Equal("auto run", program["ProgramName"].StringValue);
            Assert.Equal("InstallAll.cmd", program["CommandLine"].StringValue);
            Assert.Equal(id, Steps(ts)[0]["PackageID"].StringValue);
            Assert.Single(Query("SMS_DistributionPoint", "PackageID", id));
        }

        [Fact]
        public void Deploy_TaskSequenceToChosenUserAndDeviceCollections_Hidden()
        {
            var manager = new SccmFunctionManager();
            string ts = "IxTS-Dep-" + _run;
            Assert.True(manager.CreateInstallPackageTaskSequence("IxSwDep-" + _run, "d", TempFolder(), ts, "t", "InstallAll.cmd", new List<DistributionPointInfo>(), false));

            var groups = new DeployGroupViewModel(manager);
            groups.RefreshGroup();
            groups.UserCollectionsResult.Single(g => g.Name == "All Users").IsSelected = true;
            groups.SearchText = "systems";
            groups.DeviceCollectionsResult.Single().IsSelected = true;
            bool confirmed = false;
            groups.ActConfirm = () => confirmed = true;
            groups.CmdConfirm.Execute(null);

            Assert.True(confirmed);
            List<SMSCollection> chosen = groups.ConfirmSelectDeployUserGroupList.Concat(groups.ConfirmSelectDeployDeviceGroupList).ToList();
            Assert.Equal(new[] { "All Users", "All Systems" }, chosen.Select(c => c.Name));
            foreach (SMSCollection collection in chosen)
            {
                Assert.True(manager.DeployTaskSequence(ts, collection.CollectionID, true));
            }

            string id = Single("SMS_TaskSequencePackage", "Name", ts)["PackageID"].StringValue;
            List<IResultObject> adverts = Query("SMS_Advertisement", "PackageID", id);
            Assert.Equal(new[] { "SMS00002", "SMS00001" }, adverts.Select(a => a["CollectionID"].StringValue));
            Assert.All(adverts, a => Assert.Equal(35192864, a["AdvertFlags"].IntegerValue));

            // Reopening the dialog shows the confirmed ticks again, and tells the bound lists.
            var changed = new List<string>();
            groups.PropertyChanged += (_, e) => changed.Add(e.PropertyName);
            groups.RefreshGroup();
            Assert.Equal(new[] { "UserCollectionsResult", "DeviceCollectionsResult" }, changed);
            Assert.Equal(new[] { "All Users" }, groups.UserCollectionsResult.Where(g => g.IsSelected).Select(g => g.Name));
        }

        [Fact]
        public async Task ChooseModel_ItsOs_AndItsDriverCategories_FromTheCatalog()
        {
            var vm = new MainViewModel(null, new FakeFileDownloader(), CatalogClient(), new FakeSccmFunctionManager(), null);
            // With no model chosen the category query fails, and the page still stops waiting.
            await vm.ShowDrirverClass();
            Assert.True(vm.IsGettingDriverClassComplete);
            await vm.ShowModelList();
            Assert.Contains("NB 1400", vm.ModelListResult.Select(m => m.Name));

            vm.SelectedModelCategory = ModelCategory.Notebook;
            Assert.Equal(new[] { "NB 1400" }, vm.ModelListResult.Select(m => m.Name));
            vm.SelectedModelCategory = ModelCategory.All;
            vm.SearchModelText = "dt";
            Assert.Equal(new[] { "DT 500" }, vm.ModelListResult.Select(m => m.Name));
            Assert.False(vm.IsSelectedModel);
            vm.SelectedModel = vm.ModelListResult.Single();
            Assert.True(vm.IsSelectedModel);

            await vm.RefreshSupportedOS();
            await Until(() => vm.SelectedOS != null);
            Assert.Equal(SupportedOS.Windows_10, vm.SelectedOS.OS);
            Assert.Equal(new[] { SupportedOS.Windows_10 }, vm.SupportedOSItems.Where(o => o.IsEnabled).Select(o => o.OS));

            await vm.ShowDrirverClass();
            await Until(() => vm.IsGettingDriverClassComplete);
            Assert.Equal(new[] { DriverCategory.Chipset, DriverCategory.Networking }, vm.AllDriverCategories.Where(c => c.HasAnyDriver).Select(c => c.Category).OrderBy(c => c));

            vm.SelectedDriverCategoryType = DriverCategoryType.Full;
            Assert.Equal(Enum.GetValues<DriverCategory>(), vm.GetSelectDriverCategory());
            vm.SelectedDriverCategoryType = DriverCategoryType.Custom;
            vm.AllDriverCategories.Single(c => c.Category == DriverCategory.Networking).IsSelected = true;
            Assert.Equal(new[] { DriverCategory.Networking }, vm.GetSelectDriverCategory());
        }

        [Fact]
        public void CancelledGeneration_MakesNoDriverPackage()
        {
            var cancelled = new CancellationToken(true);
            string drivers = TempFolder();
            File.WriteAllText(Path.Combine(drivers, "ix.inf"), "[Version]\r\nClass=NET\r\nProvider=Ix " + _run + "\r\nDriverVer=1.0\r\n");

            Assert.False(new SccmFunctionManager().CreateDriverPackage(new List<string> { drivers }, "IxCancel-" + _run, "d", TempFolder(), cancelled, new List<DistributionPointInfo>(), out _));
            Assert.Empty(Query("SMS_DriverPackage", "Name", "IxCancel-" + _run));

            // With SCCMFake=true the cancel ends the fake generation the same way.
            Assert.Throws<TaskCanceledException>(() => new FakeSccmFunctionManager().CreateDriverPackage(new List<string>(), "p", "d", "s", cancelled, new List<DistributionPointInfo>(), out _));
        }

        [Fact]
        public void PackageJobs_FailWhenADistributionPointCannotTakeThePackage()
        {
            var manager = new SccmFunctionManager();
            var unknown = new List<DistributionPointInfo> { new DistributionPointInfo { ServerName = "IxNoSuchDp", SiteCode = "PS1" } };

            Assert.False(manager.CreateInstallPackage("IxSwNoDp-" + _run, "d", TempFolder(), "InstallAll.cmd", unknown, out string id, out _));
            Assert.Empty(Query("SMS_DistributionPoint", "PackageID", id));
            Assert.False(manager.CreateInstallPackageTaskSequence("IxSwNoDp2-" + _run, "d", TempFolder(), "IxTS-NoDp-" + _run, "t", "InstallAll.cmd", unknown, true));
            Assert.Empty(Steps("IxTS-NoDp-" + _run));
        }

        [Fact]
        public void DriverStepOnAMissingTaskSequenceFails_AndAnImportedDriverGivesItsId()
        {
            var snippets = new SnippetClass(Environment.MachineName, "", "");
            Assert.False(snippets.AddTaskSequenceActionApplyDriverPackage("IxTS-None-" + _run, "ApplyDriverPackage_x", "", "PS100001"));

            string drivers = TempFolder();
            File.WriteAllText(Path.Combine(drivers, "imp.inf"), "[Version]\r\nClass=NET\r\nProvider=Imp " + _run + "\r\nDriverVer=1.0\r\n");
            int id = snippets.ImportInfDriver(drivers, "imp.inf");
            Assert.NotEqual(0, id);
            Assert.Equal(Single("SMS_Driver", "ContentSourcePath", drivers)["CI_ID"].IntegerValue, id);
        }

        [Fact]
        public void FakeManagers_ListEachTaskSequenceOnce_AndTellUserFromDeviceCollections()
        {
            var fake = new FakeSccmFunctionManager();

            Assert.True(fake.CreateInstallPackageTaskSequence("p", "d", "s", "IxFakeNew", "t", "InstallAll.cmd", new List<DistributionPointInfo>(), true));
            Assert.True(fake.AddInstallPackageAction2TaskSequence("p", "d", "s", "TaskSequenceTest1", "InstallAll.cmd", new List<DistributionPointInfo>(), true));

            Assert.Equal(new[] { "TaskSequenceTest1", "TaskSequenceTest2", "TaskSequenceTest3", "IxFakeNew" }, fake.GetTaskSequenceNameList());
            Assert.Equal(new[] { "Device Group1", "Device Group2", "Device Group3" }, fake.GetGroups(CollectionType.Device).Select(g => g.Name));
            Assert.Equal(new[] { "User Group1", "User Group2", "User Group3" }, fake.GetGroups(CollectionType.User).Select(g => g.Name));
        }

        private static async Task Until(Func<bool> done)
        {
            for (int i = 0; i < 200 && !done(); i++)
            {
                await Task.Delay(50);
            }
        }

        private string TempFolder()
        {
            string path = Path.Combine(Path.GetTempPath(), "ixvetix-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            _folders.Add(path);
            return path;
        }

        private static List<IResultObject> Query(string className, string property, string value)
        {
            var site = new WqlConnectionManager(new SmsNamedValuesDictionary());
            site.Connect(Environment.MachineName);
            return site.QueryProcessor.ExecuteQuery($"SELECT * FROM {className} WHERE {property} = '{value}'").Cast<IResultObject>().ToList();
        }

        private static IResultObject Single(string className, string property, string value)
        {
            return Assert.Single(Query(className, property, value));
        }

        private static List<IResultObject> Steps(string taskSequence)
        {
            IResultObject package = Query("SMS_TaskSequencePackage", "Name", taskSequence).SingleOrDefault();
            return package?.GetSingleItem("Sequence")?.GetArrayItems("Steps") ?? new List<IResultObject>();
        }
    }
}
