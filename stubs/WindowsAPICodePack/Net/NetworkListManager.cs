// Stand-in for the Windows API Code Pack (Microsoft.WindowsAPICodePack.Net), which NuGet does not
// serve: only what the UI uses. Networks are read from System.Net.NetworkInformation.
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;

namespace Microsoft.WindowsAPICodePack.Net
{
    public static class NetworkListManager
    {
        /// <summary>
        /// Connected networks: the interfaces that are up, loopback left out. Interfaces with a
        /// gateway (the ones that lead somewhere) come first.
        /// </summary>
        public static IEnumerable<Network> GetNetworks(NetworkConnectivityLevels level)
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .OrderBy(n => n.GetIPProperties().GatewayAddresses.Count > 0 ? 0 : 1)
                .Select(n => new Network(n))
                .ToList();
        }
    }
}
