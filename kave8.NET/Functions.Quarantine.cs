using System;
using System.Runtime.InteropServices;
using System.Text;
using kavsdk8l3.Enums;
using kavsdk8l3.Structures;

namespace kavsdk8l3.Functions
{
    // Functions for the backup storage (quarantine). Objects in it are known by a 64-bit id, as in
    // kaveQBGetObjectInfo (Functions.cs).

    /// <summary>
    /// /* KAVAPI long STDAPICALLTYPE kaveQBSetStoragePath( LPCWSTR storagePath ); */
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.U4)]
    public delegate ResultCode kaveQBSetStoragePathW_t([In, MarshalAs(UnmanagedType.LPWStr)] string storagePath);

    /// <summary>
    /// /* KAVAPI long STDAPICALLTYPE kaveQBGetStoragePath( LPWSTR storagePath, DWORD *pdwSize ); */
    /// The caller gives a buffer and its length in characters in pdwSize; the engine writes the path
    /// and sets pdwSize to its length.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.U4)]
    public delegate ResultCode kaveQBGetStoragePathW_t(
        [Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder storagePath,
        [In, Out, MarshalAs(UnmanagedType.U4)] ref UInt32 pdwSize
    );

    /// <summary>
    /// /* KAVAPI long STDAPICALLTYPE kaveQBGetUsedSpace( ULONGLONG *pqwUsedSpace ); */
    /// Bytes the storage takes.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.U4)]
    public delegate ResultCode kaveQBGetUsedSpace_t([Out, MarshalAs(UnmanagedType.U8)] out UInt64 pqwUsedSpace);

    /// <summary>
    /// /* KAVAPI long STDAPICALLTYPE kaveQBGetIds( ULONGLONG *pqwIds, DWORD *pdwCount ); */
    /// The caller gives a buffer and its length in pdwCount; the engine fills the buffer with the
    /// ids of the stored objects and sets pdwCount to their number.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.U4)]
    public delegate ResultCode kaveQBGetIds_t(
        [In, Out, MarshalAs(UnmanagedType.LPArray)] UInt64[] pqwIds,
        [In, Out, MarshalAs(UnmanagedType.U4)] ref UInt32 pdwCount
    );

    /// <summary>
    /// /* KAVAPI long STDAPICALLTYPE kaveQBRescanObject( ULONGLONG qwObjectId, DWORD scanPriority,
    ///    DWORD scanningMode, DWORD cleaningMode, DWORD scanTimeout, void *userContext,
    ///    KAV_RESULT *result ); */
    /// Scans a stored object again, with the arguments of kaveScanFile.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.U4)]
    public delegate ResultCode kaveQBRescanObject_t(
        [In, MarshalAs(UnmanagedType.U8)] UInt64 qwObjectId,
        [In, MarshalAs(UnmanagedType.U4)] UInt32 scanPriority,
        [In, MarshalAs(UnmanagedType.U4)] ScanningMode scanningMode,
        [In, MarshalAs(UnmanagedType.U4)] CleaningMode cleaningMode,
        [In, MarshalAs(UnmanagedType.U4)] UInt32 scanTimeout,
        [In] IntPtr userContext,
        [Out, MarshalAs(UnmanagedType.U4)] out KAV_RESULT result
    );

    /// <summary>
    /// /* KAVAPI long STDAPICALLTYPE kaveQBRescanObjectEx( ULONGLONG qwObjectId,
    ///    KAV_EXTRA_OBJECT_INFO_HTTP *scanFileExtraInfo, DWORD scanPriority, DWORD scanningMode,
    ///    DWORD cleaningMode, DWORD scanTimeout, void *userContext, KAV_RESULT *result ); */
    /// As kaveQBRescanObject, with the extra object information of kaveScanFileEx.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.U4)]
    public delegate ResultCode kaveQBRescanObjectExW_t(
        [In, MarshalAs(UnmanagedType.U8)] UInt64 qwObjectId,
        [In] ref KAV_EXTRA_OBJECT_INFO_HTTP scanFileExtraInfo,
        [In, MarshalAs(UnmanagedType.U4)] UInt32 scanPriority,
        [In, MarshalAs(UnmanagedType.U4)] ScanningMode scanningMode,
        [In, MarshalAs(UnmanagedType.U4)] CleaningMode cleaningMode,
        [In, MarshalAs(UnmanagedType.U4)] UInt32 scanTimeout,
        [In] IntPtr userContext,
        [Out, MarshalAs(UnmanagedType.U4)] out KAV_RESULT result
    );

    /// <summary>
    /// /* KAVAPI long STDAPICALLTYPE kaveQBDeleteObject( ULONGLONG qwObjectId ); */
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.U4)]
    public delegate ResultCode kaveQBDeleteObject_t([In, MarshalAs(UnmanagedType.U8)] UInt64 qwObjectId);

    /// <summary>
    /// /* KAVAPI long STDAPICALLTYPE kaveQBRestoreObject( ULONGLONG qwObjectId, LPCWSTR restorePath ); */
    /// Restores a stored object to restorePath, or to where it was when restorePath is null.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.U4)]
    public delegate ResultCode kaveQBRestoreObjectW_t(
        [In, MarshalAs(UnmanagedType.U8)] UInt64 qwObjectId,
        [In, MarshalAs(UnmanagedType.LPWStr)] string restorePath
    );
}
