/*
 * Handles each Shared.Command that arrives, in one async method that switches on the command ID
 * and replies through p_Communicator.SendResponse. Most cases follow the same steps: deserialize
 * the JSON in command.Info, log it, send a reply, then update the UI on the control's thread. The
 * VPN cases feed ToggleVPNCompleted, UpdateControls and the VPNConnectionState property, and share
 * p_ExitOrLogout, p_ManualDisconnect and p_SavedConnectionState with the rest of the class. The
 * antivirus cases drive p_PanelScan, taskbar progress, toasts and alerts, and carry the last bad
 * critical-areas stage in p_StatusCode from the progress reports to the completion command. Some
 * cases always reply, some only when command.ResponseRequired is set, and RealTimeProtection never
 * does.
 */
using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Win32;
using Newtonsoft.Json;
using Security = RensaRix.Shared;
using Shared = RensaRix.Shared;
using SolnoTia.Backend;
using Win = RensaRix.Shared.Win32;
using System.Collections.Generic;
using CodePack = Microsoft.WindowsAPICodePack.Taskbar;
using System.IO;

namespace SolnoTia.Frontend
{
    public partial class UI : VirtualUserControl
    {
        /// <summary>
        /// Dispatches one received command by CommandID. The per-case try blocks turn parse or
        /// processing failures into a text reply, so the sender still gets an answer. Anything
        /// thrown outside them, such as in UI updates, reaches the outer catch at the end and is
        /// only logged. A command ID not listed in the switch gets no reply and causes no UI
        /// change.
        /// </summary>
        private async Task p_Communicator_CommandReceived(Shared.Command command)
        {
            try
            {
                // response stays empty on success for most cases, so an empty string is the
                // success reply. A non-empty reply carries error text or, for some cases, the
                // payload.
                string response = string.Empty;
                Security.VPNStatus status = null;
                // state starts as the current connection state. If VPNConnectionStateChanged fails
                // to parse, the later assignment to VPNConnectionState then writes back the same
                // value.
                Security.WireGuardState.State state = p_VPNConnectionState;
                List<string> vpnIssues = new List<string>();
                // errors starts as an empty list so the catch blocks can add to it without a null
                // check.
                List<Security.ServerError> errors = new List<Security.ServerError>();

                Global.LogEvent(GetType(), $"Client received {command.CommandID}");
                switch (command.CommandID)
                {
                    // VPN
                    case Shared.CommandIDs.TurnOnVPNResponse:
                        try
                        {
                            Global.LogEvent(GetType(), $"DEBUG Client TurnOnVPN command received: {command.Info}", false, false, false, "p_Communicator_CommandReceived", !p_DebugMode);
                            // Both Connection_Success and VPN_Status_Success pass the returned
                            // status on and differ only in the log text. Any other status leaves
                            // status null and takes the server's error list, and
                            // ToggleVPNCompleted receives both.
                            Security.ServiceResponse<Security.StatusCodes, Security.VPNStatus> serviceResponse = JsonConvert.DeserializeObject<Security.ServiceResponse<Security.StatusCodes, Security.VPNStatus>>(command.Info);
                            if (serviceResponse.Status.Equals(Security.StatusCodes.Connection_Success))
                            {
                                status = serviceResponse.Data;
                                if (status.Connected)
                                {
                                    Global.LogEvent(GetType(), $"VPN connected successfully, VPNStatus: {JsonConvert.SerializeObject(status)}");
                                }
                                else
                                {
                                    Global.LogEvent(GetType(), $"VPN not connected");
                                }
                            }
                            else if (serviceResponse.Status.Equals(Security.StatusCodes.VPN_Status_Success))
                            {
                                status = serviceResponse.Data;
                                if (status.Connected)
                                {
                                    Global.LogEvent(GetType(), $"VPN already connected, VPNStatus: {JsonConvert.SerializeObject(status)}");
                                }
                                else
                                {
                                    Global.LogEvent(GetType(), $"VPN already disconnected");
                                }
                            }
                            else
                            {
                                status = null;
                                errors = serviceResponse.Errors;
                                Global.LogEvent(GetType(), $"TurnOnVPN command failed with status {serviceResponse.Status}, Errors: {errors.Count}");
                                foreach (Security.ServerError er in errors)
                                {
                                    Global.LogEvent(GetType(), $"Error status: {er.Status}, Message: {er.Message}");
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            status = null;
                            response = "Error in TurnOnVPN command: " + ex.Message;
                            errors.Add(new Security.ServerError(Security.StatusCodes.Unhandled_Exception, response));
                            Global.LogEvent(GetType(), response);
                        }
                        // The reply goes out before the UI work. A failure in StopAnimation or
                        // ToggleVPNCompleted is caught by the outer catch and cannot stop the
                        // reply from being sent.
                        p_Communicator.SendResponse(command, Shared.ResponseIDs.Response1, response);
                        // UI members are touched only on the control's thread. Invoke marshals the
                        // calls there and blocks until they finish; on that thread already, they
                        // run directly.
                        if (InvokeRequired)
                        {
                            Invoke(new Action(() =>
                            {
                                StopAnimation();
                                ToggleVPNCompleted(status, errors, false);
                            }));
                        }
                        else
                        {
                            StopAnimation();
                            ToggleVPNCompleted(status, errors, false);
                        }
                        break;
                    case Shared.CommandIDs.TurnOffVPNResponse:
                        try
                        {
                            Security.ServiceResponse<Security.StatusCodes, Security.VPNStatus> serviceResponse = JsonConvert.DeserializeObject<Security.ServiceResponse<Security.StatusCodes, Security.VPNStatus>>(command.Info);
                            // Only Disconnect_Success is examined. For any other status, status
                            // stays null and errors stays empty, and that pair is what
                            // ToggleVPNCompleted receives unless p_ExitOrLogout is 1.
                            if (serviceResponse.Status == Security.StatusCodes.Disconnect_Success)
                            {
                                status = serviceResponse.Data;
                                errors = serviceResponse.Errors;
                                // A success status with a missing or still-connected status is
                                // handled as a failure and its errors are logged. On a real
                                // disconnect the returned status is replaced by a new VPNStatus
                                // instance.
                                if (status != null && !status.Connected)
                                {
                                    Global.LogEvent(GetType(), "VPN disconnected successfully");
                                    status = new Security.VPNStatus();
                                }
                                else
                                {
                                    Global.LogEvent(GetType(), $"TurnOffVPN command failed, errors: {errors.Count}");
                                    status = null;
                                    foreach (Security.ServerError er in errors)
                                    {
                                        Global.LogEvent(GetType(), $"Error status: {er.Status}, Message: {er.Message}");
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            status = null;
                            response = "Error in TurnOffVPN command: " + ex.Message;
                            errors.Add(new Security.ServerError(Security.StatusCodes.Unhandled_Exception, response));
                            Global.LogEvent(GetType(), response);
                        }
                        p_Communicator.SendResponse(command, Shared.ResponseIDs.Response1, response);
                        // p_ExitOrLogout picks the follow-up. A value of 1 closes the hosting
                        // form, if the parent is a Form, without updating the VPN controls or
                        // resetting the flag. Any other value updates the UI, passes whether the
                        // value was 2, and resets it to 0 so the next disconnect is handled as a
                        // plain one.
                        if (p_ExitOrLogout == 1)
                        {
                            if (InvokeRequired)
                            {
                                Invoke(new Action(() =>
                                {
                                    if (Parent is Form form)
                                    {
                                        form.Close();
                                    }
                                }));
                            }
                            else
                            {
                                if (Parent is Form form)
                                {
                                    form.Close();
                                }
                            }
                        }
                        else
                        {
                            if (InvokeRequired)
                            {
                                Invoke(new Action(() =>
                                {
                                    StopAnimation();
                                    ToggleVPNCompleted(status, errors, p_ExitOrLogout == 2);
                                    p_ExitOrLogout = 0;
                                }));
                            }
                            else
                            {
                                StopAnimation();
                                ToggleVPNCompleted(status, errors, p_ExitOrLogout == 2);
                                p_ExitOrLogout = 0;
                            }
                        }
                        break;
                    case Shared.CommandIDs.VPNConnectionInterrupted:
                        try
                        {
                            vpnIssues = JsonConvert.DeserializeObject<List<string>>(command.Info);
                            Global.LogEvent(GetType(), $"VPN connection dropped/interrupted, applications: {vpnIssues.Count}");
                            // The drop clears p_ManualDisconnect and records Interrupted in
                            // p_SavedConnectionState. A later Connected state change checks for
                            // that value before restoring the controls.
                            p_ManualDisconnect = false;
                            p_SavedConnectionState = Security.WireGuardState.State.Interrupted;
                            // With no paths reported, no toast is shown and the reply is an empty
                            // string.
                            if (vpnIssues.Count > 0)
                            {
                                // Builds a comma-separated list of file names from the reported
                                // paths. For C:\a\x.exe and C:\b\y.exe the loop gives "x.exe,
                                // y.exe, " and the Substring drops the trailing two characters.
                                foreach (string procPath in vpnIssues)
                                {
                                    response += Path.GetFileName(procPath) + ", ";
                                }
                                if (!string.IsNullOrEmpty(response))
                                {
                                    response = response.Substring(0, response.Length - 2);
                                }
                                // The message switches to the singular only when exactly one
                                // application was closed. The toast and the reply both carry the
                                // file-name list.
                                string msg = $"App Guard closed {vpnIssues.Count} applications successfully";
                                if (vpnIssues.Count.Equals(1))
                                {
                                    msg = $"App Guard closed {vpnIssues.Count} application successfully";
                                }
                                Global.LogEvent(GetType(), $"{msg}: {response}");
                                ToastNotification($"{msg}", response, "RensaRix", $"{msg}", "", AlertSeverity.Information);
                            }
                        }
                        catch (Exception ex)
                        {
                            response = "Error in VPNConnectionInterrupted command: " + ex.Message;
                            errors.Add(new Security.ServerError(Security.StatusCodes.Unhandled_Exception, response));
                            Global.LogEvent(GetType(), response);
                        }
                        // The reply is sent before the UI reset, whether or not parsing succeeded.
                        p_Communicator.SendResponse(command, Shared.ResponseIDs.Response1, response);
                        if (InvokeRequired)
                        {
                            Invoke(new Action(() =>
                            {
                                StopAnimation();
                                UpdateControls(false, false, false, true);
                                UpdateVPNStatus(null, false, true);
                            }));
                        }
                        else
                        {
                            StopAnimation();
                            UpdateControls(false, false, false, true);
                            UpdateVPNStatus(null, false, true);
                        }
                        // After the UI update on the control's thread, the connection state
                        // property is set and the network is refreshed on the calling thread. If
                        // p_Network is still null afterwards, the no-internet handling runs.
                        VPNConnectionState = Security.WireGuardState.State.Interrupted;
                        UpdateNetwork(true, false);
                        if (p_Network == null) { NoInternetConnection(false, false); }
                        break;
                    case Shared.CommandIDs.VPNConnectionStateChanged:
                        try
                        {
                            // The log line reads p_VPNConnectionState before the property
                            // assignment at the end of this case replaces it.
                            state = JsonConvert.DeserializeObject<Security.WireGuardState.State>(command.Info);
                            Global.LogEvent(GetType(), $"VPN state changed, Current state: {p_VPNConnectionState}, New state: {state}");
                        }
                        catch (Exception ex)
                        {
                            response = "Error in VPNStateChanged command: " + ex.Message;
                            Global.LogEvent(GetType(), response);
                        }
                        p_Communicator.SendResponse(command, Shared.ResponseIDs.Response1, response);
                        // The state-specific UI work runs only when parsing succeeded, that is
                        // while response is still empty. VPNConnectionState is assigned either
                        // way.
                        if (string.IsNullOrEmpty(response))
                        {
                            switch (state)
                            {
                                case Security.WireGuardState.State.Connected:
                                    // Connected restores the controls only when the previous drop
                                    // was recorded as Interrupted. Resetting
                                    // p_SavedConnectionState to Unknown first makes this happen
                                    // once per interruption.
                                    if (p_SavedConnectionState.Equals(Security.WireGuardState.State.Interrupted))
                                    {
                                        p_SavedConnectionState = Security.WireGuardState.State.Unknown;
                                        if (InvokeRequired)
                                        {
                                            Invoke(new Action(() =>
                                            {
                                                StopAnimation();
                                                UpdateControls(p_VPNStatus.Connected, false, false, true);
                                            }));
                                        }
                                        else
                                        {
                                            StopAnimation();
                                            UpdateControls(p_VPNStatus.Connected, false, false, true);
                                        }
                                    }
                                    break;
                                // Connecting and Disconnected need no UI work here; they only
                                // reach the VPNConnectionState assignment.
                                case Security.WireGuardState.State.Connecting:
                                    break;
                                case Security.WireGuardState.State.Disconnected:
                                    break;
                                case Security.WireGuardState.State.Disconnecting:
                                    // A Disconnecting state while p_ManualDisconnect is false
                                    // starts the animation and updates the controls with the
                                    // second argument true. When p_ManualDisconnect is true, this
                                    // case does nothing.
                                    if (!p_ManualDisconnect)
                                    {
                                        if (InvokeRequired)
                                        {
                                            Invoke(new Action(() =>
                                            {
                                                StartAnimation(true);
                                                UpdateControls(p_VPNStatus.Connected, true, false, true);
                                            }));
                                        }
                                        else
                                        {
                                            StartAnimation(true);
                                            UpdateControls(p_VPNStatus.Connected, true, false, true);
                                        }
                                    }
                                    break;
                            }
                        }
                        VPNConnectionState = state;
                        break;
                    case Shared.CommandIDs.FatalError:
                        try
                        {
                            Global.LogEvent(GetType(), "Fatal error occurred");
                            // Handle is read only while the control is not disposed, because
                            // reading Handle on a disposed control throws. The payload goes to
                            // this control's own window as a WM_USER message with wParam 400, and
                            // the reply echoes the payload back.
                            if (!IsDisposed)
                            {
                                Win.SendMessage(Handle, Win.UI.WM_USER, new IntPtr(400), command.Info);
                            }
                            response = command.Info;
                        }
                        catch (Exception ex)
                        {
                            response = "Error in FatalError command: " + ex.Message;
                            Global.LogEvent(GetType(), response);
                        }
                        p_Communicator.SendResponse(command, Shared.ResponseIDs.Response1, response);
                        break;
                    case Shared.CommandIDs.UserFeedback:
                        try
                        {
                            Global.LogEvent(GetType(), "User feedback received");
                            if (!IsDisposed)
                            {
                                // Same path as FatalError, but with wParam 401.
                                Win.SendMessage(Handle, Win.UI.WM_USER, new IntPtr(401), command.Info);
                            }
                            response = command.Info;
                        }
                        catch (Exception ex)
                        {
                            response = "Error in UserFeedback command: " + ex.Message;
                            Global.LogEvent(GetType(), response);
                        }
                        p_Communicator.SendResponse(command, Shared.ResponseIDs.Response1, response);
                        break;
                    // RTP
                    case Shared.CommandIDs.RealTimeProtection:
                        // Real-time protection notices are logged and shown as a toast; this
                        // command gets no reply.
                        Global.LogEvent(GetType(), command.Info);
                        ToastNotification("Real-Time Protection", command.Info, "RensaRix", command.Info, "", AlertSeverity.Information);
                        break;
                    // AV
                    case Shared.CommandIDs.RequestAction:
                        try
                        {
                            Security.AV.ActionRequest action = JsonConvert.DeserializeObject<Security.AV.ActionRequest>(command.Info);
                            // The last entry of possible_responses is always chosen and sent back
                            // as JSON. With an empty list, Last is null, so reading Value throws
                            // and the catch sends error text instead.
                            LinkedList<Security.AV.DetectionEventResponse> actions = action.possible_responses;
                            Global.LogEvent(GetType(), $"Received a request to chose an action, going with the last/default option: {actions.Last.Value}");
                            response = JsonConvert.SerializeObject(actions.Last.Value);
                        }
                        catch (Exception ex)
                        {
                            response = "Error in RequestAction Command: " + ex.Message;
                            Global.LogEvent(GetType(), response);
                        }
                        p_Communicator.SendResponse(command, Shared.ResponseIDs.Response1, response);
                        break;
                    // AV
                    case Shared.CommandIDs.RequestFilePassword:
                        try
                        {
                            // The reply is the fixed string in filePassword, serialized as JSON.
                            // file_name is only logged.
                            Security.AV.FilePasswordRequest action = JsonConvert.DeserializeObject<Security.AV.FilePasswordRequest>(command.Info);
                            string filePath = action.file_name;
                            string filePassword = "wrong password";
                            Global.LogEvent(GetType(), $"Received a request to give the password to the protected file {filePath}");
                            response = JsonConvert.SerializeObject(filePassword);
                        }
                        catch (Exception ex)
                        {
                            response = "Error in RequestFilePassword Command: " + ex.Message;
                            Global.LogEvent(GetType(), response);
                        }
                        p_Communicator.SendResponse(command, Shared.ResponseIDs.Response1, response);
                        break;
                    // AV
                    case Shared.CommandIDs.Inform:
                        try
                        {
                            Global.LogEvent(GetType(), $"Received an information piece from the Anti-Virus Module: {command.Info}");
                            Security.AV.Information info = JsonConvert.DeserializeObject<Security.AV.Information>(command.Info);
                            // Alert levels map to toast severities. A level not listed shows no
                            // toast but still answers "OK". The reply is sent only when the
                            // command is marked as needing one.
                            switch (info.alert_level)
                            {
                                case Security.AV.AVAlertLevel.INFORMATION:
                                    ToastNotification("Antivirus", info.message, string.Empty, string.Empty, string.Empty, AlertSeverity.Antivirus);
                                    break;
                                case Security.AV.AVAlertLevel.IMMEDIATE_ACTION_REQUIRED:
                                    ToastNotification("Antivirus", info.message, string.Empty, string.Empty, string.Empty, AlertSeverity.High);
                                    break;
                                case Security.AV.AVAlertLevel.NON_IMMEDIATE_ACTION_REQUIRED:
                                    ToastNotification("Antivirus", info.message, string.Empty, string.Empty, string.Empty, AlertSeverity.Low);
                                    break;
                            }
                            response = "OK";
                        }
                        catch (Exception ex)
                        {
                            response = "Error in FullScanCompleted command: " + ex.Message;
                            Global.LogEvent(GetType(), response);
                        }
                        if (command.ResponseRequired)
                        {
                            p_Communicator.SendResponse(command, Shared.ResponseIDs.Response1, response);
                        }
                        break;
                    // AV
                    case Shared.CommandIDs.ReportCriticalAreasScanProgress:
                        try
                        {
                            // Critical-areas progress arrives as one status code per finished
                            // stage, so the bar has three steps: boot sector (1), startup items
                            // (2) and system memory (3). Each Bad code is also stored in
                            // p_StatusCode for the completion command, and a later bad stage
                            // overwrites an earlier one.
                            Security.AV.AVM_Status_Code status_code = JsonConvert.DeserializeObject<Security.AV.AVM_Status_Code>(command.Info);
                            p_PanelScan.ProgressBar.Maximum = 3;
                            switch (status_code)
                            {
                                case Security.AV.AVM_Status_Code.Critical_Areas_Boot_Sector_Good:
                                    Global.LogEvent(GetType(), "Good boot sector. Scanning startup items...");
                                    p_PanelScan.LabelRight2.Text = "Scanning startup items...";
                                    p_PanelScan.ProgressBar.Value = 1;
                                    break;
                                case Security.AV.AVM_Status_Code.Critical_Areas_Boot_Sector_Bad:
                                    Global.LogEvent(GetType(), "Bad boot sector! Scanning startup items...");
                                    p_StatusCode = Security.AV.AVM_Status_Code.Critical_Areas_Boot_Sector_Bad;
                                    p_PanelScan.LabelRight2.Text = "Scanning startup items...";
                                    p_PanelScan.ProgressBar.Value = 1;
                                    break;
                                case Security.AV.AVM_Status_Code.Critical_Areas_Startup_Good:
                                    Global.LogEvent(GetType(), "Startup secure. Scanning system memory...");
                                    p_PanelScan.LabelRight2.Text = "Scanning system memory...";
                                    p_PanelScan.ProgressBar.Value = 2;
                                    break;
                                case Security.AV.AVM_Status_Code.Critical_Areas_Startup_Bad:
                                    Global.LogEvent(GetType(), "Startup not secure! Scanning system memory...");
                                    p_StatusCode = Security.AV.AVM_Status_Code.Critical_Areas_Startup_Bad;
                                    p_PanelScan.LabelRight2.Text = "Scanning system memory...";
                                    p_PanelScan.ProgressBar.Value = 2;
                                    break;
                                case Security.AV.AVM_Status_Code.Critical_Areas_System_Memory_Good:
                                    Global.LogEvent(GetType(), "System memory safe. Scan complete");
                                    p_PanelScan.LabelRight2.Text = "Scan complete";
                                    p_PanelScan.ProgressBar.Value = 3;
                                    break;
                                case Security.AV.AVM_Status_Code.Critical_Areas_System_Memory_Bad:
                                    Global.LogEvent(GetType(), "System memory unsafe! Scan complete");
                                    p_StatusCode = Security.AV.AVM_Status_Code.Critical_Areas_System_Memory_Bad;
                                    p_PanelScan.LabelRight2.Text = "Scan complete";
                                    p_PanelScan.ProgressBar.Value = 3;
                                    break;
                            }
                            // The counter and the taskbar use the bar's current value, so after a
                            // startup result the label reads "2 / 3". A code outside the six cases
                            // leaves the bar unchanged and still answers Report_Received.
                            p_PanelScan.LabelRight1.Text = $"{p_PanelScan.ProgressBar.Value} / 3";
                            UpdateTaskbar(CodePack.TaskbarProgressBarState.Paused, p_PanelScan.ProgressBar.Value, 3);
                            response = JsonConvert.SerializeObject(Security.AV.AVM_Status_Code.Report_Received);
                        }
                        catch (Exception ex)
                        {
                            Global.LogEvent(GetType(), "Error in ReportCriticalAreasScanProgress command: " + ex.Message);
                            // A failure answers with Report_Reception_Failed serialized as JSON
                            // instead of error text.
                            response = JsonConvert.SerializeObject(Security.AV.AVM_Status_Code.Report_Reception_Failed);
                            if (p_DebugMode) { debug_Add_AV_Alert("Critical areas scan reporting event failed to process", AlertSeverity.Antivirus); }
                        }
                        p_Communicator.SendResponse(command, Shared.ResponseIDs.Response1, response);
                        break;
                    // AV
                    case Shared.CommandIDs.CriticalAreasScanCompleted:
                        try
                        {
                            Security.AV.AVM_Status_Code status_code = JsonConvert.DeserializeObject<Security.AV.AVM_Status_Code>(command.Info);
                            Global.LogEvent(GetType(), $"Received a signal that Critical Areas Scan Completed, {status_code}");
                            p_PanelScan.Stop();
                            switch (status_code)
                            {
                                // Clean and Bad share one path. The alert text depends only on the
                                // bad stage stored in p_StatusCode during the progress reports,
                                // not on which of the two codes arrived. With no stored bad stage,
                                // the success text is used.
                                case Security.AV.AVM_Status_Code.Critical_Areas_Clean:
                                case Security.AV.AVM_Status_Code.Critical_Areas_Bad:
                                    switch (p_StatusCode)
                                    {
                                        case Security.AV.AVM_Status_Code.Critical_Areas_Boot_Sector_Bad:
                                            AddAlert("Antivirus", "Critical Areas scan completed, boot sector is bad. Visit our website or contact support for assistance.", "https://help.example/articles/getting-started-with-antivirus", AlertSeverity.Antivirus);
                                            break;
                                        case Security.AV.AVM_Status_Code.Critical_Areas_Startup_Bad:
                                            AddAlert("Antivirus", "Critical Areas scan completed, startup is not secure. Visit our website or contact support for assistance.", "https://help.example/articles/getting-started-with-antivirus", AlertSeverity.Antivirus);
                                            break;
                                        case Security.AV.AVM_Status_Code.Critical_Areas_System_Memory_Bad:
                                            AddAlert("Antivirus", "Critical Areas scan completed, system memory is unsafe. Visit our website or contact support for assistance.", "https://help.example/articles/getting-started-with-antivirus", AlertSeverity.Antivirus);
                                            break;
                                        default:
                                            AddAlert("Antivirus", "Critical Areas scan completed successfully, no issues were found.", "https://help.example/articles/getting-started-with-antivirus", AlertSeverity.Antivirus);
                                            break;
                                    }
                                    GetTerminatedThreatInfo();
                                    // Resetting p_StatusCode to Init_Success keeps the next
                                    // critical-areas scan from reporting this scan's bad stage.
                                    p_StatusCode = Security.AV.AVM_Status_Code.Init_Success;
                                    break;
                                case Security.AV.AVM_Status_Code.AV_Module_Not_Initialized:
                                    p_PanelScan.Hide(true, true);
                                    // The dialog is awaited, so any required reply below is sent
                                    // only after the dialog task completes.
                                    _ = await p_MainDialog.Show("Antivirus module not initialized. Re-install the application or contact support for assistance.", "Scan Critical Areas", IconTypes.Antivirus, "OK");
                                    break;
                                default:
                                    p_PanelScan.Hide(true, true);
                                    // p_DialogText, when set, replaces the generic failure text in
                                    // the dialog.
                                    if (!string.IsNullOrEmpty(p_DialogText))
                                    {
                                        _ = await p_MainDialog.Show(p_DialogText, "Scan Critical Areas", IconTypes.Antivirus, "OK");
                                    }
                                    else
                                    {
                                        _ = await p_MainDialog.Show("Scan Critical Areas failed, something went wrong. Re-install the application or contact support for assistance.", "Scan Critical Areas", IconTypes.Antivirus, "OK");
                                    }
                                    break;
                            }
                        }
                        catch (Exception ex)
                        {
                            response = "Error in CriticalAreasScanCompleted command: " + ex.Message;
                            Global.LogEvent(GetType(), response);
                            if (p_DebugMode) { debug_Add_AV_Alert("Critical areas scan completed event failed to process", AlertSeverity.Antivirus); }
                        }
                        // response stays empty unless an exception occurred, so a required reply
                        // is an empty string on success.
                        if (command.ResponseRequired)
                        {
                            p_Communicator.SendResponse(command, Shared.ResponseIDs.Response1, response);
                        }
                        break;
                    // AV
                    case Shared.CommandIDs.ReportFullScanProgress:
                        try
                        {
                            // total_files is optional. While it is null, the bar is emptied and
                            // the label shows the scanned count with Calculating... in place of
                            // the total.
                            Security.AV.FullScanReport progress = JsonConvert.DeserializeObject<Security.AV.FullScanReport>(command.Info);
                            Global.LogEvent(GetType(), $"Received a Full Scan Progress Report: {progress}");
                            if (progress.total_files.HasValue)
                            {
                                // Once scanned_files reaches or passes the total, the bar and
                                // taskbar are filled to the total and the panel stops. LabelRight1
                                // is not updated in that branch.
                                if (progress.scanned_files >= progress.total_files.Value)
                                {
                                    p_PanelScan.ProgressBar.Maximum = progress.total_files.Value;
                                    p_PanelScan.ProgressBar.Value = progress.total_files.Value;
                                    UpdateTaskbar(CodePack.TaskbarProgressBarState.Paused, progress.total_files.Value, progress.total_files.Value);
                                    p_PanelScan.Stop();
                                }
                                else
                                {
                                    p_PanelScan.ProgressBar.Maximum = progress.total_files.Value;
                                    p_PanelScan.ProgressBar.Value = progress.scanned_files;
                                    UpdateTaskbar(CodePack.TaskbarProgressBarState.Paused, progress.scanned_files, progress.total_files.Value);
                                    // The format "###,###,##0" adds group separators and keeps a
                                    // single 0 for zero. Under a culture that groups with commas,
                                    // 1234567 shows as 1,234,567.
                                    p_PanelScan.LabelRight1.Text = $"{progress.scanned_files.ToString("###,###,##0")} / {progress.total_files.Value.ToString("###,###,##0")}";
                                }
                            }
                            else
                            {
                                p_PanelScan.ProgressBar.Maximum = 0;
                                p_PanelScan.ProgressBar.Value = 0;
                                UpdateTaskbar(CodePack.TaskbarProgressBarState.Paused, 0, 0);
                                p_PanelScan.LabelRight1.Text = $"{progress.scanned_files.ToString("###,###,##0")} / Calculating...";
                            }
                            p_PanelScan.LabelRight2.Text = $"{progress.scan_rate.ToString("###,###,##0")} Item(s) / sec";
                            // run_time is in milliseconds and is turned into a TimeSpan before
                            // formatting.
                            p_PanelScan.LabelRight3.Text = Shared.Universal.ConvertTime(TimeSpan.FromMilliseconds(progress.run_time), false, true);
                        }
                        catch (Exception ex)
                        {
                            response = "Error in ReportFullScanProgress command: " + ex.Message;
                            Global.LogEvent(GetType(), response);
                            if (p_DebugMode) { debug_Add_AV_Alert("Full scan reporting event failed to process", AlertSeverity.Antivirus); }
                        }
                        if (command.ResponseRequired)
                        {
                            p_Communicator.SendResponse(command, Shared.ResponseIDs.Response1, response);
                        }
                        break;
                    // AV
                    case Shared.CommandIDs.FullScanCompleted:
                        try
                        {
                            Security.AV.AVM_Status_Code status_code = JsonConvert.DeserializeObject<Security.AV.AVM_Status_Code>(command.Info);
                            Global.LogEvent(GetType(), $"Received a signal that Full Scan Completed, {status_code}");
                            p_PanelScan.Stop();
                            switch (status_code)
                            {
                                // Only SignalFullScanCompleted_Success adds the completion alert,
                                // fetches threat info and resets p_StatusCode.
                                // AV_Module_Not_Initialized and every other code hide the panel
                                // and await a dialog before any reply is sent.
                                case Security.AV.AVM_Status_Code.SignalFullScanCompleted_Success:
                                    AddAlert("Antivirus", "Full System scan completed successfully. If any threats were found, they will be listed in your Alerts.", "https://help.example/articles/getting-started-with-antivirus", AlertSeverity.Antivirus);
                                    GetTerminatedThreatInfo();
                                    p_StatusCode = Security.AV.AVM_Status_Code.Init_Success;
                                    break;
                                case Security.AV.AVM_Status_Code.AV_Module_Not_Initialized:
                                    p_PanelScan.Hide(true, true);
                                    _ = await p_MainDialog.Show("Antivirus module not initialized. Re-install the application or contact support for assistance.", "Scan File System", IconTypes.Antivirus, "OK");
                                    break;
                                default:
                                    p_PanelScan.Hide(true, true);
                                    if (!string.IsNullOrEmpty(p_DialogText))
                                    {
                                        _ = await p_MainDialog.Show(p_DialogText, "Scan File System", IconTypes.Antivirus, "OK");
                                    }
                                    else
                                    {
                                        _ = await p_MainDialog.Show("Scan File System failed, something went wrong. Re-install the application or contact support for assistance.", "Scan File System", IconTypes.Antivirus, "OK");
                                    }
                                    break;
                            }
                        }
                        catch (Exception ex)
                        {
                            response = "Error in FullScanCompleted command: " + ex.Message;
                            Global.LogEvent(GetType(), response);
                            if (p_DebugMode) { debug_Add_AV_Alert("Full system scan completed event failed to process", AlertSeverity.Antivirus); }
                        }
                        if (command.ResponseRequired)
                        {
                            p_Communicator.SendResponse(command, Shared.ResponseIDs.Response1, response);
                        }
                        break;
                    // AV
                    case Shared.CommandIDs.DatabasesUpdateCompleted:
                        try
                        {
                            // Database update completion and progress are only logged, and added
                            // as an alert in debug mode. Both answer "OK" when a reply is
                            // required.
                            Security.AV.AVM_Status_Code status_code = JsonConvert.DeserializeObject<Security.AV.AVM_Status_Code>(command.Info);
                            Global.LogEvent(GetType(), $"Received a signal that Databases Update Completed, type of completion {status_code}");
                            response = "OK";
                            if (p_DebugMode) { debug_Add_AV_Alert($"Databases update completed {status_code}", AlertSeverity.Antivirus); }
                        }
                        catch (Exception ex)
                        {
                            response = "Error in DatabasesUpdateCompleted command: " + ex.Message;
                            Global.LogEvent(GetType(), response);
                            if (p_DebugMode) { debug_Add_AV_Alert("Databases update completed event failed to process", AlertSeverity.Antivirus); }
                        }
                        if (command.ResponseRequired)
                        {
                            p_Communicator.SendResponse(command, Shared.ResponseIDs.Response1, response);
                        }
                        break;
                    // AV
                    case Shared.CommandIDs.ReportDatabasesUpdateProgress:
                        try
                        {
                            Security.AV.DatabasesUpdateReport progress = JsonConvert.DeserializeObject<Security.AV.DatabasesUpdateReport>(command.Info);
                            Global.LogEvent(GetType(), $"Received a signal containing databases update report: {progress}");
                            response = "OK";
                        }
                        catch (Exception ex)
                        {
                            response = "Error in ReportDatabasesUpdateProgress command: " + ex.Message;
                            Global.LogEvent(GetType(), response);
                            if (p_DebugMode) { debug_Add_AV_Alert("Databases update reporting event failed to process", AlertSeverity.Antivirus); }
                        }
                        if (command.ResponseRequired)
                        {
                            p_Communicator.SendResponse(command, Shared.ResponseIDs.Response1, response);
                        }
                        break;
                    // AV
                    case Shared.CommandIDs.InstallAVProgress:
                        try
                        {
                            Security.ServiceResponse<Security.StatusCodes, Security.AV.AVProgress> serviceResponse = JsonConvert.DeserializeObject<Security.ServiceResponse<Security.StatusCodes, Security.AV.AVProgress>>(command.Info);
                            // The button's byte counters are set before the status is checked,
                            // whatever the status is.
                            p_CategoryAntivirus.ButtonInstallOrUpgrade.BytesReceived = serviceResponse.Data.bytes_received;
                            p_CategoryAntivirus.ButtonInstallOrUpgrade.BytesTotal = serviceResponse.Data.bytes_total;
                            switch (serviceResponse.Status)
                            {
                                case Security.StatusCodes.Install_AV_Success:
                                    // Received equal to total marks a finished stage, and the
                                    // values decide which one. 0 and 0 means installation
                                    // finished; any other equal pair means the download finished.
                                    if (serviceResponse.Data.bytes_received.Equals(serviceResponse.Data.bytes_total))
                                    {
                                        p_CategoryAntivirus.Description = "Completing installation";
                                        p_CategoryAntivirus.ButtonInstallOrUpgrade.Enabled = false;
                                        p_CategoryAntivirus.ButtonInstallOrUpgrade.Text = "      Please wait...";
                                        if ((serviceResponse.Data.bytes_received.Equals(0)) && (serviceResponse.Data.bytes_total.Equals(0)))
                                        {
                                            Form form = Parent as Form;
                                            Global.LogEvent(GetType(), "AVM installation completed successfully");
                                            // InstallOrUpgradeRequired set to 0 makes the
                                            // antivirus context menu tag and the threats button
                                            // tag true. The button's visibility then follows that
                                            // tag.
                                            p_CategoryAntivirus.InstallOrUpgradeRequired = 0;
                                            p_ContextMenuAntivirus.Tag = p_CategoryAntivirus.InstallOrUpgradeRequired.Equals(0);
                                            p_ButtonThreats.Tag = p_CategoryAntivirus.InstallOrUpgradeRequired.Equals(0);
                                            p_ButtonThreats.Visible = p_ButtonThreats.Tag.Equals(true);
                                            EnableControls();
                                            UpdateTaskbar(CodePack.TaskbarProgressBarState.Normal, 0, 0);
                                            // When the parent is a Form, the code saves the cursor
                                            // position and calls ShowWindow(false) if the form is
                                            // not the foreground window. It then waits a second,
                                            // moves the cursor to the centre of p_ToggleAntivirus,
                                            // sends a mouse event there and moves the cursor back.
                                            if (form != null)
                                            {
                                                Point point = new Point();
                                                Win.POINT cursor = new Win.POINT();
                                                IntPtr windowHandle = Win.GetForegroundWindow();
                                                Rectangle rectangle = p_CategoryAntivirus.GetBounds();
                                                Win.GetCursorPos(out cursor);
                                                if (!windowHandle.Equals(form.Handle))
                                                {
                                                    ShowWindow(false);
                                                }
                                                Global.Wait(1000);
                                                // The toggle's centre in form coordinates is the sum
                                                // of the panel, category-bounds and toggle offsets
                                                // plus half the toggle's size. PointToScreen turns
                                                // it into screen coordinates for SetCursorPos.
                                                point = form.PointToScreen(new Point(p_CategoryPanel.Location.X + rectangle.X + p_ToggleAntivirus.Location.X + p_ToggleAntivirus.Size.Width / 2, p_CategoryPanel.Location.Y + rectangle.Y + p_ToggleAntivirus.Location.Y + p_ToggleAntivirus.Size.Height / 2));
                                                Win.SetCursorPos(point.X, point.Y);
                                                Win.mouse_event(0x0006, 0, 0, 0, 0);
                                                Win.SetCursorPos(cursor.X, cursor.Y);
                                            }
                                        }
                                        else
                                        {
                                            Global.LogEvent(GetType(), "AVM download completed successfully");
                                            EnableControls(false);
                                            UpdateTaskbar(CodePack.TaskbarProgressBarState.Normal, 100, 100);
                                        }
                                    }
                                    else
                                    {
                                        // Without a StartTime, the progress report is handled as a
                                        // failed installation and the controls are restored.
                                        if (p_CategoryAntivirus.StartTime.HasValue)
                                        {
                                            DateTime timeNow = DateTime.Now;
                                            TimeSpan? timeInstall = timeNow - p_CategoryAntivirus.StartTime;
                                            // bytesPerMillisecond holds elapsed milliseconds,
                                            // capped at bytes_received, and the rate is received
                                            // bytes per elapsed millisecond. Example: 60,000 ms
                                            // elapsed with 2,000,000 of 20,000,000 bytes gives a
                                            // rate of about 33.3. Total over rate is 600,000 ms,
                                            // and minus 60,000 that leaves 540,000 ms, shown as "9
                                            // minutes remaining".
                                            double bytesPerMillisecond = timeInstall.Value.TotalMilliseconds;
                                            if (bytesPerMillisecond > serviceResponse.Data.bytes_received)
                                            {
                                                bytesPerMillisecond = serviceResponse.Data.bytes_received;
                                            }
                                            float percent = Shared.Universal.Percent(serviceResponse.Data.bytes_received, serviceResponse.Data.bytes_total);
                                            double remainBytesPerMsFloat = serviceResponse.Data.bytes_received / bytesPerMillisecond;
                                            TimeSpan timeRemaining = TimeSpan.FromMilliseconds(serviceResponse.Data.bytes_total / remainBytesPerMsFloat - bytesPerMillisecond);
                                            int remainingMinutes = Convert.ToInt32(timeRemaining.TotalMinutes);
                                            string timeLeft = string.Empty;
                                            // Convert.ToInt32 rounds to the nearest whole minute,
                                            // so any estimate that rounds to 1 or less shows "1
                                            // minute remaining". Example: 10,000 ms elapsed with
                                            // 5,000,000 of 20,000,000 bytes gives 30,000 ms, which
                                            // is 0.5 minutes and rounds to 0.
                                            if (remainingMinutes > 1)
                                            {
                                                timeLeft = $"{ Convert.ToInt32(timeRemaining.TotalMinutes)} minutes remaining";
                                            }
                                            else
                                            {
                                                timeLeft = "1 minute remaining";
                                            }
                                            Global.LogEvent(GetType(), $"AVM installation progress changed: {serviceResponse.Data.bytes_received} bytes / {serviceResponse.Data.bytes_total} bytes ({Convert.ToInt32(percent)}%)");
                                            p_CategoryAntivirus.Description = $"Installing, {timeLeft}";
                                            p_CategoryAntivirus.ButtonInstallOrUpgrade.Text = $"      Installing ({Convert.ToInt32(percent)}%)...";
                                            // The taskbar shows the rounded percentage out of 100.
                                            UpdateTaskbar(CodePack.TaskbarProgressBarState.Normal, Convert.ToInt32(percent), 100);
                                        }
                                        else
                                        {
                                            Global.LogEvent(GetType(), "AVM installation failed");
                                            UpdateTaskbar(CodePack.TaskbarProgressBarState.Normal, 0, 0);
                                            EnableControls(true, true, true, true, false, false, false);
                                        }
                                    }
                                    // Invalidate repaints after every Install_AV_Success report;
                                    // the cancel and failure cases do not call it.
                                    Invalidate();
                                    break;
                                // Cancel and failure both restore the controls with the same
                                // EnableControls arguments and clear the taskbar. Only failure
                                // also awaits an error dialog before the reply is sent.
                                case Security.StatusCodes.Install_AV_Cancelled:
                                    Global.LogEvent(GetType(), "AVM installation cancelled");
                                    UpdateTaskbar(CodePack.TaskbarProgressBarState.Normal, 0, 0);
                                    EnableControls(true, true, true, true, false, false, false);
                                    break;
                                case Security.StatusCodes.Install_AV_Failed:
                                    Global.LogEvent(GetType(), "AVM download failed");
                                    EnableControls(true, true, true, true, false, false, false);
                                    UpdateTaskbar(CodePack.TaskbarProgressBarState.Normal, 0, 0);
                                    _ = await p_MainDialog.Show("Antivirus installation failed. Try again later or contact support for assistance.", "Installation Issue Detected", IconTypes.Antivirus, "OK");
                                    break;
                            }
                        }
                        catch (Exception ex)
                        {
                            response = "Error in InstallAVProgress Command: " + ex.Message;
                            Global.LogEvent(GetType(), response);
                        }
                        // Every InstallAVProgress report gets a reply; in the failure case it is
                        // sent after the awaited dialog.
                        p_Communicator.SendResponse(command, Shared.ResponseIDs.Response1, response);
                        break;
                }
            }
            catch (Exception ex)
            {
                // Anything thrown outside the per-case try blocks, such as in UI calls or
                // SendResponse, is logged here and not rethrown, so the returned task completes
                // normally.
                Global.LogEvent(GetType(), ex, false, true, true);
            }
        }
    }
}
