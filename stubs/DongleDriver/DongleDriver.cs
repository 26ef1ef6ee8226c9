// Stand-in for the dongle vendor's driver runtime, which talks to the USB dongles and can't be had
// here. It reports as plugged in the dongles whose serial numbers the DONGLE_DEVICES environment
// variable lists, separated by ';'; unset or empty means no dongle is plugged in.
using System;

namespace DongleDriver;

public static class Driver
{
    public static string[] GetPluggedSerialNumbers()
    {
        var devices = Environment.GetEnvironmentVariable("DONGLE_DEVICES") ?? "";
        return devices.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
    }
}
