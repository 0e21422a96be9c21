using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.WindowsAPICodePack.Taskbar;
using Newtonsoft.Json;
using RensaRix.Shared;
using RensaRix.Shared.AV;
using SolnoTia.Backend;
using SolnoTia.Properties;
using Timer = System.Windows.Forms.Timer;

namespace SolnoTia.Frontend
{
    public partial class UI : VirtualUserControl
    {
        #region Event Handlers

        #region Main Screen

        #region Landing

        #region Antivirus
        /// <summary>
        /// Event raised when the cursor moves over the Protection Tier info button.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event arguments.</param>
        private void p_ButtonProtectionTierInfo_MouseMove(object sender, MouseEventArgs e)
        {
            // Every mouse move is routed to the enter or leave handler so the tip follows the
            // cursor. Both handlers check p_TipInfo.Visible, so repeated calls do no extra work.
            if (p_ButtonProtectionTierInfo.Bounds.Contains(e.Location)) p_ButtonProtectionTierInfo_MouseEnter(sender, e);
            else p_ButtonProtectionTierInfo_MouseLeave(sender, e);
        }

        #region Protection Tier Canvas

        /// <summary>
        /// Event raised when the user clicks the Light Protection Tier option button.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event arguments.</param>
        private void p_OptionLight_MouseClick(object sender, EventArgs e)
        {
            try
            {
                // All three options are set explicitly on every click so that exactly one is
                // checked and shadowed. The other two handlers follow the same pattern and must be
                // kept in step with this one.
                p_OptionLight.Checked = true;
                p_OptionLight.DropShadow = true;
                p_OptionBalanced.Checked = false;
                p_OptionBalanced.DropShadow = false;
                p_OptionFull.Checked = false;
                p_OptionFull.DropShadow = false;
                // The visual selection is applied before the tier change. If ChangeProtectionTier
                // throws, the option still shows as selected, and the exception is logged by the
                // catch.
                ChangeProtectionTier(AntivirusProtectionTier.Light);
                Invalidate();
            }
            catch (Exception ex) { Global.LogEvent(GetType(), ex, false, true, true, "p_OptionLight_MouseClick"); }
        }

        /// <summary>
        /// Event raised when the user clicks the Balanced Protection Tier option button.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event arguments.</param>
        private void p_OptionBalanced_MouseClick(object sender, EventArgs e)
        {
            try
            {
                p_OptionLight.Checked = false;
                p_OptionLight.DropShadow = false;
                p_OptionBalanced.Checked = true;
                p_OptionBalanced.DropShadow = true;
                p_OptionFull.Checked = false;
                p_OptionFull.DropShadow = false;
                ChangeProtectionTier(AntivirusProtectionTier.Balanced);
                Invalidate();
            }
            catch (Exception ex) { Global.LogEvent(GetType(), ex, false, true, true, "p_OptionBalanced_MouseClick"); }
        }

        /// <summary>
        /// Event raised when the user clicks the Full Protection Tier option button.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event arguments.</param>
        private void p_OptionFull_MouseClick(object sender, EventArgs e)
        {
            try
            {
                p_OptionLight.Checked = false;
                p_OptionLight.DropShadow = false;
                p_OptionBalanced.Checked = false;
                p_OptionBalanced.DropShadow = false;
                p_OptionFull.Checked = true;
                p_OptionFull.DropShadow = true;
                ChangeProtectionTier(AntivirusProtectionTier.Full);
                Invalidate();
            }
            catch (Exception ex) { Global.LogEvent(GetType(), ex, false, true, true, "p_OptionFull_MouseClick"); }
        }
        #endregion

        #region Exclusion Canvas
        /// <summary>
        /// Event raised when the user clicks the Exclusion Canvas (opens the Settings > Antivirus > Exclusions).
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event arguments.</param>
        private void p_OptionExclusions_MouseClick(object sender, EventArgs e)
        {
            try
            {
                // The other settings panels are hidden before the antivirus settings panel is
                // shown, so only one panel is visible at a time.
                ShowAccountInfo(false, false, false, false);
                ShowAlertsPanel(false, false, false, false);
                ShowVPNSettings(false, false, false, false, false, false, false);
                ShowAntivirusSettings(false, true, false, true);
                Invalidate();
            }
            catch (Exception ex) { Global.LogEvent(GetType(), ex, false, true, true, "p_OptionExclusions_MouseClick"); }
        }

