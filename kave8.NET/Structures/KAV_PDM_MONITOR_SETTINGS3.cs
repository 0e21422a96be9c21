using System;
using System.Runtime.InteropServices;
using kavsdk8l3.Enums;

namespace kavsdk8l3.Structures
{
    /// <summary>
    /// typedef struct tag_KAV_PDM_MONITOR_SETTINGS3
    /// {
    /// 	KAV_MONITOR_SETTINGS s;
    /// 	BOOL bMonitorLocalSystem;
    /// 	PDM_ROLLBACK_MODE enRollBackMode;
    /// 	DWORD dwScanningMode; //0 if undefined; see ScanningMode
    /// } KAV_PDM_MONITOR_SETTINGS3;
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Pack = 1)]
    public struct KAV_PDM_MONITOR_SETTINGS3
    {
        /// <summary>
        /// KAV_MONITOR_SETTINGS s;
        /// </summary>
        [FieldOffset(0)]
        public KAV_MONITOR_SETTINGS s;
        /// <summary>
        /// BOOL bMonitorLocalSystem;
        /// Declared as int, since BOOL is a 4-byte int in Windows.
        /// </summary>
        [FieldOffset(12)]
        public Int32 bMonitorLocalSystem;
        /// <summary>
        /// PDM_ROLLBACK_MODE enRollBackMode;
        /// </summary>
        [FieldOffset(16)]
        public PDM_ROLLBACK_MODE enRollBackMode;
        /// <summary>
        /// DWORD dwScanningMode; //0 if undefined; see ScanningMode
        /// </summary>
        [FieldOffset(20), MarshalAs(UnmanagedType.U4)]
        public ScanningMode dwScanningMode;
    }
}
