using System.Runtime.InteropServices;
using kavsdk8l3.Enums;

namespace kavsdk8l3.Structures
{
    /// <summary>
    /// typedef struct tag_KAV_PROXY_SETTINGS
    /// {
    /// 	DWORD structSize;
    /// 	DWORD proxyType; //see ProxyType
    /// 	KAV_IP_ENDPOINT proxyAddress;
    /// 	KAV_PROXY_AUTH_INFO authInfo;
    /// } KAV_PROXY_SETTINGS;
    /// One proxy as kaveRegisterProxySettings takes it: the address and the credentials that
    /// RensaRix.Shared.AV.ProxyInformation carries (host, port, user name, password, method).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct KAV_PROXY_SETTINGS
    {
        /// <summary>
        /// DWORD structSize;
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public uint structSize;
        /// <summary>
        /// DWORD proxyType; //see ProxyType
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public ProxyType proxyType;
        /// <summary>
        /// KAV_IP_ENDPOINT proxyAddress;
        /// </summary>
        public KAV_IP_ENDPOINT proxyAddress;
        /// <summary>
        /// KAV_PROXY_AUTH_INFO authInfo;
        /// </summary>
        public KAV_PROXY_AUTH_INFO authInfo;
    }
}
