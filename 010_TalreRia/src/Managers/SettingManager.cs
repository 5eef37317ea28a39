using TalreRia.Interfaces;
using Newtonsoft.Json;
using System;
using System.IO;

namespace TalreRia.Managers
{
    public class SettingManager : ISettingManager
    {
        public static IniControl ConfigINIFile;

        public SettingManager()
        {
            CreateIni();
        }

        public string GetDriverSourceFolderPath()
        {
            string driverSourceFolder = "BriveriaSccmShare\\DriverSource";
            try
            {
                driverSourceFolder = ConfigINIFile.IniReadStringValue("BRIVERIASccmPlugin", "DriverSourceFolder");
            }
            catch (Exception ex)
            {
                LogTool.Log(ex.Message, "GetDriverSourceFolderPath");
            }

            return Path.Combine(GlobalVariable.SccmServerShareRoot, driverSourceFolder);
        }

        public string GetDriverPackageSourceFolderPath()
        {
            string driverSourceFolder = "BriveriaSccmShare\\PackageSource";
            try
            {
                driverSourceFolder = ConfigINIFile.IniReadStringValue("BRIVERIASccmPlugin", "DriverPackageSourceForder");
            }
            catch (Exception ex)
            {
                LogTool.Log(ex.Message, "GetDriverPackageSourceFolderPath");
            }

            return Path.Combine(GlobalVariable.SccmServerShareRoot, driverSourceFolder);
        }

        public string GetSoftwarePackageSourceFolderPath()
        {
            string driverSourceFolder = "BriveriaSccmShare\\SoftwarePackageSource";
            try
            {
                driverSourceFolder = ConfigINIFile.IniReadStringValue("BRIVERIASccmPlugin", "SoftwarePackageSourceForder");
            }
            catch (Exception ex)
            {
                LogTool.Log(ex.Message, "GetSoftwarePackageSourceFolderPath");
            }

            return Path.Combine(GlobalVariable.SccmServerShareRoot, driverSourceFolder);
        }

        public string GetBiosUpdateSourceFolderPath()
        {
            string driverSourceFolder = "BriveriaSccmShare\\BiosUpdateSource";
            try
            {
                driverSourceFolder = ConfigINIFile.IniReadStringValue("BRIVERIASccmPlugin", "BiosUpdateSourceFolder");
            }
            catch (Exception ex)
            {
                LogTool.Log(ex.Message, "GetBiosUpdateSourceFolderPath");
            }

            return Path.Combine(GlobalVariable.SccmServerShareRoot, driverSourceFolder);
        }

        public string GetBiosSettingSourceFolderPath()
        {
            string driverSourceFolder = "BriveriaSccmShare\\BiosSetting";
            try
            {
                driverSourceFolder = ConfigINIFile.IniReadStringValue("BRIVERIASccmPlugin", "BiosSettingSourceFolder");
            }
            catch (Exception ex)
            {
                LogTool.Log(ex.Message, "GetBiosSettingSourceFolderPath");
            }

            return Path.Combine(GlobalVariable.SccmServerShareRoot, driverSourceFolder);
        }

        private void CreateIni()
        {
            try
            {
                // Create Config.ini
                var configp = new FileInfo(Path.Combine(GlobalVariable.AppFolder, "Config.ini"));
                LogTool.Log("config path:" + configp.FullName, "CreateIni");
                try //這邊加 TRY 是為了開啟新版本應用程式不要進來判斷，運行舊版本應用程式時，因會刪除新版本用的新key，造成不正常，先用TRY CATCH 解掉
                {
                    ConfigINIFile = new IniControl(configp.FullName);
                    int confVersion = ConfigINIFile.IniReadIntValue("BRIVERIASccmPlugin", "Version");

                    int version = 0;
                    if (Int32.TryParse("6", out version))
                    {
                        if (version > confVersion)  //版本號碼有變動時，按需求把所記錄位置更改，因為讀時並未加上未讀取到ini時應有預設值，所以先以此來寫入
                        {
                            ConfigINIFile.IniWriteValue("BRIVERIASccmPlugin", "DriverSourceFolder", "BriveriaSccmShare\\DriverSource");
                            ConfigINIFile.IniWriteValue("BRIVERIASccmPlugin", "DriverPackageSourceForder", "BriveriaSccmShare\\PackageSource");
                            ConfigINIFile.IniWriteValue("BRIVERIASccmPlugin", "SoftwarePackageSourceForder", "BriveriaSccmShare\\SoftwarePackageSource");
                            ConfigINIFile.IniWriteValue("BRIVERIASccmPlugin", "BiosUpdateSourceFolder", "BriveriaSccmShare\\BiosUpdateSource");
                            ConfigINIFile.IniWriteValue("BRIVERIASccmPlugin", "BiosSettingSourceFolder", "BriveriaSccmShare\\BiosSetting");
                            ConfigINIFile.IniWriteValue("BRIVERIASccmPlugin", "Version", "6");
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
