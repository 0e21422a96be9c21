/*
 * Debug-menu click handlers that each send one fixed command to the backend through
 * p_Communicator.SendCommand and log what comes back. Each handler that sends a command takes the
 * same path: it starts a Task.Run worker, blocks on the command's Result inside it, then treats a
 * null reply as a failed command, ResponseIDs.Response1 as success and any other response ID as
 * failure, writing each case to Global.LogEvent. Every call passes
 * ResponseIDs.Standby_SuccessFail, and the request parameters are literal values in the code. Most
 * handlers also deserialise the reply's Info JSON into a ServiceResponse whose data type matches
 * the command, but only the restore-path and public-key-verify handlers read fields from it.
 * Handlers return before the reply arrives, so their log entries appear later, written from the
 * worker thread.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;
using Newtonsoft.Json;
using RensaRix.Shared;
using SolnoTia.Backend;
using RensaRix.Shared.AV;

namespace SolnoTia.Frontend
{
    public partial class UI : VirtualUserControl
    {
        #region Debugging Menu

        /// <summary>
        /// Sends SetRestoreBackupPath with a folder under Platform.CommonDocuments as its
        /// parameter. It is the only handler here that also reports the outcome through
        /// debug_Add_AV_Alert with AlertSeverity.Antivirus, so each of its three outcomes produces
        /// both a log entry and an alert.
        /// </summary>
        private void p_MenuSetRestoreBackupPath_Click(object sender, EventArgs e)
        {
            try
            {
                // The worker blocks on SendCommand(...).Result. Running it inside Task.Run keeps
                // that wait off the UI thread, and because the returned task is not awaited, the
                // click handler returns at once while the command is still pending.
                Task.Run(() =>
                {
                    // Path.Combine adds the directory separator, so the folder name becomes one
                    // child of whatever Platform.CommonDocuments returns. The full combined path
                    // is the string parameter of the command and also the text shown in the
                    // success alert.
                    var dir = System.IO.Path.Combine(
                        Platform.CommonDocuments, "RensaRix Restored Files");
                    var command = p_Communicator.SendCommand(CommandIDs.SetRestoreBackupPath, ResponseIDs.Standby_SuccessFail, dir).Result;

                    // A null reply means SendCommand produced no response at all. That case is
                    // logged and alerted separately from a reply that arrived but reports failure.
                    if (command != null)
                    {
                        // Info is parsed before the branch so the failure branch can read Status.
                        // This handler uses AVM_Status_Code as the status type, while the other
                        // handlers in this file use StatusCodes.
                        var my_object = JsonConvert.DeserializeObject<ServiceResponse<AVM_Status_Code, string>>(command.Info);
                        // Only Response1 counts as success here and in every other handler. Any
                        // other response ID takes the failure branch, whatever value it holds.
                        if (command.ResponseID.Equals(ResponseIDs.Response1))
                        {
                            Global.LogEvent(GetType(), $"Set restore backup path {command.Info}");
                            // The alert shows dir, the path that was requested. The log line above
                            // records the raw Info text that came back in the reply.
                            debug_Add_AV_Alert($"Set restore backup path to {dir}", AlertSeverity.Antivirus);
                        }
                        else
                        {
                            // Status comes from the parsed reply, so the failure log and alert
                            // carry the service's own status code rather than the raw Info text.
                            var status = my_object.Status;
                            Global.LogEvent(GetType(), $"Unable to set restore backup path: {status}");
                            debug_Add_AV_Alert($"Unable to set restore backup path{status}", AlertSeverity.Antivirus);
                        }
                    }
                    else
                    {
                        Global.LogEvent(GetType(), $"SetRestoreBackupPath command failed, something went wrong");
                        debug_Add_AV_Alert($"SetRestoreBackupPath command failed", AlertSeverity.Antivirus);
                    }
                });
            }
            catch (Exception ex)
            {
                // This catch handles exceptions raised synchronously in the click handler, such as
                // while scheduling the task. The task body runs later on a worker thread.
                Global.LogEvent(GetType(), ex, false, true, true);
            }
        }

        /// <summary>
        /// Sends Enable2FA with a PhoneNumber object built from the fixed number and country code,
        /// serialised to JSON as the command parameter. The reply data is expected to be a bool.
        /// </summary>
        private void p_MenuEnable2FA_Click(object sender, EventArgs e)
        {
            try
            {
                var mobile_no = "5550100";
                var country_code = "961";

                // The PhoneNumber is built on the UI thread before the task starts, and the lambda
                // captures this one instance for serialisation on the worker.
                var ph = new PhoneNumber()
                {
                    phone_number = mobile_no,
                    country_code = country_code
                };

                Task.Run(() =>
                {
                    // JsonConvert.SerializeObject turns ph into JSON text because SendCommand
                    // takes its parameter as a string. This is the only handler here that sends a
                    // structured object rather than a plain string.
                    var command = p_Communicator.SendCommand(CommandIDs.Enable2FA, ResponseIDs.Standby_SuccessFail, JsonConvert.SerializeObject(ph)).Result;

                    if (command != null)
                    {
                        // The reply is parsed as a ServiceResponse with bool data, but both log
                        // lines below print the raw Info text, not the parsed fields.
                        var my_object = JsonConvert.DeserializeObject<ServiceResponse<StatusCodes, bool>>(command.Info);
                        if (command.ResponseID.Equals(ResponseIDs.Response1))
                        {
                            Global.LogEvent(GetType(), $"Enable 2FA successfully: {command.Info}");
                        }
                        else
                        {
                            Global.LogEvent(GetType(), $"Unable to enable 2FA: {command.Info}");
                        }
                    }
                    else
                    {
                        Global.LogEvent(GetType(), $"Enable2FA command failed, something went wrong");
                    }
                });
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true);
            }
        }

        /// <summary>
        /// Sends QRCode with an empty parameter and expects string data in the reply. The outcome
        /// is logged with the raw Info text.
        /// </summary>
        private void p_MenuQRCode_Click(object sender, EventArgs e)
        {
            try
            {
                Task.Run(() =>
                {
                    // The empty string is the whole request parameter, so the backend receives no
                    // extra input for this command.
                    var command = p_Communicator.SendCommand(CommandIDs.QRCode, ResponseIDs.Standby_SuccessFail, "").Result;

                    if (command != null)
                    {
                        var my_object = JsonConvert.DeserializeObject<ServiceResponse<StatusCodes, string>>(command.Info);
                        if (command.ResponseID.Equals(ResponseIDs.Response1))
                        {
                            Global.LogEvent(GetType(), $"QR Code obtained successfully: {command.Info}");
                        }
                        else
                        {
                            Global.LogEvent(GetType(), $"Unable to obtain QR Code: {command.Info}");
                        }
                    }
                    else
                    {
                        Global.LogEvent(GetType(), $"QRCode command failed, something went wrong");
                    }
                });
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true);
            }
        }

        /// <summary>
        /// Sends Verify2FA with the fixed token as a plain string, not wrapped in JSON as Enable2FA
        /// wraps its phone data. The reply data is expected to be a bool.
        /// </summary>
        private void p_MenuVerify2FA_Click(object sender, EventArgs e)
        {
            try
            {
                var two_fa_token = "588388";

                Task.Run(() =>
                {
                    // two_fa_token is captured by the lambda and passed unchanged as the command
                    // parameter.
                    var command = p_Communicator.SendCommand(CommandIDs.Verify2FA, ResponseIDs.Standby_SuccessFail, two_fa_token).Result;

                    if (command != null)
                    {
                        var my_object = JsonConvert.DeserializeObject<ServiceResponse<StatusCodes, bool>>(command.Info);
                        if (command.ResponseID.Equals(ResponseIDs.Response1))
                        {
                            Global.LogEvent(GetType(), $"Verified 2FA successfully: {command.Info}");
                        }
                        else
                        {
                            Global.LogEvent(GetType(), $"Unable to verify 2FA: {command.Info}");
                        }
                    }
                    else
                    {
                        Global.LogEvent(GetType(), $"Verify2FA command failed, something went wrong");
                    }
                });
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true);
            }
        }

        /// <summary>
        /// Hands the fixed e-mail to Request2FASMS, which takes the address as a parameter rather
        /// than holding it as a literal.
        /// </summary>
        private void p_MenuRequest2FASMS_Click(object sender, EventArgs e)
        {
            Request2FASMS("tester@mail.example");
        }

        /// <summary>
        /// Asks the service for a 2FA code by SMS to the account of the e-mail.
        /// </summary>
        private void Request2FASMS(string email)
        {
            try
            {
                Task.Run(() =>
                {
                    // email ?? "" turns a null address into an empty string, so SendCommand never
                    // receives a null parameter from this method.
                    var command = p_Communicator.SendCommand(CommandIDs.Request2FASMS, ResponseIDs.Standby_SuccessFail, email ?? "").Result;

                    if (command != null)
                    {
                        // The reply is parsed with string data. The log lines below print the raw
                        // Info text either way.
                        var my_object = JsonConvert.DeserializeObject<ServiceResponse<StatusCodes, string>>(command.Info);
                        if (command.ResponseID.Equals(ResponseIDs.Response1))
                        {
                            Global.LogEvent(GetType(), $"Requested 2FA sms successfully: {command.Info}");
                        }
                        else
                        {
                            Global.LogEvent(GetType(), $"Unable to request 2FA sms: {command.Info}");
                        }
                    }
                    else
                    {
                        Global.LogEvent(GetType(), $"Request2FASMS command failed, something went wrong");
                    }
                });
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true);
            }
        }

        /// <summary>
        /// Sends ForgotPassword with the fixed e-mail. This handler and UpdatePublicKey are the
        /// only ones here that skip deserialisation and log only the raw Info.
        /// </summary>
        private void p_MenuForgotPassword_Click(object sender, EventArgs e)
        {
            try
            {
                var email = "tester@mail.example";
                Task.Run(() =>
                {
                    // email is a non-null literal here, so ?? "" never substitutes the empty
                    // string in this handler.
                    var command = p_Communicator.SendCommand(CommandIDs.ForgotPassword, ResponseIDs.Standby_SuccessFail, email ?? "").Result;

                    if (command != null)
                    {
                        if (command.ResponseID.Equals(ResponseIDs.Response1))
                        {
                            Global.LogEvent(GetType(), $"Forgot password operation successful: {command.Info}");
                        }
                        else
                        {
                            Global.LogEvent(GetType(), $"Unable to complete forgot password operation: {command.Info}");
                        }
                    }
                    else
                    {
                        Global.LogEvent(GetType(), $"ForgotPassword command failed, something went wrong");
                    }
                });
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true);
            }
        }

        /// <summary>
        /// Sends SubscriptionDetails with an empty parameter and expects AccountQL data in the
        /// reply.
        /// </summary>
        private void p_MenuSubscriptionDetails_Click(object sender, EventArgs e)
        {
            try
            {
                Task.Run(() =>
                {
                    var command = p_Communicator.SendCommand(CommandIDs.SubscriptionDetails, ResponseIDs.Standby_SuccessFail, "").Result;

                    if (command != null)
                    {
                        // The reply is parsed with AccountQL data, the same reply shape
                        // UnlockFeatures expects. The log lines use the raw Info text.
                        var my_obect = JsonConvert.DeserializeObject<ServiceResponse<StatusCodes, AccountQL>>(command.Info);

                        if (command.ResponseID.Equals(ResponseIDs.Response1))
                        {
                            Global.LogEvent(GetType(), $"Got subscription details successfully: {command.Info}");
                        }
                        else
                        {
                            Global.LogEvent(GetType(), $"Unable to get subscription details: {command.Info}");
                        }
                    }
                    else
                    {
                        Global.LogEvent(GetType(), $"SubscriptionDetails command failed, something went wrong");
                    }
                });
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true);
            }
        }

        /// <summary>
        /// Sends UnlockFeatures with an empty parameter and parses the reply with AccountQL data.
        /// Its log text mentions both lock and unlock, and the command itself carries no flag that
        /// picks one.
        /// </summary>
        private void p_MenuUnlockFeatures_Click(object sender, EventArgs e)
        {
            try
            {
                Task.Run(() =>
                {
                    var command = p_Communicator.SendCommand(CommandIDs.UnlockFeatures, ResponseIDs.Standby_SuccessFail, "").Result;

                    if (command != null)
                    {
                        var my_object = JsonConvert.DeserializeObject<ServiceResponse<StatusCodes, AccountQL>>(command.Info);
                        if (command.ResponseID.Equals(ResponseIDs.Response1))
                        {
                            Global.LogEvent(GetType(), $"Locked/unlocked features successfully: {command.Info}");
                        }
                        else
                        {
                            Global.LogEvent(GetType(), $"Unable to lock/unlock features: {command.Info}");
                        }
                    }
                    else
                    {
                        Global.LogEvent(GetType(), $"UnlockFeatures command failed, something went wrong");
                    }
                });
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true);
            }
        }

        /// <summary>
        /// Sends CurrentUserDetails with an empty parameter. The reply is parsed with LoginDataQL
        /// data, and the raw Info text is logged.
        /// </summary>
        private void p_MenuCurrentUserDetails_Click(object sender, EventArgs e)
        {
            try
            {
                Task.Run(() =>
                {
                    var command = p_Communicator.SendCommand(CommandIDs.CurrentUserDetails, ResponseIDs.Standby_SuccessFail, "").Result;

                    if (command != null)
                    {
                        var my_object = JsonConvert.DeserializeObject<ServiceResponse<StatusCodes, LoginDataQL>>(command.Info);
                        if (command.ResponseID.Equals(ResponseIDs.Response1))
                        {
                            Global.LogEvent(GetType(), $"Got current user details successfully: {command.Info}");
                        }
                        else
                        {
                            Global.LogEvent(GetType(), $"Unable to get current user details: {command.Info}");
                        }
                    }
                    else
                    {
                        Global.LogEvent(GetType(), $"CurrentUserDetails command failed, something went wrong");
                    }
                });
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true);
            }
        }

        /// <summary>
        /// The menu item sends ListServers rather than a command named after locations. The reply
        /// is parsed as a list of VsVpnServerQL.
        /// </summary>
        private void p_MenuAllLocations_Click(object sender, EventArgs e)
        {
            try
            {
                Task.Run(() =>
                {
                    var command = p_Communicator.SendCommand(CommandIDs.ListServers, ResponseIDs.Standby_SuccessFail, "").Result;

                    if (command != null)
                    {
                        // A list type is used because this reply carries many server entries. A
                        // reply whose Data is not a JSON array would fail here, before the branch
                        // runs.
                        var my_object = JsonConvert.DeserializeObject<ServiceResponse<StatusCodes, List<VsVpnServerQL>>>(command.Info);
                        if (command.ResponseID.Equals(ResponseIDs.Response1))
                        {
                            Global.LogEvent(GetType(), $"Got servers successfully: {command.Info}");
                        }
                        else
                        {
                            Global.LogEvent(GetType(), $"Unable to get servers: {command.Info}");
                        }
                    }
                    else
                    {
                        Global.LogEvent(GetType(), $"ListServers command failed, something went wrong");
                    }
                });
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true);
            }
        }

        /// <summary>
        /// Sends UpdatePublicKey with an empty parameter and does no deserialisation, so it relies
        /// on the response ID alone and logs Info as text.
        /// </summary>
        private void p_MenuUpdatePublicKey_Click(object sender, EventArgs e)
        {
            try
            {
                Task.Run(() =>
                {
                    var command = p_Communicator.SendCommand(CommandIDs.UpdatePublicKey, ResponseIDs.Standby_SuccessFail, "").Result;

                    if (command != null)
                    {
                        if (command.ResponseID.Equals(ResponseIDs.Response1))
                        {
                            Global.LogEvent(GetType(), $"Updated public key successfully: {command.Info}");
                        }
                        else
                        {
                            Global.LogEvent(GetType(), $"Unable to update public key: {command.Info}");
                        }
                    }
                    else
                    {
                        Global.LogEvent(GetType(), $"UpdatePublicKey command failed, something went wrong");
                    }
                });
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true);
            }
        }

        /// <summary>
        /// Sends GenerateUpdatePublicKey with an empty parameter and parses the reply with string
        /// data. The raw Info text is logged.
        /// </summary>
        private void p_MenuGenerateUpdatePublicKey_Click(object sender, EventArgs e)
        {
            try
            {
                Task.Run(() =>
                {
                    var command = p_Communicator.SendCommand(CommandIDs.GenerateUpdatePublicKey, ResponseIDs.Standby_SuccessFail, "").Result;

                    if (command != null)
                    {
                        var my_object = JsonConvert.DeserializeObject<ServiceResponse<StatusCodes, string>>(command.Info);
                        if (command.ResponseID.Equals(ResponseIDs.Response1))
                        {
                            Global.LogEvent(GetType(), $"Generated and updated public key successfully: {command.Info}");
                        }
                        else
                        {
                            Global.LogEvent(GetType(), $"Unable to generate and update public key: {command.Info}");
                        }
                    }
                    else
                    {
                        Global.LogEvent(GetType(), $"GenerateUpdatePublicKey command failed, something went wrong");
                    }
                });
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true);
            }
        }

        /// <summary>
        /// Sends VerifyPublicKey with an empty parameter. It is the only handler whose log content
        /// on both branches comes from the parsed object rather than from raw Info.
        /// </summary>
        private void p_MenuVerifyPublicKey_Click(object sender, EventArgs e)
        {
            try
            {
                Task.Run(() =>
                {
                    var command = p_Communicator.SendCommand(CommandIDs.VerifyPublicKey, ResponseIDs.Standby_SuccessFail, "").Result;

                    if (command != null)
                    {
                        // Data is typed DateTime here, so Newtonsoft must turn the reply's data
                        // value into a date during parsing.
                        var my_object = JsonConvert.DeserializeObject<ServiceResponse<StatusCodes, DateTime>>(command.Info);
                        if (command.ResponseID.Equals(ResponseIDs.Response1))
                        {
                            // Logs Data, the parsed DateTime, rather than the raw Info text used
                            // by the other handlers.
                            Global.LogEvent(GetType(), $"Verified public key successfully, key is good?: {my_object.Data}");
                        }
                        else
                        {
                            Global.LogEvent(GetType(), $"Unable to verify public key:");
                            // After the header line, each entry in Errors is written as its own
                            // log event. For example, a reply carrying two errors produces three
                            // log lines: the header and one per error.
                            foreach (var log in my_object.Errors)
                            {
                                Global.LogEvent(GetType(), $"{log}");
                            }
                        }
                    }
                    else
                    {
                        Global.LogEvent(GetType(), $"VerifyPublicKey command failed, something went wrong");
                    }
                });
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true);
            }
        }

        /// <summary>
        /// Sends VPNAccessInfo with the fixed server key string as its parameter. The reply is
        /// parsed with VsVpnAccessQL data.
        /// </summary>
        private void p_MenuGetVPNAccess_Click(object sender, EventArgs e)
        {
            try
            {
                var server_key = "SERVER_KEY_PLACEHOLDER";
                Task.Run(() =>
                {
                    // server_key is a non-null literal, so ?? "" leaves it unchanged, and the key
                    // goes out exactly as written.
                    var command = p_Communicator.SendCommand(CommandIDs.VPNAccessInfo, ResponseIDs.Standby_SuccessFail, server_key ?? "").Result;

                    if (command != null)
                    {
                        var my_object = JsonConvert.DeserializeObject<ServiceResponse<StatusCodes, VsVpnAccessQL>>(command.Info);
                        if (command.ResponseID.Equals(ResponseIDs.Response1))
                        {
                            Global.LogEvent(GetType(), $"Got VPN access info successfully: {command.Info}");
                        }
                        else
                        {
                            Global.LogEvent(GetType(), $"Unable to get VPN access info: {command.Info}");
                        }
                    }
                    else
                    {
                        Global.LogEvent(GetType(), $"VPNAccessInfo command failed, something went wrong");
                    }
                });
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true);
            }
        }

        /// <summary>
        /// Sends AccountAccessCheck for the access type "vpn" and parses the reply with bool data.
        /// </summary>
        private void p_MenuAccountAccessCheck_Click(object sender, EventArgs e)
        {
            try
            {
                Task.Run(() =>
                {
                    // The access type is declared inside the lambda and used both as the command
                    // parameter and in both log messages, so every entry names the type that was
                    // checked.
                    var account_access_type = "vpn";
                    var command = p_Communicator.SendCommand(CommandIDs.AccountAccessCheck, ResponseIDs.Standby_SuccessFail, account_access_type).Result;

                    if (command != null)
                    {
                        var my_object = JsonConvert.DeserializeObject<ServiceResponse<StatusCodes, bool>>(command.Info);
                        if (command.ResponseID.Equals(ResponseIDs.Response1))
                        {
                            Global.LogEvent(GetType(), $"Got account access check on {account_access_type} successfully: {command.Info}");
                        }
                        else
                        {
                            Global.LogEvent(GetType(), $"Unable to get account access info on {account_access_type}: {command.Info}");
                        }
                    }
                    else
                    {
                        Global.LogEvent(GetType(), $"AccountAccessCheck command failed, something went wrong");
                    }
                });
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true);
            }
        }

        /// <summary>
        /// Sends AccountAccesses with an empty access type and parses the reply as a list of
        /// strings.
        /// </summary>
        private void p_MenuAccountAccesses_Click(object sender, EventArgs e)
        {
            try
            {
                Task.Run(() =>
                {
                    // The empty string is the parameter sent to the backend. The variable name
                    // matches AccountAccessCheck, which sends "vpn" in the same position.
                    var account_access_type = "";
                    var command = p_Communicator.SendCommand(CommandIDs.AccountAccesses, ResponseIDs.Standby_SuccessFail, account_access_type).Result;

                    if (command != null)
                    {
                        var my_object = JsonConvert.DeserializeObject<ServiceResponse<StatusCodes, List<string>>>(command.Info);
                        if (command.ResponseID.Equals(ResponseIDs.Response1))
                        {
                            Global.LogEvent(GetType(), $"Got account accesses info successfully: {command.Info}");
                        }
                        else
                        {
                            Global.LogEvent(GetType(), $"Unable to get all account access info, Response info: {command.Info}");
                        }
                    }
                    else
                    {
                        Global.LogEvent(GetType(), $"AccountAccesses command failed, something went wrong");
                    }
                });
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true);
            }
        }

        /// <summary>
        /// Sends AppVersion with the empty pos value as its parameter and parses the reply with
        /// AppQL data.
        /// </summary>
        private void p_MenuAppVersion_Click(object sender, EventArgs e)
        {
            try
            {
                Task.Run(() =>
                {
                    var pos = "";
                    var command = p_Communicator.SendCommand(CommandIDs.AppVersion, ResponseIDs.Standby_SuccessFail, pos).Result;

                    if (command != null)
                    {
                        var my_object = JsonConvert.DeserializeObject<ServiceResponse<StatusCodes, AppQL>>(command.Info);
                        if (command.ResponseID.Equals(ResponseIDs.Response1))
                        {
                            Global.LogEvent(GetType(), $"Got app version info successfully: {command.Info}");
                        }
                        else
                        {
                            Global.LogEvent(GetType(), $"Unable to get app version info: {command.Info}");
                        }
                    }
                    else
                    {
                        Global.LogEvent(GetType(), $"AppVersion command failed, something went wrong");
                    }
                });
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true);
            }
        }

        private void p_MenuCheckAppUpdates_Click(object sender, EventArgs e)
        {
            // Calls CheckAppUpdates with true and adds no task, logging or exception handling of
            // its own around the call.
            CheckAppUpdates(true);
        }

        /// <summary>
        /// Sends ClientCountry with an empty parameter and parses the reply with VsVpnIpInfoQL
        /// data. The raw Info text is logged for both success and failure.
        /// </summary>
        private void p_MenuClientCountry_Click(object sender, EventArgs e)
        {
            try
            {
                Task.Run(() =>
                {
                    var pos = "";
                    var command = p_Communicator.SendCommand(CommandIDs.ClientCountry, ResponseIDs.Standby_SuccessFail, pos).Result;

                    if (command != null)
                    {
                        var my_object = JsonConvert.DeserializeObject<ServiceResponse<StatusCodes, VsVpnIpInfoQL>>(command.Info);
                        if (command.ResponseID.Equals(ResponseIDs.Response1))
                        {
                            Global.LogEvent(GetType(), $"Got client country successfully: {command.Info}");
                        }
                        else
                        {
                            Global.LogEvent(GetType(), $"Unable to get client country: {command.Info}");
                        }
                    }
                    else
                    {
                        Global.LogEvent(GetType(), $"ClientCountry command failed, something went wrong");
                    }
                });
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true);
            }
        }
        #endregion Debugging Menu
    }
}
