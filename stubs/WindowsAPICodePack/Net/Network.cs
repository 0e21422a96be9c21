// Stand-in for the Windows API Code Pack (Microsoft.WindowsAPICodePack.Net), which NuGet does not
// serve: only what the UI uses. A network here is one of this machine's network interfaces.
using System;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;

namespace Microsoft.WindowsAPICodePack.Net
{
    /// <summary>
    /// A network this machine is attached to, read from one of its network interfaces.
    /// </summary>
    public class Network
    {
        public string Name { get; private set; }
        public string Description { get; private set; }

        /// <summary>
        /// Stable id of the network: the same interface gives the same Guid on every run.
        /// </summary>
        public Guid NetworkId { get; private set; }

        internal Network(NetworkInterface networkInterface)
        {
            Name = networkInterface.Name;
            Description = networkInterface.Description;

            using (MD5 md5 = MD5.Create())
            {
                NetworkId = new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(networkInterface.Id)));
            }
        }
    }
}
