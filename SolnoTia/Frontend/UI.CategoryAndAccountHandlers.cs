/*
 * Routes mouse and focus events from the dashboard's VPN, antivirus, monitoring, alert, account
 * and settings controls into actions on the shared UI state. Hover handlers place and label one of
 * three tip controls (p_TipInfo, p_TipVPN, p_TipAntivirus), and show them only when
 * Settings.Default.ShowInfoTips is on. The IsMouseOverChanged and MouseMove handlers funnel into
 * the same enter and leave handlers. Action clicks first ask BusyOrWaiting(true, true) and do
 * nothing while it returns true. Dropdown buttons set Pushed before showing their menu, and each
 * menu's VisibleChanged clears Pushed once it hides. Most handlers catch every exception and pass
 * it to Global.LogEvent with the handler's name instead of letting it reach the form.
 */
using Newtonsoft.Json;
using System;
using System.Drawing;
using System.Windows.Forms;
using RensaRix.Shared;
using SolnoTia.Backend;
using SolnoTia.Properties;

namespace SolnoTia.Frontend
{
    public partial class UI : VirtualUserControl
    {

        /// <summary>
        /// Shows p_TipInfo to the left of the alerts button. The check on Visible keeps the
        /// repeated calls from MouseMove from moving and repainting a tip that is already shown.
        /// </summary>
        private void p_ButtonAlerts_MouseEnter(object sender, EventArgs e)
        {
            try
            {
                if (!p_TipInfo.Visible)
                {
                    p_TipInfo.BringToFront();
                    // With at least one category the tip reads Alerts. With none it reads Back,
                    // and the box is 6 pixels narrower to fit the shorter word.
                    if (p_CategoryPanel.Categories.Count > 0)
                    {
                        // Both layouts end the tip 10 pixels left of the button (X - 90 + 80 = X -
                        // 10). For X = 400, Alerts spans 310 to 390 and Back spans 316 to 390.
                        p_TipInfo.SetBounds(p_ButtonAlerts.Bounds.X - 90, 28, 80, 36);
                        p_TipInfo.Text = "Alerts";
                    }
                    else
                    {
                        p_TipInfo.SetBounds(p_ButtonAlerts.Bounds.X - 84, 28, 74, 36);
                        p_TipInfo.Text = "Back";
                    }
                    // Text and bounds are set either way, but the tip appears only when the
                    // ShowInfoTips setting is on.
                    p_TipInfo.Visible = Settings.Default.ShowInfoTips;
                    // Hiding the VPN tip keeps the two tips from overlapping in the same header
                    // strip at Y = 28.
                    p_TipVPN.Visible = false;
                    Invalidate();
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true, "p_ButtonAlerts_MouseEnter");
            }
        }

        /// <summary>
        /// Hides p_TipInfo and repaints. When the tip is already hidden it does nothing, so calling
        /// it on every mouse move outside the button costs little.
        /// </summary>
        private void p_ButtonAlerts_MouseLeave(object sender, EventArgs e)
        {
            try
            {
                if (p_TipInfo.Visible == true)
                {
                    p_TipInfo.Visible = false;
                    Invalidate();
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true, "p_ButtonAlerts_MouseLeave");
            }
        }

        /// <summary>
        /// Drives the enter/leave pair from raw movement. Bounds are in the button's parent
        /// coordinates, so the test matches only when e.Location is in that same space. The Visible
        /// checks in both handlers make the repeated calls harmless.
        /// </summary>
        private void p_ButtonAlerts_MouseMove(object sender, MouseEventArgs e)
        {
            if (p_ButtonAlerts.Bounds.Contains(e.Location))
            {
                p_ButtonAlerts_MouseEnter(sender, e);
            }
            else
            {
                p_ButtonAlerts_MouseLeave(sender, e);
            }
        }

        private void p_ToggleVPN_CheckedChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Only the false transition is acted on, and it routes to the same hide logic as
        /// MouseLeave. The true transition is left to MouseEnter.
        /// </summary>
        private void p_ToggleVPN_IsMouseOverChanged(object sender, EventArgs e)
        {
            if (p_ToggleVPN.IsMouseOver == false)
            {
                p_ToggleVPN_MouseLeave(sender, e);
            }
        }

        /// <summary>
        /// Starts or stops the VPN unless BusyOrWaiting(true, true) reports work in progress. The
        /// tip is hidden first so a Turn On or Turn Off label does not stay up while the state
        /// changes.
        /// </summary>
        private void p_ToggleVPN_MouseClick(object sender, MouseEventArgs e)
        {
            if (BusyOrWaiting(true, true))
            {
                return;
            }
            else
            {
                p_TipVPN.Visible = false;
                ToggleVPN(String.Empty, String.Empty, null, false, false, false);
            }
        }

