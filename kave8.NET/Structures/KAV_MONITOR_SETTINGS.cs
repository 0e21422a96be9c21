using System;
using System.Runtime.InteropServices;
using kavsdk8l3.Enums;

namespace kavsdk8l3.Structures
{
    /// <summary>
    /// typedef struct tag_KAV_MONITOR_SETTINGS
    /// {
    /// 	DWORD dwSettingsStructSize;
    /// 	MONITOR_TYPE enType; 	
    /// 	void * pUserContext;
    ///
    /// } KAV_MONITOR_SETTINGS;
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct KAV_MONITOR_SETTINGS
    {
        /// <summary>
        /// DWORD dwSettingsStructSize;
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public uint dwSettingsStructSize;
        /// <summary>
        /// MONITOR_TYPE enType;
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public MONITOR_TYPE enType;
        /// <summary>
        /// void * pUserContext;
        /// </summary>
        public IntPtr pUserContext;
    }
}
