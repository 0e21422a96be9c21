using System.Runtime.InteropServices;
using kavsdk8l3.Enums;
using kavsdk8l3.Structures;

namespace kavsdk8l3.Functions
{
    /// <summary>
    /// /* KAVAPI long STDAPICALLTYPE kaveSetSettingsA( KAV_SETTINGSA *settings ); */
    /*
    object &settings <- [[In, MarshalAs(UnmanagedType.Struct)]] 
    */
    /// </summary>
    /// <param name="settings">[[In, MarshalAs(UnmanagedType.Struct)]]</param>
    /// <returns>ResultCode</returns>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.U4)]
    public delegate ResultCode kaveSetSettingsA_t([In, MarshalAs(UnmanagedType.Struct)] ref KAV_SETTINGSA settings);
}
