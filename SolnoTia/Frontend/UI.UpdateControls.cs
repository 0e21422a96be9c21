/*
 * Keeps the main window's controls in step with the account and antivirus settings, the VPN
 * connection flags and the alert list. UpdateControls reads the settings, sets enabled and visible
 * states, chooses the antivirus install state and picks status text, images and tray icons.
 * UpdateAlerts reads the install state that UpdateControls last stored, words the antivirus card,
 * rebuilds the alert list and the first-alert button, and can persist the alerts. It ends in
 * UpdateCategories, which places right-side controls by subtracting a horizontal value returned
 * from the category panel's UpdateBounds. UpdateFrame hands frame colours to the parent window
 * through a window message on Windows 10 and later but not Windows 11 and later.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using RensaRix.Shared;
using SolnoTia.Backend;
using SolnoTia.Properties;

namespace SolnoTia.Frontend;

public partial class UI : VirtualUserControl
{
	/// <summary>
	/// Rebuilds all alert-driven UI from p_Alerts in one pass: the antivirus card's text, colour
	/// and height, the listed alerts, the first-alert button, and the saved copy in
	/// Settings.Default.Alerts when save is true. With save false, the stored alerts and local
	/// settings are left untouched, so the view can be redrawn without writing.
	/// </summary>
	private void UpdateAlerts(bool save = true)
	{
		// Any exception in this method is caught and dropped without logging, unlike the other
		// methods here, so a failure can leave the card, list and button partly updated.
		try
		{
			int alertCount = 0;
			bool hasAntivirusAlert = false;
			bool hasHighAlert = false;
			// The panel title decides whether alerts are listed. The title written below, for
			// example "Alerts (3)", also starts with "Alert", so once alerts are shown, later
			// calls keep listing them.
			bool showingAlerts = p_CategoryPanel.Text.StartsWith("Alert");
			// Only Low, High and Antivirus severities are counted. Any other severity adds nothing
			// to alertCount but is still part of p_Alerts.Count. For example, one Low and one High
			// alert give alertCount 2 and hasHighAlert true.
			foreach (VirtualAlert alert in p_Alerts)
			{
				switch (alert.Severity)
				{
				case AlertSeverity.Low:
					alertCount++;
					break;
				case AlertSeverity.High:
					alertCount++;
					hasHighAlert = true;
					break;
				case AlertSeverity.Antivirus:
					alertCount++;
					hasAntivirusAlert = true;
					break;
				}
			}
			// The header button shows the full list size, including severities that alertCount
			// skips.
			p_ButtonAlerts.Alerts = p_Alerts.Count;
			// The list and the first-alert button are cleared before being refilled, so with no
			// qualifying alert the button stays hidden with a null alert.
			p_CategoryPanel.Alerts.Clear();
			p_ButtonAlert1.Alert = null;
			p_ButtonAlert1.Visible = false;
			// The description reflects state in priority order: antivirus inactive, then
			// installation required, then whether any counted alert exists.
			if (Settings.Default.AntivirusActive)
			{
				if (p_CategoryAntivirus.InstallOrUpgradeRequired != AntivirusState.InstallationRequired)
				{
					if (alertCount > 0)
					{
						// An antivirus alert outranks a high one for the colour, so with both
						// present the label colour is used, not the error colour.
						if (hasAntivirusAlert)
						{
							p_CategoryAntivirus.DescriptionColor = Global.LabelColor;
						}
						else if (hasHighAlert)
						{
							p_CategoryAntivirus.DescriptionColor = Global.ErrorTextColor;
						}
						else
						{
							p_CategoryAntivirus.DescriptionColor = Global.AntivirusTextColor;
						}
						// The singular/plural wording uses the full list count, not alertCount. Alerts
						// of other severities are in the count, so they also switch the text to the
						// "1+" form.
						if (p_Alerts.Count < 2)
						{
							if (hasAntivirusAlert)
							{
								p_CategoryAntivirus.Description = "1 new notification";
							}
							else
							{
								p_CategoryAntivirus.Description = "1 issue detected";
							}
						}
						else if (hasAntivirusAlert)
						{
							p_CategoryAntivirus.Description = "1+ notifications";
						}
						else
						{
							p_CategoryAntivirus.Description = "1+ issues detected";
						}
						// The card is 179 high only when counted alerts exist, and every other
						// branch sets 100. p_ButtonAlert1 is laid out by UpdateCategories at y 89
						// with height 60, so it ends below 100.
						p_CategoryAntivirus.Height = 179;
					}
					else
					{
						p_CategoryAntivirus.DescriptionColor = Global.LabelColor;
						p_CategoryAntivirus.Description = "No action required";
						p_CategoryAntivirus.Height = 100;
					}
				}
				else
				{
					p_CategoryAntivirus.DescriptionColor = Global.LabelColor;
					p_CategoryAntivirus.Description = "Installation required";
					p_CategoryAntivirus.Height = 100;
				}
			}
			else
			{
				p_CategoryAntivirus.DescriptionColor = Global.LabelColor;
				p_CategoryAntivirus.Description = "Inactive";
				p_CategoryAntivirus.Height = 100;
			}
			// alertCount is reused from here as a counter, so only the first Low, High or
			// Antivirus alert goes on p_ButtonAlert1.
			alertCount = 0;
			// The saved list is rebuilt from scratch in the current order of p_Alerts, so no entry
			// from an earlier save is carried over.
			if (save)
			{
				Settings.Default.Alerts.Clear();
			}
			if (p_Alerts.Count > 0)
			{
				for (int i = 0; i < p_Alerts.Count; i++)
				{
					VirtualAlert virtualAlert = p_Alerts[i];
					if (save)
					{
						Settings.Default.Alerts.Add(virtualAlert.ToXml());
					}
					// Every alert gets its fonts refreshed and is repainted, whether or not it is
					// listed.
					virtualAlert.UpdateFonts();
					if (showingAlerts)
					{
						p_CategoryPanel.Alerts.Add(virtualAlert);
					}
					// The first-alert button is filled only in the NoUpdatesRequired install
					// state. In any other state it stays hidden from the reset above.
					if (p_CategoryAntivirus.InstallOrUpgradeRequired == AntivirusState.NoUpdatesRequired)
					{
						AlertSeverity severity = virtualAlert.Severity;
						// ++alertCount == 1 is true only for the first qualifying alert. Later alerts
						// are still saved and listed but never reach the button.
						if ((severity == AlertSeverity.Low || severity == AlertSeverity.High || severity == AlertSeverity.Antivirus) && ++alertCount == 1)
						{
							p_ButtonAlert1.Alert = virtualAlert;
							p_ButtonAlert1.Visible = true;
							p_ButtonAlert1.Invalidate();
						}
					}
					virtualAlert.Invalidate();
				}
			}
			// Settings are written once, after the loop, rather than once per alert.
			if (save)
			{
				SaveLocalSettings();
			}
			// The title count uses the listed alerts, which equals p_Alerts.Count here because
			// every alert is added whenever showingAlerts is true.
			if (showingAlerts)
			{
				p_CategoryPanel.Text = string.Format("Alerts ({0})", p_CategoryPanel.Alerts.Count);
			}
			// UpdateBounds returns a point whose X is subtracted from each right-side x position.
			// For example, with X at 17 the dismiss button goes to x 485 and the alerts button to
			// x 531.
			Point point = p_CategoryPanel.UpdateBounds();
			// The dismiss-all and threats buttons receive identical bounds.
			p_ButtonDismissAll.SetBounds(502 - point.X, 28, 36, 36);
			// Dismiss-all is shown only when the list is non-empty and the panel is in alert mode.
			p_ButtonDismissAll.Visible = p_Alerts.Count > 0 && showingAlerts;
			// While the tip is visible, its position is left unchanged.
			if (!p_TipInfo.Visible)
			{
				p_TipInfo.SetBounds(478 - point.X, 28, 80, 36);
			}
			p_ButtonThreats.SetBounds(502 - point.X, 28, 36, 36);
			p_ButtonAlerts.SetBounds(548 - point.X, 28, 36, 36);
			p_LabelNoConnection.SetBounds(20, 19, 564 - point.X, 52);
			UpdateCategories();
			Invalidate();
		}
		catch
		{
		}
	}

	/// <summary>
	/// Forces the antivirus toggle and its menu item to the off look when either the account or the
	/// antivirus is inactive. When both are active, nothing is changed.
	/// </summary>
	private void UpdateAntivirusControls(bool active)
	{
		try
		{
			if (!Settings.Default.AccountActive || !Settings.Default.AntivirusActive)
			{
				p_ToggleAntivirus.Toggle(state: false);
				p_MenuToggleAntivirus.Text = "Turn On";
				Global.SetAntivirusImage(p_MenuToggleAntivirus, Resources.MenuToggleDisabled);
			}
		}
		catch (Exception e)
		{
			Global.LogEvent(GetType(), e);
		}
	}

	/// <summary>
	/// Matches each expand button's image to its category's Expanded state, then positions the
	/// category controls using the X value from p_CategoryPanel.UpdateBounds.
	/// </summary>
	private void UpdateCategories()
	{
		try
		{
			if (p_CategoryVPN.Expanded)
			{
				p_ButtonExpandVPN.Image = Resources.Collapse;
			}
			else
			{
				p_ButtonExpandVPN.Image = Resources.Expand;
			}
			if (p_CategoryAntivirus.Expanded)
			{
				p_ButtonExpandAntivirus.Image = Resources.Collapse;
			}
			else
			{
				p_ButtonExpandAntivirus.Image = Resources.Expand;
			}
			if (p_CategoryMonitoring.Expanded)
			{
				p_ButtonExpandMonitoring.Image = Resources.Collapse;
			}
			else
			{
				p_ButtonExpandMonitoring.Image = Resources.Expand;
			}
			Point point = p_CategoryPanel.UpdateBounds();
			p_ButtonDismissAll.SetBounds(502 - point.X, 28, 36, 36);
			if (!p_TipInfo.Visible)
			{
				p_TipInfo.SetBounds(478 - point.X, 28, 80, 36);
			}
			p_ButtonThreats.SetBounds(502 - point.X, 28, 36, 36);
			p_ButtonAlerts.SetBounds(548 - point.X, 28, 36, 36);
			p_LabelNoConnection.SetBounds(20, 19, 564 - point.X, 52);
			p_ToggleVPN.SetBounds(436 - point.X, 31, 50, 30);
			p_ButtonExpandVPN.SetBounds(496 - point.X, 30, 32, 32);
			p_ButtonMenuVPN.SetBounds(532 - point.X, 30, 32, 32);
			p_ButtonLocation.SetBounds(64, 89, 478 - point.X, 64);
			p_LabelIPStatus.SetBounds(458 - point.X, 205, 76, 29);
			p_LabelSeparator1.SetBounds(74, 237, 462 - point.X, 20);
			p_LabelLocationTitle.SetBounds(356 - point.X, 265, 282, 20);
			p_LabelLocationDesc.SetBounds(356 - point.X, 291, 180, 40);
			p_LabelKillSwitchTitle.SetBounds(356 - point.X, 329, 282, 20);
			p_LabelKillSwitchDesc.SetBounds(356 - point.X, 355, 180, 20);
			p_ToggleAntivirus.SetBounds(436 - point.X, 31, 50, 30);
			p_ButtonExpandAntivirus.SetBounds(496 - point.X, 30, 32, 32);
			p_ButtonMenuAntivirus.SetBounds(532 - point.X, 30, 32, 32);
			p_ButtonAlert1.SetBounds(64, 89, 478 - point.X, 60);
			p_ToggleMonitoring.SetBounds(436 - point.X, 31, 50, 30);
			p_ButtonExpandMonitoring.SetBounds(496 - point.X, 30, 32, 32);
			p_ButtonMenuMonitoring.SetBounds(532 - point.X, 30, 32, 32);
			p_TextLocations.SetBounds(69, 97, 496 - point.X, 20);
			// The scroll position returns to the origin before the control recomputes its own
			// bounds and repaints the panel and alert button.
			AutoScrollPosition = default(Point);
			UpdateBounds(true);
			p_CategoryPanel.Invalidate(false, true);
			p_ButtonAlert1.Invalidate();
		}
		catch (Exception e)
		{
			Global.LogEvent(GetType(), e);
		}
	}

	/// <summary>
	/// Derives enabled states, the antivirus install state, status text, images, tray icon and
	/// window title from the settings and the connected, connecting and cancelling flags. The
	/// chosen text and details images are applied at the end. The transition timer starts only when
	/// animate is true.
	/// </summary>
	private void UpdateControls(bool connected, bool connecting = false, bool cancelling = false, bool animate = true)
	{
		try
		{
			Bitmap textImage = null;
			Bitmap detailsImage = null;
			bool transitional = false;
			// Every VPN control follows AccountActive alone, and the VPN card is expanded exactly
			// when the account is active.
			p_ButtonActivate.Enabled = Settings.Default.AccountActive;
			p_ToggleVPN.Enabled = Settings.Default.AccountActive;
			p_ButtonExpandVPN.Enabled = Settings.Default.AccountActive;
			p_ButtonMenuVPN.Enabled = Settings.Default.AccountActive;
			p_CategoryVPN.Expanded = Settings.Default.AccountActive;
			p_MenuToggleVPN.Enabled = Settings.Default.AccountActive;
			p_MenuVPNSettings.Enabled = Settings.Default.AccountActive;
			p_MenuAdvancedVPNSettings.Enabled = Settings.Default.AccountActive;
			p_MenuChooseLocation.Enabled = Settings.Default.AccountActive;
			// The antivirus toggle, expand button, card and toggle menu need both AccountActive
			// and AntivirusActive. The threats button, antivirus menu button, manual scan and
			// settings menus follow only AntivirusEnabled.
			p_ToggleAntivirus.Enabled = Settings.Default.AccountActive && Settings.Default.AntivirusActive;
			p_ButtonExpandAntivirus.Enabled = Settings.Default.AccountActive && Settings.Default.AntivirusActive;
			p_ButtonThreats.Enabled = Settings.Default.AntivirusEnabled;
			p_ButtonMenuAntivirus.Enabled = Settings.Default.AntivirusEnabled;
			p_CategoryAntivirus.Expanded = Settings.Default.AccountActive && Settings.Default.AntivirusActive;
			// Install state is chosen as follows. Antivirus inactive gives UpdatesRequired. If it
			// is active and an av\bin folder exists under the startup path, the state is
			// NoUpdatesRequired. If it is active without that folder, the state is
			// InstallationRequired.
			if (!Settings.Default.AntivirusActive)
			{
				p_CategoryAntivirus.InstallOrUpgradeRequired = AntivirusState.UpdatesRequired;
			}
			else if (Directory.Exists(Path.Combine(Application.StartupPath, "av", "bin")))
			{
				p_CategoryAntivirus.InstallOrUpgradeRequired = AntivirusState.NoUpdatesRequired;
			}
			else
			{
				p_CategoryAntivirus.InstallOrUpgradeRequired = AntivirusState.InstallationRequired;
			}
			p_MenuToggleAntivirus.Enabled = Settings.Default.AccountActive && Settings.Default.AntivirusActive;
			p_MenuManualScan.Enabled = Settings.Default.AntivirusEnabled;
			p_MenuAntivirusSettings.Enabled = Settings.Default.AntivirusEnabled;
			// The toggle, expand and menu buttons appear only in the NoUpdatesRequired state.
			p_ToggleAntivirus.Visible = p_CategoryAntivirus.InstallOrUpgradeRequired.Equals(AntivirusState.NoUpdatesRequired);
			p_ButtonExpandAntivirus.Visible = p_CategoryAntivirus.InstallOrUpgradeRequired.Equals(AntivirusState.NoUpdatesRequired);
			p_ButtonMenuAntivirus.Visible = p_CategoryAntivirus.InstallOrUpgradeRequired.Equals(AntivirusState.NoUpdatesRequired);
			// With an active account, the antivirus toggle is on only when the antivirus is both
			// active and enabled.
			if (Settings.Default.AccountActive)
			{
				p_LabelPlan2.Image = Resources.SubscriptionVS;
				if (Settings.Default.AntivirusActive)
				{
					if (Settings.Default.AntivirusEnabled)
					{
						p_ToggleAntivirus.Toggle(state: true);
						p_MenuToggleAntivirus.Text = "Turn Off";
						Global.SetAntivirusImage(p_MenuToggleAntivirus, Resources.MenuToggleOn);
					}
					else
					{
						p_ToggleAntivirus.Toggle(state: false);
						p_MenuToggleAntivirus.Text = "Turn On";
						Global.SetAntivirusImage(p_MenuToggleAntivirus, Resources.MenuToggleDisabled);
					}
				}
				else
				{
					p_ToggleAntivirus.Toggle(state: false);
					p_MenuToggleAntivirus.Text = "Turn On";
					Global.SetAntivirusImage(p_MenuToggleAntivirus, Resources.MenuToggleDisabled);
				}
				// When connected, the code chooses green and the on toggle; otherwise it chooses
				// yellow and the off toggle. cancelling is tested before connecting, so with both
				// set, the cancelling branch wins.
				if (connected)
				{
					p_NewColor = Global.LogoColor_Green;
					p_ToggleVPN.Toggle(state: true);
					Global.SetVPNImage(p_MenuToggleVPN, Resources.MenuToggleOn);
					// Cancelling while still connected keeps the settled Connected text and is not
					// treated as transitional. Only the disconnected branch shows Cancelling....
					if (cancelling)
					{
						p_CategoryVPN.Description = "Connected";
						p_MenuToggleVPN.Text = "Turn Off";
						if (p_IconMain != null && !p_IconMain.IsDisposed)
						{
							p_IconMain.Text = "RensaRix - Connected";
						}
						textImage = Resources.TextConnected;
						detailsImage = Resources.DetailsConnected;
					}
					else if (connecting)
					{
						// With p_Flag false, a connecting call only sets p_Flag to true and shows
						// the settled text with frame -1. The next connecting call then shows
						// Connecting... with frame 0. Nothing in this method sets p_Flag back to
						// false.
						if (p_Flag)
						{
							transitional = true;
							p_CategoryVPN.Description = "Connecting...";
							p_MenuToggleVPN.Text = "Turn Off";
							if (p_IconMain != null && !p_IconMain.IsDisposed)
							{
								p_IconMain.Text = "RensaRix - Connecting...";
							}
							textImage = Resources.TextConnecting;
							detailsImage = Resources.DetailsConnecting;
						}
						else
						{
							p_Flag = true;
							p_CategoryVPN.Description = "Connected";
							p_MenuToggleVPN.Text = "Turn Off";
							if (p_IconMain != null && !p_IconMain.IsDisposed)
							{
								p_IconMain.Text = "RensaRix - Connected";
							}
							textImage = Resources.TextConnected;
							detailsImage = Resources.DetailsConnected;
						}
					}
					else
					{
						p_CategoryVPN.Description = "Connected";
						p_MenuToggleVPN.Text = "Turn Off";
						if (p_IconMain != null && !p_IconMain.IsDisposed)
						{
							p_IconMain.Text = "RensaRix - Connected";
						}
						textImage = Resources.TextConnected;
						detailsImage = Resources.DetailsConnected;
					}
					// transitional marks a connecting or cancelling state. Such states start the
					// icon at frame 0 with no overlay. Settled states use frame -1 with the
					// coloured overlay.
					if (!transitional)
					{
						p_IconFrame = -1;
						UpdateIcons(Resources.TrayIcon_Green, Resources.Overlay_Green, null, "green", string.Empty, true, false);
					}
					else
					{
						p_IconFrame = 0;
						UpdateIcons(Resources.TrayIcon_Green, null, null, "green", string.Empty, true, false);
					}
					// The window title copies the tray text only in settled states, so it never
					// reads Connecting... or Cancelling....
					if (p_IconMain != null && !p_IconMain.IsDisposed && !transitional && Parent is Form form)
					{
						form.Text = p_IconMain.Text;
					}
				}
				else
				{
					p_NewColor = Global.LogoColor_Yellow;
					p_ToggleVPN.Toggle(state: false);
					Global.SetVPNImage(p_MenuToggleVPN, Resources.MenuToggleDisabled);
					if (cancelling)
					{
						transitional = true;
						p_CategoryVPN.Description = "Cancelling...";
						p_MenuToggleVPN.Text = "Turn On";
						if (p_IconMain != null && !p_IconMain.IsDisposed)
						{
							p_IconMain.Text = "RensaRix - Cancelling...";
						}
						textImage = Resources.TextCancelling;
						detailsImage = Resources.DetailsCancelling;
					}
					else if (connecting)
					{
						// This uses the same p_Flag handling as the connected branch, with Not
						// connected as the settled text.
						if (p_Flag)
						{
							transitional = true;
							p_CategoryVPN.Description = "Connecting...";
							p_MenuToggleVPN.Text = "Turn On";
							if (p_IconMain != null && !p_IconMain.IsDisposed)
							{
								p_IconMain.Text = "RensaRix - Connecting...";
							}
							textImage = Resources.TextConnecting;
							detailsImage = Resources.DetailsConnecting;
						}
						else
						{
							p_Flag = true;
							p_CategoryVPN.Description = "Not connected";
							p_MenuToggleVPN.Text = "Turn On";
							if (p_IconMain != null && !p_IconMain.IsDisposed)
							{
								p_IconMain.Text = "RensaRix - Not connected";
							}
							textImage = Resources.TextNotConnected;
							detailsImage = Resources.DetailsNotConnected;
						}
					}
					else
					{
						p_CategoryVPN.Description = "Not connected";
						p_MenuToggleVPN.Text = "Turn On";
						if (p_IconMain != null && !p_IconMain.IsDisposed)
						{
							p_IconMain.Text = "RensaRix - Not connected";
						}
						textImage = Resources.TextNotConnected;
						detailsImage = Resources.DetailsNotConnected;
					}
					if (!transitional)
					{
						p_IconFrame = -1;
						UpdateIcons(Resources.TrayIcon_Yellow, Resources.Overlay_Yellow, null, "yellow", string.Empty, true, false);
					}
					else
					{
						p_IconFrame = 0;
						UpdateIcons(Resources.TrayIcon_Yellow, null, null, "yellow", string.Empty, true, false);
					}
					if (p_IconMain != null && !p_IconMain.IsDisposed && !transitional && Parent is Form form2)
					{
						form2.Text = p_IconMain.Text;
					}
				}
			}
			else
			{
				// An inactive account overrides every other state. UpdateAlerts rewrites the
				// antivirus description in each of its branches, so this text holds only until
				// UpdateAlerts next runs.
				p_CategoryAntivirus.Description = "Account inactive";
				p_CategoryVPN.Description = "Account inactive";
				p_LabelPlan2.Image = null;
				// Both colour fields are set to red here, whereas the other branches set only
				// p_NewColor.
				p_OldColor = Global.LogoColor_Red;
				p_NewColor = Global.LogoColor_Red;
				p_ToggleAntivirus.Toggle(state: false);
				p_MenuToggleAntivirus.Text = "Turn On";
				Global.SetAntivirusImage(p_MenuToggleAntivirus, Resources.MenuToggleDisabled);
				p_ToggleVPN.Toggle(state: false);
				p_MenuToggleVPN.Text = "Turn On";
				Global.SetVPNImage(p_MenuToggleVPN, Resources.MenuToggleDisabled);
				p_IconFrame = -1;
				// Here the tray text goes through UpdateIcons rather than being set directly, and
				// icons change only when the tray icon exists and is not disposed.
				if (p_IconMain != null && !p_IconMain.IsDisposed)
				{
					UpdateIcons(Resources.TrayIcon_Gray, Resources.Overlay_Gray, null, null, "RensaRix - Account inactive", true, true);
					if (Parent is Form form3)
					{
						form3.Text = p_IconMain.Text;
					}
				}
				textImage = Resources.TextInactive;
				detailsImage = Resources.DetailsInactive;
			}
			// Every branch above assigns both images, so both are replaced on each successful
			// call.
			p_BitmapText1.Image = textImage;
			p_BitmapDetails1.Image = detailsImage;
			// With animate false, the new images and colour are set without starting
			// p_TimerTransition.
			if (animate)
			{
				p_TimerTransition.Start();
			}
		}
		catch (Exception e)
		{
			Global.LogEvent(GetType(), e);
		}
	}

	private void UpdateCursor()
	{
	}

	/// <summary>
	/// Passes four colours to the parent window as a WindowFrameData structure in unmanaged memory.
	/// This runs only on Windows 10 and later but not Windows 11 and later; on other versions it
	/// does nothing.
	/// </summary>
	private void UpdateFrame(Color backgroundColor1, Color backgroundColor2, Color frameColor, Color textColor)
	{
		try
		{
			if (!Platform.IsWindows11Plus && Platform.IsWindows10Plus)
			{
				// Colours are packed as 32-bit ARGB integers in the order background 1, background
				// 2, frame, text.
				WindowFrameData windowFrameData = new WindowFrameData(backgroundColor1.ToArgb(), backgroundColor2.ToArgb(), frameColor.ToArgb(), textColor.ToArgb());
				// The structure is copied into a global block sized by Marshal.SizeOf. fDeleteOld
				// is false because the block is freshly allocated and holds no earlier structure.
				IntPtr lParam = Marshal.AllocHGlobal(Marshal.SizeOf(windowFrameData));
				Marshal.StructureToPtr(windowFrameData, lParam, fDeleteOld: false);
				// SendMessage waits for the receiver, so the structure is still filled in while it
				// is read. A null Parent throws here, and the catch below logs it.
				Win32.SendMessage(Parent.Handle, Win32.WM_USER, new IntPtr(103), lParam);
			}
		}
		catch (Exception e)
		{
			Global.LogEvent(GetType(), e);
		}
	}
}
