using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Threading.Tasks;
using MelnoLio.Enumeration;
using MelnoLio.Fake;
using MelnoLio.Interfaces;
using MelnoLio.Managers;
using MelnoLio.Model;
using MelnoLio.ViewModel;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;
using Newtonsoft.Json;
using Security.Tests.TalreRia;
using TalreRia;
using TalreRia.Enums;
using TalreRia.Interfaces;
using TalreRia.Managers;
using TalreRia.Model;
using TalreRia.SMSClass;
using Xunit;
using static Security.Tests.TalreRia.TalreRiaTestEnvironment;

namespace Security.Tests.MelnoLio
{
    // MelnoLio's jobs through its MainViewModel as the pages call it (the members used here read no
    // WPF type; page navigation, the dialogs and the review's boot-logo picture do), over the real
    // SccmFunctionManager on the SCCM stand-in's site of this machine, the catalog stand-in and the
    // actgui, act and openssl stand-ins in the tool folders, and over the Fake managers. It shares
    // TalreRia's tool and program folders, so it runs in that collection. The site lives as long as
    // the test process, so every baseline name is unique.
    [Collection("TalreRia")]
    public class MelnoLioTests
    {
        private static readonly string _run = Guid.NewGuid().ToString("N").Substring(0, 8);
        private readonly SccmFunctionManager _manager = new SccmFunctionManager();

        public MelnoLioTests()
        {
            // As App.OnStartup does with this host's UNC path; the registry holds no share root here.
            GlobalVariable.RemoteServerPath = "";
            GlobalVariable.LocalHostUNCPath = TalreRiaTestEnvironment.NewFolder();
        }

        [Fact]
        public async Task NewBaseline_TheCatalogsSettingsEditedInActgui_StoredUnsignedWithABiosPasswordOrSignedByAct()
        {
            (string File, string PublicKey) key = Key();
            MainViewModel vm = await Edited(TalreRiaTestEnvironment.CatalogClient(), _manager, "NB 1400");
            Assert.DoesNotContain("TB 100", vm.ModelListResult.Select(m => m.Name));

            foreach (BiosSettingType type in new[] { BiosSettingType.None, BiosSettingType.SetPassword, BiosSettingType.SetKey })
            {
                vm.SelectedBiosSettingType = type;
                vm.SigningKeyBiosPassword = "";
                vm.SigningKeyFilePath = key.File + ".missing";
                Assert.Equal(type == BiosSettingType.None, vm.IsConfigureBiosSettingNextEnabled);
                vm.SigningKeyBiosPassword = "Bios$Pw1";
                vm.SigningKeyFilePath = key.File;
                Assert.True(vm.IsConfigureBiosSettingNextEnabled);
                vm.NewBaselineName = "Ml-New" + type + "-" + _run;

                BaselineInfo stored = await Generate(vm);

                Assert.Equal((true, "NB 1400", type), (stored.IsSetBIOSSetting, stored.BiosSettingModel, stored.SelectBiosSettingType));
                Assert.Equal((type == BiosSettingType.SetPassword ? "Bios$Pw1" : "", type == BiosSettingType.SetKey ? key.File : ""), (stored.SignPassword, stored.SignKeyFile));
                // The baseline's share folder gets the edited settings beside the act tools.
                Assert.Equal(File.ReadAllText(stored.SettingFile), File.ReadAllText(Path.Combine(stored.ShareFolderPath, "bios_setting.json")));
                Assert.True(File.Exists(Path.Combine(stored.ShareFolderPath, "act.exe")));
                if (type == BiosSettingType.SetKey)
                {
                    Assert.True(Signed(stored.ShareFolderPath, key.PublicKey));
                }
            }

            // The review (ShowInformation) reads the stored settings: the items as text, and the boot
            // logo's Base64 value as a picture (decoded here; the picture itself is WPF's).
            BiosSettingObject review = JsonConvert.DeserializeObject<BiosSettingObject>(File.ReadAllText(Stored(vm.InfoBaseline).SettingFile));
            Assert.Equal(new[] { "Wake on LAN - Disabled", "Boot Order - USB,SSD" },
                review.Data.Where(i => i.item_string != "Change Boot Logo").Select(i => i.item_string + " - " + i.value));
            byte[] logo = Convert.FromBase64String(review.Data.Single(i => i.item_string == "Change Boot Logo").value);
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, logo.Take(4));
        }

