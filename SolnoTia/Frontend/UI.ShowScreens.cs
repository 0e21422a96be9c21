/*
 * Switches this control between its screens (login, alerts, threats, locations, the main category
 * view, the subscription page and the settings pages) by toggling the visibility, text and bounds
 * of many child controls, and also restores saved alerts, reports a lost connection and handles
 * feedback upload results. Screen changes are layered: ShowCategoryPanel first hides the account
 * pages through ShowAccountInfo, then picks an alerts-panel mode, then shows or hides the two
 * settings groups. ShowMySubscription and ShowSettings call the same helpers with all-false flags
 * to hide the other pages. Shared state includes p_Alerts and Settings.Default values such as
 * Alerts, LoginData and AccountActive, plus the header pair p_LabelNoConnection and
 * p_ButtonAlerts, which each screen method resets. All methods except the two page wrappers catch
 * their own exceptions and log them through Global.LogEvent instead of throwing.
 */
namespace SolnoTia.Frontend
{
    using System;
    using System.Collections.Specialized;
    using System.Drawing;
    using System.IO;
    using System.Media;
    using System.Net;
    using System.Windows.Forms;
    using Newtonsoft.Json;
    using SolnoTia.Backend;
    using SolnoTia.Properties;
    using UserFeedbackWebClient = BelneDor.Backend.UserFeedbackWebClient;

    /// <summary>
    /// UI class.
    /// </summary>
    public partial class UI : VirtualUserControl
    {
        /// <summary>
        /// Loads the stored alerts.
        /// </summary>
        private void LoadAlerts()
        {
            try
            {
                // With no saved collection, an empty one is created so later code that adds to or
                // iterates Settings.Default.Alerts never meets null; nothing is loaded in this
                // case and UpdateAlerts is not called.
                if (Settings.Default.Alerts == null)
                {
                    Settings.Default.Alerts = new StringCollection();
                }
                else
                {
                    foreach (string myAlertData in Settings.Default.Alerts)
                    {
                        // Each stored string rebuilds one alert; if this constructor throws, the
                        // catch below ends the loop, so alerts already added stay in p_Alerts and
                        // the entries after the failing one are not loaded.
                        VirtualAlert myAlert = new VirtualAlert(myAlertData);
                        // Both click handlers are attached before the alert joins p_Alerts, so no
                        // alert in the list lacks them.
                        myAlert.AlertClicked += new EventHandler(AlertClicked);
                        myAlert.ButtonClicked += new EventHandler(AlertButtonClicked);
                        p_Alerts.Add(myAlert);
                    }

                    // The list is refreshed once after every alert has been added, not once per
                    // alert.
                    UpdateAlerts(false);
                }
            }
            catch (Exception exc)
            {
                // Failures are logged rather than rethrown, so the caller continues with whatever
                // alerts were loaded.
                Global.LogEvent(this.GetType(), exc, false, true, true, "LoadAlerts");
            }
        }

