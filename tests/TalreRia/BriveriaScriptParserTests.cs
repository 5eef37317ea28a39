using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using TalreRia;
using TalreRia.Enums;
using TalreRia.Model;
using Xunit;

namespace Security.Tests.TalreRia
{
    // BriveriaScriptParser builds the baseline script (with the openssl and act stand-ins in the
    // tool folders) and reads it back from the stored script text, split as the baseline reader splits it.
    [Collection("TalreRia")]
    public class BriveriaScriptParserTests
    {
        private static string[] StoreAndRead(BaselineInfo info)
        {
            string script = string.Join("\r\n", new BriveriaScriptParser().CreateNewBaseLineScirpt(info)) + "\r\n";
            return script.Split(new[] { "\n" }, StringSplitOptions.None);
        }

        [Fact]
        public void CreateNewBaseLineScirpt_BuildsTheScript_GetEnrollBaseLineInfoReadsItBack()
        {
            string folder = TalreRiaTestEnvironment.NewFolder();
            (string key, string publicKey) = TalreRiaTestEnvironment.Key("k$y\"pw");
            string settings = Path.Combine(folder, "settings.json");
            File.WriteAllText(settings, "{\"Wake on LAN\":\"Enabled\"}");
            File.WriteAllLines(Path.Combine(GlobalVariable.AppFolder, "BIOS_Authentication_Base.ps1"), new[] { "#fuction Apply-Baseline", "$notAVariable = 1" });
            using (ZipArchive zip = ZipFile.Open(Path.Combine(GlobalVariable.AppFolder, "ccgrpc.zip"), ZipArchiveMode.Create))
            {
                zip.CreateEntry("ccgrpc.ps1");
            }
            BaselineInfo info = new BaselineInfo
            {
                SelectedPasswordType = PasswordType.Change,
                CurrentPassword = "old\"pw$1",
                NewPassword = "new`pw",
                SelectedSignKeyType = SigningKeyType.Enroll,
                SignPassword = "new`pw",
                SignKeyFile = key,
                SignKeyFilePassword = "k$y\"pw",
                IsSetBIOSSetting = true,
                SelectBiosSettingType = BiosSettingType.SetKey,
                BiosSettingModel = "NB 1400",
                SettingFile = settings,
                SettingFileSource = settings,
                ShareFolderPath = Path.Combine(folder, "share"),
            };

            string[] lines = StoreAndRead(info);
            BaselineInfo read = new BriveriaScriptParser().GetEnrollBaseLineInfo(lines);

            Assert.Equal(PasswordType.Change, read.SelectedPasswordType);
            Assert.Equal(info.CurrentPassword, read.CurrentPassword);
            Assert.Equal(info.NewPassword, read.NewPassword);
            Assert.Equal(SigningKeyType.Enroll, read.SelectedSignKeyType);
            Assert.Equal(info.SignPassword, read.SignPassword);
            Assert.Equal(key, read.SignKeyFile);
            Assert.Equal(publicKey, read.SignPublicKey);
            Assert.True(read.IsSetBIOSSetting);
            Assert.Equal(BiosSettingType.SetKey, read.SelectBiosSettingType);
            Assert.Equal(("NB 1400", settings, settings), (read.BiosSettingModel, read.SettingFile, read.SettingFileSource));
            Assert.Equal(info.ShareFolderPath, read.ShareFolderPath);
            Assert.Equal(35, read.PasswordDoneKey.Length);
            Assert.Equal(35, read.BaselineDoneKey.Length);
            Assert.Contains("#fuction Apply-Baseline\r", lines);
            Assert.DoesNotContain("notAVariable", new BriveriaScriptParser().ParseVariables(lines).Keys);
            Assert.True(File.Exists(Path.Combine(info.ShareFolderPath, "ccgrpc.ps1")));
            Assert.Equal(File.ReadAllText(settings), File.ReadAllText(Path.Combine(info.ShareFolderPath, "bios_setting.json")));
            Assert.True(new FileInfo(Path.Combine(info.ShareFolderPath, "bios_setting.json.sig")).Length > 0);

            // Stored again unchanged, the script keeps its public key and its enrolled flag.
            var again = new BriveriaScriptParser().ParseVariables(StoreAndRead(read));
            Assert.Equal((publicKey, "$True", read.PasswordDoneKey), (again["publicKeyString"], again["enrolled"], again["biosAdminPasswordSetDoneKey"]));
        }

        [Fact]
        public void GetEnrollBaseLineInfo_ReadsARevocationBackAsRevocate()
        {
            BaselineInfo info = new BaselineInfo { SelectedSignKeyType = SigningKeyType.Revocate, SignPassword = "pw" };

            BaselineInfo read = new BriveriaScriptParser().GetEnrollBaseLineInfo(StoreAndRead(info));

            Assert.Equal(SigningKeyType.Revocate, read.SelectedSignKeyType);
            Assert.Equal(PasswordType.Skip, read.SelectedPasswordType);
            Assert.Equal(BiosSettingType.SetPassword, read.SelectBiosSettingType);
        }
    }
}
