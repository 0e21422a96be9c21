/*
 * Handles the scan and settings panels of the UI control. Each scan action sends a command to a
 * backend service through p_Communicator on a worker task. While that task runs, the UI thread
 * pumps messages with Application.DoEvents, and afterwards it updates the scan panel through
 * StartScanning or p_PanelScan.Stop. The folder scan reads back a status for each file, logs it,
 * sorts the files into buckets, and turns those into alerts and one summary toast; the full-system
 * and critical-area scans only confirm that the service launched the scan. Settings switches save
 * their state when their animation ends, and info buttons open a dialog that can launch a help
 * page. Every button shares the one p_TipInfo tip: MouseEnter places and shows it, MouseLeave
 * hides it, and MouseMove chooses between them by hit-testing the button bounds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using RensaRix.Shared;
using RensaRix.Shared.AV;
using SolnoTia.Backend;
using SolnoTia.Properties;

namespace SolnoTia.Frontend
{
    public partial class UI : VirtualUserControl
    {
        // SCAN PANEL

        #region Scan

        #region Scan Folder

        private void p_OptionScanFolder_MouseClick(object sender, EventArgs e)
        {
            // The whole handler sits in one try, so an exception from the dialog, the command or
            // the panel update is logged rather than escaping the click event.
            try
            {
                // The wait loop further down keeps execution inside this using block until the
                // worker task finishes. So fbd, whose SelectedPath the task reads for its
                // messages, is disposed only after the task is done with it.
                using (var fbd = new FolderBrowserDialog())
                {
                    fbd.Description = "Scan a Folder";
                    // MyComputer as the root lets the user browse every drive from the top of the
                    // tree.
                    fbd.RootFolder = Environment.SpecialFolder.MyComputer;
                    fbd.ShowNewFolderButton = false;
                    // Only OK continues; cancelling or closing the dialog leaves the scan panel
                    // and tip untouched.
                    if (fbd.ShowDialog(this).Equals(DialogResult.OK))
                    {
                        // A trailing backslash is appended, so a selection of C:\Data is sent to
                        // the service and shown in the panel as C:\Data\.
                        string path = fbd.SelectedPath + @"\";

                        // The Browse tip may still be showing from hovering the button that opened
                        // the dialog, so it is hidden before the panel switches to scanning.
                        if (p_TipInfo.Visible)
                        {
                            p_TipInfo.Visible = false;

                            Invalidate();
                        }

                        Global.LogEvent(GetType(), "Manually scanning folder: " + path + "...");

                        // After the three flags come label/value pairs for the panel rows: the
                        // chosen path, the current action, and a scan time that starts at 00:00.
                        StartScanning(false, true, true, "Path", path, "Action", "Manually scanning folder...", "Scan time", "00:00");

                        // The blocking .Result call runs on a pool thread. The UI thread stays in
                        // the DoEvents loop below, which keeps the window painting and responding
                        // while the service scans.
                        System.Threading.Tasks.Task task = System.Threading.Tasks.Task.Run(() =>
                        {
                            // .Result blocks this worker until the service answers. A null
                            // response means the command itself failed and leads to the generic
                            // failure toast at the end of the lambda.
                            Command response = p_Communicator.SendCommand(CommandIDs.ScanFolder, ResponseIDs.Standby_SuccessFail, path, 0).Result;

                            if (response != null)
                            {
                                // Info is JSON holding an overall status plus a list of
                                // path/status pairs, one pair per scanned file; Data is the list
                                // that gets walked below.
                                var res = Newtonsoft.Json.JsonConvert.DeserializeObject<ServiceResponse<AVM_Status_Code, List<KeyValuePair<string, AVM_Status_Code>>>>(response.Info);
                                var status = res.Status;

                                // Only Response1 counts as a finished scan. Any other response id
                                // skips the per-file handling and ends in the "Unable to scan"
                                // toast, with the overall status logged.
                                if (response.ResponseID.Equals(ResponseIDs.Response1))
                                {
                                    // Non-scanned, corrupted, skipped and password-protected files
                                    // are logged but go into no bucket, so they never change the
                                    // summary text or raise alerts.
                                    var goodFiles = new List<string>();
                                    var disinfectedFiles = new List<string>();
                                    var badFiles = new List<string>();
                                    var suspiciousFiles = new List<string>();
                                    var accessDeniedFiles = new List<string>();
                                    var cancelledFiles = new List<string>();

                                    // The log shows SelectedPath without the appended backslash,
                                    // while the service was given the path with it.
                                    Global.LogEvent(GetType(), string.Format("Scanned folder {0}. Status: {1}", fbd.SelectedPath, status));

                                    foreach (var r in res.Data)
                                    {
                                        Global.LogEvent(GetType(), string.Format("Scanned file {0}. Status: {1}", Path.GetFileName(r.Key), r.Value));

                                        // A status not listed here gets only the generic log line
                                        // written just above.
                                        switch (r.Value)
                                        {
                                            case AVM_Status_Code.Good_File:
                                                Global.LogEvent(GetType(), Path.GetFileName(r.Key) + " scanned successfully. This file contains no threats, and it is safe to use.");
                                                goodFiles.Add(r.Key);
                                                break;
                                            case AVM_Status_Code.File_Disinfected:
                                                Global.LogEvent(GetType(), Path.GetFileName(r.Key) + " scanned successfully. This file has been disinfected, and is now safe to use.");
                                                disinfectedFiles.Add(r.Key);
                                                break;
                                            case AVM_Status_Code.Bad_File:
                                                Global.LogEvent(GetType(), Path.GetFileName(r.Key) + " scanned successfully. This file is infected, we were unable to remove the threat.");
                                                badFiles.Add(r.Key);
                                                break;
                                            case AVM_Status_Code.Suspicious_File:
                                                Global.LogEvent(GetType(), Path.GetFileName(r.Key) + " scanned successfully. This file was flagged as suspicious, contact support for assistance.");
                                                suspiciousFiles.Add(r.Key);
                                                break;
                                            case AVM_Status_Code.Nonscanned_File:
                                                Global.LogEvent(GetType(), "Unable to scan " + Path.GetFileName(r.Key) + ", something went wrong. Re-install the application or contact support.");
                                                break;
                                            case AVM_Status_Code.Corrupted_File:
                                                Global.LogEvent(GetType(), "Unable to scan " + Path.GetFileName(r.Key) + ". It appears this file is corrupted, please try to scan the file again.");
                                                break;
                                            case AVM_Status_Code.Access_Denied_File:
                                                Global.LogEvent(GetType(), "Unable to scan " + Path.GetFileName(r.Key) + ". Access is denied: " + Path.GetDirectoryName(r.Key));
                                                accessDeniedFiles.Add(r.Key);
                                                break;
                                            case AVM_Status_Code.Operation_Cancelled:
                                                Global.LogEvent(GetType(), "Operation cancelled. " + Path.GetFileName(r.Key) + " has not been scanned.");
                                                cancelledFiles.Add(r.Key);
                                                break;
                                            case AVM_Status_Code.Skipped_File:
                                                Global.LogEvent(GetType(), "Unable to scan " + Path.GetFileName(r.Key) + ". This file was skipped due to your security settings.");
                                                break;
                                            case AVM_Status_Code.Password_Protected_File:
                                                Global.LogEvent(GetType(), "Unable to scan " + Path.GetFileName(r.Key) + ". It appears this file is password protected.");
                                                break;
                                        }
                                    }

                                    // The summary takes the first case that applies: access
                                    // denied, then cancelled, then threats, then clean. For
                                    // example, one denied file plus two bad files gives "Scan
                                    // complete, access is denied." and raises no per-file alerts.
                                    string notify = "Scan complete, ";

                                    if (accessDeniedFiles.Count > 0)
                                        notify += "access is denied.";
                                    else if (cancelledFiles.Count > 0)
                                        notify += "operation cancelled.";
                                    else if (disinfectedFiles.Count > 0 || badFiles.Count > 0 || suspiciousFiles.Count > 0)
                                    {
                                        // The threat count adds up three buckets. With 1
                                        // disinfected, 2 bad and 0 suspicious files in C:\Data,
                                        // the text reads "3 threats were found in Data:", the
                                        // folder name coming from Path.GetFileName on the path
                                        // without its trailing backslash.
                                        notify += string.Format("{0} threats were found in {1}:", disinfectedFiles.Count + badFiles.Count + suspiciousFiles.Count, Path.GetFileName(fbd.SelectedPath));

                                        // The good-file count is reported only inside the threat
                                        // branch; a clean scan mentions no counts.
                                        if (goodFiles.Count > 0)
                                            notify += string.Format("Good files: {0}{1}", goodFiles.Count, Environment.NewLine);

                                        if (disinfectedFiles.Count > 0)
                                        {
                                            notify += string.Format("Disinfected files: {0}{1}", disinfectedFiles.Count, Environment.NewLine);

                                            // Each disinfected file gets its own alert at
                                            // Antivirus severity; bad files below get High and
                                            // suspicious files Low. So a folder with many threats
                                            // adds one alert per file on top of the single toast.
                                            foreach (string file in disinfectedFiles)
                                                AddAlert("Antivirus", Path.GetFileName(file) + " scanned successfully. This file has been disinfected, and is now safe to use.", "https://support.example/support/solutions/articles/67000714353-getting-started-with-antivirus", AlertSeverity.Antivirus);
                                        }

                                        if (badFiles.Count > 0)
                                        {
                                            notify += string.Format("Bad files: {0}{1}", badFiles.Count, Environment.NewLine);

                                            foreach (string file in badFiles)
                                                AddAlert("Antivirus", Path.GetFileName(file) + " scanned successfully. This file is infected, we were unable to remove the threat.", "https://support.example/support/solutions/articles/67000714353-getting-started-with-antivirus", AlertSeverity.High);
                                        }

                                        if (suspiciousFiles.Count > 0)
                                        {
                                            notify += string.Format("Suspicious files: {0}{1}", suspiciousFiles.Count, Environment.NewLine);

                                            foreach (string file in suspiciousFiles)
                                                AddAlert("Antivirus", Path.GetFileName(file) + " scanned successfully. This file was flagged as suspicious, contact support for assistance.", "https://support.example/support/solutions/articles/67000714353-getting-started-with-antivirus", AlertSeverity.Low);
                                        }
                                    }
                                    else
                                        notify += "no threats were found in " + Path.GetFileName(fbd.SelectedPath) + ".";

                                    // The one toast goes out for every Response1 outcome, and the
                                    // return keeps control from falling through to the failure
                                    // messages below.
                                    ToastNotification("Antivirus", notify, string.Empty, string.Empty, "https://support.example/support/solutions/articles/67000714353-getting-started-with-antivirus", AlertSeverity.Antivirus);

                                    return;
                                }

                                // Reached when the service answered with a response id other than
                                // Response1; status is the overall code it returned.
                                Global.LogEvent(GetType(), string.Format("Unable to scan folder {0}. Status: {1}", fbd.SelectedPath, status));

                                ToastNotification("Antivirus", "Unable to scan " + fbd.SelectedPath + ", something went wrong. Re-install the application or contact support.", string.Empty, string.Empty, "https://support.example/support/solutions/articles/67000714353-getting-started-with-antivirus", AlertSeverity.Antivirus);

                                return;
                            }

                            // Reached only when SendCommand returned null, so no status is
                            // available to log.
                            Global.LogEvent(GetType(), "ScanFolder command failed, something went wrong");

                            ToastNotification("Antivirus", "Unable to scan " + fbd.SelectedPath + ", something went wrong. Re-install the application or contact support.", string.Empty, string.Empty, "https://support.example/support/solutions/articles/67000714353-getting-started-with-antivirus", AlertSeverity.Antivirus);
                        });

                        // Spinning on IsCompleted with DoEvents, instead of blocking on the task,
                        // lets paint and input messages keep flowing on the UI thread until the
                        // worker ends, whether it ran to completion or faulted.
                        while (!task.IsCompleted)
                            Application.DoEvents();

                        // The panel is stopped once the task ends, whatever the outcome, so it
                        // leaves the scanning state after success and failure toasts alike.
                        p_PanelScan.Stop();
                    }
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        private void p_ButtonScanFolder_MouseClick(object sender, EventArgs e)
        {
            try
            {
                // The button reuses the option's handler and passes this as sender; that handler
                // never reads sender, so both clicks behave the same.
                p_OptionScanFolder_MouseClick(this, e);
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        private void p_ButtonScanFolder_MouseEnter(object sender, EventArgs e)
        {
            try
            {
                // The tip is only set up when hidden, so the repeated calls from MouseMove don't
                // re-place it or request a repaint on every mouse movement.
                if (!p_TipInfo.Visible)
                {
                    p_TipInfo.BringToFront();

                    // Each button has its own fixed bounds in this control's coordinates; Browse
                    // uses x 426, y 332, 90 by 36. All buttons share the one tip, so these numbers
                    // are the only thing that ties it to this button.
                    p_TipInfo.SetBounds(426, 332, 90, 36);
                    p_TipInfo.Text = "Browse";

                    // With ShowInfoTips off the tip stays hidden, and every later enter or move
                    // repeats this setup without showing anything.
                    p_TipInfo.Visible = Settings.Default.ShowInfoTips;

                    // Changing the tip's visibility is followed by a repaint request for the whole
                    // control.
                    Invalidate();
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        private void p_ButtonScanFolder_MouseLeave(object sender, EventArgs e)
        {
            try
            {
                // Leave does nothing when the tip is already hidden, which spares a repaint on
                // each move outside the button.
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

        private void p_ButtonScanFolder_MouseMove(object sender, MouseEventArgs e)
        {
            // Bounds is in the parent's client coordinates while e.Location is relative to
            // whichever control raised the event, so the hit test depends on where this handler is
            // attached.
            if (p_ButtonScanFolder.Bounds.Contains(e.Location))
                p_ButtonScanFolder_MouseEnter(sender, e);
            else
                p_ButtonScanFolder_MouseLeave(sender, e);
        }

        #endregion Scan Folder

        #region Scan File System

        private void p_OptionScanFileSystem_MouseClick(object sender, EventArgs e)
        {
            // success is declared outside the task so the lambda can set it and the UI thread can
            // read it once the wait loop ends.
            bool success;

            try
            {
                success = false;

                // p_DialogText is cleared first, so after the task it holds text only if this
                // attempt failed, and that text includes the status when one came back.
                p_DialogText = string.Empty;

                System.Threading.Tasks.Task task = System.Threading.Tasks.Task.Run(() =>
                {
                    string info = "";

                    // No path is needed for a full scan, so info is sent empty.
                    Command response = p_Communicator.SendCommand(CommandIDs.FullSystemScan, ResponseIDs.Standby_SuccessFail, info, 100).Result;

                    if (response != null)
                    {
                        // The payload's Data is a plain string here and is not used; only Status
                        // decides the outcome.
                        var status = Newtonsoft.Json.JsonConvert.DeserializeObject<ServiceResponse<AVM_Status_Code, string>>(response.Info).Status;

                        // Success needs both Response1 and System_Scan_Launched. Response1 with
                        // any other status, or any other response id, records the failure with
                        // that status.
                        if (response.ResponseID.Equals(ResponseIDs.Response1))
                        {
                            if (status.Equals(AVM_Status_Code.System_Scan_Launched))
                            {
                                Global.LogEvent(GetType(), string.Format("Started scanning file system successfully: {0}", status));

                                success = true;
                            }
                            else
                            {
                                Global.LogEvent(GetType(), string.Format("Unable to start scanning file system: {0}", status));

                                p_DialogText = string.Format("Scanning file system failed: {0}. Please try again later or contact support.", status);
                            }
                        }
                        else
                        {
                            Global.LogEvent(GetType(), string.Format("Unable to start scanning file system: {0}", status));

                            p_DialogText = string.Format("Scanning file system failed: {0}. Please try again later or contact support.", status);
                        }
                    }
                    else
                    {
                        Global.LogEvent(GetType(), "FullSystemScan command failed, something went wrong");

                        p_DialogText = "Scanning file system failed, unknowwn error. Please try again later or contact support.";
                    }
                });

                // The same DoEvents wait as the folder scan keeps the window live while the
                // service confirms the launch.
                while (!task.IsCompleted)
                    Application.DoEvents();

                // The panel starts only after the service confirms the launch, with rows for files
                // scanned, scan rate and scan time. This handler never stops the panel, because
                // the command only launches a scan that carries on in the service.
                if (success)
                    StartScanning(true, true, false, "Scanned files", "0 / Calculating...", "Scan rate", "0 Item(s) / sec", "Scan time", "00:00");
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        private void p_ButtonScanFileSystem_MouseClick(object sender, EventArgs e)
        {
            try
            {
                p_OptionScanFileSystem_MouseClick(this, e);
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        private void p_ButtonScanFileSystem_MouseEnter(object sender, EventArgs e)
        {
            try
            {
                if (!p_TipInfo.Visible)
                {
                    p_TipInfo.BringToFront();

                    p_TipInfo.SetBounds(414, 422, 102, 36);
                    p_TipInfo.Text = "Scan now";

                    p_TipInfo.Visible = Settings.Default.ShowInfoTips;

                    Invalidate();
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        private void p_ButtonScanFileSystem_MouseLeave(object sender, EventArgs e)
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

        private void p_ButtonScanFileSystem_MouseMove(object sender, MouseEventArgs e)
        {
            if (p_ButtonScanFileSystem.Bounds.Contains(e.Location))
                p_ButtonScanFileSystem_MouseEnter(sender, e);
            else
                p_ButtonScanFileSystem_MouseLeave(sender, e);
        }

        #endregion Scan File System

        #region Scan Critical Areas

        private void p_OptionScanCriticalAreas_MouseClick(object sender, EventArgs e)
        {
            bool success;

            try
            {
                // success and p_DialogText are reset on every click, so a failure message from an
                // earlier attempt cannot carry over.
                success = false;

                p_DialogText = string.Empty;

                System.Threading.Tasks.Task task = System.Threading.Tasks.Task.Run(() =>
                {
                    // Critical areas need no target path, so info is sent empty.
                    string info = "";

                    Command response = p_Communicator.SendCommand(CommandIDs.ScanCriticalArea, ResponseIDs.Standby_SuccessFail, info, 100).Result;

                    if (response != null)
                    {
                        var status = Newtonsoft.Json.JsonConvert.DeserializeObject<ServiceResponse<AVM_Status_Code, string>>(response.Info).Status;

                        // Both Critical_Areas_Scan_Launched and
                        // Critical_Areas_Scan_Already_Launched count as success, so clicking while
                        // a critical-area scan is already running opens the panel instead of
                        // reporting an error.
                        if (response.ResponseID.Equals(ResponseIDs.Response1))
                        {
                            if (status.Equals(AVM_Status_Code.Critical_Areas_Scan_Launched))
                            {
                                Global.LogEvent(GetType(), string.Format("Launched critical areas scan successfully: {0}", status));

                                success = true;
                            }
                            else if (status.Equals(AVM_Status_Code.Critical_Areas_Scan_Already_Launched))
                            {
                                Global.LogEvent(GetType(), string.Format("Critical areas scan already launched: {0}", status));

                                success = true;
                            }
                            else
                            {
                                Global.LogEvent(GetType(), string.Format("Unable to launch critical areas scan: {0}", status));

                                p_DialogText = string.Format("Scanning critical areas failed: {0}. Please try again later or contact support.", status);
                            }
                        }
                        else
                        {
                            Global.LogEvent(GetType(), string.Format("Unable to launch critical areas scan: {0}", status));

                            p_DialogText = string.Format("Scanning critical areas failed: {0}. Please try again later or contact support.", status);
                        }
                    }
                    else
                    {
                        Global.LogEvent(GetType(), "ScanCriticalArea command failed, something went wrong");

                        p_DialogText = "Scanning critical areas failed, unknown error. Please try again later or contact support.";
                    }
                });

                // This waits for the launch reply only, not for the scan to finish.
                while (!task.IsCompleted)
                    Application.DoEvents();

                // The panel opens at step 1 of 3 with the boot-sector action; later steps are not
                // driven by this handler.
                if (success)
                    StartScanning(false, true, true, "Step", "1 / 3", "Action", "Scanning boot sectors...", "Scan time", "00:00");
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        private void p_ButtonScanCriticalAreas_MouseClick(object sender, EventArgs e)
        {
            try
            {
                p_OptionScanCriticalAreas_MouseClick(this, e);
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        private void p_ButtonScanCriticalAreas_MouseEnter(object sender, EventArgs e)
        {
            try
            {
                if (!p_TipInfo.Visible)
                {
                    p_TipInfo.BringToFront();

                    // The bounds differ from the full-system button only in y (512 versus 422),
                    // which puts the shared "Scan now" tip against this button.
                    p_TipInfo.SetBounds(414, 512, 102, 36);
                    p_TipInfo.Text = "Scan now";

                    p_TipInfo.Visible = Settings.Default.ShowInfoTips;

                    Invalidate();
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        private void p_ButtonScanCriticalAreas_MouseLeave(object sender, EventArgs e)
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

        private void p_ButtonScanCriticalAreas_MouseMove(object sender, MouseEventArgs e)
        {
            if (p_ButtonScanCriticalAreas.Bounds.Contains(e.Location))
                p_ButtonScanCriticalAreas_MouseEnter(sender, e);
            else
                p_ButtonScanCriticalAreas_MouseLeave(sender, e);
        }

        #endregion

        #endregion Scan

        // SETTINGS PANEL

        #region Settings

        #region Cloud Protection

        private void p_OptionCloudProtection_AnimationEnded(object sender, EventArgs e)
        {
            // Saving is tied to the end of the switch animation, not to the click, so it runs
            // after the switch has settled on its new state; the 0 argument is passed as is.
            SaveCurrentSettings(0);
        }

        private void p_OptionCloudProtection_MouseClick(object sender, EventArgs e)
        {
            try
            {
                // Toggle only starts the switch animation; the setting is saved later by the
                // AnimationEnded handler.
                p_OptionCloudProtection.Toggle();
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        /// <summary>
        /// async void means nothing awaits this handler, so the try inside it is the only place
        /// where a failure from the dialog or from Process.Start gets logged.
        /// </summary>
        private async void p_ButtonCloudProtection_MouseClick(object sender, EventArgs e)
        {
            try
            {
                // The awaited value is the number of the button the user chose. Any result other
                // than 1 or 2 falls through the switch and does nothing.
                int result = await p_MainDialog.Show("Protection against cloud and web-based attacks in addition to protecting your local files.", "Cloud Protection", IconTypes.Information, "OK", "Visit our website", string.Empty, true, true, false, 0, 1, 0);

                switch (result)
                {
                    case 1: // OK

                        break;
                    case 2: // Visit our website
                        // The help article opens through the shell, and any exception from
                        // starting it is caught and logged below.
                        Process.Start("https://support.example/support/solutions/articles/67000714095-how-to-use-cloud-protection");

                        break;
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        private void p_ButtonCloudProtection_MouseEnter(object sender, EventArgs e)
        {
            try
            {
                if (!p_TipInfo.Visible)
                {
                    p_TipInfo.BringToFront();

                    p_TipInfo.SetBounds(416, 242, 100, 36);
                    p_TipInfo.Text = "More info";

                    p_TipInfo.Visible = Settings.Default.ShowInfoTips;

                    Invalidate();
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        private void p_ButtonCloudProtection_MouseLeave(object sender, EventArgs e)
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

        private void p_ButtonCloudProtection_MouseMove(object sender, MouseEventArgs e)
        {
            if (p_ButtonCloudProtection.Bounds.Contains(e.Location))
                p_ButtonCloudProtection_MouseEnter(sender, e);
            else
                p_ButtonCloudProtection_MouseLeave(sender, e);
        }

        #endregion Cloud Protection

        #region Continuous Protection

        private void p_OptionContinuousProtection_AnimationEnded(object sender, EventArgs e)
        {
            // The switch's Checked value is read after the animation, so it already holds the
            // post-toggle state when copied into the local settings.
            Settings.Default.ContinuousProtection = p_OptionContinuousProtection.Checked;

            // This switch is persisted through SaveLocalSettings, while cloud protection uses
            // SaveCurrentSettings(0).
            SaveLocalSettings();
        }

        private void p_OptionContinuousProtection_MouseClick(object sender, EventArgs e)
        {
            try
            {
                // As with cloud protection, the click only starts the toggle animation and the
                // save happens when it ends.
                p_OptionContinuousProtection.Toggle();
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        private async void p_ButtonContinuousProtection_MouseClick(object sender, EventArgs e)
        {
            try
            {
                // The dialog returns the number of the button pressed; 1 and 2 are handled below,
                // and any other value leaves things as they are.
                int result = await p_MainDialog.Show("Turning this option on prevents malware from infecting the machine on shutdown, even after disabling the Antivirus.", "Continuous Protection", IconTypes.Information, "OK", "Visit our website", string.Empty, true, true, false, 0, 1, 0);

                switch (result)
                {
                    case 1: // OK

                        break;
                    case 2: // Visit our website
                        // This help link opens through the shell, and a failure to launch it is
                        // logged by the catch below.
                        Process.Start("https://helpdesk.example/support/solutions/articles/67000717799-using-continuous-protection");

                        break;
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        private void p_ButtonContinuousProtection_MouseEnter(object sender, EventArgs e)
        {
            try
            {
                if (!p_TipInfo.Visible)
                {
                    p_TipInfo.BringToFront();

                    p_TipInfo.SetBounds(416, 332, 100, 36);
                    p_TipInfo.Text = "More info";

                    p_TipInfo.Visible = Settings.Default.ShowInfoTips;

                    Invalidate();
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        private void p_ButtonContinuousProtection_MouseLeave(object sender, EventArgs e)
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

        private void p_ButtonContinuousProtection_MouseMove(object sender, MouseEventArgs e)
        {
            if (p_ButtonContinuousProtection.Bounds.Contains(e.Location))
                p_ButtonContinuousProtection_MouseEnter(sender, e);
            else
                p_ButtonContinuousProtection_MouseLeave(sender, e);
        }

        #endregion Continuous Protection

        #region Protection Tier

        /// <summary>
        /// The protection tier is not a switch. Clicking it changes which settings view is shown.
        /// </summary>
        private void p_OptionProtectionTier_MouseClick(object sender, EventArgs e)
        {
            try
            {
                // The account, alerts and VPN views are all hidden before the antivirus settings
                // are shown, so only one settings view is left open; what each flag does is
                // decided inside those methods.
                ShowAccountInfo(false, false, false, false);
                ShowAlertsPanel(false, false, false, false);
                ShowVPNSettings(false, false, false, false, false, false, false);
                ShowAntivirusSettings(false, true, true, false);

                // One repaint request is made after all four views have been updated.
                Invalidate();
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        private void p_ButtonProtectionTier_MouseClick(object sender, EventArgs e)
        {
            try
            {
                // The button forwards to the option's handler, so both open the same antivirus
                // settings view.
                p_OptionProtectionTier_MouseClick(this, e);
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        private void p_ButtonProtectionTier_MouseEnter(object sender, EventArgs e)
        {
            try
            {
                if (!p_TipInfo.Visible)
                {
                    p_TipInfo.BringToFront();

                    // "Expand" uses the same 90-pixel width as Browse but sits at y 422.
                    p_TipInfo.SetBounds(426, 422, 90, 36);
                    p_TipInfo.Text = "Expand";

                    p_TipInfo.Visible = Settings.Default.ShowInfoTips;

                    Invalidate();
                }
            }
            catch (System.Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        private void p_ButtonProtectionTier_MouseLeave(object sender, EventArgs e)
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

        private void p_ButtonProtectionTier_MouseMove(object sender, MouseEventArgs e)
        {
            if (p_ButtonProtectionTier.Bounds.Contains(e.Location))
                p_ButtonProtectionTier_MouseEnter(sender, e);
            else
                p_ButtonProtectionTier_MouseLeave(sender, e);
        }

        /// <summary>
        /// This info button only opens a dialog and changes no setting.
        /// </summary>
        private async void p_ButtonProtectionTierInfo_MouseClick(object sender, EventArgs e)
        {
            try
            {
                // As with the other info dialogs, 1 and 2 are the only results acted on.
                int result = await p_MainDialog.Show("Adjust the level of antivirus protection to optimize for security or performance.", "Protection Tier", IconTypes.Information, "OK", "Visit our website", string.Empty, true, true, false, 0, 1, 0);

                switch (result)
                {
                    case 1: // OK

                        break;
                    case 2: // Visit our website
                        Process.Start("https://support.example/support/solutions/articles/67000714096-changing-your-protection-level-tier");

                        break;
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        private void p_ButtonProtectionTierInfo_MouseEnter(object sender, EventArgs e)
        {
            try
            {
                if (!p_TipInfo.Visible)
                {
                    p_TipInfo.BringToFront();

                    // This tip sits at x 438, y 112, away from the column near x 414 to 426 that
                    // the other buttons use.
                    p_TipInfo.SetBounds(438, 112, 100, 36);
                    p_TipInfo.Text = "More info";

                    p_TipInfo.Visible = Settings.Default.ShowInfoTips;

                    Invalidate();
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex);
            }
        }

        private void p_ButtonProtectionTierInfo_MouseLeave(object sender, EventArgs e)
        {
            try
            {
                // Like the other leave handlers, this hides the shared tip only when it is
                // visible, so other buttons' tips are unaffected once they are already hidden.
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

        #endregion Protection Tier

        #endregion Settings
    }
}
