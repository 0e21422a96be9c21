/*
 * Drives what the main control shows: it switches the VPN and antivirus settings pages by changing
 * which controls are visible and where they sit, starts and stops the power-button animation and
 * the full-size scan panel, runs the periodic timer work and raises tray notifications. Each Show
 * method takes boolean flags: a top-level page flag paired with an optional sub-page flag. On
 * every call it recomputes the page controls' visibility from those flags alone, so nothing from
 * the page shown before carries over. Animation and scanning both go through EnableControls to
 * lock or unlock the rest of the UI, and the fields p_Loop and p_IconFrame carry animation state
 * between calls. TimerTick keeps its timestamps in Settings.Default and saves them through
 * SaveLocalSettings. Each method catches and logs its own exceptions, except the UpdateNetwork
 * call at the start of TimerTick.
 */
#define TRACE
using Newtonsoft.Json;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using RensaRix.Shared;
using SolnoTia.Backend;
using SolnoTia.Properties;

#pragma warning disable IDE1006 // Naming Styles
#pragma warning disable VSTHRD200 // Use "Async" suffix for async methods
#pragma warning disable VSTHRD100 // Avoid async void methods

namespace SolnoTia.Frontend
{
    public partial class UI : VirtualUserControl
    {
        #region Private Methods

        /// <summary>
        /// Lays out the VPN area for one page. vpnSettings and advancedVPNSettings pick the tab;
        /// autoConnect and vpnPlus are sub-pages under vpnSettings, and appGuard, regenerateKey and
        /// defaultPort are sub-pages under advancedVPNSettings. Title text is assigned only inside
        /// the vpnSettings or advancedVPNSettings branches, so a sub-page flag has to come with its
        /// parent flag. For example, vpnSettings plus autoConnect gives the "Connect Automatically"
        /// page, while autoConnect alone shows the title label with whatever text it already held.
        /// With every flag false, the labels and page controls are hidden and only the alerts
        /// button is forced visible.
        /// </summary>
        private void ShowVPNSettings(bool vpnSettings = false, bool advancedVPNSettings = false, bool autoConnect = false, bool vpnPlus = false, bool appGuard = false, bool regenerateKey = false, bool defaultPort = false)
        {
            try
            {
                // These two are reset on every call, even when no flag is set, so the
                // no-connection banner never stays over a settings page.
                p_LabelNoConnection.Visible = false;
                p_ButtonAlerts.Visible = true;

                // Entering any VPN page empties the category panel and turns the alerts button
                // into a back arrow. DrawAlerts is switched off and ScaleImage is false, so the
                // arrow image is drawn in place of the alert badge.
                if (vpnSettings || advancedVPNSettings || autoConnect || vpnPlus || appGuard || regenerateKey || defaultPort)
                {
                    ClearCategoryPanel();

                    p_ButtonDismissAll.Visible = false;
                    p_ButtonThreats.Visible = false;

                    p_ButtonAlerts.DrawAlerts = false;
                    p_ButtonAlerts.Image = Resources.LeftArrow;
                    p_ButtonAlerts.ScaleImage = false;

                    // vpnPlus only changes the header text. The category list is cleared for both
                    // headers.
                    if (vpnPlus)
                    {
                        p_CategoryPanel.Text = "VPN Plus";
                    }
                    else
                    {
                        p_CategoryPanel.Text = "Secure VPN";
                    }

                    p_CategoryPanel.Categories.Clear();
                }

                // Sub-pages hide the two tab buttons and their background strip. The title then
                // moves up from y=154 to y=84, into the freed space, and the description becomes a
                // 480-wide, 40-high multi-line label so the longer sub-page texts can wrap.
                if (autoConnect || vpnPlus || appGuard || regenerateKey || defaultPort)
                {
                    p_LabelBackgroundVPNSettings.Visible = false;
                    p_ButtonVPNSettings.Visible = false;
                    p_ButtonAdvancedVPNSettings.Visible = false;

                    p_LabelSettingsTitle.SetBounds(28, 84, 520, 20);
                    p_LabelSettingsDescription.SetBounds(28, 110, 480, 40);
                    p_LabelSettingsDescription.SingleLine = false;
                }
                else
                {
                    // On a top-level page both tabs are shown and the active one is highlighted.
                    // The active tab gets white text and Pushed=true, and the other gets
                    // Global.LabelColor. The title sits at y=154 with a single-line, 20-high
                    // description below the tab strip.
                    p_LabelBackgroundVPNSettings.Visible = vpnSettings || advancedVPNSettings;

                    if (vpnSettings)
                    {
                        p_ButtonVPNSettings.ForeColor = Color.White;
                    }
                    else
                    {
                        p_ButtonVPNSettings.ForeColor = Global.LabelColor;
                    }

                    p_ButtonVPNSettings.Pushed = vpnSettings;
                    p_ButtonVPNSettings.Visible = vpnSettings || advancedVPNSettings;

                    if (advancedVPNSettings)
                    {
                        p_ButtonAdvancedVPNSettings.ForeColor = Color.White;
                    }
                    else
                    {
                        p_ButtonAdvancedVPNSettings.ForeColor = Global.LabelColor;
                    }

                    p_ButtonAdvancedVPNSettings.Pushed = advancedVPNSettings;
                    p_ButtonAdvancedVPNSettings.Visible = vpnSettings || advancedVPNSettings;

                    p_LabelSettingsTitle.SetBounds(28, 154, 520, 20);
                    p_LabelSettingsDescription.SetBounds(28, 180, 520, 20);
                    p_LabelSettingsDescription.SingleLine = true;
                }

                // The checks run in order, so only the first matching sub-page text is used. If
                // vpnSettings and advancedVPNSettings were both true, the vpnSettings texts would
                // win.
                if (vpnSettings)
                {
                    if (autoConnect)
                    {
                        p_LabelSettingsTitle.Text = "Connect\u2004Automatically";
                        p_LabelSettingsDescription.Text = "Re-connect to our servers automatically if your network changes";
                    }
                    else if (vpnPlus)
                    {
                        p_LabelSettingsTitle.Text = "Ad && Malware Blocking";
                        p_LabelSettingsDescription.Text = "Block annoying ads and dangerous malware for a faster, safer, and more enjoyable browsing experience";
                    }
                    else
                    {
                        p_LabelSettingsTitle.Text = "VPN Settings";
                        p_LabelSettingsDescription.Text = "Personalize your VPN configuration settings for enhanced security";
                    }
                }
                else if (advancedVPNSettings)
                {
                    if (appGuard)
                    {
                        p_LabelSettingsTitle.Text = "Application Guard";
                        p_LabelSettingsDescription.Text = "Terminate programs when you lose VPN connection unexpectedly";
                    }
                    else if (regenerateKey)
                    {
                        p_LabelSettingsTitle.Text = "Regenerate Key";
                        p_LabelSettingsDescription.Text = "Your key is used in the encryption process, it also helps us recognize your device apart from other devices that may be connected.";
                    }
                    else if (defaultPort)
                    {
                        p_LabelSettingsTitle.Text = "Default Port";
                        p_LabelSettingsDescription.Text = "Changing the port used to connect to the VPN can help increase reliability";
                    }
                    else
                    {
                        p_LabelSettingsTitle.Text = "Advanced Settings";
                        p_LabelSettingsDescription.Text = "These settings are only recommended for advanced VPN users";
                    }
                }

                // The title and description stay visible when only a sub-page flag is passed. In
                // that case they keep their previous text.
                p_LabelSettingsTitle.Visible = vpnSettings || advancedVPNSettings || autoConnect || vpnPlus || appGuard || regenerateKey || defaultPort;
                p_LabelSettingsDescription.Visible = vpnSettings || advancedVPNSettings || autoConnect || vpnPlus || appGuard || regenerateKey || defaultPort;

                // Each option row and its button are visible only on their own top-level page when
                // no sub-page is open. Every sub-page flag is excluded here, including the
                // advanced ones, so this list hides if any sub-page flag is set.
                p_OptionSplitTunneling.Visible = vpnSettings && !autoConnect && !vpnPlus && !appGuard && !regenerateKey && !defaultPort;
                p_ButtonSplitTunneling.Visible = vpnSettings && !autoConnect && !vpnPlus && !appGuard && !regenerateKey && !defaultPort;

                p_OptionIPv6Protection.Visible = vpnSettings && !autoConnect && !vpnPlus && !appGuard && !regenerateKey && !defaultPort;
                p_ButtonIPv6Protection.Visible = vpnSettings && !autoConnect && !vpnPlus && !appGuard && !regenerateKey && !defaultPort;

                p_OptionAutoConnect.Visible = vpnSettings && !autoConnect && !vpnPlus && !appGuard && !regenerateKey && !defaultPort;
                p_ButtonAutoConnect.Visible = vpnSettings && !autoConnect && !vpnPlus && !appGuard && !regenerateKey && !defaultPort;
                // Controls for the auto-connect sub-page: mode choices Off, WiFi, Untrusted and
                // Always, plus the trusted-networks label and the add-network link.
                p_ButtonAutoConnectInfo.Visible = vpnSettings && autoConnect;
                p_OptionOff.Visible = vpnSettings && autoConnect;
                p_OptionWiFi.Visible = vpnSettings && autoConnect;
                p_OptionUntrusted.Visible = vpnSettings && autoConnect;
                p_OptionAlways.Visible = vpnSettings && autoConnect;
                p_LabelTrustedNetworks.Visible = vpnSettings && autoConnect;
                p_LinkAddNetwork.Visible = vpnSettings && autoConnect;

                // The VPN Plus row shows while vpnSettings is set, unless either VPN sub-page
                // (autoConnect or vpnPlus) is open. Its current height decides which button goes
                // with it: height 80 shows p_ButtonVPNPlus and height 150 shows p_ButtonUpgrade.
                // Any other height hides both buttons.
                p_OptionVPNPlus.Visible = vpnSettings && !autoConnect && !vpnPlus;
                p_ButtonVPNPlus.Visible = vpnSettings && !autoConnect && !vpnPlus && p_OptionVPNPlus.Bounds.Height.Equals(80);
                p_ButtonUpgrade.Visible = vpnSettings && !autoConnect && !vpnPlus && p_OptionVPNPlus.Bounds.Height.Equals(150);
                p_ButtonVPNPlus.Visible = vpnSettings && !autoConnect && !vpnPlus && p_OptionVPNPlus.Bounds.Height.Equals(80);
                p_ButtonUpgrade.Visible = vpnSettings && !autoConnect && !vpnPlus && p_OptionVPNPlus.Bounds.Height.Equals(150);
                // Blocking-mode choices for the VPN Plus sub-page: ads, malware, everything, or
                // disabled.
                p_ButtonVPNPlusInfo.Visible = vpnSettings && vpnPlus;
                p_OptionAds.Visible = vpnSettings && vpnPlus;
                p_OptionMalware.Visible = vpnSettings && vpnPlus;
                p_OptionEverything.Visible = vpnSettings && vpnPlus;
                p_OptionDisabled.Visible = vpnSettings && vpnPlus;

                // Rows of the advanced tab's main list. They hide as soon as any advanced sub-page
                // flag is set.
                p_OptionStateSelection.Visible = advancedVPNSettings && !appGuard && !regenerateKey && !defaultPort;
                p_ButtonStateSelection.Visible = advancedVPNSettings && !appGuard && !regenerateKey && !defaultPort;

                p_OptionKillSwitch.Visible = advancedVPNSettings && !appGuard && !regenerateKey && !defaultPort;
                p_ButtonKillSwitch.Visible = advancedVPNSettings && !appGuard && !regenerateKey && !defaultPort;

                p_OptionAppGuard.Visible = advancedVPNSettings && !appGuard && !regenerateKey && !defaultPort;
                p_ButtonAppGuard.Visible = advancedVPNSettings && !appGuard && !regenerateKey && !defaultPort;
                // App Guard sub-page controls. The remove button is enabled only while at least
                // one list entry is selected, and the selection is checked again each time the
                // page is shown.
                p_ButtonAppGuardInfo.Visible = advancedVPNSettings && appGuard && !regenerateKey && !defaultPort;
                p_ListAppGuard.Visible = advancedVPNSettings && appGuard && !regenerateKey && !defaultPort;
                p_ButtonAddApp.Visible = advancedVPNSettings && appGuard && !regenerateKey && !defaultPort;
                p_ButtonRemoveApp.Visible = advancedVPNSettings && appGuard && !regenerateKey && !defaultPort;
                p_ButtonRemoveApp.Enabled = p_ListAppGuard.SelectedItems.Count > 0;

                // Applies the Explorer visual style and list-view double buffering to the App
                // Guard list on Windows. Reading Handle on a disposed control would throw, which
                // is why IsDisposed is checked first. Because this runs on every visit, the style
                // is applied again each time.
                if (appGuard && Platform.IsWindows && !p_ListAppGuard.IsDisposed)
                {
                    _ = Win32.SetWindowTheme(p_ListAppGuard.Handle, "Explorer", null);
                    _ = Win32.SendMessage(p_ListAppGuard.Handle, Win32.LVM_SETEXTENDEDLISTVIEWSTYLE, new IntPtr(Win32.LVS_EX_DOUBLEBUFFER), new IntPtr(Win32.LVS_EX_DOUBLEBUFFER));
                }

                // Regenerate-key sub-page: the key labels, copy link, regenerate button and verify
                // button replace the single regenerate row.
                p_OptionRegenerateKey.Visible = advancedVPNSettings && !appGuard && !regenerateKey && !defaultPort;
                p_ButtonRegenerateKey1.Visible = advancedVPNSettings && !appGuard && !regenerateKey && !defaultPort;
                p_ButtonRegenerateKeyInfo.Visible = advancedVPNSettings && !appGuard && regenerateKey && !defaultPort;
                p_LabelKeyGenerated1.Visible = advancedVPNSettings && !appGuard && regenerateKey && !defaultPort;
                p_LabelKeyGenerated2.Visible = advancedVPNSettings && !appGuard && regenerateKey && !defaultPort;
                p_LinkCopyKey.Visible = advancedVPNSettings && !appGuard && regenerateKey && !defaultPort;
                p_ButtonRegenerateKey2.Visible = advancedVPNSettings && !appGuard && regenerateKey && !defaultPort;
                p_ButtonVerifyKey.Visible = advancedVPNSettings && !appGuard && regenerateKey && !defaultPort;

                // Default-port sub-page: a port combo box and a save button replace the
                // default-port row.
                p_OptionDefaultPort.Visible = advancedVPNSettings && !appGuard && !regenerateKey && !defaultPort;
                p_ButtonDefaultPort.Visible = advancedVPNSettings && !appGuard && !regenerateKey && !defaultPort;
                p_ButtonDefaultPortInfo.Visible = advancedVPNSettings && !appGuard && !regenerateKey && defaultPort;
                p_ComboDefaultPort.Visible = advancedVPNSettings && !appGuard && !regenerateKey && defaultPort;
                p_ButtonSavePort.Visible = advancedVPNSettings && !appGuard && !regenerateKey && defaultPort;

                // UpdateBounds returns a point. Its X is subtracted from the fixed header
                // positions below, so the header buttons shift left by the panel's X offset.
                Point cpLocation = p_CategoryPanel.UpdateBounds();

                // Header buttons are placed only on top-level pages. On sub-pages they keep their
                // last positions. Example: with cpLocation.X = 20, the dismiss and threats buttons
                // go to x=482, the alerts button to x=528, and the no-connection banner is 544
                // wide.
                if (vpnSettings || advancedVPNSettings)
                {
                    p_ButtonDismissAll.SetBounds(502 - cpLocation.X, 28, 36, 36);

                    // The tip is moved only while it is hidden, so a tip already on screen does
                    // not jump.
                    if (!p_TipInfo.Visible)
                    {
                        p_TipInfo.SetBounds(478 - cpLocation.X, 28, 80, 36);
                    }

                    p_ButtonThreats.SetBounds(502 - cpLocation.X, 28, 36, 36);
                    p_ButtonAlerts.SetBounds(548 - cpLocation.X, 28, 36, 36);
                    p_LabelNoConnection.SetBounds(20, 19, 564 - cpLocation.X, 52);
                }

                // One repaint after all visibility and bounds changes, rather than one per
                // control.
                Invalidate();
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true, "ShowVPNSettings");
            }
        }