        /// <summary>
        /// Notifies the user that there is no internet connection.
        /// </summary>
        /// <param name="dialog">Show a dialog.</param>
        /// <param name="logout">Log out afterwards.</param>
        private async void NoInternetConnection(bool dialog, bool logout)
        {
            try
            {
                bool myInBackground = false;
                bool myAlertExists = false;
                // The control counts as in the background only when its parent is a Form whose
                // handle is not the foreground window; if the parent is not a Form, myInBackground
                // stays false.
                IntPtr myForegroundWindow = RensaRix.Shared.Win32.GetForegroundWindow();
                Form myForm = this.Parent as Form;

                if (myForm != null && !myForegroundWindow.Equals(myForm.Handle))
                {
                    myInBackground = true;
                }

                // The inline label is used only when no dialog is requested and the window is in
                // front; otherwise the alerts button takes that header slot, so exactly one of the
                // two is visible.
                p_LabelNoConnection.Visible = !dialog && !myInBackground;
                p_ButtonAlerts.Visible = !p_LabelNoConnection.Visible;

                // An existing alert whose description mentions the missing connection suppresses
                // the toast and the dialog below, so the same notice is not raised twice; the
                // first match ends the scan.
                if (p_Alerts.Count > 0)
                {
                    for (int i = 0; i < p_Alerts.Count; i++)
                    {
                        if (p_Alerts[i].Description.Contains("not connected to the internet"))
                        {
                            myAlertExists = true;
                            break;
                        }
                    }
                }

                string myMessage;

                // Branches are tried in order: background toast, then dialog, then inline banner.
                // For example, dialog=true while in the background with no matching alert gives
                // only the toast, and with a matching alert neither the toast nor the dialog
                // appears.
                if (myInBackground && !myAlertExists)
                {
                    // The message is the label text without its first seven characters; a text
                    // shorter than that makes Substring throw, and the catch then also skips the
                    // logout below.
                    myMessage = p_LabelNoConnection.Text.Substring(7);
                    ToastNotification("RensaRix", myMessage, string.Empty, string.Empty, string.Empty, AlertSeverity.Warning);
                }
                else if (dialog && !myAlertExists)
                {
                    myMessage = p_LabelNoConnection.Text.Substring(7);

                    // Saved login data selects the main dialog; without it the login dialog is
                    // used. The await makes the logout below run only after the dialog's task
                    // completes.
                    if (!string.IsNullOrEmpty(Settings.Default.LoginData))
                    {
                        await p_MainDialog.Show(myMessage, "RensaRix", IconTypes.Exclamation, "OK", string.Empty, string.Empty, true, true, true, 0, 1, 0);
                    }
                    else
                    {
                        await p_LoginDialog.Show(myMessage, "RensaRix", IconTypes.Exclamation, "OK", string.Empty, string.Empty, true, true, true, 0, 1, 0);
                    }
                }
                else if (p_LabelNoConnection.Visible && !p_TimerNoConnection.Enabled)
                {
                    p_LabelNoConnection.BringToFront();

                    // Heights below 680 are raised to 680 with a width of 600; a panel already 680
                    // or taller keeps its bounds.
                    if (p_CategoryPanel.Height < 680)
                    {
                        p_CategoryPanel.SetBounds(p_CategoryPanel.Bounds.X, p_CategoryPanel.Bounds.Y, 600, 680);
                    }

                    Invalidate();
                    p_TimerNoConnection.Start();
                    SystemSounds.Asterisk.Play();
                }

                // Logout runs after whichever notice was chosen, including after an awaited dialog
                // has closed.
                if (logout)
                {
                    Logout();
                }
            }
            catch (Exception exc)
            {
                Global.LogEvent(this.GetType(), exc, false, true, true, "NoInternetConnection");
            }
        }

        /// <summary>
        /// Handles the completion of a user feedback request.
        /// </summary>
        private void RequestUserFeedbackCompleted(object sender, UploadStringCompletedEventArgs e)
        {
            try
            {
                // Completions whose UserState is not a UserFeedbackWebClient return here without
                // any logging.
                if (!(e.UserState is UserFeedbackWebClient))
                {
                    return;
                }

                if (e.Error == null)
                {
                    UserFeedbackWebClient myFeedbackClient = e.UserState as UserFeedbackWebClient;
                    if (myFeedbackClient != null)
                    {
                        Global.LogEvent(this.GetType(), "User feedback sent successfully", false, false, false, "RequestUserFeedbackCompleted", false);

                        // A support ticket is opened only when login data is stored; the saved
                        // JSON is deserialized for the email and the custom fields, and the
                        // feedback client supplies the data and feedback text.
                        if (!string.IsNullOrEmpty(Settings.Default.LoginData))
                        {
                            RensaRix.Shared.LoginDataQL myLoginData = JsonConvert.DeserializeObject<RensaRix.Shared.LoginDataQL>(Settings.Default.LoginData);
                            p_SupportClient.NewTicket(new SupportTicket(myLoginData.Email, myFeedbackClient.Data, myFeedbackClient.Feedback, 1, 2, new SupportTicketCustomFields(myLoginData, myFeedbackClient)));
                        }
                    }
                }
                else
                {
                    // For a WebException the message and any server response body are logged as
                    // one line, joined by a space; other error types are logged as exceptions.
                    WebException myWebException = e.Error as WebException;
                    if (myWebException != null)
                    {
                        string myResponseText = myWebException.Message + " ";

                        if (myWebException.Response != null)
                        {
                            // The response and the reader are disposed once the body has been read
                            // to the end.
                            using (WebResponse myResponse = myWebException.Response)
                            {
                                using (StreamReader myStreamReader = new StreamReader(myResponse.GetResponseStream()))
                                {
                                    myResponseText += myStreamReader.ReadToEnd();
                                }
                            }
                        }

                        Global.LogEvent(this.GetType(), "Server response: " + myResponseText, false, false, false, "RequestUserFeedbackCompleted", false);
                    }
                    else
                    {
                        Global.LogEvent(this.GetType(), e.Error, false, true, true, "RequestUserFeedbackCompleted");
                    }
                }
            }
            catch (Exception exc)
            {
                // Covers failures in this handler itself, such as bad LoginData JSON or an error
                // while opening the ticket.
                Global.LogEvent(this.GetType(), exc, false, true, true, "RequestUserFeedbackCompleted");
            }
        }

