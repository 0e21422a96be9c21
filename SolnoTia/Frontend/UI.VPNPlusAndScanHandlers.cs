/*
 * Handles mouse events for the VPN Plus, default port, protection level, manual scan and antivirus
 * settings controls of the UI control. Each Button click handler forwards to its Option handler,
 * so clicking either target gives the same result. Option clicks call ShowAccountInfo,
 * ShowAlertsPanel and ShowAntivirusSettings with false and then ShowVPNSettings with a set of
 * flags. All hover handlers share one tip label, p_TipInfo, which they move beside the hovered
 * button and show only when the ShowInfoTips setting is on. Info buttons open a dialog whose
 * second button opens a help article. Scanning a file sends a ScanFile command to the backend on a
 * worker task, pumps messages until it finishes, and turns the decoded status into a toast.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using RensaRix.Shared;
using RensaRix.Shared.AV;
using SolnoTia.Backend;
using SolnoTia.Properties;

namespace SolnoTia.Frontend
{
    public partial class UI : VirtualUserControl
    {
        /// <summary>
        /// First passes false to ShowAccountInfo, ShowAlertsPanel and ShowAntivirusSettings, then
        /// calls ShowVPNSettings with true in the second and seventh positions.
        /// p_OptionVPNPlus_MouseClick runs the same sequence with true in the first and fourth
        /// positions instead.
        /// </summary>
        private void p_OptionDefaultPort_MouseClick(object sender, EventArgs e)
        {
            try
            {
                ShowAccountInfo(false);
                ShowAlertsPanel(false);
                ShowAntivirusSettings(false);
                ShowVPNSettings(false, true, false, false, false, false, true);
                // Invalidate repaints the whole control once all the panel calls have run.
                Invalidate();
            }
            catch (Exception ex)
            {
                // Any exception is logged with this type and not rethrown, which is the pattern
                // every try block in these handlers follows.
                Global.LogEvent(GetType(), ex);
            }
        }

        /// <summary>
        /// Passes this control as the sender. The option handler never reads its sender, so the
        /// button and the option behave identically.
        /// </summary>
        private void p_ButtonDefaultPort_MouseClick(object sender, EventArgs e)
        {
            try
            {
                p_OptionDefaultPort_MouseClick(this, e);
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        /// <summary>
        /// Shows the shared tip beside the default port button. Because of the !Visible check,
        /// repeated calls from MouseMove leave the tip alone once it is showing, instead of
        /// resetting its bounds and text and repainting on every move.
        /// </summary>
        private void p_ButtonDefaultPort_MouseEnter(object sender, EventArgs e)
        {
            try
            {
                if (!p_TipInfo.Visible)
                {
                    p_TipInfo.BringToFront();
                    // This works out to x = 426, y = 602, with a size of 90 by 36. The VPN Plus
                    // tip uses the same x and size at y = 512, so this tip sits 90 pixels lower.
                    p_TipInfo.SetBounds(334 + 92, 470 + 132, 90, 36);
                    p_TipInfo.Text = @"Expand";
                    // Visible follows ShowInfoTips. With tips turned off the label stays hidden,
                    // and this block runs again on each pointer move over the button.
                    p_TipInfo.Visible = Settings.Default.ShowInfoTips;
                    Invalidate();
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        /// <summary>
        /// Hides and repaints only when the tip is showing, so repeated moves outside the button do
        /// no extra work.
        /// </summary>
        private void p_ButtonDefaultPort_MouseLeave(object sender, EventArgs e)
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
        /// Chooses enter or leave by testing e.Location against the button's Bounds. This lets a
        /// single move handler both show and hide the tip as the pointer crosses the button edge.
        /// </summary>
        private void p_ButtonDefaultPort_MouseMove(object sender, MouseEventArgs e)
        {
            if (p_ButtonDefaultPort.Bounds.Contains(e.Location))
            {
                p_ButtonDefaultPort_MouseEnter(sender, e);
            }
            else
            {
                p_ButtonDefaultPort_MouseLeave(sender, e);
            }
        }

        /// <summary>
        /// Uses the same panel sequence as the default port option, except that ShowVPNSettings
        /// gets true in the first and fourth positions.
        /// </summary>
        private void p_OptionVPNPlus_MouseClick(object sender, EventArgs e)
        {
            try
            {
                ShowAccountInfo(false);
                ShowAlertsPanel(false);
                ShowAntivirusSettings(false);
                ShowVPNSettings(true, false, false, true, false, false, false);
                Invalidate();
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        private void p_ButtonVPNPlus_MouseClick(object sender, EventArgs e)
        {
            try
            {
                // Forwards to the option handler, which ignores the sender.
                p_OptionVPNPlus_MouseClick(this, e);
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        private void p_ButtonVPNPlus_MouseEnter(object sender, EventArgs e)
        {
            try
            {
                if (!p_TipInfo.Visible)
                {
                    p_TipInfo.BringToFront();
                    // Same x and size as the default port tip, but y = 470 + 42 = 512.
                    p_TipInfo.SetBounds(334 + 92, 470 + 42, 90, 36);
                    p_TipInfo.Text = @"Expand";
                    p_TipInfo.Visible = Settings.Default.ShowInfoTips;
                    Invalidate();
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        private void p_ButtonVPNPlus_MouseLeave(object sender, EventArgs e)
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

        private void p_ButtonVPNPlus_MouseMove(object sender, MouseEventArgs e)
        {
            if (p_ButtonVPNPlus.Bounds.Contains(e.Location))
            {
                p_ButtonVPNPlus_MouseEnter(sender, e);
            }
            else
            {
                p_ButtonVPNPlus_MouseLeave(sender, e);
            }
        }

        private void p_ButtonUpgrade_MouseClick(object sender, EventArgs e)
        {
            // Passes the help site address to Process.Start, which hands it to the shell to open.
            System.Diagnostics.Process.Start(@"https://help.vendor.example");
        }

        /// <summary>
        /// The method is async void so it can await the dialog from an event handler. Exceptions
        /// raised after the await are still caught by this try block.
        /// </summary>
        private async void p_ButtonVPNPlusInfo_MouseClick(object sender, EventArgs e)
        {
            try
            {
                // Show takes the message, the title, an icon and three button captions, the last
                // of them empty. Its integer result selects the branch below.
                int returnValue = await p_MainDialog.Show(@"This helps protect your system by blocking intrusive advertisements and malicious websites automatically.", @"VPN Plus", IconTypes.Information, @"OK", @"Visit our website", string.Empty);
                // A result of 1 does nothing and 2 opens the VPN Plus help article. Any other
                // value matches no case, so nothing happens.
                switch (returnValue)
                {
                    case 1:
                        {
                            break;
                        }
                    case 2:
                        {
                            System.Diagnostics.Process.Start(@"https://help.vendor.example/support/solutions/articles/67000689430-using-vpn-plus");
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        private void p_ButtonVPNPlusInfo_MouseEnter(object sender, EventArgs e)
        {
            try
            {
                if (!p_TipInfo.Visible)
                {
                    p_TipInfo.BringToFront();
                    // This info tip is 100 wide and sits at x = 438, y = 112. The manual scan info
                    // tip uses the same x at y = 158.
                    p_TipInfo.SetBounds(334 + 104, 112, 100, 36);
                    p_TipInfo.Text = @"More info";
                    p_TipInfo.Visible = Settings.Default.ShowInfoTips;
                    Invalidate();
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        private void p_ButtonVPNPlusInfo_MouseLeave(object sender, EventArgs e)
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

        private void p_ButtonVPNPlusInfo_MouseMove(object sender, MouseEventArgs e)
        {
            if (p_ButtonVPNPlusInfo.Bounds.Contains(e.Location))
            {
                p_ButtonVPNPlusInfo_MouseEnter(sender, e);
            }
            else
            {
                p_ButtonVPNPlusInfo_MouseLeave(sender, e);
            }
        }

        /// <summary>
        /// The four protection-level options act as one group. Each click handler sets Checked and
        /// DropShadow to true on the clicked option and to false on the other three, so after it
        /// runs only the clicked option is marked.
        /// </summary>
        private void p_OptionAds_MouseClick(object sender, EventArgs e)
        {
            try
            {
                p_OptionAds.Checked = true;
                p_OptionAds.DropShadow = true;
                p_OptionMalware.Checked = false;
                p_OptionMalware.DropShadow = false;
                p_OptionEverything.Checked = false;
                p_OptionEverything.DropShadow = false;
                p_OptionDisabled.Checked = false;
                p_OptionDisabled.DropShadow = false;
                Invalidate();
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        /// <summary>
        /// Same exclusive selection as the ads option, this time marking only the malware option.
        /// </summary>
        private void p_OptionMalware_MouseClick(object sender, EventArgs e)
        {
            try
            {
                p_OptionAds.Checked = false;
                p_OptionAds.DropShadow = false;
                p_OptionMalware.Checked = true;
                p_OptionMalware.DropShadow = true;
                p_OptionEverything.Checked = false;
                p_OptionEverything.DropShadow = false;
                p_OptionDisabled.Checked = false;
                p_OptionDisabled.DropShadow = false;
                Invalidate();
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        /// <summary>
        /// Same exclusive selection, marking only the everything option.
        /// </summary>
        private void p_OptionEverything_MouseClick(object sender, EventArgs e)
        {
            try
            {
                p_OptionAds.Checked = false;
                p_OptionAds.DropShadow = false;
                p_OptionMalware.Checked = false;
                p_OptionMalware.DropShadow = false;
                p_OptionEverything.Checked = true;
                p_OptionEverything.DropShadow = true;
                p_OptionDisabled.Checked = false;
                p_OptionDisabled.DropShadow = false;
                Invalidate();
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        /// <summary>
        /// Same exclusive selection, marking only the disabled option.
        /// </summary>
        private void p_OptionDisabled_MouseClick(object sender, EventArgs e)
        {
            try
            {
                p_OptionAds.Checked = false;
                p_OptionAds.DropShadow = false;
                p_OptionMalware.Checked = false;
                p_OptionMalware.DropShadow = false;
                p_OptionEverything.Checked = false;
                p_OptionEverything.DropShadow = false;
                p_OptionDisabled.Checked = true;
                p_OptionDisabled.DropShadow = true;
                Invalidate();
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        /// <summary>
        /// If BusyOrWaiting(true) returns true, the click is dropped, so LoadManualScan runs only
        /// when that check passes. Unlike its neighbours, this handler has no try block.
        /// </summary>
        private void p_ButtonManualScan_MouseClick(object sender, EventArgs e)
        {
            if (BusyOrWaiting(true))
            {
                return;
            }
            LoadManualScan();
        }

        private void p_ButtonManualScan_MouseEnter(object sender, EventArgs e)
        {
            try
            {
                // Hovering turns the caption white, whatever the button's pushed state.
                p_ButtonManualScan.ForeColor = System.Drawing.Color.White;
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        private void p_ButtonManualScan_MouseLeave(object sender, EventArgs e)
        {
            try
            {
                // The pushed button keeps its white caption after the pointer leaves. All other
                // buttons go back to Global.LabelColor.
                if (!p_ButtonManualScan.Pushed)
                {
                    p_ButtonManualScan.ForeColor = Global.LabelColor;
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        /// <summary>
        /// Uses the same BusyOrWaiting(true) guard as the manual scan button before calling
        /// LoadAntivirusSettings.
        /// </summary>
        private void p_ButtonAntivirusSettings_MouseClick(object sender, EventArgs e)
        {
            if (BusyOrWaiting(true))
            {
                return;
            }
            LoadAntivirusSettings();
        }

        private void p_ButtonAntivirusSettings_MouseEnter(object sender, EventArgs e)
        {
            try
            {
                p_ButtonAntivirusSettings.ForeColor = System.Drawing.Color.White;
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        private void p_ButtonAntivirusSettings_MouseLeave(object sender, EventArgs e)
        {
            try
            {
                // As with the manual scan button, the caption stays white while the button is
                // pushed.
                if (!p_ButtonAntivirusSettings.Pushed)
                {
                    p_ButtonAntivirusSettings.ForeColor = Global.LabelColor;
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        /// <summary>
        /// Awaits the dialog like the VPN Plus info handler, and the try block also covers
        /// exceptions raised after the await.
        /// </summary>
        private async void p_ButtonManualScanInfo_MouseClick(object sender, EventArgs e)
        {
            try
            {
                int returnValue = await p_MainDialog.Show(@"This allows you to scan specific files or folders for viruses and malware manually, rather than automatically.", @"Manual Scan", IconTypes.Information, @"OK", @"Visit our website", string.Empty);
                // Same result mapping as the VPN Plus info dialog, except that case 2 opens the
                // manual scan article.
                switch (returnValue)
                {
                    case 1:
                        {
                            break;
                        }
                    case 2:
                        {
                            System.Diagnostics.Process.Start(@"https://help.vendor.example/support/solutions/articles/67000714092-manually-scan-for-viruses-and-malware");
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        private void p_ButtonManualScanInfo_MouseEnter(object sender, EventArgs e)
        {
            try
            {
                if (!p_TipInfo.Visible)
                {
                    p_TipInfo.BringToFront();
                    // This works out to x = 438, y = 158, which is 46 pixels below the VPN Plus
                    // info tip.
                    p_TipInfo.SetBounds(334 + 104, 158, 100, 36);
                    p_TipInfo.Text = @"More info";
                    p_TipInfo.Visible = Settings.Default.ShowInfoTips;
                    Invalidate();
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        private void p_ButtonManualScanInfo_MouseLeave(object sender, EventArgs e)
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

        private void p_ButtonManualScanInfo_MouseMove(object sender, MouseEventArgs e)
        {
            // Same bounds test as the other MouseMove handlers, this time for the manual scan info
            // button.
            if (p_ButtonManualScanInfo.Bounds.Contains(e.Location))
            {
                p_ButtonManualScanInfo_MouseEnter(sender, e);
            }
            else
            {
                p_ButtonManualScanInfo_MouseLeave(sender, e);
            }
        }

        /// <summary>
        /// Lets the user pick one file and hides the tip. It then logs the path, disables the
        /// controls and runs the backend scan on a worker task. The handler pumps messages until
        /// that task completes and then re-enables the controls, so it does not return before the
        /// scan result has been handled.
        /// </summary>
        private void p_OptionScanFile_MouseClick(object sender, EventArgs e)
        {
            try
            {
                // The using block disposes the dialog only after the wait loop below has ended.
                // That way, the worker task can still read ofd.FileName for the whole time it
                // runs.
                using (OpenFileDialog ofd = new OpenFileDialog())
                {
                    ofd.AddExtension = true;
                    ofd.AutoUpgradeEnabled = true;
                    // CheckFileExists makes the dialog refuse a name that does not match an
                    // existing file. With Multiselect off, FileName holds exactly one path.
                    ofd.CheckFileExists = true;
                    ofd.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyComputer);
                    ofd.Multiselect = false;
                    ofd.Title = @"Scan a File";
                    ofd.Filter = @"All Files (*.*)|*.*";
                    // If the user cancels or closes the dialog, the method leaves with no scan and
                    // no change to the controls.
                    if (ofd.ShowDialog(this).Equals(DialogResult.OK))
                    {
                        // Hides the tip before the scan so the label does not stay on top while
                        // the controls are disabled.
                        if (p_TipInfo.Visible)
                        {
                            p_TipInfo.Visible = false;
                            Invalidate();
                        }

                        Global.LogEvent(GetType(), @"Manually scanning file: " + ofd.FileName + @"...", false, false, false, nameof(p_OptionScanFile_MouseClick), false);
                        // Controls are disabled before the task starts and re-enabled only after
                        // the wait loop ends.
                        EnableControls(false);
                        // Runs the backend call on a thread-pool thread. The .Result inside blocks
                        // that worker thread rather than the UI thread.
                        Task SpawnThread = Task.Run(() =>
                        {
                            // Sends ScanFile with the chosen path and 150 as arguments and asks
                            // for a Standby_SuccessFail response. A null command means no usable
                            // reply came back, so the handler logs it, shows the generic failure
                            // toast and returns.
                            Command command = p_Communicator.SendCommand(CommandIDs.ScanFile, ResponseIDs.Standby_SuccessFail, ofd.FileName, 150).Result;
                            if (command == null)
                            {
                                Global.LogEvent(GetType(), @"ScanFile command failed, something went wrong", false, false, false, nameof(p_OptionScanFile_MouseClick), false);
                                ToastNotification(@"Antivirus", @"Unable to scan " + System.IO.Path.GetFileName(ofd.FileName) + @", something went wrong. Re-install the application or contact support.", string.Empty, string.Empty, @"https://help.vendor.example/support/solutions/articles/67000714353-getting-started-with-antivirus", AlertSeverity.Antivirus);
                                return;
                            }

                            // command.Info holds JSON for a ServiceResponse whose Status is an
                            // AVM_Status_Code. It is decoded before ResponseID is checked so that
                            // both branches below can include the status in their log lines.
                            AVM_Status_Code avm_response = Newtonsoft.Json.JsonConvert.DeserializeObject<ServiceResponse<AVM_Status_Code, string>>(command.Info).Status;

                            // Only Response1 is treated as a finished scan. Any other response ID
                            // goes to the else branch and gets the generic failure toast.
                            if (command.ResponseID.Equals(ResponseIDs.Response1))
                            {
                                Global.LogEvent(GetType(), string.Format(@"Scanned file {0}. Status: {1}", System.IO.Path.GetFileName(ofd.FileName), avm_response), false, false, false, nameof(p_OptionScanFile_MouseClick), false);

                                // Each listed status produces exactly one toast. Bad_File uses
                                // High severity, Suspicious_File uses Low, and the rest use
                                // Antivirus. A status that is not listed is still logged above but
                                // shows no toast.
                                switch (avm_response)
                                {
                                    // A clean file, with no action taken on it.
                                    case AVM_Status_Code.Good_File:
                                        {
                                            ToastNotification(@"Antivirus", System.IO.Path.GetFileName(ofd.FileName) + @" scanned successfully. This file contains no threats, and it is safe to use.", string.Empty, string.Empty, @"https://help.vendor.example/support/solutions/articles/67000714353-getting-started-with-antivirus", AlertSeverity.Antivirus);
                                            break;
                                        }
                                    case AVM_Status_Code.File_Disinfected:
                                        {
                                            ToastNotification(@"Antivirus", System.IO.Path.GetFileName(ofd.FileName) + @" scanned successfully. This file has been disinfected, and is now safe to use.", string.Empty, string.Empty, @"https://help.vendor.example/support/solutions/articles/67000714353-getting-started-with-antivirus", AlertSeverity.Antivirus);
                                            break;
                                        }
                                    case AVM_Status_Code.Bad_File:
                                        {
                                            ToastNotification(@"Antivirus", System.IO.Path.GetFileName(ofd.FileName) + @" scanned successfully. This file is infected, we were unable to remove the threat.", string.Empty, string.Empty, @"https://help.vendor.example/support/solutions/articles/67000714353-getting-started-with-antivirus", AlertSeverity.High);
                                            break;
                                        }
                                    case AVM_Status_Code.Suspicious_File:
                                        {
                                            ToastNotification(@"Antivirus", System.IO.Path.GetFileName(ofd.FileName) + @" scanned successfully. This file was flagged as suspicious, contact support for assistance.", string.Empty, string.Empty, @"https://help.vendor.example/support/solutions/articles/67000714353-getting-started-with-antivirus", AlertSeverity.Low);
                                            break;
                                        }
                                    // Nonscanned_File reuses the same generic failure message that
                                    // the null-command path shows.
                                    case AVM_Status_Code.Nonscanned_File:
                                        {
                                            ToastNotification(@"Antivirus", @"Unable to scan " + System.IO.Path.GetFileName(ofd.FileName) + @", something went wrong. Re-install the application or contact support.", string.Empty, string.Empty, @"https://help.vendor.example/support/solutions/articles/67000714353-getting-started-with-antivirus", AlertSeverity.Antivirus);
                                            break;
                                        }
                                    case AVM_Status_Code.Corrupted_File:
                                        {
                                            ToastNotification(@"Antivirus", @"Unable to scan " + System.IO.Path.GetFileName(ofd.FileName) + @". It appears this file is corrupted, please try to scan the file again.", string.Empty, string.Empty, @"https://help.vendor.example/support/solutions/articles/67000714353-getting-started-with-antivirus", AlertSeverity.Antivirus);
                                            break;
                                        }
                                    case AVM_Status_Code.Access_Denied_File:
                                        {
                                            // The access denied message names the containing
                                            // folder, taken from GetDirectoryName, rather than the
                                            // file itself.
                                            ToastNotification(@"Antivirus", @"Unable to scan " + System.IO.Path.GetFileName(ofd.FileName) + @". Access is denied: " + System.IO.Path.GetDirectoryName(ofd.FileName), string.Empty, string.Empty, @"https://help.vendor.example/support/solutions/articles/67000714353-getting-started-with-antivirus", AlertSeverity.Antivirus);
                                            break;
                                        }
                                    case AVM_Status_Code.Operation_Cancelled:
                                        {
                                            ToastNotification(@"Antivirus", @"Operation cancelled. " + System.IO.Path.GetFileName(ofd.FileName) + @" has not been scanned.", string.Empty, string.Empty, @"https://help.vendor.example/support/solutions/articles/67000714353-getting-started-with-antivirus", AlertSeverity.Antivirus);
                                            break;
                                        }
                                    case AVM_Status_Code.Skipped_File:
                                        {
                                            ToastNotification(@"Antivirus", @"Unable to scan " + System.IO.Path.GetFileName(ofd.FileName) + @". This file was skipped due to your security settings.", string.Empty, string.Empty, @"https://help.vendor.example/support/solutions/articles/67000714353-getting-started-with-antivirus", AlertSeverity.Antivirus);
                                            break;
                                        }
                                    case AVM_Status_Code.Password_Protected_File:
                                        {
                                            ToastNotification(@"Antivirus", @"Unable to scan " + System.IO.Path.GetFileName(ofd.FileName) + @". It appears this file is password protected.", string.Empty, string.Empty, @"https://help.vendor.example/support/solutions/articles/67000714353-getting-started-with-antivirus", AlertSeverity.Antivirus);
                                            break;
                                        }
                                }
                            }
                            else
                            {
                                // The log line still carries the decoded status even though the
                                // response ID was not Response1.
                                Global.LogEvent(GetType(), string.Format(@"Unable to scan file {0}. Status: {1}", System.IO.Path.GetFileName(ofd.FileName), avm_response), false, false, false, nameof(p_OptionScanFile_MouseClick), false);
                                ToastNotification(@"Antivirus", @"Unable to scan " + System.IO.Path.GetFileName(ofd.FileName) + @", something went wrong. Re-install the application or contact support.", string.Empty, string.Empty, @"https://help.vendor.example/support/solutions/articles/67000714353-getting-started-with-antivirus", AlertSeverity.Antivirus);
                            }
                        });
                        // Calls Application.DoEvents until the task finishes, which keeps the
                        // window processing messages while this handler waits. IsCompleted is also
                        // true for a faulted or cancelled task, so the loop ends in every case and
                        // the controls are re-enabled.
                        while (!SpawnThread.IsCompleted)
                        {
                            Application.DoEvents();
                        }
                        EnableControls(true);
                    }
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        /// <summary>
        /// Forwards to the scan option handler, so the browse button runs the same dialog and scan.
        /// </summary>
        private void p_ButtonScanFile_MouseClick(object sender, EventArgs e)
        {
            try
            {
                p_OptionScanFile_MouseClick(this, e);
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        private void p_ButtonScanFile_MouseEnter(object sender, EventArgs e)
        {
            try
            {
                if (!p_TipInfo.Visible)
                {
                    p_TipInfo.BringToFront();
                    // The browse tip sits at x = 426, y = 242, with the same 90 by 36 size as the
                    // expand tips.
                    p_TipInfo.SetBounds(334 + 92, 242, 90, 36);
                    p_TipInfo.Text = "Browse";
                    p_TipInfo.Visible = Settings.Default.ShowInfoTips;
                    Invalidate();
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        private void p_ButtonScanFile_MouseLeave(object sender, EventArgs e)
        {
            try
            {
                // Hides the tip only when it is showing, like the other leave handlers.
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

        private void p_ButtonScanFile_MouseMove(object sender, MouseEventArgs e)
        {
            // Same bounds test as the other MouseMove handlers, this time for the scan file
            // button.
            if (p_ButtonScanFile.Bounds.Contains(e.Location))
            {
                p_ButtonScanFile_MouseEnter(sender, e);
            }
            else
            {
                p_ButtonScanFile_MouseLeave(sender, e);
            }
        }
    }
}
