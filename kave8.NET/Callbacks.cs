using System;
using System.Runtime.InteropServices;
using kavsdk8l3.Enums;

namespace kavsdk8l3.Functions
{
    /// <summary>
    /// typedef CALLBACK_RESULT (STDAPICALLTYPE *PFNCALLBACKW)(Event enEvent, DWORD dwObjectId,
    ///     LPCWSTR pwszObjectName, void * pEventData, void * pUserContext);
    /// The user callback of KAV_SETTINGS and kaveLoadMonitor: one call per engine event. dwObjectId is
    /// the id a scan call returned, pUserContext the context given to that call (or the monitor's),
    /// pEventData the event's own data (for example KAV_FIRSTBYTES * for EVENT_FIRSTBYTES). The
    /// return value tells the engine what to do with the object. The engine keeps the pointer, so
    /// the caller must hold a reference to the delegate for as long as the engine may call it.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.U4)]
    public delegate CALLBACK_RESULT PFNCALLBACKW(
        [In, MarshalAs(UnmanagedType.U4)] Event enEvent,
        [In, MarshalAs(UnmanagedType.U4)] uint dwObjectId,
        [In, MarshalAs(UnmanagedType.LPWStr)] string pwszObjectName,
        [In] IntPtr pEventData,
        [In] IntPtr pUserContext
    );

    /// <summary>
    /// typedef CALLBACK_RESULT (STDAPICALLTYPE *PFNCALLBACKA)(Event enEvent, DWORD dwObjectId,
    ///     LPCSTR pszObjectName, void * pEventData, void * pUserContext);
    /// The same callback with a narrow object name (KAV_SETTINGSA, kaveLoadMonitorA).
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.U4)]
    public delegate CALLBACK_RESULT PFNCALLBACKA(
        [In, MarshalAs(UnmanagedType.U4)] Event enEvent,
        [In, MarshalAs(UnmanagedType.U4)] uint dwObjectId,
        [In, MarshalAs(UnmanagedType.LPStr)] string pszObjectName,
        [In] IntPtr pEventData,
        [In] IntPtr pUserContext
    );

    // Callbacks of KAV_SCAN_OBJECT, an object that the caller supplies as a stream. Each gets the
    // KAV_SCAN_OBJECT it belongs to as pScanObject and answers with a KAV_SC_RESULT.

    /// <summary>
    /// typedef KAV_SC_RESULT (STDAPICALLTYPE *PFN_SETSIZE)(KAV_SCAN_OBJECT * pScanObject, ULONGLONG qwNewSize);
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate KAV_SC_RESULT PFN_SETSIZE(
        [In] IntPtr pScanObject,
        [In, MarshalAs(UnmanagedType.U8)] UInt64 qwNewSize
    );

    /// <summary>
    /// typedef KAV_SC_RESULT (STDAPICALLTYPE *PFN_READ)(KAV_SCAN_OBJECT * pScanObject, void * pBuffer,
    ///     DWORD dwSize, DWORD * pdwRead);
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate KAV_SC_RESULT PFN_READ(
        [In] IntPtr pScanObject,
        [In] IntPtr pBuffer,
        [In, MarshalAs(UnmanagedType.U4)] UInt32 dwSize,
        [Out, MarshalAs(UnmanagedType.U4)] out UInt32 pdwRead
    );

    /// <summary>
    /// typedef KAV_SC_RESULT (STDAPICALLTYPE *PFN_WRITE)(KAV_SCAN_OBJECT * pScanObject, const void * pBuffer,
    ///     DWORD dwSize, DWORD * pdwWritten);
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate KAV_SC_RESULT PFN_WRITE(
        [In] IntPtr pScanObject,
        [In] IntPtr pBuffer,
        [In, MarshalAs(UnmanagedType.U4)] UInt32 dwSize,
        [Out, MarshalAs(UnmanagedType.U4)] out UInt32 pdwWritten
    );

    /// <summary>
    /// typedef KAV_SC_RESULT (STDAPICALLTYPE *PFN_SEEK)(KAV_SCAN_OBJECT * pScanObject, LONGLONG qwOffset,
    ///     KAV_SC_ORIGIN enOrigin, ULONGLONG * pqwNewPosition);
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate KAV_SC_RESULT PFN_SEEK(
        [In] IntPtr pScanObject,
        [In, MarshalAs(UnmanagedType.I8)] Int64 qwOffset,
        [In] KAV_SC_ORIGIN enOrigin,
        [Out, MarshalAs(UnmanagedType.U8)] out UInt64 pqwNewPosition
    );

    /// <summary>
    /// typedef KAV_SC_RESULT (STDAPICALLTYPE *PFN_ONPROCESSING)(KAV_SCAN_OBJECT * pScanObject,
    ///     LPCWSTR pwszObjectName);
    /// Called for the object and each nested object as the engine reaches it; SC_R_CANCEL stops.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate KAV_SC_RESULT PFN_ONPROCESSING(
        [In] IntPtr pScanObject,
        [In, MarshalAs(UnmanagedType.LPWStr)] string pwszObjectName
    );

    /// <summary>
    /// typedef KAV_SC_RESULT (STDAPICALLTYPE *PFN_ONDETECT)(KAV_SCAN_OBJECT * pScanObject,
    ///     LPCWSTR pwszThreatName, KAV_DETECT_TYPE enType, KAV_DETECT_DANGER enDanger);
    /// SC_R_CURE asks the engine to cure the object.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate KAV_SC_RESULT PFN_ONDETECT(
        [In] IntPtr pScanObject,
        [In, MarshalAs(UnmanagedType.LPWStr)] string pwszThreatName,
        [In, MarshalAs(UnmanagedType.U4)] KAV_DETECT_TYPE enType,
        [In, MarshalAs(UnmanagedType.U4)] KAV_DETECT_DANGER enDanger
    );

    /// <summary>
    /// typedef KAV_SC_RESULT (STDAPICALLTYPE *PFN_ONCURED)(KAV_SCAN_OBJECT * pScanObject,
    ///     LPCWSTR pwszThreatName);
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate KAV_SC_RESULT PFN_ONCURED(
        [In] IntPtr pScanObject,
        [In, MarshalAs(UnmanagedType.LPWStr)] string pwszThreatName
    );
}
