/*
 * Code-behind for the overlay window. It turns OverlayEntry items into labels and pins the window
 * to the primary screen's top-right corner. It reapplies the overlay window styles whenever the
 * window is initialized or activated.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Overlay;

public partial class OverlayWindow
{
    private static readonly Dictionary<string, HorizontalAlignment> AlignmentMap = new()
    {
        { "Right", HorizontalAlignment.Right },
        { "Left", HorizontalAlignment.Left },
        { "Center", HorizontalAlignment.Center }
    };

    public OverlayWindow()
    {
        InitializeComponent();
    }

    private static void PlaceInTopRightCorner(Window window)
    {
        var screenWidth = SystemParameters.PrimaryScreenWidth;

        window.Top = 0; // Distance from the top edge
        // With a 1920-pixel primary screen and a 300-pixel window, Left becomes 1620.
        window.Left = screenWidth - window.Width; // Distance from the right edge
    }

    /// <summary>
    /// Replaces all labels on each call. A Color that ColorConverter cannot parse, or an Alignment
    /// other than Right, Left or Center, throws.
    /// </summary>
    public void UpdateEntries(IEnumerable<OverlayEntry> entries)
    {
        var fontFamily = new FontFamily("pack://application:,,,/Overlay;component/Fonts/#Open Sans");
        OverlayList.Children.Clear();
        foreach (var entry in entries)
        {
            var color = (Color)ColorConverter.ConvertFromString(entry.Color);
            OverlayList.Children.Add(new Label
            {
                Content = entry.Text,
                Foreground = new SolidColorBrush(color),
                FontSize = entry.FontSize,
                HorizontalAlignment = AlignmentMap[entry.Alignment],
                FontFamily = fontFamily
            });
        }

        // Forces a layout pass for the new labels before the window is repositioned.
        OverlayList.UpdateLayout();

        PlaceInTopRightCorner(this);
    }


    private void Window_SourceInitialized(object sender, EventArgs e)
    {
        NativeMethods.EnableOverlayMode(this);
        PlaceInTopRightCorner(this);
    }

    private void Window_Activated(object sender, EventArgs e)
    {
        NativeMethods.EnableOverlayMode(this); // Ensure overlay flags are applied
        PlaceInTopRightCorner(this);
    }
}
