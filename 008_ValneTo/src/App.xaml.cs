/*
 * Sets up process-wide state before any page appears. It works out the machine's UNC root and
 * reads a fake-mode switch from the environment. It copies two bundled folders from beside the
 * executable into working folders held in GlobalVariable, and stores error and warning icons as
 * application resources. The view-model locator is created last.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using TalreRia;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;
using CommunityToolkit.Mvvm.Messaging;
using ValneTo.ViewModel;


namespace ValneTo
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Written only in OnStartup and read through IsFake; it is true only when the environment
        /// variable equals TRUE in any letter case, and false when the variable is unset.
        /// </summary>
        private static bool _isFake = false;
        private static string _sccmShareFolder = "C:\\BriveriaSccmShare";
        public static bool IsFake { get { return _isFake; } }
        protected override void OnStartup(StartupEventArgs e)
        {
            IPGlobalProperties ipProperties = IPGlobalProperties.GetIPGlobalProperties();
            string domainName = ipProperties.DomainName;

            string fullName = GetFullDeviceName();

            // A failed DNS lookup yields an empty name, so the root falls back to the machine name
            // plus the IP domain name; for example PC01 and corp.local give \\PC01.corp.local.
            GlobalVariable.LocalHostUNCPath = !string.IsNullOrEmpty(fullName) ? $@"\\{fullName}" : $@"\\{System.Environment.MachineName}.{domainName}";

            LogTool.Log("localhost UNC path: " + GlobalVariable.LocalHostUNCPath, "OnStartup");
            LogTool.Log("fullName: " + fullName, "OnStartup");
            LogTool.Log("domainName: " + domainName, "OnStartup");

            var fakeSetting = System.Environment.GetEnvironmentVariable("SCCMFake");
            // When the variable is missing, the ?. chain yields null, so the comparison is false
            // rather than throwing.
            _isFake = (fakeSetting?.ToUpperInvariant() == "TRUE");

            // This process's own executable path supplies AppFolder.
            string ExecPath = System.Environment.ProcessPath;
            if (ExecPath != null)
            {
                LogTool.Log("Process Path: " + ExecPath, "OnStartup");
                // GetDirectoryName drops the file name, for example C:\Apps\Tool\App.exe gives
                // C:\Apps\Tool.
                GlobalVariable.AppFolder = System.IO.Path.GetDirectoryName(ExecPath);
                LogTool.Log("ExeFolder: " + GlobalVariable.AppFolder, "OnStartup");

                // These copies run only inside this branch, so AppFolder and the working folders
                // stay unset if the path is not available.
                Utility.CopyFolder(System.IO.Path.Combine(GlobalVariable.AppFolder, @"BRIVERIA_Baseline_Tool"), GlobalVariable.BaselineToolFolder, true);
                Utility.CopyFolder(System.IO.Path.Combine(GlobalVariable.AppFolder, @"act"), GlobalVariable.ActFolder, true);

            }
            // Icon errors are logged and swallowed, so startup goes on and still reaches the
            // locator even if the two resources stay unset.
            try
            {
                ImageSource errIcon;
                ImageSource warningIcon;

                // Int32Rect.Empty converts the whole system icon without cropping it.
                errIcon = Imaging.CreateBitmapSourceFromHIcon(System.Drawing.SystemIcons.Error.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                warningIcon = Imaging.CreateBitmapSourceFromHIcon(System.Drawing.SystemIcons.Warning.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());

                App.Current.Resources["ErrorIcon"] = errIcon;
                App.Current.Resources["WarningIcon"] = warningIcon;
            }
            catch (Exception ex)
            {
                LogTool.Log(ex, "OnStartup");
            }

            // The locator reads IsFake when it is built, so it is made only now.
            Resources["Locator"] = new ViewModelLocator();
        }

        /// <summary>
        /// Returns this machine's host name as resolved through DNS, or an empty string when the
        /// lookup throws (the exception is logged) or gives no entry.
        /// </summary>
        private static string GetFullDeviceName()
        {
            try
            {
                IPHostEntry hostEntry = Dns.GetHostEntry(Dns.GetHostName());

                if (hostEntry != null)
                {
                    return hostEntry.HostName;
                }
            }
            catch (Exception ex)
            {
                LogTool.Log(ex, "GetFullDeviceName");
            }

            return "";
        }
    }
}