        /// <summary>
        /// Sends user feedback.
        /// </summary>
        /// <param name="showWindow">Show window.</param>
        private void SendUserFeedback(bool showWindow)
        {
            try
            {
                // The send button's Enabled flag guards against repeat sends: it is cleared below,
                // so any later call while it stays disabled only plays a beep.
                if (p_ButtonSendFeedback.Enabled)
                {
                    // Each panel's visibility is stored in its Tag before it is hidden, so code
                    // that reads Tag can restore the earlier state.
                    p_PanelLanding.Tag = p_PanelLanding.Visible;
                    p_PanelLanding.Hide(false);
                    p_PanelLogin.Tag = p_PanelLogin.Visible;
                    p_PanelLogin.Hide(false);
                    // All-false flags lead ShowCategoryPanel to show the main screen with both
                    // settings groups hidden.
                    ShowCategoryPanel(false, false, false, false, false, false);

                    if (showWindow)
                    {
                        ShowWindow(true);
                    }

                    DateTime myLocalTime = DateTime.Now.ToLocalTime();
                    p_ButtonSendFeedback.Enabled = false;

                    // Any platform other than Windows is reported as Linux.
                    string myPlatform = RensaRix.Shared.Platform.IsWindows ? "Windows" : "Linux";
                    // This LogEvent call is the only send step in this method; its text names the
                    // platform and the local short date and time.
                    Global.LogEvent(this.GetType(), myPlatform + " User Feedback - " + myLocalTime.ToShortDateString() + " " + myLocalTime.ToShortTimeString(), false, true, true, "SendUserFeedback", false);
                }
                else
                {
                    SystemSounds.Beep.Play();
                }
            }
            catch (Exception exc)
            {
                Global.LogEvent(this.GetType(), exc, false, true, true, "SendUserFeedback");
            }
        }

