/*
 * The user32 functions the windows need beyond the Windows App SDK: taking the input focus and
 * reading a window's DPI.
 */
using System.Runtime.InteropServices;

namespace OracleTools2026.UI;

internal static class NativeMethods
{
    [DllImport("user32.dll")]
    [return: MarshalAs(UnmanagedType.Bool)]
    internal static extern bool SetForegroundWindow(nint hWnd);

    [DllImport("user32.dll")]
    internal static extern uint GetDpiForWindow(nint hWnd);
}
