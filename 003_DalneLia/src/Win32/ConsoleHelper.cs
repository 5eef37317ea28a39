/*
 * Win32 console helpers. One gives the process a new console and points Console output at it. The
 * others show or hide the console window through GetConsoleWindow and ShowWindow.
 */
using Microsoft.Win32.SafeHandles;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace DalneLia.Win32
{
	public static class ConsoleHelper
    {
        private const int _SW_HIDE = 0;
        private const int _SW_SHOW = 5;
        private const int _STD_OUTPUT_HANDLE = -11;

        [DllImport("kernel32.dll")]
        static extern IntPtr GetConsoleWindow();

        [DllImport("user32.dll")]
        static extern bool ShowWindow(IntPtr wnd, int cmdShow);

        [DllImport("kernel32.dll")]
        static extern IntPtr GetStdHandle(int handle);

        [DllImport("kernel32.dll")]
        static extern int AllocConsole();

        public static void AllocateConsole()
        {
            // Console.Out may have been set up before this console existed, so it is rebuilt over
            // the new console's output handle.
            AllocConsole();

            var lpHandle = GetStdHandle(_STD_OUTPUT_HANDLE);
            // Passing true makes the SafeFileHandle close the output handle when it is released.
            var safeFileHandle = new SafeFileHandle(lpHandle, true);
            var fileStream = new FileStream(safeFileHandle, FileAccess.Write);
            // Uses the encoding the runtime returns for code page 0, its default.
            var encoding = Encoding.GetEncoding(0);
            // AutoFlush makes each write appear immediately instead of waiting for a buffer to
            // fill.
            Console.SetOut(new StreamWriter(fileStream, encoding) { AutoFlush = true });
        }

        public static void ShowConsole()
        {
            // Goes through the shared helper, while HideConsole calls the same two functions
            // directly.
            VisualizeConsile(_SW_SHOW);
        }

        public static void HideConsole()
        {
            var hWnd = GetConsoleWindow();
            ShowWindow(hWnd, _SW_HIDE);
        }

        private static void VisualizeConsile(int action)
        {
            var wnd = GetConsoleWindow();
            ShowWindow(wnd, action);
        }
    }
}
