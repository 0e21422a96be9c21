using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RensaRix.Shared;
using BelneDor.Account;
using BelneDor.Backend;
using BelneDor.Properties;

namespace BelneDor
{
    /// <summary>
    /// The account's commands: sign-in, 2FA, subscription, servers and locations, the tunnel's keys and the app's
    /// updates, answered from the account backend through BackendClient. The signed-in session is the backend's
    /// token in Settings.AuthToken, kept until Logout, so AutoLogin ("stay signed in") signs in again with it.
    /// </summary>
    public partial class RensaRixService
    {
        /// <summary>
        /// Measures each sign-in; the runs are written to performance_login.log in the log folder.
        /// </summary>
        private readonly PerformanceLogger p_PerformanceLogger = new PerformanceLogger();

        /// <summary>
        /// The features of the account's plan as the last subscription request found them.
        /// </summary>
        private AccountFeatures p_Features = AccountFeatures.None;

        /// <summary>
        /// Answers with the backend's data, turned into what the UI reads, or with its errors: a missing or expired
        /// session is Unauthorized_Request (the UI signs out), a refused sign-in its Login_Failed_* status, anything
        /// else the command's failure status.
        /// </summary>
        private bool Answer<T, TData>(Command command, GraphQLResponse<T> response, StatusCodes success, StatusCodes failure, Func<T, TData> data)
        {
            if (!response.HasFaulted())
            {
                Respond(command, true, success, data(response.Data));
                return true;
            }
            List<ServerError> errors = ServerErrors(response, failure).ToList();
            Fail(command, errors.Count > 0 ? errors[0].Status : failure, default(TData), errors.ToArray());
            return false;
        }

        private void Fail<TData>(Command command, StatusCodes status, TData data, params ServerError[] errors)
        {
            Global.LogEvent(GetType(), $"{command.CommandID} failed: {string.Join("; ", errors.Select(error => error.Status + " " + error.Message))}", methodName: "Fail");
            Respond(command, false, status, data, errors.ToList());
        }

        private static StatusCodes Status(GraphQL.GraphQLError error, StatusCodes failure)
        {
            object code = null;
            error.Extensions?.TryGetValue("code", out code);
            switch (code as string)
            {
                case "UNAUTHENTICATED":
                    return StatusCodes.Unauthorized_Request;
                case "INVALID_CREDENTIALS":
                    return StatusCodes.Login_Failed_Username_Password_mismatch;
                case "TWO_FACTOR_REQUIRED":
                case "TWO_FACTOR_INVALID":
                    return failure == StatusCodes.Login_Failed ? StatusCodes.Login_Failed_2FA_Authentication_Failed : failure;
                default:
                    return failure;
            }
        }

        /// <summary>
        /// Signs in with the UI's Credentials (two_fa_token set when the 2FA dialog answered) and keeps the session.
        /// </summary>
        private async Task Login(Command command)
        {
            Credentials credentials = JsonConvert.DeserializeObject<Credentials>(command.Info);
            string run = p_PerformanceLogger.CreatePerformanceMeasureEvent("Login", true, p_Features);
            p_PerformanceLogger.StartStage(run, "Backend");
            GraphQLResponse<JObject> response = await BackendClient.Login(credentials);
            p_PerformanceLogger.EndStagesToDepth(run, !response.HasFaulted(), 0);
            WritePerformance(run);
            if (!response.HasFaulted())
            {
                Settings.Default.AuthToken = (string)response.Data["token"];
                Settings.Default.Save();
            }
            Answer(command, response, StatusCodes.Login_Success, StatusCodes.Login_Failed, data => data["user"].ToObject<LoginDataQL>());
        }

        /// <summary>
        /// "Stay signed in": the UI sends the LoginData it kept; the kept session must still be valid and be that
        /// account's.
        /// </summary>
        private async Task AutoLogin(Command command)
        {
            LoginDataQL stored = JsonConvert.DeserializeObject<LoginDataQL>(command.Info);
            if (string.IsNullOrEmpty(Settings.Default.AuthToken))
            {
                Fail(command, StatusCodes.Auto_Login_Failed, (LoginDataQL)null, new ServerError(StatusCodes.Auto_Login_Failed, "No session kept, sign in again"));
                return;
            }
            string run = p_PerformanceLogger.CreatePerformanceMeasureEvent("AutoLogin", false, p_Features);
            p_PerformanceLogger.StartStage(run, "Backend");
            GraphQLResponse<LoginDataQL> response = await BackendClient.Me();
            p_PerformanceLogger.EndStagesToDepth(run, !response.HasFaulted(), 0);
            WritePerformance(run);
            if (!response.HasFaulted() && (stored == null || stored.Id != response.Data.Id))
            {
                Fail(command, StatusCodes.Auto_Login_Failed, (LoginDataQL)null, new ServerError(StatusCodes.Auto_Login_Failed, "The kept session is another account's"));
                return;
            }
            Answer(command, response, StatusCodes.Login_Success, StatusCodes.Auto_Login_Failed, data => data);
        }

