using System;
using System.Runtime.InteropServices;
using kavsdk8l3.Enums;
using kavsdk8l3.Structures;

namespace kavsdk8l3.Functions
{
    // Functions for the monitors (file, POP3, SMTP, web, PDM). kaveGetMonitorSettings and
    // kaveLoadMonitor/kaveLoadMonitorA are in Functions.cs.

    /// <summary>
    /// /* KAVAPI long STDAPICALLTYPE kaveUnloadMonitor( MONITOR_TYPE enMonitorType ); */
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.U4)]
    public delegate ResultCode kaveUnloadMonitor_t([In, MarshalAs(UnmanagedType.U4)] MONITOR_TYPE enMonitorType);

    /// <summary>
    /// /* KAVAPI long STDAPICALLTYPE kaveSetMonitorSettings( MONITOR_TYPE enMonitorType,
    ///    KAV_MONITOR_SETTINGS *pSettings ); */
    /// pSettings is the head of the monitor's own settings structure, as for kaveGetMonitorSettings.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.U4)]
    public delegate ResultCode kaveSetMonitorSettings_t(
        [In, MarshalAs(UnmanagedType.U4)] MONITOR_TYPE enMonitorType,
        [In] ref KAV_MONITOR_SETTINGS pSettings
    );

    /// <summary>
    /// /* KAVAPI long STDAPICALLTYPE kaveSetMonitorPorts( MONITOR_TYPE enMonitorType,
    ///    const DWORD *pdwPorts, DWORD dwPortsCount ); */
    /// Replaces the ports a network monitor watches.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.U4)]
    public delegate ResultCode kaveSetMonitorPorts_t(
        [In, MarshalAs(UnmanagedType.U4)] MONITOR_TYPE enMonitorType,
        [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] UInt32[] pdwPorts,
        [In, MarshalAs(UnmanagedType.U4)] UInt32 dwPortsCount
    );

    /// <summary>
    /// /* KAVAPI long STDAPICALLTYPE kaveAddMonitorPorts( MONITOR_TYPE enMonitorType,
    ///    const DWORD *pdwPorts, DWORD dwPortsCount ); */
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.U4)]
    public delegate ResultCode kaveAddMonitorPorts_t(
        [In, MarshalAs(UnmanagedType.U4)] MONITOR_TYPE enMonitorType,
        [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] UInt32[] pdwPorts,
        [In, MarshalAs(UnmanagedType.U4)] UInt32 dwPortsCount
    );

    /// <summary>
    /// /* KAVAPI long STDAPICALLTYPE kaveRemoveMonitorPorts( MONITOR_TYPE enMonitorType,
    ///    const DWORD *pdwPorts, DWORD dwPortsCount ); */
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.U4)]
    public delegate ResultCode kaveRemoveMonitorPorts_t(
        [In, MarshalAs(UnmanagedType.U4)] MONITOR_TYPE enMonitorType,
        [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] UInt32[] pdwPorts,
        [In, MarshalAs(UnmanagedType.U4)] UInt32 dwPortsCount
    );

    /// <summary>
    /// /* KAVAPI long STDAPICALLTYPE kaveGetMonitorPorts( MONITOR_TYPE enMonitorType,
    ///    DWORD *pdwPorts, DWORD *pdwPortsCount ); */
    /// The caller gives a buffer and its length in pdwPortsCount; the engine fills the buffer and
    /// sets pdwPortsCount to the number of ports.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.U4)]
    public delegate ResultCode kaveGetMonitorPorts_t(
        [In, MarshalAs(UnmanagedType.U4)] MONITOR_TYPE enMonitorType,
        [In, Out, MarshalAs(UnmanagedType.LPArray)] UInt32[] pdwPorts,
        [In, Out, MarshalAs(UnmanagedType.U4)] ref UInt32 pdwPortsCount
    );

    /// <summary>
    /// /* KAVAPI long STDAPICALLTYPE kaveAddTrustedProcess( LPCWSTR processPath, DWORD dwFlags ); */
    /// dwFlags: what the process is trusted for, see TrustedProcessesFlags.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.U4)]
    public delegate ResultCode kaveAddTrustedProcessW_t(
        [In, MarshalAs(UnmanagedType.LPWStr)] string processPath,
        [In, MarshalAs(UnmanagedType.U4)] TrustedProcessesFlags dwFlags
    );

    /// <summary>
    /// /* KAVAPI long STDAPICALLTYPE kaveRemoveTrustedProcess( LPCWSTR processPath ); */
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.U4)]
    public delegate ResultCode kaveRemoveTrustedProcessW_t([In, MarshalAs(UnmanagedType.LPWStr)] string processPath);

    /// <summary>
    /// /* KAVAPI long STDAPICALLTYPE kaveRemoveAllTrustedProcesses(); */
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.U4)]
    public delegate ResultCode kaveRemoveAllTrustedProcesses_t();
}
