/*
 * Fetches the user's settings from the backend service, caches them, and copies them into the
 * settings controls; it also updates the antivirus install panel when an install attempt ends.
 * Each loader runs a blocking retry loop on a thread-pool task. Meanwhile the UI thread spins on
 * Application.DoEvents so the window keeps painting. Then the loader hands its result to a
 * matching Completed method that fills the controls. The p_*Cached fields hold the results and
 * also act as a gate: a loader only contacts the service when its cache field is null, and
 * otherwise reapplies the cached values. The tries count goes from each loader to its Completed
 * method so retries stay bounded across both.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;
using RensaRix.Shared;
using SolnoTia.Backend;

namespace SolnoTia.Frontend
{
    public partial class UI : VirtualUserControl
    {
        /// <summary>
        /// Sets the antivirus panel's text and the follow-up action once an install attempt
        /// returns. A non-null startTime means the attempt produced a start time, and a null one
        /// means it failed. The branch taken inside is decided by p_CategoryAntivirus.StartTime and
        /// p_ExitOrLogout, not by the parameters themselves.
        /// </summary>
        private async void InstallAVCompleted(DateTime? startTime, List<ServerError> errors, int tries)
        {
            try
            {
                // A start time was returned, so the stored StartTime decides whether the install
                // is in progress or was cancelled. This branch dereferences StartTime.Value, so it
                // expects the category's StartTime to be set.
                if (startTime != null)
                {
                    // A stored start time in the year 1970 is read as a cancelled install rather
                    // than a running one. Its month then selects what happens next.
                    if (p_CategoryAntivirus.StartTime.Value.Year.Equals(1970))
                    {
                        p_CategoryAntivirus.Description = "Installation cancelled";
                        p_CategoryAntivirus.ButtonInstallOrUpgrade.Text = "  Install now";

                        // Month 2 closes the window and month 3 logs out, the same pair of actions
                        // that p_ExitOrLogout values 1 and 2 pick in the failure branch below. Any
                        // other month just re-enables the UI.
                        if (p_CategoryAntivirus.StartTime.Value.Month.Equals(2))
                        {
                            await CloseWindow(false, false);
                        }
                        else if (p_CategoryAntivirus.StartTime.Value.Month.Equals(3))
                        {
                            Logout();
                        }
                        else
                        {
                            // Re-enables the menu, alerts and VPN areas, but leaves the antivirus,
                            // manual scan and settings areas disabled.
                            EnableControls(enable: true, includeMenu: true, includeAlerts: true, includeVPN: true, includeAntivirus: false,
                                includeManualScan: false, includeSettings: false);
                        }
                    }
                    else
                    {
                        // The install is running, so the button starts at 0% and the description
                        // says the remaining time is still being worked out.
                        p_CategoryAntivirus.Description = "Installing, calculating time remaining";
                        p_CategoryAntivirus.ButtonInstallOrUpgrade.Text = "      Installing (0%)...";
                    }
                }
                else
                {
                    // No start time came back, so the install is reported as failed and the button
                    // goes back to its install label.
                    p_CategoryAntivirus.Description = "Installation failed, try again later";
                    p_CategoryAntivirus.ButtonInstallOrUpgrade.Text = "  Install now";
                    // p_ExitOrLogout records an exit or logout the user asked for while the
                    // install was busy. A value of 1 closes the window, 2 logs out, and anything
                    // else leaves the app open with the UI re-enabled.
                    if (p_ExitOrLogout.Equals(1))
                    {
                        await CloseWindow(false, false);
                    }
                    else if (p_ExitOrLogout.Equals(2))
                    {
                        Logout();
                    }
                    else
                    {
                        EnableControls(enable: true, includeMenu: true, includeAlerts: true, includeVPN: true, includeAntivirus: false,
                            includeManualScan: false, includeSettings: false);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from the awaited CloseWindow, is logged here rather
                // than rethrown. Rethrowing from an async void method would tear down the process.
                Global.LogEvent(GetType(), ex);
            }
        }

        /// <summary>
        /// Loads the addons, advanced VPN, app and VPN settings with one backend command, then
        /// passes the outcome to LoadAllSettingsCompleted. With no network it reports the lost
        /// connection instead and does not call the completion method. The tries argument lets a
        /// caller continue an earlier retry count.
        /// </summary>
        private void LoadAllSettings(bool showWindow = false, int tries = 0)
        {
            // The network state is refreshed first, so a null p_Network here means there is no
            // connection right now.
            UpdateNetwork(true, false);
            if (p_Network == null)
            {
                NoInternetConnection(false, logout: false);
            }
            else
            {
                // These locals are captured and assigned by the background lambda, and they are
                // read again after the task finishes. tries is the method parameter, so retries
                // made inside the task are visible when it is passed on.
                Command command = null;
                List<ServerError> errors = new List<ServerError>();
                ServiceResponse<StatusCodes, JsonSettings[]> result = null;
                bool success = false;
                try
                {
                    // The service is only called when at least one cache is empty. When all four
                    // caches are set, errors stays empty and the completion method just reapplies
                    // the cached values. p_AntivirusSettingsCached is checked here, but this
                    // method never fills it.
                    if (p_AddonsCached == null || p_AdvancedVPNSettingsCached == null || p_AntivirusSettingsCached == null || p_AppSettingsCached == null || p_VPNSettingsCached == null)
                    {
                        // The send blocks on GetResult, so it runs on a thread-pool task to keep
                        // that blocking off the UI thread.
                        Task task = Task.Run(() =>
                        {
                            while (true)
                            {
                                // The request carries the current control state as a JSON array of
                                // two settings objects, addons first and app settings second.
                                List<JsonSettings> responseData = new List<JsonSettings>();
                                responseData.Add(new Addons(disableWebcam: p_OptionWebcam.Checked, disableMicrophone: p_OptionMicrophone.Checked,
                                    realTimeProtection: p_OptionRealTime.Checked, emptyRecycleBin: p_CheckEmptyRecycleBin.Checked,
                                    closeWebBrowser: p_CheckCloseWebBrowser.Checked, cleanTempFiles: p_CheckCleanTempFiles.Checked,
                                    clearBrowsingData: p_CheckClearBrowsingData.Checked, ignoreFilter: p_TextIgnore.Text));
                                // Three of the app settings come from the local
                                // Properties.Settings store and only OpenOnStartup comes from a
                                // control.
                                responseData.Add(new AppSettings(hideToTray: Properties.Settings.Default.HideToTray, hotKeys: Properties.Settings.Default.HotKeys,
                                    openOnStartup: p_OptionOpenOnStartup.Checked, showInfoTips: Properties.Settings.Default.ShowInfoTips));

                                // Blocks this worker thread until the service answers. A null
                                // command means no response arrived, which is retried separately
                                // below.
                                command = p_Communicator.SendCommand(CommandIDs.LoadAllSettings, ResponseIDs.Standby_SuccessFail, 
                                    JsonConvert.SerializeObject(responseData.ToArray())).GetAwaiter().GetResult();
                                if (command != null)
                                {
                                    // Only Response1 counts as success. Any other response ID goes
                                    // to the failure branch.
                                    success = command.ResponseID.Equals(ResponseIDs.Response1);
                                    // The envelope is parsed before the success check because the
                                    // failure branch needs result.Status and result.Errors.
                                    result = JsonConvert.DeserializeObject<ServiceResponse<StatusCodes, JsonSettings[]>>(command.Info);
                                    if (success)
                                    {
                                        // The array is cut out of the raw JSON text instead of
                                        // using the parsed result. Everything up to and including
                                        // the first ":[" is dropped. For example,
                                        // {"status":0,"data":[{A},{B}],"errors":[]} becomes
                                        // {A},{B}],"errors":[]}.
                                        if (command.Info.Contains(":["))
                                        {
                                            command.Info = command.Info.Substring(command.Info.IndexOf(":[") + 2);
                                        }

                                        // Drops everything after the first "}]," and keeps the
                                        // closing brace, so the example above becomes {A},{B}.
                                        if (command.Info.Contains("}],"))
                                        {
                                            command.Info = command.Info.Substring(0, command.Info.IndexOf("}],") + 1);
                                        }

                                        // Objects are only split out and cached when at least one
                                        // "},{" separator is present. A reply with just one
                                        // settings object caches nothing here but still counts as
                                        // success.
                                        if (command.Info.Contains("},{"))
                                        {
                                            // Splitting on "},{" removes the braces at each join.
                                            // For {A},{B} the pieces are "{A" and "B}", and the
                                            // checks below add back the missing brace so each
                                            // piece becomes a complete object again. This relies
                                            // on no nested object boundary spelling "},{" inside a
                                            // settings object.
                                            foreach (string rawCachedResult in command.Info.Split(new string[] { "},{" }, StringSplitOptions.RemoveEmptyEntries))
                                            {
                                                string cachedResult = rawCachedResult;
                                                if (!cachedResult.StartsWith("{"))
                                                {
                                                    cachedResult = "{" + rawCachedResult;
                                                }
                                                if (!cachedResult.EndsWith("}"))
                                                {
                                                    cachedResult += "}";
                                                }

                                                // Each object's type is worked out from a property
                                                // name it contains, tested in this order:
                                                // disableWebcam, killSwitch, hideToTray,
                                                // splitTunneling. The first match wins, and an
                                                // object matching none of them is ignored.
                                                if (cachedResult.Contains("disableWebcam"))
                                                {
                                                    Addons addons = JsonConvert.DeserializeObject<Addons>(cachedResult);
                                                    p_AddonsCached = addons;
                                                }
                                                else if (cachedResult.Contains("killSwitch"))
                                                {
                                                    AdvancedVPNSettings advancedVPNSettings = JsonConvert.DeserializeObject<AdvancedVPNSettings>(cachedResult);
                                                    p_AdvancedVPNSettingsCached = advancedVPNSettings;
                                                }
                                                else if (cachedResult.Contains("hideToTray"))
                                                {
                                                    AppSettings appSettings = JsonConvert.DeserializeObject<AppSettings>(cachedResult);
                                                    p_AppSettingsCached = appSettings;
                                                }
                                                else if (cachedResult.Contains("splitTunneling"))
                                                {
                                                    VPNSettings vpnSettings = JsonConvert.DeserializeObject<VPNSettings>(cachedResult);
                                                    p_VPNSettingsCached = vpnSettings;
                                                }
                                            }
                                        }
                                        // Leaves the retry loop after a success, even if some
                                        // caches are still null. The completion method logs each
                                        // cache that is still missing.
                                        break;
                                    }
                                    else
                                    {
                                        // A failed load clears every cache, so no partial result
                                        // from an earlier attempt survives.
                                        command = null;
                                        p_AddonsCached = null;
                                        p_AdvancedVPNSettingsCached = null;
                                        p_AppSettingsCached = null;
                                        p_VPNSettingsCached = null;
                                        // A failure is retried while tries is below MaximumTries,
                                        // unless the token was rejected, which stops at once. For
                                        // example, with MaximumTries 3 and tries starting at 0,
                                        // the command is sent up to four times: the first attempt
                                        // plus three retries.
                                        if (tries < Properties.Settings.Default.MaximumTries && !result.Status.Equals(StatusCodes.Bad_Bearer_Token))
                                        {
                                            tries++;
                                            Global.LogEvent(GetType(), $"Failure loading All settings: {tries}/{Properties.Settings.Default.MaximumTries}, " +
                                                $"retrying in {Properties.Settings.Default.WaitTime} second(s)...");
                                            if (Properties.Settings.Default.WaitTime > 0)
                                            {
                                                // WaitTime is in seconds and Global.Wait is given
                                                // milliseconds. A WaitTime of 2 waits 2000, and a
                                                // WaitTime of 0 retries immediately.
                                                Global.Wait(Properties.Settings.Default.WaitTime * 1000);
                                            }
                                            continue;
                                        }
                                        else
                                        {
                                            // The server's own error list replaces the local list.
                                            // From here on the completion method sees a non-empty
                                            // list if the server sent any errors.
                                            errors = result.Errors;
                                            if (p_DebugMode)
                                            {
                                                foreach (ServerError error in errors)
                                                {
                                                    debug_Add_Settings_Alert($"{error.Status}: {error.Message}", AlertSeverity.High);
                                                }
                                            }
                                            // The beep is the only signal to the user when debug
                                            // mode is off.
                                            System.Media.SystemSounds.Asterisk.Play();
                                            break;
                                        }
                                    }
                                }
                                else if (tries < Properties.Settings.Default.MaximumTries)
                                {
                                    // No response was received. This is retried with the same
                                    // limit and delay as a failed response, but there is no token
                                    // check because no status is available.
                                    tries++;
                                    Global.LogEvent(GetType(), $"LoadAllSettings response is NULL: {tries}/{Properties.Settings.Default.MaximumTries}, " +
                                        $"retrying in {Properties.Settings.Default.WaitTime} second(s)...");
                                    if (Properties.Settings.Default.WaitTime > 0)
                                    {
                                        Global.Wait(Properties.Settings.Default.WaitTime * 1000);
                                    }
                                    continue;
                                }
                                else
                                {
                                    // After the retries are used up, a synthetic Null_Response
                                    // error is recorded, so the completion method takes its
                                    // failure path.
                                    errors.Add(new ServerError(StatusCodes.Null_Response,
                                        $"LoadAllSettings response is NULL, exceeded maximum tries ({Properties.Settings.Default.MaximumTries})"));
                                    break;
                                }
                            }
                        }); while (!task.IsCompleted)
                        {
                            // Pumps the message queue while the worker runs, so the window keeps
                            // repainting and handling input. This also means user events can run
                            // in the middle of this method.
                            Application.DoEvents();
                        }
                        // An exception thrown inside the task, for example while parsing a reply,
                        // shows up as a faulted task. It is logged and turned into an
                        // Unknown_Failure error so the completion method sees a failure.
                        if (task.IsFaulted)
                        {
                            Global.LogEvent(GetType(), task.Exception);
                            errors.Add(new ServerError(StatusCodes.Unknown_Failure, "Failure loading All settings (something went wrong)"));
                        }
                    }
                }
                catch (Exception ex)
                {
                    // This only catches exceptions thrown on this thread. The completion method
                    // below is still called afterwards.
                    Global.LogEvent(GetType(), ex);
                }
                // Called on every path once the network check has passed, whether the load
                // succeeded, failed or was skipped because the caches were already set.
                LoadAllSettingsCompleted(errors, showWindow, tries);
            }
        }

        /// <summary>
        /// Copies the four cached settings groups into their controls when the load reported no
        /// errors, then shows the window if asked. Each group is applied on its own, so a null
        /// cache only skips its own controls. Exceptions are logged, and the window is still shown
        /// afterwards.
        /// </summary>
        private void LoadAllSettingsCompleted(List<ServerError> errors, bool showWindow, int tries)
        {
            try
            {
                // Any error at all skips the whole apply step and leaves the controls as they
                // were.
                if (errors.Count.Equals(0))
                {
                    Global.LogEvent(GetType(), "All settings loaded successfully");
                    // The addons cache fills the webcam, microphone and real-time toggles, the
                    // cleanup checkboxes and the ignore filter text.
                    if (p_AddonsCached != null)
                    {
                        Global.LogEvent(GetType(), $"Cached add-ons loaded successfully: {p_AddonsCached}");
                        p_OptionWebcam.Checked = p_AddonsCached.DisableWebcam;
                        p_OptionMicrophone.Checked = p_AddonsCached.DisableMicrophone;
                        p_OptionRealTime.Checked = p_AddonsCached.RealTimeProtection;
                        p_CheckEmptyRecycleBin.Checked = p_AddonsCached.EmptyRecycleBin;
                        p_CheckCloseWebBrowser.Checked = p_AddonsCached.CloseWebBrowser;
                        p_CheckCleanTempFiles.Checked = p_AddonsCached.CleanTempFiles;
                        p_CheckClearBrowsingData.Checked = p_AddonsCached.ClearBrowsingData;
                        p_TextIgnore.Text = p_AddonsCached.IgnoreFilter;
                        // The ignore button is disabled because the filter text now matches the
                        // saved value, so there is nothing to save yet.
                        p_ButtonIgnore.Enabled = false;
                    }
                    else
                    {
                        Global.LogEvent(GetType(), "Loading all settings failed, p_AddonsCached is null");
                    }

                    // The advanced VPN cache fills the kill switch, the protected-app list, the
                    // public key with its age, and the default port.
                    if (p_AdvancedVPNSettingsCached != null)
                    {
                        Global.LogEvent(GetType(), $"Cached advanced VPN settings loaded successfully: {p_AdvancedVPNSettingsCached}");

                        DateTime now = DateTime.Now;
                        // The key's age is measured against local time. The label shows only the
                        // largest non-zero unit of this span.
                        TimeSpan timeSpan = now.Subtract(p_AdvancedVPNSettingsCached.PublicKeyUpdated);
                        string keyAge = "Generated ";
                        bool enableRegenerateKeyButton = false;

                        p_OptionKillSwitch.Checked = p_AdvancedVPNSettingsCached.KillSwitch;

                        // Add protected applications to the list.
                        if (p_AdvancedVPNSettingsCached.Applications != null)
                        {
                            // Only paths that still exist as files are listed, so removed programs
                            // are silently skipped. A null Applications list adds nothing.
                            foreach (string protectedApp in p_AdvancedVPNSettingsCached.Applications)
                            {
                                if (System.IO.File.Exists(protectedApp))
                                {
                                    // The icon is added before the item and the item gets the last
                                    // image index, so each row's ImageIndex points to its own
                                    // icon.
                                    p_ImageListAppGuard.Images.Add(System.Drawing.Icon.ExtractAssociatedIcon(protectedApp));
                                    // The row title is the file name without its extension,
                                    // title-cased with en-US rules, and the directory is shown as
                                    // a sub-item. For example, C:\Tools\myapp.exe shows as "Myapp"
                                    // with "C:\Tools".
                                    ListViewItem protectedAppListViewItem = new ListViewItem(
                                        new System.Globalization.CultureInfo("en-US", false).TextInfo.ToTitleCase(
                                            System.IO.Path.GetFileNameWithoutExtension(protectedApp)));
                                    protectedAppListViewItem.SubItems.Add(System.IO.Path.GetDirectoryName(protectedApp));
                                    protectedAppListViewItem.ImageIndex = p_ImageListAppGuard.Images.Count - 1;
                                    p_ListAppGuard.Items.Add(protectedAppListViewItem);
                                }
                            }
                        }

                        // Picks the largest non-zero unit from days, then hours, then minutes. For
                        // example, a span of 1 day 3 hours gives "Generated 1 day ago" and 5 hours
                        // 20 minutes gives "Generated 5 hours ago". Either one enables
                        // regeneration.
                        if (timeSpan.Days > 0)
                        {
                            keyAge += timeSpan.Days.ToString();
                            if (timeSpan.Days.Equals(1))
                            {
                                keyAge += " day ago";
                            }
                            else
                            {
                                keyAge += " days ago";
                            }
                            enableRegenerateKeyButton = true;
                        }
                        else if (timeSpan.Hours > 0)
                        {
                            keyAge += timeSpan.Hours.ToString();
                            if (timeSpan.Hours.Equals(1))
                            {
                                keyAge += " hour ago";
                            }
                            else
                            {
                                keyAge += " hours ago";
                            }
                            enableRegenerateKeyButton = true;
                        }
                        else if (timeSpan.Minutes > 0)
                        {
                            keyAge += timeSpan.Minutes.ToString();
                            if (timeSpan.Minutes.Equals(1))
                            {
                                keyAge += " minute ago";
                            }
                            else
                            {
                                keyAge += " minutes ago";
                            }

                            // Regeneration is allowed once the key is at least a minute old. For
                            // example, 90 seconds is read as Minutes 1, which gives "Generated 1
                            // minute ago" with the button enabled.
                            if (timeSpan.Minutes >= 1)
                            {
                                enableRegenerateKeyButton = true;
                            }
                        }
                        else
                        {
                            // Under a minute, the age is shown in seconds and the regenerate
                            // button stays disabled. For example, 45 seconds gives "Generated 45
                            // seconds ago".
                            keyAge += timeSpan.Seconds.ToString();
                            if (timeSpan.Seconds.Equals(1))
                            {
                                keyAge += " second ago";
                            }
                            else
                            {
                                keyAge += " seconds ago";
                            }
                        }

                        // The first label shows the public key itself and the second shows its
                        // age.
                        p_LabelKeyGenerated1.Text = p_AdvancedVPNSettingsCached.PublicKey;
                        p_LabelKeyGenerated2.Text = keyAge;
                        p_ButtonRegenerateKey2.Enabled = enableRegenerateKeyButton;
                        // Maps each known port value to its fixed position in the port combo, 0 to
                        // index 0 through 58237 to index 8. So the combo's item order has to match
                        // these cases. A port not listed leaves SelectedIndex as it was.
                        switch (p_AdvancedVPNSettingsCached.DefaultPort)
                        {
                            case 0:
                                {
                                    p_ComboDefaultPort.SelectedIndex = 0;
                                    break;
                                }

                            case 51820:
                                {
                                    p_ComboDefaultPort.SelectedIndex = 1;
                                    break;
                                }

                            case 1194:
                                {
                                    p_ComboDefaultPort.SelectedIndex = 2;
                                    break;
                                }

                            case 2049:
                                {
                                    p_ComboDefaultPort.SelectedIndex = 3;
                                    break;
                                }

                            case 2050:
                                {
                                    p_ComboDefaultPort.SelectedIndex = 4;
                                    break;
                                }

                            case 30587:
                                {
                                    p_ComboDefaultPort.SelectedIndex = 5;
                                    break;
                                }

                            case 41893:
                                {
                                    p_ComboDefaultPort.SelectedIndex = 6;
                                    break;
                                }

                            case 48574:
                                {
                                    p_ComboDefaultPort.SelectedIndex = 7;
                                    break;
                                }

                            case 58237:
                                {
                                    p_ComboDefaultPort.SelectedIndex = 8;
                                    break;
                                }
                        }

                        p_ComboDefaultPort.Tag = null;
                        // The text is only copied when an item is selected, because -1 would be an
                        // invalid index into Items.
                        if (p_ComboDefaultPort.SelectedIndex >= 0)
                        {
                            p_ComboDefaultPort.Text = p_ComboDefaultPort.Items[p_ComboDefaultPort.SelectedIndex];
                        }
                        // Save starts disabled because the shown port is the loaded one.
                        // p_SelectedIndex keeps that loaded index.
                        p_ButtonSavePort.Enabled = false;
                        p_SelectedIndex = p_ComboDefaultPort.SelectedIndex;
                    }
                    else
                    {
                        Global.LogEvent(GetType(), "Loading all settings failed, p_AdvancedVPNSettingsCached is null");
                    }

                    // Only OpenOnStartup comes from the server here. The hot keys, info tips and
                    // hide-to-tray toggles are read from the local Properties.Settings store.
                    if (p_AppSettingsCached != null)
                    {
                        Global.LogEvent(GetType(), $"Cached app settings loaded successfully: {p_AppSettingsCached}");
                        p_OptionOpenOnStartup.Checked = p_AppSettingsCached.OpenOnStartup;
                        p_OptionHotKeys.Checked = Properties.Settings.Default.HotKeys;
                        p_OptionShowInfoTips.Checked = Properties.Settings.Default.ShowInfoTips;
                        p_OptionHideToTray.Checked = Properties.Settings.Default.HideToTray;
                    }
                    else
                    {
                        Global.LogEvent(GetType(), "Loading all settings failed, p_AppSettingsCached is null");
                    }

                    // The VPN cache fills split tunneling, IPv6 protection, the auto-connect
                    // choice, the trusted networks and the VPN-plus choice.
                    if (p_VPNSettingsCached != null)
                    {
                        Global.LogEvent(GetType(), $"Cached VPN settings loaded successfully: {p_VPNSettingsCached}");
                        p_OptionSplitTunneling.Checked = p_VPNSettingsCached.SplitTunneling;
                        p_OptionIPv6Protection.Checked = p_VPNSettingsCached.IPv6Protection;

                        // AutoConnect values 0 to 3 each check exactly one of the four options.
                        // Any other value leaves all four unchecked. DropShadow follows Checked,
                        // so only the chosen option is drawn raised.
                        p_OptionOff.Checked = p_VPNSettingsCached.AutoConnect.Equals(0);
                        p_OptionOff.DropShadow = p_OptionOff.Checked;
                        p_OptionWiFi.Checked = p_VPNSettingsCached.AutoConnect.Equals(1);
                        p_OptionWiFi.DropShadow = p_OptionWiFi.Checked;
                        p_OptionUntrusted.Checked = p_VPNSettingsCached.AutoConnect.Equals(2);
                        p_OptionUntrusted.DropShadow = p_OptionUntrusted.Checked;
                        p_OptionAlways.Checked = p_VPNSettingsCached.AutoConnect.Equals(3);
                        p_OptionAlways.DropShadow = p_OptionAlways.Checked;

                        // Each trusted network name becomes its own VirtualNetwork control, wired
                        // to NetworkClicked and added to the category panel. Existing entries are
                        // not cleared first.
                        foreach (string network in p_VPNSettingsCached.TrustedNetworks)
                        {
                            VirtualNetwork trustedNetwork = new VirtualNetwork(network);
                            trustedNetwork.MouseClick += NetworkClicked;
                            trustedNetwork.UpdateFonts();
                            p_CategoryPanel.Networks.Add(trustedNetwork);
                            trustedNetwork.Invalidate();
                        }

                        // VPNPlus follows the same one-of-four mapping: 0 is ads, 1 is malware, 2
                        // is everything and 3 is disabled.
                        p_OptionAds.Checked = p_VPNSettingsCached.VPNPlus.Equals(0);
                        p_OptionAds.DropShadow = p_OptionAds.Checked;
                        p_OptionMalware.Checked = p_VPNSettingsCached.VPNPlus.Equals(1);
                        p_OptionMalware.DropShadow = p_OptionMalware.Checked;
                        p_OptionEverything.Checked = p_VPNSettingsCached.VPNPlus.Equals(2);
                        p_OptionEverything.DropShadow = p_OptionEverything.Checked;
                        p_OptionDisabled.Checked = p_VPNSettingsCached.VPNPlus.Equals(3);
                        p_OptionDisabled.DropShadow = p_OptionDisabled.Checked;
                    }
                    else
                    {
                        Global.LogEvent(GetType(), "Loading all settings failed, p_VPNSettingsCached is null");
                    }
                }
                else
                {
                    // On failure only the error count is logged here. The details were already
                    // shown as debug alerts in the loader.
                    Global.LogEvent(GetType(), $"Failure loading All settings, errors: {errors.Count}");
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
            
            // The window is shown after the apply step whether or not loading worked, and even if
            // an exception was caught above.
            if (showWindow)
            {
                ShowWindow(center: true);
            }
        }

        /// <summary>
        /// Loads only the addons settings. It uses the same background retry loop as
        /// LoadAllSettings and then hands p_AddonsCached to LoadAddonsCompleted. Unlike
        /// LoadAllSettings, it does not check the network first.
        /// </summary>
        private void LoadAddons(bool showWindow = false, int tries = 0)
        {
            Command command = null;
            List<ServerError> errors = new List<ServerError>();
            ServiceResponse<StatusCodes, Addons> result = null;
            bool success = false;
            try
            {
                // A cached addons object skips the request entirely, and the completion method
                // just reapplies it.
                if (p_AddonsCached == null)
                {
                    Task task = Task.Run(() =>
                    {
                        while (true)
                        {
                            // The request body is the current addons control state serialized as a
                            // single object.
                            Addons responseData =
                                new Addons(disableWebcam: p_OptionWebcam.Checked, disableMicrophone: p_OptionMicrophone.Checked,
                                            realTimeProtection: p_OptionRealTime.Checked, emptyRecycleBin: p_CheckEmptyRecycleBin.Checked,
                                            closeWebBrowser: p_CheckCloseWebBrowser.Checked, cleanTempFiles: p_CheckCleanTempFiles.Checked,
                                            clearBrowsingData: p_CheckClearBrowsingData.Checked, ignoreFilter: p_TextIgnore.Text);
                            // Blocks the worker thread on the response. A null result goes to the
                            // null-response retry branch.
                            command = p_Communicator.SendCommand(CommandIDs.LoadAddons, ResponseIDs.Standby_SuccessFail,
                                JsonConvert.SerializeObject(responseData)).GetAwaiter().GetResult();
                            if (command != null)
                            {
                                success = command.ResponseID.Equals(ResponseIDs.Response1);
                                result = JsonConvert.DeserializeObject<ServiceResponse<StatusCodes, Addons>>(command.Info);
                                if (success)
                                {
                                    // Success caches the Data part of the parsed envelope, which
                                    // can be null if the server sent none.
                                    p_AddonsCached = result.Data;
                                    break;
                                }
                                else
                                {
                                    command = null;
                                    p_AddonsCached = null;
                                    // Retries under the same limit as LoadAllSettings, and a
                                    // Bad_Bearer_Token status stops it at once. For example, with
                                    // MaximumTries 2 there are at most three sends.
                                    if (tries < Properties.Settings.Default.MaximumTries && !result.Status.Equals(StatusCodes.Bad_Bearer_Token))
                                    {
                                        tries++;
                                        Global.LogEvent(GetType(), $"Failure loading Add-ons: {tries}/{Properties.Settings.Default.MaximumTries}, " +
                                            $"retrying in {Properties.Settings.Default.WaitTime} second(s)...");
                                        if (Properties.Settings.Default.WaitTime > 0)
                                        {
                                            Global.Wait(Properties.Settings.Default.WaitTime * 1000);
                                        }
                                        continue;
                                    }
                                    else
                                    {
                                        // The server's errors are kept so the completion method
                                        // can look for an Unauthorized_Request among them.
                                        errors = result.Errors;
                                        if (p_DebugMode)
                                        {
                                            foreach (ServerError error in errors)
                                            {
                                                debug_Add_Settings_Alert($"{error.Status}: {error.Message}", AlertSeverity.High);
                                            }
                                        }
                                        System.Media.SystemSounds.Asterisk.Play();
                                        break;
                                    }
                                }
                            }
                            else if (tries < Properties.Settings.Default.MaximumTries)
                            {
                                // A missing response is retried with the same limit and delay, but
                                // without any status check.
                                tries++;
                                Global.LogEvent(GetType(), $"LoadAddons response is NULL: {tries}/{Properties.Settings.Default.MaximumTries}, " +
                                    $"retrying in {Properties.Settings.Default.WaitTime} second(s)...");
                                if (Properties.Settings.Default.WaitTime > 0)
                                {
                                    Global.Wait(Properties.Settings.Default.WaitTime * 1000);
                                }
                                continue;
                            }
                            else
                            {
                                // After the null-response retries are used up, this synthetic
                                // error ensures the completion method does not treat the outcome
                                // as an empty failure.
                                errors.Add(new ServerError(StatusCodes.Null_Response,
                                    $"LoadAddons response is NULL, exceeded maximum tries ({Properties.Settings.Default.MaximumTries})"));
                                break;
                            }
                        }
                    }); while (!task.IsCompleted)
                    {
                        // Keeps the UI responsive while the worker loops. User events can run here
                        // before the completion method is called.
                        Application.DoEvents();
                    }
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }

            // The cache is passed in rather than a local, so an already-cached object and a newly
            // loaded one are handled the same way.
            LoadAddonsCompleted(p_AddonsCached, errors, showWindow, tries);
        }

        /// <summary>
        /// Applies the loaded addons to the controls, or handles the failure. An unauthorised error
        /// logs out. A failure with no errors retries by calling LoadAddons again. Any other
        /// failure resets the controls to off. Only the success and reset paths go on to refresh
        /// real-time protection, show the window and open the addons settings.
        /// </summary>
        private void LoadAddonsCompleted(Addons addons, List<ServerError> errors, bool showWindow, int tries)
        {
            try
            {
                // A non-null addons object counts as success even if errors is not empty.
                if (addons != null)
                {
                    Global.LogEvent(GetType(), $"Add-ons loaded successfully: {addons}");
                    p_OptionWebcam.Checked = addons.DisableWebcam;
                    p_OptionMicrophone.Checked = addons.DisableMicrophone;
                    p_OptionRealTime.Checked = addons.RealTimeProtection;
                    p_CheckEmptyRecycleBin.Checked = addons.EmptyRecycleBin;
                    p_CheckCloseWebBrowser.Checked = addons.CloseWebBrowser;
                    p_CheckCleanTempFiles.Checked = addons.CleanTempFiles;
                    p_CheckClearBrowsingData.Checked = addons.ClearBrowsingData;
                    p_TextIgnore.Text = addons.IgnoreFilter;
                    p_ButtonIgnore.Enabled = false;
                }
                else
                {
                    Global.LogEvent(GetType(), $"Failure loading Add-ons, errors: {errors.Count}");

                    // Every error is logged. A single Unauthorized_Request anywhere in the list is
                    // enough to trigger logout.
                    bool unauthorised = false;
                    foreach (ServerError error in errors)
                    {
                        Global.LogEvent(GetType(), $"Error status: {error.Status}, Message: {error.Message}");
                        if (error.Status.Equals(StatusCodes.Unauthorized_Request))
                        {
                            unauthorised = true;
                        }
                    }

                    // Logging out returns at once, so the real-time refresh, window and settings
                    // steps below do not run.
                    if (unauthorised)
                    {
                        Global.LogEvent(GetType(), "Unauthorized request, logging out...");
                        Logout();
                        return;
                    }
                    else
                    {
                        // An empty error list with no addons means the loader failed without a
                        // server error, for example because the task faulted. That case gets its
                        // own retry, counted with the same tries value.
                        if (errors.Count.Equals(0))
                        {
                            if (tries < Properties.Settings.Default.MaximumTries)
                            {
                                tries++;
                                Global.LogEvent(GetType(), $"Failure loading Add-ons {tries}/{Properties.Settings.Default.MaximumTries}, " +
                                    $"retrying in {Properties.Settings.Default.WaitTime} second(s)...");
                                if (Properties.Settings.Default.WaitTime > 0)
                                {
                                    Global.Wait(Properties.Settings.Default.WaitTime * 1000);
                                }
                                // The retry is a new full LoadAddons call carrying the raised
                                // tries count. That call runs its own completion, so this one
                                // returns straight away to avoid showing the window twice.
                                LoadAddons(showWindow, tries);
                                return;
                            }
                            else
                            {
                                // Once tries reaches MaximumTries, an Unknown_Failure is added for
                                // the debug alert and the method returns without refreshing or
                                // showing anything.
                                ServerError error = new ServerError(StatusCodes.Unknown_Failure, "Failure loading Add-ons (something went wrong)");
                                errors.Add(error);
                                if (p_DebugMode)
                                {
                                    debug_Add_Settings_Alert($"{error.Status}: {error.Message}", AlertSeverity.High);
                                }
                                System.Media.SystemSounds.Asterisk.Play();
                                return;
                            }
                        }
                        else
                        {
                            // The server sent errors that were not authorisation errors, so every
                            // addon toggle is turned off and the ignore filter is cleared before
                            // the window is shown.
                            p_OptionWebcam.Checked = false;
                            p_OptionMicrophone.Checked = false;
                            p_OptionRealTime.Checked = false;
                            p_CheckEmptyRecycleBin.Checked = false;
                            p_CheckCloseWebBrowser.Checked = false;
                            p_CheckCleanTempFiles.Checked = false;
                            p_CheckClearBrowsingData.Checked = false;
                            p_TextIgnore.Text = string.Empty;
                            p_ButtonIgnore.Enabled = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
            
            // Runs after a successful apply or after the reset. The early returns above skip it.
            UpdateRealTime(showAddons: true);
            if (showWindow)
            {
                ShowWindow(center: true);
            }
            // Opens the settings view on the addons section without showing the window again,
            // since that was handled just above.
            ShowSettings(showWindow: false, accountSettings: false, appSettings: false, addons: true);
        }

        /// <summary>
        /// Loads the advanced VPN settings with the same background retry loop as LoadAddons and
        /// hands p_AdvancedVPNSettingsCached to LoadAdvancedVPNSettingsCompleted. The request needs
        /// no settings from the UI.
        /// </summary>
        private void LoadAdvancedVPNSettings(bool showWindow = false, int tries = 0)
        {
            Command command = null;
            List<ServerError> errors = new List<ServerError>();
            ServiceResponse<StatusCodes, AdvancedVPNSettings> result = null;
            bool success = false;
            try
            {
                // A cached value skips the request, and the cached object is passed straight on.
                if (p_AdvancedVPNSettingsCached == null)
                {
                    Task task = Task.Run(() =>
                    {
                        while (true)
                        {
                            // The command carries an empty body because this load sends no client
                            // state.
                            command = p_Communicator.SendCommand(CommandIDs.LoadAdvancedVPNSettings, ResponseIDs.Standby_SuccessFail, string.Empty).GetAwaiter().GetResult();
                            if (command != null)
                            {
                                success = command.ResponseID.Equals(ResponseIDs.Response1);
                                result = JsonConvert.DeserializeObject<ServiceResponse<StatusCodes, AdvancedVPNSettings>>(command.Info);
                                if (success)
                                {
                                    // Success caches the Data part of the envelope for the
                                    // completion method to apply.
                                    p_AdvancedVPNSettingsCached = result.Data;
                                    break;
                                }
                                else
                                {
                                    command = null;
                                    p_AdvancedVPNSettingsCached = null;
                                    // Retries while tries is below MaximumTries. A
                                    // Bad_Bearer_Token status ends the loop after the first
                                    // failure.
                                    if (tries < Properties.Settings.Default.MaximumTries && !result.Status.Equals(StatusCodes.Bad_Bearer_Token))
                                    {
                                        tries++;
                                        Global.LogEvent(GetType(), $"Failure loading Advanced VPN settings: {tries}/{Properties.Settings.Default.MaximumTries}, " +
                                            $"retrying in {Properties.Settings.Default.WaitTime} second(s)...");
                                        if (Properties.Settings.Default.WaitTime > 0)
                                        {
                                            Global.Wait(Properties.Settings.Default.WaitTime * 1000);
                                        }
                                        continue;
                                    }
                                    else
                                    {
                                        // The server's errors replace the local list and are shown
                                        // as debug alerts when debug mode is on.
                                        errors = result.Errors;
                                        if (p_DebugMode)
                                        {
                                            foreach (ServerError error in errors)
                                            {
                                                debug_Add_Settings_Alert($"{error.Status}: {error.Message}", AlertSeverity.High);
                                            }
                                        }
                                        System.Media.SystemSounds.Asterisk.Play();
                                        break;
                                    }
                                }
                            }
                            else if (tries < Properties.Settings.Default.MaximumTries)
                            {
                                // A null response is retried with the same count and delay as the
                                // other loaders.
                                tries++;
                                Global.LogEvent(GetType(), $"LoadAdvancedVPNSettings response is NULL: {tries}/{Properties.Settings.Default.MaximumTries}, " +
                                    $"retrying in {Properties.Settings.Default.WaitTime} second(s)...");
                                if (Properties.Settings.Default.WaitTime > 0)
                                {
                                    Global.Wait(Properties.Settings.Default.WaitTime * 1000);
                                }
                                continue;
                            }
                            else
                            {
                                // After the retries are used up, a Null_Response error is recorded
                                // so the completion method sees why the cache is still null.
                                errors.Add(new ServerError(StatusCodes.Null_Response,
                                    $"LoadAdvancedVPNSettings response is NULL, exceeded maximum tries ({Properties.Settings.Default.MaximumTries})"));
                                break;
                            }
                        }
                    }); while (!task.IsCompleted)
                    {
                        // Pumps UI messages until the worker finishes. An exception in the task is
                        // not turned into an error here.
                        Application.DoEvents();
                    }
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }

            // The completion method gets the cache field, the collected errors and the final tries
            // count, so it can decide whether to retry again.
            LoadAdvancedVPNSettingsCompleted(p_AdvancedVPNSettingsCached, errors, showWindow, tries);
        }
    }
}
