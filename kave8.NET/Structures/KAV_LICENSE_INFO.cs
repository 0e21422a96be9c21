using System.Runtime.InteropServices;

namespace kavsdk8l3.Structures
{
    /// <summary>
    /// typedef struct tag_KAV_LICENSE_INFO
    /// {
    /// 	wchar_t KeyFileName[KAV_MAX_KEYFILE_NAME];
    /// 	DWORD expDateYear;
    /// 	DWORD expDateMonth;
    /// 	DWORD expDateDay;
    /// } KAV_LICENSE_INFO;
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct KAV_LICENSE_INFO
    {
        /// <summary>
        /// wchar_t KeyFileName[KAV_MAX_KEYFILE_NAME];
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = KAV_CONSTANTS.KAV_MAX_KEYFILE_NAME)]
        public string KeyFileName;
        /// <summary>
        /// DWORD expDateYear;
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public uint expDateYear;
        /// <summary>
        /// DWORD expDateMonth;
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public uint expDateMonth;
        /// <summary>
        /// DWORD expDateDay;
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public uint expDateDay;
    }
}
