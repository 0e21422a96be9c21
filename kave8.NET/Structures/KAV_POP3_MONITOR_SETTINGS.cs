using System.Runtime.InteropServices;
using kavsdk8l3.Enums;

namespace kavsdk8l3.Structures
{
    /// <summary>
    /// typedef struct tag_KAV_POP3_MONITOR_SETTINGS
    /// { 
    /// 	KAV_MONITOR_SETTINGS s;
    /// 	DWORD dwScanningMode; //0 if undefined; see ScanningMode
    /// 	DWORD dwCleaningMode;
    /// 	DWORD dwTimeout;	
    /// 	BOOL  bOnlyIncomingMail;
    ///
    /// } KAV_POP3_MONITOR_SETTINGS;
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Pack = 1)]
    public struct KAV_POP3_MONITOR_SETTINGS
    {
        /// <summary>
        /// KAV_MONITOR_SETTINGS s;
        /// </summary>
        [FieldOffset(0)]
        public KAV_MONITOR_SETTINGS s;
        /// <summary>
        /// DWORD dwScanningMode; //0 if undefined; see ScanningMode
        /// </summary>
        [FieldOffset(12), MarshalAs(UnmanagedType.U4)]
        public ScanningMode dwScanningMode;
        /// <summary>
        /// DWORD dwCleaningMode;
        /// </summary>
        [FieldOffset(16), MarshalAs(UnmanagedType.U4)]
        public CleaningMode dwCleaningMode;
        /// <summary>
        /// DWORD dwTimeout;
        /// </summary>
        [FieldOffset(20), MarshalAs(UnmanagedType.U4)]
        public uint dwTimeout;
        /// <summary>
        /// BOOL bOnlyIncomingMail;
        /// </summary>
        [FieldOffset(24)]
        public bool bOnlyIncomingMail;
    }
}
