/*
 * Event handlers for the tray icon, global hotkeys, UI timers, the service link, and the landing
 * and login panels. The central piece is the service timer tick. It polls the communicator until a
 * connection exists and retries a limited number of times before asking the user how to recover.
 * On first connect it raises p_InitializationState to 2 and then picks one of three paths:
 * auto-login, the manual login screen, or the landing panel. Several handlers share
 * p_InitializationState, the login settings and the busy checks. Hotkey actions stay blocked until
 * initialization reaches 3.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.IO;
using System.Linq;
using System.Media;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Win32;
using Newtonsoft.Json;
using RensaRix.Shared;
using SolnoTia.Backend;
using SolnoTia.Properties;
using ServerError = RensaRix.Shared.ServerError;

namespace SolnoTia.Frontend
{
	public partial class UI : VirtualUserControl
	{
		#region Event Handlers

		/// <summary>
		/// Runs when the link to the background service drops. A connected VPN is toggled off
		/// first, so it is not left running without a service behind it. After a one-second wait
		/// the service timer restarts, and its tick then drives the reconnection attempts.
		/// </summary>
		private void p_Communicator_Disconnected()
		{
			try
			{
				Global.LogEvent(GetType(), "Service connection lost, Retrying...");

				// The event may arrive on a worker thread. Both branches do the same work, but the
				// VPN state, the VPN toggle and the WinForms timer must be used on the UI thread,
				// so the work is marshalled there with Invoke when needed.
				if (InvokeRequired)
				{
					Invoke((Action)(() =>
					{
						if (p_VPNStatus.Connected)
						{
							ToggleVPN(string.Empty, string.Empty, null, false, false, true);
						}

						Global.Wait(1000);
						p_TimerService.Start();
					}));
				}
				else
				{
					if (p_VPNStatus.Connected)
					{
						ToggleVPN(string.Empty, string.Empty, null, false, false, true);
					}

					Global.Wait(1000);
					p_TimerService.Start();
				}
			}
			catch (Exception ex)
			{
				Global.LogEvent(GetType(), ex, printOut: true);
			}
		}

		/// <summary>
		/// The communicator's busy flag only affects the mouse cursor, so the cursor is refreshed
		/// whenever that flag changes.
		/// </summary>
		private void p_Communicator_IsBusyChanged(object sender, EventArgs e)
		{
			UpdateCursor();
		}

		/// <summary>
		/// Handles global hotkeys. Only Ctrl+Shift combinations are acted on, and only when the
		/// HotKeys setting is on. Each key checks the same menu item the user would click, so a
		/// hotkey never does what the hidden or disabled menu would not. It beeps whenever an
		/// action is refused.
		/// </summary>
		private async void p_KeyboardHook_HotKeyPressed(object sender, HotKeyEventArgs e)
		{
			try
			{
				// This gate is checked before the settings check, so any hotkey pressed while the
				// app is busy or a dialog is open beeps, even when hotkeys are turned off.
				if (BusyOrWaiting(true) || DialogsVisible)
				{
					SystemSounds.Beep.Play();
					return;
				}

				if (Settings.Default.HotKeys)
				{
					if (e.HotKey.Modifier1.Equals(RensaRix.Shared.ModifierKeys.Ctrl) && e.HotKey.Modifier2.Equals(RensaRix.Shared.ModifierKeys.Shift))
					{
						switch (e.HotKey.Key)
						{
							case Keys.V: // Ctrl-Shift-V - Toggle VPN
								// A value below 3 means startup has not finished. The service
								// timer only raises the state to 2, so something beyond that tick
								// must complete before any VPN or antivirus action can run.
								if (p_InitializationState < 3 || !p_ContextMenuVPN.Enabled || !p_MenuToggleVPN.Enabled || !p_MenuToggleVPN.Visible)
								{
									SystemSounds.Beep.Play();
								}
								else
								{
									ToggleVPN();
								}
								break;

							case Keys.S: // Ctrl-Shift-S - VPN Settings
								if (p_InitializationState < 3 || !p_ContextMenuVPN.Enabled || !p_MenuVPNSettings.Enabled || !p_MenuVPNSettings.Visible)
								{
									SystemSounds.Beep.Play();
								}
								else
								{
									LoadVPNSettings(true);
								}
								break;

							case Keys.D: // Ctrl-Shift-D - Advanced VPN Settings
								if (p_InitializationState < 3 || !p_ContextMenuVPN.Enabled || !p_MenuAdvancedVPNSettings.Enabled || !p_MenuAdvancedVPNSettings.Visible)
								{
									SystemSounds.Beep.Play();
								}
								else
								{
									LoadAdvancedVPNSettings(true);
								}
								break;

							case Keys.L: // Ctrl-Shift-L - Choose Location...
								if (p_InitializationState < 3 || !p_ContextMenuVPN.Enabled || !p_MenuChooseLocation.Enabled || !p_MenuChooseLocation.Visible)
								{
									SystemSounds.Beep.Play();
								}
								else
								{
									LoadLocations(true);
								}
								break;

							case Keys.A: // Ctrl-Shift-A - Toggle Antivirus
								// Antivirus actions are also refused while an install or upgrade
								// is still pending for that component (a count above 0).
								if (p_InitializationState < 3 || !p_ContextMenuAntivirus.Enabled || p_CategoryAntivirus.InstallOrUpgradeRequired > 0 || !p_MenuToggleAntivirus.Enabled || !p_MenuToggleAntivirus.Visible)
								{
									SystemSounds.Beep.Play();
								}
								else
								{
									ToggleAntivirus();
								}
								break;

							case Keys.M: // Ctrl-Shift-M - Manual Scan
								if (p_InitializationState < 3 || !p_ContextMenuAntivirus.Enabled || p_CategoryAntivirus.InstallOrUpgradeRequired > 0 || !p_MenuManualScan.Enabled || !p_MenuManualScan.Visible)
								{
									SystemSounds.Beep.Play();
								}
								else
								{
									LoadManualScan(true);
								}
								break;

							case Keys.R: // Ctrl-Shift-R - Antivirus Settings
								if (p_InitializationState < 3 || !p_ContextMenuAntivirus.Enabled || p_CategoryAntivirus.InstallOrUpgradeRequired > 0 || !p_MenuAntivirusSettings.Enabled || !p_MenuAntivirusSettings.Visible)
								{
									SystemSounds.Beep.Play();
								}
								else
								{
									LoadAntivirusSettings(true);
								}
								break;

							case Keys.Y: // Ctrl-Shift-Y - My Subscription
								if (p_InitializationState < 3 || !p_MenuMySubscription.Enabled || !p_MenuMySubscription.Visible)
								{
									SystemSounds.Beep.Play();
								}
								else
								{
									ShowMySubscription(true);
								}
								break;

							case Keys.C: // Ctrl-Shift-C - Account Preferences
								if (p_InitializationState < 3 || !p_MenuAccountSettings.Enabled || !p_MenuAccountSettings.Visible)
								{
									SystemSounds.Beep.Play();
								}
								else
								{
									ShowSettings(true, true, false, false);
								}
								break;

							case Keys.P: // Ctrl-Shift-P - Program Preferences
								if (p_InitializationState < 3 || !p_MenuAppSettings.Enabled || !p_MenuAppSettings.Visible)
								{
									SystemSounds.Beep.Play();
								}
								else
								{
									ShowSettings(true, false, true, false);
								}
								break;

							case Keys.O: // Ctrl-Shift-O - User AddOns
								if (p_InitializationState < 3 || !p_MenuAddons.Enabled || !p_MenuAddons.Visible)
								{
									SystemSounds.Beep.Play();
								}
								else
								{
									ShowSettings(true, false, false, true);
								}
								break;

							case Keys.G: // Ctrl-Shift-G - Logout
								if (p_InitializationState < 3 || !p_MenuLogOut.Enabled || !p_MenuLogOut.Visible)
								{
									SystemSounds.Beep.Play();
								}
								else
								{
									// The window is brought up first so the logout flow has a
									// visible surface to work on.
									ShowWindow(true);
									Logout(true);
								}
								break;

							case Keys.X: // Ctrl-Shift-X - Exit
								// Exit checks only the menu item, not the initialization state, so
								// the app can be closed while startup is still in progress.
								if (!p_MenuExit.Enabled || !p_MenuExit.Visible)
								{
									SystemSounds.Beep.Play();
								}
								else
								{
									await CloseWindow(showWarnings: true, center: true);
								}
								break;

							// Feedback and Troubleshoot have no checks beyond the busy/dialog gate
							// above.
							case Keys.F: // Ctrl-Shift-F - User Feedback
								SendUserFeedback(true);
								break;

							case Keys.T: // Ctrl-Shift-T - Troubleshoot
								// Opens Windows Explorer on the app's temp folder under local
								// application data, so the user can reach log files.
								Process.Start(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "explorer.exe"), Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "temp", "RensaRix"));
								break;
						}
					}
				}
			}
			catch (Exception ex)
			{
				Global.LogEvent(GetType(), ex, printOut: true);
			}
		}

		/// <summary>
		/// Clicking a tray balloon opens the window. If a user is signed in and no login or landing
		/// panel is showing, it also jumps to the alerts panel and closes the VPN and antivirus
		/// settings views.
		/// </summary>
		private void p_IconMain_BalloonTipClicked(object sender, EventArgs e)
		{
			try
			{
				// With no stored login data there is no session, so the balloon click is ignored
				// completely, and the window is not shown either.
				if (!string.IsNullOrEmpty(Settings.Default.LoginData))
				{
					ShowWindow(false);

					if (!BusyOrWaiting(true) && !p_PanelLogin.Visible && !p_PanelLanding.Visible)
					{
						ShowAccountInfo(false, false, false, false);
						ShowAlertsPanel(alerts: true);
						ShowVPNSettings(false);
						ShowAntivirusSettings(false);
						Invalidate();
					}
				}
			}
			catch (Exception ex)
			{
				Global.LogEvent(GetType(), ex, printOut: true);
			}
		}

		private void p_IconMain_BalloonTipClosed(object sender, EventArgs e)
		{
		}

		private void p_IconMain_MouseClick(object sender, MouseEventArgs e)
		{
			try
			{
				// Only a left click restores the window. Other buttons are left to the tray icon's
				// context menu handling.
				if (e.Button.Equals(MouseButtons.Left))
				{
					ShowWindow(false);
				}
			}
			catch (Exception ex)
			{
				Global.LogEvent(GetType(), ex, printOut: true);
			}
		}

		/// <summary>
		/// Each tick only requests a repaint. Any fading or alpha animation is worked out during
		/// painting, not here.
		/// </summary>
		private void p_TimerAlpha_Tick(object sender, EventArgs e)
		{
			try
			{
				Invalidate();
			}
			catch (Exception ex)
			{
				Global.LogEvent(GetType(), ex, printOut: true);
			}
		}

		/// <summary>
		/// The periodic refresh is skipped while the control is disabled, while alerts are not
		/// being drawn, or while another operation is running. Skipped ticks are not replayed
		/// later.
		/// </summary>
		private void p_TimerMain_Tick(object sender, EventArgs e)
		{
			if (Enabled && p_ButtonAlerts.DrawAlerts && !BusyOrWaiting(true))
			{
				TimerTick(false, false);
			}
		}

		/// <summary>
		/// This timer fires once: it stops itself, then swaps the no-connection label back to the
		/// alerts button and refreshes the trusted network list.
		/// </summary>
		private void p_TimerNoConnection_Tick(object sender, EventArgs e)
		{
			try
			{
				p_TimerNoConnection.Stop();
				p_LabelNoConnection.Visible = false;
				p_ButtonAlerts.Visible = true;
				UpdateTrustedNetworks();
				Invalidate();
			}
			catch (Exception ex)
			{
				Global.LogEvent(GetType(), ex, printOut: true);
			}
		}

        /// <summary>
        /// Polls the service connection. When connected, it resets the retry counter, stops
        /// polling, and runs first-time UI setup once. When not connected, it counts a retry and
        /// asks the communicator to connect again. When the retries reach
        /// Settings.Default.ServiceTimeout, it stops and shows a recovery dialog.
        /// </summary>
        private async void p_TimerService_Tick(object sender, EventArgs e)
        {
            try
            {
                LoginDataQL loginData;

                var parentForm = Parent as Form;

                string message = string.Empty;

                int dialogResult = 0;

                List<ServerError> errors;

                // With no communicator there is nothing to poll. The timer keeps running, so this
                // is logged again on every tick.
                if (p_Communicator == null)
                {
                    Global.LogEvent(GetType(), "Communicator is null, Unable to connect");
                    return;
                }

                if (p_Communicator.IsConnected == true)
                {
                    p_ServiceRetries = 0;

                    p_TimerService.Stop();

                    // First-time setup runs only while the state is below 2. Later reconnections,
                    // for example after p_Communicator_Disconnected restarts the timer, only stop
                    // the timer and do not repeat login.
                    if (p_InitializationState < 2)
                    {
                        p_InitializationState = 2;

                        if (parentForm != null)
                        {
                            // The session counts as stale when the last login was more than a year
                            // ago. For example, a LastLoggedIn a year and a day back plus one year
                            // is still earlier than now, so it counts as expired.
                            bool subscriptionExpired = Settings.Default.LastLoggedIn.AddYears(1) < DateTime.Now;

                            Global.BringToFront(parentForm);

                            if (p_IconMain != null && p_IconMain.IsDisposed == false)
                            {
                                p_IconMain.Visible = true;
                            }
                            Invalidate();
                            Global.LogEvent(GetType(), "5/5 UI displayed successfully, Parent handle: " + Parent.Handle);

                            // The login screen appears when login data is stored, or when the last
                            // login is recent. Only a user with no stored data and a stale last
                            // login gets the landing panel in the else branch.
                            if (!string.IsNullOrEmpty(Settings.Default.LoginData) || !subscriptionExpired)
                            {
                                ShowLoginScreen(string.IsNullOrEmpty(Settings.Default.LoginData) || !Settings.Default.StaySignedIn, false);

                                // Auto-login runs only when both stored login data and the
                                // StaySignedIn preference are present. Stored data without that
                                // preference is discarded in the else branch.
                                if (!string.IsNullOrEmpty(Settings.Default.LoginData) && Settings.Default.StaySignedIn) // Auto-login enabled
                                {
                                    loginData = null;
                                    errors = new List<ServerError>();

                                    // The service command runs on a worker thread and blocks there
                                    // on .Result. The UI thread stays responsive in the loop
                                    // below. loginData and errors are captured by the lambda and
                                    // read after the task finishes.
                                    var task = Task.Run(() =>
                                    {
                                        var cmd = p_Communicator.SendCommand(CommandIDs.AutoLogin, ResponseIDs.Standby_SuccessFail, Settings.Default.LoginData, 0b1100100).Result;
                                        if (cmd != null)
                                        {
                                            // The response body is parsed before the response ID
                                            // is checked. Response1 carries the user's data, and
                                            // any other ID carries the server's error list. A null
                                            // command result leaves both loginData and errors
                                            // untouched.
                                            var serviceResponse = JsonConvert.DeserializeObject<ServiceResponse<StatusCodes, LoginDataQL>>(cmd.Info);

                                            if (cmd.ResponseID.Equals(ResponseIDs.Response1))
                                            {
                                                loginData = serviceResponse.Data;
                                                Global.LogEvent(GetType(), "Auto-login successful, E-mail: " + loginData.Email + ", User ID: " + loginData.Id);

                                                // The email box belongs to the UI thread, so it is
                                                // set through Invoke. This works because the UI
                                                // thread is pumping messages in the wait loop below
                                                // and is not blocked.
                                                Invoke((Action)(() => p_TextEmail.Text = loginData.Email));
                                            }
                                            else
                                            {
                                                errors.AddRange(serviceResponse.Errors);
                                                Global.LogEvent(GetType(), "Auto-login failed, reported errors: " + JsonConvert.SerializeObject(errors));
                                            }
                                        }
                                    });

                                    // Pumps Windows messages until the task ends, so the UI keeps
                                    // painting and responding during auto-login. Other event
                                    // handlers, timer ticks included, can run from inside this
                                    // loop.
                                    while (!task.IsCompleted)
                                    {
                                        Application.DoEvents();
                                    }

                                    // Makes sure a failed auto-login always reaches LoginCompleted
                                    // with at least one error, including when the service returned
                                    // nothing.
                                    if (loginData == null)
                                    {
                                        errors.Add(new ServerError(StatusCodes.Auto_Login_Failed, "LoginData is null"));
                                    }

                                    LoginCompleted(loginData, errors, false);
                                }
                                else // Auto-login disabled
                                {
                                    // Stored credentials are cleared and saved right away, so a
                                    // later start will not try to auto-login with them.
                                    Settings.Default.LoginData = string.Empty;
                                    SaveLocalSettings();

                                    StopAnimation();

                                    // The login and landing wheels are stopped directly because no
                                    // login is in progress. Their timers would otherwise keep
                                    // animating.
                                    if (p_WheelLogin != null)
                                    {
                                        p_WheelLogin.Timer.Stop();
                                    }

                                    if (p_WheelLanding != null)
                                    {
                                        p_WheelLanding.Timer.Stop();
                                    }

                                    if (p_IconMain != null && p_IconMain.IsDisposed == false)
                                    {
                                        // Shows the gray signed-out tray icon and copies the
                                        // icon's tooltip text into the parent form's title.
                                        // Setting p_IconFrame to -1 takes the tray icon out of its
                                        // animation frame sequence.
                                        UpdateIcons(Resources.TrayIcon_Gray, Resources.Overlay_Gray, null, null, "RensaRix - Signed out", true, true);
                                        parentForm.Text = p_IconMain.Text;

                                        p_IconFrame = -1;
                                    }
                                }
                            }
                            else
                            {
                                // Landing layout for a user with no usable session: full logo at
                                // 40,40, feature labels, and the Login and Sign Up buttons. The
                                // loading wheel is hidden.
                                p_LabelLogoLanding.SetBounds(40, 40, Resources.Logo_Full.Width, Resources.Logo_Full.Height);

                                p_LabelVPN.Visible = true;
                                p_LabelAntivirus.Visible = true;
                                p_LabelMonitoring.Visible = true;

                                p_ButtonLogin1.Visible = true;
                                p_ButtonSignUp.Visible = true;
                                p_WheelLanding.Visible = false;

                                p_IconFrame = -1;

                                UpdateIcons(Resources.TrayIcon_Gray, Resources.Overlay_Gray, null, null, "RensaRix - Signed out", false, true);
                            }
                        }
                        else
                        {
                            // Without a parent Form the UI cannot be brought forward. The state is
                            // still set to 2, so this failure is logged once and not retried.
                            Global.LogEvent(GetType(), new Exception("5/5 Failure displaying UI, something went wrong"), printOut: true);
                        }
                    }
                }
                else
                {
                    ++p_ServiceRetries;

                    // ServiceTimeout is a count of failed ticks. With a timeout of 30, for
                    // example, the dialog appears on the 30th tick that finds no connection.
                    if (p_ServiceRetries >= Settings.Default.ServiceTimeout)
                    {
                        p_ServiceRetries = 0;

                        p_TimerService.Stop();

                        Global.LogEvent(GetType(), "Unable to connect to RensaRix Service after " + Settings.Default.ServiceTimeout + " seconds, launching Setup...");

                        // The window is shown and brought forward before the sound and the dialog,
                        // so the user sees the error even if the app was sitting in the tray.
                        ShowWindow(true);

                        if (parentForm != null)
                        {
                            Global.BringToFront(parentForm);
                        }

                        SystemSounds.Asterisk.Play();

                        if (Platform.IsWindows)
                        {
                            message = "RensaRix service connection failed. Restart the service, or re-install the application to correct this issue.";

                            // The main dialog is used when login data is stored, and the login
                            // dialog otherwise. This matches the panel the user would currently be
                            // looking at.
                            if (!string.IsNullOrEmpty(Settings.Default.LoginData))
                            {
                                dialogResult = await p_MainDialog.Show(message, "Installation Issue Detected", IconTypes.Error, "Restart Service", "Launch Setup", "Get Help", true, true, false, 2);
                            }
                            else
                            {
                                dialogResult = await p_LoginDialog.Show(message, "Installation Issue Detected", IconTypes.Error, "Restart Service", "Launch Setup", "Get Help", true, true, false, 2);
                            }

                            // A result of 1 restarts the service and resumes polling after one
                            // second. A result of 2 launches setup and closes the app. Any other
                            // result opens a help page in the browser and closes the app.
                            switch (dialogResult)
                            {
                                case 1: // Restart Service
                                    StartService();

                                    // Thread.Sleep blocks the UI thread for the full second. It
                                    // gives the restarted service time to come up before polling
                                    // starts again.
                                    Thread.Sleep(1000);

                                    p_TimerService.Start();
                                    break;

                                case 2: // Launch Setup
                                    LaunchSetup(0);

                                    if (parentForm != null)
                                    {
                                        parentForm.Close();
                                    }
                                    break;

                                default: // Get Help
                                    Process.Start("https://support.example/support/solutions/articles/67000698532-installation-issue-detected");

                                    if (parentForm != null)
                                    {
                                        parentForm.Close();
                                    }
                                    break;
                            }
                        }
                        else
                        {
                            // Outside Windows there is no service restart or setup launcher, so
                            // the dialog offers only OK and then closes the app whatever the
                            // result.
                            message = "RensaRix service connection failed. Please re-install the application or contact Support.";

                            if (!string.IsNullOrEmpty(Settings.Default.LoginData))
                            {
                                dialogResult = await p_MainDialog.Show(message, "Installation Issue Detected", IconTypes.Error, "OK", string.Empty, string.Empty, true, true, false, 0);
                            }
                            else
                            {
                                dialogResult = await p_LoginDialog.Show(message, "Installation Issue Detected", IconTypes.Error, "OK", string.Empty, string.Empty, true, true, false, 0);
                            }

                            if (parentForm != null)
                            {
                                parentForm.Close();
                            }
                        }
                    }
                    else
                    {
                        Global.LogEvent(GetType(), "Connecting to RensaRix service, Retries: " + p_ServiceRetries);
                        p_Communicator.StartComms();
                    }
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, printOut: true);
            }
        }

        /// <summary>
        /// Each tick moves the colour blend one tenth of the way, so a full transition takes about
        /// ten ticks. Both fields are clamped to 0..1.
        /// </summary>
        private void p_TimerTransition_Tick(object sender, EventArgs e)
        {
            try
            {
                p_Blend1 -= 0.1;
                // Repeated subtraction of 0.1 does not have to land exactly on zero. The clamp
                // makes sure p_Blend1 does reach exactly 0.0, which the completion check below
                // needs.
                if (p_Blend1 < 0)
                    p_Blend1 = 0;

                p_Blend2 += 0.1;
                if (p_Blend2 > 1)
                    p_Blend2 = 1;

                var newColor = Global.BlendColors(p_OldColor, p_NewColor, p_Blend1);

                p_ButtonActivate.ForeColor = newColor;
                p_CategoryPanel.GlowColor = newColor;

                // When the blend finishes, both factors are reset and the new colour becomes the
                // starting colour for the next transition. The timer stops until something starts
                // it again.
                if (p_Blend1.Equals(0.0))
                {
                    p_Blend1 = 1.0;
                    p_Blend2 = 0.0;

                    p_OldColor = p_NewColor;
                    p_ToggleBlend = !p_ToggleBlend;
                    p_TimerTransition.Stop();

                    // At the end of a transition, a signed-in user whose account is not active
                    // gets the expired dialog, unless another dialog is already open.
                    if (!string.IsNullOrEmpty(Settings.Default.LoginData) && !Settings.Default.AccountActive && !DialogsVisible)
                    {
                        p_ExpiredDialog.Show(true);
                    }
                }
            }
            catch(Exception ex)
            {
                Global.LogEvent(GetType(), ex, printOut: true);
            }
        }

        /// <summary>
        /// Paints the login panel background. Each visible text box gets a filled rounded box
        /// 400x50 at x 298, y 250 or y 350, with radius 16. The offset moves the drawing to where
        /// the virtual panel sits.
        /// </summary>
        private void p_PanelLogin_BeforeDraw(object sender, VirtualDrawEventArgs e)
		{
			try
			{
				var ClientRectangle = new Rectangle(e.Offset.X, e.Offset.Y, ClientSize.Width, ClientSize.Height);

				e.Graphics.FillRectangle(Brushes.White, ClientRectangle);

				using (var brush = new SolidBrush(Global.ControlColorLight))
				{
					if (p_TextEmail.Visible)
						Global.FillRoundedRectangle(e.Graphics, new RectangleF(298.0f, 250.0f, 400.0f, 50.0f), brush, 16.0f);

					if (p_TextPassword.Visible)
						Global.FillRoundedRectangle(e.Graphics, new RectangleF(298.0f, 350.0f, 400.0f, 50.0f), brush, 16.0f);

					// The alternate text boxes reuse the same two slots as the main email and
					// password boxes, in the opposite order, so only one set is expected to be
					// visible at a time.
					if (p_TextEmail1.Visible)
						Global.FillRoundedRectangle(e.Graphics, new RectangleF(298.0f, 350.0f, 400.0f, 50.0f), brush, 16.0f);

					if (p_TextPassword1.Visible)
						Global.FillRoundedRectangle(e.Graphics, new RectangleF(298.0f, 250.0f, 400.0f, 50.0f), brush, 16.0f);

					if (p_TextPassword2.Visible)
						Global.FillRoundedRectangle(e.Graphics, new RectangleF(298.0f, 350.0f, 400.0f, 50.0f), brush, 16.0f);
				}

				// The else-if chain draws an outline around at most one slot: the first visible
				// box in the chain that holds focus.
				using (var pen = new Pen(Global.DefaultButtonColor, 1.0f))
				{
					if (p_TextEmail.Visible && p_TextEmail.ContainsFocus)
						Global.DrawRoundedRectangle(e.Graphics, new RectangleF(298.0f, 250.0f, 400.0f, 50.0f), pen, 16.0f);
					else if (p_TextPassword.Visible && p_TextPassword.ContainsFocus)
						Global.DrawRoundedRectangle(e.Graphics, new RectangleF(298.0f, 350.0f, 400.0f, 50.0f), pen, 16.0f);

					else if (p_TextEmail1.Visible && p_TextEmail1.ContainsFocus)
						Global.DrawRoundedRectangle(e.Graphics, new RectangleF(298.0f, 350.0f, 400.0f, 50.0f), pen, 16.0f);
					else if (p_TextPassword1.Visible && p_TextPassword1.ContainsFocus)
						Global.DrawRoundedRectangle(e.Graphics, new RectangleF(298.0f, 250.0f, 400.0f, 50.0f), pen, 16.0f);

					else if (p_TextPassword2.Visible && p_TextPassword2.ContainsFocus)
						Global.DrawRoundedRectangle(e.Graphics, new RectangleF(298.0f, 350.0f, 400.0f, 50.0f), pen, 16.0f);
				}
			}
			catch(Exception ex)
			{
				Global.LogEvent(GetType(), ex, printOut: true);
			}
		}

		/// <summary>
		/// Turns on the login form controls when the panel appears. Carets are placed at the end of
		/// any text already there. Focus goes to the password box if an email is already filled in.
		/// </summary>
		private void p_PanelLogin_Shown(object sender, EventArgs e)
		{
			try
			{
				p_TextEmail.Enabled = true;
				p_TextEmail.Visible = true;
				p_TextEmail.Select(p_TextEmail.Text.Length, 0);

				p_TextPassword.Enabled = true;
				p_TextPassword.Visible = true;
				p_TextPassword.Select(p_TextPassword.Text.Length, 0);

				p_CheckShowPassword.Enabled = true;
				p_CheckStaySignedIn.Enabled = true;
				p_LinkForgotPassword.Enabled = true;

				p_ButtonLogin2.Visible = true;

				p_LabelNoAccount.Enabled = true;
				p_LinkTryFree.Enabled = true;

				if (!string.IsNullOrEmpty(p_TextEmail.Text))
				{
					p_TextPassword.Focus();
				}
				else
				{
					p_TextEmail.Focus();
				}
			}
			catch(Exception ex)
			{
				Global.LogEvent(GetType(), ex, printOut: true);
			}
		}

		/// <summary>
		/// The tray icons update only while the login wheel is visible, so tray animation follows
		/// that wheel's frames.
		/// </summary>
		private void p_WheelLogin_NewFrame(object sender, EventArgs e)
		{
			if (p_WheelLogin.Visible)
			{
				UpdateIcons();
			}
		}

		/// <summary>
		/// Paints the landing panel. The three feature images are drawn at 1/2.75 of their size
		/// along y 401, using half the image alpha: 0.5 when the control is enabled and 0.25 when
		/// it is disabled.
		/// </summary>
		private void p_PanelLanding_BeforeDraw(object sender, VirtualDrawEventArgs e)
		{
			try
			{
				var landingImageAlpha = 1.0f;

				if (Enabled.Equals(false))
				{
					landingImageAlpha = 0.5f;
				}

				e.Graphics.Clear(Global.LandingColor);

				if (p_LabelVPN.Visible)
				{
					// The background is drawn 2 pixels larger than the client area on every side,
					// so no edge shows at the borders.
					e.Graphics.DrawImage(Resources.Background, e.Offset.X - 2, e.Offset.Y - 2, ClientSize.Width + 4, ClientSize.Height + 4);

					// For example, an image 275 pixels wide is drawn 100 pixels wide.
					// Convert.ToInt32 rounds a fractional width to the nearest integer.
					var Offset = new Rectangle(40, 401, Convert.ToInt32(Resources.VPN.Width / 2.75f), Convert.ToInt32(Resources.VPN.Height / 2.75f));
					Global.DrawImage(e.Graphics, Resources.VPN, Offset, Global.LandingImageColor, landingImageAlpha / 2.0f);

					Offset = new Rectangle(190, 401, Convert.ToInt32(Resources.Antivirus.Width / 2.75f), Convert.ToInt32(Resources.Antivirus.Height / 2.75f));
					Global.DrawImage(e.Graphics, Resources.Antivirus, Offset, Global.LandingImageColor, landingImageAlpha / 2.0f);

					Offset = new Rectangle(314, 401, Convert.ToInt32(Resources.IDMonitoring.Width / 2.75f), Convert.ToInt32(Resources.IDMonitoring.Height / 2.75f));
					Global.DrawImage(e.Graphics, Resources.IDMonitoring, Offset, Global.LandingImageColor, landingImageAlpha / 2.0f);
				}
			}
			catch(Exception ex)
			{
				Global.LogEvent(GetType(), ex, printOut: true);
			}
		}

        /// <summary>
        /// Moves from the landing panel to the login form. The frame colours switch to white with
        /// black, the email and password boxes become visible, and focus goes to password if an
        /// email is already filled in.
        /// </summary>
        private void p_PanelLanding_Hidden(object sender, EventArgs e)
        {
            try
            {
                UpdateFrame(Color.White, Color.White, Color.Black, Color.Black);

                p_TextEmail.Visible = true;
                p_TextEmail.Select(p_TextEmail.Text.Length, 0);

                p_TextPassword.Visible = true;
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
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, printOut: true);
            }
        }

        private void p_ButtonLogin1_MouseClick(object sender, MouseEventArgs e)
		{
			try
			{
				// Hides the landing panel. p_PanelLanding_Hidden then takes care of the frame
				// colours and focus.
				p_PanelLanding.Hide(true);
			}
			catch(Exception ex)
			{
				Global.LogEvent(GetType(), ex, printOut: true);
			}
		}

		private void p_ButtonSignUp_MouseClick(object sender, MouseEventArgs e)
		{
			try
			{
				// Opens the order page in the default browser and also hides the landing panel, so
				// the login form is ready when the user comes back.
				Process.Start("https://my.example/order");

				p_PanelLanding.Hide(true);
			}
			catch(Exception ex)
			{
				Global.LogEvent(GetType(), ex, printOut: true);
			}
		}

		private void p_TextEmail_Enter(object sender, EventArgs e)
		{
			Invalidate();
		}

		private void p_TextEmail_GotFocus(object sender, EventArgs e)
		{
			Invalidate();
		}

		/// <summary>
		/// Filters typed characters in the email box. Characters in this set and the space are
		/// rejected with a tip and a beep. Enter starts the login, and every other key just
		/// triggers a repaint.
		/// </summary>
		private void p_TextEmail_KeyPress(object sender, KeyPressEventArgs e)
		{
			try
			{
				if (e.KeyChar.Equals('"') ||
					e.KeyChar.Equals('(') ||
					e.KeyChar.Equals(')') ||
					e.KeyChar.Equals(',') ||
					e.KeyChar.Equals(':') ||
					e.KeyChar.Equals(';') ||
					e.KeyChar.Equals('<') ||
					e.KeyChar.Equals('>') ||
					e.KeyChar.Equals('[') ||
					e.KeyChar.Equals(']'))
				{
					e.Handled = true;

					p_TipEmail.Text = "Invalid email address";
					// The tip width comes from the control width with integer division. At a width
					// of 1000, for example, it is 1000/5 - 30 = 170.
					p_TipEmail.Size = new Size((Width / 5) - 30, p_TipEmail.Size.Height);

					if (p_TipEmail.Visible.Equals(false))
					{
						// Only one tip is shown at a time, so the password tip is hidden when the
						// email tip appears.
						p_TipEmail.Visible = true;
						p_TipPassword.Visible = false;
					}

					Invalidate();
					SystemSounds.Beep.Play();
				}
				else if (e.KeyChar.Equals(' '))
				{
					e.Handled = true;

					p_TipEmail.Text = "No spaces allowed";
					// The shorter message uses a narrower tip. At a width of 1000 that is 1000/7 +
					// 10 = 152.
					p_TipEmail.Size = new Size((Width / 7) + 10, p_TipEmail.Size.Height);

					if (p_TipEmail.Visible.Equals(false))
					{
						p_TipEmail.Visible = true;
						p_TipPassword.Visible = false;
					}

					Invalidate();
					SystemSounds.Beep.Play();
				}
				else if (e.KeyChar.Equals('\r'))
				{
					// Marking Enter as handled stops it from being inserted as text, and the login
					// is started instead.
					e.Handled = true;
					Login();
				}
				else
				{
					Invalidate();
				}
			}
			catch(Exception ex)
			{
				Global.LogEvent(GetType(), ex, printOut: true);
			}
		}

		private void p_TextEmail_LostFocus(object sender, EventArgs e)
		{
			Invalidate();
		}

		private void p_TextEmail_MouseEnter(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Any edit clears the email tip. The login button is enabled only when the email passes
		/// Global.IsValidEmail and the password box is not blank.
		/// </summary>
		private void p_TextEmail_TextChanged(object sender, EventArgs e)
		{
			try
			{
				p_TipEmail.Visible = false;
				p_ButtonLogin2.Enabled = Global.IsValidEmail(p_TextEmail.Text) && !string.IsNullOrWhiteSpace(p_TextPassword.Text);
			}
			catch(Exception ex)
			{
				Global.LogEvent(GetType(), ex, printOut: true);
			}
		}

		/// <summary>
		/// Entering or focusing the password box needs a repaint, because the login panel draws the
		/// focus outline itself in p_PanelLogin_BeforeDraw.
		/// </summary>
		private void p_TextPassword_Enter(object sender, EventArgs e)
		{
			try
			{
				Invalidate();
			}
			catch(Exception ex)
			{
				Global.LogEvent(GetType(), ex, printOut: true);
			}
		}

		private void p_TextPassword_GotFocus(object sender, EventArgs e)
		{
			try
			{
				Invalidate();
			}
			catch(Exception ex)
			{
				Global.LogEvent(GetType(), ex, printOut: true);
			}
		}

		#endregion
	}
}
