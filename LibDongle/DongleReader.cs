using System.Collections.Generic;
using System.Linq;
using DongleDriver;

namespace LibDongle;

public class DongleReader
{
    /// <summary>
    /// Returns one Dongle for each dongle the driver reports as plugged in, in the driver's order.
    /// </summary>
    public List<Dongle> ReadDongles()
    {
        return Driver.GetPluggedSerialNumbers()
            .Select(serialNumber => new Dongle { SerialNumber = serialNumber })
            .ToList();
    }
}
