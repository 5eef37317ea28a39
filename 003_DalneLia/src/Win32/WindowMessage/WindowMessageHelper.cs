using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace DalneLia.Win32.WindowMessage
{
    public class WindowMessageHelper
    {
        private static readonly List<WindowMessageAction> _windowMessageActions = new List<WindowMessageAction>();
        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();
        private delegate IntPtr WinProc(IntPtr hWnd, WindowMessage msg, IntPtr wParam, IntPtr lParam);
        private static WinProc _newWndProc;

        [Flags]
        private enum WindowLongIndexFlags : int // https://learn.microsoft.com/en-us/windows/win32/winmsg/about-window-procedures
        {
            GWL_WNDPROC = -4,
        }

        // Custom Window Functions Using SetWindowLong and SetWindowLongPtr 
        // https://learn.microsoft.com/en-us/windows/win32/winmsg/using-windows
        [DllImport(dllName: "user32.dll", EntryPoint = "SetWindowLong")]
        private static extern int SetWindowLong32(IntPtr hWnd, WindowLongIndexFlags nIndex, WinProc newProc);
        [DllImport(dllName: "user32.dll", EntryPoint = "SetWindowLongPtr")]
        private static extern IntPtr SetWindowLongPtr64(IntPtr hWnd, WindowLongIndexFlags nIndex, WinProc newProc);
        [DllImport(dllName: "user32.dll")]
        private static extern IntPtr CallWindowProc(IntPtr lpPrevWndFunc, IntPtr hWnd, WindowMessage msg, IntPtr wParam, IntPtr lParam);

        private static IntPtr _oldWndProc = IntPtr.Zero;

        public static void RegisterWndProc(IntPtr hwnd)
        {
            _newWndProc = new WinProc(WndProc);
            _oldWndProc = SetWindowLongPtr(hWnd: hwnd, nIndex: WindowLongIndexFlags.GWL_WNDPROC, newProc: _newWndProc);
        }

        public static void SetListeningWindowMessage(WindowMessageAction wndMsgAction)
        {
            var isExisted = _windowMessageActions.Any(wma => wma.WndMsg == wndMsgAction.WndMsg);
            if (!isExisted)
            {
                _logger.Trace("'{0}' is added to Window Message listening queue.", wndMsgAction.WndMsg);
                _windowMessageActions.Add(wndMsgAction);
            }
            else
            {
                _logger.Trace("'{0}' already exists in WindowMessageAction queue, so it will NOT be added again.", wndMsgAction.WndMsg);
            }
        }

        public static void SetListeningWindowMessage(List<WindowMessageAction> lstWndMsgAction)
        {
            foreach (var wndMsgAction in lstWndMsgAction)
            {
                SetListeningWindowMessage(wndMsgAction);
            }
        }

        /// <summary>
        /// Remove listened WindowMessage with custom message handler from list by windowMessage
        /// </summary>
        /// <param name="wndMsg">The windowMessage to be removed from list.</param>
        public static void RemoveListeningWindowMessageFromList(WindowMessage wndMsg)
        {
            _windowMessageActions.RemoveAll(item => item.WndMsg == wndMsg);
            _logger.Trace("'{0}' is removed from Window Message listening queue.", wndMsg);
        }

        /// <summary>
        /// Clear the entire list of WindowMessage with custom messag handler.
        /// </summary>
        public static void ClearListeningWindowMessageList()
        {
            _windowMessageActions.Clear();
        }

        // WndProc
        private static IntPtr WndProc(IntPtr hWnd, WindowMessage msg, IntPtr wParam, IntPtr lParam)
        {
            // https://stackoverflow.com/questions/954303/tips-for-implementing-wndproc
            // Find the message we're currently processing.
            var targetMsg = _windowMessageActions.Find(wma => wma.WndMsg == msg);

            // We DO register to target message. Hook messages to our custom handler.
            if (targetMsg != null)
            {
                // User set custom callback to target message, execute the callback first.
                if (targetMsg.WndMsgCallback != null)
                {
                    return targetMsg.WndMsgCallback();
                }

                // It's for prevention from user's write nil callback function.
                else
                {
                    _logger.Trace("Callback function corresponding to Window Message '{0}' is null, use original return callback instead.", targetMsg.WndMsg);
                    return CallWindowProc(_oldWndProc, hWnd, msg, wParam, lParam);
                }
            }

            // We DO NOT register to target message. Just hook back to original callback. 
            return CallWindowProc(_oldWndProc, hWnd, msg, wParam, lParam);
        }

        private static IntPtr SetWindowLongPtr(IntPtr hWnd, WindowLongIndexFlags nIndex, WinProc newProc)
        {
            if (IntPtr.Size != 8)
            {
                return new IntPtr(SetWindowLong32(hWnd, nIndex, newProc));
            }

            return SetWindowLongPtr64(hWnd, nIndex, newProc);
        }
    }
}
