using System.Runtime.InteropServices;
using kavsdk8l3.Enums;
using kavsdk8l3.Structures;

namespace kavsdk8l3.Functions
{
    // Functions for the engine itself: start, stop, databases and licence information.

    /// <summary>
    /// /* KAVAPI long STDAPICALLTYPE kaveInitializeEx( KAV_SETTINGS *settings ); */
    /// Starts the engine with the given settings (folders, licensing, user callback).
    /// </summary>
    /// <param name="settings">[[In, MarshalAs(UnmanagedType.Struct)]]</param>
    /// <returns>ResultCode</returns>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.U4)]
    public delegate ResultCode kaveInitializeExW_t([In, MarshalAs(UnmanagedType.Struct)] ref KAV_SETTINGS settings);

    /// <summary>
    /// /* KAVAPI long STDAPICALLTYPE kaveInitializeExA( KAV_SETTINGSA *settings ); */
    /// The narrow-string variant; it differs from kaveInitializeEx in the settings' string and
    /// callback types only.
    /// </summary>
    /// <param name="settings">[[In, MarshalAs(UnmanagedType.Struct)]]</param>
    /// <returns>ResultCode</returns>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.U4)]
    public delegate ResultCode kaveInitializeExA_t([In, MarshalAs(UnmanagedType.Struct)] ref KAV_SETTINGSA settings);

    /// <summary>
    /// /* KAVAPI long STDAPICALLTYPE kaveUninitialize(); */
    /// Stops the engine.
    /// </summary>
    /// <returns>ResultCode</returns>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.U4)]
    public delegate ResultCode kaveUninitialize_t();

    /// <summary>
    /// /* KAVAPI long STDAPICALLTYPE kaveGetDatabasesInfo( KAV_DATABASES_INFO *databasesInfo ); */
    /// The engine writes into the caller's structure.
    /// </summary>
    /// <param name="databasesInfo">[[In, Out]]</param>
    /// <returns>ResultCode</returns>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.U4)]
    public delegate ResultCode kaveGetDatabasesInfo_t([In, Out] ref KAV_DATABASES_INFO databasesInfo);

    /// <summary>
    /// /* KAVAPI long STDAPICALLTYPE kaveGetLicenseInfo( KAV_LICENSE_INFO *licenseInfo ); */
    /// The engine writes into the caller's structure.
    /// </summary>
    /// <param name="licenseInfo">[[In, Out]]</param>
    /// <returns>ResultCode</returns>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.U4)]
    public delegate ResultCode kaveGetLicenseInfo_t([In, Out] ref KAV_LICENSE_INFO licenseInfo);
}
