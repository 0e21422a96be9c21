/*
 * Handles clicks on entries in the alert list and the antivirus debug menu items of the UI
 * control. A click on an alert or threat works out an icon and two button labels from the alert's
 * severity and its FileOrURL. It then shows either the antivirus dialog or the main dialog, and
 * maps the chosen button to opening a URL, showing the antivirus dialog, or removing the alert
 * from p_Alerts. Each removal is followed by UpdateAlerts so the list on screen matches p_Alerts.
 * Each menu handler sends one command through p_Communicator on a worker task and reads an
 * AVM_Status_Code from the reply. It logs the result and reports it as a toast through
 * debug_Add_AV_Alert.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using RensaRix.Shared;
using SolnoTia.Backend;
using IO = System.IO;
using Frontend = SolnoTia.Frontend;
using System.Threading.Tasks;
using RensaRix.Shared.AV;
using Newtonsoft.Json;
using RensaRix.Shared.VPN;
using System.Windows.Forms;

namespace SolnoTia.Frontend
{
    public partial class UI : VirtualUserControl
    {
        #region Events

        /// <summary>
        /// Click handler for an alert entry; the sender must be the VirtualAlert itself, otherwise
        /// nothing happens. Because it is async void, the caller gets control back at the first
        /// await, and any exception is caught and logged here rather than passed on.
        /// </summary>
        private async void AlertClicked(object sender, EventArgs e)
        {
            try
            {
                // A sender of any other type yields null through the as-cast and skips the whole
                // body without an error.
                VirtualAlert alert = sender as VirtualAlert;
                // Stays 0 unless a dialog returns a value; only 1 and 2 are acted on below, so any
                // other result leaves the alert untouched.
                int userChoice = 0;

                if (alert != null)
                {
                    string title = alert.Title;
                    string message = alert.Description;
                    // The button labels are decided further down from FileOrURL; button2 keeps
                    // "Dismiss" unless the alert points to neither a file nor an http address.
                    string button1 = String.Empty;
                    string button2 = "Dismiss";
                    IconTypes iconType = IconTypes.Information;

                    #region Color-code

                    // Maps severity to the dialog icon: Low and Warning both use Exclamation, and
                    // a severity with no case here keeps the Information default.
                    switch (alert.Severity)
                    {
                        case AlertSeverity.Low:
                            iconType = IconTypes.Exclamation;
                            break;
                        case AlertSeverity.High:
                            iconType = IconTypes.Error;
                            break;
                        case AlertSeverity.Application:
                            iconType = IconTypes.AppLogo;
                            break;
                        case AlertSeverity.Information:
                            iconType = IconTypes.Information;
                            break;
                        case AlertSeverity.Warning:
                            iconType = IconTypes.Exclamation;
                            break;
                        case AlertSeverity.Antivirus:
                            iconType = IconTypes.Antivirus;
                            break;
                    }

                    #endregion

                    // Titles longer than 30 characters are replaced by a fixed application name,
                    // and the original title is moved in front of the description. For example, a
                    // 40-character title T with description D shows the message "T. D".
                    if (title.Length > 30)
                    {
                        title = "RensaRix";
                        message = alert.Title + ". " + alert.Description;
                    }

                    // A null FileOrURL makes StartsWith below throw, so the method ends in the
                    // catch and logs. This http test is case-sensitive, unlike the lowercased test
                    // in AlertButtonClicked.
                    if (IO.File.Exists(alert.FileOrURL))
                    {
                        // An existing local file such as "C:\x\help.txt" gets "Get help"; choosing
                        // it calls AlertButtonClicked, which opens the antivirus dialog because
                        // the path contains ":\".
                        button1 = "Get help";
                    }
                    else if (alert.FileOrURL.StartsWith("http"))
                    {
                        button1 = "Learn more";
                    }
                    else
                    {
                        // With no file or URL, the first button reads "Dismiss" and removes the
                        // alert through AlertButtonClicked's last branch. The second button reads
                        // "Keep" and leaves the alert in the list.
                        button1 = "Dismiss";
                        button2 = "Keep";
                    }

                    // Before a dialog opens, the control is scrolled back to the origin by
                    // assigning an empty Point to AutoScrollPosition, and its bounds are
                    // refreshed. Both steps are bracketed by LockWindow(this) and
                    // LockWindow(null).
                    Global.LockWindow(this);
                    AutoScrollPosition = new Point();
                    UpdateBounds();
                    Global.LockWindow(null);
                    p_CategoryPanel.Invalidate(false, true);  // remove the cut off from bottom

                    // Low and High severity alerts go to the antivirus dialog instead of the main
                    // dialog. The labels and icon worked out above are not used on this path.
                    if (alert.Severity.Equals(AlertSeverity.Low) || alert.Severity.Equals(AlertSeverity.High))
                    {
                        // The method returns right after this dialog closes, so its result never
                        // reaches the button handling below and the alert is neither removed nor
                        // refreshed here.
                        userChoice = await p_AntivirusDialog.Show(alert);
                        return;
                    }
                    else
                    {
                        // The main dialog gets the message, title, icon and both labels; the empty
                        // string and the three true flags are passed the same way in
                        // ThreatClicked.
                        userChoice = await p_MainDialog.Show(message, title, iconType, button1, button2, String.Empty, true, true, true);
                    }

                    // A result of 1 is treated as the first button, whatever its label was.
                    if (userChoice == 1)
                    {
                        // AlertButtonClicked is async void, so this call cannot be awaited and
                        // runs on its own; this method continues at once without waiting for it.
                        this.AlertButtonClicked(alert, e);
                    }
                    else if (userChoice == 2)
                    {
                        // A result of 2 is matched by the label text, so these strings must stay
                        // equal to the ones assigned above.
                        if (button2.Equals("Dismiss"))
                        {
                            // The alert is removed from p_Alerts before UpdateAlerts so the
                            // refreshed list no longer shows it.
                            p_Alerts.Remove(alert);
                            UpdateAlerts();
                        }
                        else if (button2.Equals("Keep"))
                        {
                            return;
                        }
                    }


                }
            }
            catch (Exception ex)
            {
                // Every failure in this handler, including a null FileOrURL or a dialog error, is
                // logged under this control's type and then dropped.
                Global.LogEvent(GetType(), ex);
            }
        }

        /// <summary>
        /// Carries out the first-button action of an alert, chosen by the form of FileOrURL. Web
        /// addresses are opened and removed, paths with a drive separator open the antivirus dialog
        /// and keep the alert, and anything else is removed.
        /// </summary>
        private async void AlertButtonClicked(object sender, EventArgs e)
        {
            try
            {
                VirtualAlert alert = sender as VirtualAlert;

                if (alert != null)
                {
                    if (alert.FileOrURL.ToLower().StartsWith("http"))
                    {
                        // The address is passed to Process.Start before the removal. If the start
                        // throws, the catch logs it and the alert stays in the list.
                        Process.Start(alert.FileOrURL);
                        p_Alerts.Remove(alert);
                        UpdateAlerts();

                    }
                    else if (alert.FileOrURL.ToLower().Contains(":\\"))
                    {
                        // A path containing ":\" such as "D:\files\a.exe" only opens the antivirus
                        // dialog; the alert is not removed on this path.
                        await p_AntivirusDialog.Show(alert);
                    }
                    else
                    {
                        // An empty FileOrURL or any other text reaches this branch, which removes
                        // the alert and refreshes the list.
                        p_Alerts.Remove(alert);
                        UpdateAlerts();
                    }
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        /// <summary>
        /// Handles a click on a threat entry with the same steps as AlertClicked: same icon
        /// mapping, label rules, dialog choice and result handling. A first-button choice is sent
        /// to AlertButtonClicked, not ThreatButtonClicked.
        /// </summary>
        private async void ThreatClicked(object sender, EventArgs e)
        {
            try
            {
                VirtualAlert alert = sender as VirtualAlert;
                int userChoice = 0;

                if (alert != null)
                {
                    string title = alert.Title;
                    string message = alert.Description;
                    string button1 = String.Empty;
                    string button2 = "Dismiss";
                    IconTypes iconType = IconTypes.Information;

                    #region Color-code

                    // Same mapping as AlertClicked: Low and Warning give Exclamation, and an
                    // unlisted severity keeps Information.
                    switch (alert.Severity)
                    {
                        case AlertSeverity.Low:
                            iconType = IconTypes.Exclamation;
                            break;
                        case AlertSeverity.High:
                            iconType = IconTypes.Error;
                            break;
                        case AlertSeverity.Application:
                            iconType = IconTypes.AppLogo;
                            break;
                        case AlertSeverity.Information:
                            iconType = IconTypes.Information;
                            break;
                        case AlertSeverity.Warning:
                            iconType = IconTypes.Exclamation;
                            break;
                        case AlertSeverity.Antivirus:
                            iconType = IconTypes.Antivirus;
                            break;
                    }

                    #endregion

                    // Titles over 30 characters are folded into the message in the same way as in
                    // AlertClicked.
                    if (title.Length > 30)
                    {
                        title = "RensaRix";
                        message = alert.Title + ". " + alert.Description;
                    }

                    // Label choice matches AlertClicked, including the case-sensitive http test
                    // and the exception that a null FileOrURL raises.
                    if (IO.File.Exists(alert.FileOrURL))
                    {
                        button1 = "Get help";
                    }
                    else if (alert.FileOrURL.StartsWith("http"))
                    {
                        button1 = "Learn more";
                    }
                    else
                    {
                        button1 = "Dismiss";
                        button2 = "Keep";
                    }

                    // Same scroll reset and bounds refresh as in AlertClicked, bracketed by
                    // LockWindow(this) and LockWindow(null).
                    Global.LockWindow(this);
                    AutoScrollPosition = new Point();
                    UpdateBounds();
                    Global.LockWindow(null);
                    p_CategoryPanel.Invalidate(false, true);  // remove the cut off from bottom

                    // Low and High severity threats show only the antivirus dialog and return, so
                    // they are never removed by this handler.
                    if (alert.Severity.Equals(AlertSeverity.Low) || alert.Severity.Equals(AlertSeverity.High))
                    {
                        userChoice = await p_AntivirusDialog.Show(alert);
                        return;
                    }
                    else
                    {
                        userChoice = await p_MainDialog.Show(message, title, iconType, button1, button2, String.Empty, true, true, true);
                    }

                    // 1 runs the first-button action through AlertButtonClicked; 2 either removes
                    // the threat or keeps it, depending on the second label.
                    if (userChoice == 1)
                    {
                        this.AlertButtonClicked(alert, e);
                    }
                    else if (userChoice == 2)
                    {
                        // This label comparison must match the strings assigned in the label rules
                        // above.
                        if (button2.Equals("Dismiss"))
                        {
                            p_Alerts.Remove(alert);
                            UpdateAlerts();
                        }
                        else if (button2.Equals("Keep"))
                        {
                            return;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        /// <summary>
        /// First-button action for threats. Paths containing ":\" open the antivirus dialog and
        /// other non-web text removes the entry; values starting with http in any case match
        /// neither branch, so nothing happens for them.
        /// </summary>
        private async void ThreatButtonClicked(object sender, EventArgs e)
        {
            try
            {
                VirtualAlert alert = sender as VirtualAlert;

                if (alert != null)
                {
                    if (!alert.FileOrURL.ToLower().StartsWith("http"))
                    {
                        if (alert.FileOrURL.ToLower().Contains(":\\"))
                        {
                            await p_AntivirusDialog.Show(alert);
                        }
                        else
                        {
                            // Removal is followed by UpdateAlerts so the list shows the change.
                            p_Alerts.Remove(alert);
                            UpdateAlerts();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        #endregion

        /// <summary>
        /// Raises a toast titled "Settings Message" with the given description and severity. The
        /// three empty strings are passed in the same positions by the VPN and antivirus variants.
        /// </summary>
        private void debug_Add_Settings_Alert(string description, AlertSeverity severity)
        {
            ToastNotification("Settings Message", description, String.Empty, String.Empty, String.Empty, severity);
        }

        /// <summary>
        /// Same as the settings variant, but titled "VPN Message".
        /// </summary>
        private void debug_Add_VPN_Alert(string description, AlertSeverity severity)
        {
            ToastNotification("VPN Message", description, String.Empty, String.Empty, String.Empty, severity);
        }

        /// <summary>
        /// Every antivirus menu handler below reports through this method, always with
        /// AlertSeverity.Antivirus, and calls it from inside its worker task.
        /// </summary>
        private void debug_Add_AV_Alert(string description, AlertSeverity severity)
        {
            ToastNotification("Antivirus Message", description, String.Empty, String.Empty, String.Empty, severity);
        }

        #region Antivirus menu

        /// <summary>
        /// Sends InitializeAV on a worker task so the blocking .Result wait does not hold the UI
        /// thread. The click returns as soon as the task is queued.
        /// </summary>
        private void p_MenuAVOn_Click(object sender, EventArgs e)
        {
            try
            {
                Task.Run(() =>
                {
                    // The payload is the JSON boolean false unless the plan label reads exactly
                    // "One", compared case-sensitively; in that case true is sent.
                    string payload = JsonConvert.SerializeObject(false);

                    if (p_LabelPlan3.Text.Equals("One"))
                    {
                        payload = JsonConvert.SerializeObject(true);
                    }

                    // .Result blocks this worker thread until SendCommand completes. The expected
                    // response ID and the 100 argument are the same in every handler in this
                    // region.
                    var response = p_Communicator.SendCommand(CommandIDs.InitializeAV, ResponseIDs.Standby_SuccessFail, payload, 100).Result;

                    // A null response counts as a failed send: it is logged, a toast is raised,
                    // and parsing is skipped.
                    if (response == null)
                    {
                        Global.LogEvent(GetType(), "InitializeAV command failed, something went wrong", false, false, false, "p_MenuAVOn_Click", false);
                        debug_Add_AV_Alert("Initialization failed", AlertSeverity.Antivirus);
                        return;
                    }

                    // The status is read from response.Info before the response ID is checked, so
                    // the success toast and the failure toast both carry a status. If Info does
                    // not deserialize into this shape, the exception is thrown inside the task and
                    // never reaches the catch below.
                    AVM_Status_Code status = JsonConvert.DeserializeObject<ServiceResponse<AVM_Status_Code, string>>(response.Info).Status;

                    // Only Response1 counts as success; every other response ID takes the failure
                    // branch.
                    if (response.ResponseID.Equals(ResponseIDs.Response1))
                    {
                        Global.LogEvent(GetType(), String.Format("AV Initialized successfully: {0}", status), false, false, false, "p_MenuAVOn_Click", false);
                        debug_Add_AV_Alert(String.Format("{0}", status), AlertSeverity.Antivirus);
                    }
                    else
                    {
                        Global.LogEvent(GetType(), String.Format("Unable to initialize AV: {0}", status), false, false, false, "p_MenuAVOn_Click", false);
                        debug_Add_AV_Alert(String.Format("AV initialization failed with code {0}", status), AlertSeverity.Antivirus);
                    }
                });
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        /// <summary>
        /// Sends TurnOffAV with a JSON false payload, following the same worker-task, null-check
        /// and status-parse steps as the AV on handler.
        /// </summary>
        private void p_MenuAVOff_Click(object sender, EventArgs e)
        {
            try
            {
                Task.Run(() =>
                {
                    // The payload is always false here, with no label check.
                    string payload = JsonConvert.SerializeObject(false);

                    var response = p_Communicator.SendCommand(CommandIDs.TurnOffAV, ResponseIDs.Standby_SuccessFail, payload, 100).Result;

                    if (response == null)
                    {
                        Global.LogEvent(GetType(), "TurnOffAV command failed, something went wrong", false, false, false, "p_MenuAVOff_Click", false);
                        debug_Add_AV_Alert("Initialization failed", AlertSeverity.Antivirus);
                        return;
                    }

                    // The status is parsed before the ID check, so both branches below can include
                    // it.
                    AVM_Status_Code status = JsonConvert.DeserializeObject<ServiceResponse<AVM_Status_Code, string>>(response.Info).Status;

                    // The success log writes the raw Info text, while the toast shows only the
                    // parsed status.
                    if (response.ResponseID.Equals(ResponseIDs.Response1))
                    {
                        Global.LogEvent(GetType(), "Turned off AV successfully: " + response.Info, false, false, false, "p_MenuAVOff_Click", false);
                        debug_Add_AV_Alert(String.Format("Turned off AV successfully {0}", status), AlertSeverity.Antivirus);
                    }
                    else
                    {
                        Global.LogEvent(GetType(), String.Format("Unable to turn off AV: {0}", status), false, false, false, "p_MenuAVOff_Click", false);
                        debug_Add_AV_Alert(String.Format("Unable to turn off AV {0}", status), AlertSeverity.Antivirus);
                    }
                });
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        /// <summary>
        /// Sends TurnOnCloudProtection with an empty payload, using the same null handling, status
        /// parsing and Response1 test as the other menu handlers.
        /// </summary>
        private void p_MenuTurnOnCloud_Click(object sender, EventArgs e)
        {
            try
            {
                Task.Run(() =>
                {
                    string payload = String.Empty;

                    // The empty payload is sent as is; whatever handles the command must accept
                    // it.
                    var response = p_Communicator.SendCommand(CommandIDs.TurnOnCloudProtection, ResponseIDs.Standby_SuccessFail, payload, 100).Result;

                    if (response == null)
                    {
                        Global.LogEvent(GetType(), "TurnOnCloudProtection command failed, something went wrong", false, false, false, "p_MenuTurnOnCloud_Click", false);
                        debug_Add_AV_Alert("TurnOnCloudProtection command failed", AlertSeverity.Antivirus);
                        return;
                    }

                    // Both outcomes below include this status in their log line and toast.
                    AVM_Status_Code status = JsonConvert.DeserializeObject<ServiceResponse<AVM_Status_Code, string>>(response.Info).Status;

                    if (response.ResponseID.Equals(ResponseIDs.Response1))
                    {
                        Global.LogEvent(GetType(), String.Format("Cloud protection turned on successfully: {0}", status), false, false, false, "p_MenuTurnOnCloud_Click", false);
                        debug_Add_AV_Alert(String.Format("Cloud protection turned on successfully {0}", status), AlertSeverity.Antivirus);
                    }
                    else
                    {
                        Global.LogEvent(GetType(), String.Format("Unable to turn on cloud protection: {0}", status), false, false, false, "p_MenuTurnOnCloud_Click", false);
                        debug_Add_AV_Alert(String.Format("Unable to turn on cloud protection {0}", status), AlertSeverity.Antivirus);
                    }
                });
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        /// <summary>
        /// Mirror of the cloud-on handler that sends TurnOffCloudProtection with an empty payload.
        /// </summary>
        private void p_MenuTurnOffCloud_Click(object sender, EventArgs e)
        {
            try
            {
                Task.Run(() =>
                {
                    // No arguments are sent for this command.
                    string payload = String.Empty;

                    var response = p_Communicator.SendCommand(CommandIDs.TurnOffCloudProtection, ResponseIDs.Standby_SuccessFail, payload, 100).Result;

                    if (response == null)
                    {
                        Global.LogEvent(GetType(), "TurnOffCloudProtection command failed, something went wrong", false, false, false, "p_MenuTurnOffCloud_Click", false);
                        debug_Add_AV_Alert("TurnOffCloudProtection command failed", AlertSeverity.Antivirus);
                        return;
                    }

                    AVM_Status_Code status = JsonConvert.DeserializeObject<ServiceResponse<AVM_Status_Code, string>>(response.Info).Status;

                    if (response.ResponseID.Equals(ResponseIDs.Response1))
                    {
                        Global.LogEvent(GetType(), String.Format("Cloud protection turned off successfully: {0}", status), false, false, false, "p_MenuTurnOffCloud_Click", false);
                        debug_Add_AV_Alert(String.Format("Cloud protection turned off successfully {0}", status), AlertSeverity.Antivirus);
                    }
                    else
                    {
                        Global.LogEvent(GetType(), String.Format("Unable to turn off cloud protection: {0}", status), false, false, false, "p_MenuTurnOffCloud_Click", false);
                        debug_Add_AV_Alert(String.Format("Unable to turn off cloud protection {0}", status), AlertSeverity.Antivirus);
                    }
                });
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        /// <summary>
        /// Requests KSN info with an empty payload and turns the returned status into a more
        /// specific toast message.
        /// </summary>
        private void p_MenuRequestKSNInfo_Click(object sender, EventArgs e)
        {
            try
            {
                Task.Run(() =>
                {
                    string payload = String.Empty;

                    var response = p_Communicator.SendCommand(CommandIDs.GetKSNInfo, ResponseIDs.Standby_SuccessFail, payload, 100).Result;

                    if (response == null)
                    {
                        Global.LogEvent(GetType(), "GetKSNInfo command failed, something went wrong", false, false, false, "p_MenuRequestKSNInfo_Click", false);
                        debug_Add_AV_Alert("GetKSNInfo command failed", AlertSeverity.Antivirus);
                        return;
                    }

                    AVM_Status_Code status = JsonConvert.DeserializeObject<ServiceResponse<AVM_Status_Code, string>>(response.Info).Status;

                    // Under a Response1 reply, three statuses are told apart: KSN_Info_Success,
                    // KSN_Off_No_Info, and any other code, which gets a "should not happen" note.
                    if (response.ResponseID.Equals(ResponseIDs.Response1))
                    {
                        Global.LogEvent(GetType(), String.Format("KSN Info requested successfully: {0}", status), false, false, false, "p_MenuRequestKSNInfo_Click", false);

                        // The status codes are compared directly, so a new code on a successful
                        // reply falls to the last else.
                        if (status == AVM_Status_Code.KSN_Info_Success)
                        {
                            debug_Add_AV_Alert(String.Format("KSN Info requested successfully {0}", status), AlertSeverity.Antivirus);
                        }
                        else if (status == AVM_Status_Code.KSN_Off_No_Info)
                        {
                            debug_Add_AV_Alert(String.Format("KSN is OFF {0}", status), AlertSeverity.Antivirus);
                        }
                        else
                        {
                            debug_Add_AV_Alert(String.Format("KSN Info requested successfully {0} (should not happen)", status), AlertSeverity.Antivirus);
                        }
                    }
                    else
                    {
                        Global.LogEvent(GetType(), String.Format("Unable to request KSN Info: {0}", status), false, false, false, "p_MenuRequestKSNInfo_Click", false);

                        // On a failed reply, KSN_Info_Too_Frequent_Calls gets a message asking the
                        // user to wait before a new request; every other code gets a generic
                        // failure message.
                        if (status == AVM_Status_Code.KSN_Info_Too_Frequent_Calls)
                        {
                            debug_Add_AV_Alert(String.Format("Wait 5 minutes before a new request {0}", status), AlertSeverity.Antivirus);
                        }
                        else
                        {
                            debug_Add_AV_Alert(String.Format("Unabled to request KSN Info, {0}", status), AlertSeverity.Antivirus);
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        private void p_MenuSetKSNSettings_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Sends SetProxySettings with a fixed JSON object holding host, port, login fields and
        /// method. The same text is sent on every click.
        /// </summary>
        private void p_MenuSetProxySettings_Click(object sender, EventArgs e)
        {
            try
            {
                // The payload is built on the UI thread and captured by the lambda, so the worker
                // task sends exactly this string.
                string payload = "{ \"proxy_host\":\"localhost\",\"proxy_port\":23230,\"proxy_username\":\"proxyuser\",\"proxy_password\":\"<proxy-password>\",\"proxy_method\":0}";

                // As in the other handlers, the send and the wait happen off the UI thread.
                Task.Run(() =>
                {
                    var response = p_Communicator.SendCommand(CommandIDs.SetProxySettings, ResponseIDs.Standby_SuccessFail, payload, 100).Result;

                    if (response == null)
                    {
                        Global.LogEvent(GetType(), "SetProxySettings command failed, something went wrong", false, false, false, "p_MenuSetProxySettings_Click", false);
                        debug_Add_AV_Alert("SetProxySettings command failed", AlertSeverity.Antivirus);
                        return;
                    }

                    AVM_Status_Code status = JsonConvert.DeserializeObject<ServiceResponse<AVM_Status_Code, string>>(response.Info).Status;

                    if (response.ResponseID.Equals(ResponseIDs.Response1))
                    {
                        Global.LogEvent(GetType(), String.Format("Set proxy settings successfully: {0}", status), false, false, false, "p_MenuSetProxySettings_Click", false);
                        debug_Add_AV_Alert(String.Format("Set proxy settings successfully {0}", status), AlertSeverity.Antivirus);
                    }
                    else
                    {
                        Global.LogEvent(GetType(), String.Format("Unable to set proxy settings: {0}", status), false, false, false, "p_MenuSetProxySettings_Click", false);
                        debug_Add_AV_Alert(String.Format("Unable to set proxy settings {0}", status), AlertSeverity.Antivirus);
                    }
                });
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        /// <summary>
        /// Sends SetAutomaticHandlingMode with an empty payload and reports the parsed status.
        /// </summary>
        private void p_MenuAutomaticHandling_Click(object sender, EventArgs e)
        {
            try
            {
                Task.Run(() =>
                {
                    // This command takes no arguments.
                    string payload = String.Empty;

                    var response = p_Communicator.SendCommand(CommandIDs.SetAutomaticHandlingMode, ResponseIDs.Standby_SuccessFail, payload, 100).Result;

                    if (response == null)
                    {
                        Global.LogEvent(GetType(), "SetAutomaticHandlingMode command failed, something went wrong", false, false, false, "p_MenuAutomaticHandling_Click", false);
                        debug_Add_AV_Alert("SetAutomaticHandlingMode command failed", AlertSeverity.Antivirus);
                        return;
                    }

                    AVM_Status_Code status = JsonConvert.DeserializeObject<ServiceResponse<AVM_Status_Code, string>>(response.Info).Status;

                    if (response.ResponseID.Equals(ResponseIDs.Response1))
                    {
                        Global.LogEvent(GetType(), String.Format("Automatic handling mode turned on successfully: {0}", status), false, false, false, "p_MenuAutomaticHandling_Click", false);
                        debug_Add_AV_Alert(String.Format("Automatic handling mode turned on successfully {0}", status), AlertSeverity.Antivirus);
                    }
                    else
                    {
                        Global.LogEvent(GetType(), String.Format("Unable to turn on automatic handling mode: {0}", status), false, false, false, "p_MenuAutomaticHandling_Click", false);
                        debug_Add_AV_Alert(String.Format("Unable to turn on automatic handling mode {0}", status), AlertSeverity.Antivirus);
                    }
                });
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        /// <summary>
        /// Sends SetManualHandlingMode with an empty payload, following the automatic-mode handler
        /// step for step.
        /// </summary>
        private void p_MenuManualHandling_Click(object sender, EventArgs e)
        {
            try
            {
                Task.Run(() =>
                {
                    string payload = String.Empty;

                    var response = p_Communicator.SendCommand(CommandIDs.SetManualHandlingMode, ResponseIDs.Standby_SuccessFail, payload, 100).Result;

                    if (response == null)
                    {
                        Global.LogEvent(GetType(), "SetManualHandlingMode command failed, something went wrong", false, false, false, "p_MenuManualHandling_Click", false);
                        debug_Add_AV_Alert("SetManualHandlingMode command failed", AlertSeverity.Antivirus);
                        return;
                    }

                    AVM_Status_Code status = JsonConvert.DeserializeObject<ServiceResponse<AVM_Status_Code, string>>(response.Info).Status;

                    if (response.ResponseID.Equals(ResponseIDs.Response1))
                    {
                        // Both log lines in this handler write the raw Info text; the toasts show
                        // the parsed status.
                        Global.LogEvent(GetType(), "Manual handling mode turned on successfully: " + response.Info, false, false, false, "p_MenuManualHandling_Click", false);
                        debug_Add_AV_Alert(String.Format("Manual handling mode turned on successfully {0}", status), AlertSeverity.Antivirus);
                    }
                    else
                    {
                        Global.LogEvent(GetType(), "Unable to turn on manual handling mode: " + response.Info, false, false, false, "p_MenuManualHandling_Click", false);
                        debug_Add_AV_Alert(String.Format("Unable to turn on manual handling mode {0}", status), AlertSeverity.Antivirus);
                    }
                });
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        /// <summary>
        /// Sends ChangeProtectionTier with the Light tier serialized as the payload and reports the
        /// status the service returns.
        /// </summary>
        private void p_MenuAVProtectionTierLight_Click(object sender, EventArgs e)
        {
            try
            {
                Task.Run(() =>
                {
                    // The tier is kept in a local so the toast can show it through String.Format,
                    // which uses the enum's ToString.
                    AntivirusProtectionTier tier = AntivirusProtectionTier.Light;
                    // The payload is Json.NET's serialized form of the enum value; the success log
                    // shows this text, while the toasts show the tier itself.
                    string payload = JsonConvert.SerializeObject(tier);

                    var response = p_Communicator.SendCommand(CommandIDs.ChangeProtectionTier, ResponseIDs.Standby_SuccessFail, payload, 100).Result;

                    if (response == null)
                    {
                        Global.LogEvent(GetType(), "ChangeProtectionTier command failed, something went wrong", false, false, false, "p_MenuAVProtectionTierLight_Click", false);
                        debug_Add_AV_Alert("ChangeProtectionTier command failed", AlertSeverity.Antivirus);
                        return;
                    }

                    AVM_Status_Code status = JsonConvert.DeserializeObject<ServiceResponse<AVM_Status_Code, string>>(response.Info).Status;

                    if (response.ResponseID.Equals(ResponseIDs.Response1))
                    {
                        // The log line records the serialized payload and the status code; the
                        // toast on the next line names the tier.
                        Global.LogEvent(GetType(), String.Format("AntiVirus Protection Tier changed successfully to {0} with code {1}", payload, status), false, false, false, "p_MenuAVProtectionTierLight_Click", false);
                        debug_Add_AV_Alert(String.Format("Protection tier changed to {0} with code {1}", tier, status), AlertSeverity.Antivirus);
                    }
                    else
                    {
                        Global.LogEvent(GetType(), String.Format("Unable to change antivirus protection tier: {0}", status), false, false, false, "p_MenuAVProtectionTierLight_Click", false);
                        debug_Add_AV_Alert(String.Format("Protection tier failed to change to {0} with code {1}", tier, status), AlertSeverity.Antivirus);
                    }
                });
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        /// <summary>
        /// Same as the Light handler but with the Balanced tier; only the tier value and the
        /// failure log text differ.
        /// </summary>
        private void p_MenuAVProtectionTierBalanced_Click(object sender, EventArgs e)
        {
            try
            {
                Task.Run(() =>
                {
                    AntivirusProtectionTier tier = AntivirusProtectionTier.Balanced;
                    string payload = JsonConvert.SerializeObject(tier);

                    var response = p_Communicator.SendCommand(CommandIDs.ChangeProtectionTier, ResponseIDs.Standby_SuccessFail, payload, 100).Result;

                    if (response == null)
                    {
                        Global.LogEvent(GetType(), "ChangeProtectionTier command failed, something went wrong", false, false, false, "p_MenuAVProtectionTierBalanced_Click", false);
                        debug_Add_AV_Alert("ChangeProtectionTier command failed", AlertSeverity.Antivirus);
                        return;
                    }

                    AVM_Status_Code status = JsonConvert.DeserializeObject<ServiceResponse<AVM_Status_Code, string>>(response.Info).Status;

                    if (response.ResponseID.Equals(ResponseIDs.Response1))
                    {
                        // The log records the serialized Balanced value next to the returned
                        // status.
                        Global.LogEvent(GetType(), String.Format("AntiVirus Protection Tier changed successfully to {0} with code {1}", payload, status), false, false, false, "p_MenuAVProtectionTierBalanced_Click", false);
                        debug_Add_AV_Alert(String.Format("Protection tier changed to {0} with code {1}", tier, status), AlertSeverity.Antivirus);
                    }
                    else
                    {
                        // The failure log writes the raw Info text, while the toast on the next
                        // line shows the tier and the parsed status.
                        Global.LogEvent(GetType(), "Unable to change antivirus protection tier: " + response.Info, false, false, false, "p_MenuAVProtectionTierBalanced_Click", false);
                        debug_Add_AV_Alert(String.Format("Protection tier failed to change to {0} with code {1}", tier, status), AlertSeverity.Antivirus);
                    }
                });
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        #endregion
    }
}
