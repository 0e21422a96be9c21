using System.Runtime.InteropServices;

namespace kavsdk8l3.Structures
{
    /// <summary>
    /// typedef struct tag_KAV_KSN_SETTINGS
    /// {
    /// 	DWORD structSize;
    /// 	DWORD urlCheckTimeoutMs;
    /// 	bool objectCheckOnDemandDelayed;
    /// 	DWORD objectCheckOnDemandTimeoutMs;
    /// 	bool objectCheckOnAccessDelayed;
    /// 	DWORD objectCheckOnAccessTimeoutMs;
    /// 	DWORD cacheSizeKb;
    ///
    /// } KAV_KSN_SETTINGS;
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct KAV_KSN_SETTINGS
    {
        /// <summary>
        /// DWORD structSize;
        /// </summary>
        public uint structSize;
        /// <summary>
        /// DWORD urlCheckTimeoutMs;
        /// </summary>
        public uint urlCheckTimeoutMs;
        /// <summary>
        /// bool objectCheckOnDemandDelayed;
        /// </summary>
        [MarshalAs(UnmanagedType.I1)]
        public bool objectCheckOnDemandDelayed;
        /// <summary>
        /// DWORD objectCheckOnDemandTimeoutMs;
        /// </summary>
        public uint objectCheckOnDemandTimeoutMs;
        /// <summary>
        /// bool objectCheckOnAccessDelayed;
        /// </summary>
        [MarshalAs(UnmanagedType.I1)]
        public bool objectCheckOnAccessDelayed;
        /// <summary>
        /// DWORD objectCheckOnAccessTimeoutMs;
        /// </summary>
        public uint objectCheckOnAccessTimeoutMs;
        /// <summary>
        /// DWORD cacheSizeKb;
        /// </summary>
        public uint cacheSizeKb;
    }
}
