/*
 * Lists the monitors Windows reports, each with a short name and its current resolution read
 * through EnumDisplaySettings.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Overlay;

public class Display
{
    private const int ENUM_CURRENT_SETTINGS = -1;

    public int Width { get; set; }
    public int Height { get; set; }

    public static IEnumerable<Display> GetDisplays()
    {
        var screens = Screen.AllScreens;

        foreach (var screen in screens)
        {
            var devMode = new NativeMethods.DEVMODE
            {
                dmSize = (short)Marshal.SizeOf(typeof(NativeMethods.DEVMODE))
            };

            // ENUM_CURRENT_SETTINGS asks for the active mode, so dmPelsWidth and dmPelsHeight hold
            // the current resolution. dmSize must be set before the call so Windows knows the
            // struct's size.
            NativeMethods.EnumDisplaySettings(screen.DeviceName, ENUM_CURRENT_SETTINGS, ref devMode);

            // Turns a device name such as \\.\DISPLAY1 into "DISPLAY 1"; without a match both
            // groups are empty.
            var match = Regex.Match(screen.DeviceName, @"\\\\.\\(?'name'[A-Za-z]+)(?'id'\d+)");
            var name = $"{match.Groups["name"]} {match.Groups["id"]}";

            yield return new Display
            {
                Name = name,
                Width = devMode.dmPelsWidth,
                Height = devMode.dmPelsHeight
            };
        }
    }

    /// <summary>
    /// Gets or sets the name of the display.
    /// </summary>
    public string Name { get; set; } = string.Empty;
}
