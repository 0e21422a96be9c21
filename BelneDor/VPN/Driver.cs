using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace BelneDor.VPN.Driver
{
    /// <summary>
    /// A WireGuard network adapter of wireguard.dll, opened by the name the tunnel service gave it.
    /// </summary>
    public class Adapter : IDisposable
    {
        [DllImport("wireguard.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern IntPtr WireGuardOpenAdapter(string name);

        [DllImport("wireguard.dll")]
        private static extern void WireGuardCloseAdapter(IntPtr adapter);

        private IntPtr p_Handle;

        public Adapter(string name)
        {
            p_Handle = WireGuardOpenAdapter(name);
            if (p_Handle == IntPtr.Zero)
            {
                throw new Win32Exception();
            }
        }

        public void Dispose()
        {
            if (p_Handle != IntPtr.Zero)
            {
                WireGuardCloseAdapter(p_Handle);
                p_Handle = IntPtr.Zero;
            }
        }
    }
}
