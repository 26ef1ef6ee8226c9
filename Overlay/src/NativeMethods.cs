/*
 * Wraps the user32 calls the overlay needs. One reads a monitor's current mode into DEVMODE. The
 * other adds extended window styles to a WPF window through its native handle.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace Overlay;

internal static class NativeMethods
{
    [DllImport("user32.dll")]
    public static extern bool EnumDisplaySettings(string deviceName, int modeNum, ref DEVMODE devMode);

    /// <summary>
    /// Reads the current extended style and ORs in the new flags, so existing styles are kept.
    /// WS_EX_TOOLWINDOW keeps the window off the taskbar and Alt+Tab, and WS_EX_NOACTIVATE stops it
    /// from taking focus when clicked. WS_EX_TRANSPARENT marks it transparent to hit-testing.
    /// </summary>
    public static void EnableOverlayMode(Window window)
    {
        // The handle is zero until the window's source is initialized, and OverlayWindow calls
        // this from SourceInitialized onwards.
        var hwnd = new WindowInteropHelper(window).Handle;
        var extendedStyle = GetWindowLong(hwnd, GWL_EXSTYLE);
        SetWindowLong(hwnd, GWL_EXSTYLE, extendedStyle | WS_EX_TOOLWINDOW | WS_EX_NOACTIVATE | WS_EX_TRANSPARENT);
    }

    private const int GWL_EXSTYLE = -20;
    private const int WS_EX_TOOLWINDOW = 0x00000080;
    private const int WS_EX_NOACTIVATE = 0x08000000;
    private const int WS_EX_TRANSPARENT = 0x00000020;

    [DllImport("user32.dll")]
    private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

    [DllImport("user32.dll")]
    private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

    /// <summary>
    /// Mirrors the native DEVMODE layout field by field. The unused private fields keep later
    /// fields such as dmPelsWidth at the offsets Windows writes to, so none may be removed or
    /// reordered.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct DEVMODE
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
#pragma warning disable CS0169
        private string _dmDeviceName;
        private short _dmSpecVersion;
        private short _dmDriverVersion;
#pragma warning restore CS0169
        public short dmSize;
#pragma warning disable CS0169
        private short _dmDriverExtra;
        private int _dmFields;
        private int _dmPositionX;
        private int _dmPositionY;
        private int _dmDisplayOrientation;
        private int _dmDisplayFixedOutput;
        private short _dmColor;
        private short _dmDuplex;
        private short _dmYResolution;
        private short _dmTTOption;
        private short _dmCollate;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        private string _dmFormName;
        private short _dmLogPixels;
        private int _dmBitsPerPel;
#pragma warning restore CS0169
        public int dmPelsWidth;
        public int dmPelsHeight;
#pragma warning disable CS0169
        private int _dmDisplayFlags;
        private int _dmDisplayFrequency;
        private int _dmICMMethod;
        private int _dmICMIntent;
        private int _dmMediaType;
        private int _dmDitherType;
        private int _dmReserved1;
        private int _dmReserved2;
        private int _dmPanningWidth;
        private int _dmPanningHeight;
#pragma warning restore CS0169
    }
}