        /// <summary>
        /// Event raised when the user clicks the View Exclusions button.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event arguments.</param>
        private void p_ButtonExclusions_MouseClick(object sender, EventArgs e)
        {
            try
            {
                // Forwards to the canvas click handler so that the button and the canvas open the
                // same view.
                p_OptionExclusions_MouseClick(this, e);
            }
            catch (Exception ex) { Global.LogEvent(GetType(), ex, false, true, true, "p_ButtonExclusions_MouseClick"); }
        }

        /// <summary>
        /// Event raised when the cursor enters the bounds of the 'View Exclusions' button.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event arguments.</param>
        private void p_ButtonExclusions_MouseEnter(object sender, EventArgs e)
        {
            try
            {
                // The guard stops repeated MouseMove calls from repositioning and repainting the
                // tip. When ShowInfoTips is off, Visible stays false and this block runs again on
                // every move without showing anything.
                if (!p_TipInfo.Visible)
                {
                    p_TipInfo.BringToFront();
                    // Fixed client coordinates place the tip next to the "View Exclusions" button.
                    // They must be updated if that button is moved.
                    p_TipInfo.SetBounds(426, 512, 90, 36);
                    p_TipInfo.Text = "Expand";
                    p_TipInfo.Visible = Settings.Default.ShowInfoTips;
                    Invalidate();
                }
            }
            catch (Exception ex) { Global.LogEvent(GetType(), ex, false, true, true, "p_ButtonExclusions_MouseEnter"); }
        }

        /// <summary>
        /// Event raised when the cursor leaves the bounds of the 'View Exclusions' button.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event arguments.</param>
        private void p_ButtonExclusions_MouseLeave(object sender, EventArgs e)
        {
            try
            {
                // The tip is hidden only if it is showing, which avoids a repaint on every move
                // outside the button.
                if (p_TipInfo.Visible)
                {
                    p_TipInfo.Visible = false;
                    Invalidate();
                }
            }
            catch (Exception ex) { Global.LogEvent(GetType(), ex, false, true, true, "p_ButtonExclusions_MouseLeave"); }
        }

        /// <summary>
        /// Event raised when the cursor moves over the 'View Exclusions' button.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event arguments.</param>
        private void p_ButtonExclusions_MouseMove(object sender, MouseEventArgs e)
        {
            if (p_ButtonExclusions.Bounds.Contains(e.Location)) p_ButtonExclusions_MouseEnter(sender, e);
            else p_ButtonExclusions_MouseLeave(sender, e);
        }

        /// <summary>
        /// Event raised when the user clicks the 'More info' button on the Exclusion canvas.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event arguments.</param>
        private async void p_ButtonExclusionsInfo_MouseClick(object sender, EventArgs e)
        {
            try
            {
                var result = await p_MainDialog.Show("Files and folders added to this list will be excluded and ignored by the antivirus.", "Exclusions", IconTypes.Information, "OK", "Visit our website", string.Empty, true, true, false, 0, 1, 0);
                // A result of 2 opens the support article in the default browser. Any other result
                // just closes the dialog.
                if (result.Equals(2)) Process.Start("https://support.vendor.example/support/solutions/articles/67000714091-how-to-exclude-specific-files-or-folders");
            }
            catch (Exception ex) { Global.LogEvent(GetType(), ex, false, true, true, "p_ButtonExclusionsInfo_MouseClick"); }
        }

        /// <summary>
        /// Event raised when the cursor enters the bounds of the Exclusion canvas 'More info' button.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event arguments.</param>
        private void p_ButtonExclusionsInfo_MouseEnter(object sender, EventArgs e)
        {
            try
            {
                if (!p_TipInfo.Visible)
                {
                    p_TipInfo.BringToFront();
                    // Fixed coordinates place the tip next to the "More info" button. They must be
                    // updated if that button is moved.
                    p_TipInfo.SetBounds(438, 112, 100, 36);
                    p_TipInfo.Text = "More info";
                    p_TipInfo.Visible = Settings.Default.ShowInfoTips;
                    Invalidate();
                }
            }
            catch (Exception ex) { Global.LogEvent(GetType(), ex, false, true, true, "p_ButtonExclusionsInfo_MouseEnter"); }
        }

        /// <summary>
        /// Event raised when the cursor leaves the bounds of the Exclusion canvas 'More info' button.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event arguments.</param>
        private void p_ButtonExclusionsInfo_MouseLeave(object sender, EventArgs e)
        {
            try
            {
                if (p_TipInfo.Visible)
                {
                    p_TipInfo.Visible = false;
                    Invalidate();
                }
            }
            catch (Exception ex) { Global.LogEvent(GetType(), ex, false, true, true, "p_ButtonExclusionsInfo_MouseLeave"); }
        }

