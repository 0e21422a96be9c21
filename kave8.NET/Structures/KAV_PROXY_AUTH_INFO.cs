using System.Runtime.InteropServices;
using kavsdk8l3.Enums;

namespace kavsdk8l3.Structures
{
    /// <summary>
    ///typedef struct tag_KAV_PROXY_AUTH_INFO
    ///{	
    /// 	LPCWSTR userName;
    /// 	LPCWSTR password;	
    ///
    ///    KAV_PROXY_AUTH_METHOD method;
    /// } KAV_PROXY_AUTH_INFO;
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct KAV_PROXY_AUTH_INFO
    {
        /// <summary>
        /// LPCWSTR userName;
        /// </summary>
        [MarshalAs(UnmanagedType.LPWStr)]
        public string userName;
        /// <summary>
        /// LPCWSTR password;
        /// </summary>
        [MarshalAs(UnmanagedType.LPWStr)]
        public string password;
        /// <summary>
        /// KAV_PROXY_AUTH_METHOD method;
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public KAV_PROXY_AUTH_METHOD method;
    }
}
