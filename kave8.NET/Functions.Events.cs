using System;
using System.Runtime.InteropServices;
using kavsdk8l3.Enums;

namespace kavsdk8l3.Functions
{
    // Event handling and nesting depth.

    /// <summary>
    /// /* KAVAPI long STDAPICALLTYPE kaveSetCallbackInterval( DWORD dwInterval ); */
    /// Milliseconds between two calls of the user callback for the same kind of event.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.U4)]
    public delegate ResultCode kaveSetCallbackInterval([In, MarshalAs(UnmanagedType.U4)] UInt32 dwInterval);

    /// <summary>
    /// /* KAVAPI long STDAPICALLTYPE kaveGetCallbackInterval( DWORD *pdwInterval ); */
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.U4)]
    public delegate ResultCode kaveGetCallbackInterval([Out, MarshalAs(UnmanagedType.U4)] out UInt32 pdwInterval);

    /// <summary>
    /// /* KAVAPI long STDAPICALLTYPE kaveSetMaxDepth( DWORD dwMaxDepth ); */
    /// How deep the scanner goes into nested objects (archives in archives); beyond it the callback
    /// gets EVENT_MAX_DEPTH_EXCEEDED.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.U4)]
    public delegate ResultCode kaveSetMaxDepth([In, MarshalAs(UnmanagedType.U4)] UInt32 dwMaxDepth);

    /// <summary>
    /// /* KAVAPI long STDAPICALLTYPE kaveGetMaxDepth( DWORD *pdwMaxDepth ); */
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.U4)]
    public delegate ResultCode kaveGetMaxDepth([Out, MarshalAs(UnmanagedType.U4)] out UInt32 pdwMaxDepth);
}
