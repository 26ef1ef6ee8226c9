using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

using Microsoft.Win32;

namespace NicInfo
{
    /// <summary>
    /// Additonal information for a physical network card
    /// </summary>
    /// <remarks>
    /// Mix of the <see cref="NetworkInterface"/> and some information provided from 
    /// the according registry entry (HKLM\...\Tcpip#).
    /// </remarks>
    public class AdvancedNetworkInterface
    {
        ///----
        /// Basic properties
        ///----

        /// <summary>
        /// Network interface id
        /// </summary>
        public string Id { get; private set; }

        /// <summary>
        /// Name of network interface (eg. 'Eth0')
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Human readable interface name
        /// </summary>
        /// <remarks>eg. 'INTEL(R) PRO/1000 MT NETWORK CONNECTION'</remarks>
        public string Description { get; private set; }

        /// <summary>
        /// Interface type as string
        /// </summary>
        /// <remarks>
        /// Possible Values:
        /// Ethernet, Loopback, Slip, TokenRing, Fddi, FastEthernetFx, Wireless80211,
        /// AsymmetricDsl, RateAdaptDsl, SymmetricDsl, VeryHighSpeedDsl, Ppp,
        /// Ethernet3Megabit, FastEthernetT, GigabitEthernet, HighPerformanceSerialBus,
        /// IsdnBasicRate, IsdnPrimaryRate, MultiRateSymmetricDsl, Unknown 
        /// </remarks>
        public string Type { get; private set; }

        /// <summary>
        /// Mac address as binary
        /// </summary>
        public System.Net.NetworkInformation.PhysicalAddress PhysicalAddress { get; private set; }

        /// <summary>
        /// MAC Address with colon separated byte pairs
        /// </summary>
        public string MacAddress { get; private set; }

        /// <summary>
        /// Interface status flag
        /// </summary>
        public OperationalStatus Status { get; private set; }

        /// <summary>
        /// Interface status flag (true if Status == Up)
        /// </summary>
        public bool IsUp { get; private set; }

        /// <summary>
        /// Current speed (cannot be assumed to be physical interface speed)
        /// </summary>
        public long Speed { get; private set; }

        ///----
        /// IPv4 related properties
        ///----

        /// <summary>
        /// Global dhcp enable flag (also true for interfaces only dynamically provisioned via APIPA)
        /// </summary>
        public bool IsDhcpEnabled { get; private set; }

        /// <summary>
        /// IP Address list of dhcp servers
        /// </summary>
        public IEnumerable<IPAddress> DhcpServers { get; private set; }

        /// <summary>
        /// Timestamp when dhcp lease was obtained
        /// </summary>
        public DateTime DhcpLeaseObtained { get; private set; }

        /// <summary>
        /// Timestamp when dhcp lease expires
        /// </summary>
        public DateTime DhcpLeaseExpires { get; private set; }

        /// <summary>
        /// Indicates availability of IPv4 protocol on this interface
        /// </summary>
        public bool IsIpv4ProtocolAvailable { get; private set; }

        /// <summary>
        /// List of IPv4 interface addresses
        /// </summary>
        public IEnumerable<IPAddress> Ipv4Addresses { get; private set; }

        /// <summary>
        /// List of IPv4 subnet masks of each address
        /// </summary>
        /// <remarks>Indexed by according ip address index</remarks>
        public IEnumerable<IPAddress> Subnetmasks { get; private set; }

        /// <summary>
        /// List of IPv4 gateway addresses
        /// </summary>
        public IEnumerable<IPAddress> Ipv4Gateways { get; private set; }

        ///----
        /// IPv6 related properties
        ///----

        /// <summary>
        /// Indicates availability of IPv6 protocol on this interface
        /// </summary>
        public bool IsIpv6ProtocolAvailable { get; private set; }

        /// <summary>
        /// List of all global ipv6 interface addresses
        /// </summary>
        public IEnumerable<IPAddress> Ipv6Addresses { get; private set; }

        /// <summary>
        /// List of all link local ipv6 interface addresses
        /// </summary>
        public IEnumerable<IPAddress> Ipv6LinkLocalAddresses { get; private set; }

        /// <summary>
        /// List of IPv6 gateway addresses
        /// </summary>
        public IEnumerable<IPAddress> Ipv6Gateways { get; private set; }

        ///----
        /// DNS related properties
        ///----

