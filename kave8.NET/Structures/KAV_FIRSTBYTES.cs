using System;
using System.Runtime.InteropServices;

namespace kavsdk8l3.Structures
{
    /// <summary>
    /// typedef struct tag_KAV_FIRSTBYTES
    /// {
    /// 	DWORD			m_dwBufferSize;
    /// 	BYTE			m_Buffer[64]; //max buffer size
    /// } KAV_FIRSTBYTES;
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct KAV_FIRSTBYTES
    {
        /// <summary>
        /// DWORD m_dwBufferSize;
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public uint m_dwBufferSize;
        /// <summary>
        /// BYTE m_Buffer[64]; //max buffer size
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public readonly Byte[] m_Buffer;
    }
}
