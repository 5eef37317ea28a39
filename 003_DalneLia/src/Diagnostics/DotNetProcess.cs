using NLog;
using System.Threading.Tasks;

namespace DalneLia.Diagnostics
{
    public class DotNetProcess : IProcess
    {
        private readonly ILogger _logger = LogManager.GetCurrentClassLogger();

        public bool CheckProcessExistence(string processName)
        {
            var processes = System.Diagnostics.Process.GetProcessesByName(processName);

            return processes.Length > 0;
        }

        public void CloseProcessesIfExist(string processName)
        {
            var processes = System.Diagnostics.Process.GetProcessesByName(processName);
            _logger.Debug("Try to kill process.");

            foreach (var process in processes)
            {
                _logger.Debug("Ready to kill the target process " + process.ProcessName);
                process.Kill();
            }
        }

        public int StartProcess(System.Diagnostics.ProcessStartInfo startInfo, out string result)
        {
            result = "";
            using var process = new System.Diagnostics.Process
            {
                StartInfo = startInfo
            };

            if (process.Start())
            {
                // Standard error is read alongside, so a child that fills it first does not block.
                var errorRead = process.StandardError.ReadToEndAsync();
                var outputStr = process.StandardOutput.ReadToEnd();
                var errorStr = errorRead.Result;

                process.WaitForExit();

                result = $"\nStandard Output: {outputStr}\nStandard Error: {errorStr}";
            }

            return process.ExitCode;
        }


        /// <summary>
        /// Start the seated process
        /// </summary>
        /// <param name="startInfo">The process start information</param>
        /// <param name="needWaiting">determine if this process needs to wait. After started, call waitForExit method when setting needWaiting=true.</param>
        /// <remarks>
        /// Get Raw data from StandardOutput Stream to the EOF without losing data without losing data see http://stackoverflow.com/questions/17668514/process-waitforexit-does-not-wait-for-process-to-finish
        /// </remarks>
        public void StartProcess(System.Diagnostics.ProcessStartInfo startInfo, bool needWaiting = true)
        {
            var process = new System.Diagnostics.Process
            {
                StartInfo = startInfo
            };

            // Start the process with the info we specified.
            var isProcessStart = process.Start();
            var canWaitForExit = isProcessStart && needWaiting;
            if (canWaitForExit)
            {
                //until EOF StandardError, read alongside StandardOutput, which prevents deadlocking through StandardError stream operation.
                var errorRead = startInfo.RedirectStandardError ? process.StandardError.ReadToEndAsync() : Task.FromResult("");

                //until EOF StandardOutput, which prevents deadlocking through StandardOutput stream operation.
                var outputString = startInfo.RedirectStandardOutput ? process.StandardOutput.ReadToEnd() : "";
                var errorString = errorRead.Result;

                // after reading each redirected StandardOutput & StandardError to the end, politely wait for the process to end
                process.WaitForExit();
                process.Dispose();
            }
        }
    }
}
