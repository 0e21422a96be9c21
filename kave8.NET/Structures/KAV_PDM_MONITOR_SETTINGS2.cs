using System.Runtime.InteropServices;
using kavsdk8l3.Enums;

namespace kavsdk8l3.Structures
{
    /// <summary>
    /// typedef struct tag_KAV_PDM_MONITOR_SETTINGS2
    /// {
    /// 	KAV_MONITOR_SETTINGS s;
    /// 	BOOL bMonitorLocalSystem;
    /// 	PDM_ROLLBACK_MODE enRollBackMode;
    /// 	WORD wReserved;
    /// } KAV_PDM_MONITOR_SETTINGS2;
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct KAV_PDM_MONITOR_SETTINGS2
    {
        /// <summary>
        /// KAV_MONITOR_SETTINGS s;
        /// </summary>
        public KAV_MONITOR_SETTINGS s;
        /// <summary>
        /// BOOL bMonitorLocalSystem;
        /// </summary>
        public bool bMonitorLocalSystem;
        /// <summary>
        /// PDM_ROLLBACK_MODE enRollBackMode;
        /// </summary>
        public PDM_ROLLBACK_MODE enRollBackMode;
    }
}