        /// <summary>
        /// Shows the subscription and settings pages.
        /// </summary>
        /// <param name="mySubscription">Show subscription.</param>
        /// <param name="accountSettings">Show account settings.</param>
        /// <param name="appSettings">Show app settings.</param>
        /// <param name="addons">Show add-ons.</param>
        private void ShowAccountInfo(bool mySubscription = false, bool accountSettings = false, bool appSettings = false, bool addons = false)
        {
            try
            {
                // Any one of the three settings flags selects the settings page; the subscription
                // flag is separate. With every flag false, all page controls below are hidden and
                // the header block is skipped.
                bool mySettingsVisible = accountSettings || appSettings || addons;

                p_LabelNoConnection.Visible = false;
                p_ButtonAlerts.Visible = true;

                // The header changes only when a page is shown: a back arrow replaces the bell,
                // the panel is set to 600 by 680 and cleared, and the title is set. If both flags
                // are true, the subscription title wins.
                if (mySubscription || mySettingsVisible)
                {
                    p_ButtonDismissAll.Visible = false;
                    p_ButtonThreats.Visible = false;
                    p_ButtonAlerts.DrawAlerts = false;
                    p_ButtonAlerts.Image = Resources.LeftArrow;
                    p_ButtonAlerts.ScaleImage = false;
                    p_CategoryPanel.SetBounds(p_CategoryPanel.Bounds.X, p_CategoryPanel.Bounds.Y, 600, 680);
                    p_CategoryPanel.Text = mySubscription ? "My Subscription" : "Settings";
                    ClearCategoryPanel();
                }

                p_LabelPlan1.Visible = mySubscription;

                // The plan label is narrow (187) for an active account, when the other plan labels
                // are also shown, and wide (563) otherwise. Its bounds are set even while it is
                // hidden.
                if (Settings.Default.AccountActive)
                {
                    p_LabelPlan1.SetBounds(20, 80, 187, 130);
                }
                else
                {
                    p_LabelPlan1.SetBounds(20, 80, 563, 130);
                }

                // These two flags split the subscription controls into active-account details and
                // the inactive notice with its reactivate link; both are false when mySubscription
                // is false, which hides every subscription control.
                bool myActive = mySubscription && Settings.Default.AccountActive;
                bool myInactive = mySubscription && !Settings.Default.AccountActive;

                p_LabelPlan2.Visible = myActive;
                p_LabelPlan3.Visible = myActive;
                p_LabelPlan4.Visible = myInactive;
                p_LinkReactivate.Visible = myInactive;
                p_LabelUsers1.Visible = myActive;
                p_LabelUsers2.Visible = myActive;
                p_LabelUsers3.Visible = myActive;
                // The charged labels also need p_DebugMode, so they stay hidden for active
                // accounts outside debug mode.
                p_LabelCharged1.Visible = myActive && p_DebugMode;
                p_LabelCharged2.Visible = myActive && p_DebugMode;
                p_LabelCharged3.Visible = myActive && p_DebugMode;
                p_LabelAccess.Visible = myActive;
                p_CheckRiskFree.Visible = myActive;
                p_CheckSupport.Visible = myActive;
                p_CheckDashboard.Visible = myActive;
                p_CheckFullAccess.Visible = myActive;
                // The unlimited checkbox also needs its own VisibleState.
                p_CheckUnlimited.Visible = mySubscription && p_CheckUnlimited.VisibleState && Settings.Default.AccountActive;
                p_LabelPaymentMethod1.Visible = myActive;
                p_LabelPaymentMethod2.Visible = myActive;
                p_LabelPaymentMethod3.Visible = myActive;
                p_LabelPaymentMethod4.Visible = myActive;
                p_LabelAutoRenew.Visible = myActive;
                p_LabelCancel1.Visible = myActive;
                p_LabelCancel2.Visible = myActive;
                p_LinkCancel.Visible = myActive;

                p_LabelBackgroundAppSettings.Visible = mySettingsVisible;

                // Each tab button is white and pushed when selected and uses the label color
                // otherwise; the add-ons tab also needs Enabled before it becomes visible.
                p_ButtonAccountSettings.ForeColor = accountSettings ? Color.White : Global.LabelColor;
                p_ButtonAccountSettings.Pushed = accountSettings;
                p_ButtonAccountSettings.Visible = mySettingsVisible;

                p_ButtonAppSettings.ForeColor = appSettings ? Color.White : Global.LabelColor;
                p_ButtonAppSettings.Pushed = appSettings;
                p_ButtonAppSettings.Visible = mySettingsVisible;

                p_ButtonAddons.ForeColor = addons ? Color.White : Global.LabelColor;
                p_ButtonAddons.Pushed = addons;
                p_ButtonAddons.Visible = mySettingsVisible && p_ButtonAddons.Enabled;

                // Precedence is account, then app, then add-ons. With none set, the title texts
                // keep their old values but are hidden below.
                if (accountSettings)
                {
                    p_LabelSettingsTitle.Text = "Account Settings";
                    p_LabelSettingsDescription.Text = "View and modify your personal information and account settings";
                }
                else if (appSettings)
                {
                    p_LabelSettingsTitle.Text = "App Settings";
                    p_LabelSettingsDescription.Text = "Adjust your personal preferences and various configuration options";
                }
                else if (addons)
                {
                    p_LabelSettingsTitle.Text = "Add-ons";
                    p_LabelSettingsDescription.Text = "Extras that are included in addition to your regular VPN subscription";
                }

                p_LabelSettingsTitle.Visible = mySettingsVisible;
                p_LabelSettingsDescription.Visible = mySettingsVisible;

                // Account settings
                p_ButtonAccountSettingsInfo.Visible = accountSettings;
                // The upgrade link is hidden whatever the flags are.
                p_LinkUpgrade.Visible = false;
                p_LabelPersonal.Visible = accountSettings;
                p_LabelEmailAddress1.Visible = accountSettings;
                p_LabelEmailAddress2.Visible = accountSettings;
                p_LabelFirstName1.Visible = accountSettings;
                p_LabelFirstName2.Visible = accountSettings;
                p_LabelLastName1.Visible = accountSettings;
                p_LabelLastName2.Visible = accountSettings;
                p_LabelUserFeedback1.Visible = accountSettings;
                p_LabelUserFeedback2.Visible = accountSettings;
                p_ButtonSendFeedback.Visible = accountSettings;
                p_LabelLogout.Visible = accountSettings;

                // App settings
                p_OptionOpenOnStartup.Visible = appSettings;
                p_ButtonOpenOnStartup.Visible = appSettings;
                p_OptionHotKeys.Visible = appSettings;
                p_ButtonHotKeys.Visible = appSettings;
                p_OptionShowInfoTips.Visible = appSettings;
                p_ButtonShowInfoTips.Visible = appSettings;
                p_OptionHideToTray.Visible = appSettings;
                p_ButtonHideToTray.Visible = appSettings;
                p_LabelAppVersion1.Visible = appSettings;
                p_LabelAppVersion2.Visible = appSettings;
                p_ButtonUpdate.Visible = appSettings;

                // Add-ons
                p_OptionWebcam.Visible = addons;
                p_ButtonWebcam.Visible = addons;
                p_OptionMicrophone.Visible = addons;
                p_ButtonMicrophone.Visible = addons;
                p_OptionRealTime.Visible = addons;
                p_ButtonRealTime.Visible = addons;
                UpdateRealTime(addons);

                // Header buttons are placed relative to the offset from UpdateBounds. For example,
                // an offset X of 0 puts the alerts button at x 548, and an X of 20 puts it at 528.
                // Threats and dismiss-all share one position, and a visible tip is left where it
                // is.
                if (mySettingsVisible)
                {
                    Point myOffset = p_CategoryPanel.UpdateBounds();
                    p_ButtonDismissAll.SetBounds(502 - myOffset.X, 28, 36, 36);

                    if (!p_TipInfo.Visible)
                    {
                        p_TipInfo.SetBounds(478 - myOffset.X, 28, 80, 36);
                    }

                    p_ButtonThreats.SetBounds(502 - myOffset.X, 28, 36, 36);
                    p_ButtonAlerts.SetBounds(548 - myOffset.X, 28, 36, 36);
                    p_LabelNoConnection.SetBounds(20, 19, 564 - myOffset.X, 52);
                }

                Invalidate();
            }
            catch (Exception exc)
            {
                Global.LogEvent(this.GetType(), exc, false, true, true, "ShowAccountInfo");
            }
        }