        [Fact]
        public async Task ExistingBaseline_ReadBack_ChangedToNoSigning_AndStoredAgain()
        {
            (string File, string PublicKey) key = Key();
            MainViewModel create = await Edited(TalreRiaTestEnvironment.CatalogClient(), _manager, "DT 500");
            create.NewBaselineName = "Ml-Exist-" + _run;
            create.SelectedBiosSettingType = BiosSettingType.SetKey;
            create.SigningKeyFilePath = key.File;
            BaselineInfo before = await Generate(create);

            var vm = new MainViewModel(new InlineDispatcher(), null, TalreRiaTestEnvironment.CatalogClient(), _manager, new SettingManager());
            await vm.RefreshBaselineList();
            vm.SearchBaselineText = create.NewBaselineName;
            vm.SelectedCreateBaselineType = CreateType.UseExist;
            vm.SelectedBaseline = Assert.Single(vm.BaselineListResult);
            Assert.Equal((BiosSettingType.SetKey, key.File), (vm.SelectedBiosSettingType, vm.SigningKeyFilePath));
            await vm.ShowModelList();
            Assert.Equal("DT 500", vm.SelectedModel.Name);
            // The same model keeps the stored settings file.
            await vm.DownloadDefaultSetting();
            Assert.True(vm.IsConfigureBiosSettingNextEnabled);

            vm.SelectedBiosSettingType = BiosSettingType.None;
            BaselineInfo after = await Generate(vm);

            Assert.Equal((BiosSettingType.None, "", before.SettingFile, before.ShareFolderPath), (after.SelectBiosSettingType, after.SignKeyFile, after.SettingFile, after.ShareFolderPath));
            Assert.NotEqual(before.BaselineDoneKey, after.BaselineDoneKey);
        }

        [Fact]
        public async Task ExistingBaseline_TakenAgainAfterGoingOnWithANewOne_IsReadBackAndStored()
        {
            string name = "Ml-Again-" + _run;
            var info = new BaselineInfo { IsSetBIOSSetting = true, BiosSettingModel = "NB 1400", SelectBiosSettingType = BiosSettingType.SetPassword, SignPassword = "Bios$Pw3", ShareFolderPath = TalreRiaTestEnvironment.NewFolder() };
            Assert.True(_manager.CreateBriveriaBiosSettingBaseline(name, info, false, new List<SMSCollection>()));
            var vm = new MainViewModel(new InlineDispatcher(), null, TalreRiaTestEnvironment.CatalogClient(), _manager, new SettingManager());
            await vm.RefreshBaselineList();
            vm.SearchBaselineText = name;
            vm.SelectedCreateBaselineType = CreateType.UseExist;
            vm.SelectedBaseline = Assert.Single(vm.BaselineListResult);

            // Next with New drops the loaded baseline (as NextPageFun does; its navigation is WPF's);
            // back on the first page, the list is loaded again and the same baseline taken.
            vm.SelectedCreateBaselineType = CreateType.New;
            ReloadBaselineInfo(vm, null);
            await vm.RefreshBaselineList();
            vm.SelectedCreateBaselineType = CreateType.UseExist;
            vm.SelectedBaseline = Assert.Single(vm.BaselineListResult);
            Assert.Equal((BiosSettingType.SetPassword, "Bios$Pw3"), (vm.SelectedBiosSettingType, vm.SigningKeyBiosPassword));
            await vm.ShowModelList();

            Assert.Equal("Bios$Pw3", (await Generate(vm)).SignPassword);
        }

