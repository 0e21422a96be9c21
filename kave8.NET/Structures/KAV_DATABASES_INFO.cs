using System.Runtime.InteropServices;

namespace kavsdk8l3.Structures
{
    /// <summary>
    /// typedef struct tag_KAV_DATABASES_INFO {
    /// DWORD numberOfViruses;
    /// DWORD lastUpdateYear;
    /// DWORD lastUpdateMonth;
    /// DWORD lastUpdateDay;
    /// DWORD lastUpdateHour;
    /// DWORD lastUpdateMinute;
    /// DWORD lastUpdateSecond;
    /// } KAV_DATABASES_INFO;
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct KAV_DATABASES_INFO
    {
        /// <summary>
        /// DWORD numberOfViruses;
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public uint numberOfViruses;
        /// <summary>
        /// DWORD lastUpdateYear;
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public uint lastUpdateYear;
        /// <summary>
        /// DWORD lastUpdateMonth;
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public uint lastUpdateMonth;
        /// <summary>
        /// DWORD lastUpdateDay;
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public uint lastUpdateDay;
        /// <summary>
        /// DWORD lastUpdateHour;
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public uint lastUpdateHour;
        /// <summary>
        /// DWORD lastUpdateMinute;
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public uint lastUpdateMinute;
        /// <summary>
        /// DWORD lastUpdateSecond;
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public uint lastUpdateSecond;
    }
}
