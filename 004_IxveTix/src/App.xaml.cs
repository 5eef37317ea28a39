/*
 * Runs the startup checks and setup before any view model is created. It ends the process unless
 * the first command-line argument selects a driver or a software package. It then builds the local
 * machine's UNC path from DNS, or from the machine and domain names, and reads the fake-mode
 * switch from the environment. It records the folder of the running executable, logging each
 * value, and only after all of that creates the view model locator as an application resource.
 */
using System;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Windows;
using TalreRia;
using IxveTix.Parameter;
using IxveTix.ViewModel;

namespace IxveTix
{
    /// <summary>
    /// App.xaml 的互動邏輯
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Set once in OnStartup and read through IsFake; it stays false until OnStartup reaches
        /// that step.
        /// </summary>
        private static bool _isFake = false;
        public static bool IsFake
        {
            get
            {
                return _isFake;
            }
        }

        private static string _sccmShareFolder = @"C:\BriveriaSccmShare";

        /// <summary>
        /// 當應用程式啟動時，觸發的事件。
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            //檢查傳入的參數是否都不合法，若都不合法則結束程式。
            if (!AppParameter.IsDriverPackage && !AppParameter.IsSoftwarePackage)
            {
                //結束程式。
                Environment.Exit(0);
            }

            //取得網域名稱。
            string domainName = IPGlobalProperties.GetIPGlobalProperties().DomainName;

            //取得目前使用電腦的全域設備名稱。
            string fullName = GetFullDeviceName();

            //組合出localhost的UNC路徑。
            GlobalVariable.LocalHostUNCPath = !string.IsNullOrEmpty(fullName) ? @"\\" + fullName : @"\\" + Environment.MachineName + "." + domainName;

            // The path is the DNS host name with a leading double backslash, e.g.
            // "pc01.corp.local" gives "\\pc01.corp.local". When the lookup returns an empty
            // string, the machine and domain names are joined instead, e.g. "PC01" and
            // "corp.local" give "\\PC01.corp.local".
            LogTool.Log("localhost UNC path: " + GlobalVariable.LocalHostUNCPath);

            LogTool.Log("fullName: " + fullName);
            LogTool.Log("domainName: " + domainName);

            // True only when SCCMFake is set to "true" in any letter case. When the variable is
            // missing, the null-conditional yields null and the comparison gives false.
            _isFake = System.Environment.GetEnvironmentVariable("SCCMFake")?.ToUpperInvariant() == "TRUE";


            // This process's own exe path supplies the folder. If it is not available, AppFolder
            // is left unset.
            var path = Environment.ProcessPath;
            if (path != null)
            {

                LogTool.Log("Process Path: " + path);

                // Keeps only the directory part, e.g. "C:\Tools\IxveTix.exe" gives "C:\Tools".
                GlobalVariable.AppFolder = Path.GetDirectoryName(path);

                LogTool.Log("ExeFolder: " + GlobalVariable.AppFolder);
            }

            // The locator reads IsFake when it is built, so it is made only now.
            Resources["Locator"] = new ViewModelLocator();
        }

        /// <summary>
        /// 獲得目前使用電腦的全域設備名稱。
        /// </summary>
        /// <returns>回傳該設備的全域名稱。</returns>
        private static string GetFullDeviceName()
        {
            // Any exception from the DNS lookup is logged and turned into an empty string, which
            // makes OnStartup fall back to the machine and domain names.
            try
            {
                IPHostEntry iphostEntry = Dns.GetHostEntry(Dns.GetHostName());
                if (iphostEntry != null)
                {
                    // HostName of the entry resolved from the local host name; this is the value
                    // OnStartup prefers for the UNC path.
                    return iphostEntry.HostName;
                }
            }
            catch (Exception ex)
            {
                LogTool.Log(ex);
            }

            return "";
        }
    }
}
