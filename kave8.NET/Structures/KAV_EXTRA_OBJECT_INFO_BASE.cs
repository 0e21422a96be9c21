using System.Runtime.InteropServices;

namespace kavsdk8l3.Structures
{
    /// <summary>
    /// typedef struct {
    /// DWORD structSize;
    /// } KAV_EXTRA_OBJECT_INFO_BASE;
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct KAV_EXTRA_OBJECT_INFO_BASE
    {
        /// <summary>
        /// DWORD structSize;
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public uint structSize;
    }
}
