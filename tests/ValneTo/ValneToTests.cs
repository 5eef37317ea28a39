using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Security.Tests.TalreRia;
using TalreRia;
using TalreRia.Enums;
using TalreRia.Helper;
using TalreRia.Managers;
using TalreRia.Model;
using TalreRia.SMSClass;
using ValneTo.Enumeration;
using ValneTo.Fake;
using ValneTo.Interfaces;
using ValneTo.Managers;
using ValneTo.ViewModel;
using Xunit;
using static Security.Tests.TalreRia.TalreRiaTestEnvironment;

namespace Security.Tests.ValneTo
{
    // ValneTo's jobs as the wizard's MainViewModel hands them on (StartGenerateProcess reads no WPF
    // type; the page navigation does), over the real SccmFunctionManager on the SCCM stand-in's site
    // of this machine with the openssl.exe stand-in in the tool folder, and over the Fake manager.
    // It shares TalreRia's tool and program folders, so it runs in that collection. The site lives
    // as long as the test process, so every baseline name is unique.
    [Collection("TalreRia")]
    public class ValneToTests
    {
        private static readonly string _run = Guid.NewGuid().ToString("N").Substring(0, 8);
        private readonly SccmFunctionManager _manager = new SccmFunctionManager();

        public ValneToTests()
        {
            // As App.OnStartup does with this host's UNC path; the registry holds no share root here.
            GlobalVariable.RemoteServerPath = "";
            GlobalVariable.LocalHostUNCPath = TalreRiaTestEnvironment.NewFolder();
        }

        [Fact]
        public async Task NewBaseline_SetsAFirstBiosPassword()
        {
            MainViewModel vm = Wizard("Vt-First-");
            vm.SelectedPasswordType = PasswordType.New;
            vm.NewBiosPassword = vm.ConfirmBiosPassword = "First$Pw1";
            Assert.True(vm.IsEditPasswordNextEnabled);

            Dictionary<string, string> script = await Generate(vm);

            Assert.Equal(("$True", "0", "First$Pw1", "$False"), (script["BIOS_ADMIN_PASSWORD"], script["passwordOption"], script["biosNewPassword"], script["enrolled"]));
            Assert.Equal("$False", script["BIOS_ENROLL_KEY"]);
            // The baseline's own share folder gets the act tools.
            Assert.True(File.Exists(Path.Combine(script["sharedFilePath"], "act.exe")));
        }

        [Fact]
        public async Task NewBaseline_ChangesTheBiosPassword_WithAPrivateKeyFile()
        {
            MainViewModel vm = Wizard("Vt-Change-");
            vm.SelectedPasswordType = PasswordType.Change;
            vm.CurrentBiosPassword = "Old$Pw1";
            vm.NewBiosPassword = vm.ConfirmBiosPassword = "New$Pw2";
            vm.SigningKeyFilePath = Key().File;
            Assert.True(vm.IsEditPasswordNextEnabled);

            Dictionary<string, string> script = await Generate(vm);

            Assert.Equal(("1", "Old$Pw1", "New$Pw2"), (script["passwordOption"], script["biosOldPassword"], script["biosNewPassword"]));
            // The key file marks the BIOS as key-protected (its base64 signature comes from PowerShell, absent here).
            Assert.Equal(("$True", vm.SigningKeyFilePath), (script["enrolled"], script["ui_signKeyPath"]));
        }

        [Fact]
        public async Task NewBaseline_ClearsTheBiosPassword_WithNoKeyChange()
        {
            MainViewModel vm = Wizard("Vt-Clear-");
            vm.SelectedSigningKeyType = SigningKeyType.Enroll;
            vm.SelectedPasswordType = PasswordType.Clear;
            Assert.Equal(SigningKeyType.Skip, vm.SelectedSigningKeyType);
            Assert.False(vm.IsCanSigningKeyEnroll || vm.IsCanSigningKeyUpdate || vm.IsCanSigningKeyRevoke);
            vm.CurrentBiosPassword = "Old$Pw1";
            Assert.True(vm.IsEditPasswordNextEnabled);

            Dictionary<string, string> script = await Generate(vm);

            Assert.Equal(("2", "Old$Pw1", "$False"), (script["passwordOption"], script["biosOldPassword"], script["BIOS_ENROLL_KEY"]));
        }

