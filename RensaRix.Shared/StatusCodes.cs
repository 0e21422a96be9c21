/*
 * Lists the numeric result codes for login, two-factor, server lists, antivirus, settings and VPN
 * connection steps. Codes listed under the success comment sit below 10000 and failures start at
 * 10000, so a single range test splits the two groups. Every member has an explicit value, so
 * reordering members keeps their numbers, while changing a value changes what any stored or
 * exchanged number means.
 */
namespace RensaRix.Shared
{
    /// <summary>
    /// No underlying type is declared, so it is int; default(StatusCodes) is 0, which is
    /// Request_Success, so a field that was never assigned reads as a success.
    /// </summary>
    public enum StatusCodes
    {
        // success status codes
        Request_Success = 0,
        /// <summary>
        /// Success values run without gaps from 0 to 55, so the next unused success value is 56.
        /// </summary>
        Login_Success = 1,
        Logout_Success = 2,
        User_Details_Success = 3,
        User_Features_Details_Success = 4,
        Current_User_Details_Success = 5,
        Unlock_Features_Success = 6,
        Subscription_Details_Success = 7,
        Enable_2FA_Success = 8,
        QR_Code_Success = 9,
        Verify_2FA_Success = 10,
        Request_2FA_SMS_Success = 11,
        List_Servers_Success = 12,
        List_Best_Servers_Success = 13,
        Install_AV_Success = 14,
        Uninstall_AV_Succeeded = 15,
        Account_Accesses_Success = 16,
        Account_Access_Check_Success = 17,
        VPN_Access_Info_Success = 18,
        Forgot_Password_Success = 19,
        Connection_Success = 20,
        Connection_VPN_Status_Obtained = 21,
        Connection_Task_Started = 22,
        Disconnect_Success = 23,
        Disconnection_Task_Started = 24,
        Update_Public_Key_Success = 25,
        /// <summary>
        /// Skipped sits in the success block, so a range test counts a skipped key update as a
        /// success.
        /// </summary>
        Update_Public_Key_Skipped = 26,
        VPN_Config_Generated = 27,
        Client_Country_Success = 28,
        App_Version_Retrieve_Success = 29,
        Connection_Cancellation_Requested = 30,
        Verify_Public_Key_Success = 31,
        VPN_Status_Success = 32,
        Load_All_Settings_Success = 33,
        Load_App_Settings_Success = 34,
        Load_Addons_Success = 35,
        Save_Addons_Success = 36,
        Save_App_Settings_Success = 37,
        Load_AutoConnect_Success = 38,
        Save_AutoConnect_Success = 39,
        Load_VPN_Settings_Success = 40,
        Save_VPN_Settings_Success = 41,
        Load_Advanced_VPN_Settings_Success = 42,
        Save_Advanced_VPN_Settings_Success = 43,
        Load_Locations_Success = 44,
        Save_Current_Location_Success = 45,
        Load_Antivirus_Settings_Success = 46,
        Save_Antivirus_Settings_Success = 47,
        Load_Advanced_Antivirus_Settings_Success = 48,
        Save_Advanced_Antivirus_Settings_Success = 49,
        VPN_Process_Cancellation_Success = 50,
        VPN_Connection_Process_Started = 51,
        VPN_Disconnection_Process_Started = 52,
        /// <summary>
        /// Already-connected and already-disconnected are in the success block, so a range test
        /// treats a request that found the VPN already in the wanted state as succeeding.
        /// </summary>
        VPN_Already_Connected = 53,
        VPN_Already_Disconnected = 54,
        VPN_Status_Set = 55,

