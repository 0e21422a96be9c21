/*
 * Event handlers for the settings screens of the main control: global app preferences, the shared
 * bottom panel, the category panel, antivirus options, VPN options, state selection, the kill
 * switch and advanced VPN settings. Most options follow one flow: a click calls Toggle on the
 * option control, and once that control's animation has ended the AnimationEnded handler reads
 * Checked and saves the value. Global preferences are saved through Properties.Settings.Default
 * and SaveLocalSettings. Antivirus and VPN options are saved through SaveCurrentSettings with
 * SETTINGSFORMS.Server. Each info button shares the single p_TipInfo hover tip, and its click
 * opens a two-button dialog whose second button launches a help page.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.Eventing.Reader;
using System.Drawing;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Security.Authentication;
using System.ServiceProcess;
using System.Windows.Forms;
using Microsoft.Win32;

using SolnoTia.Backend;

namespace SolnoTia.Frontend
{
    public partial class UI : VirtualUserControl
    {
        #region Working with global settings

        /// <summary>
        /// Shows the shared hover tip beside this row. The tip's X of 416 and its size of 100 by 36
        /// are the same for every row, and only Y changes. On one panel the rows sit 90 pixels
        /// apart (242, 332, 422 and 512), and rows on different panels reuse the same Y slots. The
        /// !Visible guard matters because MouseMove calls this handler on every move over the
        /// button, so the tip is positioned and repainted only on the first call.
        /// </summary>
        private void p_ButtonOpenOnStartup_MouseEnter(object sender, EventArgs e)
        {

            try
            {
                if (!p_TipInfo.Visible)
                {
                    p_TipInfo.BringToFront();
                    p_TipInfo.SetBounds(416, 242, 100, 36);
                    p_TipInfo.Text = "More info";
                    // Visibility follows the ShowInfoTips preference instead of being set to true,
                    // so when tips are off the bounds and text still change but nothing appears.
                    // Later MouseEnter calls then repeat this setup, because Visible stays false.
                    p_TipInfo.Visible = Properties.Settings.Default.ShowInfoTips;
                    // Repaints the whole control, since the tip may overlap other child controls.
                    Invalidate();
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        /// <summary>
        /// Hides the shared tip. Every row's MouseLeave clears the same p_TipInfo, so moving from
        /// one row to another hides the tip and lets the next MouseEnter place it again.
        /// </summary>
        private void p_ButtonOpenOnStartup_MouseLeave(object sender, EventArgs e)
        {
            try
            {
                if (p_TipInfo.Visible)
                {
                    p_TipInfo.Visible = false;
                    Invalidate();
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        /// <summary>
        /// Recomputes hover state from the pointer position instead of relying only on enter and
        /// leave events. A button's Bounds are in its parent's coordinates, so this test is true
        /// only while e.Location, read in those coordinates, falls inside the button. Inside it
        /// calls the enter logic, and outside it calls the leave logic. Both of those are guarded,
        /// so repeated moves cost nothing after the first.
        /// </summary>
        private void p_ButtonOpenOnStartup_MouseMove(object sender, MouseEventArgs e)
        {
            if (p_ButtonOpenOnStartup.Bounds.Contains(e.Location))
            {
                p_ButtonOpenOnStartup_MouseEnter(sender, e);
            }
            else
            {
                p_ButtonOpenOnStartup_MouseLeave(sender, e);
            }
        }

        /// <summary>
        /// Runs once the hot-key switch has finished animating, so Checked holds the final state
        /// the user chose. The setting is written and saved before the keyboard hook is refreshed,
        /// and the hook receives this control's window handle. The 13 menu items then show or hide
        /// their shortcut text to match the same value, so the menus never advertise shortcuts
        /// while hot keys are off.
        /// </summary>
        private void p_OptionHotKeys_AnimationEnded(object sender, EventArgs e)
        {
            try
            {
                Properties.Settings.Default.HotKeys = p_OptionHotKeys.Checked;
                SaveLocalSettings();

                p_KeyboardHook.Refresh(Handle);

                p_MenuToggleVPN.ShowShortcut = Properties.Settings.Default.HotKeys;
                p_MenuVPNSettings.ShowShortcut = Properties.Settings.Default.HotKeys;
                p_MenuAdvancedVPNSettings.ShowShortcut = Properties.Settings.Default.HotKeys;
                p_MenuChooseLocation.ShowShortcut = Properties.Settings.Default.HotKeys;
                p_MenuToggleAntivirus.ShowShortcut = Properties.Settings.Default.HotKeys;
                p_MenuManualScan.ShowShortcut = Properties.Settings.Default.HotKeys;
                p_MenuAntivirusSettings.ShowShortcut = Properties.Settings.Default.HotKeys;
                p_MenuMySubscription.ShowShortcut = Properties.Settings.Default.HotKeys;
                p_MenuAccountSettings.ShowShortcut = Properties.Settings.Default.HotKeys;
                p_MenuAppSettings.ShowShortcut = Properties.Settings.Default.HotKeys;
                p_MenuAddons.ShowShortcut = Properties.Settings.Default.HotKeys;
                p_MenuLogOut.ShowShortcut = Properties.Settings.Default.HotKeys;
                p_MenuExit.ShowShortcut = Properties.Settings.Default.HotKeys;
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        /// <summary>
        /// The click only starts the toggle. The new value is saved later, in
        /// p_OptionHotKeys_AnimationEnded.
        /// </summary>
        private void p_OptionHotKeys_MouseClick(object sender, EventArgs e)
        {
            try
            {
                p_OptionHotKeys.Toggle();
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        /// <summary>
        /// Because this is async void, nothing outside can catch its exceptions, so the try/catch
        /// here is the only place where a dialog or process failure gets logged. The dialog's
        /// buttons are numbered in the order they are passed, so a result of 2 means the second
        /// button was chosen.
        /// </summary>
        private async void p_ButtonHotKeys_MouseClick(object sender, EventArgs e)
        {
            try
            {
                int user_Choice = await p_MainDialog.Show("This allows you to control RensaRix using keyboard shortcuts when it is running in the background.", "Global HotKeys", IconTypes.Information, "OK", "Visit our website");
                // Any other result, including the first button, simply closes the dialog without
                // further action.
                if (user_Choice == 2)
                {
                    // Process.Start with a URL string hands it to the system's default handler,
                    // normally the web browser. If that launch fails, the catch below logs the
                    // error.
                    Process.Start("https://help.example/support/solutions/articles/67000717800-using-global-hotkeys");
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        /// <summary>
        /// Same tip logic as the startup row, placed in the second slot at Y 332.
        /// </summary>
        private void p_ButtonHotKeys_MouseEnter(object sender, EventArgs e)
        {
            try
            {
                if (!p_TipInfo.Visible)
                {
                    p_TipInfo.BringToFront();
                    p_TipInfo.SetBounds(416, 332, 100, 36);
                    p_TipInfo.Text = "More info";
                    p_TipInfo.Visible = Properties.Settings.Default.ShowInfoTips;
                    Invalidate();
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        /// <summary>
        /// Hides the tip when the pointer leaves the hot-keys info button.
        /// </summary>
        private void p_ButtonHotKeys_MouseLeave(object sender, EventArgs e)
        {
            try
            {
                if (p_TipInfo.Visible)
                {
                    p_TipInfo.Visible = false;
                    Invalidate();
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        /// <summary>
        /// Applies the same bounds test as the other rows to the hot-keys info button.
        /// </summary>
        private void p_ButtonHotKeys_MouseMove(object sender, MouseEventArgs e)
        {
            if (p_ButtonHotKeys.Bounds.Contains(e.Location))
            {
                p_ButtonHotKeys_MouseEnter(sender, e);
            }
            else
            {
                p_ButtonHotKeys_MouseLeave(sender, e);
            }
        }

        /// <summary>
        /// Saves the tip preference once the switch animation ends. Because tips only appear when
        /// this value is true at MouseEnter, turning it off takes effect the next time the pointer
        /// enters a row.
        /// </summary>
        private void p_OptionShowInfoTips_AnimationEnded(object sender, EventArgs e)
        {
            Properties.Settings.Default.ShowInfoTips = p_OptionShowInfoTips.Checked;
            SaveLocalSettings();
        }

        /// <summary>
        /// Only starts the toggle. Persistence happens in the AnimationEnded handler above.
        /// </summary>
        private void p_OptionShowInfoTips_MouseClick(object sender, EventArgs e)
        {
            try
            {
                p_OptionShowInfoTips.Toggle();
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        /// <summary>
        /// Help dialog for the info-tips option. A result of 2 opens the related help article.
        /// </summary>
        private async void p_ButtonShowInfoTips_MouseClick(object sender, EventArgs e)
        {
            try
            {
                int user_Choice = await p_MainDialog.Show("If you're new or unfamiliar with the app, these tips will help you learn all of the different functions and utilities available.", "Show Info Tips", IconTypes.Information, "OK", "Visit our website");
                if (user_Choice == 2)
                {
                    Process.Start("https://help.example/support/solutions/articles/67000683400-show-or-hide-info-tips");
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        /// <summary>
        /// Third tip slot, at Y 422.
        /// </summary>
        private void p_ButtonShowInfoTips_MouseEnter(object sender, EventArgs e)
        {
            try
            {
                if (!p_TipInfo.Visible)
                {
                    p_TipInfo.BringToFront();
                    p_TipInfo.SetBounds(416, 422, 100, 36);
                    p_TipInfo.Text = "More info";
                    p_TipInfo.Visible = Properties.Settings.Default.ShowInfoTips;
                    Invalidate();
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        /// <summary>
        /// Hides the tip when the pointer leaves the info-tips row.
        /// </summary>
        private void p_ButtonShowInfoTips_MouseLeave(object sender, EventArgs e)
        {
            try
            {
                if (p_TipInfo.Visible)
                {
                    p_TipInfo.Visible = false;
                    Invalidate();
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        /// <summary>
        /// Routes pointer moves over the info-tips button to its enter or leave logic.
        /// </summary>
        private void p_ButtonShowInfoTips_MouseMove(object sender, MouseEventArgs e)
        {
            if (p_ButtonShowInfoTips.Bounds.Contains(e.Location))
            {
                p_ButtonShowInfoTips_MouseEnter(sender, e);
            }
            else
            {
                p_ButtonShowInfoTips_MouseLeave(sender, e);
            }
        }

        /// <summary>
        /// Persists the hide-to-tray preference locally once the switch settles. Only the setting
        /// value is stored here.
        /// </summary>
        private void p_OptionHideToTray_AnimationEnded(object sender, EventArgs e)
        {
            Properties.Settings.Default.HideToTray = p_OptionHideToTray.Checked;
            SaveLocalSettings();
        }

        /// <summary>
        /// Starts the hide-to-tray toggle. The saved value is written when the animation ends.
        /// </summary>
        private void p_OptionHideToTray_MouseClick(object sender, EventArgs e)
        {
            try
            {
                p_OptionHideToTray.Toggle();
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        /// <summary>
        /// Help dialog for hide to tray. A second-button choice opens the matching article.
        /// </summary>
        private async void p_ButtonHideToTray_MouseClick(object sender, EventArgs e)
        {
            try
            {
                int user_Choice = await p_MainDialog.Show("This allows RensaRix to continue protecting you when the app is running in the background. Otherwise, closing the app will disable VPN protection.", "Hide to Tray", IconTypes.Information, "OK", "Visit our website");
                if (user_Choice == 2)
                {
                    Process.Start("https://help.example/support/solutions/articles/67000683398-hide-to-taskbar-tray-area");
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        /// <summary>
        /// Fourth tip slot, at Y 512, which is 90 below the third.
        /// </summary>
        private void p_ButtonHideToTray_MouseEnter(object sender, EventArgs e)
        {
            try
            {
                if (!p_TipInfo.Visible)
                {
                    p_TipInfo.BringToFront();
                    p_TipInfo.SetBounds(416, 512, 100, 36);
                    p_TipInfo.Text = "More info";
                    p_TipInfo.Visible = Properties.Settings.Default.ShowInfoTips;
                    Invalidate();
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        /// <summary>
        /// Hides the tip on leaving the hide-to-tray row.
        /// </summary>
        private void p_ButtonHideToTray_MouseLeave(object sender, EventArgs e)
        {
            try
            {
                if (p_TipInfo.Visible)
                {
                    p_TipInfo.Visible = false;
                    Invalidate();
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        /// <summary>
        /// Bounds test for the hide-to-tray info button, following the same pattern as the other
        /// rows.
        /// </summary>
        private void p_ButtonHideToTray_MouseMove(object sender, MouseEventArgs e)
        {
            if (p_ButtonHideToTray.Bounds.Contains(e.Location))
            {
                p_ButtonHideToTray_MouseEnter(sender, e);
            }
            else
            {
                p_ButtonHideToTray_MouseLeave(sender, e);
            }
        }

        #endregion

        #region Shared bottom panel

        /// <summary>
        /// Passes false to SendUserFeedback. The call is not guarded by BusyOrWaiting, unlike the
        /// update button next to it.
        /// </summary>
        private void p_ButtonSendFeedback_MouseClick(object sender, EventArgs e)
        {
            SendUserFeedback(false);
        }

        /// <summary>
        /// When BusyOrWaiting(true, true) reports true, the click is ignored, so an update check
        /// cannot start while that condition holds.
        /// </summary>
        private void p_ButtonUpdate_MouseClick(object sender, EventArgs e)
        {
            try
            {
                if (BusyOrWaiting(true, true))
                {
                    return;
                }

                // Starts the update check for the app itself, selected by ADDONTYPES.App_Update
                // and passed as an int.
                CheckAppUpdates(true, (int)ADDONTYPES.App_Update);
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        #endregion

        #region Category

        /// <summary>
        /// Before logging out, this resets the view inside a LockWindow(this) and LockWindow(null)
        /// pair. The scroll position goes back to the origin, because new Point() is (0, 0), and
        /// the bounds are refreshed. The category panel is then repainted before Logout(true) runs.
        /// A busy state makes the click do nothing.
        /// </summary>
        private void p_LabelLogout_MouseClick(object sender, EventArgs e)
        {
            try
            {
                if (BusyOrWaiting(true, true))
                {
                    return;
                }

                // Calls LockWindow with this control before the scroll and bounds changes, and
                // releases it with null afterwards. If UpdateBounds throws, the release is
                // skipped, and the catch only logs the exception.
                Global.LockWindow(this);
                AutoScrollPosition = new Point();
                UpdateBounds(true);
                Global.LockWindow(null);
                p_CategoryPanel.Invalidate(false, true);
                Logout(true);
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        /// <summary>
        /// Hover highlight for the logout label: the info color behind black text.
        /// </summary>
        private void p_LabelLogout_MouseEnter(object sender, MouseEventArgs e)
        {
            p_LabelLogout.BackColor = Global.InfoColor;
            p_LabelLogout.ForeColor = Color.Black;
        }

        /// <summary>
        /// Restores the resting look, a white background with the red logo color, which MouseEnter
        /// replaced.
        /// </summary>
        private void p_LabelLogout_MouseLeave(object sender, MouseEventArgs e)
        {
            p_LabelLogout.BackColor = Color.White;
            p_LabelLogout.ForeColor = Global.LogoColor_Red;
        }

        #endregion

        #region Main tab - Antivirus

        /// <summary>
        /// Webcam, microphone and real-time options save through SettingsFORMS.Server rather than
        /// local app settings, and they do so only after the switch animation has finished.
        /// </summary>
        private void p_OptionWebcam_AnimationEnded(object sender, EventArgs e)
        {
            SaveCurrentSettings((int)SETTINGSFORMS.Server);
        }

        /// <summary>
        /// A busy state blocks the toggle entirely, so neither the switch nor the saved value
        /// changes.
        /// </summary>
        private void p_OptionWebcam_MouseClick(object sender, EventArgs e)
        {
            try
            {
                if (BusyOrWaiting(true, true)) { return; }
                p_OptionWebcam.Toggle();
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        /// <summary>
        /// Help dialog for the webcam option. Choosing the second button opens its section of the
        /// antivirus article.
        /// </summary>
        private async void p_ButtonWebcam_MouseClick(object sender, EventArgs e)
        {
            try
            {
                int user_Choice = await p_MainDialog.Show("Disabling your webcam helps protect your system because your webcam can only be accessed by one program at any given time.", "Disable Webcam", IconTypes.Information, "OK", "Visit our website");
                if (user_Choice == 2)
                {
                    Process.Start("https://help.example/support/solutions/articles/67000712577#disabling-your-webcam");
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        /// <summary>
        /// The antivirus panel reuses the first tip slot at Y 242, the same spot as the startup row
        /// on the global panel.
        /// </summary>
        private void p_ButtonWebcam_MouseEnter(object sender, EventArgs e)
        {
            try
            {
                if (!p_TipInfo.Visible)
                {
                    p_TipInfo.BringToFront();
                    p_TipInfo.SetBounds(416, 242, 100, 36);
                    p_TipInfo.Text = "More info";
                    p_TipInfo.Visible = Properties.Settings.Default.ShowInfoTips;
                    Invalidate();
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        /// <summary>
        /// Hides the tip when the pointer leaves the webcam row.
        /// </summary>
        private void p_ButtonWebcam_MouseLeave(object sender, EventArgs e)
        {
            try
            {
                if (p_TipInfo.Visible)
                {
                    p_TipInfo.Visible = false;
                    Invalidate();
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        /// <summary>
        /// Bounds test for the webcam info button.
        /// </summary>
        private void p_ButtonWebcam_MouseMove(object sender, MouseEventArgs e)
        {
            if (p_ButtonWebcam.Bounds.Contains(e.Location))
            {
                p_ButtonWebcam_MouseEnter(sender, e);
            }
            else
            {
                p_ButtonWebcam_MouseLeave(sender, e);
            }
        }

        /// <summary>
        /// Saves all server-side settings after the microphone switch settles.
        /// </summary>
        private void p_OptionMicrophone_AnimationEnded(object sender, EventArgs e)
        {
            SaveCurrentSettings((int)SETTINGSFORMS.Server);
        }

        /// <summary>
        /// Guarded in the same way as the webcam toggle.
        /// </summary>
        private void p_OptionMicrophone_MouseClick(object sender, EventArgs e)
        {
            try
            {
                if (BusyOrWaiting(true, true)) { return; }
                p_OptionMicrophone.Toggle();
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        /// <summary>
        /// Help dialog for the microphone option, with the same two-button handling.
        /// </summary>
        private async void p_ButtonMicrophone_MouseClick(object sender, EventArgs e)
        {
            try
            {
                int user_Choice = await p_MainDialog.Show("Disabling your microphone helps protect your system by automatically muting your microphone each time the volume level increases.", "Disable Microphone", IconTypes.Information, "OK", "Visit our website");
                if (user_Choice == 2)
                {
                    Process.Start("https://help.example/support/solutions/articles/67000712577#disabling-your-microphone");
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        /// <summary>
        /// Second tip slot on the antivirus panel.
        /// </summary>
        private void p_ButtonMicrophone_MouseEnter(object sender, EventArgs e)
        {
            try
            {
                if (!p_TipInfo.Visible)
                {
                    p_TipInfo.BringToFront();
                    p_TipInfo.SetBounds(416, 332, 100, 36);
                    p_TipInfo.Text = "More info";
                    p_TipInfo.Visible = Properties.Settings.Default.ShowInfoTips;
                    Invalidate();
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        /// <summary>
        /// Hides the tip when the pointer leaves the microphone row.
        /// </summary>
        private void p_ButtonMicrophone_MouseLeave(object sender, EventArgs e)
        {
            try
            {
                if (p_TipInfo.Visible)
                {
                    p_TipInfo.Visible = false;
                    Invalidate();
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        /// <summary>
        /// Bounds test for the microphone info button.
        /// </summary>
        private void p_ButtonMicrophone_MouseMove(object sender, MouseEventArgs e)
        {
            if (p_ButtonMicrophone.Bounds.Contains(e.Location))
            {
                p_ButtonMicrophone_MouseEnter(sender, e);
            }
            else
            {
                p_ButtonMicrophone_MouseLeave(sender, e);
            }
        }

        /// <summary>
        /// The server save waits for the animation to end. The CheckedChanged handler below reacts
        /// to the change itself.
        /// </summary>
        private void p_OptionRealTime_AnimationEnded(object sender, EventArgs e)
        {
            SaveCurrentSettings((int)SETTINGSFORMS.Server);
        }

        /// <summary>
        /// Calls UpdateRealTime(true) whenever Checked changes, which can happen before
        /// AnimationEnded triggers the save above.
        /// </summary>
        private void p_OptionRealTime_CheckedChanged(object sender, EventArgs e)
        {
            UpdateRealTime(true);
        }

        /// <summary>
        /// Toggles on mouse-up only when the pointer is in the top 70 pixels of the control,
        /// measured from Bounds.Y. For example, with Bounds.Y at 100, a release at Y 170 toggles,
        /// while one at Y 171 is ignored, because the test is strictly greater than. This keeps
        /// clicks on the lower part, such as the check boxes that follow, from flipping the switch.
        /// </summary>
        private void p_OptionRealTime_MouseUp(object sender, MouseEventArgs e)
        {
            try
            {
                if (BusyOrWaiting(true, true)) { return; }
                if (e.Y > (p_OptionRealTime.Bounds.Y + 70))
                {
                    return;
                }
                p_OptionRealTime.Toggle();
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        /// <summary>
        /// Help dialog for real-time protection. A second-button choice opens its section of the
        /// article.
        /// </summary>
        private async void p_ButtonRealTime_MouseClick(object sender, EventArgs e)
        {
            try
            {
                int user_Choice = await p_MainDialog.Show("Real-time protection helps protect your system by keeping your computer clean and free of junk files on a daily basis.", "Real-Time Protection", IconTypes.Information, "OK", "Visit our website");
                if (user_Choice == 2)
                {
                    Process.Start("https://help.example/support/solutions/articles/67000712577#using-real-time-protection");
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        /// <summary>
        /// Third tip slot on the antivirus panel.
        /// </summary>
        private void p_ButtonRealTime_MouseEnter(object sender, EventArgs e)
        {
            try
            {
                if (!p_TipInfo.Visible)
                {
                    p_TipInfo.BringToFront();
                    p_TipInfo.SetBounds(416, 422, 100, 36);
                    p_TipInfo.Text = "More info";
                    p_TipInfo.Visible = Properties.Settings.Default.ShowInfoTips;
                    Invalidate();
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        /// <summary>
        /// Hides the tip when the pointer leaves the real-time row.
        /// </summary>
        private void p_ButtonRealTime_MouseLeave(object sender, EventArgs e)
        {
            try
            {
                if (p_TipInfo.Visible)
                {
                    p_TipInfo.Visible = false;
                    Invalidate();
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        /// <summary>
        /// Bounds test for the real-time info button.
        /// </summary>
        private void p_ButtonRealTime_MouseMove(object sender, MouseEventArgs e)
        {
            if (p_ButtonRealTime.Bounds.Contains(e.Location))
            {
                p_ButtonRealTime_MouseEnter(sender, e);
            }
            else
            {
                p_ButtonRealTime_MouseLeave(sender, e);
            }
        }

        /// <summary>
        /// Check boxes have no animation step, so each click saves the server settings at once. The
        /// check box's own state is read during that save.
        /// </summary>
        private void p_CheckEmptyRecycleBin_MouseClick(object sender, MouseEventArgs e)
        {
            try
            {
                if (BusyOrWaiting(true, true)) { return; }
                SaveCurrentSettings((int)SETTINGSFORMS.Server);
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        /// <summary>
        /// Same immediate save, for the close-browser option.
        /// </summary>
        private void p_CheckCloseWebBrowser_MouseClick(object sender, MouseEventArgs e)
        {
            try
            {
                if (BusyOrWaiting(true, true)) { return; }
                SaveCurrentSettings((int)SETTINGSFORMS.Server);
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        /// <summary>
        /// Same immediate save, for the temp-file option.
        /// </summary>
        private void p_CheckCleanTempFiles_MouseClick(object sender, MouseEventArgs e)
        {
            try
            {
                if (BusyOrWaiting(true, true)) { return; }
                SaveCurrentSettings((int)SETTINGSFORMS.Server);
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        /// <summary>
        /// Same immediate save, for the browsing-data option.
        /// </summary>
        private void p_CheckClearBrowsingData_MouseClick(object sender, MouseEventArgs e)
        {
            try
            {
                if (BusyOrWaiting(true, true)) { return; }
                SaveCurrentSettings((int)SETTINGSFORMS.Server);
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        /// <summary>
        /// Char 13 is the carriage return that Enter produces. Marking it handled stops it from
        /// reaching the text box, which would otherwise insert it or beep in a single-line box.
        /// </summary>
        private void p_TextIgnore_KeyPress(object sender, KeyPressEventArgs e)
        {
            try
            {
                if (e.KeyChar == (char)13)
                {
                    e.Handled = true;
                }
                // Any key press, Enter included, enables the Ignore button, so the user can save
                // the edited text. The button is disabled again when it is clicked.
                p_ButtonIgnore.Enabled = true;
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        /// <summary>
        /// Disables the button before saving, so it stays off until the text is typed in again. A
        /// busy state leaves both the button and the text unchanged.
        /// </summary>
        private void p_ButtonIgnore_MouseClick(object sender, EventArgs e)
        {
            try
            {
                if (BusyOrWaiting(true, true)) { return; }
                p_ButtonIgnore.Enabled = false;
                SaveCurrentSettings((int)SETTINGSFORMS.Server);
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        #endregion

        #region Main tab - VPN

        /// <summary>
        /// Opens the VPN settings view unless BusyOrWaiting reports a busy state.
        /// </summary>
        private void p_ButtonVPNSettings_MouseClick(object sender, EventArgs e)
        {
            if (BusyOrWaiting(true, true)) { return; }
            LoadVPNSettings();
        }

        /// <summary>
        /// Hover highlight for the VPN settings button.
        /// </summary>
        private void p_ButtonVPNSettings_MouseEnter(object sender, EventArgs e)
        {
            try
            {
                p_ButtonVPNSettings.ForeColor = Color.White;
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        /// <summary>
        /// Keeps the white text while the button is pushed, so the active view stays marked after
        /// the pointer leaves.
        /// </summary>
        private void p_ButtonVPNSettings_MouseLeave(object sender, EventArgs e)
        {
            try
            {
                if (!p_ButtonVPNSettings.Pushed)
                {
                    p_ButtonVPNSettings.ForeColor = Global.LabelColor;
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        #endregion

        #region VPN Panel

        /// <summary>
        /// Opens the advanced VPN view. Like the other navigation buttons, it is guarded by
        /// BusyOrWaiting.
        /// </summary>
        private void p_ButtonAdvancedVPNSettings_MouseClick(object sender, EventArgs e)
        {
            if (BusyOrWaiting(true, true)) { return; }
            LoadAdvancedVPNSettings();
        }

        /// <summary>
        /// Hover highlight for the advanced VPN button.
        /// </summary>
        private void p_ButtonAdvancedVPNSettings_MouseEnter(object sender, EventArgs e)
        {
            try
            {
                p_ButtonAdvancedVPNSettings.ForeColor = Color.White;
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        /// <summary>
        /// Same pushed-state rule as the VPN settings button.
        /// </summary>
        private void p_ButtonAdvancedVPNSettings_MouseLeave(object sender, EventArgs e)
        {
            try
            {
                if (!p_ButtonAdvancedVPNSettings.Pushed)
                {
                    p_ButtonAdvancedVPNSettings.ForeColor = Global.LabelColor;
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        #endregion

        #region State Selection

        /// <summary>
        /// Saves the state-selection choice to the server settings after the switch settles.
        /// </summary>
        private void p_OptionStateSelection_AnimationEnded(object sender, EventArgs e)
        {
            SaveCurrentSettings((int)SETTINGSFORMS.Server);
        }

        /// <summary>
        /// This toggle has no busy check, unlike the antivirus toggles.
        /// </summary>
        private void p_OptionStateSelection_MouseClick(object sender, EventArgs e)
        {
            try
            {
                p_OptionStateSelection.Toggle();
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        /// <summary>
        /// Help dialog for state selection. A result of 2 opens the matching article.
        /// </summary>
        private async void p_ButtonStateSelection_MouseClick(object sender, EventArgs e)
        {
            try
            {
                int user_Choice = await p_MainDialog.Show("If the toggle is on, you will be able to set your location/IP address in a specific state in addition to the country.", "Allow State Selection", IconTypes.Information, "OK", "Visit our website");
                if (user_Choice == 2)
                {
                    Process.Start("https://help.example/support/solutions/articles/67000695797-allow-state-selection");
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        /// <summary>
        /// The state-selection panel uses the first tip slot, at Y 242.
        /// </summary>
        private void p_ButtonStateSelection_MouseEnter(object sender, EventArgs e)
        {
            try
            {
                if (!p_TipInfo.Visible)
                {
                    p_TipInfo.BringToFront();
                    p_TipInfo.SetBounds(416, 242, 100, 36);
                    p_TipInfo.Text = "More info";
                    p_TipInfo.Visible = Properties.Settings.Default.ShowInfoTips;
                    Invalidate();
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        /// <summary>
        /// Hides the tip when the pointer leaves the state-selection row.
        /// </summary>
        private void p_ButtonStateSelection_MouseLeave(object sender, EventArgs e)
        {
            try
            {
                if (p_TipInfo.Visible)
                {
                    p_TipInfo.Visible = false;
                    Invalidate();
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        /// <summary>
        /// Bounds test for the state-selection info button.
        /// </summary>
        private void p_ButtonStateSelection_MouseMove(object sender, MouseEventArgs e)
        {
            if (p_ButtonStateSelection.Bounds.Contains(e.Location))
            {
                p_ButtonStateSelection_MouseEnter(sender, e);
            }
            else
            {
                p_ButtonStateSelection_MouseLeave(sender, e);
            }
        }

        #endregion

        #region Kill Switch

        /// <summary>
        /// The kill-switch value is kept in two places. It is written to local settings and saved
        /// first, and then the server settings are saved as well.
        /// </summary>
        private void p_OptionKillSwitch_AnimationEnded(object sender, EventArgs e)
        {
            Properties.Settings.Default.KillSwitch = p_OptionKillSwitch.Checked;
            SaveLocalSettings();
            SaveCurrentSettings((int)SETTINGSFORMS.Server);
        }

        /// <summary>
        /// Starts the kill-switch toggle. Both saves happen in AnimationEnded.
        /// </summary>
        private void p_OptionKillSwitch_MouseClick(object sender, EventArgs e)
        {
            try
            {
                p_OptionKillSwitch.Toggle();
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        /// <summary>
        /// The message is split with Environment.NewLine so the dialog breaks the text at that
        /// point.
        /// </summary>
        private async void p_ButtonKillSwitch_MouseClick(object sender, EventArgs e)
        {
            try
            {
                int user_Choice = await p_MainDialog.Show("This will block all internet traffic if the VPN disconnects unexpectedly. Once you are re-connected, your traffic will" + Environment.NewLine + "be restored automatically.", "Internet Kill-Switch", IconTypes.Information, "OK", "Visit our website");
                if (user_Choice == 2)
                {
                    Process.Start("https://help.example/support/solutions/articles/67000683406-internet-kill-switch");
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        /// <summary>
        /// Second tip slot, at Y 332.
        /// </summary>
        private void p_ButtonKillSwitch_MouseEnter(object sender, EventArgs e)
        {
            try
            {
                if (!p_TipInfo.Visible)
                {
                    p_TipInfo.BringToFront();
                    p_TipInfo.SetBounds(416, 332, 100, 36);
                    p_TipInfo.Text = "More info";
                    p_TipInfo.Visible = Properties.Settings.Default.ShowInfoTips;
                    Invalidate();
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        /// <summary>
        /// Hides the tip when the pointer leaves the kill-switch row.
        /// </summary>
        private void p_ButtonKillSwitch_MouseLeave(object sender, EventArgs e)
        {
            try
            {
                if (p_TipInfo.Visible)
                {
                    p_TipInfo.Visible = false;
                    Invalidate();
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        /// <summary>
        /// Bounds test for the kill-switch info button.
        /// </summary>
        private void p_ButtonKillSwitch_MouseMove(object sender, MouseEventArgs e)
        {
            if (p_ButtonKillSwitch.Bounds.Contains(e.Location))
            {
                p_ButtonKillSwitch_MouseEnter(sender, e);
            }
            else
            {
                p_ButtonKillSwitch_MouseLeave(sender, e);
            }
        }

        #endregion

        #region Advanced VPN Settings

        /// <summary>
        /// Refreshes the account info, the alerts panel, the antivirus settings and the VPN
        /// settings in that order, then repaints the whole control. No value is toggled or saved
        /// here.
        /// </summary>
        private void p_OptionAppGuard_MouseClick(object sender, EventArgs e)
        {
            try
            {
                ShowAccountInfo();
                ShowAlertsPanel();
                ShowAntivirusSettings();
                ShowVPNSettings();
                Invalidate();
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        #endregion

    }
}