        [Fact]
        public async Task NewBaselines_EnrollUpdateAndRevokeTheSigningKey_WithThePublicKeyFromOpenssl()
        {
            foreach (SigningKeyType type in new[] { SigningKeyType.Enroll, SigningKeyType.Update, SigningKeyType.Revocate })
            {
                // A key of its own each time, so no public key of an earlier run can pass for it.
                (string File, string PublicKey) key = Key();
                MainViewModel vm = Wizard("Vt-Key" + type + "-");
                vm.SelectedPasswordType = PasswordType.Skip;
                vm.SelectedSigningKeyType = type;
                vm.SigningKeyBiosPassword = "Bios$Pw3";
                vm.SigningKeyFilePath = type == SigningKeyType.Revocate ? null : key.File;
                Assert.True(vm.IsEditSigningKeyNextEnabled);

                Dictionary<string, string> script = await Generate(vm);

                Assert.Equal(("$False", "$True", "Bios$Pw3"), (script["BIOS_ADMIN_PASSWORD"], script["BIOS_ENROLL_KEY"], script["biosCurrentPassword"]));
                Assert.Equal(type == SigningKeyType.Revocate ? "1" : "0", script["enrollOption"]);
                Assert.Equal(type == SigningKeyType.Revocate ? "" : Flat(key.PublicKey), Flat(script["publicKeyString"]));
            }

            // A public-key file picked as the private key: openssl refuses it, and the public key that
            // the last baseline left in the tool folder does not stand in for it.
            MainViewModel wrong = Wizard("Vt-KeyWrong-");
            wrong.SelectedPasswordType = PasswordType.Skip;
            wrong.SelectedSigningKeyType = SigningKeyType.Enroll;
            wrong.SigningKeyBiosPassword = "Bios$Pw3";
            string publicKeyFile = Path.Combine(TalreRiaTestEnvironment.NewFolder(), "public.pem");
            File.WriteAllText(publicKeyFile, Key().PublicKey);
            wrong.SigningKeyFilePath = publicKeyFile;
            Assert.Equal("", (await Generate(wrong))["publicKeyString"]);
        }

        [Fact]
        public async Task ExistingBaseline_ReadBackFromItsScript_ChangedAndStoredAgain()
        {
            (string File, string PublicKey) first = Key(), second = Key();
            MainViewModel create = Wizard("Vt-Exist-");
            create.SelectedPasswordType = PasswordType.Skip;
            create.SelectedSigningKeyType = SigningKeyType.Enroll;
            create.SigningKeyBiosPassword = "Bios$Pw4";
            create.SigningKeyFilePath = first.File;
            Dictionary<string, string> before = await Generate(create);

            MainViewModel vm = new MainViewModel(new InlineDispatcher(), null, null, _manager, new SettingManager());
            await vm.RefreshBaselineList();
            vm.SearchBaselineText = create.NewBaselineName;
            vm.SelectedCreateBaselineType = CreateType.UseExist;
            // The password the dialog took on Next for another baseline's key is not kept for this one's.
            KeyFilePassword(vm) = "Other$Pw";
            vm.SelectedBaseline = Assert.Single(vm.BaselineListResult);
            Assert.Equal("", KeyFilePassword(vm));
            Assert.Equal((PasswordType.Skip, SigningKeyType.Enroll, "Bios$Pw4", first.File), (vm.SelectedPasswordType, vm.SelectedSigningKeyType, vm.SigningKeyBiosPassword, vm.SigningKeyFilePath));

            vm.SigningKeyFilePath = second.File;
            // Stored again in the same baseline (Generate finds exactly one of that name).
            Dictionary<string, string> after = await Generate(vm);

            Assert.Equal(Flat(second.PublicKey), Flat(after["publicKeyString"]));
            Assert.NotEqual(before["baselineDoneKey"], after["baselineDoneKey"]);
            Assert.Equal(before["sharedFilePath"], after["sharedFilePath"]);
        }

        [Fact]
        public async Task Deploy_ToChosenUserAndDeviceCollections_WithANewBaselineOrAlone()
        {
            var groups = new DeployGroupViewModel(_manager);
            groups.RefreshGroup();
            groups.UserCollectionsResult.Single(g => g.Name == "All Users").IsSelected = true;
            groups.DeviceCollectionsResult.Single(g => g.Name == "All Systems").IsSelected = true;
            bool confirmed = false;
            groups.ActConfirm = () => confirmed = true;
            groups.CmdConfirm.Execute(null);
            Assert.True(confirmed);
            List<SMSCollection> chosen = groups.ConfirmSelectDeployUserGroupList.Concat(groups.ConfirmSelectDeployDeviceGroupList).ToList();

            // Alone: an existing baseline may go on with no password or key change, a new one may not.
            MainViewModel vm = Wizard("Vt-Deploy-");
            vm.SelectedPasswordType = PasswordType.Skip;
            Assert.False(vm.IsInformationNextEnabled);
            vm.SelectedCreateBaselineType = CreateType.UseExist;
            Assert.True(vm.IsInformationNextEnabled);
            vm.SelectedCreateBaselineType = CreateType.New;
            vm.IsSelectedDeployGroup = true;
            Assert.False(vm.IsDeployNextEnabled);
            vm.SelectedPasswordType = PasswordType.New;
            vm.NewBiosPassword = vm.ConfirmBiosPassword = "Dep$Pw5";
            await vm.StartGenerateProcess();

            // What StartGenerateProcess hands on once the dialog has filled the chosen list. The call
            // succeeds only with each chosen collection assigned once; one assigned before needs no
            // new assignment, whose start time comes from System.Management (Windows only).
            BaselineConfigurationItem baseline = Assert.Single(_manager.GetAllConfigurationBaselines(), b => b.Name == vm.NewBaselineName);
            BaselineInfo info = _manager.GetEnrollBaseLineInfo(baseline);
            info.SelectedPasswordType = PasswordType.Skip;
            Assign(vm.NewBaselineName, "SMS00002");
            bool deployed = _manager.ChangeBriveriaEnrollBaseline(baseline, info, true, chosen);
            Assert.Equal(deployed ? new[] { "SMS00002", "SMS00001" } : new[] { "SMS00002" }, Assignments(vm.NewBaselineName));
            string name = "Vt-DeployNew-" + _run;
            Assign(name, "SMS00002");
            Assign(name, "SMS00001");
            Assert.True(_manager.CreateBriveriaEnrollBaseline(name, info, true, chosen));
            Assert.Equal(new[] { "SMS00002", "SMS00001" }, Assignments(name));
        }

