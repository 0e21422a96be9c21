/*
 * Drives VPN on/off requests, unlocking of subscription features, public key checks, the alert and
 * threat lists, and closing the window for a partial UI control. Each call to the service goes
 * through p_Communicator.SendCommand on a Task.Run worker. Meanwhile the UI thread spins
 * Application.DoEvents until the task completes, and then hands the captured results to a matching
 * *Completed method that updates the controls. Retries are bounded by
 * Settings.Default.MaximumTries, with Settings.Default.WaitTime seconds between attempts. The
 * methods share state through fields such as p_VPNStatus, p_ExitOrLogout, p_ManualDisconnect,
 * p_FirstTime, p_Alerts and p_Threats.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Media;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.WindowsAPICodePack.Net;
using Newtonsoft.Json;
using RensaRix.Shared;
using SolnoTia.Backend;
using SolnoTia.Properties;

namespace SolnoTia.Frontend
{
    public partial class UI : VirtualUserControl
    {
        /// <summary>
        /// Toggles the VPN on or off
        /// </summary>
        /// <param name="newLocation">Location to connect to</param>
        /// <param name="newSubLocation">Sub location to connect to</param>
        /// <param name="network">Network that called ToggleVPN</param>
        /// <param name="exitOrLogout">Flag control when exiting the app</param>
        private async void ToggleVPN(string newLocation = "", string newSubLocation = "", Network network = null,
            bool automatic = false, bool cancel = false, bool forceDisconnect = false, int exitOrLogout = 0)
        {
            // Check network
            if (network == null)
            {
                // The network is refreshed and checked only when the caller passed no network. A
                // null p_Network after the refresh ends the toggle at once with the no-internet
                // display, before any animation starts.
                UpdateNetwork(true, false);

                if (p_Network == null)
                {
                    // Returning here leaves the animation and the retry state untouched, because
                    // neither has been set up yet.
                    NoInternetConnection(false, false);
                    return;
                }
            }

            // Check if AV installation is in progress
            if (p_CategoryAntivirus.ButtonInstallOrUpgrade.Text.Contains("Installing"))
            {
                // The verb follows the current connection state, so the prompt names the action
                // this toggle is about to take.
                var action = "connect";
                if (p_VPNStatus.Connected)
                    action = "disconnect";

                // The toggle only goes ahead for result 1 or for any value other than 2. If the
                // user picks 1, the download is cancelled first.
                var response = await p_MainDialog.Show($"Download is in progress, are you sure you want to {action}?", "RensaRix",
                    IconTypes.Question, $"Yes, cancel and {action}", "No, keep downloading", string.Empty,
                    true, false, true, 2, 2, 10);

                if (response == 1)
                {
                    // Choice 1 matches the "Yes, cancel and ..." button, so InstallAV is called
                    // with true before the toggle goes on.
                    InstallAV(true, 0);
                }
                else if (response == 2)
                {
                    // Choice 2 ("No, keep downloading") abandons the toggle before vpnInfo is
                    // built or any animation starts.
                    return;
                }
            }

            // The worker lambdas below capture errors, response2 and success. Their writes become
            // visible on the UI thread once the polling loop sees the task complete.
            var errors = new List<ServerError>();
            Action action2 = null;
            Command response2 = null;
            var success = false;
            var tries = 0;
            // vpnInfo is serialized to JSON as the payload of TurnOnVPN and TurnOffVPN. The
            // network id and name are filled in only when a network was passed in; otherwise they
            // stay empty.
            var vpnInfo = new VPNConnectionInfo(newLocation, newSubLocation, string.Empty, string.Empty);

            if (network != null)
            {
                vpnInfo.NetworkId = network.NetworkId.ToString();
                vpnInfo.NetworkName = network.Name;
            }

            // Animation starts when connecting or when switching to a new location. A plain
            // disconnect passes false.
            StartAnimation(!p_VPNStatus.Connected || !string.IsNullOrEmpty(newLocation));

            // The loop runs once per attempt. Only the retry path uses continue; every other path
            // breaks, including the trailing break after the catch, so an exception also ends the
            // toggle.
            while (true)
            {
                try
                {
                    if (!cancel)
                    {
                        if (p_VPNStatus.Connected)
                        {
                            // A forced disconnect sends no command. It resets the status locally
                            // and reports through ToggleVPNCompleted with the still-empty error
                            // list.
                            if (forceDisconnect)
                            {
                                VPNStatus = new VPNStatus();
                                if (InvokeRequired)
                                {
                                    Invoke(new Action(() => { StopAnimation(); }));
                                }
                                else
                                {
                                    StopAnimation();
                                }

                                ToggleVPNCompleted(p_VPNStatus, errors);
                                break;
                            }

                            // This lambda runs on a pool thread. Blocking on .Result there does
                            // not freeze the UI, and that is why every UI call inside it is routed
                            // through Invoke when InvokeRequired.
                            action2 = new Action(() =>
                            {
                                Global.LogEvent(GetType(), $"ToggleVPN Sending command {nameof(CommandIDs.TurnOffVPN)} with vpnInfo {vpnInfo}");
                                response2 = p_Communicator.SendCommand(CommandIDs.TurnOffVPN,
                                    ResponseIDs.Standby_SuccessFail, JsonConvert.SerializeObject(vpnInfo)).Result;

                                if (response2 != null)
                                {
                                    // Response1 is treated as the service accepting the
                                    // disconnect. Any other non-null reply is logged as "already
                                    // disconnected", and only the animation is stopped.
                                    if (response2.ResponseID.Equals(ResponseIDs.Response1))
                                    {
                                        // The exit/logout code is stored only on an accepted
                                        // disconnect, and it is marked manual unless the caller
                                        // flagged the toggle as automatic.
                                        p_ExitOrLogout = exitOrLogout;
                                        p_ManualDisconnect = !automatic;
                                        // Controls are refreshed here only when switching
                                        // location, that is, when a reconnect to newLocation
                                        // follows.
                                        if (!string.IsNullOrEmpty(newLocation))
                                        {
                                            if (InvokeRequired)
                                            {
                                                Invoke(new Action(() => UpdateControls(p_VPNStatus.Connected, true, false)));
                                            }
                                            else
                                            {
                                                UpdateControls(p_VPNStatus.Connected, true, false);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        SystemSounds.Asterisk.Play();
                                        Global.LogEvent(GetType(), "VPN already disconnected");
                                        if (InvokeRequired)
                                        {
                                            Invoke(new Action(() =>
                                            {
                                                StopAnimation();
                                            }));
                                        }
                                        else
                                        {
                                            StopAnimation();
                                        }
                                    }

                                    // success is set for any non-null reply, accepted or not, so
                                    // both outcomes stop the retry loop. Only a null reply can
                                    // lead to a retry.
                                    success = true;
                                }
                                else
                                {
                                    Global.LogEvent(GetType(), "TurnOffVPN response is NULL");
                                }
                            });
                        }
                        else
                        {
                            // Same structure as the disconnect lambda, but for TurnOnVPN. It
                            // shares the same captured variables and the same success rule.
                            action2 = new Action(() =>
                            {
                                Global.LogEvent(GetType(), $"ToggleVPN sending command {nameof(CommandIDs.TurnOnVPN)} with vpnInfo {vpnInfo}");
                                response2 = p_Communicator.SendCommand(CommandIDs.TurnOnVPN,
                                    ResponseIDs.Standby_SuccessFail, JsonConvert.SerializeObject(vpnInfo)).Result;

                                if (response2 != null)
                                {
                                    if (response2.ResponseID.Equals(ResponseIDs.Response1))
                                    {
                                        // A successful connect clears the exit/logout code and the
                                        // manual-disconnect flag, so a later drop is not mistaken
                                        // for a user disconnect.
                                        p_ExitOrLogout = 0;
                                        p_ManualDisconnect = false;
                                        if (InvokeRequired)
                                        {
                                            Invoke(new Action(() => UpdateControls(p_VPNStatus.Connected, true, false)));
                                        }
                                        else
                                        {
                                            UpdateControls(p_VPNStatus.Connected, true, false);
                                        }
                                    }
                                    else
                                    {
                                        SystemSounds.Asterisk.Play();
                                        Global.LogEvent(GetType(), "VPN already connected");
                                        if (InvokeRequired)
                                        {
                                            Invoke(new Action(() =>
                                            {
                                                StopAnimation();
                                            }));
                                        }
                                        else
                                        {
                                            StopAnimation();
                                        }
                                    }

                                    success = true;
                                }
                                else
                                {
                                    Global.LogEvent(GetType(), "TurnOnVPN response is NULL");
                                }
                            });
                        }

                        // If there is an action assigned to action2 then perform action
                        if (action2 != null)
                        {
                            // The UI thread keeps pumping messages while the worker runs, because
                            // the worker's Invoke calls need the UI thread free to run. Blocking
                            // here with Wait instead would stall those calls.
                            var task = Task.Run(action2);

                            while (!task.IsCompleted)
                            {
                                Application.DoEvents();
                            }
                        }

                        // If success was set to true (action was performed)
                        if (success)
                        {
                            // Ends the toggle after any non-null reply. Further UI updates come
                            // from the calls made inside the lambda.
                            break;
                        }

                        // If it failed to perform action and "response" is null then retry
                        if (response2 == null && tries < Settings.Default.MaximumTries)
                        {
                            // Retries happen only for a null reply. With MaximumTries = 3, the
                            // sends run with tries 0, 1, 2 and 3, which is four attempts, before
                            // the else branch records the failure.
                            tries++;
                            Global.LogEvent(GetType(),
                                $"Failure toggling on/off the VPN: {tries}/{Settings.Default.MaximumTries}, retrying in {Settings.Default.WaitTime} second(s)...");

                            // Check if WaitTime setting is greated than 0 (zero)
                            if (Settings.Default.WaitTime > 0)
                            {
                                // Wait before retrying
                                Global.Wait(Settings.Default.WaitTime * 1000);
                            }

                            // Re-enters the loop. The connected/disconnected branch runs again and
                            // rebuilds action2 from the current p_VPNStatus.
                            continue;
                        }
                        else
                        {
                            // If response isnt null then get errors from response message
                            if (response2 != null)
                            {
                                // A non-null reply carries a JSON list of ServerError in Info, and
                                // that list replaces the empty list created above.
                                errors = JsonConvert.DeserializeObject<List<ServerError>>(response2.Info);
                            }
                            else
                            {
                                // After the retries run out with no reply, a single Null_Response
                                // error is recorded.
                                errors.Add(new ServerError(StatusCodes.Null_Response, "Response is NULL"));
                            }

                            SystemSounds.Asterisk.Play();
                            // Called directly because this code runs on the UI thread, not inside
                            // the worker lambda.
                            StopAnimation();
                            break;
                        }
                    }
                    else
                    {
                        // If the activate button is animating and "loop" is true then cancel
                        if (p_ButtonActivate.IsAnimating && p_Loop)
                        {
                            // Cancelling applies only while the activate button is animating and
                            // p_Loop is set. The cancel command's reply is never examined, and
                            // success is set whether or not it arrived.
                            action2 = new Action(() =>
                            {
                                Global.LogEvent(GetType(), "Cancelling pending VPN connection...");
                                response2 = p_Communicator.SendCommand(CommandIDs.CancelVPNConnectionProcess,
                                    ResponseIDs.Standby_OK, string.Empty).Result;

                                success = true;
                                Global.LogEvent(GetType(), $"Is response to CancelVPNConnectionProcess null? {response2 == null}, (response ignored)");
                                if (InvokeRequired)
                                {
                                    // Controls are refreshed with the current connection state
                                    // after the cancel request, whatever the reply was.
                                    Invoke(new Action(() => UpdateControls(p_VPNStatus.Connected, false, true, false)));
                                }
                                else
                                {
                                    UpdateControls(p_VPNStatus.Connected, false, true, false);
                                }
                            });

                            // If there is an action assigned to action2 then perform action
                            if (action2 != null)
                            {
                                // Same message-pumping wait as in the toggle path, so the worker's
                                // Invoke call can run.
                                var task = Task.Run(action2);

                                while (!task.IsCompleted)
                                {
                                    Application.DoEvents();
                                }
                            }

                            // Cancel is a single attempt with no retry.
                            break;
                        }
                        else
                        {
                            // With no pending connection to cancel, the only effect is clearing
                            // the location button's loading flag.
                            p_ButtonLocation.Loading = false;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The exception is logged, and the break that follows ends the toggle. No
                    // retry is made and no error reaches ToggleVPNCompleted.
                    Global.LogEvent(GetType(), ex);
                }

                break;
            }
        }

        /// <summary>
        /// Handles the result of toggling the VPN
        /// </summary>
        /// <param name="vpnStatus">VPNStatus containing the result of the task</param>
        /// <param name="errors">List of errors returned by the task</param>
        private void ToggleVPNCompleted(VPNStatus vpnStatus, List<ServerError> errors, bool logout = false)
        {
            // isConnected starts as the current state, which is the value the failure branch keeps
            // when no error category applies.
            var isConnected = p_VPNStatus.Connected;
            // sendKeysF8 is set only on a real transition. It is what triggers the message to this
            // control's handle further down.
            var sendKeysF8 = false;

            try
            {
                if (vpnStatus != null)
                {
                    isConnected = vpnStatus.Connected;
                    // These comparisons run before UpdateVPNStatus is called below, so they
                    // compare the new result with the state held before this call.
                    if (isConnected && !p_VPNStatus.Connected)
                    {
                        // The connection time is recorded only on a disconnected-to-connected
                        // transition, not when the service reports it was already connected.
                        p_ConnectedTime = DateTime.Now;
                        Global.LogEvent(GetType(), "Connected to VPN successfully");
                        sendKeysF8 = true;
                    }
                    else if (!isConnected && p_VPNStatus.Connected)
                    {
                        Global.LogEvent(GetType(), "Disconnected from VPN successfully");
                        sendKeysF8 = true;
                    }
                    else
                    {
                        Global.LogEvent(GetType(), "Already connected/disconnected");
                    }

                    // p_FirstTime is passed once and then cleared, so only the first status update
                    // made through this success path gets true.
                    UpdateControls(isConnected);
                    UpdateVPNStatus(vpnStatus, p_FirstTime);
                    p_FirstTime = false;

                    // A logout request takes precedence, and the foreground-window message is
                    // skipped.
                    if (logout)
                    {
                        Logout();
                    }
                    else if (sendKeysF8)
                    {
                        // The message is sent only when some other window has focus. If this form
                        // is already in the foreground, nothing is sent.
                        var activeHandle = Win32.GetForegroundWindow();
                        var windowForm = Parent as Form;

                        // The wParam and lParam values are this program's own codes.
                        if (!activeHandle.Equals(windowForm.Handle))
                        {
                            // Send F8
                            Win32.SendMessage(Handle, Win32.WM_USER, new IntPtr(1001), new IntPtr(1));
                        }
                    }
                }
                else
                {
                    // A null vpnStatus means the toggle failed. The error list decides how the
                    // state is reset.
                    Global.LogEvent(GetType(),
                        $"Failure toggling on/off the VPN, Errors: {errors.Count}");
                    var hasError = false;
                    var hasUnauthorized = false;
                    var hasCancelled = false;
                    // Each error sets at most one flag. Status codes other than the three below
                    // are logged but leave every flag false.
                    foreach (var error in errors)
                    {
                        Global.LogEvent(GetType(), $"Error status: {error.Status}, Message: {error.Message}");
                        switch (error.Status)
                        {
                            case StatusCodes.Connection_Failed:
                                hasError = true;
                                break;
                            case StatusCodes.Unauthorized_Request:
                                hasUnauthorized = true;
                                break;
                            case StatusCodes.Connection_Cancelled:
                                hasCancelled = true;
                                break;
                        }
                    }

                    // Checked in priority order: cancelled, then failed, then unauthorized. For
                    // example, a list holding both Connection_Failed and Unauthorized_Request
                    // resets to disconnected and never logs out.
                    if (hasCancelled)
                    {
                        Global.LogEvent(GetType(), "VPN connection cancelled");
                        isConnected = false;
                        // Assigning a new VPNStatus through the property resets the connection
                        // state before the controls are redrawn below.
                        VPNStatus = new VPNStatus();
                    }
                    else if (hasError)
                    {
                        Global.LogEvent(GetType(), "VPN connection failed, something went wrong");
                        isConnected = false;
                        VPNStatus = new VPNStatus();
                    }
                    else if (hasUnauthorized)
                    {
                        Global.LogEvent(GetType(), "Unauthorized request, logging out...");
                        // Logout returns early, skipping the control refresh below.
                        Logout();
                        return;
                    }

                    UpdateControls(isConnected);
                    // false is passed for the first-time flag here, and p_FirstTime is left as it
                    // is.
                    UpdateVPNStatus(p_VPNStatus, false);
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        /// <summary>
        /// Refreshes the network, then asks the service to unlock features on a worker thread and
        /// hands the result to UnlockFeaturesCompleted. The tries argument is the starting count
        /// for the retry loop.
        /// </summary>
        private void UnlockFeatures(LoginDataQL loginData, bool animate, int tries = 0)
        {
            UpdateNetwork(true, false);

            if (p_Network == null)
            {
                NoInternetConnection(false, false);
                return;
            }

            if (loginData == null)
            {
                // With no login data, no command is sent. The completion runs with empty errors
                // and a null subscription.
                UnlockFeaturesCompleted(null, new List<ServerError>(), null, animate, tries);
                return;
            }

            Command response = null;
            SubscriptionDetails subscriptionDetails = null;
            var errors = new List<ServerError>();
            ServiceResponse<StatusCodes, SubscriptionDetails> result = null;
            var success = false;

            // The control is disabled while the request is in flight, so the user cannot start
            // another action during the DoEvents loop.
            Enabled = false;
            try
            {
                var task = Task.Run(new Action(() =>
                {
                    // A success reply returns with the details. A failure reply retries unless the
                    // tries run out or the status is Bad_Bearer_Token, in which case the server's
                    // errors are kept. A null reply retries until tries reaches MaximumTries and
                    // then falls out of the loop.
                    while (true)
                    {
                        response = p_Communicator.SendCommand(CommandIDs.UnlockFeatures,
                            ResponseIDs.Standby_SuccessFail, string.Empty).Result;

                        if (response != null)
                        {
                            success = response.ResponseID.Equals(ResponseIDs.Response1);
                            // Info is deserialized for both success and failure replies. Success
                            // reads Data, and failure reads Status and Errors.
                            result = JsonConvert.DeserializeObject<ServiceResponse<StatusCodes, SubscriptionDetails>>(response.Info);

                            if (success)
                            {
                                subscriptionDetails = result.Data;
                                return;
                            }
                            else
                            {
                                // Both outputs are cleared, so a failure reply leaves no partial
                                // result behind.
                                response = null;
                                subscriptionDetails = null;

                                // Bad_Bearer_Token is never retried. For example, with tries at 0
                                // and MaximumTries at 3, that status still goes straight to the
                                // error branch.
                                if (tries < Settings.Default.MaximumTries &&
                                    result.Status != StatusCodes.Bad_Bearer_Token)
                                {
                                    tries++;
                                    Global.LogEvent(GetType(),
                                        $"Failure locking/unlocking Features: {tries}/{Settings.Default.MaximumTries}, retrying in {Settings.Default.WaitTime} second(s)...");

                                    // Check if WaitTime setting is greated than 0 (zero)
                                    if (Settings.Default.WaitTime > 0)
                                    {
                                        // Wait before retrying
                                        Global.Wait(Settings.Default.WaitTime * 1000);
                                    }
                                }
                                else
                                {
                                    // The server's own error list replaces the local one and is
                                    // passed to the completion handler.
                                    errors = result.Errors;

                                    if (p_DebugMode)
                                    {
                                        foreach (var error in errors)
                                        {
                                            debug_Add_VPN_Alert($"{error.Status}: {error.Message}",
                                                AlertSeverity.High);
                                        }
                                    }

                                    SystemSounds.Asterisk.Play();

                                    // Returning from the lambda skips the Null_Response error
                                    // appended after the loop, which is added only when the
                                    // null-reply limit is reached.
                                    return;
                                }
                            }
                        }
                        else
                        {
                            // With MaximumTries = 3 and tries starting at 0, a service that never
                            // replies is asked four times before the loop breaks.
                            if (tries >= Settings.Default.MaximumTries)
                            {
                                break;
                            }

                            tries++;
                            Global.LogEvent(GetType(),
                                $"UnlockFeatures response is NULL: {tries}/{Settings.Default.MaximumTries}, retrying in {Settings.Default.WaitTime} second(s)...");

                            // Check if WaitTime setting is greated than 0 (zero)
                            if (Settings.Default.WaitTime > 0)
                            {
                                // Wait before retrying
                                Global.Wait(Settings.Default.WaitTime * 1000);
                            }
                        }
                    }

                    // Reached only through the break above, that is, after repeated null replies.
                    errors.Add(new ServerError(StatusCodes.Null_Response,
                        $"UnlockFeatures response is NULL, exceeded maximum tries ({Settings.Default.MaximumTries})"));
                }));

                // The UI thread is pumped until the worker finishes, then the captured results are
                // read.
                while (!task.IsCompleted)
                {
                    Application.DoEvents();
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }

            // The completion runs even after an exception. It receives whatever the worker had
            // set, along with the final tries count.
            UnlockFeaturesCompleted(subscriptionDetails, errors, loginData, animate, tries);
        }

        private void UnlockFeaturesCompleted(SubscriptionDetails subscriptionDetails, List<ServerError> errors, LoginDataQL loginData, bool animate, int tries)
        {
            // Forwards the result to ResetSubscriptionDetails with fixed true/false flags and the
            // caller's animate value and tries count.
            ResetSubscriptionDetails(subscriptionDetails, errors, loginData, true, false, animate, tries);
        }

        /// <summary>
        /// Asks the service to verify the public key, using the same worker and retry pattern as
        /// UnlockFeatures. On success the reply's DateTime is handed to VerifyPublicKeyCompleted.
        /// </summary>
        private void VerifyPublicKey(int tries = 0)
        {
            // Unlike ToggleVPN and UnlockFeatures, the network is refreshed here with false as its
            // first argument.
            UpdateNetwork(false, false);

            if (p_Network == null)
            {
                NoInternetConnection(false, false);
                return;
            }

            Command response = null;
            DateTime? dt = null;
            var errors = new List<ServerError>();
            ServiceResponse<StatusCodes, DateTime> result = null;
            var success = false;

            // The control is disabled for the request and re-enabled below, before the completion
            // shows any dialog.
            Enabled = false;
            try
            {
                var task = Task.Run(new Action(() =>
                {
                    while (true)
                    {
                        response = p_Communicator.SendCommand(CommandIDs.VerifyPublicKey,
                            ResponseIDs.Standby_SuccessFail, string.Empty).Result;

                        if (response != null)
                        {
                            success = response.ResponseID.Equals(ResponseIDs.Response1);
                            // On success, Data holds a DateTime. On failure, Status and Errors
                            // decide whether to retry.
                            result = JsonConvert.DeserializeObject<ServiceResponse<StatusCodes, DateTime>>(response.Info);

                            if (success)
                            {
                                // dt gets a value only on a success reply, and
                                // VerifyPublicKeyCompleted treats that as "key valid".
                                dt = result.Data;
                                return;
                            }
                            else
                            {
                                response = null;
                                dt = null;

                                // As in UnlockFeatures, Bad_Bearer_Token skips the retry and goes
                                // straight to the server's error list.
                                if (tries < Settings.Default.MaximumTries &&
                                    result.Status != StatusCodes.Bad_Bearer_Token)
                                {
                                    tries++;
                                    Global.LogEvent(GetType(),
                                        $"Failure verifying public key: {tries}/{Settings.Default.MaximumTries}, retrying in {Settings.Default.WaitTime} second(s)...");

                                    // Check if WaitTime setting is greated than 0 (zero)
                                    if (Settings.Default.WaitTime > 0)
                                    {
                                        // Wait before retrying
                                        Global.Wait(Settings.Default.WaitTime * 1000);
                                    }
                                }
                                else
                                {
                                    // The errors come from the server reply. A non-empty list
                                    // leads VerifyPublicKeyCompleted to offer key regeneration.
                                    errors = result.Errors;

                                    if (p_DebugMode)
                                    {
                                        foreach (var error in errors)
                                        {
                                            debug_Add_Settings_Alert($"{error.Status}: {error.Message}",
                                                AlertSeverity.High);
                                        }
                                    }

                                    SystemSounds.Asterisk.Play();

                                    return;
                                }
                            }
                        }
                        else
                        {
                            // Null replies are retried until tries reaches MaximumTries, then the
                            // loop breaks to the Null_Response error below.
                            if (tries >= Settings.Default.MaximumTries)
                            {
                                break;
                            }

                            tries++;
                            Global.LogEvent(GetType(),
                                $"VerifyPublicKey response is NULL: {tries}/{Settings.Default.MaximumTries}, retrying in {Settings.Default.WaitTime} second(s)...");

                            // Check if WaitTime setting is greated than 0 (zero)
                            if (Settings.Default.WaitTime > 0)
                            {
                                // Wait before retrying
                                Global.Wait(Settings.Default.WaitTime * 1000);
                            }
                        }
                    }

                    // Unlike UnlockFeatures, this exhaustion path also plays the asterisk sound.
                    errors.Add(new ServerError(StatusCodes.Null_Response,
                        $"VerifyPublicKey response is NULL, exceeded maximum tries ({Settings.Default.MaximumTries})"));

                    SystemSounds.Asterisk.Play();
                }));

                while (!task.IsCompleted)
                {
                    Application.DoEvents();
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }

            // The control is re-enabled before the completion runs, so its dialogs and any retry
            // start from an enabled control.
            Enabled = true;
            VerifyPublicKeyCompleted(dt, errors, tries);
        }

        /// <summary>
        /// Interprets the verification result. A date means the key is valid. Unauthorized logs
        /// out. An empty error list triggers another VerifyPublicKey round. Any other errors lead
        /// to an offer to regenerate the key.
        /// </summary>
        private async void VerifyPublicKeyCompleted(DateTime? dt, List<ServerError> errors, int tries)
        {
            try
            {
                if (dt.HasValue)
                {
                    Global.LogEvent(GetType(), $"Public key verified successfully: {dt}");
                    await p_MainDialog.Show("Your key is still valid, regenerating it is not required at this time.", "RensaRix", IconTypes.Information,
                        "OK", string.Empty, string.Empty,
                        true, true, true, 0, 1, 0);
                }
                else
                {
                    Global.LogEvent(GetType(), $"Failure verifying public key, errors: {errors.Count}");
                    
                    var hasUnauthorized = false;
                    // Any Unauthorized_Request entry causes a logout, whatever the other errors
                    // are.
                    foreach (var error in errors)
                    {
                        Global.LogEvent(GetType(), $"Error status: {error.Status}, Message: {error.Message}");
                        if (error.Status.Equals(StatusCodes.Unauthorized_Request))
                        {
                            hasUnauthorized = true;
                        }
                    }

                    if (hasUnauthorized)
                    {
                        Global.LogEvent(GetType(), "Unauthorized request, logging out...");
                        Logout();
                    }
                    else
                    {
                        // An empty list means no reply or error detail reached this method. In
                        // that case the whole request is repeated instead of prompting the user.
                        if (errors.Count.Equals(0))
                        {
                            if (tries < Settings.Default.MaximumTries)
                            {
                                // The count carries into the next VerifyPublicKey call, which
                                // starts its inner loop at this value. For example, arriving with
                                // tries = 2 and MaximumTries = 3 makes the next call start at 3,
                                // so that call makes only one send.
                                tries++;
                                Global.LogEvent(GetType(),
                                    $"Failure verifying public key {tries}/{Settings.Default.MaximumTries}, retrying in {Settings.Default.WaitTime} second(s)...");

                                // Check if WaitTime setting is greated than 0 (zero)
                                if (Settings.Default.WaitTime > 0)
                                {
                                    // Wait before retrying
                                    Global.Wait(Settings.Default.WaitTime * 1000);
                                }

                                // This restarts the full verify, including the network check and
                                // disabling the control, and leads back here through
                                // VerifyPublicKeyCompleted.
                                VerifyPublicKey(tries);
                            }
                            else
                            {
                                // After the limit is reached, an Unknown_Failure is recorded. It
                                // is only shown as a debug alert and by the sound, with no dialog.
                                var error =
                                    new ServerError(StatusCodes.Unknown_Failure,
                                        "Failure verifying public key (something went wrong)");
                                errors.Add(error);
                                if (p_DebugMode)
                                {
                                    debug_Add_Settings_Alert($"{error.Status}: {error.Message}",
                                        AlertSeverity.High);
                                }

                                SystemSounds.Asterisk.Play();
                            }
                        }
                        else
                        {
                            // Choice 1 is the "Yes" button. Any other result leaves the key
                            // unchanged.
                            var response = await p_MainDialog.Show("Your key is invalid, would you like to regenerate it now?", "RensaRix", IconTypes.Question,
                                "Yes", "No", string.Empty,
                                true, true, true, 2, 1, 0);
                            if (response.Equals(1))//Yes
                            {
                                RegeneratePublicKey();
                            }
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
        /// Adds an alert only when both title and description are non-empty; otherwise nothing
        /// happens. The alert's click and button events are wired to the alert handlers before it
        /// joins p_Alerts.
        /// </summary>
        private void AddAlert(string alertTitle = "", string alertDescription = "", string fileOrURL = "", AlertSeverity severity = AlertSeverity.Information)
        {
            try
            {
                if (!string.IsNullOrEmpty(alertTitle) && !string.IsNullOrEmpty(alertDescription))
                {
                    var valert = new VirtualAlert(alertTitle, alertDescription, fileOrURL, severity);
                    valert.AlertClicked += AlertClicked;
                    valert.ButtonClicked += AlertButtonClicked;

                    p_Alerts.Add(valert);

                    if (InvokeRequired)
                    {
                        // UpdateAlerts(true) is marshalled to the UI thread when this method is
                        // called from a worker thread.
                        Invoke(new Action(() => UpdateAlerts(true)));
                    }
                    else
                    {
                        UpdateAlerts(true);
                    }
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        /// <summary>
        /// Mirrors AddAlert for threats. It uses the threat click handlers and p_Threats, and
        /// refreshes through UpdateThreats.
        /// </summary>
        private void AddThreat(string alertTitle = "", string alertDescription = "", string fileOrURL = "", AlertSeverity severity = AlertSeverity.Information)
        {
            try
            {
                if (!string.IsNullOrEmpty(alertTitle) && !string.IsNullOrEmpty(alertDescription))
                {
                    var valert = new VirtualAlert(alertTitle, alertDescription, fileOrURL, severity);
                    valert.AlertClicked += ThreatClicked;
                    valert.ButtonClicked += ThreatButtonClicked;

                    p_Threats.Add(valert);

                    if (InvokeRequired)
                    {
                        // Marshals the threat list refresh to the UI thread when called from a
                        // worker thread.
                        Invoke(new Action(() => UpdateThreats(true)));
                    }
                    else
                    {
                        UpdateThreats(true);
                    }
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        /// <summary>
        /// Empties the alert list, hides the dismiss-all button and refreshes. The save argument is
        /// passed through to UpdateAlerts.
        /// </summary>
        private void ClearAlerts(bool save)
        {
            try
            {
                p_Alerts.Clear();
                p_ButtonDismissAll.Visible = false;
                UpdateAlerts(save);
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        /// <summary>
        /// The scroll reset and bounds updates happen between Global.LockWindow(this) and
        /// Global.LockWindow(null). The panel is invalidated only after the unlock call.
        /// </summary>
        private void ClearCategoryPanel()
        {
            try
            {
                p_CategoryPanel.Clear();
                p_TextLocations.Visible = false;

                Global.LockWindow(this);
                // Scrolls back to the top-left so the emptied panel is not shown at an old scroll
                // offset.
                AutoScrollPosition = new Point(0, 0);
                p_CategoryPanel.UpdateBounds();
                UpdateBounds(true);
                Global.LockWindow(null);
                p_CategoryPanel.Invalidate(false, true);
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        /// <summary>
        /// Threat counterpart of ClearAlerts. It also hides the shared dismiss-all button.
        /// </summary>
        private void ClearThreats(bool save)
        {
            try
            {
                p_Threats.Clear();
                p_ButtonDismissAll.Visible = false;
                UpdateThreats(save);
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        /// <summary>
        /// With warnings, the checks run in a fixed order: scan in progress, then antivirus
        /// download, then VPN connected, and otherwise the exit message goes to the parent. Each
        /// warning brings the window forward and returns unless the user picks 1. Without warnings,
        /// a connected VPN is disconnected and nothing else is asked. Any exception is swallowed.
        /// </summary>
        private async Task CloseWindow(bool showWarnings, bool center)
        {
            try
            {
                var response = 0;
                if (showWarnings)
                {
                    // A running scan is detected by the scan panel being docked to fill the
                    // control.
                    if (p_PanelScan.Dock.Equals(DockStyle.Fill))
                    {
                        ShowWindow(center);
                        response = await p_MainDialog.Show("A scan is in progress, are you sure you want to exit?", "RensaRix", IconTypes.Question,
                            "Yes, cancel and exit", "No, keep scanning", string.Empty,
                            true, false, true, 2, 2, 10);
                        // Any result other than 1, including the "keep scanning" choice, cancels
                        // the exit.
                        if (!response.Equals(1))
                        {
                            return;
                        }

                        // The service stops the scan before the exit message is sent.
                        var task = Task.Run(() => p_Communicator.SendCommand(CommandIDs.CancelFullScan, ResponseIDs.Standby_SuccessFail, string.Empty, 100).Result);
                        while (!task.IsCompleted) Application.DoEvents();
                        // Sends the same WM_USER message with wParam 100 to the parent that the
                        // plain exit paths below send.
                        Win32.SendMessage(Parent.Handle, Win32.WM_USER, new IntPtr(100), IntPtr.Zero);
                    }
                    else if (p_CategoryAntivirus.ButtonInstallOrUpgrade.Text.Contains("Installing"))
                    {
                        ShowWindow(center);
                        response = await p_MainDialog.Show("Download is in progress, are you sure you want to exit?", "RensaRix", IconTypes.Question,
                            "Yes, cancel and exit", "No, keep downloading", string.Empty,
                            true, false, true, 2, 2, 10);
                        if (!response.Equals(1))
                        {
                            return;
                        }

                        // Unlike the scan branch, this branch sends no WM_USER 100 message after
                        // the call.
                        InstallAV(true, 1, true);
                    }
                    else if (p_VPNStatus.Connected)
                    {
                        ShowWindow(center);
                        response = await p_MainDialog.Show("You are still connected, are you sure you want to exit?", "RensaRix", IconTypes.Question,
                            "Yes, disconnect and exit", "No, keep me connected", string.Empty,
                            true, false, true, 2, 2, 10);
                        if (!response.Equals(1))
                        {
                            return;
                        }

                        // ToggleVPN is async void, so CloseWindow does not wait for it. An
                        // accepted disconnect stores the exit code 1 in p_ExitOrLogout.
                        ToggleVPN(exitOrLogout: 1);
                    }
                    else
                    {
                        // With nothing in progress, the exit message is sent straight to the
                        // parent window.
                        Win32.SendMessage(Parent.Handle, Win32.WM_USER, new IntPtr(100), IntPtr.Zero);
                    }
                }
                else if (p_VPNStatus.Connected)
                {
                    // Without warnings, a connected VPN is disconnected with exit code 1 instead
                    // of sending the exit message directly.
                    ToggleVPN(exitOrLogout: 1);
                }
                else
                {
                    // Not connected and no warnings requested, so the parent gets the exit message
                    // immediately.
                    Win32.SendMessage(Parent.Handle, Win32.WM_USER, new IntPtr(100), IntPtr.Zero);
                }
            }
            catch
            {
            }
        }
    }
}
