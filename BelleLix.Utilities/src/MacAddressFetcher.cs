using System.Linq;
using System.Net;
using System.Net.NetworkInformation;

namespace BelleLix.Utilities
{
    public class HostMacInformation
    {
        public string HostName { get; set; }

        public string MacAddress { get; set; }
    }

    public static class MacAddressFetcher
    {
        /// <summary>
        /// The host's name and the hardware address of its first working network card that is
        /// not the loopback; the address is empty when there is none.
        /// </summary>
        public static HostMacInformation GetMacAddress()
        {
            NetworkInterface card = NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .OrderByDescending(n => n.OperationalStatus == OperationalStatus.Up)
                .FirstOrDefault(n => n.GetPhysicalAddress().GetAddressBytes().Length > 0);

            return new HostMacInformation
            {
                HostName = Dns.GetHostName(),
                MacAddress = card == null
                    ? string.Empty
                    : string.Join("-", card.GetPhysicalAddress().GetAddressBytes().Select(b => b.ToString("X2")))
            };
        }
    }
}
