/*
 * Saves the settings page whose button is pushed, and the chosen location, through p_Communicator,
 * and turns antivirus protection on or off, reporting results through the log, sounds and toasts.
 * SaveCurrentSettings builds the payload for the pushed page and sends it on a pool thread while
 * pumping UI messages. It retries a null reply up to Settings.Default.MaximumTries times, waiting
 * Settings.Default.WaitTime seconds between tries, then hands its success flag, errors and try
 * count to SaveCurrentSettingsCompleted. That method logs the result, logs out on an unauthorized
 * error, or starts another round when a failure carries no errors; SaveCurrentLocationCompleted
 * applies the same logout and retry rules before resetting panels and calling ToggleVPN.
 * ToggleAntivirus sends TurnOffAV or InitializeAV depending on Settings.Default.AntivirusEnabled,
 * updates that flag when the service confirms, and passes the returned status to
 * ToggleAntivirusCompleted for a toast.
 */
using System;
using System.Collections.Generic;
using RensaRix.Shared;
using SolnoTia.Backend;
using System.Media;
using System.Threading.Tasks;
using System.Windows.Forms;
using RensaRix.Shared.VPN;
using Newtonsoft.Json;
using System.Collections.Specialized;
using Newtonsoft.Json.Converters;
using RensaRix.Shared.AV;
using SolnoTia.Properties;
using System.Data.Common;
using System.Drawing.Drawing2D;
using System.Security.Policy;
using System.Runtime.CompilerServices;
using static SolnoTia.Frontend.UI;
using System.Security.Cryptography.X509Certificates;

namespace SolnoTia.Frontend
{
    public partial class UI : VirtualUserControl
    {
        #region Methods

