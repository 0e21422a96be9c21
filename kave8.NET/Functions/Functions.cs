/*
 * Declares the stdcall function-pointer signatures of native SDK calls for reading and loading
 * monitor settings, querying objects by 64-bit ID and scanning critical areas, each returning a
 * ResultCode marshalled as a 32-bit unsigned value.
 */
using System;
using System.Runtime.InteropServices;

namespace kavsdk8l3.Functions
{
    // Set of functions for retrieving and editing the settings of file monitors, network monitors, firewall, 
    // web filter, IDP, IPS, and mail monitor
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.U4)]
    public delegate Enums.ResultCode kaveGetMonitorSettings_t(
        [In] Enums.MONITOR_TYPE enMonitorType,
        [In, Out] ref Structures.KAV_MONITOR_SETTINGS pSettings,
        [In] bool bAllocStringBuffers
    );

    /// <summary>
    /// The A and W forms differ only in callback type; settings are marshalled [In] only, so native
    /// changes are not copied back, and the callback delegate must stay referenced while native
    /// code may call it.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.U4)]
    public delegate Enums.ResultCode kaveLoadMonitorA_t(
        [In] Enums.MONITOR_TYPE enMonitorType,
        [In] ref Structures.KAV_MONITOR_SETTINGS pSettings,
        [In] PFNCALLBACKA pfnUserCallback);


    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.U4)]
    public delegate Enums.ResultCode kaveLoadMonitorW_t(
        [In] Enums.MONITOR_TYPE enMonitorType,
        [In] ref Structures.KAV_MONITOR_SETTINGS pSettings,
        [In] PFNCALLBACKW pfnUserCallback);

    /// <summary>
    /// The object info structure is marshalled both ways, so native code fills it for the given ID.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.U4)]
    public delegate Enums.ResultCode kaveQBGetObjectInfoW_t(
        [In, MarshalAs(UnmanagedType.U8)] UInt64 qwObjectId,
        [In, Out] ref Structures.KAV_QB_OBJECT_INFO pObjectInfo
    );

    /// <summary>
    /// Object ID and result are raw pointers, so the caller supplies the memory they point to.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.U4)]
    public delegate Enums.ResultCode kaveScanCriticalArea(
        Enums.CRITICAL_AREA_TYPE enCriticalAreaType,
        [Out, MarshalAs(UnmanagedType.U4)] UInt32 dwScanPriority,
        [Out, MarshalAs(UnmanagedType.U4)] UInt32 dwScanningMode,
        [Out, MarshalAs(UnmanagedType.U4)] UInt32 dwCleaningMode,
        [Out, MarshalAs(UnmanagedType.U4)] UInt32 dwScanTimeout,
        [In] IntPtr pUserContext,
        [Out] IntPtr pdwObjectID,
        [Out] IntPtr result
    );
}