        /// <summary>
        /// Labels the VPN tip with the action a click would take: Turn Off while the toggle is
        /// checked, Turn On otherwise.
        /// </summary>
        private void p_ToggleVPN_MouseEnter(object sender, EventArgs e)
        {
            try
            {
                if (!p_TipVPN.Visible)
                {
                    p_TipVPN.BringToFront();
                    // The 95-pixel tip ends 10 pixels left of the toggle (X - 105 + 95 = X - 10).
                    // For a toggle at X = 500 it spans 395 to 490.
                    p_TipVPN.SetBounds(p_ToggleVPN.Bounds.X - 105, 28, 95, 36);
                    if (p_ToggleVPN.Checked)
                    {
                        p_TipVPN.Text = "Turn Off";
                    }
                    else
                    {
                        p_TipVPN.Text = "Turn On";
                    }
                    p_TipVPN.Visible = Settings.Default.ShowInfoTips;
                    // p_TipInfo is hidden so that only one tip shows in the header row.
                    p_TipInfo.Visible = false;
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true, "p_ToggleVPN_MouseEnter");
            }
        }

        /// <summary>
        /// Hide-only counterpart of the enter handler. It is reached both from MouseLeave and from
        /// the IsMouseOverChanged route.
        /// </summary>
        private void p_ToggleVPN_MouseLeave(object sender, EventArgs e)
        {
            try
            {
                if (p_TipVPN.Visible == true)
                {
                    p_TipVPN.Visible = false;
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true, "p_ToggleVPN_MouseLeave");
            }
        }

        /// <summary>
        /// Same leave-only routing as the VPN toggle, aimed at the expand button's hide handler.
        /// </summary>
        private void p_ButtonExpandVPN_IsMouseOverChanged(object sender, EventArgs e)
        {
            if (p_ButtonExpandVPN.IsMouseOver == false)
            {
                p_ButtonExpandVPN_MouseLeave(sender, e);
            }
        }

        /// <summary>
        /// Flips the VPN category between expanded and collapsed, then calls UpdateCategories,
        /// which has to run after the flag changes for the layout to follow it. The tip is hidden
        /// first because its Expand or Collapse text would now be out of date.
        /// </summary>
        private void p_ButtonExpandVPN_MouseClick(object sender, MouseEventArgs e)
        {
            try
            {
                p_TipVPN.Visible = false;
                p_CategoryVPN.Expanded = !p_CategoryVPN.Expanded;
                UpdateCategories();
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true, "p_ButtonExpandVPN_MouseClick");
            }
        }

        private void p_ButtonExpandVPN_MouseEnter(object sender, EventArgs e)
        {
            try
            {
                if (!p_TipVPN.Visible)
                {
                    p_TipVPN.BringToFront();
                    // The tip is anchored to p_ToggleVPN rather than to the expand button, so it
                    // sits exactly where the toggle's tip does.
                    p_TipVPN.SetBounds(p_ToggleVPN.Bounds.X - 105, 28, 95, 36);
                    // The text names what a click would do: Collapse when expanded, Expand when
                    // collapsed.
                    if (p_CategoryVPN.Expanded)
                    {
                        p_TipVPN.Text = "Collapse";
                    }
                    else
                    {
                        p_TipVPN.Text = "Expand";
                    }
                    p_TipVPN.Visible = Settings.Default.ShowInfoTips;
                    p_TipInfo.Visible = false;
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true, "p_ButtonExpandVPN_MouseEnter");
            }
        }

        /// <summary>
        /// Same hide rule as the toggle's leave handler, kept separate so each button's events have
        /// their own log name.
        /// </summary>
        private void p_ButtonExpandVPN_MouseLeave(object sender, EventArgs e)
        {
            try
            {
                if (p_TipVPN.Visible == true)
                {
                    p_TipVPN.Visible = false;
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true, "p_ButtonExpandVPN_MouseLeave");
            }
        }

        /// <summary>
        /// Leave-only routing for the VPN menu button.
        /// </summary>
        private void p_ButtonMenuVPN_IsMouseOverChanged(object sender, EventArgs e)
        {
            if (p_ButtonMenuVPN.IsMouseOver == false)
            {
                p_ButtonMenuVPN_MouseLeave(sender, e);
            }
        }

