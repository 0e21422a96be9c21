using System.Runtime.InteropServices;
using kavsdk8l3.Enums;
using kavsdk8l3.Structures;

namespace kavsdk8l3.Functions
{
    /// <summary>
    /// /* KAVAPI long STDAPICALLTYPE kaveSetKsnSettings(KAV_KSN_SETTINGS *ksnSettings); */
    /*
    object &ksnSettings<- [[In, MarshalAs(UnmanagedType.Struct)]]
    */
    /// </summary>
    /// <param name="ksnSettings">[[In, MarshalAs(UnmanagedType.Struct)]]</param>
    /// <returns>ResultCode</returns>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.U4)]
    public delegate ResultCode kaveSetKsnSettings_t([In, MarshalAs(UnmanagedType.Struct)] ref KAV_KSN_SETTINGS ksnSettings);
}
