/*
 * Builds the WindowMessageAction pair that WindowMessageHelper uses to answer session-end messages
 * with zero rather than passing them to the original window procedure.
 */
using NLog;
using System;
using System.Collections.Generic;

namespace DalneLia.Win32.WindowMessage
{
    public static class CommonWindowMessageAction
    {
        public static List<WindowMessageAction> GetBlockingWindowsShutdownWMA()
        {
            var ret = new List<WindowMessageAction>();

            // https://learn.microsoft.com/en-us/windows/win32/shutdown/wm-queryendsession
            // https://learn.microsoft.com/en-us/windows/win32/shutdown/wm-endsession
            var extraWndMsgCollection = new List<WindowMessage>();
            extraWndMsgCollection.Add(WindowMessage.WM_ENDSESSION);
            extraWndMsgCollection.Add(WindowMessage.WM_QUERYENDSESSION);
            foreach (var wm in extraWndMsgCollection)
            {
                // Each callback returns IntPtr.Zero; for WM_QUERYENDSESSION, returning zero is how
                // a window asks Windows not to end the session.
                var wndMsgAction = new WindowMessageAction
                {
                    WndMsg = wm,
                    WndMsgCallback = () => IntPtr.Zero,
                };

                ret.Add(wndMsgAction);
            }

            return ret;
        }
    }
}