        /// <summary>
        /// Shows the alerts, threats, locations or main screen.
        /// </summary>
        /// <param name="alerts">Show alerts.</param>
        /// <param name="threats">Show threats.</param>
        /// <param name="locations">Show locations.</param>
        /// <param name="mainScreen">Show main screen.</param>
        private void ShowAlertsPanel(bool alerts = false, bool threats = false, bool locations = false, bool mainScreen = false)
        {
            try
            {
                // Every mode resets the header pair and hides the tip; the location search box
                // appears only in locations mode.
                p_LabelNoConnection.Visible = false;
                p_ButtonAlerts.Visible = true;
                p_TipInfo.Visible = false;
                p_TextLocations.Visible = locations;
                // FastestLocation belongs to the category panel only while locations are shown and
                // is cleared in every other mode.
                p_CategoryPanel.FastestLocation.Owner = locations ? p_CategoryPanel : null;

                // The first true flag picks the mode, in the order alerts, threats, locations,
                // main. With all flags false, no header state changes here and only the categories
                // are refreshed, which is how the page wrappers use this method.
                if (alerts)
                {
                    // Dismiss-all appears only when there are alerts to dismiss; the threats mode
                    // below does the same for p_Threats.
                    p_ButtonDismissAll.Visible = p_Alerts.Count > 0;
                    p_ButtonThreats.Visible = false;
                    p_ButtonAlerts.DrawAlerts = false;
                    p_ButtonAlerts.Image = Resources.LeftArrow;
                    p_ButtonAlerts.ScaleImage = false;
                    p_CategoryPanel.Text = "Alerts";
                    ClearCategoryPanel();
                    UpdateAlerts(false);
                }
                else if (threats)
                {
                    p_ButtonDismissAll.Visible = p_Threats.Count > 0;
                    p_ButtonThreats.Visible = false;
                    p_ButtonAlerts.DrawAlerts = false;
                    p_ButtonAlerts.Image = Resources.LeftArrow;
                    p_ButtonAlerts.ScaleImage = false;
                    p_CategoryPanel.Text = "Terminated threats";
                    ClearCategoryPanel();
                    UpdateThreats(false);
                }
                else if (locations)
                {
                    p_ButtonDismissAll.Visible = false;
                    p_ButtonThreats.Visible = false;
                    p_ButtonAlerts.DrawAlerts = false;
                    p_ButtonAlerts.Image = Resources.LeftArrow;
                    p_ButtonAlerts.ScaleImage = false;
                    p_CategoryPanel.Text = "Virtual regions";
                    // Locations mode disables the panel button and resets the selection to the
                    // current location; the other modes here do not change ButtonEnabled.
                    p_CategoryPanel.ButtonEnabled = false;
                    p_CategoryPanel.SelectedLocation = p_CategoryPanel.CurrentLocation;
                    Invalidate();
                }
                else if (mainScreen)
                {
                    p_ButtonDismissAll.Visible = false;
                    // Tag must hold a value before this runs: a null Tag throws, and the catch
                    // then skips UpdateCategories. Only a boxed true shows the button.
                    p_ButtonThreats.Visible = p_ButtonThreats.Tag.Equals(true);
                    p_ButtonAlerts.DrawAlerts = true;
                    p_ButtonAlerts.Image = Resources.Bell;
                    p_ButtonAlerts.ScaleImage = true;
                    p_CategoryPanel.Text = "Protection areas";
                    // The kill-switch labels follow the saved setting each time the main screen is
                    // shown.
                    p_LabelKillSwitchTitle.Visible = Settings.Default.KillSwitch;
                    p_LabelKillSwitchDesc.Visible = Settings.Default.KillSwitch;
                    EnableAntivirus(Settings.Default.AntivirusActive, Settings.Default.VSOne);
                }

                // Runs in every mode, including the all-false case.
                UpdateCategories();
                Invalidate();
            }
            catch (Exception exc)
            {
                Global.LogEvent(this.GetType(), exc, false, true, true, "ShowAlertsPanel");
            }
        }

