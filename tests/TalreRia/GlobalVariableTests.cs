using System;
using System.IO;
using System.Linq;
using TalreRia;
using TalreRia.Managers;
using Xunit;

namespace Security.Tests.TalreRia
{
    // GlobalVariable's share root, SettingManager's source folders under it (Config.ini is read
    // through kernel32 on Windows; here the defaults), and LogTool's log.
    [Collection("TalreRia")]
    public class GlobalVariableTests
    {
        [Fact]
        public void SccmServerShareRoot_IsTheRemoteServerWhenSet_ElseTheLocalHost()
        {
            GlobalVariable.LocalHostUNCPath = @"\\localhost";
            GlobalVariable.RemoteServerPath = @"\\siteserver";
            Assert.Equal(@"\\siteserver", GlobalVariable.SccmServerShareRoot);

            GlobalVariable.RemoteServerPath = "";
            Assert.Equal(@"\\localhost", GlobalVariable.SccmServerShareRoot);
        }

        [Fact]
        public void SettingManager_GivesTheFiveSourceFoldersUnderTheShareRoot()
        {
            GlobalVariable.RemoteServerPath = "";
            GlobalVariable.LocalHostUNCPath = @"\\localhost";

            SettingManager settings = new SettingManager();

            Assert.Equal(new[] { "DriverSource", "PackageSource", "SoftwarePackageSource", "BiosUpdateSource", "BiosSetting" }.Select(f => Path.Combine(@"\\localhost", @"BriveriaSccmShare\" + f)),
                new[] { settings.GetDriverSourceFolderPath(), settings.GetDriverPackageSourceFolderPath(), settings.GetSoftwarePackageSourceFolderPath(), settings.GetBiosUpdateSourceFolderPath(), settings.GetBiosSettingSourceFolderPath() });
        }

        [Fact]
        public void LogTool_AppendsMessagesAndInnerExceptions()
        {
            string marker = Guid.NewGuid().ToString("N");

            Assert.True(LogTool.Log("message " + marker));
            LogTool.Log(new InvalidOperationException("outer " + marker, new IOException("inner " + marker)));

            string[] log = File.ReadAllLines(LogTool.GetCurrLogFile()).Where(l => l.Contains(marker)).ToArray();
            Assert.Matches(@"^\[\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\]\[LogTool_AppendsMessagesAndInnerExceptions\]\[\d+\]: message ", log[0]);
            Assert.EndsWith("ERROR: [outer " + marker + "] ", log[1]);
            Assert.EndsWith("ERROR: [inner " + marker + "] ", log[2]);
        }
    }
}
