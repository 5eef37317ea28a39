/*
 * Pairs a window message with a callback whose return value answers that message.
 */
using System;

namespace DalneLia.Win32.WindowMessage
{
    public class WindowMessageAction
    {
        public WindowMessage WndMsg { get; set; }

        public Func<IntPtr> WndMsgCallback { get; set; }
    }
}