        // failure status codes
        Request_Failed = 10000,
        /// <summary>
        /// Failure values run without gaps from 10000 to 10076, so the next unused failure value is
        /// 10077.
        /// </summary>
        Bad_Bearer_Token = 10001,
        Unauthorized_Request = 10002,
        Login_Failed = 10003,
        Login_Failed_Username_Password_mismatch = 10004,
        Login_Failed_2FA_Authentication_Failed = 10005,
        Login_Failed_Account_Disabled = 10006,
        Login_Failed_Account_Unconfirmed = 10007,
        Logout_Failed = 10008,
        Auto_Login_Failed = 10009,
        Subscription_Details_Failed = 10010,
        Unlock_Features_Failed = 10011,
        Current_User_Details_Failed = 10012,
        Enable_2FA_Failed = 10013,
        QR_Code_Failed = 10014,
        Verify_2FA_Failed = 10015,
        Request_2FA_SMS_Failed = 10016,
        List_Servers_Failed = 10017,
        List_Best_Servers_Failed = 10018,
        /// <summary>
        /// Cancellations such as this one, Disconnection_Cancelled and Connection_Cancelled are in
        /// the failure block, so a range test cannot tell a cancel from an error and the specific
        /// value must be compared.
        /// </summary>
        Install_AV_Cancelled = 10019,
        Install_AV_Failed = 10020,
        Uninstall_AV_Failed = 10021,
        VPN_Access_Info_Failed = 10022,
        Forgot_Password_Failed = 10023,
        No_Public_Private_Key_Pair = 10024,
        Account_Access_Check_Failed = 10025,
        Account_Accesses_Failed = 10026,
        App_Version_Retrieve_Failed = 10027,
        No_Enabled_Servers = 10028,
        Client_Country_Failed = 10029,
        Connection_Failed = 10030,
        Connection_Failed_Invalid_Arguments = 10031,
        Connection_Task_Failed = 10032,
        Disconnection_Task_Failed = 10033,
        Connection_Task_Incomplete = 10034,
        Disconnection_Task_Incomplete = 10035,
        Current_Location_Not_Available = 10036,
        Disconnection_Failed = 10037,
        Disconnection_Failed_Invalid_Arguments = 10038,
        Disconnection_Cancelled = 10039,
        /// <summary>
        /// A requested disconnection cancel is in the failure block, while
        /// Connection_Cancellation_Requested is 30 in the success block, so these two requests fall
        /// on opposite sides of a range test.
        /// </summary>
        Disconnection_Cancelled_Requested = 10040,
        Public_Key_Invalid = 10041,
        Verify_Public_Key_Failed = 10042,
        Update_Public_Key_Failed = 10043,
        Update_Public_Key_Failed_Still_Connected = 10044,
        Unknown_Failure = 10045,
        Load_All_Settings_Failed = 10046,
        Load_App_Settings_Failed = 10047,
        Load_Addons_Failed = 10048,
        Save_Addons_Failed = 10049,
        Save_App_Settings_Failed = 10050,
        Load_AutoConnect_Failed = 10051,
        Save_AutoConnect_Failed = 10052,
        Load_VPN_Settings_Failed = 10053,
        Save_VPN_Settings_Failed = 10054,
        Load_Advanced_VPN_Settings_Failed = 10055,
        Save_Advanced_VPN_Settings_Failed = 10056,
        Load_Locations_Failed = 10057,
        Save_Current_Location_Failed = 10058,
        Load_Antivirus_Settings_Failed = 10059,
        Save_Antivirus_Settings_Failed = 10060,
        Load_Advanced_Antivirus_Settings_Failed = 10061,
        Save_Advanced_Antivirus_Settings_Failed = 10062,
        VPN_Process_Cancellation_Failed = 10063,
        VPN_Status_Failed = 10064,
        Connection_Cancelled = 10065,
        Query_Failed = 10066,
        Null_Response = 10067,
        Unhandled_Exception = 10068,
        VPN_Still_Connected = 10069,
        VPN_Still_Disconnected = 10070,
        No_Private_Key = 10071,
        No_VPN_Config = 10072,
        ToggleWebcam_Failed = 10073,
        ToggleMicrophone_Failed = 10074,
        ToggleBrowsingData_Failed = 10075,
        ToggleRealTime_Failed = 10076,
    }
}
