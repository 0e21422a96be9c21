using System;
using System.Runtime.InteropServices;
using kavsdk8l3.Enums;
using kavsdk8l3.Functions;

namespace kavsdk8l3.Structures
{
    /// <summary>
    /// typedef struct tag_KAV_SETTINGS
    /// {
    /// 	DWORD structSize;
    /// 	LPCWSTR tempFolder;
    /// 	LPCWSTR databasesFolder;
    /// 	LPCWSTR licensingFolder;
    /// 	LicensingMode licensingMode;
    /// 	LPCWSTR backupFolder;
    /// 	BOOL disableBackup;
    /// 	KAV_UPDATE_SOURCE * updateSources;
    /// 	DWORD updateSourcesCount;
    /// 	BOOL useOnlyCustomSources;
    /// 	IntegrationMode integrationMode;
    /// 	KAV_SCANNER_HOST_TYPE scannerHostType;
    /// 	DWORD updatePeriodMinutes;
    /// 	PFNCALLBACKW userCallback;
    /// 	const char* activationCode;
    /// 	KAV_FILE_FORMAT_INFO* fileFormats;
    /// 	DWORD fileFormatsCount;
    /// 	LPCWSTR updatesCertFile;
    /// 	BOOL useReducedBases;
    /// } KAV_SETTINGS;
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct KAV_SETTINGS
    {
        /// <summary>
        /// DWORD  structSize;
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public uint structSize;
        /// <summary>
        /// LPCWSTR  tempFolder;
        /// </summary>
        [MarshalAs(UnmanagedType.LPWStr)]
        public string tempFolder;
        /// <summary>
        /// LPCWSTR  databasesFolder;
        /// </summary>
        [MarshalAs(UnmanagedType.LPWStr)]
        public string databasesFolder;
        /// <summary>
        /// LPCWSTR  licensingFolder;
        /// </summary>
        [MarshalAs(UnmanagedType.LPWStr)]
        public string licensingFolder;
        /// <summary>
        /// LicensingMode licensingMode;
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public LicensingMode licensingMode;
        /// <summary>
        /// LPCWSTR	backupFolder;
        /// </summary>
        [MarshalAs(UnmanagedType.LPWStr)]
        public string backupFolder;
        /// <summary>
        /// BOOL disableBackup;
        /// </summary>
        public bool disableBackup;
        /// <summary>
        /// KAV_UPDATE_SOURCE * updateSources;
        /// </summary>
        public IntPtr updateSources;
        /// <summary>
        /// DWORD updateSourcesCount;
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public uint updateSourcesCount;
        /// <summary>
        /// BOOL useOnlyCustomSources;
        /// </summary>
        public bool useOnlyCustomSources;
        /// <summary>
        /// IntegrationMode integrationMode;
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public IntegrationMode integrationMode;
        /// <summary>
        /// KAV_SCANNER_HOST_TYPE scannerHostType;
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public KAV_SCANNER_HOST_TYPE scannerHostType;
        /// <summary>
        /// DWORD updatePeriodMinutes;
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public uint updatePeriodMinutes;
        /// <summary>
        /// PFNCALLBACKW userCallback;
        /// </summary>
        [MarshalAs(UnmanagedType.FunctionPtr)]
        public PFNCALLBACKW userCallback;
        /// <summary>
        /// const char* activationCode;
        /// </summary>
        [MarshalAs(UnmanagedType.LPStr)]
        public string activationCode;
        /// <summary>
        /// KAV_FILE_FORMAT_INFO* fileFormats;
        /// </summary>
        public IntPtr fileFormats;
        /// <summary>
        /// DWORD fileFormatsCount;
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public uint fileFormatsCount;
        /// <summary>
        /// LPCWSTR updatesCertFile;
        /// </summary>
        [MarshalAs(UnmanagedType.LPWStr)]
        public string updatesCertFile;
        /// <summary>
        /// BOOL useReducedBases;
        /// </summary>
        public bool useReducedBases;
    }

    /// <summary>
    /// typedef struct tag_KAV_SETTINGSA
    /// {
    /// 	DWORD structSize;
    /// 	LPCSTR tempFolder;
    /// 	LPCSTR databasesFolder;
    /// 	LPCSTR licensingFolder;
    /// 	LicensingMode licensingMode;
    /// 	LPCSTR backupFolder;
    /// 	BOOL disableBackup;
    /// 	KAV_ASCII_UPDATE_SOURCE * updateSources;
    /// 	DWORD updateSourcesCount;
    /// 	BOOL useOnlyCustomSources;
    /// 	IntegrationMode integrationMode;
    /// 	KAV_SCANNER_HOST_TYPE scannerHostType;
    /// 	DWORD updatePeriodMinutes;
    /// 	PFNCALLBACKA userCallbackA;
    /// 	const char* activationCode;
    /// 	KAV_FILE_FORMAT_INFO* fileFormats;
    /// 	DWORD fileFormatsCount;
    /// 	LPCSTR updatesCertFile;
    /// 	BOOL useReducedBases;
    /// } KAV_SETTINGSA;
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct KAV_SETTINGSA
    {
        /// <summary>
        /// DWORD structSize;
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public uint structSize;
        /// <summary>
        /// LPCSTR tempFolder;
        /// </summary>
        [MarshalAs(UnmanagedType.LPStr)]
        public string tempFolder;
        /// <summary>
        /// LPCSTR databasesFolder;
        /// </summary>
        [MarshalAs(UnmanagedType.LPStr)]
        public string databasesFolder;
        /// <summary>
        /// LPCSTR licensingFolder;
        /// </summary>
        [MarshalAs(UnmanagedType.LPStr)]
        public string licensingFolder;
        /// <summary>
        /// LicensingMode licensingMode;
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public LicensingMode licensingMode;
        /// <summary>
        /// LPCSTR backupFolder;
        /// </summary>
        [MarshalAs(UnmanagedType.LPStr)]
        public string backupFolder;
        /// <summary>
        /// BOOL disableBackup;
        /// </summary>
        public bool disableBackup;
        /// <summary>
        /// KAV_ASCII_UPDATE_SOURCE * updateSources;
        /// </summary>
        public IntPtr updateSources;
        /// <summary>
        /// DWORD updateSourcesCount;
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public uint updateSourcesCount;
        /// <summary>
        /// BOOL useOnlyCustomSources;
        /// </summary>
        public bool useOnlyCustomSources;
        /// <summary>
        /// IntegrationMode integrationMode;
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public IntegrationMode integrationMode;
        /// <summary>
        /// KAV_SCANNER_HOST_TYPE scannerHostType;
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public KAV_SCANNER_HOST_TYPE scannerHostType;
        /// <summary>
        /// DWORD updatePeriodMinutes;
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public uint updatePeriodMinutes;
        /// <summary>
        /// PFNCALLBACKA userCallbackA;
        /// </summary>
        [MarshalAs(UnmanagedType.FunctionPtr)]
        public PFNCALLBACKA userCallbackA;
        /// <summary>
        /// const char* activationCode;
        /// </summary>
        [MarshalAs(UnmanagedType.LPStr)]
        public string activationCode;
        /// <summary>
        /// KAV_FILE_FORMAT_INFO* fileFormats;
        /// </summary>
        public IntPtr fileFormats;
        /// <summary>
        /// DWORD fileFormatsCount;
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public uint fileFormatsCount;
        /// <summary>
        /// LPCSTR updatesCertFile;
        /// </summary>
        [MarshalAs(UnmanagedType.LPStr)]
        public string updatesCertFile;
        /// <summary>
        /// BOOL useReducedBases;
        /// </summary>
        public bool useReducedBases;
    }
}