        [Fact]
        public async Task Deploy_ToChosenUserAndDeviceCollections_AnExistingBaselineOrANewOne()
        {
            var groups = new DeployGroupViewModel(_manager);
            groups.RefreshGroup();
            groups.SearchText = "all";
            groups.UserCollectionsResult.Single(g => g.Name == "All Users").IsSelected = true;
            groups.DeviceCollectionsResult.Single(g => g.Name == "All Systems").IsSelected = true;
            bool confirmed = false;
            groups.ActConfirm = () => confirmed = true;
            groups.CmdConfirm.Execute(null);
            Assert.True(confirmed);
            // What MainViewModel takes from the dialog: the user collections, then the device ones.
            List<SMSCollection> chosen = groups.ConfirmSelectDeployUserGroupList.Concat(groups.ConfirmSelectDeployDeviceGroupList).ToList();
            Assert.Equal(new[] { "SMS00002", "SMS00001" }, chosen.Select(c => c.CollectionID));

            MainViewModel vm = await Edited(TalreRiaTestEnvironment.CatalogClient(), _manager, "AIO 240");
            vm.IsSelectedDeployGroup = true;
            Assert.False(vm.IsDeployNextEnabled);
            vm.IsSelectedDeployGroup = false;
            BaselineInfo info = await Generate(vm);
            BaselineConfigurationItem baseline = Assert.Single(_manager.GetAllConfigurationBaselines(), b => b.Name == vm.NewBaselineName);

            // Alone: the call succeeds only with each chosen collection assigned once; one assigned
            // before keeps its one assignment. A new assignment's start time comes from
            // System.Management, which runs on Windows only.
            Assign(vm.NewBaselineName, "SMS00002");
            bool deployed = _manager.ChangeBriveriaBiosSettingBaseline(baseline, info, true, chosen);
            Assert.Equal(deployed ? new[] { "SMS00002", "SMS00001" } : new[] { "SMS00002" }, Assignments(vm.NewBaselineName));

            // With a new baseline, to collections it was assigned to before.
            string name = "Ml-DeployNew-" + _run;
            Assign(name, "SMS00002");
            Assign(name, "SMS00001");
            Assert.True(_manager.CreateBriveriaBiosSettingBaseline(name, info, true, chosen));
            Assert.Equal(new[] { "SMS00002", "SMS00001" }, Assignments(name));
        }

        [Fact]
        public void EncryptedSigningKey_AsksForItsPassword_RefusesAWrongOne_AndActSignsWithTheRightOne()
        {
            (string File, string PublicKey) key = Key("Key$Pw2");

            var prompt = new PasswordInputViewModel { CheckKeyFile = key.File, InputPassword = "wrong" };
            Assert.False(prompt.CheckInputValidate());
            Assert.Equal("Wrong Password", prompt.TitleStr);
            prompt.InputPassword = "Key$Pw2";
            Assert.True(prompt.CheckInputValidate());

            // The accepted password goes with the key to act, which signs the settings.
            string settings = Path.Combine(TalreRiaTestEnvironment.NewFolder(), "output.json");
            File.WriteAllText(settings, "{\"data\":[{\"item_string\":\"Camera\",\"value\":\"Disabled\"}]}");
            var info = new BaselineInfo { IsSetBIOSSetting = true, SelectBiosSettingType = BiosSettingType.SetKey, SignKeyFile = key.File, SignKeyFilePassword = prompt.InputPassword, SettingFile = settings, ShareFolderPath = TalreRiaTestEnvironment.NewFolder() };
            Assert.True(_manager.CreateBriveriaBiosSettingBaseline("Ml-Encrypted-" + _run, info, false, new List<SMSCollection>()));
            Assert.True(Signed(info.ShareFolderPath, key.PublicKey));
        }

        [Fact]
        public async Task FakeCatalog_ListsItsModelsByCategory_AndOpensItsTestplanSettingsForEditing()
        {
            // The Fake catalog's default settings file beside the program.
            File.Copy(Path.Combine(AppContext.BaseDirectory, "testplan.json"), Path.Combine(GlobalVariable.AppFolder, "testplan.json"), true);
            MainViewModel vm = await Edited(new FakeCCWebApiManager(), new FakeSccmFunctionManager(), "B9403CVA");
            vm.SelectedModelCategory = ModelCategory.Notebook;
            Assert.Equal(new[] { "B9403CBA", "B9403CVA", "B1402CGA" }, vm.ModelListResult.Select(m => m.Name));
        }

