using System;
using System.Runtime.InteropServices;

namespace kavsdk8l3.Structures
{
    /// <summary>
    /// typedef struct tag_KAV_EXTRA_URL_INFO 
    /// {
    /// 	DWORD structSize;
    /// 	LPCWSTR hostIpAddress;
    /// 	WORD reserved;
    ///
    /// } KAV_EXTRA_URL_INFO;
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct KAV_EXTRA_URL_INFO
    {
        /// <summary>
        /// DWORD structSize;
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public uint structSize;
        /// <summary>
        /// LPCWSTR hostIpAddress;
        /// </summary>
        [MarshalAs(UnmanagedType.LPWStr)]
        public string hostIpAddress;
        /// <summary>
        /// WORD reserved;
        /// </summary>
        [MarshalAs(UnmanagedType.U2)]
        public readonly Int16 reserved;
    }
}