        private void WritePerformance(string run)
        {
            Global.LogEvent(GetType(), $"{run}: {p_PerformanceLogger.TotalTime(run)} ms", methodName: "WritePerformance");
            Directory.CreateDirectory(Global.LogFolder);
            p_PerformanceLogger.WriteToFile("login");
        }

        /// <summary>
        /// Ends the session at the backend and forgets it; a session the backend no longer knows is ended already.
        /// </summary>
        private async Task Logout(Command command)
        {
            if (string.IsNullOrEmpty(Settings.Default.AuthToken))
            {
                Respond(command, true, StatusCodes.Logout_Success, "Not signed in");
                return;
            }
            GraphQLResponse<bool> response = await BackendClient.Logout();
            if (!response.HasFaulted() || response.Errors.Any(error => Status(error, StatusCodes.Logout_Failed) == StatusCodes.Unauthorized_Request))
            {
                Settings.Default.AuthToken = string.Empty;
                Settings.Default.Save();
                Respond(command, true, StatusCodes.Logout_Success, "Signed out");
                return;
            }
            Answer(command, response, StatusCodes.Logout_Success, StatusCodes.Logout_Failed, data => string.Empty);
        }

        /// <summary>
        /// The features each available product of the plan unlocks.
        /// </summary>
        private static AccountFeatures Features(AccountQL account)
        {
            AccountFeatures features = AccountFeatures.None;
            if (account?.Usage != null)
            {
                if (account.Usage.Vpn != null && account.Usage.Vpn.Available) { features |= AccountFeatures.VPN; }
                if (account.Usage.VpnPlus != null && account.Usage.VpnPlus.Available) { features |= AccountFeatures.VPNPlus; }
                if (account.Usage.IdentityProtection != null && account.Usage.IdentityProtection.Available) { features |= AccountFeatures.IdentityProtection; }
                if (account.Usage.Antivirus != null && account.Usage.Antivirus.Available) { features |= AccountFeatures.Antivirus; }
            }
            return features;
        }

        /// <summary>
        /// SubscriptionDetails and UnlockFeatures: the account's plan, usage and payment with the VPN+ level in use.
        /// </summary>
        private async Task SubscriptionDetails(Command command, StatusCodes success, StatusCodes failure)
        {
            GraphQLResponse<AccountQL> response = await BackendClient.Account();
            Answer(command, response, success, failure, account =>
            {
                p_Features = Features(account);
                return new SubscriptionDetails(account, Settings.Default.VPNSettings.VPNPlus);
            });
        }

        /// <summary>
        /// AccountAccessCheck (one product, e.g. "vpn") and AccountAccesses (all): the products the plan makes available.
        /// </summary>
        private async Task AccountAccesses(Command command, bool check)
        {
            GraphQLResponse<AccountQL> response = await BackendClient.Account();
            if (check)
            {
                Answer(command, response, StatusCodes.Account_Access_Check_Success, StatusCodes.Account_Access_Check_Failed,
                    account => account.Usage?.List?.Contains(command.Info) == true);
            }
            else
            {
                Answer(command, response, StatusCodes.Account_Accesses_Success, StatusCodes.Account_Accesses_Failed,
                    account => account.Usage?.List ?? new List<string>());
            }
        }

        /// <summary>
        /// The servers the backend offers (the enabled ones); none is No_Enabled_Servers.
        /// </summary>
        private async Task<ValidatedServerList> EnabledServers(Command command, StatusCodes failure)
        {
            GraphQLResponse<List<VsVpnServerQL>> response = await BackendClient.Servers();
            if (response.HasFaulted())
            {
                Answer(command, response, StatusCodes.Request_Success, failure, servers => servers);
                return null;
            }
            ValidatedServerList list = new ValidatedServerList { Servers = response.Data.Where(server => server.Enabled).ToList() };
            if (!list.Valid)
            {
                Fail(command, StatusCodes.No_Enabled_Servers, (object)null, new ServerError(StatusCodes.No_Enabled_Servers, "No enabled servers"));
                return null;
            }
            return list;
        }

        private async Task ListServers(Command command)
        {
            ValidatedServerList list = await EnabledServers(command, StatusCodes.List_Servers_Failed);
            if (list != null)
            {
                Respond(command, true, StatusCodes.List_Servers_Success, list.Servers);
            }
        }

        /// <summary>
        /// The location list: each country code of the servers with its states.
        /// </summary>
        private async Task LoadLocations(Command command)
        {
            ValidatedServerList list = await EnabledServers(command, StatusCodes.Load_Locations_Failed);
            if (list != null)
            {
                SortedDictionary<string, List<string>> locations = new SortedDictionary<string, List<string>>();
                foreach (IGrouping<string, VsVpnServerQL> country in list.Servers.GroupBy(server => server.CountryCode))
                {
                    locations[country.Key] = country.Select(server => server.State).Where(state => !string.IsNullOrEmpty(state)).Distinct().ToList();
                }
                Respond(command, true, StatusCodes.Load_Locations_Success, locations);
            }
        }