        #region Save
        /// <summary>
        /// Receives the outcome of a location save, where a non-empty location counts as success.
        /// The try count comes from the caller and goes back to SaveCurrentLocation when a retry is
        /// needed, so the MaximumTries limit covers every round.
        /// </summary>
        private void SaveCurrentLocationCompleted(string location, string subLocation, List<ServerError> errors, int tries)
        {
            #region Declarations
            #endregion

            try
            {
                // Success is judged only by location being non-empty; the error list is not looked
                // at on this path.
                if (!string.IsNullOrEmpty(location))
                {
                    Global.LogEvent(GetType(), $"Current location saved successfully: {location} - {subLocation}", false, false, false, nameof(SaveCurrentLocationCompleted));
                }
                else
                {
                    // errors must be a list here, since its Count is read before anything else on
                    // the failure path.
                    Global.LogEvent(GetType(), $"Failure saving current location, errors: {errors.Count}", false, false, false, nameof(SaveCurrentLocationCompleted));

                    bool isUnauthorized = false;

                    // Every error is logged before deciding. A single Unauthorized_Request
                    // anywhere in the list is enough to log out.
                    foreach (var error in errors)
                    {
                        Global.LogEvent(GetType(), $"Error status: {error.Status}, Message: {error.Message}", false, false, false, nameof(SaveCurrentLocationCompleted));

                        if (error.Status.Equals(StatusCodes.Unauthorized_Request))
                        {
                            isUnauthorized = true;
                        }
                    }

                    if (isUnauthorized)
                    {
                        Global.LogEvent(GetType(), "Unauthorized request, logging out...", false, false, false, nameof(SaveCurrentLocationCompleted));
                        // Returning here skips the panel resets and ToggleVPN below, so nothing
                        // further runs for a session that was just ended.
                        Logout();
                        return;
                    }
                    else if (errors.Count.Equals(0))
                    {
                        // An empty error list means the failure has no stated cause, so it is
                        // retried. With MaximumTries 3, calls arriving with tries 0, 1 and 2
                        // retry, and a call arriving with 3 gives up.
                        if (tries < Settings.Default.MaximumTries)
                        {
                            tries++;
                            Global.LogEvent(GetType(), $"Failure saving current location (something went wrong), retrying in {Settings.Default.WaitTime} second(s)...", false, false, false, nameof(SaveCurrentLocationCompleted));

                            if (Settings.Default.WaitTime > 0)
                            {
                                // WaitTime is in seconds and Global.Wait receives milliseconds, so
                                // 2 becomes 2000. A value of zero or less skips the wait.
                                Global.Wait(Settings.Default.WaitTime * 1000);
                            }

                            // Starts a new save round with the incremented count. The return keeps
                            // this call from also resetting panels and toggling the VPN.
                            SaveCurrentLocation(tries);
                            return;
                        }
                        else
                        {
                            // After the last retry, the failure gets a generic Unknown_Failure
                            // entry. This entry is shown as a high-severity alert only in debug
                            // mode, and the method returns without touching the panels or the VPN.
                            ServerError response = new ServerError(StatusCodes.Unknown_Failure, "Failure saving current location (something went wrong)");
                            errors.Add(response);

                            if (p_DebugMode)
                            {
                                debug_Add_Settings_Alert($"{response.Status}: {response.Message}", AlertSeverity.High);
                            }
                            SystemSounds.Asterisk.Play();
                            return;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged, and control still falls through to the panel resets and
                // ToggleVPN below.
                Global.LogEvent(GetType(), ex, false, true);
            }

            // Reached on success, on a failure that listed errors without Unauthorized_Request,
            // and after a caught exception. isItemSelected is true when p_CategoryPanel holds at
            // least one category; it is the only argument in these Show calls that can be true.
            bool isItemSelected = p_CategoryPanel.Categories.Count > 0;

            ShowAccountInfo(false, false, false, false);
            ShowAlertsPanel(isItemSelected, false, false, false);
            ShowVPNSettings(false, false, false, false, false, false, false);
            ShowAntivirusSettings(false, false, false, false);
            ShowCategoryPanel(false, false, false, false, false, false);

            // The location and sub-location given to this method go straight to ToggleVPN, on the
            // failure paths that reach here as well as on success.
            ToggleVPN(location, subLocation,null, false, false, false, 0);
        }
        /// <summary>
        /// The default tries of 0 starts a fresh count. SaveCurrentSettingsCompleted passes a
        /// higher value when it calls back here to retry.
        /// </summary>
        private void SaveCurrentSettings(int tries = 0)
        {
            #region Declarations
            // These locals live outside the loop, so each retry and the final call to
            // SaveCurrentSettingsCompleted see the values left by the last attempt.
            List<ServerError> errors = new List<ServerError>();
            Action task = null;
            Command response = null;
            // -1 marks a value not yet chosen. addon records which page was saved and selects how
            // errors are parsed after the loop; autoConnect is also handed to
            // SaveCurrentSettingsCompleted.
            int addon = -1, autoConnect = -1, vpnPlus = -1, defaultPort = -1;
            string payload = string.Empty;
            bool success = false;
            #endregion

            // Each pass rebuilds the payload from the current control states and sends it. The
            // loop ends on success, on any non-null reply, or once the null-reply retries run out.
            while (true)
            {
                try
                {
                    // Only one page branch runs: the first pushed button in this order. When none
                    // of the listed buttons is pushed, the final else treats it as a page with
                    // nothing to send.
                    if (p_ButtonAppSettings.Pushed)
                    {
                        addon = 0;

                        task = new Action(() =>
                        {
                            // The cached settings object is replaced before the send, so it holds
                            // the submitted values even if the service rejects them.
                            p_AppSettingsCached = new AppSettings(p_OptionHideToTray.Checked, p_OptionHotKeys.Checked, p_OptionOpenOnStartup.Checked, p_OptionShowInfoTips.Checked);

                            // .Result blocks the pool thread, not the UI thread, until the command
                            // finishes. A null reply leaves success false and leads to the retry
                            // logic after the loop.
                            response = p_Communicator.SendCommand(CommandIDs.SaveAppSettings, ResponseIDs.Standby_SuccessFail, JsonConvert.SerializeObject(p_AppSettingsCached)).Result;

                            if (response != null)
                            {
                                // Only ResponseIDs.Response1 counts as success. Any other reply
                                // leaves success false, so the errors in response.Info are parsed
                                // after the loop.
                                success = response.ResponseID.Equals(ResponseIDs.Response1);
                            }
                        });
                    }
                    else if (p_ButtonAddons.Pushed)
                    {
                        addon = 1;

                        task = new Action(() =>
                        {
                            // The option states and the ignore text are read when the task runs,
                            // not when the branch is chosen.
                            p_AddonsCached = new Addons(p_OptionWebcam.Checked, p_OptionMicrophone.Checked, p_OptionRealTime.Checked, p_CheckEmptyRecycleBin.Checked, p_CheckCloseWebBrowser.Checked, p_CheckCleanTempFiles.Checked, p_CheckClearBrowsingData.Checked, p_TextIgnore.Text);

                            response = p_Communicator.SendCommand(CommandIDs.SaveAddons, ResponseIDs.Standby_SuccessFail, JsonConvert.SerializeObject(p_AddonsCached)).Result;

                            if (response != null)
                            {
                                success = response.ResponseID.Equals(ResponseIDs.Response1);
                            }
                        });
                    }
                    else if (p_ButtonVPNSettings.Pushed)
                    {
                        addon = 2;
                        StringCollection trustedNetworks = new StringCollection();

                        // The first checked option wins. If none is checked on the first pass,
                        // autoConnect is still -1 and the check below falls back to Off.
                        if (p_OptionOff.Checked)
                        {
                            autoConnect = (int)Attributes.StateSelection.Off;
                        }
                        else if (p_OptionWiFi.Checked)
                        {
                            autoConnect = (int)Attributes.StateSelection.Wi_Fi_Networks;
                        }
                        else if (p_OptionUntrusted.Checked)
                        {
                            autoConnect = (int)Attributes.StateSelection.Untrusted_Networks;
                        }                       
                        else if (p_OptionAlways.Checked)
                        {
                            autoConnect = (int)Attributes.StateSelection.Always;
                        }
                        if (autoConnect < 0)
                        {
                            autoConnect = (int)Attributes.StateSelection.Off;
                        }

                        // Only the network names are sent: each entry of p_CategoryPanel.Networks
                        // adds its Name to the trusted list.
                        foreach (VirtualNetwork trustedNetwork in p_CategoryPanel.Networks)
                        {
                            trustedNetworks.Add(trustedNetwork.Name);
                        }

                        // The block level follows the same first-checked order and is Off when
                        // none of the three options is checked.
                        if (p_OptionAds.Checked)
                        {
                            vpnPlus = (int)Attributes.BlockLevel.Ads;
                        }
                        else if (p_OptionMalware.Checked)
                        {
                            vpnPlus = (int)Attributes.BlockLevel.Malware;
                        }
                        else if (p_OptionEverything.Checked)
                        {
                            vpnPlus = (int)Attributes.BlockLevel.Everything;
                        }
                        else
                        {
                            vpnPlus = (int)Attributes.BlockLevel.Off;
                        }
                        if (vpnPlus < 0)
                        {
                            vpnPlus = (int)Attributes.BlockLevel.Off;
                        }

                        // autoConnect, trustedNetworks and vpnPlus are computed on the UI thread
                        // before the task starts; the lambda reads them when it runs.
                        task = new Action(() =>
                        {
                            p_VPNSettingsCached = new VPNSettings(p_OptionSplitTunneling.Checked, p_OptionIPv6Protection.Checked, autoConnect, trustedNetworks, vpnPlus);

                            response = p_Communicator.SendCommand(CommandIDs.SaveVPNSettings, ResponseIDs.Standby_SuccessFail, JsonConvert.SerializeObject(p_VPNSettingsCached)).Result;

                            if (response != null)
                            {
                                success = response.ResponseID.Equals(ResponseIDs.Response1);
                            }
                        });
                    }
                    else if (p_ButtonAdvancedVPNSettings.Pushed)
                    {
                        addon = 3;
                        StringCollection applications = new StringCollection();

                        // The state-selection option is stored and saved locally at once, before
                        // the service answers and whatever it answers.
                        Settings.Default.StateSelection = p_OptionStateSelection.Checked;
                        SaveLocalSettings();

                        // Each app guard entry becomes its second sub-item text, a backslash, its
                        // item text and an extension. On Windows, a row "tool" with sub-item
                        // "C:\Apps" gives "C:\Apps\tool.exe"; elsewhere it gives
                        // "C:\Apps\tool.desktop".
                        foreach (ListViewItem item in p_ListAppGuard.Items)
                        {
                            if (Platform.IsWindows)
                            {
                                applications.Add($"{item.SubItems[1].Text}\\{item.Text}.exe");
                            }
                            else
                            {
                                applications.Add($"{item.SubItems[1].Text}\\{item.Text}.desktop");
                            }                          
                        }

                        // as yields null when the tag is not a string. A null or unmatched payload
                        // matches no case and leaves defaultPort at -1.
                        if (p_ComboDefaultPort.Tag != null)
                        {
                            payload = p_ComboDefaultPort.Tag as string;
                        }

                        // The recommended entry maps to 0, and each numeric entry maps to the same
                        // number, so a tag of "1194" sends 1194.
                        switch (payload)
                        {
                            case "Last successful port (Recommended)":
                                defaultPort = 0;
                                break;
                            case "58237" :
                                defaultPort = 58237;
                                break;
                            case "1194":
                                defaultPort = 1194;
                                break;
                            case "2049":
                                defaultPort = 2049;
                                break;
                            case "2050":
                                defaultPort = 2050;
                                break;
                            case "30587":
                                defaultPort = 30587;
                                break;
                            case "41893":
                                defaultPort = 41893;
                                break;
                            case "48574":
                                defaultPort = 48574;
                                break;
                            case "51820":
                                defaultPort = 51820;
                                break;
                        }

                        task = new Action(() =>
                        {
                            // DateTime.Now stamps the settings at send time, and the third
                            // argument is always an empty string.
                            p_AdvancedVPNSettingsCached = new AdvancedVPNSettings(p_OptionKillSwitch.Checked, applications, string.Empty ,DateTime.Now, defaultPort);
                            response = p_Communicator.SendCommand(CommandIDs.SaveAdvancedVPNSettings, ResponseIDs.Standby_SuccessFail, JsonConvert.SerializeObject(p_AdvancedVPNSettingsCached)).Result;

                            if (response != null)
                            {
                                success = response.ResponseID.Equals(ResponseIDs.Response1);
                            }
                        });
                    }
                    else if (p_ButtonManualScan.Pushed)
                    {
                        addon = 4;
                        // No command is sent for the manual scan page; setting success ends the
                        // loop at once.
                        success = true;
                    }
                    else if (p_ButtonAntivirusSettings.Pushed)
                    {
                        addon = 5;

                        bool cloudProtection = false;
                        AntivirusProtectionTier protectionTier = AntivirusProtectionTier.Balanced;
                        StringCollection exclusions = new StringCollection();

                        // Cloud protection is sent as true only when its option is checked.
                        if (p_OptionCloudProtection.Checked)
                        {
                            cloudProtection = true;
                        }
                        // If none of the three tier options is checked, the Balanced default set
                        // above is kept.
                        if (p_OptionLight.Checked)
                        {
                            protectionTier = AntivirusProtectionTier.Light;
                        }
                        else if (p_OptionBalanced.Checked)
                        {
                            protectionTier = AntivirusProtectionTier.Balanced;
                        }
                        else if (p_OptionFull.Checked)
                        {
                            protectionTier = AntivirusProtectionTier.Full;
                        }

                        foreach (ListViewItem item in p_ListExclusions.Items)
                        {
                            // Exclusions use the app guard path format without an extension:
                            // "C:\Data" and "logs" give "C:\Data\logs".
                            exclusions.Add($"{item.SubItems[1].Text}\\{item.Text}");
                        }

                        task = new Action(() =>
                        {
                            p_AntivirusSettingsCached = new AntivirusSettings(cloudProtection, protectionTier, exclusions);
                            response = p_Communicator.SendCommand(CommandIDs.SaveAntivirusSettings, ResponseIDs.Standby_SuccessFail, JsonConvert.SerializeObject(p_AntivirusSettingsCached)).Result;

                            if(response != null)
                            {
                                success = response.ResponseID.Equals(ResponseIDs.Response1);
                            }
                        });
                    }
                    else
                    {
                        // Any other page, such as account settings, sends nothing and is treated
                        // as saved.
                        addon = 6;
                        success = true;
                    }

                    if (task != null)
                    {
                        // The send runs on a pool thread while Application.DoEvents keeps
                        // processing window messages, so the form keeps responding without this
                        // method being async. An exception inside the task faults it but is not
                        // rethrown here, since only IsCompleted is polled.
                        Task running = Task.Run(task);

                        while (!running.IsCompleted)
                        {
                            Application.DoEvents();
                        }
                    }
                }
                catch (Exception ex)
                {
                    Global.LogEvent(GetType(), ex, false, true);
                }

                // && binds tighter than ||, so this reads success || (response != null && addon ==
                // 4).
                if (success || response != null && addon.Equals(4))
                {
                    break;
                }
                else if (response != null)
                {
                    switch (addon)
                    {
                        case (int)Addons.Identifiers.App_Settings:
                            errors = JsonConvert.DeserializeObject<ServiceResponse<StatusCodes, AppSettings>>(response.Info).Errors;
                            break;
                        case (int)Addons.Identifiers.Addons:
                            errors = JsonConvert.DeserializeObject<ServiceResponse<StatusCodes, Addons>>(response.Info).Errors;
                            break;
                        case (int)Addons.Identifiers.VPN_Settings:
                            errors = JsonConvert.DeserializeObject<ServiceResponse<StatusCodes, VPNSettings>>(response.Info).Errors;
                            break;
                        case (int)Addons.Identifiers.Advanced_VPN_Settings:
                            errors = JsonConvert.DeserializeObject<ServiceResponse<StatusCodes, AdvancedVPNSettings>>(response.Info).Errors;
                            break;
                        case (int)Addons.Identifiers.Antivirus:
                            errors = JsonConvert.DeserializeObject<ServiceResponse<StatusCodes, AntivirusSettings>>(response.Info).Errors;
                            break;
                        // These cases add a local error instead of parsing, because no settings
                        // type applies to them.
                        case (int)Addons.Identifiers.None:
                                errors.Add(new ServerError(StatusCodes.Unhandled_Exception, $"Pressed button does not communicate with service"));
                            break;
                        default:
                            errors.Add(new ServerError(StatusCodes.Unhandled_Exception, $"Unknown button pressed"));
                            break;
                    }

                    break;
                }                   

                // Reached only when no reply arrived. With MaximumTries 3, the send is tried four
                // times: tries goes 0, 1, 2, 3, and a null reply on the pass with tries at 3 adds
                // Null_Response and stops.
                if (tries < Settings.Default.MaximumTries)
                {
                    tries++;
                    Global.LogEvent(GetType(), $"SaveCurrentSettings response is NULL: {tries}/{Settings.Default.MaximumTries}, retrying in {Settings.Default.WaitTime} second(s)...", false, false, false, nameof(SaveCurrentSettings));

                    if (Settings.Default.WaitTime > 0)
                    {
                        Global.Wait(Settings.Default.WaitTime * 1000);
                    }
                }
                else
                {
                    errors.Add(new ServerError(StatusCodes.Null_Response, $"SaveCurrentSettings response is NULL, exceeded maximum tries ({Settings.Default.MaximumTries})"));
                    break;
                }
            }

            // autoConnect is passed on so that a successful VPN save can refresh the network
            // state.
            SaveCurrentSettingsCompleted(success, errors, tries, autoConnect);
        }
        /// <summary>
        /// Takes the loop result from SaveCurrentSettings. The page buttons are read again here,
        /// not carried over from the save, to choose the log message.
        /// </summary>
        private void SaveCurrentSettingsCompleted(bool success, List<ServerError> errors, int tries, int autoConnect)
        {
            #region Declarations
            #endregion

            try
            {                
                if (success)
                {
                    if (p_ButtonAccountSettings.Pushed)
                    {
                        Global.LogEvent(GetType(), "Account settings saved successfully", false, false, false, nameof(SaveCurrentSettingsCompleted));
                    }
                    else if (p_ButtonAppSettings.Pushed)
                    {
                        Global.LogEvent(GetType(), "App settings saved successfully", false, false, false, nameof(SaveCurrentSettingsCompleted));
                    }
                    else if (p_ButtonAddons.Pushed)
                    {
                        Global.LogEvent(GetType(), "Add-ons saved successfully", false, false, false, nameof(SaveCurrentSettingsCompleted));
                    }
                    else if (p_ButtonVPNSettings.Pushed)
                    {
                        Global.LogEvent(GetType(), "VPN settings saved successfully", false, false, false, nameof(SaveCurrentSettingsCompleted));

                        // A positive autoConnect triggers UpdateNetwork(true, true). The -1 left
                        // by a save of another page cannot reach this branch.
                        if (autoConnect > 0)
                        {
                            UpdateNetwork(true, true);
                        }
                    }
                    else if (p_ButtonAdvancedVPNSettings.Pushed)
                    {
                        Global.LogEvent(GetType(), "Advanced VPN settings saved successfully", false, false, false, nameof(SaveCurrentSettingsCompleted));
                    }
                    else if (!p_ButtonManualScan.Pushed && p_ButtonAntivirusSettings.Pushed)
                    {
                        // The antivirus message is skipped whenever the manual scan button is
                        // pushed.
                        Global.LogEvent(GetType(), "Antivirus settings saved successfully", false, false, false, nameof(SaveCurrentSettingsCompleted));
                    }
                }
                else
                {
                    // On failure, the errors come from the service reply, from the local cases in
                    // SaveCurrentSettings, or from Null_Response after the retries ran out.
                    Global.LogEvent(GetType(), $"Failure saving current settings, errors: {errors.Count}", false, false, false, nameof(SaveCurrentSettingsCompleted));

                    bool isUnauthorized = false;

                    foreach (var error in errors)
                    {
                        Global.LogEvent(GetType(), $"Error status: {error.Status}, Message: {error.Message}", false, false, false, nameof(SaveCurrentSettingsCompleted));

                        if (error.Status.Equals(StatusCodes.Unauthorized_Request))
                        {
                            isUnauthorized = true;
                        }
                    }

                    if (isUnauthorized)
                    {
                        Global.LogEvent(GetType(), "Unauthorized request, logging out...", false, false, false, nameof(SaveCurrentSettingsCompleted));
                        // An unauthorized error ends the session, and no retry or alert follows.
                        Logout();
                    }
                    else if (errors.Count.Equals(0))
                    {
                        // An empty error list with tries below MaximumTries starts another
                        // SaveCurrentSettings round with the incremented count, so this path and
                        // the loop share one counter.
                        if (tries < Settings.Default.MaximumTries)
                        {
                            tries++;
                            Global.LogEvent(GetType(), $"Failure saving current settings {tries}/{Settings.Default.MaximumTries}, retrying in {Settings.Default.WaitTime} second(s)...", false, false, false, nameof(SaveCurrentSettingsCompleted));

                            if (Settings.Default.WaitTime > 0)
                            {
                                Global.Wait(Settings.Default.WaitTime * 1000);
                            }

                            SaveCurrentSettings(tries);
                        }
                        else
                        {
                            // Errors that are present but not unauthorized are only logged above.
                            // This generic entry and the sound occur only when the list was empty
                            // and the retries are used up.
                            ServerError response = new ServerError(StatusCodes.Unknown_Failure, "Failure saving current settings (something went wrong)");
                            errors.Add(response);

                            if (p_DebugMode)
                            {
                                debug_Add_Settings_Alert($"{response.Status}: {response.Message}", AlertSeverity.High);
                            }
                            SystemSounds.Asterisk.Play();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true);
            }
        }
        #endregion

        #region Antivirus
        /// <summary>
        /// async void lets it await the confirmation dialog, but callers cannot await it or observe
        /// its exceptions. The direction of the toggle is chosen by
        /// Settings.Default.AntivirusEnabled.
        /// </summary>
        private async void ToggleAntivirus()
        {
            #region Declarations
            ServiceResponse<AVM_Status_Code, string> avResult = null;
            AVM_Status_Code status = AVM_Status_Code.Unknown_Error;
            List<ServerError> errors = new List<ServerError>();
            Action task = null;
            Command response = null;

            // The initialize payload is a serialized bool: "false" by default and "true" when
            // p_LabelPlan3 reads "One". The turn-off branch replaces it before sending.
            string payload = JsonConvert.SerializeObject(false);
            bool success = false;
            int tries = 0;
            #endregion

            if (p_LabelPlan3.Text.Equals("One"))
            {
                payload = JsonConvert.SerializeObject(true);
            }

            // Only turning protection off asks for confirmation. Any result other than OK returns
            // before any control is disabled or any command is sent.
            if (Settings.Default.AntivirusEnabled)
            {
                if (!((int)await p_MainDialog.Show($"Are you sure you want to turn off{Environment.NewLine}Antivirus protection?", "RensaRix - Antivirus", IconTypes.Exclamation, "Turn Off", "Cancel", string.Empty, true, true, true, 2, 2, 10)).Equals((int)DialogResult.OK))
                {
                    Global.LogEvent(GetType(), "Disconnect operation cancelled by user", false, false, false, nameof(ToggleAntivirus));
                    return;
                }
            }

            p_PanelScan.Show(false, true, true, "left1", "right1", "left2", "right2", "left3", "right3");
            p_PanelScan.Visible = false;

            // Disable while toggling
            EnableControls(false, true, true, true, true, true, true);

            // Each pass is one attempt. continue starts a retry, and the break at the end stops
            // the loop after any other outcome, including a caught exception.
            while (true)
            {
                try
                {
                    // AntivirusEnabled is read again on each pass, so a retry repeats the same
                    // direction unless the setting changed in between.
                    if (Settings.Default.AntivirusEnabled)
                    {
                        task = new Action(() =>
                        {
                            // Turning off sends Settings.Default.ContinuousProtection as the
                            // payload instead of the plan flag.
                            payload = JsonConvert.SerializeObject(Settings.Default.ContinuousProtection);
                            Global.LogEvent(GetType(), $"ToggleAntivirus Sending command TurnOffAV with payload {payload}", false, false, false, nameof(ToggleAntivirus));
                            response = p_Communicator.SendCommand(CommandIDs.TurnOffAV, ResponseIDs.Standby_SuccessFail, payload).Result;

                            if (response != null)
                            {
                                avResult = JsonConvert.DeserializeObject<ServiceResponse<AVM_Status_Code, string>>(response.Info);
                                // status is taken from the reply whatever its ResponseID, so
                                // ToggleAntivirusCompleted can report error codes as well as
                                // success.
                                status = avResult.Status;

                                if (response.ResponseID.Equals(ResponseIDs.Response1))
                                {
                                    if (status == AVM_Status_Code.Turn_Off_Success)
                                    {
                                        Global.LogEvent(GetType(), $"Turned off AV successfully: {status}", false, false, false, nameof(ToggleAntivirus));

                                        // The local flag changes only when the service confirms
                                        // Turn_Off_Success; any other status leaves protection
                                        // marked on.
                                        Settings.Default.AntivirusEnabled = false;
                                        SaveLocalSettings();
                                    }
                                    else
                                    {
                                        Global.LogEvent(GetType(), $"Unable to turn off AV: {status}", false, false, false, nameof(ToggleAntivirus));
                                    }
                                }
                                else
                                {
                                    SystemSounds.Asterisk.Play();
                                    Global.LogEvent(GetType(), "TurnOffAV command failed, something went wrong", false, false, false, nameof(ToggleAntivirus));
                                }

                                // Any non-null reply counts as handled, even a failed one. Retries
                                // below therefore happen only when no reply arrived or the task
                                // stopped before this line.
                                success = true;
                            }
                            else
                            {
                                Global.LogEvent(GetType(), "TurnOffAV response is NULL", false, false, false, nameof(ToggleAntivirus));
                            }
                        });
                    }
                    else
                    {
                        task = new Action(() =>
                        {
                            Global.LogEvent(GetType(), $"ToggleAntivirus Sending command InitializeAV with payload {payload}", false, false, false, nameof(ToggleAntivirus));
                            response = p_Communicator.SendCommand(CommandIDs.InitializeAV, ResponseIDs.Standby_SuccessFail, payload).Result;

                            if (response != null)
                            {
                                avResult = JsonConvert.DeserializeObject<ServiceResponse<AVM_Status_Code, string>>(response.Info);
                                status = avResult.Status;

                                if (response.ResponseID.Equals(ResponseIDs.Response1))
                                {
                                    if (status.Equals(AVM_Status_Code.Init_Success))
                                    {
                                        Global.LogEvent(GetType(), $"Initialized AV successfully: {status}", false, false, false, nameof(ToggleAntivirus));

                                        Settings.Default.AntivirusEnabled = true;

                                        // AntivirusCounter counts successful initializations, and
                                        // ToggleAntivirusCompleted treats a value of 1 as the
                                        // first.
                                        Settings.Default.AntivirusCounter++;

                                        SaveLocalSettings();
                                    }
                                    else
                                    {
                                        Global.LogEvent(GetType(), $"Unable to initialize AV: {status}", false, false, false, nameof(ToggleAntivirus));
                                    }
                                }
                                else
                                {
                                    SystemSounds.Asterisk.Play();
                                    Global.LogEvent(GetType(), "InitializeAV command failed, something went wrong", false, false, false, nameof(ToggleAntivirus));
                                }

                                success = true;
                            }
                            else
                            {
                                Global.LogEvent(GetType(), "InitializeAV response is NULL", false, false, false, nameof(ToggleAntivirus));
                            }
                        });
                    }

                    // This uses the same pool-thread send and DoEvents pump as
                    // SaveCurrentSettings. An exception inside the task leaves it faulted and
                    // success unchanged.
                    if (task != null)
                    {
                        Task running = Task.Run(task);

                        while (!running.IsCompleted)
                        {
                            Application.DoEvents();
                        }
                    }

                    // The scan panel is hidden and controls are updated after every attempt,
                    // including attempts that go on to retry.
                    p_PanelScan.Hide(true, true);

                    UpdateControls(p_VPNStatus.Connected, false, false, true);

                    if (success)
                    {
                        // Reached for any received reply, so the toast reflects the returned
                        // status, whether it reports success or failure.
                        ToggleAntivirusCompleted(status);
                    }
                    else
                    {
                        // Clearing these means a retry starts from Unknown_Error rather than the
                        // previous attempt's status.
                        avResult = null;
                        status = AVM_Status_Code.Unknown_Error;

                        // Only a missing reply is retried. With MaximumTries 3, up to three
                        // retries follow the first try before the Null_Response path runs.
                        if (response == null && tries < Settings.Default.MaximumTries)
                        {
                            tries++;
                            Global.LogEvent(GetType(), $"Failure toggling on/off the AV: {tries}/{Settings.Default.MaximumTries}, retrying in {Settings.Default.WaitTime} second(s)...", false, false, false, nameof(ToggleAntivirus));

                            if (Settings.Default.WaitTime > 0)
                            {
                                Global.Wait(Settings.Default.WaitTime * 1000);
                            }

                            // continue skips EnableControls(true, ...) below, so controls stay
                            // disabled through the wait and the next attempt.
                            continue;
                        }
                        else
                        {
                            // A non-null reply reaches this branch only when the task stopped
                            // before setting success, for example when parsing response.Info
                            // threw.
                            if(response != null)
                            {
                                errors = JsonConvert.DeserializeObject<List<ServerError>>(response.Info);
                            }
                            else
                            {
                                errors.Add(new ServerError(StatusCodes.Null_Response, "Response is NULL"));
                            }

                            SystemSounds.Asterisk.Play();
                            StopAnimation();
                        }
                    }
                    
                    // Controls are re-enabled on success and after a final failure; a caught
                    // exception skips this line.
                    EnableControls(true, true, true, true, true, true, true);
                }
                catch (Exception ex)
                {
                    Global.LogEvent(GetType(), ex, false, true);
                }

                break;
            }
        }
        /// <summary>
        /// Runs only after a reply was received. A toast appears only when the foreground window is
        /// not this control's parent form, so a user already looking at the app gets none.
        /// </summary>
        private void ToggleAntivirusCompleted(RensaRix.Shared.AV.AVM_Status_Code status)
        {
            #region Declarations
            #endregion

            try
            {
                IntPtr activeWindow = Win32.GetForegroundWindow();
                Form parent = Parent as Form;
                DateTime lastUpdated = DateTime.Now;

                if (!activeWindow.Equals(parent.Handle))
                {
                    switch (status)
                    {
                        case AVM_Status_Code.Init_Success:

                            // A counter of 1 marks the first recorded successful initialization,
                            // which gets a getting-started message with a support link instead of
                            // a time stamp.
                            if (Settings.Default.AntivirusCounter.Equals(1))
                            {
                                ToastNotification("Antivirus", $"Antivirus installed successfully! " + Environment.NewLine + "Click here to learn how to enable your protection for the first time.", string.Empty, string.Empty, "https://support.rensarix.example/support/solutions/articles/67000714353-getting-started-with-antivirus", AlertSeverity.Antivirus);
                            }
                            else
                            {
                                // The time text is the long date passed through Universal.LeftOf
                                // with ", " as separator, followed by the short time.
                                ToastNotification("Antivirus", "Protection enabled at " + Universal.LeftOf(lastUpdated.ToLongDateString(), ", ", Global.LogFile, false) + " " + lastUpdated.ToShortTimeString(), string.Empty, string.Empty, string.Empty, AlertSeverity.Antivirus);
                            }

                            break;

                        // Init_Error and Library_Not_Found share one failure toast that names the
                        // status; AV_Already_Off and Turn_Off_Error do the same for turning off.
                        case AVM_Status_Code.Init_Error:
                        case AVM_Status_Code.Library_Not_Found:
                            ToastNotification("Antivirus", $"Enabling protection failed: {status}. Re-install the application or contact support.", string.Empty, string.Empty, string.Empty, AlertSeverity.Antivirus);

                            break;

                        case AVM_Status_Code.Turn_Off_Success:
                            ToastNotification("Antivirus", "Protection disabled at " + Universal.LeftOf(lastUpdated.ToLongDateString(), ", ", Global.LogFile, false) + " " + lastUpdated.ToShortTimeString(), string.Empty, string.Empty, string.Empty, AlertSeverity.Antivirus);

                            break;

                        case AVM_Status_Code.AV_Already_Off:
                        case AVM_Status_Code.Turn_Off_Error:
                            ToastNotification("Antivirus", $"Disabling protection failed: {status}. Re-install the application or contact support.", string.Empty, string.Empty, string.Empty, AlertSeverity.Antivirus);

                            break;
                        // Any other status, such as Unknown_Error, gets a generic toast that does
                        // not name the status.
                        default:
                            ToastNotification("Antivirus", "Enabling/disabling protection failed. Re-install the application or contact support.", string.Empty, string.Empty, string.Empty, AlertSeverity.Antivirus);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true);
            }
        }
        #endregion   
        #endregion
    }
}
