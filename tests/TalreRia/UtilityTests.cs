using System.IO;
using System.IO.Compression;
using System.Linq;
using TalreRia;
using Xunit;

namespace Security.Tests.TalreRia
{
    // Utility's file and string functions, and its tool runners over the tool stand-ins.
    [Collection("TalreRia")]
    public class UtilityTests
    {
        [Fact]
        public void CopyFolder_CopiesSubfoldersAndOverwrites()
        {
            string source = TalreRiaTestEnvironment.NewFolder();
            string target = TalreRiaTestEnvironment.NewFolder();
            Directory.CreateDirectory(Path.Combine(source, "sub"));
            File.WriteAllText(Path.Combine(source, "sub", "a.txt"), "new");
            Directory.CreateDirectory(Path.Combine(target, "sub"));
            File.WriteAllText(Path.Combine(target, "sub", "a.txt"), "old");

            Utility.CopyFolder(source, target, true);

            Assert.Equal("new", File.ReadAllText(Path.Combine(target, "sub", "a.txt")));
        }

        [Fact]
        public void ExtractFileToDirectory_CreatesTheFolderAndExtracts()
        {
            string folder = TalreRiaTestEnvironment.NewFolder();
            File.WriteAllText(Path.Combine(folder, "tool.txt"), "tool");
            string zip = Path.Combine(TalreRiaTestEnvironment.NewFolder(), "tool.zip");
            ZipFile.CreateFromDirectory(folder, zip);
            string target = Path.Combine(TalreRiaTestEnvironment.NewFolder(), "new");

            Utility.ExtractFileToDirectory(zip, target);

            Assert.Equal("tool", File.ReadAllText(Path.Combine(target, "tool.txt")));
        }

        [Fact]
        public void IsEncryptedKey_TellsEncryptedFromPlainKeys()
        {
            Assert.True(Utility.IsEncryptedKey(TalreRiaTestEnvironment.Key("pw").File));
            Assert.False(Utility.IsEncryptedKey(TalreRiaTestEnvironment.Key().File));
            Assert.False(Utility.IsEncryptedKey(Path.Combine(TalreRiaTestEnvironment.NewFolder(), "missing.pem")));

            // The traditional format marks encryption on the line after the header.
            string traditional = Path.Combine(TalreRiaTestEnvironment.NewFolder(), "key.pem");
            File.WriteAllLines(traditional, new[] { "-----BEGIN RSA PRIVATE KEY-----", "Proc-Type: 4,ENCRYPTED", "DEK-Info: AES-256-CBC,00112233445566778899AABBCCDDEEFF", "", "MIIE", "-----END RSA PRIVATE KEY-----" });
            Assert.True(Utility.IsEncryptedKey(traditional));
        }

        [Fact]
        public void GenerateRandomString_GivesNewLettersAndDigits()
        {
            string first = Utility.GenerateRandomString(35);

            Assert.Equal(35, first.Length);
            Assert.True(first.All(char.IsAsciiLetterOrDigit));
            Assert.NotEqual(first, Utility.GenerateRandomString(35));
        }

        [Fact]
        public void RemoveWhitespaceOutsideQuotes_KeepsQuotedSpaces()
        {
            Assert.Equal("{\"model name\":\"NB 1400\",\"ids\":[1,2]}", Utility.RemoveWhitespaceOutsideQuotes("{ \"model name\" : \"NB 1400\",\r\n  \"ids\" : [ 1, 2 ] }"));
        }

        [Fact]
        public void RunOpensslCheckKey_AcceptsOnlyTheKeysPassword()
        {
            string key = TalreRiaTestEnvironment.Key("right \"pw\"").File;
            LogTool.Log("check key");
            long logLength = new FileInfo(LogTool.GetCurrLogFile()).Length;

            Assert.True(Utility.RunOpensslCheckKey(key, "right \"pw\""));
            Assert.False(Utility.RunOpensslCheckKey(key, "wrong"));

            // The opened key's text stays out of the log.
            using (FileStream log = File.OpenRead(LogTool.GetCurrLogFile()))
            {
                log.Position = logLength;
                Assert.DoesNotContain("PRIVATE KEY", new StreamReader(log).ReadToEnd());
            }
        }

        [Fact]
        public void RunActSignSettingFileProcess_SucceedsOnlyWhenActSigns()
        {
            string key = TalreRiaTestEnvironment.Key("pw").File;
            File.WriteAllText(Path.Combine(GlobalVariable.ActFolder, "sign.json"), "{\"Camera\":\"Enabled\"}");

            Assert.False(Utility.RunActSignSettingFileProcess(GlobalVariable.ActFolder, key, "wrong", "sign.json"));
            Assert.True(Utility.RunActSignSettingFileProcess(GlobalVariable.ActFolder, key, "pw", "sign.json"));
            Assert.True(File.Exists(Path.Combine(GlobalVariable.ActFolder, "sign.json.sig")));
        }

        [Fact]
        public void RunActguiProcess_WritesTheOutputBesideTheInput()
        {
            string folder = Path.Combine(GlobalVariable.ActguiFolder, "20240101093000_NB 1400");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "in.json"), "{\"Camera\":\"Enabled\"}");

            Assert.True(Utility.RunActguiProcess(GlobalVariable.ActguiFolder, folder, "in.json", "out.json", out string processName));
            Assert.Equal("actgui", processName);
            Assert.Equal("{\"Camera\":\"Enabled\"}", File.ReadAllText(Path.Combine(folder, "out.json")));
        }
    }
}