        [Fact]
        public async Task AnotherModel_DropsTheEditedSettings_AndTurnsNextOff()
        {
            MainViewModel vm = await Edited(TalreRiaTestEnvironment.CatalogClient(), _manager, "NB 1400");
            Assert.True(vm.IsConfigureBiosSettingNextEnabled);
            var changed = new List<string>();
            vm.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            vm.SelectedModel = vm.ModelListResult.Single(m => m.Name == "DT 500");
            await vm.DownloadDefaultSetting();

            Assert.Contains("IsConfigureBiosSettingNextEnabled", changed);
            Assert.False(vm.IsConfigureBiosSettingNextEnabled);
        }

        [Fact]
        public async Task AStoreThatThrows_EndsTheCompletePageFailed()
        {
            MainViewModel vm = await Edited(TalreRiaTestEnvironment.CatalogClient(), new FailingSccmFunctionManager(), "NB 1400");

            await vm.StartGenerateProcess();

            Assert.Equal(GeneratingStatus.GeneratingFailed, vm.GeneratingPageStatus);
        }

        [UnsafeAccessor(UnsafeAccessorKind.Method, Name = "ReloadBaselineInfo")]
        private static extern void ReloadBaselineInfo(MainViewModel vm, BaselineConfigurationItem baselineItem);

        // The first three pages: a new baseline, the model from the list, its default settings from
        // the catalog, and the Edit button (actgui; the stand-in saves the settings unchanged).
        private static async Task<MainViewModel> Edited(ICCWebApiManager catalog, ISccmFunctionManager manager, string model)
        {
            var vm = new MainViewModel(new InlineDispatcher(), null, catalog, manager, new SettingManager());
            vm.SelectedCreateBaselineType = CreateType.New;
            vm.NewBaselineName = "Ml-" + model.Replace(" ", "") + "-" + _run;
            await vm.ShowModelList();
            vm.SelectedModel = vm.ModelListResult.Single(m => m.Name == model);
            await vm.DownloadDefaultSetting();
            Assert.False(vm.IsConfigureBiosSettingNextEnabled);

            // The edit runs on the thread pool; the popup tells the output is saved, then Next opens.
            bool saved = false;
            var done = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            vm.ShowPopupMessage = () => saved = true;
            PropertyChangedEventHandler handler = (s, e) =>
            {
                if (saved && e.PropertyName == "IsConfigureBiosSettingNextEnabled")
                {
                    done.TrySetResult(true);
                }
            };
            vm.PropertyChanged += handler;
            vm.CmdExecuteSettingEditProcess.Execute(null);
            Assert.Same(done.Task, await Task.WhenAny(done.Task, Task.Delay(30000)));
            vm.PropertyChanged -= handler;
            Assert.True(vm.IsOpeningEditProcessEnd);
            return vm;
        }

        // The Complete page's run, then the stored baseline as the manager reads it back.
        private async Task<BaselineInfo> Generate(MainViewModel vm)
        {
            await vm.StartGenerateProcess();
            Assert.Equal(GeneratingStatus.GeneratingComplete, vm.GeneratingPageStatus);
            return Stored(vm.InfoBaseline);
        }

        private BaselineInfo Stored(string name)
        {
            return _manager.GetEnrollBaseLineInfo(Assert.Single(_manager.GetAllConfigurationBaselines(), b => b.Name == name));
        }

        // act's signature of the settings in the share folder, checked with the public key.
        private static bool Signed(string folder, string publicKey)
        {
            using (RSA rsa = RSA.Create())
            {
                rsa.ImportFromPem(publicKey);
                return rsa.VerifyData(File.ReadAllBytes(Path.Combine(folder, "bios_setting.json")), File.ReadAllBytes(Path.Combine(folder, "bios_setting.json.sig")),
                    HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            }
        }

        // The Fake site, whose store fails as a site server or share folder error would.
        private class FailingSccmFunctionManager : FakeSccmFunctionManager, ISccmFunctionManager
        {
            public new bool CreateBriveriaBiosSettingBaseline(string baselineName, BaselineInfo setBaselineInfo, bool isDeploy, List<SMSCollection> collectionId)
            {
                throw new IOException("The share folder cannot be made.");
            }
        }

        private class InlineDispatcher : IDispatcherService
        {
            public bool Dispatch(Action action)
            {
                action();
                return true;
            }
        }
    }
}
