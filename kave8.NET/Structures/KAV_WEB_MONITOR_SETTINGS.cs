using System;
using System.Runtime.InteropServices;

namespace kavsdk8l3.Structures
{
    /// <summary>
    /// typedef struct tag_KAV_WEB_MONITOR_SETTINGS
    /// {
    /// 	KAV_MONITOR_SETTINGS s;
    /// 	DWORD dwFlags;
    /// 	DWORD dwTimeout;
    /// 	WORD cReserved;
    /// } KAV_WEB_MONITOR_SETTINGS;
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct KAV_WEB_MONITOR_SETTINGS
    {
        /// <summary>
        /// KAV_MONITOR_SETTINGS s;
        /// </summary>
        public KAV_MONITOR_SETTINGS s;
        /// <summary>
        /// DWORD dwFlags;
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public uint dwFlags;
        /// <summary>
        /// DWORD dwTimeout;
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public uint dwTimeout;
        /// <summary>
        /// WORD cReserved;
        /// </summary>
        [MarshalAs(UnmanagedType.U2)]
        public readonly Int16 cReserved;
    }
}
