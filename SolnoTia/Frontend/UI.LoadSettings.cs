using Microsoft.WindowsAPICodePack.Net;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Media;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;
using RensaRix.Shared;
using RensaRix.Shared.AV;
using SolnoTia.Backend;
using SolnoTia.Properties;
namespace SolnoTia.Frontend
{
    /// <summary>
    /// User Interface form
    /// </summary>
    /// <remarks>
    /// Name: UI <br />
    /// Date: 11/16/2019
    /// </remarks>
    public partial class UI : VirtualUserControl
    {
        #region Methods
        /// <summary>
        /// Event that occurs after loading advanced VPN settings
        /// </summary>
        /// <param name="advancedVPNSettings">
        /// Advanced VPN settings
        /// </param>
        /// <param name="errors">
        /// Errors if error response code
        /// </param>
        /// <param name="showWindow">
        /// If <see langword="true" /> will show wait otherwise wont
        /// </param>
        /// <param name="tries">
        /// Number of tries
        /// </param>
        /// <returns>
        /// Nothing
        /// </returns>
        /// <remarks>
        /// Name: LoadAdvancedVPNSettingsCompleted <br />
        /// Date: 03/11/2020
        /// </remarks>
        private void LoadAdvancedVPNSettingsCompleted(AdvancedVPNSettings advancedVPNSettings, List<ServerError> errors, Boolean showWindow, Int32 tries)
        {
            // clear custom networks
            p_CategoryPanel.Networks.Clear();
            // clear application guard
            p_ListAppGuard.Items.Clear();
            // try to add settings
            try
            {
                // set state selection
                p_OptionStateSelection.Checked = Settings.Default.StateSelection;
                // check if response is good
                if (advancedVPNSettings != null)
                {
                    // log
                    Global.LogEvent(GetType(), String.Format("Advanced VPN settings loaded successfully: {0}", advancedVPNSettings));

                    // get current time
                    DateTime now = DateTime.Now;
                    // get time since public key updated
                    TimeSpan updatedElapsed = now.Subtract(advancedVPNSettings.PublicKeyUpdated);
                    // create label
                    String updatedFormatted = "Generated ";
                    // able to regenerate
                    Boolean enableRegenerate = false;
                    // set kill switch
                    p_OptionKillSwitch.Checked = advancedVPNSettings.KillSwitch;
                    // go through applications
                    if (advancedVPNSettings.Applications != null)
                    {
                        // Only paths that still exist on disk are listed, and missing ones are
                        // skipped without a log entry. The item list was cleared above but the
                        // image list was not, so each item's ImageIndex is taken as Count - 1
                        // right after its icon is added. That pairs each item with its own icon
                        // only while nothing else adds an image between the two steps. The display
                        // name is title-cased with a fixed en-US culture so it does not change
                        // with the user's locale, for example "my app.exe" shows as "My App",
                        // while words already in capitals are left unchanged. If extracting an
                        // icon throws, the catch below skips every later step of this branch, so
                        // the key label, the regenerate button and the default port keep their
                        // earlier values.
                        foreach (String application in advancedVPNSettings.Applications)
                        {
                            // check if application exists
                            if (File.Exists(application))
                            {
                                // get application icon
                                p_ImageListAppGuard.Images.Add(Icon.ExtractAssociatedIcon(application));
                                // create item
                                ListViewItem item = new ListViewItem(new CultureInfo("en-US", false).TextInfo.ToTitleCase(Path.GetFileNameWithoutExtension(application)));
                                // add details
                                item.SubItems.Add(Path.GetDirectoryName(application));
                                // add details
                                item.ImageIndex = p_ImageListAppGuard.Images.Count - 1;
                                // add to list
                                p_ListAppGuard.Items.Add(item);
                            }
                        }
                    }
                    // day difference
                    if (updatedElapsed.Days > 0)
                    {
                        // add days
                        updatedFormatted += updatedElapsed.Days;
                        // check day
                        if (updatedElapsed.Days.Equals(1))
                        {
                            // add singular
                            updatedFormatted += " day ago";
                        }
                        else
                        {
                            // add plural
                            updatedFormatted += " days ago";
                        }
                        // can regenerate
                        enableRegenerate = true;
                    }
                    // hour difference
                    else if (updatedElapsed.Hours > 0)
                    {
                        // add hours
                        updatedFormatted += updatedElapsed.Hours;
                        // check hours
                        if (updatedElapsed.Hours.Equals(1))
                        {
                            // add singular
                            updatedFormatted += " hour ago";
                        }
                        else
                        {
                            // add plural
                            updatedFormatted += " hours ago";
                        }
                        // can regenerate
                        enableRegenerate = true;
                    }
                    // minute difference
                    else if (updatedElapsed.Minutes > 0)
                    {
                        // add minutes
                        updatedFormatted += updatedElapsed.Minutes;
                        // check minutes
                        if (updatedElapsed.Minutes.Equals(1))
                        {
                            // add singular
                            updatedFormatted += " minute ago";
                        }
                        else
                        {
                            // add plural
                            updatedFormatted += " minutes ago";
                        }
                        // check regenerate
                        if (updatedElapsed.Minutes >= 1)
                        {
                            // can regenerate
                            enableRegenerate = true;
                        }
                    }
                    // second difference
                    else
                    {
                        // add seconds
                        updatedFormatted += updatedElapsed.Seconds;
                        // check seconds
                        if (updatedElapsed.Seconds.Equals(1))
                        {
                            // add singular
                            updatedFormatted += " second ago";
                        }
                        else
                        {
                            // add plural
                            updatedFormatted += " seconds ago";
                        }
                    }
                    // set label public key
                    p_LabelKeyGenerated1.Text = advancedVPNSettings.PublicKey;
                    // set label generated
                    p_LabelKeyGenerated2.Text = updatedFormatted;
                    // set regenerate
                    p_ButtonRegenerateKey2.Enabled = enableRegenerate;
                    // set combo box default port
                    switch (advancedVPNSettings.DefaultPort)
                    {
                        // random
                        case (Int32)NetworkDefaultPorts.RANDOM:
                            {
                                // set selected
                                p_ComboDefaultPort.SelectedIndex = 0;
                                // break
                                break;
                            }
                        // wireguard
                        case (Int32)NetworkDefaultPorts.WIREGUARD:
                            {
                                // set selected
                                p_ComboDefaultPort.SelectedIndex = 1;
                                // break
                                break;
                            }
                        // openvpn
                        case (Int32)NetworkDefaultPorts.OPENVPN:
                            {
                                // set selected
                                p_ComboDefaultPort.SelectedIndex = 2;
                                // break
                                break;
                            }
                        // admiralvpn
                        case (Int32)NetworkDefaultPorts.ADMIRALVPN:
                            {
                                // set selected
                                p_ComboDefaultPort.SelectedIndex = 3;
                                // break
                                break;
                            }
                        // innetcloak
                        case (Int32)NetworkDefaultPorts.INNETCLOAK:
                            {
                                // set selected
                                p_ComboDefaultPort.SelectedIndex = 4;
                                // break
                                break;
                            }
                        // admiralguard
                        case (Int32)NetworkDefaultPorts.ADMIRALGUARD:
                            {
                                // set selected
                                p_ComboDefaultPort.SelectedIndex = 5;
                                // break
                                break;
                            }
                        // expressvpn
                        case (Int32)NetworkDefaultPorts.EXPRESSVPN:
                            {
                                // set selected
                                p_ComboDefaultPort.SelectedIndex = 6;
                                // break
                                break;
                            }
                        // nordvpn
                        case (Int32)NetworkDefaultPorts.NORDVPN:
                            {
                                // set selected
                                p_ComboDefaultPort.SelectedIndex = 7;
                                // break
                                break;
                            }
                        // privateinternetaccess
                        case (Int32)NetworkDefaultPorts.PRIVATEINTERNETACCESS:
                            {
                                // set selected
                                p_ComboDefaultPort.SelectedIndex = 8;
                                // break
                                break;
                            }
                    }
                    // clear tag
                    p_ComboDefaultPort.Tag = null;
                    // set current list text
                    p_ComboDefaultPort.Text = p_ComboDefaultPort.Items[p_ComboDefaultPort.SelectedIndex];
                    // deactivate button
                    p_ButtonSavePort.Enabled = false;
                    // set selected index
                    p_SelectedIndex = p_ComboDefaultPort.SelectedIndex;
                }
                // invalid response code
                else
                {
                    // log
                    Global.LogEvent(GetType(), String.Format("Failure loading Advanced VPN settings, errors: {0}", errors.Count));

                    // unauthorized request initialized
                    Boolean unauthorizedRequest = false;
                    // go through errors
                    foreach (ServerError error in errors)
                    {
                        // log
                        Global.LogEvent(GetType(), String.Format("Error status: {0}, Message: {1}", error.Status, error.Message));
                        // check unauthorized
                        if (error.Status.Equals(StatusCodes.Unauthorized_Request))
                        {
                            // set unauthorized
                            unauthorizedRequest = true;
                        }
                    }
                    // check if unauthorized
                    if (unauthorizedRequest)
                    {
                        // log
                        Global.LogEvent(GetType(), "Unauthorized request, logging out...");

                        // log them out
                        Logout();
                        // stop
                        return;
                    }
                    // check count
                    if (errors.Count.Equals(0))
                    {
                        // check maximum tries
                        if (tries < Settings.Default.MaximumTries)
                        {
                            // increase tries
                            tries++;
                            // log
                            Global.LogEvent(GetType(), String.Format("Failure loading Advanced VPN settings {0}/{1}, retrying in {2} second(s)...", tries, Settings.Default.MaximumTries, Settings.Default.WaitTime));
                            // check wait time
                            if (Settings.Default.WaitTime > 0)
                            {
                                // waits app
                                Global.Wait(Settings.Default.WaitTime * 1000);
                            }
                            // reload advanced VPN settings
                            LoadAdvancedVPNSettings(showWindow, tries);
                            // stop
                            return;
                        }
                        // create null response
                        ServerError nullResponse = new ServerError(StatusCodes.Unknown_Failure, "Failure loading Advanced VPN settings (something went wrong)");
                        // add to errors
                        errors.Add(nullResponse);
                        // debug
                        if (p_DebugMode)
                        {
                            // add alert
                            debug_Add_Settings_Alert(String.Format("{0}: {1}", nullResponse.Status, nullResponse.Message), AlertSeverity.High);
                        }
                        // play sound
                        SystemSounds.Asterisk.Play();
                        // stop
                        return;
                    }
                    // set kill switch
                    p_OptionKillSwitch.Checked = false;
                    // set label public key
                    p_LabelKeyGenerated1.Text = String.Empty;
                    // set label generated
                    p_LabelKeyGenerated2.Text = "Generated just now";
                    // set regenerate
                    p_ButtonRegenerateKey2.Enabled = false;
                    // set combo box default
                    p_ComboDefaultPort.SelectedIndex = 0;
                    // clear tag
                    p_ComboDefaultPort.Tag = null;
                    // set current list text
                    p_ComboDefaultPort.Text = p_ComboDefaultPort.Items[p_ComboDefaultPort.SelectedIndex];
                    // deactivate button
                    p_ButtonSavePort.Enabled = false;
                    // set selected index
                    p_SelectedIndex = p_ComboDefaultPort.SelectedIndex;
                }
            }
            // catch all errors
            catch (Exception ex)
            {
                // log
                Global.LogEvent(GetType(), ex, false, true, true, "LoadAdvancedVPNSettingsCompleted");
            }
            // check if show window
            if (showWindow)
            {
                // shows user interface
                ShowWindow(true);
            }
            // show account info
            ShowAccountInfo(false, false, false, false);
            // show alerts panel
            ShowAlertsPanel(false, false, false, false);
            // show antivirus settings
            ShowAntivirusSettings(false, false, false, false);
            // show VPN settings
            ShowVPNSettings(false, true, false, false, false, false, false);
            // invalidate
            Invalidate();
        }
        /// <summary>
        /// Loads antivirus settings
        /// </summary>
        /// <param name="showWindow">
        /// If <see langword="true" /> will show wait otherwise wont
        /// </param>
        /// <param name="tries">
        /// Number of tries
        /// </param>
        /// <returns>
        /// Nothing
        /// </returns>
        /// <remarks>
        /// Name: LoadAntivirusSettings <br />
        /// Date: 03/25/2020
        /// </remarks>
        private void LoadAntivirusSettings(Boolean showWindow = false, Int32 tries = 0)
        {
            // command responses
            Command response = null;
            // response errors
            List<ServerError> errors = new List<ServerError>();
            // command pair
            ServiceResponse<StatusCodes, AntivirusSettings> result = null;
            // success
            Boolean success = false;
            // try to load
            try
            {
                // check if not cached
                if (p_AntivirusSettingsCached == null)
                {
                    // task to process
                    System.Threading.Tasks.Task task = System.Threading.Tasks.Task.Run(() =>
                    {
                        // send responses
                        while (true)
                        {
                            // send container
                            response = p_Communicator.SendCommand(CommandIDs.LoadAntivirusSettings, ResponseIDs.Standby_SuccessFail, String.Empty, 100).Result;
                            // check response
                            if (response != null)
                            {
                                // grab success
                                success = response.ResponseID.Equals(ResponseIDs.Response1);
                                // get pair
                                result = Newtonsoft.Json.JsonConvert.DeserializeObject<ServiceResponse<StatusCodes, AntivirusSettings>>(response.Info);
                                // check success
                                if (success)
                                {
                                    // cache antivirus settings
                                    p_AntivirusSettingsCached = result.Data;
                                    // stop
                                    return;
                                }
                                else
                                {
                                    // clear response
                                    response = null;
                                    // clear antivirus settings cached
                                    p_AntivirusSettingsCached = null;
                                    // check maximum tries
                                    if ((tries < Settings.Default.MaximumTries) && !result.Status.Equals(StatusCodes.Bad_Bearer_Token))
                                    {
                                        // increase tries
                                        tries++;
                                        // log
                                        Global.LogEvent(GetType(), String.Format("Failure loading Antivirus settings: {0}/{1}, retrying in {2} second(s)...", tries, Settings.Default.MaximumTries, Settings.Default.WaitTime));
                                        // check wait time
                                        if (Settings.Default.WaitTime > 0)
                                        {
                                            // waits app
                                            Global.Wait(Settings.Default.WaitTime * 1000);
                                        }
                                        // continue
                                        continue;
                                    }
                                    // set errors
                                    errors = result.Errors;
                                    // debug
                                    if (p_DebugMode)
                                    {
                                        // show errors
                                        foreach (ServerError error in errors)
                                        {
                                            // add alert
                                            debug_Add_Settings_Alert(String.Format("{0}: {1}", error.Status, error.Message), AlertSeverity.High);
                                        }
                                    }
                                    // play sound
                                    SystemSounds.Asterisk.Play();
                                    // stop
                                    return;
                                }
                            }
                            else
                            {
                                // check maximum tries
                                if (tries < Settings.Default.MaximumTries)
                                {
                                    // increase tries
                                    tries++;
                                    // log
                                    Global.LogEvent(GetType(), String.Format("LoadAntivirusSettings response is NULL: {0}/{1}, retrying in {2} second(s)...", tries, Settings.Default.MaximumTries, Settings.Default.WaitTime));
                                    // check wait time
                                    if (Settings.Default.WaitTime > 0)
                                    {
                                        // waits app
                                        Global.Wait(Settings.Default.WaitTime * 1000);
                                    }
                                    // continue
                                    continue;
                                }
                                // stop
                                break;
                            }
                        }
                        // add null response
                        errors.Add(new ServerError(StatusCodes.Null_Response, String.Format("LoadAntivirusSettings response is NULL, exceeded maximum tries ({0})", Settings.Default.MaximumTries)));

                    });
                    // wait for task to complete
                    while (!task.IsCompleted)
                    {
                        // wait for UI
                        Application.DoEvents();
                    }
                }
            }
            // catch all errors
            catch (Exception ex)
            {
                // log
                Global.LogEvent(GetType(), ex, false, true, true, "LoadAntivirusSettings");
            }
            // settings loaded
            LoadAntivirusSettingsCompleted(p_AntivirusSettingsCached, errors, showWindow, tries);
        }
        /// <summary>
        /// Event that occurs after loading antivirus settings
        /// </summary>
        /// <param name="antivirusSettings">
        /// Antivirus settings
        /// </param>
        /// <param name="errors">
        /// Errors if error response code
        /// </param>
        /// <param name="showWindow">
        /// If <see langword="true" /> will show wait otherwise wont
        /// </param>
        /// <param name="tries">
        /// Number of tries
        /// </param>
        /// <returns>
        /// Nothing
        /// </returns>
        /// <remarks>
        /// Name: LoadAntivirusSettingsCompleted <br />
        /// Date: 03/25/2020
        /// </remarks>
        private void LoadAntivirusSettingsCompleted(AntivirusSettings antivirusSettings, List<ServerError> errors, Boolean showWindow, Int32 tries)
        {
            // try to add settings
            try
            {
                // clear exclusions
                p_ListExclusions.Items.Clear();
                // check if response is good
                if (antivirusSettings != null)
                {
                    // log
                    Global.LogEvent(GetType(), String.Format("Antivirus settings loaded successfully: {0}", antivirusSettings));

                    // set cloud protection
                    p_OptionCloudProtection.Checked = antivirusSettings.CloudProtection;
                    // set continuous protection
                    p_OptionContinuousProtection.Checked = Settings.Default.ContinuousProtection;
                    // set light
                    p_OptionLight.Checked = antivirusSettings.ProtectionTier.Equals(AntivirusProtectionTier.Light);
                    // set light drop shadow
                    p_OptionLight.DropShadow = p_OptionLight.Checked;
                    // set balanced
                    p_OptionBalanced.Checked = antivirusSettings.ProtectionTier.Equals(AntivirusProtectionTier.Balanced);
                    // set balanced drop shadow
                    p_OptionBalanced.DropShadow = p_OptionBalanced.Checked;
                    // set full
                    p_OptionFull.Checked = antivirusSettings.ProtectionTier.Equals(AntivirusProtectionTier.Full);
                    // set full drop shadow
                    p_OptionFull.DropShadow = p_OptionFull.Checked;
                    // go through exclusions
                    if (antivirusSettings.Exclusions != null)
                    {
                        // log
                        Global.LogEvent(GetType(), String.Format("Exclusions loaded successfully: {0}", antivirusSettings.Exclusions.Count));

                        // go through exclusions
                        foreach (String exclusion in antivirusSettings.Exclusions)
                        {
                            // check if exclusion is file
                            if (File.Exists(exclusion))
                            {
                                // get application icon
                                p_ImageListExclusions.Images.Add(Icon.ExtractAssociatedIcon(exclusion));
                                // create item
                                ListViewItem item = new ListViewItem(Path.GetFileName(exclusion));
                                // add details
                                item.SubItems.Add(Path.GetDirectoryName(exclusion));
                                // add details
                                item.ImageIndex = p_ImageListExclusions.Images.Count - 1;
                                // add to list
                                p_ListExclusions.Items.Add(item);
                            }
                            // check if exclusion is directory
                            else if (Directory.Exists(exclusion))
                            {
                                // create directory and path
                                String directoryText = exclusion;
                                // The path column stays empty for short entries such as a drive
                                // root like "C:\". Those keep the full text as their name, and the
                                // Parent lookup below is never reached for them, since a root has
                                // no parent directory. Longer entries are split, for example
                                // "C:\Tools" shows "Tools" with the path "C:\". The cut is made on
                                // string length only, so any entry of three characters or fewer is
                                // treated as a root. Every directory adds another copy of the same
                                // folder image, so the Count - 1 index stays aligned with the item
                                // just created.
                                String pathText = String.Empty;
                                // create directory info
                                DirectoryInfo directoryInfo = new DirectoryInfo(exclusion);
                                // check if not root
                                if (exclusion.Length > 3)
                                {
                                    // set directory
                                    directoryText = directoryInfo.Name;
                                    // set path
                                    pathText = directoryInfo.Parent.FullName;
                                }
                                // get application icon
                                p_ImageListExclusions.Images.Add(Resources.Directory);
                                // create item
                                ListViewItem item = new ListViewItem(directoryText);
                                // add details
                                item.SubItems.Add(pathText);
                                // add details
                                item.ImageIndex = p_ImageListExclusions.Images.Count - 1;
                                // add to list
                                p_ListExclusions.Items.Add(item);
                            }
                        }
                    }
                }
                // invalid response code
                else
                {
                    // log
                    Global.LogEvent(GetType(), String.Format("Failure loading Antivirus settings, errors: {0}", errors.Count));

                    // unauthorized request initialized
                    Boolean unauthorizedRequest = false;
                    // go through errors
                    foreach (ServerError error in errors)
                    {
                        // log
                        Global.LogEvent(GetType(), String.Format("Error status: {0}, Message: {1}", error.Status, error.Message));
                        // check unauthorized
                        if (error.Status.Equals(StatusCodes.Unauthorized_Request))
                        {
                            // set unauthorized
                            unauthorizedRequest = true;
                        }
                    }
                    // check if unauthorized
                    if (unauthorizedRequest)
                    {
                        // log
                        Global.LogEvent(GetType(), "Unauthorized request, logging out...");

                        // log them out
                        Logout();
                        // stop
                        return;
                    }
                    // check count
                    if (errors.Count.Equals(0))
                    {
                        // check maximum tries
                        if (tries < Settings.Default.MaximumTries)
                        {
                            // increase tries
                            tries++;
                            // log
                            Global.LogEvent(GetType(), String.Format("Failure loading Antivirus settings {0}/{1}, retrying in {2} second(s)...", tries, Settings.Default.MaximumTries, Settings.Default.WaitTime));
                            // check wait time
                            if (Settings.Default.WaitTime > 0)
                            {
                                // waits app
                                Global.Wait(Settings.Default.WaitTime * 1000);
                            }
                            // reload antivirus settings
                            LoadAntivirusSettings(showWindow, tries);
                            // stop
                            return;
                        }
                        // create null response
                        ServerError nullResponse = new ServerError(StatusCodes.Unknown_Failure, "Failure loading Antivirus settings (something went wrong)");
                        // add to errors
                        errors.Add(nullResponse);
                        // debug
                        if (p_DebugMode)
                        {
                            // add alert
                            debug_Add_Settings_Alert(String.Format("{0}: {1}", nullResponse.Status, nullResponse.Message), AlertSeverity.High);
                        }
                        // play sound
                        SystemSounds.Asterisk.Play();
                        // stop
                        return;
                    }
                    // set cloud protection
                    p_OptionCloudProtection.Checked = false;
                    // set continuous protection
                    p_OptionContinuousProtection.Checked = false;
                    // set light
                    p_OptionLight.Checked = false;
                    // set light drop shadow
                    p_OptionLight.DropShadow = false;
                    // set balanced
                    p_OptionBalanced.Checked = true;
                    // set balanced drop shadow
                    p_OptionBalanced.DropShadow = true;
                    // set full
                    p_OptionFull.Checked = false;
                    // set full drop shadow
                    p_OptionFull.DropShadow = false;
                }
            }
            // catch all errors
            catch (Exception ex)
            {
                // log
                Global.LogEvent(GetType(), ex, false, true, true, "LoadAntivirusSettingsCompleted");
            }
            // check if show window
            if (showWindow)
            {
                // shows user interface
                ShowWindow(true);
            }
            // show account info
            ShowAccountInfo(false, false, false, false);
            // show alerts panel
            ShowAlertsPanel(false, false, false, false);
            // show VPN settings
            ShowVPNSettings(false, false, false, false, false, false, false);
            // show antivirus settings
            ShowAntivirusSettings(false, true, false, false);
            // invalidate
            Invalidate();
        }
        /// <summary>
        /// Loads app settings
        /// </summary>
        /// <param name="showWindow">
        /// If <see langword="true" /> will show wait otherwise wont
        /// </param>
        /// <param name="tries">
        /// Number of tries
        /// </param>
        /// <returns>
        /// Nothing
        /// </returns>
        /// <remarks>
        /// Name: LoadAppSettings <br />
        /// Date: 04/03/2020
        /// </remarks>
        private void LoadAppSettings(Boolean showWindow = false, Int32 tries = 0)
        {
            // command responses
            Command response = null;
            // response errors
            List<ServerError> errors = new List<ServerError>();
            // command pair
            ServiceResponse<StatusCodes, RensaRix.Shared.AppSettings> result = null;
            // success
            Boolean success = false;
            // try to load
            try
            {
                // check if not cached
                if (p_AppSettingsCached == null)
                {
                    // task to process
                    System.Threading.Tasks.Task task = System.Threading.Tasks.Task.Run(() =>
                    {
                        // send responses
                        while (true)
                        {
                            // new app settings to compare
                            AppSettings currentAppSettings = new AppSettings(Settings.Default.HideToTray, Settings.Default.HotKeys, p_OptionOpenOnStartup.Checked, Settings.Default.ShowInfoTips);
                            // send container
                            response = p_Communicator.SendCommand(CommandIDs.LoadAppSettings, ResponseIDs.Standby_SuccessFail, Newtonsoft.Json.JsonConvert.SerializeObject(currentAppSettings), 100).Result;
                            // check response
                            if (response != null)
                            {
                                // grab success
                                success = response.ResponseID.Equals(ResponseIDs.Response1);
                                // get pair
                                result = Newtonsoft.Json.JsonConvert.DeserializeObject<ServiceResponse<StatusCodes, RensaRix.Shared.AppSettings>>(response.Info);
                                // check success
                                if (success)
                                {
                                    // cache App settings
                                    p_AppSettingsCached = result.Data;
                                    // stop
                                    return;
                                }
                                else
                                {
                                    // clear response
                                    response = null;
                                    // clear app settings cached
                                    p_AppSettingsCached = null;
                                    // check maximum tries
                                    if ((tries < Settings.Default.MaximumTries) && !result.Status.Equals(StatusCodes.Bad_Bearer_Token))
                                    {
                                        // increase tries
                                        tries++;
                                        // log
                                        Global.LogEvent(GetType(), String.Format("Failure loading App settings: {0}/{1}, retrying in {2} second(s)...", tries, Settings.Default.MaximumTries, Settings.Default.WaitTime));
                                        // check wait time
                                        if (Settings.Default.WaitTime > 0)
                                        {
                                            // waits app
                                            Global.Wait(Settings.Default.WaitTime * 1000);
                                        }
                                        // continue
                                        continue;
                                    }
                                    // set errors
                                    errors = result.Errors;
                                    // debug
                                    if (p_DebugMode)
                                    {
                                        // show errors
                                        foreach (ServerError error in errors)
                                        {
                                            // add alert
                                            debug_Add_Settings_Alert(String.Format("{0}: {1}", error.Status, error.Message), AlertSeverity.High);
                                        }
                                    }
                                    // play sound
                                    SystemSounds.Asterisk.Play();
                                    // stop
                                    return;
                                }
                            }
                            else
                            {
                                // check maximum tries
                                if (tries < Settings.Default.MaximumTries)
                                {
                                    // increase tries
                                    tries++;
                                    // log
                                    Global.LogEvent(GetType(), String.Format("LoadAppSettings response is NULL: {0}/{1}, retrying in {2} second(s)...", tries, Settings.Default.MaximumTries, Settings.Default.WaitTime));
                                    // check wait time
                                    if (Settings.Default.WaitTime > 0)
                                    {
                                        // waits app
                                        Global.Wait(Settings.Default.WaitTime * 1000);
                                    }
                                    // continue
                                    continue;
                                }
                                // stop
                                break;
                            }
                        }
                        // add null response
                        errors.Add(new ServerError(StatusCodes.Null_Response, String.Format("LoadAppSettings response is NULL, exceeded maximum tries ({0})", Settings.Default.MaximumTries)));

                    });
                    // wait for task to complete
                    while (!task.IsCompleted)
                    {
                        // wait for UI
                        Application.DoEvents();
                    }
                }
            }
            // catch all errors
            catch (Exception ex)
            {
                // log
                Global.LogEvent(GetType(), ex, false, true, true, "LoadAppSettings");
            }
            // settings loaded
            LoadAppSettingsCompleted(p_AppSettingsCached, errors, showWindow, tries);
        }
        /// <summary>
        /// Event that occurs after loading app settings
        /// </summary>
        /// <param name="appSettings">
        /// App settings
        /// </param>
        /// <param name="errors">
        /// Errors if error response code
        /// </param>
        /// <param name="showWindow">
        /// If <see langword="true" /> will show wait otherwise wont
        /// </param>
        /// <param name="tries">
        /// Number of tries
        /// </param>
        /// <returns>
        /// Nothing
        /// </returns>
        /// <remarks>
        /// Name: LoadAppSettingsCompleted <br />
        /// Date: 04/03/2020
        /// </remarks>
        private void LoadAppSettingsCompleted(AppSettings appSettings, List<ServerError> errors, Boolean showWindow, Int32 tries)
        {
            // try to add settings
            try
            {
                // check if response is good
                if (appSettings != null)
                {
                    // log
                    Global.LogEvent(GetType(), String.Format("App settings loaded successfully: {0}", appSettings));

                    // set open on startup
                    p_OptionOpenOnStartup.Checked = appSettings.OpenOnStartup;
                    // set hot keys
                    p_OptionHotKeys.Checked = Settings.Default.HotKeys;
                    // set show informational tips
                    p_OptionShowInfoTips.Checked = Settings.Default.ShowInfoTips;
                    // set hide to tray
                    p_OptionHideToTray.Checked = Settings.Default.HideToTray;
                }
                // invalid response code
                else
                {
                    // log
                    Global.LogEvent(GetType(), String.Format("Failure loading App settings, errors: {0}", errors.Count));

                    // unauthorized request initialized
                    Boolean unauthorizedRequest = false;
                    // go through errors
                    foreach (ServerError error in errors)
                    {
                        // log
                        Global.LogEvent(GetType(), String.Format("Error status: {0}, Message: {1}", error.Status, error.Message));
                        // check unauthorized
                        if (error.Status.Equals(StatusCodes.Unauthorized_Request))
                        {
                            // set unauthorized
                            unauthorizedRequest = true;
                        }
                    }
                    // check if unauthorized
                    if (unauthorizedRequest)
                    {
                        // log
                        Global.LogEvent(GetType(), "Unauthorized request, logging out...");

                        // log them out
                        Logout();
                        // stop
                        return;
                    }
                    // check count
                    if (errors.Count.Equals(0))
                    {
                        // check maximum tries
                        if (tries < Settings.Default.MaximumTries)
                        {
                            // increase tries
                            tries++;
                            // log
                            Global.LogEvent(GetType(), String.Format("Failure loading App settings {0}/{1}, retrying in {2} second(s)...", tries, Settings.Default.MaximumTries, Settings.Default.WaitTime));
                            // check wait time
                            if (Settings.Default.WaitTime > 0)
                            {
                                // waits app
                                Global.Wait(Settings.Default.WaitTime * 1000);
                            }
                            // reload app settings
                            LoadAppSettings(showWindow, tries);
                            // stop
                            return;
                        }
                        // create null response
                        ServerError nullResponse = new ServerError(StatusCodes.Unknown_Failure, "Failure loading App settings (something went wrong)");
                        // add to errors
                        errors.Add(nullResponse);
                        // debug
                        if (p_DebugMode)
                        {
                            // add alert
                            debug_Add_Settings_Alert(String.Format("{0}: {1}", nullResponse.Status, nullResponse.Message), AlertSeverity.High);
                        }
                        // play sound
                        SystemSounds.Asterisk.Play();
                        // stop
                        return;
                    }
                    // set open on startup to enabled regardless
                    p_OptionOpenOnStartup.Checked = true;
                    // set hot keys to enabled regardless
                    p_OptionHotKeys.Checked = true;
                    // set show informational tips to enabled regardless
                    p_OptionShowInfoTips.Checked = true;
                    // set hide to tray to enabled regardless
                    p_OptionHideToTray.Checked = true;
                }
            }
            // catch all errors
            catch (Exception ex)
            {
                // log
                Global.LogEvent(GetType(), ex, false, true, true, "LoadAppSettingsCompleted");
            }
            // check if show window
            if (showWindow)
            {
                // shows user interface
                ShowWindow(true);
            }
            // show settings
            ShowSettings(false, false, true, false);
        }
        /// <summary>
        /// Loads locations
        /// </summary>
        /// <param name="showWindow">
        /// If <see langword="true" /> will show wait otherwise wont
        /// </param>
        /// <param name="tries">
        /// Number of tries
        /// </param>
        /// <returns>
        /// Nothing
        /// </returns>
        /// <remarks>
        /// Name: LoadLocations <br />
        /// Date: 02/15/2020
        /// </remarks>
        private void LoadLocations(Boolean showWindow = false, Int32 tries = 0)
        {
            // update network
            UpdateNetwork(true, false);
            // check network
            if (p_Network == null)
            {
                // set state
                NoInternetConnection(false, false);
                // UpdateNetwork has to run first so that p_Network reflects the current connection
                // before it is tested. Returning here happens before the location button is set to
                // loading and before the form is disabled, so there is nothing to restore on this
                // path. LoadLocationsCompleted is not called, so showWindow and tries have no
                // effect when there is no connection. Further down, Enabled and Loading are
                // restored only when locations ended up cached. After a failed load,
                // LoadLocationsCompleted is reached with the form still disabled and the button
                // still loading.
                return;
            }
            // command responses
            Command response = null;
            // response errors
            List<ServerError> errors = new List<ServerError>();
            // command pair
            ServiceResponse<StatusCodes, SortedDictionary<String, List<String>>> result = null;
            // success
            Boolean success = false;
            // show loading
            p_ButtonLocation.Loading = true;
            // disable form
            Enabled = false;
            // try to load
            try
            {
                // check if not cached
                if (p_LocationsCached == null)
                {
                    // task to process
                    System.Threading.Tasks.Task task = System.Threading.Tasks.Task.Run(() =>
                    {
                        // send responses
                        while (true)
                        {
                            // send container
                            response = p_Communicator.SendCommand(CommandIDs.LoadLocations, ResponseIDs.Standby_SuccessFail, String.Empty, 100).Result;
                            // check response
                            if (response != null)
                            {
                                // grab success
                                success = response.ResponseID.Equals(ResponseIDs.Response1);
                                // get pair
                                result = Newtonsoft.Json.JsonConvert.DeserializeObject<ServiceResponse<StatusCodes, SortedDictionary<String, List<String>>>>(response.Info);
                                // check success
                                if (success)
                                {
                                    // cache location
                                    p_LocationsCached = result.Data;
                                    // stop
                                    return;
                                }
                                else
                                {
                                    // clear response
                                    response = null;
                                    // clear location cached
                                    p_LocationsCached = null;
                                    // check maximum tries
                                    if ((tries < Settings.Default.MaximumTries) && !result.Status.Equals(StatusCodes.Bad_Bearer_Token))
                                    {
                                        // increase tries
                                        tries++;
                                        // log
                                        Global.LogEvent(GetType(), String.Format("Failure loading locations: {0}/{1}, retrying in {2} second(s)...", tries, Settings.Default.MaximumTries, Settings.Default.WaitTime));
                                        // check wait time
                                        if (Settings.Default.WaitTime > 0)
                                        {
                                            // waits app
                                            Global.Wait(Settings.Default.WaitTime * 1000);
                                        }
                                        // continue
                                        continue;
                                    }
                                    // set errors
                                    errors = result.Errors;
                                    // debug
                                    if (p_DebugMode)
                                    {
                                        // show errors
                                        foreach (ServerError error in errors)
                                        {
                                            // add alert
                                            debug_Add_VPN_Alert(String.Format("{0}: {1}", error.Status, error.Message), AlertSeverity.High);
                                        }
                                    }
                                    // play sound
                                    SystemSounds.Asterisk.Play();
                                    // stop
                                    return;
                                }
                            }
                            else
                            {
                                // check maximum tries
                                if (tries < Settings.Default.MaximumTries)
                                {
                                    // increase tries
                                    tries++;
                                    // log
                                    Global.LogEvent(GetType(), String.Format("LoadLocations response is NULL: {0}/{1}, retrying in {2} second(s)...", tries, Settings.Default.MaximumTries, Settings.Default.WaitTime));
                                    // check wait time
                                    if (Settings.Default.WaitTime > 0)
                                    {
                                        // waits app
                                        Global.Wait(Settings.Default.WaitTime * 1000);
                                    }
                                    // continue
                                    continue;
                                }
                                // stop
                                break;
                            }
                        }
                        // add null response
                        errors.Add(new ServerError(StatusCodes.Null_Response, String.Format("LoadLocations response is NULL, exceeded maximum tries ({0})", Settings.Default.MaximumTries)));

                    });
                    // wait for task to complete
                    while (!task.IsCompleted)
                    {
                        // wait for UI
                        Application.DoEvents();
                    }
                }
            }
            // catch all errors
            catch (Exception ex)
            {
                // log
                Global.LogEvent(GetType(), ex, false, true, true, "LoadLocations");
            }
            // check locations
            if (p_LocationsCached != null)
            {
                // enable form
                Enabled = true;
                // stop loading
                p_ButtonLocation.Loading = false;
            }
            // locations loaded
            LoadLocationsCompleted(p_LocationsCached, errors, showWindow, tries);
        }
        #endregion Methods
    }
}