        /// <summary>
        /// Global flag indicating whether dns is configured to be configured automatically
        /// or via a fixed set of dns servers (also reflects 'automatic dns' settings on a fixed 
        /// ip config). 
        /// </summary>
        public bool IsDnsAutoconfigEnabled { get; private set; }

        /// <summary>
        /// Get dns suffix globally set for the interface
        /// </summary>
        public string DnsSuffix { get; private set; }

        /// <summary>
        /// List of dns server addresses
        /// </summary>
        public IEnumerable<IPAddress> DnsServers { get; private set; }

        /// <summary>
        /// Internal constructor to import data from NetworkInterface
        /// </summary>
        /// <param name="networkInterface">Base network interface</param>
        private AdvancedNetworkInterface(NetworkInterface networkInterface)
        {
            // Every property is filled once here and only privately settable, so an instance is a
            // fixed snapshot taken at construction time.
            ImportDataFromNetworkInterface(networkInterface);
        }

        /// <summary>
        /// Internal method to read and convert values from NetworkInterface-Object
        /// </summary>
        /// <param name="networkInterface">Base network Interface</param>
        private void ImportDataFromNetworkInterface(NetworkInterface networkInterface)
        {
            var ipv4Addresses = new List<IPAddress>();
            var subnetmasks = new List<IPAddress>();
            var linklocalAddresses = new List<IPAddress>();
            var ipv6Addresses = new List<IPAddress>();

            // Both stay at DateTime.MinValue when the adapter has no IPv4 address, which is what
            // the JSON then shows.
            DateTime leaseObtained = default(DateTime);
            DateTime leaseExpiration = default(DateTime);

            // fetch interface properties for additional information
            var ipProps = networkInterface.GetIPProperties();

            // get interface addresses (and subnet masks)
            foreach (UnicastIPAddressInformation addrInfo in ipProps.UnicastAddresses)
            {
                // Address families other than IPv4 and IPv6 are silently dropped.
                switch (addrInfo.Address.AddressFamily)
                {
                    case AddressFamily.InterNetwork:
                        ipv4Addresses.Add(addrInfo.Address);
                        // Masks are added in step with addresses, so the index of a mask matches
                        // the index of its address; keep the two Adds together.
                        subnetmasks.Add(addrInfo.IPv4Mask);

                        // get lease expire time
                        leaseExpiration = (DateTime.UtcNow + TimeSpan.FromSeconds(addrInfo.AddressValidLifetime)).ToLocalTime();

                        // get lease time
                        leaseObtained = (DateTime.UtcNow + TimeSpan.FromSeconds(addrInfo.AddressValidLifetime) - TimeSpan.FromSeconds(addrInfo.DhcpLeaseLifetime)).ToLocalTime();

                        break;
                    case AddressFamily.InterNetworkV6:
                        // Link-local addresses (fe80::/10) are split off so that Ipv6Addresses
                        // holds only the others.
                        if (addrInfo.Address.IsIPv6LinkLocal)
                            linklocalAddresses.Add(addrInfo.Address);
                        else
                            ipv6Addresses.Add(addrInfo.Address);
                        break;
                }
            }

            // get all configured gateway addresses
            var ipv4Gateways = new List<IPAddress>();
            var ipv6Gateways = new List<IPAddress>();

            foreach (GatewayIPAddressInformation ga in ipProps.GatewayAddresses)
            {
                switch (ga.Address.AddressFamily)
                {
                    case AddressFamily.InterNetwork:
                        ipv4Gateways.Add(ga.Address);
                        break;
                    case AddressFamily.InterNetworkV6:
                        ipv6Gateways.Add(ga.Address);
                        break;
                }
            }

            // get all configured dhcp servers
            var dhcpServers = new List<IPAddress>();
            foreach (IPAddress dhcpserver in ipProps.DhcpServerAddresses)
            {
                // Only IPv4 DHCP servers are kept, so DHCPv6 servers never appear in DhcpServers.
                if (dhcpserver.AddressFamily == AddressFamily.InterNetwork)
                {
                    dhcpServers.Add(dhcpserver);
                }
            }

            // check dynamic dns enabled
            using var tcpipRegKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\Tcpip\Parameters\Interfaces\" + networkInterface.Id);

            // check if we have a empty 'NameServer' entry
            // IMPORTANT: On XP the dynamic dns flag was stored in 'NameServer' with a comma
            // sparated list, otherwise it was empty, on Vista and later the setting exist or
            // the tcpip value is renamed into 'InterfaceNameServer' while 'NameServer' is
            // removed completly.
            bool isDynamicDns = tcpipRegKey?.GetValue("NameServer") != null
                && String.IsNullOrEmpty(tcpipRegKey.GetValue("NameServer").ToString());

            // get dnss
            var dnsServers = new List<IPAddress>();
            // DNS servers of both families are kept, unlike the DHCP server list.
            foreach (IPAddress dnsAddr in ipProps.DnsAddresses)
            {
                dnsServers.Add(dnsAddr);
            }

            // Check whether IPv4 protocol is supported
            bool isIPv4 = true;
            IPv4InterfaceProperties ipv4Props = null;
            try
            {
                // GetIPv4Properties throws NetworkInformationException when IPv4 is not bound, and
                // this catch turns that into the availability flag.
                ipv4Props = ipProps.GetIPv4Properties();
            }
            catch (NetworkInformationException)
            {
                // ipv4Props stays null here, and IsDhcpEnabled relies on that null check further
                // down.
                isIPv4 = false;
            }

            // Check whether IPv6 protocol is supported
            bool isIPv6 = true;
            try
            {
                // The result is discarded, because only whether the call throws matters.
                ipProps.GetIPv6Properties();
            }
            catch (NetworkInformationException)
            {
                isIPv6 = false;
            }

            //// Finalising

            // format mac address
            const string pattern = "(.{2})(.{2})(.{2})(.{2})(.{2})(.{2})";
            const string replacement = "$1:$2:$3:$4:$5:$6";
            // PhysicalAddress.ToString gives unseparated hex digits; the pattern puts a colon
            // between the first six pairs. Example: 001A2B3C4D5E becomes 00:1A:2B:3C:4D:5E. An
            // empty address has no match and stays empty.
            var formattedMacAddr = Regex.Replace(networkInterface.GetPhysicalAddress().ToString(), pattern, replacement);

            // Assignment

            /// base properties
            Id = networkInterface.Id;
            Name = networkInterface.Name;
            Description = networkInterface.Description;
            Type = networkInterface.NetworkInterfaceType.ToString();
            // GetPhysicalAddress is called a second time here, so this value and MacAddress come
            // from separate reads.
            PhysicalAddress = networkInterface.GetPhysicalAddress();
            MacAddress = formattedMacAddr;
            Status = networkInterface.OperationalStatus;
            IsUp = networkInterface.OperationalStatus == OperationalStatus.Up;
            Speed = networkInterface.Speed;

            /// ipv4 properties
            IsIpv4ProtocolAvailable = isIPv4;
            // Copying to arrays makes sure the lists can no longer be changed through the public
            // IEnumerable properties.
            Ipv4Addresses = ipv4Addresses.ToArray();
            Subnetmasks = subnetmasks.ToArray();
            Ipv4Gateways = ipv4Gateways.ToArray();
            // DHCP counts as enabled only when IPv4 properties could be read and report it as on.
            IsDhcpEnabled = ipv4Props != null && ipv4Props.IsDhcpEnabled;
            DhcpServers = dhcpServers.ToArray();
            DhcpLeaseObtained = leaseObtained;
            DhcpLeaseExpires = leaseExpiration;

            /// ipv6 properties
            IsIpv6ProtocolAvailable = isIPv6;
            Ipv6LinkLocalAddresses = linklocalAddresses.ToArray();
            Ipv6Addresses = ipv6Addresses.ToArray();
            Ipv6Gateways = ipv6Gateways.ToArray();

            /// dns 
            IsDnsAutoconfigEnabled = isDynamicDns;
            // The suffix comes from the interface properties, not from the registry key read
            // above.
            DnsSuffix = ipProps.DnsSuffix;
            DnsServers = dnsServers.ToArray();
        }

        /// <summary>
        /// Get a collection of advanced network interface from all ethernet and wireless
        /// network interfaces of the local computer.
        /// </summary>
        /// <returns>Advanced Network Interface properties from all local interface</returns>
        public static IEnumerable<AdvancedNetworkInterface> GetNetworkInterfaces()
        {
            // Lists every adapter the system reports, which may include ones that are down or
            // disconnected; they are not filtered by status.
            var networkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
            foreach (var network in networkInterfaces)
            {
                // Only Ethernet and Wireless80211 types pass. Others such as Loopback, Ppp,
                // GigabitEthernet or FastEthernetT are skipped, even though the Type remarks list
                // them.
                if ((network.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
                    || (network.NetworkInterfaceType == NetworkInterfaceType.Wireless80211))
                {
                    yield return new AdvancedNetworkInterface(network);
                }
            }
        }
    }
}
