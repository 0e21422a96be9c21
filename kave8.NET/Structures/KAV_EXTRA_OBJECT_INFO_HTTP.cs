using System;
using System.Runtime.InteropServices;

namespace kavsdk8l3.Structures
{
    /// <summary>
    /// typedef struct 
    /// {
    /// 	KAV_EXTRA_OBJECT_INFO_BASE  baseInfo;
    /// 	LPCWSTR objectUrl;
    /// 	LPCWSTR objectHttpReq;
    /// 	LPCWSTR objectHttpRsp;
    /// 	WORD reserved;
    ///
    /// } KAV_EXTRA_OBJECT_INFO_HTTP;
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct KAV_EXTRA_OBJECT_INFO_HTTP
    {
        /// <summary>
        /// KAV_EXTRA_OBJECT_INFO_BASE baseInfo;
        /// </summary>
        public KAV_EXTRA_OBJECT_INFO_BASE baseInfo;
        /// <summary>
        /// LPCWSTR objectUrl;
        /// </summary>
        [MarshalAs(UnmanagedType.LPWStr)]
        public string objectUrl;
        /// <summary>
        /// LPCWSTR objectHttpReq;
        /// </summary>
        [MarshalAs(UnmanagedType.LPWStr)]
        public string objectHttpReq;
        /// <summary>
        /// LPCWSTR objectHttpRsp;
        /// </summary>
        [MarshalAs(UnmanagedType.LPWStr)]
        public string objectHttpRsp;
        /// <summary>
        /// WORD reserved;
        /// </summary>
        [MarshalAs(UnmanagedType.U2)]
        public readonly Int16 reserved;
    }
}
