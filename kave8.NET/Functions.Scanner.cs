using System;
using System.Runtime.InteropServices;
using kavsdk8l3.Enums;
using kavsdk8l3.Structures;

namespace kavsdk8l3.Functions
{
    // Functions for the scanner. The scan calls take pdwObjectId and pResult as raw pointers
    // (DWORD *), as the Wrapper's kaveScan*/kaveCheckUrl* overloads hand them over: either the
    // caller's own pointer or a four-byte buffer that the Wrapper reads after the call.

    /// <summary>
    /// /* KAVAPI long STDAPICALLTYPE kaveScanFile( LPCWSTR scanFileName, DWORD scanPriority,
    ///    DWORD scanningMode, DWORD cleaningMode, DWORD scanTimeout, void *userContext,
    ///    DWORD *objectId, KAV_RESULT *result ); */
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.U4)]
    public delegate ResultCode kaveScanFileW_t(
        [In, MarshalAs(UnmanagedType.LPWStr)] string scanFileName,
        [In, MarshalAs(UnmanagedType.U4)] UInt32 scanPriority,
        [In, MarshalAs(UnmanagedType.U4)] ScanningMode scanningMode,
        [In, MarshalAs(UnmanagedType.U4)] CleaningMode cleaningMode,
        [In, MarshalAs(UnmanagedType.U4)] UInt32 scanTimeout,
        [In] IntPtr userContext,
        [In] IntPtr objectId,
        [In] IntPtr result
    );

    /// <summary>
    /// /* KAVAPI long STDAPICALLTYPE kaveScanFileEx( LPCWSTR scanFileName,
    ///    KAV_EXTRA_OBJECT_INFO_HTTP *scanFileExtraInfo, DWORD scanPriority, DWORD scanningMode,
    ///    DWORD cleaningMode, DWORD scanTimeout, void *userContext, DWORD *objectId,
    ///    KAV_RESULT *result ); */
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.U4)]
    public delegate ResultCode kaveScanFileExW_t(
        [In, MarshalAs(UnmanagedType.LPWStr)] string scanFileName,
        [In] ref KAV_EXTRA_OBJECT_INFO_HTTP scanFileExtraInfo,
        [In, MarshalAs(UnmanagedType.U4)] UInt32 scanPriority,
        [In, MarshalAs(UnmanagedType.U4)] ScanningMode scanningMode,
        [In, MarshalAs(UnmanagedType.U4)] CleaningMode cleaningMode,
        [In, MarshalAs(UnmanagedType.U4)] UInt32 scanTimeout,
        [In] IntPtr userContext,
        [In] IntPtr objectId,
        [In] IntPtr result
    );

    /// <summary>
    /// /* KAVAPI long STDAPICALLTYPE kaveScanMemory( const void *scanMemory, DWORD scanMemorySize,
    ///    DWORD scanPriority, DWORD scanningMode, DWORD cleaningMode, DWORD scanTimeout,
    ///    void *userContext, DWORD *objectId, KAV_RESULT *result ); */
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.U4)]
    public delegate ResultCode kaveScanMemory_t(
        [In] IntPtr scanMemory,
        [In, MarshalAs(UnmanagedType.U4)] UInt32 scanMemorySize,
        [In, MarshalAs(UnmanagedType.U4)] UInt32 scanPriority,
        [In, MarshalAs(UnmanagedType.U4)] ScanningMode scanningMode,
        [In, MarshalAs(UnmanagedType.U4)] CleaningMode cleaningMode,
        [In, MarshalAs(UnmanagedType.U4)] UInt32 scanTimeout,
        [In] IntPtr userContext,
        [In] IntPtr objectId,
        [In] IntPtr result
    );

    /// <summary>
    /// /* KAVAPI long STDAPICALLTYPE kaveScanMemoryEx( const void *scanMemory, DWORD scanMemorySize,
    ///    KAV_EXTRA_OBJECT_INFO_HTTP *scanFileExtraInfo, DWORD scanPriority, DWORD scanningMode,
    ///    DWORD cleaningMode, DWORD scanTimeout, void *userContext, DWORD *objectId,
    ///    KAV_RESULT *result ); */
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.U4)]
    public delegate ResultCode kaveScanMemoryExW_t(
        [In] IntPtr scanMemory,
        [In, MarshalAs(UnmanagedType.U4)] UInt32 scanMemorySize,
        [In] ref KAV_EXTRA_OBJECT_INFO_HTTP scanFileExtraInfo,
        [In, MarshalAs(UnmanagedType.U4)] UInt32 scanPriority,
        [In, MarshalAs(UnmanagedType.U4)] ScanningMode scanningMode,
        [In, MarshalAs(UnmanagedType.U4)] CleaningMode cleaningMode,
        [In, MarshalAs(UnmanagedType.U4)] UInt32 scanTimeout,
        [In] IntPtr userContext,
        [In] IntPtr objectId,
        [In] IntPtr result
    );

    /// <summary>
    /// /* KAVAPI long STDAPICALLTYPE kaveCheckUrl( LPCWSTR url, DWORD scanPriority, void *userContext,
    ///    DWORD *objectId, KAV_RESULT *result ); */
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.U4)]
    public delegate ResultCode kaveCheckUrlW_t(
        [In, MarshalAs(UnmanagedType.LPWStr)] string url,
        [In, MarshalAs(UnmanagedType.U4)] UInt32 scanPriority,
        [In] IntPtr userContext,
        [In] IntPtr objectId,
        [In] IntPtr result
    );

    /// <summary>
    /// /* KAVAPI long STDAPICALLTYPE kaveCheckUrlEx( LPCWSTR url, KAV_EXTRA_URL_INFO *urlExtraInfo,
    ///    DWORD scanPriority, void *userContext, DWORD *objectId, KAV_RESULT *result ); */
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.U4)]
    public delegate ResultCode kaveCheckUrlExW_t(
        [In, MarshalAs(UnmanagedType.LPWStr)] string url,
        [In] ref KAV_EXTRA_URL_INFO urlExtraInfo,
        [In, MarshalAs(UnmanagedType.U4)] UInt32 scanPriority,
        [In] IntPtr userContext,
        [In] IntPtr objectId,
        [In] IntPtr result
    );

    /// <summary>
    /// /* KAVAPI long STDAPICALLTYPE kaveWaitForAllScan( DWORD dwTimeout ); */
    /// Waits up to dwTimeout milliseconds for every running scan to finish.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.U4)]
    public delegate ResultCode kaveWaitForAllScan_t([In, MarshalAs(UnmanagedType.U4)] UInt32 dwTimeout);

    /// <summary>
    /// /* KAVAPI long STDAPICALLTYPE kaveCancelAllScan(); */
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.U4)]
    public delegate ResultCode kaveCancelAllScan_t();

    /// <summary>
    /// /* KAVAPI long STDAPICALLTYPE kaveCancelScan( DWORD dwObjectId ); */
    /// Cancels the scan whose object id a scan call returned.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.U4)]
    public delegate ResultCode kaveCancelScan_t([In, MarshalAs(UnmanagedType.U4)] UInt32 dwObjectId);

    /// <summary>
    /// /* KAVAPI long STDAPICALLTYPE kaveEnableAutoReload( BOOL bEnable ); */
    /// Whether the engine reloads the databases by itself after they change.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.U4)]
    public delegate ResultCode kaveEnableAutoReload_t([In, MarshalAs(UnmanagedType.Bool)] bool bEnable);

    /// <summary>
    /// /* KAVAPI long STDAPICALLTYPE kaveIsEnabledAutoReload( BOOL *pbEnabled ); */
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.U4)]
    public delegate ResultCode kaveIsEnabledAutoReload_t([Out, MarshalAs(UnmanagedType.Bool)] out bool pbEnabled);

    /// <summary>
    /// /* KAVAPI long STDAPICALLTYPE kaveRegisterProxySettings( LPCWSTR context, DWORD settingsCount,
    ///    KAV_PROXY_SETTINGS *proxySettingsArray ); */
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.U4)]
    public delegate ResultCode kaveRegisterProxySettingsW_t(
        [In, MarshalAs(UnmanagedType.LPWStr)] string context,
        [In, MarshalAs(UnmanagedType.U4)] UInt32 settingsCount,
        [In] ref KAV_PROXY_SETTINGS proxySettingsArray
    );

    /// <summary>
    /// /* KAVAPI long STDAPICALLTYPE kaveGetKsnSettings( KAV_KSN_SETTINGS *ksnSettings ); */
    /// The engine writes into the caller's structure.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.U4)]
    public delegate ResultCode kaveGetKsnSettings_t([In, Out] ref KAV_KSN_SETTINGS ksnSettings);

    /// <summary>
    /// /* KAVAPI long STDAPICALLTYPE kaveEnableKSN( BOOL bEnable ); */
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.U4)]
    public delegate ResultCode kaveEnableKSN_t([In, MarshalAs(UnmanagedType.Bool)] bool bEnable);

    /// <summary>
    /// /* KAVAPI long STDAPICALLTYPE kaveIsEnabledKSN( BOOL *pbEnabled ); */
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.U4)]
    public delegate ResultCode kaveIsEnabledKSN_t([Out, MarshalAs(UnmanagedType.Bool)] out bool pbEnabled);

    /// <summary>
    /// /* KAVAPI long STDAPICALLTYPE kaveGetKsnInfo( KAV_KSN_INFO *ksnInfo ); */
    /// The engine writes into the caller's structure.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.U4)]
    public delegate ResultCode kaveGetKsnInfo([In, Out] ref KAV_KSN_INFO ksnInfo);

    /// <summary>
    /// /* KAVAPI long STDAPICALLTYPE kaveSetEventFirstBytesBufferSize( DWORD dwSize ); */
    /// How many first bytes of an object EVENT_FIRSTBYTES carries (KAV_FIRSTBYTES holds 64 at most).
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.U4)]
    public delegate ResultCode kaveSetEventFirstBytesBufferSize_t([In, MarshalAs(UnmanagedType.U4)] UInt32 dwSize);

    /// <summary>
    /// /* KAVAPI long STDAPICALLTYPE kaveGetEventFirstBytesBufferSize( DWORD *pdwSize ); */
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.U4)]
    public delegate ResultCode kaveGetEventFirstBytesBufferSize_t([Out, MarshalAs(UnmanagedType.U4)] out UInt32 pdwSize);

    /// <summary>
    /// /* KAVAPI long STDAPICALLTYPE kaveEnableInprogressEvents( BOOL bEnable ); */
    /// Whether the callback gets EVENT_INPROGRESS.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.U4)]
    public delegate ResultCode kaveEnableInprogressEvents_t([In, MarshalAs(UnmanagedType.Bool)] bool bEnable);

    /// <summary>
    /// /* KAVAPI long STDAPICALLTYPE kaveIsEnabledInprogressEvents( BOOL *pbEnabled ); */
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.U4)]
    public delegate ResultCode kaveIsEnabledInprogressEvents_t([Out, MarshalAs(UnmanagedType.Bool)] out bool pbEnabled);

    /// <summary>
    /// /* KAVAPI long STDAPICALLTYPE kaveUpdateDatabases(); */
    /// Updates the databases from the sources in the settings; progress comes to the user callback
    /// as EVENT_UPDATE_* events.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.U4)]
    public delegate ResultCode kaveUpdateDatabases_t();

    /// <summary>
    /// /* KAVAPI long STDAPICALLTYPE kaveRegisterPassword( LPCWSTR password ); */
    /// A password the engine tries on password-protected objects (the answer to
    /// EVENT_ASK_PASSWORD).
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.U4)]
    public delegate ResultCode kaveRegisterPassword_t([In, MarshalAs(UnmanagedType.LPWStr)] string password);

    /// <summary>
    /// /* KAVAPI long STDAPICALLTYPE kavePreventInfectionOnShutdown( BOOL bEnable ); */
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.U4)]
    public delegate ResultCode kavePreventInfectionOnShutdown([In, MarshalAs(UnmanagedType.Bool)] bool bEnable);
}
