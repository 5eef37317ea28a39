/*
 * Sets up process-wide state at startup. It works out the local host's UNC path and logs it, reads
 * the SCCMFake environment variable into IsFake, and registers the view-model locator as the
 * "Locator" resource. It then copies the bundled tool folders from the executable's folder into
 * the folders named by GlobalVariable.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.NetworkInformation;
using System.Windows;
using System.IO;
using TalreRia;
using BrameBex.ViewModel;

namespace BrameBex
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private static string _sccmShareFolder = @"C:\BriveriaSccmShare";
        private static bool _isFake = false;

        /// <summary>
        /// Read-only from outside. It is set once in OnStartup and is true only when SCCMFake
        /// equals "true" in any letter case.
        /// </summary>
        public static bool IsFake
        {
            get => _isFake;
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            var domainName = IPGlobalProperties.GetIPGlobalProperties().DomainName;
            var fullName = GetFullDeviceName();
            // The DNS name wins when it is non-empty: "pc1.corp.local" gives \\pc1.corp.local. An
            // empty result falls back to machine name plus domain, such as \\PC1.corp.local, or
            // \\PC1. when the domain is empty.
            GlobalVariable.LocalHostUNCPath =
                !string.IsNullOrEmpty(fullName) ? $@"\\{fullName}" : $@"\\{Environment.MachineName}.{domainName}";
            LogTool.Log($"localhost UNC path: {GlobalVariable.LocalHostUNCPath}");
            LogTool.Log($"fullName: {fullName}");
            LogTool.Log($"domainName: {domainName}");

            // An unset variable yields null, which never equals "TRUE", so the flag stays false.
            _isFake = Environment.GetEnvironmentVariable("SCCMFake")?.ToUpperInvariant() == "TRUE";
            // The locator reads IsFake when it is built, so it is built here, after the flag is set.
            Resources["Locator"] = new ViewModelLocator();

            // The executable folder is taken from this process's own exe path, and the tool copies
            // run only when it is available.
            var path = Environment.ProcessPath;
            if (path != null)
            {
                LogTool.Log($"Process Path: {path}");

                GlobalVariable.AppFolder = Path.GetDirectoryName(path);
                LogTool.Log($"ExeFolder: {GlobalVariable.AppFolder}");

                // The baseline tool folder is copied first, then the act folder, and both copies
                // run after the locator has been created.
                Utility.CopyFolder(Path.Combine(GlobalVariable.AppFolder, "BRIVERIA_Baseline_Tool"),
                    GlobalVariable.BaselineToolFolder, true);

                Utility.CopyFolder(Path.Combine(GlobalVariable.AppFolder, "act"),
                    GlobalVariable.ActFolder, true);
            }
        }

        /// <summary>
        /// Returns the host name from a DNS lookup of this machine. A thrown lookup is logged and
        /// gives an empty string, which makes OnStartup use the fallback path.
        /// </summary>
        private static string GetFullDeviceName()
        {
            try
            {
                var hostInfo = Dns.GetHostEntry(Dns.GetHostName());
                if (hostInfo != null)
                {
                    return hostInfo.HostName;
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