        /// <summary>
        /// Registers the device's public key with the backend, unless the backend holds it already.
        /// </summary>
        private async Task UpdatePublicKey(Command command)
        {
            string publicKey = Settings.Default.AdvancedVPNSettings.PublicKey;
            if (string.IsNullOrEmpty(publicKey) || string.IsNullOrEmpty(Settings.Default.PrivateKey))
            {
                Fail(command, StatusCodes.No_Public_Private_Key_Pair, string.Empty, new ServerError(StatusCodes.No_Public_Private_Key_Pair, "No key pair, generate one"));
                return;
            }
            GraphQLResponse<JObject> registered = await BackendClient.PublicKey();
            if (!registered.HasFaulted() && registered.Data != null && (string)registered.Data["publicKey"] == publicKey)
            {
                Respond(command, true, StatusCodes.Update_Public_Key_Skipped, publicKey);
                return;
            }
            GraphQLResponse<JObject> response = registered.HasFaulted() ? registered : await BackendClient.UpdatePublicKey(publicKey);
            Answer(command, response, StatusCodes.Update_Public_Key_Success, StatusCodes.Update_Public_Key_Failed, data => publicKey);
        }

        /// <summary>
        /// A new key pair for the tunnel (not while it is up): the public key is registered with the backend, then
        /// both are kept and the public key is the answer.
        /// </summary>
        private async Task GenerateUpdatePublicKey(Command command)
        {
            if (VPN.Service.Connected)
            {
                Fail(command, StatusCodes.Update_Public_Key_Failed_Still_Connected, string.Empty,
                    new ServerError(StatusCodes.Update_Public_Key_Failed_Still_Connected, "Disconnect the VPN first"));
                return;
            }
            Tuple<string, string> keyPair = Curve25519.NewKeyPair();
            GraphQLResponse<JObject> response = await BackendClient.UpdatePublicKey(keyPair.Item2);
            if (Answer(command, response, StatusCodes.Update_Public_Key_Success, StatusCodes.Update_Public_Key_Failed, data => keyPair.Item2))
            {
                KeepKeyPair(keyPair);
            }
        }

        /// <summary>
        /// Keeps a key pair the backend has registered (private key, public key) as the device's own.
        /// </summary>
        private static void KeepKeyPair(Tuple<string, string> keyPair)
        {
            Settings.Default.PrivateKey = keyPair.Item1;
            Settings.Default.AdvancedVPNSettings.PublicKey = keyPair.Item2;
            Settings.Default.AdvancedVPNSettings.PublicKeyUpdated = DateTime.Now;
            Settings.Default.Save();
        }

        /// <summary>
        /// The key is good while the backend holds this device's public key; the answer is when it was registered.
        /// </summary>
        private async Task VerifyPublicKey(Command command)
        {
            string publicKey = Settings.Default.AdvancedVPNSettings.PublicKey;
            if (string.IsNullOrEmpty(publicKey) || string.IsNullOrEmpty(Settings.Default.PrivateKey))
            {
                Fail(command, StatusCodes.No_Public_Private_Key_Pair, default(DateTime), new ServerError(StatusCodes.No_Public_Private_Key_Pair, "No key pair, generate one"));
                return;
            }
            GraphQLResponse<JObject> response = await BackendClient.PublicKey();
            if (!response.HasFaulted() && (response.Data == null || (string)response.Data["publicKey"] != publicKey))
            {
                Fail(command, StatusCodes.Public_Key_Invalid, default(DateTime), new ServerError(StatusCodes.Public_Key_Invalid, "The backend does not hold this device's key"));
                return;
            }
            Answer(command, response, StatusCodes.Verify_Public_Key_Success, StatusCodes.Verify_Public_Key_Failed, data => (DateTime)data["updated"]);
        }

        /// <summary>
        /// The latest version of a channel ("STABLE" when none is named). CheckAppUpdates also downloads a newer
        /// version's setup into the log folder, where the UI's update path (LaunchSetup, CommandIDs.Update) runs it
        /// from; the version "0" says the download failed.
        /// </summary>
        private async Task AppVersion(Command command, bool download)
        {
            GraphQLResponse<AppQL> response = await BackendClient.App(string.IsNullOrEmpty(command.Info) ? "STABLE" : command.Info);
            if (download && !response.HasFaulted() && Version.Parse(response.Data.Version) > Assembly.GetExecutingAssembly().GetName().Version)
            {
                string setup = Path.Combine(Global.LogFolder, "RensaRixSetup.exe");
                try
                {
                    Directory.CreateDirectory(Global.LogFolder);
                    using (WebClient client = new WebClient())
                    {
                        await client.DownloadFileTaskAsync(new Uri(new Uri(BackendClient.BackendURL), response.Data.DownloadUrl), setup);
                    }
                    Global.LogEvent(GetType(), $"Version {response.Data.Version} downloaded: {setup}", methodName: "AppVersion");
                }
                catch (Exception ex)
                {
                    Global.LogEvent(GetType(), $"Downloading version {response.Data.Version} failed: {ex.Message}", methodName: "AppVersion");
                    response.Data.Version = "0";
                }
            }
            Answer(command, response, StatusCodes.App_Version_Retrieve_Success, StatusCodes.App_Version_Retrieve_Failed, app => app);
        }
    }
}
