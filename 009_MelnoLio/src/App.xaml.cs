/*
 * Prepares process-wide state before any window appears: it builds a UNC path for this machine,
 * reads the SCCMFake switch, creates the view model locator, copies tool folders from beside the
 * executable, and loads two system icons as resources. GetFullDeviceName supplies the DNS host
 * name for the UNC path and returns an empty string on failure so OnStartup can fall back. IsFake
 * and SccmShareFolderLocalPath are read-only views over static fields.
 */
using TalreRia;
using MelnoLio.ViewModel;
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace MelnoLio
{
    /// <summary>
    /// App.xaml 的互動邏輯
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Set once in OnStartup, so any read made before startup runs sees false.
        /// </summary>
        private static bool _isFake = false;

        public static bool IsFake => _isFake;

        /// <summary>
        /// No code in this file changes this path, so SccmShareFolderLocalPath always returns it.
        /// </summary>
        private static string _sccmShareFolder = @"C:\BriveriaSccmShare";

        public static string SccmShareFolderLocalPath => _sccmShareFolder;

        protected override void OnStartup(StartupEventArgs e)
        {
            string domainName = IPGlobalProperties.GetIPGlobalProperties().DomainName;
            string fullName = GetFullDeviceName();
            // Prefers the DNS host name, for example "pc01.example.local" gives
            // "\\pc01.example.local"; only when that lookup returned empty does it join the
            // machine name and the IP domain name with a dot.
            GlobalVariable.LocalHostUNCPath = !string.IsNullOrEmpty(fullName) ? @"\\" + fullName : @"\\" + Environment.MachineName + "." + domainName;
            LogTool.Log("localhost UNC path: " + GlobalVariable.LocalHostUNCPath);
            LogTool.Log($"fullName: {fullName}");
            LogTool.Log($"domainName: {domainName}");

            // Case-insensitive: "true" or "True" set the flag, while an unset variable gives null
            // and other text such as "1" leaves it false.
            _isFake = Environment.GetEnvironmentVariable("SCCMFake")?.ToUpperInvariant() == "TRUE";
            // The locator reads IsFake when it is built, so it is built here, after the flag is set.
            Resources["Locator"] = new ViewModelLocator();

            // The tool folders are copied only when this process's exe path is available, because
            // they lie beside it.
            var path = Environment.ProcessPath;
            if (path != null)
            {
                LogTool.Log($"Process Path: {path}");
                GlobalVariable.AppFolder = System.IO.Path.GetDirectoryName(path);

                LogTool.Log("ExeFolder: " + GlobalVariable.AppFolder);

                // copy baseline tool folder to specific folder
                Utility.CopyFolder(System.IO.Path.Combine(GlobalVariable.AppFolder, "BRIVERIA_Baseline_Tool"), GlobalVariable.BaselineToolFolder, true);

                // copy act folder to specific folder
                Utility.CopyFolder(System.IO.Path.Combine(GlobalVariable.AppFolder, "act"), GlobalVariable.ActFolder, true);

                // extract actgui.zip to temp, and copy to specific folder
                var tempExtractFolder = System.IO.Path.Combine(GlobalVariable.AppDataFolder, "_tmpActgui");
                // A leftover extract folder is removed first so files from an earlier run are not
                // copied on; if deletion fails the error is only logged and extraction still
                // proceeds.
                try
                {
                    if (System.IO.Directory.Exists(tempExtractFolder))
                    {
                        System.IO.Directory.Delete(tempExtractFolder, true);
                    }
                }
                catch (Exception ex)
                {
                    LogTool.Log(ex);
                }

                Utility.ExtractFileToDirectory(System.IO.Path.Combine(GlobalVariable.AppFolder, "actgui.zip"), tempExtractFolder);

                Utility.CopyFolder(tempExtractFolder, GlobalVariable.ActguiFolder, true);
            }

            try
            {
                // Both resources are assigned only after both conversions succeed, so a failure in
                // either leaves neither resource set.
                ImageSource errorImage = Imaging.CreateBitmapSourceFromHIcon(System.Drawing.SystemIcons.Error.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                ImageSource warnImage = Imaging.CreateBitmapSourceFromHIcon(System.Drawing.SystemIcons.Warning.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());

                Application.Current.Resources["ErrorIcon"] = errorImage;
                Application.Current.Resources["WarningIcon"] = warnImage;
            }
            catch (Exception ex)
            {
                LogTool.Log(ex);
            }
        }

        private static string GetFullDeviceName()
        {
            try
            {
                // A lookup exception is logged and yields the empty string that OnStartup treats
                // as "not found".
                IPHostEntry ipHostEntry = Dns.GetHostEntry(Dns.GetHostName());
                if (ipHostEntry != null)
                {
                    return ipHostEntry.HostName;
                }
            }
            catch (System.Exception ex)
            {
                LogTool.Log(ex);
            }

            return "";
        }
    }
}