        /// <summary>
        /// Shows the category panel.
        /// </summary>
        private void ShowCategoryPanel(bool alerts, bool threats, bool vpnSettings, bool advancedVPNSettings, bool manualScan, bool antivirusSettings)
        {
            try
            {
                // The category count is read before any change. An alerts request on a panel
                // without categories falls back to the main screen: a count of 0 gives
                // ShowAlertsPanel(false, false, false, true).
                bool myHasCategories = p_CategoryPanel.Categories.Count > 0;

                // Drawing is switched off while the visibility changes below are made and switched
                // back on after both settings calls.
                p_CategoryPanel.DrawControls = false;
                p_TextLocations.Text = "Search locations...";
                // All account and settings pages are hidden first, so a later mode never shows
                // alongside them.
                ShowAccountInfo(false, false, false, false);

                if (alerts)
                {
                    ShowAlertsPanel(myHasCategories, false, false, !myHasCategories);
                }
                else if (threats)
                {
                    ShowAlertsPanel(false, true, false, false);
                }
                else
                {
                    ShowAlertsPanel(false, false, false, true);
                }

                // Hide the other settings page first, then show the requested one
                if (vpnSettings || advancedVPNSettings)
                {
                    ShowAntivirusSettings(manualScan, antivirusSettings, false, false);
                    ShowVPNSettings(vpnSettings, advancedVPNSettings, false, false, false, false, false);
                }
                else
                {
                    ShowVPNSettings(vpnSettings, advancedVPNSettings, false, false, false, false, false);
                    ShowAntivirusSettings(manualScan, antivirusSettings, false, false);
                }

                p_CategoryPanel.DrawControls = true;
                Invalidate();
            }
            catch (Exception exc)
            {
                Global.LogEvent(this.GetType(), exc, false, true, true, "ShowCategoryPanel");
            }
        }

