/*
 * Visibility, refresh interval in milliseconds, and sections to show.
 */
namespace Overlay;

public class OverlaySettings
{
    public bool IsHidden { get; set; } = false;
    public int UpdateInterval { get; set; } = 3000;

    public string[] Components { get; set; } = ["all"];
}
