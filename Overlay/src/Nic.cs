/*
 * Lists the IPv4 addresses of Ethernet and Wi-Fi adapters that are up, one Nic per address.
 */
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Overlay;

public class Nic
{
    public static IEnumerable<Nic> GetNics()
    {
        foreach (var networkInterface in NetworkInterface.GetAllNetworkInterfaces())
        {
            var isWifi = networkInterface.NetworkInterfaceType == NetworkInterfaceType.Wireless80211;
            var isEthernet = networkInterface.NetworkInterfaceType == NetworkInterfaceType.Ethernet;

            // Loopback, tunnel and every other adapter type are skipped.
            if (!isWifi && !isEthernet) continue;

            var properties = networkInterface.GetIPProperties();
            foreach (var unicastAddress in properties.UnicastAddresses)
            {
                var isIpv4 = unicastAddress.Address.AddressFamily == AddressFamily.InterNetwork;
                var isUp = networkInterface.OperationalStatus == OperationalStatus.Up;

                // An adapter with two IPv4 addresses yields two Nic objects with the same Name.
                // IPv6 addresses and adapters that are down yield none.
                if (!isIpv4 || !isUp) continue;

                yield return new Nic
                {
                    Name = networkInterface.Name, Ipv4 = unicastAddress.Address.ToString()
                };
            }
        }
    }

    public string Name { get; set; } = "";
    public string Ipv4 { get; set; } = "";
}
