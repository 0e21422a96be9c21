using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.ServiceProcess;
using System.Threading.Tasks;
using Newtonsoft.Json;
using RensaRix.Shared;
using BelneDor.Account;
using BelneDor.Backend;
using BelneDor.Properties;

namespace BelneDor
{
    /// <summary>
    /// The background service "RensaRixService": it answers the UI's commands through its Communicator (the UI's
    /// names mirrored) and pushes its own to the UI. Each command the service handles has a case in
    /// p_Communicator_CommandReceived; the handlers of each area are in the RensaRixService.*.cs files.
    /// </summary>
    public partial class RensaRixService : ServiceBase
    {
        /// <summary>
        /// The running service; the VPN tunnel's timer reaches it from its static code.
        /// </summary>
        public static RensaRixService Instance { get; private set; }

        private Communicator p_Communicator;

        public RensaRixService()
        {
            ServiceName = "RensaRixService";
            Instance = this;
        }

        protected override void OnStart(string[] args)
        {
            StartService();
        }

        protected override void OnStop()
        {
            StopService();
        }

        /// <summary>
        /// Gives the installation its id on the first start and opens the link to the UI.
        /// </summary>
        public void StartService()
        {
            if (string.IsNullOrEmpty(Settings.Default.UserGUID))
            {
                Settings.Default.UserGUID = Guid.NewGuid().ToString();
                Settings.Default.Save();
            }
            p_Communicator = new Communicator("Service-UI", "UI-Service");
            p_Communicator.CommandReceived += p_Communicator_CommandReceived;
            p_Communicator.StartComms();
            Global.LogEvent(GetType(), $"{ServiceName} started, Application path: {Global.AppPath}, Settings: {JsonSettingsProvider.SettingsFile}",
                methodName: "StartService");
        }

        public void StopService()
        {
            p_Communicator.StopComms();
            p_Communicator.Dispose();
            Global.LogEvent(GetType(), $"{ServiceName} stopped", methodName: "StopService");
        }

        /// <summary>
        /// Sends a command of the service's own to the UI; with a Standby_* id the task ends with the UI's reply, or
        /// null after timeout seconds (0 waits for it without limit).
        /// </summary>
        public static Task<Command> SendCommand(CommandIDs commandID, ResponseIDs responseID, string info, int timeout = 100)
        {
            return Instance.p_Communicator.SendCommand(commandID, responseID, info, timeout);
        }

        /// <summary>
        /// The tunnel dropped: App Guard closes the applications that may only go out through the tunnel
        /// (AdvancedVPNSettings.Applications) and the UI is told which ones it closed.
        /// </summary>
        public async Task ConnectionInterrupted()
        {
            List<string> closed = new List<string>();
            foreach (string application in Settings.Default.AdvancedVPNSettings.Applications)
            {
                foreach (Process process in Platform.GetProcessesByName(Path.GetFileNameWithoutExtension(application)))
                {
                    process.Kill();
                    closed.Add(application);
                }
            }
            Global.LogEvent(GetType(), $"VPN connection interrupted, applications closed: {closed.Count}", methodName: "ConnectionInterrupted");
            await SendCommand(CommandIDs.VPNConnectionInterrupted, ResponseIDs.Standby_OK, JsonConvert.SerializeObject(closed));
        }

        /// <summary>
        /// Answers a command of the UI with the ServiceResponse its handler reads: Response1 on success, Response2
        /// otherwise.
        /// </summary>
        private void Respond<TStatus, TData>(Command command, bool success, TStatus status, TData data, List<ServerError> errors = null)
        {
            ServiceResponse<TStatus, TData> response = new ServiceResponse<TStatus, TData>
            {
                Status = status,
                Data = data,
                Errors = errors ?? new List<ServerError>()
            };
            p_Communicator.SendResponse(command, success ? ResponseIDs.Response1 : ResponseIDs.Response2, JsonConvert.SerializeObject(response));
        }

