/*
 * Logs the user out and regenerates the account's public key. Logout() and RegeneratePublicKey()
 * each send one command through p_Communicator on a background task, retrying after a null or
 * failed reply up to MaximumTries times with WaitTime seconds between attempts, while the UI
 * thread pumps messages with Application.DoEvents until the task ends. Each then hands its outcome
 * to a matching Completed method, which logs the errors and updates the screen. Logout(bool)
 * chooses whether a running antivirus install or a VPN connection is dealt with first, passing
 * CloseEvents.Logout on to InstallAV or ToggleVPN, and may ask for confirmation before doing so.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;
using Newtonsoft.Json;
using RensaRix.Shared;
using SolnoTia.Backend;

namespace SolnoTia.Frontend
{
    public partial class UI : VirtualUserControl
    {
        #region External UI Event Handlers

        /// <summary>
        /// Sends the logout command only when stored LoginData is present, otherwise records a "Not
        /// logged in" error; in both cases LogoutCompleted runs, so local logout happens even when
        /// the server call fails.
        /// </summary>
        private void Logout()
        {
            // These locals are captured and written by the background lambda, then read on the UI
            // thread after the task completes.
            Command response = null;
            List<ServerError> errors = new List<ServerError>();
            ServiceResponse<StatusCodes, string> result = null;
            bool success = false;
            int tries = 0;

            if (!String.IsNullOrEmpty(Properties.Settings.Default.LoginData))
            {
                // When p_ExitOrLogout already holds Logout, the flag is reset to Neither and the
                // method returns without contacting the server or calling LogoutCompleted, so
                // LoginData is left as it is.
                if (p_ExitOrLogout.Equals((int)CloseEvents.Logout))
                {
                    p_ExitOrLogout = (int)CloseEvents.Neither;
                    return;
                }

                try
                {
                    var task = Task.Run(() =>
                    {
                        while (true)
                        {
                            // Blocks the worker thread on the send; the UI thread stays responsive
                            // through the DoEvents loop below.
                            response = p_Communicator.SendCommand(CommandIDs.Logout, ResponseIDs.Standby_SuccessFail, String.Empty, 100).Result;

                            if (response != null)
                            {
                                // Only ResponseIDs.Response1 counts as success; any other reply is
                                // treated as a failure and retried.
                                success = response.ResponseID.Equals(ResponseIDs.Response1);
                                result = JsonConvert.DeserializeObject<ServiceResponse<StatusCodes, string>>(response.Info);

                                if (!success)
                                {
                                    response = null;

                                    // With MaximumTries = 3 a failing server is asked four times
                                    // in all: tries goes 0, 1, 2, 3 before the check fails and the
                                    // errors are kept.
                                    if (tries < Properties.Settings.Default.MaximumTries)
                                    {
                                        tries++;
                                        Global.LogEvent(GetType(), $"Failure logging out: {tries}/{Properties.Settings.Default.MaximumTries}, retrying in {Properties.Settings.Default.WaitTime} second(s)...");
                                        // WaitTime is in seconds and Global.Wait takes
                                        // milliseconds, so 2 becomes 2000; a value of 0 or less
                                        // retries at once.
                                        if (Properties.Settings.Default.WaitTime > 0) Global.Wait(Properties.Settings.Default.WaitTime * 1000);
                                        continue;
                                    }

                                    // The server's own error list replaces the local one once
                                    // retries are used up.
                                    errors = result.Errors;

                                    if (p_DebugMode)
                                    {
                                        foreach (ServerError error in errors)
                                        {
                                            debug_Add_Settings_Alert($"{error.Status}: {error.Message}", AlertSeverity.High);
                                        }
                                    }

                                    // An audible cue follows a final failure whether or not debug
                                    // mode shows the alerts.
                                    System.Media.SystemSounds.Asterisk.Play();
                                }
                                break;
                            }
                            else
                            {
                                if (tries < Properties.Settings.Default.MaximumTries)
                                {
                                    tries++;
                                    Global.LogEvent(GetType(), $"Logout response is NULL: {tries}/{Properties.Settings.Default.MaximumTries}, retrying in {Properties.Settings.Default.WaitTime} second(s)...");
                                    if (Properties.Settings.Default.WaitTime > 0) Global.Wait(Properties.Settings.Default.WaitTime * 1000);
                                    continue;
                                }
                                else errors.Add(new ServerError(StatusCodes.Null_Response, $"Logout response is NULL, exceeded maximum tries ({Properties.Settings.Default.MaximumTries})"));
                            }

                            break;
                        }
                    });

                    while (!task.IsCompleted) Application.DoEvents();
                }
                catch (Exception ex) { Global.LogEvent(GetType(), ex); }
            }
            else errors.Add(new ServerError(StatusCodes.Logout_Failed, "Not logged in"));

            // Runs on the UI thread after the polling loop, also when the task or the send threw.
            LogoutCompleted(success, errors);
        }

        /// <summary>
        /// Entry point for a logout request; async void, so the surrounding try is what catches
        /// failures from the awaited dialogs.
        /// </summary>
        private async void Logout(bool confirmation)
        {
            try
            {
                int result = 0;

                if (confirmation)
                {
                    // A download in progress is detected only from the install button's caption
                    // containing "Installing".
                    if (p_CategoryAntivirus.ButtonInstallOrUpgrade.Text.Contains("Installing"))
                    {
                        // Only a dialog result of 1 acts on the request; any other value leaves
                        // the download and login untouched.
                        result = await p_MainDialog.Show("Download is in progress, are you sure you want to log out?", "RensaRix", IconTypes.Question, "Yes, cancel and log out", "No, keep downloading", String.Empty, true, false, true, 2, 2, 10);

                        switch (result)
                        {
                            case 1: InstallAV(true, (int)CloseEvents.Logout, true, 0); break;
                        }
                    }
                    else if (p_VPNStatus.Connected)
                    {
                        result = await p_MainDialog.Show("You are still connected, are you sure you want to log out?", "RensaRix", IconTypes.Question, "Yes, disconnect and log out", "No, keep me connected", String.Empty, true, false, true, 2, 2, 10);

                        switch (result)
                        {
                            // The VPN is disconnected with CloseEvents.Logout rather than logging
                            // out directly here.
                            case 1: ToggleVPN(String.Empty, String.Empty, null, false, false, false, (int)CloseEvents.Logout); break;
                        }
                    }
                    else
                    {
                        result = await p_MainDialog.Show("Are you sure you want to log out?", "RensaRix", IconTypes.Question, "Yes", "No", String.Empty, true, false, true, 2, 2, 10);

                        switch (result)
                        {
                            case 1: Logout(); break;
                        }
                    }
                }
                else
                {
                    // Without confirmation the same precedence holds: an install in progress
                    // first, then an open VPN connection, otherwise an immediate logout.
                    if (p_CategoryAntivirus.ButtonInstallOrUpgrade.Text.Contains("Installing")) InstallAV(true, (int)CloseEvents.Logout, true, 0);
                    else if (p_VPNStatus.Connected) ToggleVPN(String.Empty, String.Empty, null, false, false, false, (int)CloseEvents.Logout);
                    else Logout();
                }
            }
            catch (Exception ex) { Global.LogEvent(GetType(), ex); }
        }

        /// <summary>
        /// Finishes a logout on the UI thread, logging the outcome, then clearing local session
        /// state in every case.
        /// </summary>
        private void LogoutCompleted(bool success, List<ServerError> errors)
        {
            // rememberMe is set only after a successful server logout and is passed on to
            // ShowLoginScreen.
            bool rememberMe = false;

            try
            {
                if (success)
                {
                    rememberMe = true;
                    Global.LogEvent(GetType(), "Logged out successfully");
                }
                else
                {
                    Global.LogEvent(GetType(), $"Failure logging out, errors: {errors.Count}");

                    foreach (ServerError error in errors)
                    {
                        Global.LogEvent(GetType(), $"Error status: {error.Status}, Message: {error.Message}");
                    }
                }
            }
            catch (Exception ex) { Global.LogEvent(GetType(), ex); }

            // Cleared after the try block so that even a failed or errored logout ends the local
            // session and saves the empty login data.
            Properties.Settings.Default.LoginData = String.Empty;
            SaveLocalSettings();
            p_Alerts.Clear();
            p_Threats.Clear();
            ShowLoginScreen(true, rememberMe);
        }

        /// <summary>
        /// Asks the service for a new public key; tries carries the count across the recursive
        /// retries made by RegeneratePublicKeyCompleted.
        /// </summary>
        private void RegeneratePublicKey(int tries = 0)
        {
            UpdateNetwork(false, false);

            // A null p_Network after UpdateNetwork stops the request and shows the no-internet
            // state instead.
            if (p_Network is null)
            {
                NoInternetConnection(false, false);
                return;
            }

            Command response = null;
            string publicKey = String.Empty;
            List<ServerError> errors = new List<ServerError>();
            ServiceResponse<StatusCodes, string> result = null;
            bool success = false;

            try
            {
                // An open VPN connection is toggled off with CloseEvents.Neither before the key
                // request is sent.
                if (p_VPNStatus.Connected) ToggleVPN(String.Empty, String.Empty, null, false, false, false, (int)CloseEvents.Neither);

                var task = Task.Run(() =>
                {
                    while (true)
                    {
                        response = p_Communicator.SendCommand(CommandIDs.GenerateUpdatePublicKey, ResponseIDs.Standby_SuccessFail, String.Empty, 100).Result;

                        if (response != null)
                        {
                            success = response.ResponseID.Equals(ResponseIDs.Response1);
                            result = JsonConvert.DeserializeObject<ServiceResponse<StatusCodes, string>>(response.Info);

                            if (success)
                            {
                                // The new key is taken from the Data field of the deserialized
                                // reply.
                                publicKey = result.Data;
                                break;
                            }
                            else
                            {
                                response = null;
                                publicKey = String.Empty;

                                if (tries < Properties.Settings.Default.MaximumTries)
                                {
                                    tries++;
                                    Global.LogEvent(GetType(), $"Failure regenerating public key: {tries}/{Properties.Settings.Default.MaximumTries}, retrying in {Properties.Settings.Default.WaitTime} second(s)...");
                                    if (Properties.Settings.Default.WaitTime > 0) Global.Wait(Properties.Settings.Default.WaitTime * 1000);
                                    continue;
                                }

                                // If the reply did not deserialize, the existing list is kept so
                                // later code never iterates a null list.
                                errors = result?.Errors ?? errors;

                                if (p_DebugMode)
                                {
                                    foreach (ServerError error in errors)
                                    {
                                        debug_Add_Settings_Alert($"{error.Status}: {error.Message}", AlertSeverity.High);
                                    }
                                }

                                System.Media.SystemSounds.Asterisk.Play();
                            }
                            break;
                        }
                        else
                        {
                            if (tries < Properties.Settings.Default.MaximumTries)
                            {
                                tries++;
                                Global.LogEvent(GetType(), $"RegeneratePublicKey response is NULL: {tries}/{Properties.Settings.Default.MaximumTries}, retrying in {Properties.Settings.Default.WaitTime} second(s)...");
                                if (Properties.Settings.Default.WaitTime > 0) Global.Wait(Properties.Settings.Default.WaitTime * 1000);
                                continue;
                            }
                            else errors.Add(new ServerError(StatusCodes.Null_Response, $"RegeneratePublicKey response is NULL, exceeded maximum tries ({Properties.Settings.Default.MaximumTries})"));
                        }

                        break;
                    }
                });

                while (!task.IsCompleted) Application.DoEvents();
            }
            catch (Exception ex) { Global.LogEvent(GetType(), ex); }

            // tries is passed as updated by the lambda, so a further retry from the Completed
            // method continues the same count.
            RegeneratePublicKeyCompleted(publicKey, errors, tries);
        }

        /// <summary>
        /// Judges success by a non-empty key rather than by the reply's status, then reacts to the
        /// kind of failure.
        /// </summary>
        private void RegeneratePublicKeyCompleted(string publicKey, List<ServerError> errors, int tries)
        {
            try
            {
                if (!String.IsNullOrEmpty(publicKey))
                {
                    Global.LogEvent(GetType(), "Public key regenerated successfully");
                    p_LabelKeyGenerated1.Text = publicKey;
                }
                else
                {
                    Global.LogEvent(GetType(), $"Failure regenerating public key, errors: {errors.Count}");

                    bool unauthorized = false;

                    foreach (ServerError error in errors)
                    {
                        Global.LogEvent(GetType(), $"Error status: {error.Status}, Message: {error.Message}");

                        // Any single Unauthorized_Request among the errors is enough to trigger a
                        // logout.
                        if (error.Status.Equals(StatusCodes.Unauthorized_Request)) unauthorized = true;
                    }

                    if (unauthorized)
                    {
                        Global.LogEvent(GetType(), "Unauthorized request, logging out...");
                        // Returns right after logging out, so the key labels and regenerate button
                        // are left unchanged.
                        Logout();
                        return;
                    }
                    else if (errors.Count.Equals(0))
                    {
                        if (tries < Properties.Settings.Default.MaximumTries)
                        {
                            tries++;
                            Global.LogEvent(GetType(), $"Failure regenerating public key {tries}/{Properties.Settings.Default.MaximumTries}, retrying in {Properties.Settings.Default.WaitTime} second(s)...");
                            if (Properties.Settings.Default.WaitTime > 0) Global.Wait(Properties.Settings.Default.WaitTime * 1000);
                            // Retries recursively with the incremented count; each call waits
                            // WaitTime first and again checks the network.
                            RegeneratePublicKey(tries);
                            return;
                        }
                        else
                        {
                            // Once tries reaches MaximumTries with no reported errors, an
                            // Unknown_Failure is built for the debug alert and the method returns
                            // without touching the labels.
                            ServerError error = new ServerError(StatusCodes.Unknown_Failure, "Failure regenerating public key (something went wrong)");
                            errors.Add(error);

                            if (p_DebugMode)
                            {
                                debug_Add_Settings_Alert($"{error.Status}: {error.Message}", AlertSeverity.High);
                            }

                            System.Media.SystemSounds.Asterisk.Play();
                            return;
                        }
                    }
                    else p_LabelKeyGenerated1.Text = String.Empty;
                }
            }
            catch (Exception ex) { Global.LogEvent(GetType(), ex); }

            // Reached after a success and after the reported-error path, so the button is disabled
            // and the status text is set in both cases.
            p_LabelKeyGenerated2.Text = "Generated just now";
            p_ButtonRegenerateKey2.Enabled = false;
        }
        #endregion External UI Event Handlers
    }
}
