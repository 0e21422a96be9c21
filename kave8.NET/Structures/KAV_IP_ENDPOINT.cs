using System.Runtime.InteropServices;

namespace kavsdk8l3.Structures
{
    /// <summary>
    /// typedef struct tag_KAV_IP_ENDPOINT
    /// {	
    /// 	LPCWSTR host;	// host name or dotted IP address	
    /// 	DWORD port;
    /// } KAV_IP_ENDPOINT;
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct KAV_IP_ENDPOINT
    {
        /// <summary>
        /// LPCWSTR host;	// host name or dotted IP address
        /// </summary>
        [MarshalAs(UnmanagedType.LPWStr)]
        public string host;
        /// <summary>
        /// DWORD port;
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public uint port;
    }
}
