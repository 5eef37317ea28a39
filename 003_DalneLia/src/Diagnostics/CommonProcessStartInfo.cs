/*
 * Factory methods for ProcessStartInfo presets. Every preset disables shell execution and sets the
 * working directory. They differ only in whether the console window is hidden, whether standard
 * output and error are redirected, and whether the runas verb is set. Callers that use a
 * redirecting preset have to read both streams to the end, as DotNetProcess.StartProcess does, or
 * the child can stall once a pipe buffer fills.
 */
using System.Diagnostics;

namespace DalneLia.Diagnostics
{
    public static class CommonProcessStartInfo
    {
        /// <summary>
        /// Gets <see cref="ProcessStartInfo"/> with default configured.
        /// </summary>
        /// <param name="fileName">File name</param>
        /// <param name="argument">Arguments</param>
        /// <param name="workingDir">Working Directory</param>
        /// <returns>Instance of <see cref="ProcessStartInfo"/> initialized.</returns>
        public static ProcessStartInfo GetUserProcess(string fileName, string argument = "", string workingDir = "")
        {
            // An empty workingDir (the default) leaves the child in the current process's working
            // directory.
            return new ProcessStartInfo(fileName, argument)
            {
                UseShellExecute = false,
                WorkingDirectory = workingDir
            };
        }

        /// <summary>
        /// Redirecting needs UseShellExecute set to false; the caller receives StandardOutput and
        /// StandardError to drain.
        /// </summary>
        public static ProcessStartInfo GetRedirectInfoProcessWithSilentMode(string fileName,
                                                                           string argument = "", string workingDir = "")
        {
            return new ProcessStartInfo(fileName, argument)
            {
                CreateNoWindow = true,
                UseShellExecute = false,
                RedirectStandardError = true,
                RedirectStandardOutput = true,
                WorkingDirectory = workingDir
            };
        }

        /// <summary>
        /// Hides the window without redirecting, so the caller gets no output streams from the
        /// child.
        /// </summary>
        public static ProcessStartInfo GetProcessWithSilentMode(string fileName,
                                                                      string argument = "", string workingDir = "")
        {
            return new ProcessStartInfo(fileName, argument)
            {
                CreateNoWindow = true,
                UseShellExecute = false,
                WorkingDirectory = workingDir
            };
        }

        // for installer
        private static readonly string _adminVerb = "runas";
        /// <summary>
        /// Unlike the other presets, all three arguments are required here; the setup matches the
        /// redirected silent preset, with the runas verb added.
        /// </summary>
        public static ProcessStartInfo GetRedirectAdminProcessWithSilentMode(string fileName, string argument, string workingDir)
        {
            return new ProcessStartInfo(fileName, argument)
            {
                CreateNoWindow = true,
                UseShellExecute = false,
                RedirectStandardError = true,
                RedirectStandardOutput = true,
                WorkingDirectory = workingDir,
                Verb = _adminVerb
            };
        }
    }
}
