/*
 * Static helpers for a Windows host: recursive folder copy, whitespace stripping outside quoted
 * text, creating and checking a network share through WMI and command-line tools, and running
 * external tools (PowerShell, openssl, act, actgui) to derive and check keys and to sign or build
 * BIOS setting files. CopyFolder, the WMI share helpers, the registry read and the unzip catch
 * their own exceptions and report failure only through a bool, an empty result or a log line. The
 * process runners let exceptions through and read redirected output before waiting for exit.
 * HandleShareFolder chains the share helpers: it picks a folder path, lets CheckShareFolder remove
 * a same-named share that points elsewhere, then creates the share if needed.
 */
using DalneLia;
using DalneLia.Network;
using Flurl;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Management;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using static System.Net.Mime.MediaTypeNames;

namespace TalreRia
{
    public static class Utility
    {

        #region file functions
        /// <summary>
        /// Recursive copy; a null, empty or missing source, or an empty target, does nothing. An
        /// exception, such as an existing file with overwrite false, is logged and ends the copy at
        /// that folder level only: each recursive call has its own catch, so the parent goes on
        /// with its next subfolder.
        /// </summary>
        public static void CopyFolder(string sourceFolder, string targetFolder, bool overwrite)
        {
            try
            {
                if (string.IsNullOrEmpty(sourceFolder) || string.IsNullOrEmpty(targetFolder) || !Directory.Exists(sourceFolder))
                {
                    return;
                }

                // 檢查目標資料夾是否存在，如果不存在則創建
                if (!Directory.Exists(targetFolder))
                {
                    Directory.CreateDirectory(targetFolder);
                }
                // 複製檔案
                foreach (var file in Directory.GetFiles(sourceFolder))
                {
                    var fileName = Path.GetFileName(file);
                    var destFile = Path.Combine(targetFolder, fileName);
                    File.Copy(file, destFile, overwrite);
                }
                // 複製子資料夾
                foreach (var directory in Directory.GetDirectories(sourceFolder))
                {
                    var directoryName = Path.GetFileName(directory);
                    var destDirectory = Path.Combine(targetFolder, directoryName);
                    CopyFolder(directory, destDirectory, overwrite);
                }
            }
            catch (Exception ex)
            {
                LogTool.Log(ex, "CopyFolder");
            }
        }
        #endregion

        #region raw string format
        /// <summary>
        /// The regex tries the quoted alternative first at each position, so a whole quoted run is
        /// matched and kept: x = "a b" becomes x="a b". A quote with no closing partner never
        /// matches, so whitespace after it is removed too.
        /// </summary>
        public static string RemoveWhitespaceOutsideQuotes(string input)
        {
            // 正則表達式模式：匹配雙引號內的內容以及所有空格
            string pattern = @"(""[^""]*""|\s+)";
            // 使用正則表達式替换：保留雙引號内的内容，去掉空格
            return Regex.Replace(input, pattern, match =>
            {
                // 如果匹配的是雙引號内的内容，则保留
                if (match.Value.StartsWith("\"") && match.Value.EndsWith("\""))
                {
                    return match.Value;  // 保留雙引號內的內容
                }
                // 如果匹配的是空格，则去除
                return "";  // 去掉所有空格
            });
        }

        #endregion

        #region share folder functions
        /// <summary>
        /// Picks the local folder to share: a local registry root gives root\shareName and a UNC
        /// registry root gives none. With no registry root, the default is used only when
        /// GlobalVariable.RemoteServerPath is empty. An empty path means nothing is checked or
        /// created.
        /// </summary>
        public static void HandleShareFolder()
        {
            string shareName = "BriveriaSccmShare"; // 設置默認的共用名稱

            string path = "";
            string fullShareFolderPath = "";
            if (TryGetShareFolderRootPath(out path))
            {
                if (!IsNetworkPath(path))
                {
                    fullShareFolderPath = Path.Combine(path, shareName);
                }
            }
            else
            {
                if (string.IsNullOrEmpty(GlobalVariable.RemoteServerPath))
                {
                    fullShareFolderPath = @"C:\" + shareName; // 設置默認的共用資料夾路徑
                }
            }

            // CheckShareFolder must run first because it deletes a same-named share at another
            // path; only after that can net share reuse the name.
            if (!string.IsNullOrEmpty(fullShareFolderPath))
            {
                // 檢查共用資料夾是否已存在
                if (!CheckShareFolder(shareName, fullShareFolderPath))
                {
                    // 創建共用資料夾
                    CreateSharedFolder(fullShareFolderPath, shareName);
                }
            }
        }

