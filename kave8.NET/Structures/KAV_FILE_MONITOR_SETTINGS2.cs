using System;
using System.Runtime.InteropServices;
using kavsdk8l3.Enums;

namespace kavsdk8l3.Structures
{
    /// <summary>
    /// typedef struct tag_KAV_FILE_MONITOR_SETTINGS2
    /// {	
    /// 	KAV_MONITOR_SETTINGS s;	
    /// 	DWORD dwScanningMode; //see ScanningMode	
    /// 	DWORD dwCleaningMode; //see CleaningMode	
    /// 	DWORD dwTimeout; // msec	
    /// 	DWORD dwSizeLimitMB;
    ///
    /// 	char * pExcludeMask; // файлы не съканированны	
    /// 	char * pIncludeMask;// файлы съканированны	
    /// 	WORD wReserved; 	
    ///     KAV_FM_WORKING_MODE enWorkingMode;
    /// } KAV_FILE_MONITOR_SETTINGS2;
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Pack = 1, CharSet = CharSet.Unicode)]
    public struct KAV_FILE_MONITOR_SETTINGS2
    {
        /// <summary>
        /// KAV_MONITOR_SETTINGS s;
        /// </summary>
        [FieldOffset(0)]
        public KAV_MONITOR_SETTINGS s;
        /// <summary>
        /// DWORD dwScanningMode; //see ScanningMode
        /// </summary>
        [FieldOffset(12), MarshalAs(UnmanagedType.U4)]
        public ScanningMode dwScanningMode;
        /// <summary>
        /// DWORD dwCleaningMode; //see CleaningMode
        /// </summary>
        [FieldOffset(16), MarshalAs(UnmanagedType.U4)]
        public CleaningMode dwCleaningMode;
        /// <summary>
        /// DWORD dwTimeout; // msec
        /// </summary>
        [FieldOffset(20), MarshalAs(UnmanagedType.U4)]
        public uint dwTimeout;
        /// <summary>
        /// DWORD dwSizeLimitMB;
        /// </summary>
        [FieldOffset(24), MarshalAs(UnmanagedType.U4)]
        public uint dwSizeLimitMB;
        /// <summary>
        /// char * pExcludeMask; // файлы не съканированны
        /// </summary>
        [FieldOffset(28)]
        public IntPtr pExcludeMask;
        /// <summary>
        /// char * pIncludeMask;// файлы съканированны
        /// </summary>
        [FieldOffset(32)]
        public IntPtr pIncludeMask;
        /// <summary>
        /// WORD wReserved;
        /// </summary>
        [FieldOffset(36), MarshalAs(UnmanagedType.U2)]
        public readonly Int16 cReserved;
        /// <summary>
        /// KAV_FM_WORKING_MODE enWorkingMode;
        /// </summary>
        [FieldOffset(38)]
        public KAV_FM_WORKING_MODE enWorkingMode;
    }
}
