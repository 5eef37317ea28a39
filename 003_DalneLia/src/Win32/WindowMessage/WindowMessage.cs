namespace DalneLia.Win32.WindowMessage
{
    /// <summary>Win32 window messages, marshalled as the UINT msg of a window procedure.</summary>
    public enum WindowMessage : uint
    {
        WM_QUERYENDSESSION = 0x0011,
        WM_ENDSESSION = 0x0016,
    }
}