        [Fact]
        public void EncryptedPrivateKey_AsksForItsPassword_AndAWrongOneIsRefused()
        {
            (string File, string PublicKey) key = Key("Key$Pw6");

            var prompt = new PasswordInputViewModel { CheckKeyFile = key.File, InputPassword = "wrong" };
            Assert.False(prompt.CheckInputValidate());
            Assert.Equal("Wrong Password", prompt.TitleStr);
            prompt.InputPassword = "Key$Pw6";
            Assert.True(prompt.CheckInputValidate());
            Assert.Equal("Enter Password", prompt.TitleStr);

            // The accepted password opens the key for the baseline's public key.
            string name = "Vt-Encrypted-" + _run;
            var info = new BaselineInfo { SelectedSignKeyType = SigningKeyType.Enroll, SignPassword = "Bios$Pw7", SignKeyFile = key.File, SignKeyFilePassword = prompt.InputPassword, ShareFolderPath = TalreRiaTestEnvironment.NewFolder() };
            Assert.True(_manager.CreateBriveriaEnrollBaseline(name, info, false, new List<SMSCollection>()));
            Assert.Equal(Flat(key.PublicKey), Flat(Script(name)["publicKeyString"]));
        }

        [Fact]
        public void UntickedDeployment_DeploysNothing_ThoughCollectionsWereChosenBefore()
        {
            string name = "Vt-NoDeploy-" + _run;
            List<SMSCollection> chosen = _manager.GetGroups(CollectionType.Device);
            var info = new BaselineInfo { SelectedPasswordType = PasswordType.New, NewPassword = "No$Pw8", ShareFolderPath = TalreRiaTestEnvironment.NewFolder() };

            Assert.True(_manager.CreateBriveriaEnrollBaseline(name, info, false, chosen));
            BaselineConfigurationItem baseline = Assert.Single(_manager.GetAllConfigurationBaselines(), b => b.Name == name);
            Assert.True(_manager.ChangeBriveriaEnrollBaseline(baseline, _manager.GetEnrollBaseLineInfo(baseline), false, chosen));
            Assert.Empty(Assignments(name));
        }

        [Fact]
        public void PrintedAndChangedScripts_ShowEveryLineAndVariable_ButNoPassword()
        {
            string name = "Vt-Print-" + _run, secret = Guid.NewGuid().ToString("N");
            var info = new BaselineInfo { SelectedPasswordType = PasswordType.Change, CurrentPassword = "Old" + secret, NewPassword = "New" + secret, SelectedSignKeyType = SigningKeyType.Revocate, SignPassword = "Sign" + secret, ShareFolderPath = TalreRiaTestEnvironment.NewFolder() };
            Assert.True(_manager.CreateBriveriaEnrollBaseline(name, info, false, new List<SMSCollection>()));
            int before = File.ReadAllLines(LogTool.GetCurrLogFile()).Length;

            BaselineConfigurationItem baseline = Assert.Single(_manager.GetAllConfigurationBaselines(), b => b.Name == name);
            _manager.PrintConfigItemScript(baseline);
            // Changing the baseline logs its old and new scripts.
            Assert.True(_manager.ChangeBriveriaEnrollBaseline(baseline, _manager.GetEnrollBaseLineInfo(baseline), false, new List<SMSCollection>()));

            string printed = string.Join("\n", File.ReadAllLines(LogTool.GetCurrLogFile()).Skip(before));
            Assert.DoesNotContain(secret, printed);
            Assert.Contains("$biosNewPassword = \"***\"", printed);
            Assert.Contains("variable:biosCurrentPassword, value:***", printed);
            Assert.Contains("variable:passwordOption, value:1", printed);
        }

