using System.Runtime.InteropServices;

namespace kavsdk8l3.Structures
{
    /// <summary>
    /// typedef struct tag_KAV_QB_OBJECT_INFO
    /// {
    /// 	DWORD structSize;
    /// 	wchar_t objectPath[KAV_QB_MAX_PATH];
    /// 	wchar_t threatName[KAV_QB_MAX_THREAT_NAME];
    /// 	ULONGLONG objectSize;
    /// 	DWORD storeYear;
    /// 	DWORD storeMonth;
    /// 	DWORD storeDay;
    /// 	DWORD storeHour;
    /// 	DWORD storeMinute;
    /// 	DWORD storeSecond;
    /// } KAV_QB_OBJECT_INFO;
    /// One object of the backup storage (quarantine), as kaveQBGetObjectInfo fills it. The strings
    /// are fixed buffers inside the structure, because the engine writes into the caller's copy.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct KAV_QB_OBJECT_INFO
    {
        /// <summary>
        /// KAV_QB_MAX_PATH, the length of objectPath in characters (MAX_PATH).
        /// </summary>
        public const int KAV_QB_MAX_PATH = 260;
        /// <summary>
        /// KAV_QB_MAX_THREAT_NAME, the length of threatName in characters.
        /// </summary>
        public const int KAV_QB_MAX_THREAT_NAME = 256;

        /// <summary>
        /// DWORD structSize;
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public uint structSize;
        /// <summary>
        /// wchar_t objectPath[KAV_QB_MAX_PATH]; // where the object was before it was backed up
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = KAV_QB_MAX_PATH)]
        public string objectPath;
        /// <summary>
        /// wchar_t threatName[KAV_QB_MAX_THREAT_NAME];
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = KAV_QB_MAX_THREAT_NAME)]
        public string threatName;
        /// <summary>
        /// ULONGLONG objectSize; // bytes
        /// </summary>
        [MarshalAs(UnmanagedType.U8)]
        public ulong objectSize;
        /// <summary>
        /// DWORD storeYear;
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public uint storeYear;
        /// <summary>
        /// DWORD storeMonth;
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public uint storeMonth;
        /// <summary>
        /// DWORD storeDay;
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public uint storeDay;
        /// <summary>
        /// DWORD storeHour;
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public uint storeHour;
        /// <summary>
        /// DWORD storeMinute;
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public uint storeMinute;
        /// <summary>
        /// DWORD storeSecond;
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public uint storeSecond;

        /// <summary>
        /// The UI shows one backup object per alert as $"{qb_object_info}".
        /// </summary>
        public override string ToString()
        {
            return $"{objectPath} ({threatName}, {objectSize} bytes, stored {storeYear:D4}-{storeMonth:D2}-{storeDay:D2} {storeHour:D2}:{storeMinute:D2}:{storeSecond:D2})";
        }
    }
}
