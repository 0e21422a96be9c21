/*
 * Switches the main window's menus, buttons, category panel and scan options on or off, and
 * recolours the window frame when focus changes. EnableControls handles most of this, with one
 * flag per area deciding which controls it touches. Many controls also depend on the saved
 * AccountActive, AntivirusActive or AntivirusEnabled settings, so enable=true cannot turn on
 * something those settings forbid. EnableAntivirus rebuilds the category list, then refreshes
 * categories, controls and layout in that order. Each method logs its own exceptions through
 * Global.LogEvent instead of throwing them.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using System.Collections.Generic;
using System.ServiceProcess;

using RensaRix.Shared;

using SolnoTia.Backend;


using Microsoft.Win32;

namespace SolnoTia.Frontend
{
	public partial class UI : VirtualUserControl
	{
		#region Methods

		private void EnableControls(bool enable = true, bool includeMenu = true, bool includeAlerts = true, bool includeVPN = true, bool includeAntivirus = true, bool includeManualScan = true, bool includeSettings = true)
		{
			try
			{
				bool? tag = null;

				if(includeMenu)
				{
					if(includeVPN || includeAntivirus)
					{
						// Context Menus

						if(includeVPN)
						{
							// A context menu's Tag is a nullable bool that acts as a second gate.
							// A null tag leaves the item as it is. For example, enable=true with a
							// false tag still disables the item.
							tag = p_ContextMenuVPN.Tag as bool?;

							if(tag != null)
								p_ContextMenuVPN.Enabled = enable && (bool)tag;
						}

						if(includeAntivirus)
						{
							tag = p_ContextMenuAntivirus.Tag as bool?;

							if(tag != null)
								p_ContextMenuAntivirus.Enabled = enable && (bool)tag;
						}
					}

					// These two items follow AntivirusEnabled alone and ignore enable whenever
					// includeMenu is set.
					p_MenuManualScan.Enabled = Properties.Settings.Default.AntivirusEnabled;
					p_MenuAntivirusSettings.Enabled = Properties.Settings.Default.AntivirusEnabled;

					// Context Menus

					tag = p_MenuMySubscription.Tag as bool?;
					// The settings menu items take enable directly and are gated only by
					// includeSettings.
					if(includeSettings)
						p_MenuMySubscription.Enabled = enable;

					tag = p_MenuAccountSettings.Tag as bool?;
					if(includeSettings)
						p_MenuAccountSettings.Enabled = enable;

					tag = p_MenuAppSettings.Tag as bool?;
					if(includeSettings)
						p_MenuAppSettings.Enabled = enable;

					tag = p_MenuAddons.Tag as bool?;
					if(includeSettings)
						p_MenuAddons.Enabled = enable;

					tag = p_MenuLogOut.Tag as bool?;
					if(includeSettings)
						p_MenuLogOut.Enabled = enable;
				}

				// Main UI

				if(includeAlerts)
					p_ButtonAlerts.Enabled = enable;

				if(includeSettings)
				{
					p_LinkSubscription.Enabled = enable;
					p_LinkSettings.Enabled = enable;
					p_LinkAddons.Enabled = enable;
				}

				if(includeVPN || includeAntivirus)
				{
					if(includeVPN)
					{
						p_ButtonActivate.Enabled = enable;

						p_CategoryVPN.Enabled = enable;
						// Apart from the category itself, the VPN controls also need
						// AccountActive. With AccountActive false and enable true, the toggle
						// stays disabled.
						p_ToggleVPN.Enabled = Properties.Settings.Default.AccountActive && enable;
						p_ButtonExpandVPN.Enabled = Properties.Settings.Default.AccountActive && enable;
						p_ButtonMenuVPN.Enabled = Properties.Settings.Default.AccountActive && enable;

						p_ButtonLocation.Enabled = Properties.Settings.Default.AccountActive && enable;
					}

					if(includeAntivirus)
					{
						p_CategoryAntivirus.Enabled = enable;
						// The antivirus toggle and expand button need both AccountActive and
						// AntivirusActive as well as enable.
						p_ToggleAntivirus.Enabled = (Properties.Settings.Default.AccountActive && Properties.Settings.Default.AntivirusActive) && enable;
						p_ButtonExpandAntivirus.Enabled = (Properties.Settings.Default.AccountActive && Properties.Settings.Default.AntivirusActive) && enable;
					}

					p_ButtonThreats.Enabled = Properties.Settings.Default.AntivirusEnabled && enable;
					p_ButtonMenuAntivirus.Enabled = Properties.Settings.Default.AntivirusEnabled && enable;
				}
				else
				{
					// When neither VPN nor antivirus is included, the whole category panel is
					// toggled instead. The threats and antivirus menu buttons are forced off
					// regardless of enable.
					p_CategoryPanel.Enabled = enable;

					p_ButtonThreats.Enabled = false;
					p_ButtonMenuAntivirus.Enabled = false;
				}

				if(includeManualScan)
				{
					p_OptionScanFile.Enabled = enable;
					p_ButtonScanFile.Enabled = enable;

					p_OptionScanFolder.Enabled = enable;
					p_ButtonScanFolder.Enabled = enable;

					p_OptionScanFileSystem.Enabled = enable;
					p_ButtonScanFileSystem.Enabled = enable;

					p_OptionScanCriticalAreas.Enabled = enable;
					p_ButtonScanCriticalAreas.Enabled = enable;
				}

				if(enable)
				{
					// Only re-enabling clears the communicator's busy flag and refreshes the
					// cursor. Disabling leaves IsBusy unchanged.
					p_Communicator.IsBusy = false;

					UpdateCursor();
				}

				Invalidate();
			}
			catch(Exception ex) { Global.LogEvent(this.GetType(), ex, false, true, true, "EnableControls"); }
		}

		/// <summary>
		/// When enabled, the option is clickable, shows no image and is 80 tall. When disabled, it
		/// shows the VPNPlus image and its height becomes 150.
		/// </summary>
		private void EnableVPNPlus(bool enable)
		{
			try
			{
				if(enable)
				{
					p_OptionVPNPlus.Clickable = true;

					p_OptionVPNPlus.Image = null;

					p_OptionVPNPlus.SetBounds(20, 490, 564, 80);
				}
				else
				{
					p_OptionVPNPlus.Clickable = false;

					p_OptionVPNPlus.Image = Properties.Resources.VPNPlus;

					p_OptionVPNPlus.SetBounds(20, 490, 564, 150);
				}
			}
			catch(Exception ex) { Global.LogEvent(this.GetType(), ex, false, true, true, "EnableVPNPlus"); }
		}

		private void EnableAntivirus(bool active, bool one)
		{
			try
			{
				// The panel is cleared first so that AddRange does not add the categories twice.
				ClearCategoryPanel();

				// The VPN category is always added first. The antivirus category is added only
				// when active is true and p_HideAntivirus is false.
				if(active && !p_HideAntivirus)
                {
					p_CategoryPanel.Categories.AddRange(new VirtualCategory[] { p_CategoryVPN, p_CategoryAntivirus });
				}
				else
				{
					p_CategoryPanel.Categories.AddRange(new VirtualCategory[] { p_CategoryVPN });
				}

				// one=true sets the upgrade link's Tag to 1 and enables the four protection
				// options. one=false clears the Tag and disables those options.
				if(one)
				{
					p_LinkUpgrade.Tag = 1;
				}
				else
				{
					p_LinkUpgrade.Tag = null;
				}

				p_OptionCloudProtection.Enabled = one;
				p_ButtonCloudProtection.Enabled = one;

				p_OptionContinuousProtection.Enabled = one;
				p_ButtonContinuousProtection.Enabled = one;

				p_OptionProtectionTier.Enabled = one;
				p_ButtonProtectionTier.Enabled = one;

				p_OptionExclusions.Enabled = one;
				p_ButtonExclusions.Enabled = one;

				UpdateCategories();

				// UpdateControls runs after the category list changes and is passed the current
				// VPN connection state.
				UpdateControls(p_VPNStatus.Connected, false, false, true);

				// Fonts are updated before bounds, then the control is repainted.
				p_CategoryPanel.UpdateFonts();
				p_CategoryPanel.UpdateBounds();
				Invalidate();
			}
			catch(Exception ex) { Global.LogEvent(this.GetType(), ex, false, true, true, "EnableAntivirus"); }
		}

		private void FocusChanged(bool forceFocused = false, bool focused = false)
		{
			try
			{
				// The window counts as focused when it is the foreground window, or when the
				// caller passes both forceFocused and focused.
				IntPtr foregroundWindow = RensaRix.Shared.Win32.GetForegroundWindow();

				Form form = Parent as Form;

				if(form != null)
				{
					Color colorFrame = Color.White;
					Color colorStrip = Color.White;

					Color colorBorder = Color.Black;
					Color colorText = Color.Black;

					// The frame colour is chosen by priority: open dialogs, then the landing
					// panel, then a non-empty LoginData. If none applies, it stays white.
					if(DialogsVisible)
					{
						colorFrame = Global.Background_Gray;
						colorStrip = Global.Background_Gray;

						colorText = Global.DisabledTextColor;
					}
					else if(p_PanelLanding.Visible)
					{
						colorFrame = Global.LandingColor;
						colorStrip = Global.LandingColor;
					}
					else if(!string.IsNullOrEmpty(Properties.Settings.Default.LoginData))
					{
						colorFrame = Color.White;
						colorStrip = Global.ControlColorLight;
					}

					if(foregroundWindow.Equals(form.Handle) || (forceFocused && focused))
					{
						if(p_TextLocations.Focused)
						{
							p_TextLocations.ForeColor = Color.Black;
						}
						else
						{
							p_TextLocations.ForeColor = Global.DisabledColor;
						}
					}
					else
					{
						// When unfocused, the border takes the strip colour, so no separate border
						// colour shows.
						colorBorder = colorStrip;

						p_TextLocations.ForeColor = Global.DisabledColor;
					}

					UpdateFrame(colorFrame, colorStrip, colorBorder, colorText);

					Invalidate();
				}
			}
			catch(Exception ex) { Global.LogEvent(this.GetType(), ex, false, true, true, "FocusChanged"); }
		}

        #endregion
    }
}