        /// <summary>
        /// Neither command's exit code is checked, so this returns normally even when sharing
        /// fails; only exceptions thrown here are logged.
        /// </summary>
        private static void CreateSharedFolder(string folderPath, string shareName)
        {
            try
            {
                // 檢查本地資料夾是否已存在
                if (!Directory.Exists(folderPath))
                {
                    Directory.CreateDirectory(folderPath);
                }

                // 使用 net share 命令創建共用資料夾：系統管理員可完全控制，其他使用者唯讀
                string netShareCommand = $"net share {shareName}=\"{folderPath}\" /GRANT:Administrators,FULL /GRANT:Everyone,READ";

                // 確保每個使用者都能讀取這個共用資料夾內容
                string everyoneRead = $"Everyone:(OI)(CI)RX";

                // Share first, then NTFS rights: network readers need both the share-level READ
                // and the folder's RX right, and icacls' (OI)(CI) flags make that right inherit to
                // existing and later files and subfolders.
                RunCommand(netShareCommand);

                // 修改此資料夾下的所有檔案為可讀取
                RunCommand($"icacls \"{folderPath}\" /grant {everyoneRead}");
            }
            catch (Exception e)
            {
                LogTool.Log(e, "CreateSharedFolder");
            }
        }

        /// <summary>
        /// Deletes the first share whose name equals shareName exactly, and returns true only after
        /// that delete succeeds; results and errors go to the console, not LogTool.
        /// </summary>
        public static bool RemoveShareFolder(string shareName)
        {
            bool ret = false;
            try
            {
                // 創建 ManagementObjectSearcher
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_Share");

                foreach (ManagementObject share in searcher.Get())
                {
                    // 找到指定的共享資料夾
                    if (share["Name"].ToString() == shareName)
                    {
                        // 取消共享
                        share.Delete();
                        ret = true;
                        Console.WriteLine($"共用名稱 '{shareName}' 已取消共用。");
                        break;
                    }
                }
                if (ret == false)
                {
                    Console.WriteLine($"未找到共用名稱 '{shareName}'。");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"發生錯誤: {ex.Message}");
            }

            return ret;
        }