        /// <summary>
        /// Shows the login screen.
        /// </summary>
        /// <param name="showControls">Show the login controls.</param>
        /// <param name="clearPassword">Clear the password.</param>
        private void ShowLoginScreen(bool showControls, bool clearPassword)
        {
            try
            {
                // Scrolling is switched off and the header pair reset whether or not the login
                // controls are shown.
                this.AutoScroll = false;
                p_LabelNoConnection.Visible = false;
                p_ButtonAlerts.Visible = true;

                // The tray icon is updated only while it exists and is not disposed; the form
                // caption then copies the icon's signed-out text.
                if (p_IconMain != null && !p_IconMain.IsDisposed)
                {
                    UpdateIcons(Resources.TrayIcon_Gray, Resources.Overlay_Gray, null, null, "RensaRix - Signed out", true, true);

                    Form myForm = this.Parent as Form;
                    if (myForm != null)
                    {
                        myForm.Text = p_IconMain.Text;
                    }

                    p_IconFrame = -1;
                }

                // Menu entries that need a signed-in session are disabled in both cases, and the
                // add-ons entry is also hidden.
                p_ContextMenuVPN.Enabled = false;
                p_ContextMenuAntivirus.Enabled = false;
                p_MenuMySubscription.Enabled = false;
                p_MenuAccountSettings.Enabled = false;
                p_MenuAppSettings.Enabled = false;
                p_MenuAddons.Enabled = false;
                p_MenuAddons.Visible = false;
                p_MenuLogOut.Enabled = false;

                // With showControls false, only the icon, menu and header changes above apply, and
                // the landing and login panels keep their state.
                if (showControls)
                {
                    this.BackColor = Color.White;
                    p_Blend1 = 1d;
                    p_Blend2 = 0d;
                    // Old and new colors are set to the same logo yellow.
                    p_OldColor = Global.LogoColor_Yellow;
                    p_NewColor = Global.LogoColor_Yellow;

                    if (clearPassword)
                    {
                        p_TextPassword.Text = string.Empty;
                    }

                    p_PanelLanding.Hide();
                    p_PanelLogin.Show();
                    p_WheelLogin.Visible = false;
                    // The caret goes to the end of both fields. Focus goes to the password field
                    // when an email is already filled in and to the email field otherwise.
                    p_TextEmail.Select(p_TextEmail.Text.Length, 0);
                    p_TextPassword.Select(p_TextPassword.Text.Length, 0);

                    if (!string.IsNullOrEmpty(p_TextEmail.Text))
                    {
                        p_TextPassword.Focus();
                    }
                    else
                    {
                        p_TextEmail.Focus();
                    }
                }

                Invalidate();
            }
            catch (Exception exc)
            {
                Global.LogEvent(this.GetType(), exc, false, true, true, "ShowLoginScreen");
            }
        }

        /// <summary>
        /// Shows the subscription page.
        /// </summary>
        /// <param name="showWindow">Show window.</param>
        private void ShowMySubscription(bool showWindow)
        {
            // Unlike most methods in this class, this one has no try/catch, so any exception
            // escaping the helpers reaches the caller.
            if (showWindow)
            {
                ShowWindow(true);
            }

            // ShowAccountInfo sets the subscription header and size first; the all-false
            // ShowAlertsPanel call then leaves the header alone, hides the tip and the location
            // box and refreshes the categories, and the two settings calls get all-false flags.
            ShowAccountInfo(true, false, false, false);
            ShowAlertsPanel(false, false, false, false);
            ShowVPNSettings(false, false, false, false, false, false, false);
            ShowAntivirusSettings(false, false, false, false);
            Invalidate();
        }

        /// <summary>
        /// Shows the settings pages.
        /// </summary>
        /// <param name="showWindow">Show window.</param>
        /// <param name="accountSettings">Show account settings.</param>
        /// <param name="appSettings">Show app settings.</param>
        /// <param name="addons">Show add-ons.</param>
        private void ShowSettings(bool showWindow, bool accountSettings, bool appSettings, bool addons)
        {
            // Like ShowMySubscription, this method has no try/catch of its own.
            if (showWindow)
            {
                ShowWindow(true);
            }

            // The order differs from ShowMySubscription: the other pages are hidden first and
            // ShowAccountInfo runs last, so its header layout and button positions are the final
            // state before the repaint.
            ShowAlertsPanel(false, false, false, false);
            ShowVPNSettings(false, false, false, false, false, false, false);
            ShowAntivirusSettings(false, false, false, false);
            ShowAccountInfo(false, accountSettings, appSettings, addons);
            Invalidate();
        }
    }
}
