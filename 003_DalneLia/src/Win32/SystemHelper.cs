using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace DalneLia.Win32
{
    public static class SystemHelper
    {
        #region Feature
        /// <see href="https://learn.microsoft.com/en-us/windows/win32/api/wow64apiset/nf-wow64apiset-iswow64process2"/>
        [DllImport(dllName: "kernel32.dll", SetLastError = true)]
        static extern bool IsWow64Process2(IntPtr process, out ushort processMachine, out ushort nativeMachine);


        /// <see href="https://learn.microsoft.com/en-us/windows/win32/api/winuser/nf-winuser-shutdownblockreasoncreate"/>
        /// <param name="hWnd">A handle to the main window for the application.</param>
        /// <param name="pwszReason">A pointer to a null-terminated wide character string. This parameter cannot be null. Use the ShutdownBlockReasonQuery function to obtain the contents of the string</param>
        [DllImport(dllName: "user32.dll")]
        static extern bool ShutdownBlockReasonCreate(IntPtr hWnd, [MarshalAs(UnmanagedType.LPWStr)] string pwszReason);

        #endregion

        public static bool IsArm64()
        {
            const ushort IMAGE_FILE_MACHINE_ARM64 = 0xAA64;
            IsWow64Process2(Process.GetCurrentProcess().Handle, out _, out ushort nativeMachine);
            return nativeMachine == IMAGE_FILE_MACHINE_ARM64;
        }

        public static void SetShutdownBlockReason(IntPtr hWnd, string reason)
        {
            ShutdownBlockReasonCreate(hWnd, reason);
        }
    }
}
