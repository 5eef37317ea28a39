/*
 * Resolves configured source folders under a server share root, using an INI file in the
 * application folder. The constructor opens that file into the static ConfigINIFile and writes
 * default folder values when the built-in version number is greater than the stored one. Each
 * getter starts from its built-in default, replaces it with the INI value when the read succeeds,
 * and joins the result onto GlobalVariable.SccmServerShareRoot.
 */
using TalreRia.Interfaces;
using Newtonsoft.Json;
using System;
using System.IO;

namespace TalreRia.Managers
{
    public class SettingManager : ISettingManager
    {
        /// <summary>
        /// Set in CreateIni; it is static, so every instance reads through the file opened by the
        /// most recent constructor.
        /// </summary>
        public static IniControl ConfigINIFile;

        public SettingManager()
        {
            CreateIni();
        }

        public string GetDriverSourceFolderPath()
        {
            string driverSourceFolder = ConfigINI.valueDefaultDriverSourceFolder;
            try
            {
                // Any failure here, including a null ConfigINIFile after a failed CreateIni, is
                // logged and the default is kept; the other four getters work the same way.
                driverSourceFolder = ConfigINIFile.IniReadStringValue(ConfigINI.SectionTool, ConfigINI.KeyDriverSourceFolder);
            }
            catch (Exception ex)
            {
                LogTool.Log(ex.Message, "GetDriverSourceFolderPath");
            }

            // Path.Combine returns the second part alone when it is rooted, so an absolute path
            // stored in the INI replaces the share root.
            return Path.Combine(GlobalVariable.SccmServerShareRoot, driverSourceFolder);
        }

        public string GetDriverPackageSourceFolderPath()
        {
            string driverSourceFolder = ConfigINI.valueDefaultDriverPackageSourceForder;
            try
            {
                driverSourceFolder = ConfigINIFile.IniReadStringValue(ConfigINI.SectionTool, ConfigINI.KeyDriverPackageSourceForder);
            }
            catch (Exception ex)
            {
                LogTool.Log(ex.Message, "GetDriverPackageSourceFolderPath");
            }

            return Path.Combine(GlobalVariable.SccmServerShareRoot, driverSourceFolder);
        }

        public string GetSoftwarePackageSourceFolderPath()
        {
            string sourceFolder = ConfigINI.valueDefaultSoftwarePackageSourceForder;
            try
            {
                sourceFolder = ConfigINIFile.IniReadStringValue(ConfigINI.SectionTool, ConfigINI.KeySoftwarePackageSourceForder);
            }
            catch (Exception ex)
            {
                LogTool.Log(ex.Message, "GetSoftwarePackageSourceFolderPath");
            }

            return Path.Combine(GlobalVariable.SccmServerShareRoot, sourceFolder);
        }

        public string GetBiosUpdateSourceFolderPath()
        {
            string sourceFolder = ConfigINI.valueDefaultBiosUpdateSourceFolder;
            try
            {
                sourceFolder = ConfigINIFile.IniReadStringValue(ConfigINI.SectionTool, ConfigINI.KeyBiosUpdateSourceFolder);
            }
            catch (Exception ex)
            {
                LogTool.Log(ex.Message, "GetBiosUpdateSourceFolderPath");
            }

            return Path.Combine(GlobalVariable.SccmServerShareRoot, sourceFolder);
        }

        public string GetBiosSettingSourceFolderPath()
        {
            string sourceFolder = ConfigINI.valueDefaultBiosSettingSourceFolder;
            try
            {
                sourceFolder = ConfigINIFile.IniReadStringValue(ConfigINI.SectionTool, ConfigINI.KeyBiosSettingSourceFolder);
            }
            catch (Exception ex)
            {
                LogTool.Log(ex.Message, "GetBiosSettingSourceFolderPath");
            }

            return Path.Combine(GlobalVariable.SccmServerShareRoot, sourceFolder);
        }

        /// <summary>
        /// Only exceptions from building the path or logging reach the outer catch; everything from
        /// opening the INI to writing the defaults is swallowed by the inner catch without a log
        /// entry.
        /// </summary>
        private void CreateIni()
        {
            try
            {
                // Create Config.ini
                var configFile = new FileInfo(Path.Combine(GlobalVariable.AppFolder, "Config.ini"));
                LogTool.Log("config path:" + configFile.FullName, "CreateIni");
                try //這邊加 TRY 是為了開啟新版本應用程式不要進來判斷，運行舊版本應用程式時，因會刪除新版本用的新key，造成不正常，先用TRY CATCH 解掉
                {
                    ConfigINIFile = new IniControl(configFile.FullName);
                    // Compared against ConfigINI.valueDefaultVer: a stored 2 with a default of "3"
                    // rewrites all five folder keys and stores 3, while a stored 3 leaves the file
                    // untouched.
                    int confVersion = ConfigINIFile.IniReadIntValue(ConfigINI.SectionTool, ConfigINI.KeyVer);

                    int version = 0;
                    // If the built-in version is not a number, no defaults are written.
                    if (Int32.TryParse(ConfigINI.valueDefaultVer, out version))
                    {
                        if (version > confVersion)  //版本號碼有變動時，按需求把所記錄位置更改，因為讀時並未加上未讀取到ini時應有預設值，所以先以此來寫入
                        {
                            ConfigINIFile.IniWriteValue(ConfigINI.SectionTool, ConfigINI.KeyDriverSourceFolder, ConfigINI.valueDefaultDriverSourceFolder);
                            ConfigINIFile.IniWriteValue(ConfigINI.SectionTool, ConfigINI.KeyDriverPackageSourceForder, ConfigINI.valueDefaultDriverPackageSourceForder);
                            ConfigINIFile.IniWriteValue(ConfigINI.SectionTool, ConfigINI.KeySoftwarePackageSourceForder, ConfigINI.valueDefaultSoftwarePackageSourceForder);
                            ConfigINIFile.IniWriteValue(ConfigINI.SectionTool, ConfigINI.KeyBiosUpdateSourceFolder, ConfigINI.valueDefaultBiosUpdateSourceFolder);
                            ConfigINIFile.IniWriteValue(ConfigINI.SectionTool, ConfigINI.KeyBiosSettingSourceFolder, ConfigINI.valueDefaultBiosSettingSourceFolder);
                            // The version key is written last, so if an earlier write fails the
                            // old version stays and the rewrite is tried again on the next
                            // construction.
                            ConfigINIFile.IniWriteValue(ConfigINI.SectionTool, ConfigINI.KeyVer, ConfigINI.valueDefaultVer);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            catch (Exception ex)
            {
                LogTool.Log(ex.Message, "CreateIni");
            }
        }
    }

}
