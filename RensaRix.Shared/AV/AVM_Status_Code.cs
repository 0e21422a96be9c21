namespace RensaRix.Shared.AV
{
    /// <summary>
    /// Status of an antivirus module request or event, the Status of an AV ServiceResponse and
    /// the Info of the scan and update commands. Init_Success is 0, the UI's reset value.
    /// </summary>
    public enum AVM_Status_Code
    {
        // Module
        Init_Success,
        Init_Error,
        Library_Not_Found,
        AV_Module_Not_Initialized,
        Turn_Off_Success,
        Turn_Off_Error,
        AV_Already_Off,

        // Scanned objects
        Good_File,
        File_Disinfected,
        Bad_File,
        Suspicious_File,
        Nonscanned_File,
        Corrupted_File,
        Access_Denied_File,
        Password_Protected_File,
        Skipped_File,
        Operation_Cancelled,

        // Exclusions
        Exclusion_Add_Success,
        Exclusion_Remove_Success,

        // Full system scan
        System_Scan_Launched,
        System_Scan_Already_Launched,
        System_Scan_Success,
        SignalFullScanCompleted_Success,

        // Critical areas scan: launch, one Good/Bad per stage, overall result
        Critical_Areas_Scan_Launched,
        Critical_Areas_Scan_Already_Launched,
        Critical_Areas_Boot_Sector_Good,
        Critical_Areas_Boot_Sector_Bad,
        Critical_Areas_Startup_Good,
        Critical_Areas_Startup_Bad,
        Critical_Areas_System_Memory_Good,
        Critical_Areas_System_Memory_Bad,
        Critical_Areas_Clean,
        Critical_Areas_Bad,

        // Progress reports
        Report_Received,
        Report_Reception_Failed,

        // Cloud (KSN)
        KSN_Info_Success,
        KSN_Off_No_Info,
        KSN_Info_Too_Frequent_Calls,

        // Requests that carry no verdict of their own (settings, backup storage, lists, information)
        Request_Success,

        // URL reputation
        Good_URL,
        Bad_URL,

        // Databases update: launch, then the DatabasesUpdateCompleted outcome
        Databases_Update_Launched,
        Databases_Update_Already_Launched,
        Databases_Update_Success,
        Databases_Update_Failed,

        Unknown_Error
    }
}