        private async Task p_Communicator_CommandReceived(Command command)
        {
            Global.LogEvent(GetType(), $"Command received: {command.CommandID}, {command.ResponseID}", methodName: "p_Communicator_CommandReceived");
            try
            {
                switch (command.CommandID)
                {
                    case CommandIDs.LogFile:
                        LogFile(command);
                        break;
                    case CommandIDs.LogProperties:
                        LogProperties(command);
                        break;
                    case CommandIDs.SwitchStagingProduction:
                        SwitchStagingProduction(command);
                        break;
                    case CommandIDs.Update:
                        Update(command);
                        break;
                    case CommandIDs.LoadAllSettings:
                        LoadAllSettings(command);
                        break;
                    case CommandIDs.LoadAppSettings:
                        Settings.Default.AppSettings = Settings.Default.AppSettings ?? JsonConvert.DeserializeObject<AppSettings>(command.Info);
                        SaveSettings(command, StatusCodes.Load_App_Settings_Success, Settings.Default.AppSettings);
                        break;
                    case CommandIDs.SaveAppSettings:
                        Settings.Default.AppSettings = JsonConvert.DeserializeObject<AppSettings>(command.Info);
                        OpenOnStartup(Settings.Default.AppSettings.OpenOnStartup);
                        SaveSettings(command, StatusCodes.Save_App_Settings_Success, Settings.Default.AppSettings);
                        break;
                    case CommandIDs.LoadAddons:
                        Settings.Default.Addons = Settings.Default.Addons ?? JsonConvert.DeserializeObject<Addons>(command.Info);
                        SaveSettings(command, StatusCodes.Load_Addons_Success, Settings.Default.Addons);
                        break;
                    case CommandIDs.SaveAddons:
                        Settings.Default.Addons = JsonConvert.DeserializeObject<Addons>(command.Info);
                        SaveSettings(command, StatusCodes.Save_Addons_Success, Settings.Default.Addons);
                        break;
                    case CommandIDs.LoadVPNSettings:
                        Respond(command, true, StatusCodes.Load_VPN_Settings_Success, Settings.Default.VPNSettings);
                        break;
                    case CommandIDs.SaveVPNSettings:
                        Settings.Default.VPNSettings = JsonConvert.DeserializeObject<VPNSettings>(command.Info);
                        SaveSettings(command, StatusCodes.Save_VPN_Settings_Success, Settings.Default.VPNSettings);
                        break;
                    case CommandIDs.LoadAdvancedVPNSettings:
                        Respond(command, true, StatusCodes.Load_Advanced_VPN_Settings_Success, Settings.Default.AdvancedVPNSettings);
                        break;
                    case CommandIDs.SaveAdvancedVPNSettings:
                        SaveAdvancedVPNSettings(command);
                        break;
                    case CommandIDs.LoadAntivirusSettings:
                        Respond(command, true, StatusCodes.Load_Antivirus_Settings_Success, Settings.Default.AntivirusSettings);
                        break;
                    case CommandIDs.SaveAntivirusSettings:
                        Settings.Default.AntivirusSettings = JsonConvert.DeserializeObject<AntivirusSettings>(command.Info);
                        SaveSettings(command, StatusCodes.Save_Antivirus_Settings_Success, Settings.Default.AntivirusSettings);
                        break;
                    case CommandIDs.InstallAV:
                    case CommandIDs.UninstallAV:
                    case CommandIDs.InitializeAV:
                    case CommandIDs.TurnOffAV:
                    case CommandIDs.ScanFile:
                    case CommandIDs.ScanFolder:
                    case CommandIDs.FullSystemScan:
                    case CommandIDs.ScanCriticalArea:
                    case CommandIDs.CancelFullScan:
                    case CommandIDs.TerminatedThreatInfo:
                    case CommandIDs.GetFailedScanInfo:
                    case CommandIDs.DetectionBook:
                    case CommandIDs.AddExclusion:
                    case CommandIDs.RemoveExclusion:
                    case CommandIDs.GetExclusions:
                    case CommandIDs.ChangeProtectionTier:
                    case CommandIDs.SetAutomaticHandlingMode:
                    case CommandIDs.SetManualHandlingMode:
                    case CommandIDs.TurnOnCloudProtection:
                    case CommandIDs.TurnOffCloudProtection:
                    case CommandIDs.GetKSNInfo:
                    case CommandIDs.SetProxySettings:
                    case CommandIDs.CheckURLReputation:
                    case CommandIDs.UpdateDatabases:
                    case CommandIDs.CancelDatabasesUpdate:
                    case CommandIDs.GetAVInfo:
                    case CommandIDs.CheckAVHealthStatus:
                    case CommandIDs.GetBackupInfo:
                    case CommandIDs.RestoreBackupObject:
                    case CommandIDs.RescanBackupObject:
                    case CommandIDs.DeleteBackupObject:
                    case CommandIDs.SetRestoreBackupPath:
                        await AVCommandReceived(command);
                        break;
                    case CommandIDs.SaveCurrentLocation:
                        Settings.Default.CurrentLocation = JsonConvert.DeserializeObject<Tuple<string, string>>(command.Info);
                        SaveSettings(command, StatusCodes.Save_Current_Location_Success, Settings.Default.CurrentLocation);
                        break;
                    case CommandIDs.Login:
                        await Login(command);
                        break;
                    case CommandIDs.AutoLogin:
                        await AutoLogin(command);
                        break;
                    case CommandIDs.Logout:
                        await Logout(command);
                        break;
                    case CommandIDs.ForgotPassword:
                        Answer(command, await BackendClient.ForgotPassword(command.Info), StatusCodes.Forgot_Password_Success, StatusCodes.Forgot_Password_Failed, sent => sent);
                        break;
                    case CommandIDs.Enable2FA:
                        Answer(command, await BackendClient.Enable2FA(JsonConvert.DeserializeObject<PhoneNumber>(command.Info)), StatusCodes.Enable_2FA_Success, StatusCodes.Enable_2FA_Failed, enabled => enabled);
                        break;
                    case CommandIDs.QRCode:
                        Answer(command, await BackendClient.QRCode(), StatusCodes.QR_Code_Success, StatusCodes.QR_Code_Failed, code => code);
                        break;
                    case CommandIDs.Verify2FA:
                        Answer(command, await BackendClient.Verify2FA(command.Info), StatusCodes.Verify_2FA_Success, StatusCodes.Verify_2FA_Failed, verified => verified);
                        break;
                    case CommandIDs.Request2FASMS:
                        Answer(command, await BackendClient.Request2FASMS(command.Info), StatusCodes.Request_2FA_SMS_Success, StatusCodes.Request_2FA_SMS_Failed, sent => sent);
                        break;
                    case CommandIDs.CurrentUserDetails:
                        Answer(command, await BackendClient.Me(), StatusCodes.Current_User_Details_Success, StatusCodes.Current_User_Details_Failed, user => user);
                        break;
                    case CommandIDs.SubscriptionDetails:
                        await SubscriptionDetails(command, StatusCodes.Subscription_Details_Success, StatusCodes.Subscription_Details_Failed);
                        break;
                    case CommandIDs.UnlockFeatures:
                        await SubscriptionDetails(command, StatusCodes.Unlock_Features_Success, StatusCodes.Unlock_Features_Failed);
                        break;
                    case CommandIDs.AccountAccessCheck:
                        await AccountAccesses(command, true);
                        break;
                    case CommandIDs.AccountAccesses:
                        await AccountAccesses(command, false);
                        break;
                    case CommandIDs.ListServers:
                        await ListServers(command);
                        break;
                    case CommandIDs.LoadLocations:
                        await LoadLocations(command);
                        break;
                    case CommandIDs.VPNAccessInfo:
                        Answer(command, await BackendClient.VPNAccess(command.Info), StatusCodes.VPN_Access_Info_Success, StatusCodes.VPN_Access_Info_Failed, access => access);
                        break;
                    case CommandIDs.ClientCountry:
                        Answer(command, await BackendClient.IpInfo(), StatusCodes.Client_Country_Success, StatusCodes.Client_Country_Failed, country => country);
                        break;
                    case CommandIDs.UpdatePublicKey:
                        await UpdatePublicKey(command);
                        break;
                    case CommandIDs.GenerateUpdatePublicKey:
                        await GenerateUpdatePublicKey(command);
                        break;
                    case CommandIDs.VerifyPublicKey:
                        await VerifyPublicKey(command);
                        break;
                    case CommandIDs.AppVersion:
                        await AppVersion(command, false);
                        break;
                    case CommandIDs.CheckAppUpdates:
                        await AppVersion(command, true);
                        break;
                    case CommandIDs.TurnOnVPN:
                        TurnOnVPN(command);
                        break;
                    case CommandIDs.TurnOffVPN:
                        TurnOffVPN(command);
                        break;
                    case CommandIDs.CancelVPNConnectionProcess:
                        CancelVPNConnectionProcess(command);
                        break;
                    default:
                        Global.LogEvent(GetType(), $"No handler for command {command.CommandID}", methodName: "p_Communicator_CommandReceived");
                        break;
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, methodName: "p_Communicator_CommandReceived");
                if (command.ResponseRequired)
                {
                    Respond(command, false, StatusCodes.Unhandled_Exception, (object)null,
                        new List<ServerError> { new ServerError(StatusCodes.Unhandled_Exception, $"{command.CommandID}: {ex.Message}") });
                }
            }
        }
    }
}
