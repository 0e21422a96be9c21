namespace RensaRix.Shared
{
    /// <summary>
    /// Every command that travels between the UI and the service. The JSON of a Command carries
    /// the number, and both sides read it with this one assembly.
    /// </summary>
    public enum CommandIDs
    {
        // Application (UI -> service)
        LogFile,
        LogProperties,
        SwitchStagingProduction,
        AppVersion,
        CheckAppUpdates,
        Update,

        // Application (service -> UI)
        FatalError,
        UserFeedback,

        // Account (UI -> service)
        Login,
        AutoLogin,
        Logout,
        ForgotPassword,
        CurrentUserDetails,
        SubscriptionDetails,
        UnlockFeatures,
        Enable2FA,
        QRCode,
        Verify2FA,
        Request2FASMS,
        AccountAccesses,
        AccountAccessCheck,
        ClientCountry,

        // VPN (UI -> service)
        ListServers,
        VPNAccessInfo,
        GenerateUpdatePublicKey,
        UpdatePublicKey,
        VerifyPublicKey,
        TurnOnVPN,
        TurnOffVPN,
        CancelVPNConnectionProcess,

        // VPN (service -> UI)
        TurnOnVPNResponse,
        TurnOffVPNResponse,
        VPNConnectionStateChanged,
        VPNConnectionInterrupted,

        // Settings (UI -> service)
        LoadAllSettings,
        LoadAppSettings,
        SaveAppSettings,
        LoadAddons,
        SaveAddons,
        LoadVPNSettings,
        SaveVPNSettings,
        LoadAdvancedVPNSettings,
        SaveAdvancedVPNSettings,
        LoadAntivirusSettings,
        SaveAntivirusSettings,
        LoadLocations,
        SaveCurrentLocation,

        // Antivirus (UI -> service)
        InstallAV,
        UninstallAV,
        InitializeAV,
        TurnOffAV,
        ChangeProtectionTier,
        TurnOnCloudProtection,
        TurnOffCloudProtection,
        GetKSNInfo,
        SetProxySettings,
        SetAutomaticHandlingMode,
        SetManualHandlingMode,
        AddExclusion,
        RemoveExclusion,
        GetExclusions,
        ScanFile,
        ScanFolder,
        CheckURLReputation,
        FullSystemScan,
        CancelFullScan,
        ScanCriticalArea,
        UpdateDatabases,
        CancelDatabasesUpdate,
        TerminatedThreatInfo,
        DetectionBook,
        GetFailedScanInfo,
        CheckAVHealthStatus,
        GetAVInfo,
        GetBackupInfo,
        RestoreBackupObject,
        RescanBackupObject,
        DeleteBackupObject,
        SetRestoreBackupPath,

        // Antivirus (service -> UI)
        InstallAVProgress,
        RealTimeProtection,
        RequestAction,
        RequestFilePassword,
        Inform,
        ReportFullScanProgress,
        FullScanCompleted,
        ReportCriticalAreasScanProgress,
        CriticalAreasScanCompleted,
        ReportDatabasesUpdateProgress,
        DatabasesUpdateCompleted
    }
}
