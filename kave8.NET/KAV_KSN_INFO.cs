using System.Runtime.InteropServices;

namespace kavsdk8l3.Structures
{
    /// <summary>
    /// typedef struct tag_KAV_KSN_INFO
    /// {
    /// 	DWORD structSize;
    /// 	wchar_t ksnRegion[KAV_KSN_MAX_REGION];
    /// 	DWORD whiteApplications;
    /// 	DWORD malwareApplications;
    /// 	DWORD blockedThreats;
    /// 	ULONGLONG responseTimestamp;
    /// } KAV_KSN_INFO;
    /// What kaveGetKsnInfo fills; the UI reads these five fields as AVInfo.ksn_info, beside
    /// AVInfo.ksn_settings_info (KAV_KSN_SETTINGS).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct KAV_KSN_INFO
    {
        /// <summary>
        /// KAV_KSN_MAX_REGION, the length of ksnRegion in characters.
        /// </summary>
        public const int KAV_KSN_MAX_REGION = 64;

        /// <summary>
        /// DWORD structSize;
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public uint structSize;
        /// <summary>
        /// wchar_t ksnRegion[KAV_KSN_MAX_REGION];
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = KAV_KSN_MAX_REGION)]
        public string ksnRegion;
        /// <summary>
        /// DWORD whiteApplications;
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public uint whiteApplications;
        /// <summary>
        /// DWORD malwareApplications;
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public uint malwareApplications;
        /// <summary>
        /// DWORD blockedThreats;
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public uint blockedThreats;
        /// <summary>
        /// ULONGLONG responseTimestamp; // seconds since 1970-01-01 UTC
        /// </summary>
        [MarshalAs(UnmanagedType.U8)]
        public ulong responseTimestamp;
    }
}
