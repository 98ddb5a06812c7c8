/*
 * Lists, as strings, the IPv4 addresses of this machine's network interfaces of one type that are
 * up.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace ALNEVIO.RSProduction.Utils.Net
{
    public static class EthernetHelpers
    {
        /// <summary>
        /// The IPv4 addresses of the interfaces of the given type that are up.
        /// </summary>
        public static IEnumerable<string> GetAllLocalIPv4(NetworkInterfaceType type)
        {
            // ToList runs the query at once, so callers get a snapshot taken at call time; IPv6
            // addresses are dropped, and no matching interface gives an empty list.
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.NetworkInterfaceType == type && n.OperationalStatus == OperationalStatus.Up)
                .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                .Where(a => a.Address.AddressFamily == AddressFamily.InterNetwork)
                .Select(a => a.Address.ToString())
                .ToList();
        }
    }
}
