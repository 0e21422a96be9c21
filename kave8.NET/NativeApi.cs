using System;
using System.Runtime.InteropServices;

namespace kavsdk8l3
{
    /// <summary>
    /// Module loading for the Wrapper: LoadLibraryEx, GetProcAddress and FreeLibrary of kernel32 on
    /// Windows. On Linux the same three calls go to the system loader (dlopen, dlsym, dlclose), which
    /// loads the engine library by its path whatever its file name ends in.
    /// </summary>
    public static class NativeApi
    {
        /// <summary>
        /// dwFlags of LoadLibraryEx.
        /// </summary>
        [Flags]
        public enum LoadLibraryExFlags : uint
        {
            /// <summary>
            /// LOAD_WITH_ALTERED_SEARCH_PATH: the library's dependencies are looked for in the
            /// library's own folder.
            /// </summary>
            LoadWithAlteredSearchPath = 0x00000008
        }

        /// <summary>
        /// kave8.NET does not reference RensaRix.Shared (which references it), so the platform is
        /// checked here the way RensaRix.Shared.Platform does.
        /// </summary>
        private static readonly bool IsLinux = Environment.OSVersion.Platform == PlatformID.Unix;

        /// <summary>
        /// RTLD_NOW: every symbol is resolved when the library is loaded.
        /// </summary>
        private const int RTLD_NOW = 2;

        /// <summary>
        /// Loads the module. Returns zero on failure; Marshal.GetLastWin32Error then holds the error.
        /// </summary>
        public static IntPtr LoadLibraryEx(string lpFileName, IntPtr hReservedNull, LoadLibraryExFlags dwFlags)
        {
            // The Wrapper joins the folder and the file name with a backslash, which is a plain
            // character in a Linux file name, so it is turned into the Linux separator here.
            if (IsLinux)
                return dlopen(lpFileName.Replace('\\', '/'), RTLD_NOW);
            return Win32LoadLibraryEx(lpFileName, hReservedNull, dwFlags);
        }

        /// <summary>
        /// Address of an exported function, or zero if the module does not export it.
        /// </summary>
        public static IntPtr GetProcAddress(IntPtr hModule, string procName)
        {
            if (IsLinux)
                return dlsym(hModule, procName);
            return Win32GetProcAddress(hModule, procName);
        }

        /// <summary>
        /// Releases the module. True on success.
        /// </summary>
        public static bool FreeLibrary(IntPtr hModule)
        {
            if (IsLinux)
                return dlclose(hModule) == 0;
            return Win32FreeLibrary(hModule);
        }

        [DllImport("kernel32.dll", EntryPoint = "LoadLibraryExW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr Win32LoadLibraryEx(string lpFileName, IntPtr hReservedNull, LoadLibraryExFlags dwFlags);

        [DllImport("kernel32.dll", EntryPoint = "GetProcAddress", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        private static extern IntPtr Win32GetProcAddress(IntPtr hModule, string procName);

        [DllImport("kernel32.dll", EntryPoint = "FreeLibrary", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool Win32FreeLibrary(IntPtr hModule);

        [DllImport("libdl.so.2", SetLastError = true)]
        private static extern IntPtr dlopen(string fileName, int flags);

        [DllImport("libdl.so.2", SetLastError = true)]
        private static extern IntPtr dlsym(IntPtr handle, string symbol);

        [DllImport("libdl.so.2")]
        private static extern int dlclose(IntPtr handle);
    }
}