        [Fact]
        public async Task AStoreThatThrows_EndsTheCompletePageFailed()
        {
            var vm = new MainViewModel(new InlineDispatcher(), null, null, new FailingSccmFunctionManager(), new SettingManager());
            vm.SelectedCreateBaselineType = CreateType.New;
            vm.NewBaselineName = "Vt-Fail-" + _run;
            vm.SelectedPasswordType = PasswordType.New;
            vm.NewBiosPassword = vm.ConfirmBiosPassword = "Fail$Pw9";

            await vm.StartGenerateProcess();

            Assert.Equal(GeneratingStatus.GeneratingFailed, vm.GeneratingPageStatus);
        }

        [Fact]
        public void SigningKeyChoices_FollowThePasswordChoice_AndUnequalPasswordsStopAtThePasswordPage()
        {
            var vm = new MainViewModel(new InlineDispatcher(), null, null, new FakeSccmFunctionManager(), null);
            vm.SelectedPasswordType = PasswordType.Change;
            vm.SelectedSigningKeyType = SigningKeyType.Revocate;
            // A first password: there is no key to update or revoke yet.
            vm.SelectedPasswordType = PasswordType.New;
            Assert.Equal(SigningKeyType.Skip, vm.SelectedSigningKeyType);
            Assert.Equal((true, false, false), (vm.IsCanSigningKeyEnroll, vm.IsCanSigningKeyUpdate, vm.IsCanSigningKeyRevoke));
            // A change signed with a private key: the key is enrolled already.
            vm.SelectedPasswordType = PasswordType.Change;
            vm.SelectedSigningKeyType = SigningKeyType.Enroll;
            vm.SigningKeyFilePath = "key.pem";
            Assert.Equal((false, true, true), (vm.IsCanSigningKeyEnroll, vm.IsCanSigningKeyUpdate, vm.IsCanSigningKeyRevoke));
            Assert.Equal(SigningKeyType.Skip, vm.SelectedSigningKeyType);

            vm.CurrentBiosPassword = "Old$Pw1";
            vm.NewBiosPassword = "New$Pw2";
            vm.ConfirmBiosPassword = "New$Pw3";
            vm.CmdPasswordNextPage.Execute(null);
            Assert.True(vm.IsPasswordNotMatch);

            // Enroll with the key fields still empty turns the key page's Next off.
            var noKey = new MainViewModel(new InlineDispatcher(), null, null, new FakeSccmFunctionManager(), null);
            Assert.True(noKey.IsEditSigningKeyNextEnabled);
            var changed = new List<string>();
            noKey.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            noKey.SelectedSigningKeyType = SigningKeyType.Enroll;
            Assert.Contains("IsEditSigningKeyNextEnabled", changed);
            Assert.False(noKey.IsEditSigningKeyNextEnabled);
        }

        // Where NextPageFun keeps the password dialog's answer (the page navigation is WPF's, so it is not run here).
        [UnsafeAccessor(UnsafeAccessorKind.Field, Name = "_keyFilePassword")]
        private static extern ref string KeyFilePassword(MainViewModel vm);

        private MainViewModel Wizard(string name)
        {
            var vm = new MainViewModel(new InlineDispatcher(), null, null, _manager, new SettingManager());
            vm.SelectedCreateBaselineType = CreateType.New;
            vm.NewBaselineName = name + _run;
            return vm;
        }

        // The Complete page's run, then the stored baseline's script variables.
        private async Task<Dictionary<string, string>> Generate(MainViewModel vm)
        {
            Assert.True(vm.IsInformationNextEnabled);
            await vm.StartGenerateProcess();
            Assert.Equal(GeneratingStatus.GeneratingComplete, vm.GeneratingPageStatus);
            return Script(vm.InfoBaseline);
        }

        private Dictionary<string, string> Script(string baselineName)
        {
            BaselineConfigurationItem baseline = Assert.Single(_manager.GetAllConfigurationBaselines(), b => b.Name == baselineName);
            new SnippetClass(Environment.MachineName, "", "").GetConfigurationItemListFromBaseline(baseline, out List<ConfigurationItem> items);
            string script = items.Single().Settings.ChildSimpleSettings.OfType<ScriptSetting>().Single().DiscoveryScript.Script;
            return new BriveriaScriptParser().ParseVariables(script.Split('\n'));
        }

        private static string Flat(string text)
        {
            return Regex.Replace(text ?? "", @"\s", "");
        }

        // The Fake site, whose store fails as a site server or share folder error would.
        private class FailingSccmFunctionManager : FakeSccmFunctionManager, ISccmFunctionManager
        {
            public new bool CreateBriveriaEnrollBaseline(string baselineName, BaselineInfo setBaselineInfo, bool isDeploy, List<SMSCollection> collectionId)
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
