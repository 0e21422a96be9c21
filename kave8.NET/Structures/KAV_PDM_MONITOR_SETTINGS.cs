using System.Runtime.InteropServices;

namespace kavsdk8l3.Structures
{
    /// <summary>
    /// typedef struct tag_KAV_PDM_MONITOR_SETTINGS
    /// {
    /// 	KAV_MONITOR_SETTINGS s;
    /// 	BOOL bMonitorLocalSystem;
    ///
    /// } KAV_PDM_MONITOR_SETTINGS;
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct KAV_PDM_MONITOR_SETTINGS
    {
        /// <summary>
        /// KAV_MONITOR_SETTINGS s;
        /// </summary>
        public KAV_MONITOR_SETTINGS s;
        /// <summary>
        /// BOOL bMonitorLocalSystem;
        /// </summary>
        public bool bMonitorLocalSystem;
    }
}