        /// <summary>
        /// Antivirus counterpart of ShowVPNSettings. manualScan and antivirusSettings pick the tab,
        /// and protectionTier and exclusions are sub-pages of antivirusSettings. The manualScan
        /// text is checked first and has no sub-pages, so its page shows whenever manualScan is
        /// true.
        /// </summary>
        private void ShowAntivirusSettings(bool manualScan = false, bool antivirusSettings = false, bool protectionTier = false, bool exclusions = false)
        {
            try
            {
                p_LabelNoConnection.Visible = false;
                p_ButtonAlerts.Visible = true;

                if (manualScan || antivirusSettings || protectionTier || exclusions)
                {
                    ClearCategoryPanel();

                    p_ButtonDismissAll.Visible = false;
                    p_ButtonThreats.Visible = false;

                    p_ButtonAlerts.DrawAlerts = false;
                    p_ButtonAlerts.Image = Resources.LeftArrow;
                    p_ButtonAlerts.ScaleImage = false;

                    p_CategoryPanel.Text = "Antivirus";
                    p_CategoryPanel.Categories.Clear();
                }

                // Both antivirus sub-pages hide the tabs and the manual-scan info button and move
                // the title up into a two-line layout, using the same coordinates as the VPN
                // sub-pages.
                if (protectionTier || exclusions)
                {
                    p_LabelBackgroundAntivirusSettings.Visible = false;
                    p_ButtonManualScan.Visible = false;
                    p_ButtonAntivirusSettings.Visible = false;
                    p_ButtonManualScanInfo.Visible = false;

                    p_LabelSettingsTitle.SetBounds(28, 84, 520, 20);
                    p_LabelSettingsDescription.SetBounds(28, 110, 480, 40);
                    p_LabelSettingsDescription.SingleLine = false;
                }
                else
                {
                    // The manual-scan info button appears only on the manual-scan tab. The
                    // highlight and Pushed state follow the active tab, the same way as the VPN
                    // tabs.
                    p_LabelBackgroundAntivirusSettings.Visible = manualScan || antivirusSettings;

                    if (manualScan)
                    {
                        p_ButtonManualScan.ForeColor = Color.White;
                    }
                    else
                    {
                        p_ButtonManualScan.ForeColor = Global.LabelColor;
                    }

                    p_ButtonManualScan.Pushed = manualScan;
                    p_ButtonManualScan.Visible = manualScan || antivirusSettings;

                    if (antivirusSettings)
                    {
                        p_ButtonAntivirusSettings.ForeColor = Color.White;
                    }
                    else
                    {
                        p_ButtonAntivirusSettings.ForeColor = Global.LabelColor;
                    }

                    p_ButtonAntivirusSettings.Pushed = antivirusSettings;
                    p_ButtonAntivirusSettings.Visible = manualScan || antivirusSettings;
                    p_ButtonManualScanInfo.Visible = manualScan;

                    p_LabelSettingsTitle.SetBounds(28, 154, 520, 20);
                    p_LabelSettingsDescription.SetBounds(28, 180, 520, 20);
                    p_LabelSettingsDescription.SingleLine = true;
                }

                if (manualScan)
                {
                    p_LabelSettingsTitle.Text = "Manual Scan";
                    p_LabelSettingsDescription.Text = "Manually scan your computer for viruses and malware";
                }
                else if (antivirusSettings)
                {
                    if (protectionTier)
                    {
                        p_LabelSettingsTitle.Text = "Protection Tier";
                        p_LabelSettingsDescription.Text = "Optimize the protection level for security or performance";
                    }
                    else if (exclusions)
                    {
                        p_LabelSettingsTitle.Text = "Exclusions";
                        p_LabelSettingsDescription.Text = "Choose specific files and folders to exclude from detection";
                    }
                    else
                    {
                        p_LabelSettingsTitle.Text = "Antivirus Settings";
                        p_LabelSettingsDescription.Text = "These settings are only available to RensaRix One users";
                    }
                }

                p_LabelSettingsTitle.Visible = manualScan || antivirusSettings || protectionTier || exclusions;
                p_LabelSettingsDescription.Visible = manualScan || antivirusSettings || protectionTier || exclusions;

                // The upgrade link appears on the antivirus settings tab and on its sub-pages, and
                // only while its Tag is still null. Setting any Tag value hides it from then on.
                p_LinkUpgrade.Visible = antivirusSettings && p_LinkUpgrade.Tag == null;

                // The four scan rows show only on the manual-scan tab with no other flag set. If
                // antivirusSettings is also passed, the manual-scan text still shows but these
                // rows stay hidden.
                p_OptionScanFile.Visible = manualScan && !antivirusSettings && !protectionTier && !exclusions;
                p_ButtonScanFile.Visible = manualScan && !antivirusSettings && !protectionTier && !exclusions;

                p_OptionScanFolder.Visible = manualScan && !antivirusSettings && !protectionTier && !exclusions;
                p_ButtonScanFolder.Visible = manualScan && !antivirusSettings && !protectionTier && !exclusions;

                p_OptionScanFileSystem.Visible = manualScan && !antivirusSettings && !protectionTier && !exclusions;
                p_ButtonScanFileSystem.Visible = manualScan && !antivirusSettings && !protectionTier && !exclusions;

                p_OptionScanCriticalAreas.Visible = manualScan && !antivirusSettings && !protectionTier && !exclusions;
                p_ButtonScanCriticalAreas.Visible = manualScan && !antivirusSettings && !protectionTier && !exclusions;

                // The settings rows need antivirusSettings without manualScan and without a
                // sub-page open.
                p_OptionCloudProtection.Visible = !manualScan && antivirusSettings && !protectionTier && !exclusions;
                p_ButtonCloudProtection.Visible = !manualScan && antivirusSettings && !protectionTier && !exclusions;

                p_OptionContinuousProtection.Visible = !manualScan && antivirusSettings && !protectionTier && !exclusions;
                p_ButtonContinuousProtection.Visible = !manualScan && antivirusSettings && !protectionTier && !exclusions;

                p_OptionProtectionTier.Visible = !manualScan && antivirusSettings && !protectionTier && !exclusions;
                p_ButtonProtectionTier.Visible = !manualScan && antivirusSettings && !protectionTier && !exclusions;
                p_ButtonProtectionTierInfo.Visible = !manualScan && antivirusSettings && protectionTier && !exclusions;

                // Tier choices Light, Balanced and Full for the protection-tier sub-page.
                p_OptionLight.Visible = !manualScan && antivirusSettings && protectionTier && !exclusions;
                p_OptionBalanced.Visible = !manualScan && antivirusSettings && protectionTier && !exclusions;
                p_OptionFull.Visible = !manualScan && antivirusSettings && protectionTier && !exclusions;

                p_OptionExclusions.Visible = !manualScan && antivirusSettings && !protectionTier && !exclusions;
                p_ButtonExclusions.Visible = !manualScan && antivirusSettings && !protectionTier && !exclusions;
                // Exclusions sub-page. Removing is enabled only while at least one list entry is
                // selected.
                p_ButtonExclusionsInfo.Visible = !manualScan && antivirusSettings && !protectionTier && exclusions;
                p_ListExclusions.Visible = !manualScan && antivirusSettings && !protectionTier && exclusions;
                p_ButtonAddFile.Visible = !manualScan && antivirusSettings && !protectionTier && exclusions;
                p_ButtonAddFolder.Visible = !manualScan && antivirusSettings && !protectionTier && exclusions;
                p_ButtonRemoveFileFolder.Visible = !manualScan && antivirusSettings && !protectionTier && exclusions;
                p_ButtonRemoveFileFolder.Enabled = p_ListExclusions.SelectedItems.Count > 0;

                // Same Explorer theme and double-buffering setup as the App Guard list, here for
                // the exclusions list.
                if (exclusions && Platform.IsWindows && !p_ListExclusions.IsDisposed)
                {
                    _ = Win32.SetWindowTheme(p_ListExclusions.Handle, "Explorer", null);
                    _ = Win32.SendMessage(p_ListExclusions.Handle, Win32.LVM_SETEXTENDEDLISTVIEWSTYLE, new IntPtr(Win32.LVS_EX_DOUBLEBUFFER), new IntPtr(Win32.LVS_EX_DOUBLEBUFFER));
                }

                Point cpLocation = p_CategoryPanel.UpdateBounds();

                // Header placement uses the same offsets as the VPN pages. Here it depends on
                // manualScan or antivirusSettings being set.
                if (manualScan || antivirusSettings)
                {
                    p_ButtonDismissAll.SetBounds(502 - cpLocation.X, 28, 36, 36);

                    if (!p_TipInfo.Visible)
                    {
                        p_TipInfo.SetBounds(478 - cpLocation.X, 28, 80, 36);
                    }

                    p_ButtonThreats.SetBounds(502 - cpLocation.X, 28, 36, 36);
                    p_ButtonAlerts.SetBounds(548 - cpLocation.X, 28, 36, 36);
                    p_LabelNoConnection.SetBounds(20, 19, 564 - cpLocation.X, 52);
                }

                Invalidate();
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true, "ShowAntivirusSettings");
            }
        }

        /// <summary>
        /// Asks the parent window to show itself by sending it a WM_USER message, then refreshes
        /// the keyboard hook. Parent must be set before this is called.
        /// </summary>
        private void ShowWindow(bool center)
        {
            try
            {
                // IntPtr.Zero is the value sent when centering is not requested.
                IntPtr lParam = IntPtr.Zero;

                if (center)
                {
                    lParam = new IntPtr(1);
                }

                // wParam 102 and the lParam mean something only to the parent's own handler. The
                // lParam is 1 to request centering and 0 otherwise.
                _ = Win32.SendMessage(Parent.Handle, Win32.WM_USER, new IntPtr(102), lParam);
                // The hook is refreshed with this control's own handle only after the message has
                // been sent.
                p_KeyboardHook.Refresh(Handle);
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true, "ShowWindow");
            }
        }

        /// <summary>
        /// Picks a frame range from the activate button's state. When its TotalFrames is 0, frames
        /// 0 to 18 are requested; otherwise frames 19 to 30. Both requests ask to loop. loading is
        /// passed on to the location button on every call, even when the inner overload ignores the
        /// request because an animation is already running.
        /// </summary>
        private void StartAnimation(bool loading)
        {
            try
            {
                if (p_ButtonActivate.TotalFrames.Equals(0))
                {
                    StartAnimation(0, 18, true);
                }
                else
                {
                    StartAnimation(19, 30, true);
                }

                p_ButtonLocation.Loading = loading;
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true, "StartAnimation");
            }
        }

        /// <summary>
        /// Starts the Loader/Power animation only if the button is not animating yet. A second call
        /// while running is ignored, so its frame range and loop flag have no effect.
        /// </summary>
        private void StartAnimation(int startingFrame, int totalFrames, bool loop)
        {
            try
            {
                if (!p_ButtonActivate.IsAnimating)
                {
                    // When a looping animation starts while p_IconFrame is -1, that field is reset
                    // to 0. A non-looping start leaves it at -1.
                    if (loop && p_IconFrame.Equals(-1))
                    {
                        p_IconFrame = 0;
                    }

                    EnableControls(false, true, false, false, false, false, true);
                    // The loop request is stored in p_Loop, while the button's own Loop is
                    // cleared. The button therefore plays the range once, and any repeat is driven
                    // by p_Loop.
                    p_Loop = loop;
                    p_ButtonActivate.Loop = false;
                    p_ButtonActivate.Animate("Loader", "Power", startingFrame, totalFrames);
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true, "StartAnimation");
            }
        }

        /// <summary>
        /// Locks the UI and puts the scan panel over the whole control by docking it to Fill. The
        /// three left/right string pairs and the three flags go to the panel's Show without change.
        /// </summary>
        private void StartScanning(bool canCancel, bool startAnimation, bool startTimer, string left1, string right1, string left2, string right2, string left3, string right3)
        {
            try
            {
                EnableControls(false, true, false, false, true, false, false);
                p_PanelScan.Dock = DockStyle.Fill;
                p_PanelScan.Show(canCancel, startAnimation, startTimer, left1, right1, left2, right2, left3, right3);
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true, "StartScanning");
            }
        }

        /// <summary>
        /// Clears both loop flags so no further repeat is started. If an animation is running,
        /// CurrentFrame and TotalFrames are both set to 79, which moves it to frame 79 as its final
        /// frame. The location button's loading state is cleared even when nothing was animating.
        /// </summary>
        private void StopAnimation()
        {
            try
            {
                p_Loop = false;
                p_ButtonActivate.Loop = false;

                if (p_ButtonActivate.IsAnimating)
                {
                    p_ButtonActivate.CurrentFrame = 79;
                    p_ButtonActivate.TotalFrames = 79;
                }

                p_ButtonLocation.Loading = false;
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true, "StopAnimation");
            }
        }

        /// <summary>
        /// stop decides whether the panel's Stop is called before it is hidden. The panel is hidden
        /// and the controls re-enabled in both cases.
        /// </summary>
        private void StopScanning(bool stop)
        {
            try
            {
                if (stop)
                {
                    p_PanelScan.Stop();
                }

                p_PanelScan.Hide(true, true);
                EnableControls(true, true, false, false, true, false, false);
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true, "StopScanning");
            }
        }

        /// <summary>
        /// Periodic work. UpdateNetwork runs before the try block, so its exceptions reach the
        /// caller, while the rest is caught and logged.
        /// </summary>
        private void TimerTick(bool firstTime, bool toggleVPN)
        {
            UpdateNetwork(true, toggleVPN);

            try
            {
                // On the first tick the update-check time is stamped and saved, then updates are
                // checked unless debug mode is on. The login refresh checks below are skipped on
                // that tick.
                if (firstTime)
                {
                    Global.LogEvent(GetType(), "Refreshing last app updates time...", methodName: "TimerTick", suppress: true);
                    Settings.Default.AppUpdatesCheck = DateTime.Now;
                    SaveLocalSettings();

                    if (!p_DebugMode)
                    {
                        CheckAppUpdates(false, 0);
                    }
                }
                else if (!string.IsNullOrEmpty(Settings.Default.LoginData))
                {
                    LoginDataQL localLoginData = JsonConvert.DeserializeObject<LoginDataQL>(Settings.Default.LoginData);

                    // A full subscription refresh runs once a day has passed since the last login
                    // time. It also resets FeaturesUpdated, so the hourly feature unlock does not
                    // run again until an hour after this. Example: last login at 09:00 yesterday
                    // and now 09:10 gives the daily branch; last login at 09:00 today and features
                    // updated at 10:00, with now 11:05, gives the hourly branch.
                    if (DateTime.Now >= Settings.Default.LastLoggedIn.AddDays(1))
                    {
                        Global.LogEvent(GetType(), "Refreshing last logged in time...", methodName: "TimerTick", suppress: true);
                        // Both timestamps are stamped and saved before the request is started, so
                        // the next try is set by the interval whatever the request returns.
                        Settings.Default.LastLoggedIn = DateTime.Now;
                        Settings.Default.FeaturesUpdated = DateTime.Now;
                        SaveLocalSettings();
                        GetSubscriptionDetails(localLoginData, false, false, 0);
                    }
                    else if (DateTime.Now >= Settings.Default.FeaturesUpdated.AddHours(1))
                    {
                        Global.LogEvent(GetType(), "Refreshing features updated time...", methodName: "TimerTick", suppress: true);
                        Settings.Default.FeaturesUpdated = DateTime.Now;
                        SaveLocalSettings();
                        UnlockFeatures(localLoginData, false, 0);
                    }

                    // The feedback button is re-enabled one hour after the last Sentry event time.
                    // This only enables it and never disables it.
                    if (DateTime.Now >= Settings.Default.LastSentryEvent.AddHours(1))
                    {
                        p_ButtonSendFeedback.Enabled = true;
                    }

                    // The update check runs at most every 12 hours by the stored time. In debug
                    // mode the time is still stamped, so the check is skipped rather than retried
                    // on the next tick.
                    if (DateTime.Now >= Settings.Default.AppUpdatesCheck.AddHours(12))
                    {
                        Global.LogEvent(GetType(), "Refreshing last app updates time...", methodName: "TimerTick", suppress: true);
                        Settings.Default.AppUpdatesCheck = DateTime.Now;
                        SaveLocalSettings();

                        if (!p_DebugMode)
                        {
                            CheckAppUpdates(false, 0);
                        }
                    }
                }
                else
                {
                    Global.LogEvent(GetType(), "Not logged in", methodName: "TimerTick", suppress: true);
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true, "TimerTick");
            }
        }

        /// <summary>
        /// Records an alert and may show a tray balloon. The icon depends on severity, and for
        /// general messages also on the colour stored in the tray icon's Tag. On Windows 8 or later
        /// the 64-pixel icons are used, otherwise the 32-pixel ones.
        /// </summary>
        private void ToastNotification(string alertTitle = "", string alertDescription = "", string tipTitle = "", string tipDescription = "", string fileOrURL = "", AlertSeverity severity = AlertSeverity.Information)
        {
            try
            {
                // Stays null for any severity not listed in the switch. The alert is still added
                // and the balloon is still shown, just without this icon.
                Icon icon = null;

                switch (severity)
                {
                    case AlertSeverity.Low:
                    case AlertSeverity.High:
                    case AlertSeverity.Antivirus:
                        {
                            if (Platform.IsWindows8Plus)
                            {
                                icon = Resources.Icon_Antivirus_64;
                            }
                            else
                            {
                                icon = Resources.Icon_Antivirus_32;
                            }

                            break;
                        }

                    case AlertSeverity.Application:
                    case AlertSeverity.Information:
                    case AlertSeverity.Warning:
                        {
                            if (Platform.IsWindows8Plus)
                            {
                                // Red is the default when the Tag holds an unknown colour. A null
                                // Tag, or a tray icon that is null or disposed, gives gray
                                // instead.
                                icon = Resources.Icon_Red_64;

                                if (p_IconMain != null && !p_IconMain.IsDisposed)
                                {
                                    if (p_IconMain.Tag != null)
                                    {
                                        switch (p_IconMain.Tag.ToString())
                                        {
                                            case "red":
                                                {
                                                    icon = Resources.Icon_Red_64;
                                                    break;
                                                }

                                            case "green":
                                                {
                                                    icon = Resources.Icon_Green_64;
                                                    break;
                                                }

                                            case "yellow":
                                                {
                                                    icon = Resources.Icon_Yellow_64;
                                                    break;
                                                }
                                        }
                                    }
                                    else
                                    {
                                        icon = Resources.Icon_Gray_64;
                                    }
                                }
                                else
                                {
                                    icon = Resources.Icon_Gray_64;
                                }
                            }
                            else
                            {
                                icon = Resources.Icon_Red_32;

                                if (p_IconMain != null && !p_IconMain.IsDisposed)
                                {
                                    if (p_IconMain.Tag != null)
                                    {
                                        switch (p_IconMain.Tag.ToString())
                                        {
                                            case "red":
                                                {
                                                    icon = Resources.Icon_Red_32;
                                                    break;
                                                }

                                            case "green":
                                                {
                                                    icon = Resources.Icon_Green_32;
                                                    break;
                                                }

                                            case "yellow":
                                                {
                                                    icon = Resources.Icon_Yellow_32;
                                                    break;
                                                }
                                        }
                                    }
                                    else
                                    {
                                        icon = Resources.Icon_Gray_32;
                                    }
                                }
                                else
                                {
                                    icon = Resources.Icon_Gray_32;
                                }
                            }

                            break;
                        }
                }

                // The alert is added in every case, even with empty title and description. This
                // happens before the tray icon is checked, so a missing tray icon does not drop
                // the alert.
                AddAlert(alertTitle, alertDescription, fileOrURL, severity);

                if (p_IconMain != null && !p_IconMain.IsDisposed)
                {
                    // Tip text takes priority over alert text, and a pair is used only when both
                    // of its strings are non-empty. If neither pair is complete, no balloon is
                    // shown. 30000 is the timeout in milliseconds passed to ShowBalloonTip.
                    if (!string.IsNullOrEmpty(tipTitle) && !string.IsNullOrEmpty(tipDescription))
                    {
                        p_IconMain.ShowBalloonTip(30000, tipTitle, tipDescription, icon);
                    }
                    else if (!string.IsNullOrEmpty(alertTitle) && !string.IsNullOrEmpty(alertDescription))
                    {
                        p_IconMain.ShowBalloonTip(30000, alertTitle, alertDescription, icon);
                    }
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true, "ToastNotification");
            }
        }
        #endregion
    }
}