        /// <summary>
        /// Event raised when the cursor moves over the Exclusion canvas 'More info' button.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event arguments.</param>
        private void p_ButtonExclusionsInfo_MouseMove(object sender, MouseEventArgs e)
        {
            if (p_ButtonExclusionsInfo.Bounds.Contains(e.Location)) p_ButtonExclusionsInfo_MouseEnter(sender, e);
            else p_ButtonExclusionsInfo_MouseLeave(sender, e);
        }
        #endregion

        /// <summary>
        /// Event raised when the user selects a different file/folder in the exclusion item list.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event arguments.</param>
        private void p_ListExclusions_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Remove is available only while at least one row is selected. This keeps the
                // remove handler from running with an empty selection.
                p_ButtonRemoveFileFolder.Enabled = p_ListExclusions.SelectedItems.Count > 0;
            }
            catch (Exception ex) { Global.LogEvent(GetType(), ex, false, true, true, "p_ListExclusions_SelectedIndexChanged"); }
        }

        /// <summary>
        /// Event raised when the user clicks the 'Add file' button.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event arguments.</param>
        private async void p_ButtonAddFile_MouseClick(object sender, EventArgs e)
        {
            try
            {
                var exists = false;
                // p_DialogText is a shared field that the worker writes any failure into. It is
                // cleared first so that a message left over from an earlier action is never shown
                // for this one.
                p_DialogText = string.Empty;
                using (var ofd = new OpenFileDialog())
                {
                    ofd.AddExtension = true;
                    ofd.AutoUpgradeEnabled = true;
                    ofd.CheckFileExists = true;
                    ofd.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyComputer);
                    ofd.Multiselect = false;
                    ofd.Title = "Add File";
                    ofd.Filter = "All Files (*.*)|*.*";
                    if (ofd.ShowDialog(this).Equals(DialogResult.OK))
                    {
                        // The full path chosen in the dialog is used for the duplicate check, the
                        // service request and the list row.
                        var selectedFile = ofd.FileName;
                        foreach (ListViewItem item in p_ListExclusions.Items)
                        {
                            // The full path is rebuilt from the parent-folder column plus the name
                            // column and compared case-insensitively. A row "a.exe" under
                            // "C:\Tools" becomes "c:\tools\a.exe" and matches a selection of
                            // "C:\TOOLS\A.EXE".
                            if (Path.Combine(item.SubItems[1].Text, item.Text).ToLower().Equals(selectedFile.ToLower()))
                            {
                                exists = true;
                                break;
                            }
                        }
                        if (exists)
                        {
                            _ = await p_MainDialog.Show($"File '{Path.GetFileName(selectedFile)}' already found, please try again.", "Add File", IconTypes.Information, "OK", string.Empty, string.Empty, true, true, false, 0, 1, 0);
                        }
                        else
                        {
                            // The service call runs on a worker so its blocking .Result does not
                            // freeze the window. The DoEvents loop below keeps pumping messages
                            // until the worker finishes, so the handler does not continue until
                            // the outcome is known.
                            var task = Task.Run(() =>
                            {
                                var addResponse = p_Communicator.SendCommand(CommandIDs.AddExclusion, ResponseIDs.Standby_SuccessFail, selectedFile, 100).Result;
                                // A null response means the command got no usable reply. It is
                                // logged without an exception object, and a generic message is
                                // shown instead of a status code.
                                if (addResponse != null)
                                {
                                    // Info is deserialized before ResponseID is checked, so the
                                    // status code is available for the error text in both failure
                                    // branches, not only on the Response1 path.
                                    var code = JsonConvert.DeserializeObject<ServiceResponse<AVM_Status_Code, string>>(addResponse.Info).Status;
                                    // Only Response1 with Exclusion_Add_Success adds the row. Any
                                    // other response ID or status leaves the list unchanged and
                                    // puts the code into the message for the user.
                                    if (addResponse.ResponseID.Equals(ResponseIDs.Response1))
                                    {
                                        if (code == AVM_Status_Code.Exclusion_Add_Success)
                                        {
                                            // The icon must be added before the item so that
                                            // Images.Count - 1 is the index of this icon. For
                                            // example, with 4 images already present, the new icon
                                            // lands at index 4 and the row uses ImageIndex 4.
                                            Invoke(new Action(() =>
                                            {
                                                p_ImageListExclusions.Images.Add(Icon.ExtractAssociatedIcon(selectedFile));
                                                var itemAdd = new ListViewItem(Path.GetFileName(selectedFile));
                                                itemAdd.SubItems.Add(Path.GetDirectoryName(selectedFile));
                                                itemAdd.ImageIndex = p_ImageListExclusions.Images.Count - 1;
                                                p_ListExclusions.Items.Add(itemAdd);
                                            }));
                                        }
                                        else p_DialogText = $"Unable to exclude {Path.GetFileName(selectedFile)}: {code}. Please try again later or contact support.";
                                    }
                                    else p_DialogText = $"Unable to exclude {Path.GetFileName(selectedFile)}: {code}. Please try again later or contact support.";
                                }
                                else
                                {
                                    Global.LogEvent(GetType(), "AddExclusion command failed, something went wrong", false, false, false, "p_ButtonAddFile_MouseClick", false);
                                    p_DialogText = $"Unable to exclude {Path.GetFileName(selectedFile)}, something went wrong. Please try again later or contact support.";
                                }
                            });
                            while (!task.IsCompleted) Application.DoEvents();
                            // The message is shown only after the worker has finished and only if
                            // it recorded a failure. A successful add shows no dialog.
                            if (!string.IsNullOrEmpty(p_DialogText))
                            {
                                _ = await p_MainDialog.Show(p_DialogText, "Add File", IconTypes.Antivirus, "OK", string.Empty, string.Empty, true, true, false, 1, 1, 0);
                            }
                            // Cleared again so the next add, add-folder or remove action starts
                            // with no pending message.
                            p_DialogText = string.Empty;
                        }
                    }
                }
            }
            catch (Exception ex) { Global.LogEvent(GetType(), ex, false, true, true, "p_ButtonAddFile_MouseClick"); }
        }

        /// <summary>
        /// Event raised when the user clicks the 'Add folder' button.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event arguments.</param>
        private async void p_ButtonAddFolder_MouseClick(object sender, EventArgs e)
        {
            try
            {
                var exists = false;
                p_DialogText = string.Empty;
                using (var fbd = new FolderBrowserDialog())
                {
                    fbd.Description = "Add Folder";
                    fbd.RootFolder = Environment.SpecialFolder.MyComputer;
                    fbd.ShowNewFolderButton = false;
                    if (fbd.ShowDialog(this).Equals(DialogResult.OK))
                    {
                        var selectedFolder = fbd.SelectedPath;
                        foreach (ListViewItem item in p_ListExclusions.Items)
                        {
                            // The same rebuild as for files. A row "Logs" under "D:\Data" becomes
                            // "d:\data\logs" and matches a selection of "D:\Data\Logs".
                            if (Path.Combine(item.SubItems[1].Text, item.Text).ToLower().Equals(selectedFolder.ToLower()))
                            {
                                exists = true;
                                break;
                            }
                        }
                        if (exists)
                        {
                            _ = await p_MainDialog.Show($"Folder '{selectedFolder}' already found, please try again.", "Add Folder", IconTypes.Information, "OK", string.Empty, string.Empty, true, true, false, 0, 1, 0);
                        }
                        else
                        {
                            var task = Task.Run(() =>
                            {
                                var addResponse = p_Communicator.SendCommand(CommandIDs.AddExclusion, ResponseIDs.Standby_SuccessFail, selectedFolder, 100).Result;
                                if (addResponse != null)
                                {
                                    var code = JsonConvert.DeserializeObject<ServiceResponse<AVM_Status_Code, string>>(addResponse.Info).Status;
                                    if (addResponse.ResponseID.Equals(ResponseIDs.Response1))
                                    {
                                        if (code == AVM_Status_Code.Exclusion_Add_Success)
                                        {
                                            var pathName = selectedFolder;
                                            var pathParent = string.Empty;
                                            var di = new DirectoryInfo(selectedFolder);
                                            // Paths of three characters or fewer are drive roots
                                            // such as "C:\". DirectoryInfo.Parent is null for a
                                            // root, so the full path is kept as the name with an
                                            // empty parent. "C:\" gives name "C:\" and parent "";
                                            // "D:\Data\Logs" gives name "Logs" and parent
                                            // "D:\Data".
                                            if (selectedFolder.Length > 3)
                                            {
                                                pathName = di.Name;
                                                pathParent = di.Parent.FullName;
                                            }
                                            // Every folder row uses the same Directory resource
                                            // image. A new copy is still appended each time, so
                                            // the Count - 1 index rule matches the file case.
                                            Invoke(new Action(() =>
                                            {
                                                p_ImageListExclusions.Images.Add(Resources.Directory);
                                                var itemAdd = new ListViewItem(pathName);
                                                itemAdd.SubItems.Add(pathParent);
                                                itemAdd.ImageIndex = p_ImageListExclusions.Images.Count - 1;
                                                p_ListExclusions.Items.Add(itemAdd);
                                            }));
                                        }
                                        else p_DialogText = $"Unable to exclude {Path.GetDirectoryName(selectedFolder)}: {code}. Please try again later or contact support.";
                                    }
                                    else p_DialogText = $"Unable to exclude {Path.GetDirectoryName(selectedFolder)}: {code}. Please try again later or contact support.";
                                }
                                else
                                {
                                    Global.LogEvent(GetType(), "AddExclusion command failed, something went wrong", false, false, false, "p_ButtonAddFolder_MouseClick", false);
                                    p_DialogText = $"Unable to exclude {Path.GetDirectoryName(selectedFolder)}, something went wrong. Please try again later or contact support.";
                                }
                            });
                            while (!task.IsCompleted) Application.DoEvents();
                            if (!string.IsNullOrEmpty(p_DialogText))
                            {
                                _ = await p_MainDialog.Show(p_DialogText, "Add Folder", IconTypes.Antivirus, "OK", string.Empty, string.Empty, true, true, false, 1, 1, 0);
                            }
                            p_DialogText = string.Empty;
                        }
                    }
                }
            }
            catch (Exception ex) { Global.LogEvent(GetType(), ex, false, true, true, "p_ButtonAddFolder_MouseClick"); }
        }

        /// <summary>
        /// Event raised when the user clicks the 'Remove file/folder' button.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event arguments.</param>
        private async void p_ButtonRemoveFileFolder_MouseClick(object sender, EventArgs e)
        {
            try
            {
                p_DialogText = string.Empty;
                // Each selected row sends its own RemoveExclusion request and is fully handled,
                // including any error dialog, before the next row is processed.
                foreach (ListViewItem item in p_ListExclusions.SelectedItems)
                {
                    // Path.Combine joins the parent-folder column and the name column back into
                    // the full path that was originally sent to the service when the exclusion was
                    // added.
                    var fileName = Path.Combine(item.SubItems[1].Text, item.SubItems[0].Text);
                    var task = Task.Run(() =>
                    {
                        var removeResponse = p_Communicator.SendCommand(CommandIDs.RemoveExclusion, ResponseIDs.Standby_SuccessFail, fileName, 100).Result;
                        if (removeResponse != null)
                        {
                            var code = JsonConvert.DeserializeObject<ServiceResponse<AVM_Status_Code, string>>(removeResponse.Info).Status;
                            if (removeResponse.ResponseID.Equals(ResponseIDs.Response1))
                            {
                                // The row is removed only when the service reports
                                // Exclusion_Remove_Success. On any other outcome the row stays so
                                // the list keeps matching the service.
                                if (code == AVM_Status_Code.Exclusion_Remove_Success) item.Remove();
                                else p_DialogText = $"Unable to remove file/folder: {code}. Please try again later or contact support.";
                            }
                            else p_DialogText = $"Unable to remove file/folder: {code}. Please try again later or contact support.";
                        }
                        else
                        {
                            Global.LogEvent(GetType(), "RemoveExclusion command failed, something went wrong", false, false, false, "p_ButtonRemoveFileFolder_MouseClick", false);
                            p_DialogText = "Unable to exclude file/folder, something went wrong. Please try again later or contact support.";
                        }
                    });
                    while (!task.IsCompleted) Application.DoEvents();
                    if (!string.IsNullOrEmpty(p_DialogText))
                    {
                        _ = await p_MainDialog.Show(p_DialogText, "Remove File/Folder", IconTypes.Antivirus, "OK", string.Empty, string.Empty, true, true, false, 1, 1, 0);
                    }
                    // Reset per row so that a failure on one item is not reported again for the
                    // next item in the selection.
                    p_DialogText = string.Empty;
                }
            }
            catch (Exception ex) { Global.LogEvent(GetType(), ex, false, true, true, "p_ButtonRemoveFileFolder_MouseClick"); }
        }
        #endregion

        #endregion

        #region Scan

        /// <summary>
        /// Event raised when the scan panel is cancelled.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event arguments.</param>
        private async void p_PanelScan_CancelScan(object sender, EventArgs e)
        {
            try
            {
                // The scan panel is hidden before the confirmation dialog is shown. Its Hidden
                // handler also resets the taskbar and refreshes the icons.
                p_PanelScan.Hide(false, false);
                // A result of 1 goes ahead with the cancel. A result of 2 does nothing and leaves
                // the scan as it was.
                var result = await p_MainDialog.Show($"Are you sure you want to cancel{Environment.NewLine}File System scanning?", "RensaRix - Antivirus", IconTypes.Exclamation, "Yes", "No", string.Empty, true, true, true, 2, 2, 10);
                switch (result)
                {
                    case 1:
                        Global.LogEvent(GetType(), "Scan operation cancelled by user", false, false, false, "p_PanelScan_CancelScan", false);
                        // When the panel reports no scan in progress, scanning is stopped locally
                        // without contacting the service. Only a running scan sends
                        // CancelFullScan.
                        if (!p_PanelScan.InProgress) StopScanning(false);
                        else
                        {
                            var task = Task.Run(() =>
                            {
                                var cancel = "";
                                var cancelResponse = p_Communicator.SendCommand(CommandIDs.CancelFullScan, ResponseIDs.Standby_SuccessFail, cancel, 100).Result;
                                if (cancelResponse != null)
                                {
                                    var code = JsonConvert.DeserializeObject<ServiceResponse<AVM_Status_Code, string>>(cancelResponse.Info).Status;
                                    if (cancelResponse.ResponseID.Equals(ResponseIDs.Response1))
                                    {
                                        Global.LogEvent(GetType(), $"Cancelled scan file system successfully: {code}", false, false, false, "p_PanelScan_CancelScan", false);
                                        if (p_DebugMode) debug_Add_AV_Alert($"Cancelled file system scan successfully with code {code}", AlertSeverity.Antivirus);
                                        // The panel is stopped only after the service confirms
                                        // with Response1. Any other reply is logged, plus a debug
                                        // alert in debug mode, and the panel is left as it is.
                                        p_PanelScan.Stop();
                                    }
                                    else
                                    {
                                        Global.LogEvent(GetType(), $"Unable to cancel file system scan: {code}", false, false, false, "p_PanelScan_CancelScan", false);
                                        if (p_DebugMode) debug_Add_AV_Alert($"Unable to cancel file system scan with code {code}", AlertSeverity.Antivirus);
                                    }
                                }
                                else
                                {
                                    Global.LogEvent(GetType(), "CancelFullScan command failed, something went wrong", false, false, false, "p_PanelScan_CancelScan", false);
                                    if (p_DebugMode) debug_Add_AV_Alert("CancelFullScan command failed", AlertSeverity.Antivirus);
                                }
                            });
                            while (!task.IsCompleted) Application.DoEvents();
                        }
                        // The taskbar progress is reset after either branch, whether or not the
                        // service confirmed the cancel.
                        UpdateTaskbar(TaskbarProgressBarState.Normal, 0, 0);
                        break;
                    case 2:
                        break;
                }
            }
            catch (Exception ex) { Global.LogEvent(GetType(), ex, false, true, true, "p_PanelScan_CancelScan"); }
        }

        /// <summary>
        /// Event raised when the scan panel is hidden.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event arguments.</param>
        private void p_PanelScan_Hidden(object sender, EventArgs e)
        {
            try
            {
                // Hiding the panel, by any route, clears the taskbar progress and refreshes the
                // icons.
                UpdateTaskbar(TaskbarProgressBarState.Normal, 0, 0);
                UpdateIcons();
            }
            catch (Exception ex) { Global.LogEvent(GetType(), ex, false, true, true, "p_PanelScan_Hidden"); }
        }

        /// <summary>
        /// Event raised when the scan panel has ticked a new frame.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event arguments.</param>
        private void p_PanelScan_NewFrame(object sender, EventArgs e)
        {
            try
            {
                // The icons are refreshed on every animation frame so they follow the scan state
                // while the panel is animating.
                UpdateIcons();
            }
            catch (Exception ex) { Global.LogEvent(GetType(), ex, false, true, true, "p_PanelScan_NewFrame"); }
        }

        /// <summary>
        /// Event raised when the scanning process has completed.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event arguments.</param>
        private void p_PanelScan_ScanComplete(object sender, EventArgs e)
        {
            StopScanning(false);
        }

        /// <summary>
        /// Event raised when the scan panel is shown.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event arguments.</param>
        private void p_PanelScan_Shown(object sender, EventArgs e)
        {

        }
        #endregion
        #endregion

        #region Dialogs

        #region 2FA Dialog

        /// <summary>
        /// Event raised when the 2FA dialog is hidden.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event arguments.</param>
        private void p_2FADialog_Hidden(object sender, EventArgs e)
        {
            try
            {
                // Every dialog's Hidden handler makes this same call. Its Shown handler greys the
                // frame, so a new dialog should keep both halves of this pair.
                FocusChanged(false, false);
            }
            catch (Exception ex) { Global.LogEvent(GetType(), ex, false, true, true, "p_2FADialog_Hidden"); }
        }

        /// <summary>
        /// Event raised when the 2FA dialog result has changed.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event arguments.</param>
        private void p_2FADialog_ResultChanged(object sender, EventArgs e)
        {
            try
            {
                // A null or empty result is ignored. A token disables the whole control, shows
                // the login wheel and signs in again with the code.
                if (!string.IsNullOrEmpty(p_2FADialog.Result))
                {
                    Enabled = false;
                    p_WheelLogin.Visible = true;
                    var credentials = new Credentials
                    {
                        username = p_TextEmail.Text,
                        password = p_TextPassword.Text,
                        two_fa_token = p_2FADialog.Result
                    };
                    // Posted, so the dialog has hidden itself (after this event) before a wrong
                    // code shows it again.
                    BeginInvoke(new Action(() => Login(credentials)));
                }
            }
            catch (Exception ex) { Global.LogEvent(GetType(), ex, false, true, true, "p_2FADialog_ResultChanged"); }
        }

        /// <summary>
        /// Event raised when the 2FA dialog's "Resend" is clicked: a code by SMS for the e-mail
        /// being signed in.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event arguments.</param>
        private void p_2FADialog_Resend(object sender, EventArgs e)
        {
            Request2FASMS(p_TextEmail.Text);
        }

        /// <summary>
        /// Event raised when the 2FA dialog is shown.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event arguments.</param>
        private void p_2FADialog_Shown(object sender, EventArgs e)
        {
            try
            {
                // While a dialog is open, the frame is drawn with the gray background and the
                // disabled text colour. All dialog Shown handlers use these same values.
                UpdateFrame(Global.Background_Gray, Global.Background_Gray, Color.Black, Global.DisabledTextColor);
            }
            catch (Exception ex) { Global.LogEvent(GetType(), ex, false, true, true, "p_2FADialog_Shown"); }
        }
        #endregion

        #region Login Dialog

        /// <summary>
        /// Event raised when the login dialog is hidden.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event arguments.</param>
        private void p_LoginDialog_Hidden(object sender, EventArgs e)
        {
            try
            {
                FocusChanged(false, false);
            }
            catch (Exception ex) { Global.LogEvent(GetType(), ex, false, true, true, "p_LoginDialog_Hidden"); }
        }

        /// <summary>
        /// Event raised when the login dialog result has changed.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event arguments.</param>
        private void p_LoginDialog_ResultChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Event raised when the login dialog is shown.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event arguments.</param>
        private void p_LoginDialog_Shown(object sender, EventArgs e)
        {
            try
            {
                UpdateFrame(Global.Background_Gray, Global.Background_Gray, Color.Black, Global.DisabledTextColor);
            }
            catch (Exception ex) { Global.LogEvent(GetType(), ex, false, true, true, "p_LoginDialog_Shown"); }
        }
        #endregion

        #region Main Dialog

        /// <summary>
        /// Event raised when the main dialog is hidden.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event arguments.</param>
        private void p_MainDialog_Hidden(object sender, EventArgs e)
        {
            try
            {
                FocusChanged(false, false);
            }
            catch (Exception ex) { Global.LogEvent(GetType(), ex, false, true, true, "p_MainDialog_Hidden"); }
        }

        /// <summary>
        /// Event raised when the main dialog result has changed.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event arguments.</param>
        private void p_MainDialog_ResultChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Event raised when the main dialog is shown.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event arguments.</param>
        private void p_MainDialog_Shown(object sender, EventArgs e)
        {
            try
            {
                UpdateFrame(Global.Background_Gray, Global.Background_Gray, Color.Black, Global.DisabledTextColor);
            }
            catch (Exception ex) { Global.LogEvent(GetType(), ex, false, true, true, "p_MainDialog_Shown"); }
        }
        #endregion

        #region Antivirus Dialog

        /// <summary>
        /// Event raised when the antivirus dialog is hidden.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event arguments.</param>
        private void p_AntivirusDialog_Hidden(object sender, EventArgs e)
        {
            try
            {
                FocusChanged(false, false);
            }
            catch (Exception ex) { Global.LogEvent(GetType(), ex, false, true, true, "p_AntivirusDialog_Hidden"); }
        }

        /// <summary>
        /// Event raised when the antivirus dialog result has changed.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event arguments.</param>
        private void p_AntivirusDialog_ResultChanged(object sender, EventArgs e)
        {
            try
            {
                // Only a result of 1 dismisses the alert, removing it from p_Alerts and refreshing
                // the alert list. Any other result leaves the alert in place.
                if (p_AntivirusDialog.Result.Equals(1))
                {
                    p_Alerts.Remove(p_AntivirusDialog.Alert);
                    UpdateAlerts(true);
                }
            }
            catch (Exception ex) { Global.LogEvent(GetType(), ex, false, true, true, "p_AntivirusDialog_ResultChanged"); }
        }

        /// <summary>
        /// Event raised when the antivirus dialog is shown.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event arguments.</param>
        private void p_AntivirusDialog_Shown(object sender, EventArgs e)
        {
            try
            {
                UpdateFrame(Global.Background_Gray, Global.Background_Gray, Color.Black, Global.DisabledTextColor);
            }
            catch (Exception ex) { Global.LogEvent(GetType(), ex, false, true, true, "p_AntivirusDialog_Shown"); }
        }
        #endregion

        #region Feedback Dialog

        /// <summary>
        /// Event raised when the feedback dialog is hidden.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event arguments.</param>
        private void p_FeedbackDialog_Hidden(object sender, EventArgs e)
        {
            try
            {
                // Both Tags must be non-null before they are unboxed. A non-bool Tag would throw
                // on the cast, and the catch would log it and skip FocusChanged.
                if (p_PanelLanding.Tag != null && p_PanelLogin.Tag != null)
                {
                    var landingTag = (bool)p_PanelLanding.Tag;
                    var loginTag = (bool)p_PanelLogin.Tag;
                    // If either the landing panel or the login panel is flagged, closing the
                    // feedback dialog returns to the login screen.
                    if (landingTag || loginTag) ShowLoginScreen(true, false);
                }
                // Focus is restored after the login-screen decision, in the same way as in the
                // other dialog Hidden handlers.
                FocusChanged(false, false);
            }
            catch (Exception ex) { Global.LogEvent(GetType(), ex, false, true, true, "p_FeedbackDialog_Hidden"); }
        }

        /// <summary>
        /// Event raised when the feedback dialog result has changed.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event arguments.</param>
        private void p_FeedbackDialog_ResultChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Event raised when the Feedback dialog is shown.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event arguments.</param>
        private void p_FeedbackDialog_Shown(object sender, EventArgs e)
        {
            try
            {
                UpdateFrame(Global.Background_Gray, Global.Background_Gray, Color.Black, Global.DisabledTextColor);
            }
            catch (Exception ex) { Global.LogEvent(GetType(), ex, false, true, true, "p_FeedbackDialog_Shown"); }
        }
        #endregion

        #region Expired Dialog

        /// <summary>
        /// Event raised when the expired account dialog is hidden.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event arguments.</param>
        private void p_ExpiredDialog_Hidden(object sender, EventArgs e)
        {
            try
            {
                FocusChanged(false, false);
            }
            catch (Exception ex) { Global.LogEvent(GetType(), ex, false, true, true, "p_ExpiredDialog_Hidden"); }
        }

        /// <summary>
        /// Event raised when the expired account dialog is shown.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event arguments.</param>
        private void p_ExpiredDialog_Shown(object sender, EventArgs e)
        {
            try
            {
                UpdateFrame(Global.Background_Gray, Global.Background_Gray, Color.Black, Global.DisabledTextColor);
            }
            catch (Exception ex) { Global.LogEvent(GetType(), ex, false, true, true, "p_ExpiredDialog_Shown"); }
        }
        #endregion

        #region IP Dialog

        /// <summary>
        /// Event raised when the new IP address dialog is hidden.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event arguments.</param>
        private void p_IPDialog_Hidden(object sender, EventArgs e)
        {
            try
            {
                FocusChanged(false, false);
            }
            catch (Exception ex) { Global.LogEvent(GetType(), ex, false, true, true, "p_IPDialog_Hidden"); }
        }

        /// <summary>
        /// Event raised when the new IP address dialog is shown.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event arguments.</param>
        private void p_IPDialog_Shown(object sender, EventArgs e)
        {
            try
            {
                UpdateFrame(Global.Background_Gray, Global.Background_Gray, Color.Black, Global.DisabledTextColor);
            }
            catch (Exception ex) { Global.LogEvent(GetType(), ex, false, true, true, "p_IPDialog_Shown"); }
        }
        #endregion
        #endregion

        #endregion
    }
}