        /// <summary>
        /// Returns true only when a share named checkName already points at checkPath. A same-named
        /// share at any other path is deleted and false is returned, so the caller recreates it;
        /// paths are compared as plain strings, so letter case and trailing separators count.
        /// </summary>
        private static bool CheckShareFolder(string checkName, string checkPath)
        {
            bool ret = false;

            try
            {
                // 創建 ManagementObjectSearcher
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_Share");

                foreach (ManagementObject share in searcher.Get())
                {
                    string shareName = share["Name"].ToString();
                    string sharePath = share["Path"]?.ToString() ?? "無路徑";

                    LogTool.Log($"共用名稱: {shareName}, 路徑: {sharePath}", "CheckShareFolder");

                    if (shareName == checkName)
                    {
                        if (sharePath != checkPath)
                        {
                            // 取消共享
                            share.Delete();
                            LogTool.Log($"共用名稱 '{shareName}' 已取消共用。", "CheckShareFolder");
                        }
                        else
                        {
                            ret = true;
                        }
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                LogTool.Log(ex, "CheckShareFolder");
            }

            return ret;
        }

        /// <summary>
        /// Reverse lookup: returns the first share whose path equals localPath exactly, or an empty
        /// string for null or empty input, no match or a WMI error.
        /// </summary>
        public static string GetShareFolderNameByLocalPath(string localPath)
        {
            string ret = "";

            if (string.IsNullOrEmpty(localPath))
            {
                return ret;
            }

            try
            {
                // 創建 ManagementObjectSearcher
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_Share");

                foreach (ManagementObject share in searcher.Get())
                {
                    string shareName = share["Name"].ToString();
                    string sharePath = share["Path"]?.ToString() ?? "無路徑";

                    LogTool.Log($"共用名稱: {shareName}, 路徑: {sharePath}", "GetShareFolderNameByLocalPath");

                    if (sharePath == localPath)
                    {
                        ret = shareName;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                LogTool.Log(ex, "GetShareFolderNameByLocalPath");
            }

            return ret;
        }

        /// <summary>
        /// True only when the HKLM value exists and is a non-empty string; otherwise folderPath
        /// stays empty. A missing key or value is logged, but an empty value is not.
        /// </summary>
        public static bool TryGetShareFolderRootPath(out string folderPath)
        {
            bool ret = false;
            folderPath = "";

            try
            {
                string keyPath = @"SOFTWARE\BRIVERIA\BRIVERIA Config Manager";
                string valueName = "SharedFolderPath";

                // 開啟登錄表項
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(keyPath))
                {
                    if (key != null)
                    {
                        // 讀取指定的值
                        object value = key.GetValue(valueName);
                        if (value != null)
                        {

                            string val = value.ToString();
                            if (!string.IsNullOrEmpty(val))
                            {
                                folderPath = val;
                                ret = true;
                            }
                        }
                        else
                        {
                            LogTool.Log("SharedFolderPath 值不存在。", "TryGetShareFolderRootPath");
                        }
                    }
                    else
                    {
                        LogTool.Log($"登錄表路徑不存在。", "TryGetShareFolderRootPath");
                    }
                }
            }
            catch (Exception ex)
            {
                LogTool.Log(ex, "TryGetShareFolderRootPath");
            }

            return ret;
        }

        /// <summary>
        /// Only the UNC flag is checked: \\server\share gives true and C:\data gives false.
        /// </summary>
        public static bool IsNetworkPath(string path)
        {
            Uri uri = new Uri(path, UriKind.RelativeOrAbsolute);
            return uri.IsUnc;  // UNC 路径表示它是网络路径
        }

        /// <summary>
        /// Runs the command through cmd /c with no window and echoes its standard output to the
        /// console once it ends. Reading to the end before WaitForExit keeps a full output pipe
        /// from blocking the child. The exit code is ignored.
        /// </summary>
        private static void RunCommand(string command)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo("cmd", "/c " + command)
            {
                RedirectStandardOutput = true,
                UseShellExecute = false,
                CreateNoWindow = true
            };

            using (Process process = new Process { StartInfo = startInfo })
            {
                process.Start();

                Console.WriteLine(process.StandardOutput.ReadToEnd());
                process.WaitForExit();
            }
        }

        public static string GenerateRandomString(int length)
        {
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
            StringBuilder result = new StringBuilder(length);

            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
            {
                byte[] buffer = new byte[1];
                for (int i = 0; i < length; i++)
                {
                    // There are 62 characters and 248 is 4 × 62, so only bytes 0–247 are used and
                    // each character is picked by exactly four byte values; bytes 248–255 are
                    // drawn again, which keeps the choice uniform. A length of 0 returns an empty
                    // string.
                    do
                    {
                        random.GetBytes(buffer);
                    } while (buffer[0] >= 248);
                    result.Append(chars[buffer[0] % chars.Length]);
                }
            }
            return result.ToString();
        }

        #endregion

        #region bios setting process

        /// <summary>
        /// Escapes a value for placement between double quotes on a Windows command line:
        /// backslashes before a quote are doubled and the quote becomes \", and trailing
        /// backslashes are doubled so the closing quote the caller adds stays a quote. For example
        /// a\"b becomes a\\\"b and C:\dir\ becomes C:\dir\\. Null or empty is returned unchanged.
        /// </summary>
        private static string EscapeArgument(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            string escaped = Regex.Replace(value, @"(\\*)""", @"$1$1\""");
            return Regex.Replace(escaped, @"(\\+)$", @"$1$1");
        }

        /// <summary>
        /// Runs the PowerShell script by relative name, so it must be in workingDirectory. Standard
        /// output becomes pwbase64 untrimmed, so any trailing line break the script prints stays in
        /// it; success needs exit code 0 and nothing on standard error.
        /// </summary>
        public static bool RunPasswordBase64Script(string workingDirectory, string scriptFile, string privateKeyFile, string password, out string pwbase64)
        {

            pwbase64 = "";

            var startInfo = new ProcessStartInfo
            {
                FileName = "powershell.exe",
                Arguments = $"-ExecutionPolicy Bypass -File .\\{scriptFile} -PrivateKey \"{EscapeArgument(privateKeyFile)}\" -Password \"{EscapeArgument(password)}\"",
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                CreateNoWindow = true,
                WorkingDirectory = workingDirectory
            };

            using (Process process = new Process())
            {
                process.StartInfo = startInfo;
                process.Start();

                pwbase64 = process.StandardOutput.ReadToEnd();
                string err = process.StandardError.ReadToEnd();

                process.WaitForExit();

                LogTool.Log($"Process ExitCode: {process.ExitCode}", "RunPasswordBase64Script");
                return (process.ExitCode == 0 && string.IsNullOrEmpty(err));
            }
        }

        /// <summary>
        /// Writes the public key of privateKeyFile to outputFileName with openssl rsa -pubout;
        /// relative names resolve against workingDirectory. -passin is added only for a non-empty
        /// password. Only the exit code decides success; standard error is read but not logged.
        /// </summary>
        public static bool RunOpensslPublicKey(string workingDirectory, string exeFile, string privateKeyFile, string keyPassword, string outputFileName)
        {
            string arguments;
            if (string.IsNullOrEmpty(keyPassword))
            {
                arguments = $"rsa -in  \"{EscapeArgument(privateKeyFile)}\"  -pubout -out  \"{EscapeArgument(outputFileName)}\"";
            }
            else
            {
                arguments = $"rsa -in  \"{EscapeArgument(privateKeyFile)}\"  -pubout -out  \"{EscapeArgument(outputFileName)}\" -passin pass:\"{EscapeArgument(keyPassword)}\"";
            }

            var startInfo = new ProcessStartInfo
            {
                FileName = Path.Combine(workingDirectory, exeFile),
                Arguments = arguments,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                CreateNoWindow = true,
                WorkingDirectory = workingDirectory
            };

            using (Process process = new Process { StartInfo = startInfo })
            {
                process.StartInfo = startInfo;
                process.Start();
                string err = process.StandardError.ReadToEnd();
                process.WaitForExit();
                LogTool.Log($"Process ExitCode: {process.ExitCode}", "RunOpensslPublicKey");
                return (process.ExitCode == 0);
            }
        }

        /// <summary>
        /// Copies the key into GlobalVariable.BaselineToolFolder, replacing any file of the same
        /// name, because openssl is given only the file name and resolves it against that folder.
        /// The copy is outside any try, so a missing source throws to the caller. True means
        /// openssl's -check passed with the given password; both outputs are logged.
        /// </summary>
        public static bool RunOpensslCheckKey(string privateKeyFilePath, string keyPassword)
        {
            string workingDirectory = GlobalVariable.BaselineToolFolder;
            string exeFile = "openssl.exe";
            string privateKeyFile = Path.GetFileName(privateKeyFilePath);
            string movetoPath = Path.Combine(GlobalVariable.BaselineToolFolder, privateKeyFile);
            File.Copy(privateKeyFilePath, movetoPath, true);
            LogTool.Log("move sign key file end = " + movetoPath, "RunOpensslCheckKey");
            string arguments = $"rsa -in  \"{EscapeArgument(privateKeyFile)}\" -passin pass:\"{EscapeArgument(keyPassword)}\" -check -noout";

            var startInfo = new ProcessStartInfo
            {
                FileName = Path.Combine(workingDirectory, exeFile),
                Arguments = arguments,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                CreateNoWindow = true,
                WorkingDirectory = workingDirectory
            };

            // 啟動程序
            using (Process process = new Process { StartInfo = startInfo })
            {
                process.StartInfo = startInfo;
                process.Start();
                string output = process.StandardOutput.ReadToEnd();
                string error = process.StandardError.ReadToEnd();
                process.WaitForExit();

                // 輸出結果
                LogTool.Log("ouput: " + output, "RunOpensslCheckKey");
                LogTool.Log("error: " + error, "RunOpensslCheckKey");

                return (process.ExitCode == 0);
            }
        }

        /// <summary>
        /// Signs settingFile with act.exe from workingDirectory; --pwd is added only for a
        /// non-empty password, and success is exit code 0.
        /// </summary>
        public static bool RunActSignSettingFileProcess(string workingDirectory, string privateKeyFile, string keyPassword, string settingFile)
        {
            string arguments;
            if (string.IsNullOrEmpty(keyPassword))
            {
                arguments = $"--sign --input \"{EscapeArgument(settingFile)}\" --signingkey \"{EscapeArgument(privateKeyFile)}\"";
            }
            else
            {
                arguments = $"--sign --input \"{EscapeArgument(settingFile)}\" --signingkey \"{EscapeArgument(privateKeyFile)}\" --pwd \"{EscapeArgument(keyPassword)}\"";
            }

            var startInfo = new ProcessStartInfo
            {
                FileName = Path.Combine(workingDirectory, "act.exe"),
                Arguments = arguments,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                CreateNoWindow = true,
                WorkingDirectory = workingDirectory
            };

            // 啟動程序
            using (Process process = new Process { StartInfo = startInfo })
            {
                process.StartInfo = startInfo;
                process.Start();
                string error = process.StandardError.ReadToEnd();
                process.WaitForExit();

                LogTool.Log($"Process ExitCode: {process.ExitCode}", "RunActSignSettingFileProcess");
                return (process.ExitCode == 0);
            }
        }

        /// <summary>
        /// Runs actgui.exe with -s, using workingDirectory as the output folder when none is given,
        /// and waits for it to exit. It returns true whatever the exit code, which is only logged;
        /// processName is the executable name without extension, the form
        /// Process.GetProcessesByName matches.
        /// </summary>
        public static bool RunActguiProcess(string workingDirectory, string outputFolderPath, string inputFile, string outputFile, out string processName)
        {
            string exeFile = "actgui.exe";
            processName = "actgui";

            if (string.IsNullOrEmpty(outputFolderPath))
            {
                outputFolderPath = workingDirectory;
            }

            var startInfo = new ProcessStartInfo
            {
                FileName = Path.Combine(workingDirectory, exeFile),
                Arguments = $"-s --folderpath \"{EscapeArgument(outputFolderPath)}\" --input \"{EscapeArgument(inputFile)}\" --output \"{EscapeArgument(outputFile)}\"",
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                CreateNoWindow = false,
                WorkingDirectory = workingDirectory
            };

            // 啟動程序
            using (Process process = new Process { StartInfo = startInfo })
            {
                process.StartInfo = startInfo;
                process.Start();

                string error = process.StandardError.ReadToEnd();
                process.WaitForExit();

                LogTool.Log($"Process ExitCode: {process.ExitCode}", "RunActguiProcess");

                return true;
            }
        }

        /// <summary>
        /// Polls once a second on the thread pool and completes only when no process with that name
        /// is running, including instances not started here; there is no timeout or cancellation.
        /// </summary>
        public static async Task MonitorProcessAsync(string processName)
        {
            await Task.Run(async () =>
            {
                while (true)
                {
                    Process[] processes = Process.GetProcessesByName(processName);
                    if (processes.Length == 0)
                    {
                        // 未找到指定名称的進程
                        Console.WriteLine($"Process {processName} has exited.");
                        break;
                    }
                    await Task.Delay(1000);  // 每秒檢查一次
                }
            });
        }

        #endregion

        #region decompress

        /// <summary>
        /// Creates the target folder first; ZipFile.ExtractToDirectory throws if a file for an
        /// entry already exists there. Success and failure are both only logged, so callers cannot
        /// tell them apart.
        /// </summary>
        public static void ExtractFileToDirectory(string zipPath, string extractPath)
        {
            try
            {
                // 確保目標文件夾存在，如果不存在則創建
                if (!Directory.Exists(extractPath))
                {
                    Directory.CreateDirectory(extractPath);
                }

                // 使用 ZipFile 類進行解壓縮檔案
                ZipFile.ExtractToDirectory(zipPath, extractPath);

                LogTool.Log($"檔案成功解壓縮到: {extractPath}", "ExtractFileToDirectory");
            }
            catch (Exception ex)
            {
                LogTool.Log($"解壓縮失敗: {ex.Message}", "ExtractFileToDirectory");
            }
        }

        #endregion

        public static bool IsEncryptedKey(string keyFilePath)
        {
            bool ret = false;
            if (string.IsNullOrEmpty(keyFilePath) || !File.Exists(keyFilePath)){
                return ret;
            }

            var lines = File.ReadAllLines(keyFilePath);
            if (lines.Take(2).Any(line => line.Contains("ENCRYPTED")))
            {
                ret = true;
            }

            return ret;
        }
    }

}