        /// <summary>
        /// Opens the VPN options menu under its button. The layout is refreshed first so the
        /// positions read afterwards are current.
        /// </summary>
        private void p_ButtonMenuVPN_MouseClick(object sender, MouseEventArgs e)
        {
            try
            {
                // The scroll reset and UpdateBounds(true) run between Global.LockWindow(this) and
                // the argument-less Global.LockWindow() call.
                Global.LockWindow(this);
                // Scrolling to the top before reading any Bounds matters because WinForms shifts
                // child locations by the scroll offset. Without it, the summed offsets below would
                // describe a scrolled layout.
                this.AutoScrollPosition = new Point(0, 0);
                UpdateBounds(true);
                Global.LockWindow();
                p_CategoryPanel.Invalidate(false, true);
                Rectangle CategoryBounds = p_CategoryVPN.GetBounds();
                p_TipVPN.Visible = false;
                // Pushed stays true while the menu is open. p_MenuVPN_VisibleChanged clears it
                // when the menu hides.
                p_ButtonMenuVPN.Pushed = true;
                // The point is the button's bottom-right corner in this control's coordinates,
                // summed through the panel, category and button offsets, with Y taken 1 pixel up
                // so it overlaps the button's lower edge. Example: panel at (20, 100), category at
                // (0, 40) and a button at (300, 8) sized 30 by 24 give (350, 171).
                p_MenuVPN.Show(new Point(p_CategoryPanel.Bounds.X + CategoryBounds.X + p_ButtonMenuVPN.Bounds.X + p_ButtonMenuVPN.Bounds.Width, p_CategoryPanel.Bounds.Y + CategoryBounds.Y + p_ButtonMenuVPN.Bounds.Y + p_ButtonMenuVPN.Bounds.Height - 1));
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true, "p_ButtonMenuVPN_MouseClick");
            }
        }

        private void p_ButtonMenuVPN_MouseEnter(object sender, EventArgs e)
        {
            try
            {
                if (!p_TipVPN.Visible)
                {
                    p_TipVPN.BringToFront();
                    // Wider than the other VPN tips to fit More Options, yet it still ends 10
                    // pixels left of the toggle (X - 135 + 125 = X - 10).
                    p_TipVPN.SetBounds(p_ToggleVPN.Bounds.X - 135, 28, 125, 36);
                    p_TipVPN.Text = "More Options";
                    p_TipVPN.Visible = Settings.Default.ShowInfoTips;
                    p_TipInfo.Visible = false;
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true, "p_ButtonMenuVPN_MouseEnter");
            }
        }

        /// <summary>
        /// Hides the shared VPN tip if it is showing. It has no Invalidate, unlike the p_TipInfo
        /// handlers.
        /// </summary>
        private void p_ButtonMenuVPN_MouseLeave(object sender, EventArgs e)
        {
            try
            {
                if (p_TipVPN.Visible == true)
                {
                    p_TipVPN.Visible = false;
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true, "p_ButtonMenuVPN_MouseLeave");
            }
        }

        /// <summary>
        /// Closes the menu whenever it loses focus, so clicking anywhere else dismisses it.
        /// </summary>
        private void p_MenuVPN_LostFocus(object sender, EventArgs e)
        {
            try
            {
                p_MenuVPN.Hide();
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true, "p_MenuVPN_LostFocus");
            }
        }

        /// <summary>
        /// Reacts only to the menu becoming hidden, whatever hid it, and lifts the pushed look that
        /// the click handler set.
        /// </summary>
        private void p_MenuVPN_VisibleChanged(object sender, EventArgs e)
        {
            try
            {
                if (p_MenuVPN.Visible == false)
                {
                    p_ButtonMenuVPN.Pushed = false;
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true, "p_MenuVPN_VisibleChanged");
            }
        }

        private void p_MenuItemVPNSettings_MouseClick(object sender, EventArgs e)
        {
            // Menu items go through the same BusyOrWaiting(true, true) gate as the toggles, so
            // nothing opens while the UI reports work in progress.
            if (BusyOrWaiting(true, true) == false)
            {
                LoadVPNSettings(false);
            }
        }

        private void p_MenuItemAdvancedVPNSettings_MouseClick(object sender, EventArgs e)
        {
            // Same gate before the advanced VPN settings page is loaded.
            if (BusyOrWaiting(true, true) == false)
            {
                LoadAdvancedVPNSettings();
            }
        }

        /// <summary>
        /// Opens the location list through LoadLocations under the busy gate. Exceptions are logged
        /// under this handler's name.
        /// </summary>
        private void p_ButtonLocation_MouseClick(object sender, MouseEventArgs e)
        {
            try
            {
                if (BusyOrWaiting(true, true) == false)
                {
                    LoadLocations();
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true, "p_ButtonLocation_MouseClick");
            }
        }

        private void p_CategoryAntivirus_InstallOrUpgradeButtonClicked(object sender, MouseEventArgs e)
        {
            try
            {
                // A required value of exactly 1 opens the support web page through the shell
                // instead of installing. Any other value, including 0, calls InstallAV.
                if (p_CategoryAntivirus.InstallOrUpgradeRequired == 1)
                {
                    System.Diagnostics.Process.Start("https://support.vendor.example");
                }
                else
                {
                    // The first InstallAV argument is true when the button's caption currently
                    // contains Installing, so the caption text decides that flag.
                    InstallAV(p_CategoryAntivirus.ButtonInstallOrUpgrade.Text.Contains("Installing"), 0, true);
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true, "p_CategoryAntivirus_InstallOrUpgradeButtonClicked");
            }
        }

        /// <summary>
        /// When the install or upgrade requirement changes, the controls are refreshed with the
        /// connection state from p_VPNStatus first, and the alerts are rebuilt after them.
        /// </summary>
        private void p_CategoryAntivirus_InstallOrUpgradeRequiredChanged(object sender, EventArgs e)
        {
            try
            {
                UpdateControls(p_VPNStatus.Connected);
                UpdateAlerts(true);
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true, "p_CategoryAntivirus_InstallOrUpgradeRequiredChanged");
            }
        }

        private void p_ToggleAntivirus_CheckedChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Leave-only routing for the antivirus toggle, as for the VPN row.
        /// </summary>
        private void p_ToggleAntivirus_IsMouseOverChanged(object sender, EventArgs e)
        {
            if (p_ToggleAntivirus.IsMouseOver == false)
            {
                p_ToggleAntivirus_MouseLeave(sender, e);
            }
        }

        /// <summary>
        /// Same busy gate and tip hiding as the VPN toggle, followed by ToggleAntivirus.
        /// </summary>
        private void p_ToggleAntivirus_MouseClick(object sender, MouseEventArgs e)
        {
            if (BusyOrWaiting(true, true))
            {
                return;
            }
            else
            {
                p_TipAntivirus.Visible = false;
                ToggleAntivirus();
            }
        }

        /// <summary>
        /// Mirrors the VPN toggle tip for the antivirus row, but leaves p_TipInfo and p_TipVPN as
        /// they are.
        /// </summary>
        private void p_ToggleAntivirus_MouseEnter(object sender, EventArgs e)
        {
            try
            {
                if (!p_TipAntivirus.Visible)
                {
                    p_TipAntivirus.BringToFront();
                    // Same geometry as the VPN toggle tip: 95 pixels wide, ending 10 pixels left
                    // of the toggle.
                    p_TipAntivirus.SetBounds(p_ToggleAntivirus.Bounds.X - 105, 28, 95, 36);
                    if (p_ToggleAntivirus.Checked)
                    {
                        p_TipAntivirus.Text = "Turn Off";
                    }
                    else
                    {
                        p_TipAntivirus.Text = "Turn On";
                    }
                    p_TipAntivirus.Visible = Settings.Default.ShowInfoTips;
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true, "p_ToggleAntivirus_MouseEnter");
            }
        }

        /// <summary>
        /// Hides the antivirus tip only when it is shown.
        /// </summary>
        private void p_ToggleAntivirus_MouseLeave(object sender, EventArgs e)
        {
            try
            {
                if (p_TipAntivirus.Visible == true)
                {
                    p_TipAntivirus.Visible = false;
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true, "p_ToggleAntivirus_MouseLeave");
            }
        }

        private void p_ButtonExpandAntivirus_IsMouseOverChanged(object sender, EventArgs e)
        {
            if (p_ButtonExpandAntivirus.IsMouseOver == false)
            {
                p_ButtonExpandAntivirus_MouseLeave(sender, e);
            }
        }

        /// <summary>
        /// Flips the antivirus category and relays out the categories. The tip is hidden first so
        /// its Expand or Collapse label is not left showing the old state.
        /// </summary>
        private void p_ButtonExpandAntivirus_MouseClick(object sender, MouseEventArgs e)
        {
            try
            {
                p_TipAntivirus.Visible = false;
                p_CategoryAntivirus.Expanded = !p_CategoryAntivirus.Expanded;
                UpdateCategories();
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true, "p_ButtonExpandAntivirus_MouseClick");
            }
        }

        private void p_ButtonExpandAntivirus_MouseEnter(object sender, EventArgs e)
        {
            try
            {
                if (!p_TipAntivirus.Visible)
                {
                    p_TipAntivirus.BringToFront();
                    // Anchored to p_ToggleAntivirus, so it sits where the toggle's tip does.
                    p_TipAntivirus.SetBounds(p_ToggleAntivirus.Bounds.X - 105, 28, 95, 36);
                    if (p_CategoryAntivirus.Expanded)
                    {
                        p_TipAntivirus.Text = "Collapse";
                    }
                    else
                    {
                        p_TipAntivirus.Text = "Expand";
                    }
                    p_TipAntivirus.Visible = Settings.Default.ShowInfoTips;
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true, "p_ButtonExpandAntivirus_MouseEnter");
            }
        }

        /// <summary>
        /// Hide handler shared by MouseLeave and the IsMouseOverChanged route for the expand
        /// button.
        /// </summary>
        private void p_ButtonExpandAntivirus_MouseLeave(object sender, EventArgs e)
        {
            try
            {
                if (p_TipAntivirus.Visible == true)
                {
                    p_TipAntivirus.Visible = false;
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true, "p_ButtonExpandAntivirus_MouseLeave");
            }
        }

        private void p_ButtonMenuAntivirus_IsMouseOverChanged(object sender, EventArgs e)
        {
            if (p_ButtonMenuAntivirus.IsMouseOver == false)
            {
                p_ButtonMenuAntivirus_MouseLeave(sender, e);
            }
        }

        /// <summary>
        /// Same sequence as the VPN menu button: lock, scroll to top, relayout, then place
        /// p_MenuAntivirus at its button's bottom-right corner, 1 pixel up.
        /// </summary>
        private void p_ButtonMenuAntivirus_MouseClick(object sender, MouseEventArgs e)
        {
            try
            {
                Global.LockWindow(this);
                this.AutoScrollPosition = new Point(0, 0);
                UpdateBounds(true);
                Global.LockWindow();
                p_CategoryPanel.Invalidate(false, true);
                Rectangle CategoryBounds = p_CategoryAntivirus.GetBounds();
                p_TipAntivirus.Visible = false;
                // Cleared again by p_MenuAntivirus_VisibleChanged once the menu hides.
                p_ButtonMenuAntivirus.Pushed = true;
                p_MenuAntivirus.Show(new Point(p_CategoryPanel.Bounds.X + CategoryBounds.X + p_ButtonMenuAntivirus.Bounds.X + p_ButtonMenuAntivirus.Bounds.Width, p_CategoryPanel.Bounds.Y + CategoryBounds.Y + p_ButtonMenuAntivirus.Bounds.Y + p_ButtonMenuAntivirus.Bounds.Height - 1));
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true, "p_ButtonMenuAntivirus_MouseClick");
            }
        }

        private void p_ButtonMenuAntivirus_MouseEnter(object sender, EventArgs e)
        {
            try
            {
                if (!p_TipAntivirus.Visible)
                {
                    p_TipAntivirus.BringToFront();
                    // The 125-pixel tip for More Options ends 10 pixels left of the toggle (X -
                    // 135 + 125 = X - 10).
                    p_TipAntivirus.SetBounds(p_ToggleAntivirus.Bounds.X - 135, 28, 125, 36);
                    p_TipAntivirus.Text = "More Options";
                    p_TipAntivirus.Visible = Settings.Default.ShowInfoTips;
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true, "p_ButtonMenuAntivirus_MouseEnter");
            }
        }

        private void p_ButtonMenuAntivirus_MouseLeave(object sender, EventArgs e)
        {
            try
            {
                if (p_TipAntivirus.Visible == true)
                {
                    p_TipAntivirus.Visible = false;
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true, "p_ButtonMenuAntivirus_MouseLeave");
            }
        }

        /// <summary>
        /// Any loss of focus closes the antivirus menu.
        /// </summary>
        private void p_MenuAntivirus_LostFocus(object sender, EventArgs e)
        {
            try
            {
                p_MenuAntivirus.Hide();
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true, "p_MenuAntivirus_LostFocus");
            }
        }

        /// <summary>
        /// Releases the menu button's pushed look only on the transition to hidden.
        /// </summary>
        private void p_MenuAntivirus_VisibleChanged(object sender, EventArgs e)
        {
            try
            {
                if (p_MenuAntivirus.Visible == false)
                {
                    p_ButtonMenuAntivirus.Pushed = false;
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true, "p_MenuAntivirus_VisibleChanged");
            }
        }

        private void p_MenuItemManualScan_MouseClick(object sender, EventArgs e)
        {
            // The manual scan page opens only when BusyOrWaiting(true, true) returns false.
            if (BusyOrWaiting(true, true) == false)
            {
                LoadManualScan();
            }
        }

        private void p_MenuItemAntivirusSettings_MouseClick(object sender, EventArgs e)
        {
            // Same busy gate before the antivirus settings page is loaded.
            if (BusyOrWaiting(true, true) == false)
            {
                LoadAntivirusSettings();
            }
        }

        /// <summary>
        /// Splits the alert button into two zones. A click in the rightmost 50 pixels goes to
        /// AlertButtonClicked, and a click left of that opens the alert. For a 300-pixel-wide
        /// button, e.X = 260 fails 260 &lt; 250 and reaches AlertButtonClicked, while e.X = 100
        /// opens the alert.
        /// </summary>
        private async void p_ButtonAlert1_MouseClick(object sender, MouseEventArgs e)
        {
            try
            {
                // Nothing happens while no alert is bound to the button.
                if (p_ButtonAlert1.Alert != null)
                {
                    if (e.X < p_ButtonAlert1.Bounds.Width - 50)
                    {
                        // Alerts of Antivirus severity go to AlertClicked with the alert as
                        // sender. Every other severity is shown in p_AntivirusDialog and awaited.
                        if (p_ButtonAlert1.Alert.Severity.Equals(AlertSeverity.Antivirus))
                        {
                            AlertClicked(p_ButtonAlert1.Alert, EventArgs.Empty);
                        }
                        else
                        {
                            // Because the handler is async void, this try block is what keeps an
                            // exception from the awaited dialog from escaping to the message loop.
                            await p_AntivirusDialog.Show(p_ButtonAlert1.Alert);
                        }
                    }
                    else
                    {
                        AlertButtonClicked(p_ButtonAlert1.Alert, e);
                    }
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true, "p_ButtonAlert1_MouseClick");
            }
        }

        /// <summary>
        /// Flips the monitoring category and relays out the categories, without the busy gate or
        /// tip handling that the other rows use.
        /// </summary>
        private void p_ButtonExpandMonitoring_MouseClick(object sender, MouseEventArgs e)
        {
            try
            {
                p_CategoryMonitoring.Expanded = !p_CategoryMonitoring.Expanded;
                UpdateCategories();
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true, "p_ButtonExpandMonitoring_MouseClick");
            }
        }

        /// <summary>
        /// Places the monitoring menu at its button's bottom-right corner using the same sum of
        /// offsets. It reads the bounds as they stand, with no scroll reset or relayout first.
        /// </summary>
        private void p_ButtonMenuMonitoring_MouseClick(object sender, MouseEventArgs e)
        {
            try
            {
                Rectangle CategoryBounds = p_CategoryMonitoring.GetBounds();
                p_ButtonMenuMonitoring.Pushed = true;
                p_MenuMonitoring.Show(new Point(p_CategoryPanel.Bounds.X + CategoryBounds.X + p_ButtonMenuMonitoring.Bounds.X + p_ButtonMenuMonitoring.Bounds.Width, p_CategoryPanel.Bounds.Y + CategoryBounds.Y + p_ButtonMenuMonitoring.Bounds.Y + p_ButtonMenuMonitoring.Bounds.Height - 1));
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true, "p_ButtonMenuMonitoring_MouseClick");
            }
        }

        /// <summary>
        /// Clears the pushed look set in the monitoring menu click once the menu is hidden.
        /// </summary>
        private void p_MenuMonitoring_VisibleChanged(object sender, EventArgs e)
        {
            try
            {
                if (p_MenuMonitoring.Visible == false)
                {
                    p_ButtonMenuMonitoring.Pushed = false;
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true, "p_MenuMonitoring_VisibleChanged");
            }
        }

        private void p_MenuItemDetails_MouseClick(object sender, EventArgs e)
        {

        }

        private void p_MenuItemComingSoon_MouseClick(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Tells the user a representative will reach them, waits for OK, and only then files a
        /// reactivation ticket from the stored login data. With no stored login data the message
        /// still appears but no ticket is sent.
        /// </summary>
        private async void p_LinkReactivate_MouseClick(object sender, EventArgs e)
        {
            try
            {
                await p_MainDialog.Show("A support representative will contact you shortly via e-mail to help you reactivate your account.", "Account Reactivation", IconTypes.Information, "OK");
                if (!String.IsNullOrEmpty(Settings.Default.LoginData))
                {
                    // LoginData holds JSON for LoginDataQL. Malformed JSON makes JsonConvert
                    // throw, and a literal null yields a null object whose Email access throws. In
                    // both cases the catch logs the error and no ticket is filed.
                    LoginDataQL ldqQueryResults = JsonConvert.DeserializeObject<LoginDataQL>(Settings.Default.LoginData);
                    // The ticket uses the stored e-mail, the Cancellation category with no
                    // subcategory, and custom fields built from the whole login record.
                    p_SupportClient.NewTicket(new SupportTicket(ldqQueryResults.Email, "Account Reactivation Request", "I would like to reactivate my VPN subscription.", SupportCategories.Cancellation, SupportSubCategories.NoSubcategory, new SupportTicketCustomFields(ldqQueryResults)));
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true, "p_LinkReactivate_MouseClick");
            }
        }

        /// <summary>
        /// Writes true back on every change, so clearing the box returns it to checked.
        /// </summary>
        private void p_CheckRiskFree_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                p_CheckRiskFree.Checked = true;
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true, "p_CheckRiskFree_CheckedChanged");
            }
        }

        private void p_CheckSupport_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // Held checked the same way as the risk-free option.
                p_CheckSupport.Checked = true;
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true, "p_CheckSupport_CheckedChanged");
            }
        }

        private void p_CheckDashboard_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // Held checked the same way as the risk-free option.
                p_CheckDashboard.Checked = true;
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true, "p_CheckDashboard_CheckedChanged");
            }
        }

        private void p_CheckFullAccess_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // Held checked the same way as the risk-free option.
                p_CheckFullAccess.Checked = true;
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true, "p_CheckFullAccess_CheckedChanged");
            }
        }

        private void p_CheckUnlimited_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // Held checked the same way as the risk-free option.
                p_CheckUnlimited.Checked = true;
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true, "p_CheckUnlimited_CheckedChanged");
            }
        }

        /// <summary>
        /// Asks for a cancellation reason. When one is given, it thanks the user and files a
        /// cancellation ticket with that text. Without stored login data the method shows and sends
        /// nothing.
        /// </summary>
        private async void p_LinkCancel_MouseClick(object sender, EventArgs e)
        {
            try
            {
                String UserEmail = "support@vendor.example";
                Boolean isAnonymous = true;
                if (!String.IsNullOrEmpty(Settings.Default.LoginData))
                {
                    // Deserialization failures land in the catch below, before any dialog opens.
                    LoginDataQL ldqQueryResults = JsonConvert.DeserializeObject<LoginDataQL>(Settings.Default.LoginData);
                    UserEmail = ldqQueryResults.Email;
                    isAnonymous = false;
                    // The returned text becomes the ticket body. A null, empty or whitespace-only
                    // result means no ticket.
                    String Feedback = await p_FeedbackDialog.Show(true, isAnonymous, UserEmail, "Please enter a reason for cancellation, is there anything we can do to help?", "Account Cancellation", IconTypes.AppLogo, "Reason (250 characters)", "Submit", "Cancel");
                    if (!String.IsNullOrWhiteSpace(Feedback))
                    {
                        // The thank-you message is awaited, so the ticket is filed only after the
                        // user dismisses it.
                        await p_MainDialog.Show("Thank you for your feedback." + Environment.NewLine + "A support representative will be in touch with you shortly.", "Account Cancellation", IconTypes.Information, "OK");
                        p_SupportClient.NewTicket(new SupportTicket(ldqQueryResults.Email, "Account Cancellation Request", Feedback, SupportCategories.Cancellation, SupportSubCategories.NoSubcategory, new SupportTicketCustomFields(ldqQueryResults)));
                    }
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true, "p_LinkCancel_MouseClick");
            }
        }

        private void p_ButtonAccountSettings_MouseClick(object sender, EventArgs e)
        {
            // Account settings open through ShowSettings only once the busy gate passes.
            if (BusyOrWaiting(true, true))
            {
                return;
            }
            else
            {
                ShowSettings(false, true, false, false);
            }
        }

        private void p_ButtonAccountSettings_MouseEnter(object sender, EventArgs e)
        {
            try
            {
                // Hover turns the label white, and the leave handler below decides whether to undo
                // it.
                p_ButtonAccountSettings.ForeColor = Color.White;
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true, "p_ButtonAccountSettings_MouseEnter");
            }
        }

        private void p_ButtonAccountSettings_MouseLeave(object sender, EventArgs e)
        {
            try
            {
                // Global.LabelColor is restored only when the button is not pushed, so the
                // selected section keeps its white label.
                if (p_ButtonAccountSettings.Pushed == false)
                {
                    p_ButtonAccountSettings.ForeColor = Global.LabelColor;
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true, "p_ButtonAccountSettings_MouseLeave");
            }
        }

        private void p_ButtonAppSettings_MouseClick(object sender, EventArgs e)
        {
            // Same busy gate before app settings are loaded.
            if (BusyOrWaiting(true, true))
            {
                return;
            }
            else
            {
                LoadAppSettings();
            }
        }

        private void p_ButtonAppSettings_MouseEnter(object sender, EventArgs e)
        {
            try
            {
                p_ButtonAppSettings.ForeColor = Color.White;
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true, "p_ButtonAppSettings_MouseEnter");
            }
        }

        private void p_ButtonAppSettings_MouseLeave(object sender, EventArgs e)
        {
            try
            {
                // As with account settings, a pushed button keeps its highlight after the pointer
                // leaves.
                if (p_ButtonAppSettings.Pushed == false)
                {
                    p_ButtonAppSettings.ForeColor = Global.LabelColor;
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true, "p_ButtonAppSettings_MouseLeave");
            }
        }

        private void p_ButtonAddons_MouseClick(object sender, EventArgs e)
        {
            // Add-ons load only when BusyOrWaiting(true, true) returns false.
            if (BusyOrWaiting(true, true))
            {
                return;
            }
            else
            {
                LoadAddons();
            }
        }

        private void p_ButtonAddons_MouseEnter(object sender, EventArgs e)
        {
            try
            {
                p_ButtonAddons.ForeColor = Color.White;
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true, "p_ButtonAddons_MouseEnter");
            }
        }

        private void p_ButtonAddons_MouseLeave(object sender, EventArgs e)
        {
            try
            {
                // Restores the normal label color unless the add-ons button is pushed.
                if (p_ButtonAddons.Pushed == false)
                {
                    p_ButtonAddons.ForeColor = Global.LabelColor;
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true, "p_ButtonAddons_MouseLeave");
            }
        }

        /// <summary>
        /// Offers the account dashboard web page. The code treats a return of 2 as the second
        /// button, Visit our website, and opens the page through the shell. Any other result closes
        /// the message with no action.
        /// </summary>
        private async void p_ButtonAccountSettingsInfo_MouseClick(object sender, EventArgs e)
        {
            try
            {
                Int32 Choice = await p_MainDialog.Show("You can also view and modify these settings and many more by logging in to your personal Account Dashboard on our website.", "Account Settings", IconTypes.Information, "OK", "Visit our website");
                if (Choice == 2)
                {
                    System.Diagnostics.Process.Start("https://my.vendor.example/");
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true, "p_ButtonAccountSettingsInfo_MouseClick");
            }
        }

        /// <summary>
        /// Unlike the header tips, this one sits at a fixed spot, (438, 158) in this control and
        /// 100 pixels wide, whatever the button's own position.
        /// </summary>
        private void p_ButtonAccountSettingsInfo_MouseEnter(object sender, EventArgs e)
        {
            try
            {
                if (!p_TipInfo.Visible)
                {
                    p_TipInfo.BringToFront();
                    p_TipInfo.SetBounds(438, 158, 100, 36);
                    p_TipInfo.Text = "More info";
                    p_TipInfo.Visible = Settings.Default.ShowInfoTips;
                    Invalidate();
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true, "p_ButtonAccountSettingsInfo_MouseEnter");
            }
        }

        private void p_ButtonAccountSettingsInfo_MouseLeave(object sender, EventArgs e)
        {
            try
            {
                if (p_TipInfo.Visible == true)
                {
                    p_TipInfo.Visible = false;
                    // Repaints so the area the tip covered is redrawn.
                    Invalidate();
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true, "p_ButtonAccountSettingsInfo_MouseLeave");
            }
        }

        /// <summary>
        /// Same MouseMove routing as the alerts button, with the same requirement that e.Location
        /// be in the button's parent coordinates.
        /// </summary>
        private void p_ButtonAccountSettingsInfo_MouseMove(object sender, MouseEventArgs e)
        {
            if (p_ButtonAccountSettingsInfo.Bounds.Contains(e.Location))
            {
                p_ButtonAccountSettingsInfo_MouseEnter(sender, e);
            }
            else
            {
                p_ButtonAccountSettingsInfo_MouseLeave(sender, e);
            }
        }

        /// <summary>
        /// Opens the support web page through the shell on click, with no busy gate.
        /// </summary>
        private void p_LinkUpgrade_MouseClick(object sender, EventArgs e)
        {
            System.Diagnostics.Process.Start("https://support.vendor.example");
        }

        /// <summary>
        /// Settings are saved when the option's toggle animation finishes rather than on the click
        /// itself, so the save follows the click only after the animation has run.
        /// </summary>
        private void p_OptionOpenOnStartup_AnimationEnded(object sender, EventArgs e)
        {
            SaveCurrentSettings();
        }

        /// <summary>
        /// Starts the toggle and leaves saving to the AnimationEnded handler.
        /// </summary>
        private void p_OptionOpenOnStartup_MouseClick(object sender, EventArgs e)
        {
            try
            {
                p_OptionOpenOnStartup.Toggle();
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true, "p_OptionOpenOnStartup_MouseClick");
            }
        }

        /// <summary>
        /// Explains that the app opens in the background on startup. Choosing the second button,
        /// Visit our website, opens a help article through the shell.
        /// </summary>
        private async void p_ButtonOpenOnStartup_MouseClick(object sender, EventArgs e)
        {
            try
            {
                Int32 Choice = await p_MainDialog.Show("RensaRix will open automatically in the background. Click the shield icon near the corner of your screen (next to your clock) to open it again.", "Open on Startup", IconTypes.Information, "OK", "Visit our website");
                if (Choice == 2)
                {
                    System.Diagnostics.Process.Start("https://support.vendor.example/support/solutions/articles/67000683395-open-on-startup");
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true, "p_ButtonOpenOnStartup_MouseClick");
            }
        }
        
    }
}
