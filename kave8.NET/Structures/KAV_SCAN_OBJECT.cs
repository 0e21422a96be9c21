using System.Runtime.InteropServices;
using kavsdk8l3.Enums;
using kavsdk8l3.Functions;

namespace kavsdk8l3.Structures
{
    /// <summary>
    /// typedef struct tag_KAV_SCAN_OBJECT
    /// {
    /// 	PFN_SETSIZE		pfnsetsize;
    /// 	PFN_READ		pfnread;
    /// 	PFN_WRITE		pfnwrite;
    /// 	PFN_SEEK		pfnseek;
    /// 	PFN_ONPROCESSING pfnonprocessing;
    /// 	PFN_ONDETECT	pfnondetect;
    /// 	PFN_ONCURED		pfnoncured;
    /// 	KAV_SC_STATUS	status;
    /// } KAV_SCAN_OBJECT;
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct KAV_SCAN_OBJECT
    {
        /// <summary>
        /// PFN_SETSIZE	 pfnsetsize;
        /// </summary>
        [MarshalAs(UnmanagedType.FunctionPtr)]
        public PFN_SETSIZE pfnsetsize;
        /// <summary>
        /// PFN_READ pfnread;
        /// </summary>
        [MarshalAs(UnmanagedType.FunctionPtr)]
        public PFN_READ pfnread;
        /// <summary>
        /// PFN_WRITE pfnwrite;
        /// </summary>
        [MarshalAs(UnmanagedType.FunctionPtr)]
        public PFN_WRITE pfnwrite;
        /// <summary>
        /// PFN_SEEK pfnseek;
        /// </summary>
        [MarshalAs(UnmanagedType.FunctionPtr)]
        public PFN_SEEK pfnseek;
        /// <summary>
        /// PFN_ONPROCESSING pfnonprocessing;
        /// </summary>
        [MarshalAs(UnmanagedType.FunctionPtr)]
        public PFN_ONPROCESSING pfnonprocessing;
        /// <summary>
        /// PFN_ONDETECT pfnondetect;
        /// </summary>
        [MarshalAs(UnmanagedType.FunctionPtr)]
        public PFN_ONDETECT pfnondetect;
        /// <summary>
        /// PFN_ONCURED pfnoncured;
        /// </summary>
        [MarshalAs(UnmanagedType.FunctionPtr)]
        public PFN_ONCURED pfnoncured;
        /// <summary>
        /// KAV_SC_STATUS status;
        /// </summary>
        public KAV_SC_STATUS status;
    }
}
