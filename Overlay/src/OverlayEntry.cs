/*
 * One overlay text line; defaults are white, right-aligned and font size 18.
 */
using System;

namespace Overlay;

public class OverlayEntry
{
    public string Text { get; set; } = "";

    public string Color { get; set; } = "White";

    public string Alignment { get; set; } = "Right";

    public int FontSize { get; set; } = 18;

    public override int GetHashCode() => HashCode.Combine(Text, Color, Alignment, FontSize);
}
