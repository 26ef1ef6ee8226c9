namespace LibDongle;

/// <summary>
/// One licence dongle plugged into this computer.
/// </summary>
public class Dongle
{
    public string SerialNumber { get; set; } = "";
}
