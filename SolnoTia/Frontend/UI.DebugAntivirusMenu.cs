/*
 * Debug menu handlers that send antivirus commands through p_Communicator and report each reply as
 * log entries and antivirus alerts. Each handler builds a payload, which is a chosen file, a
 * chosen folder, a hostname, a fixed object ID or a short literal string. It then calls
 * SendCommand expecting a Standby_SuccessFail reply and deserializes the Command's Info text as
 * JSON into a ServiceResponse, whose Status is an AVM_Status_Code and whose Data type depends on
 * the command. A ResponseID of Response1 takes the success branch, any other reply takes the
 * failure branch, and a null Command produces a generic failure message. The file and folder scans
 * keep the handler waiting with a message-pumping loop until their task finishes, while every
 * other handler starts its work and returns at once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Windows.Forms;

using RensaRix.Shared;
using RensaRix.Shared.AV;
using SolnoTia.Backend;
using Newtonsoft.Json;

namespace SolnoTia.Frontend
{
    public partial class UI : VirtualUserControl
    {
       

        #region AntiVirus API
        /// <summary>
        /// Lets the user pick one existing file and sends its full path as a ScanFile command. The
        /// reply's status code becomes a log entry and an alert, worded as success when the reply
        /// is Response1 and as failure otherwise.
        /// </summary>
        private void p_MenuScanFile_Click(object sender, EventArgs e)
        {
            try
            {
                using (OpenFileDialog ofd = new OpenFileDialog())
                {
                    ofd.AddExtension = true;
                    ofd.AutoUpgradeEnabled = true;
                    // With CheckFileExists set, the dialog refuses names of files that don't
                    // exist, so only existing paths reach the scan command.
                    ofd.CheckFileExists = true;
                    // The "*.*" pattern lists every file type, whatever the filter's label says.
                    ofd.Filter = "Applications (*.*)|*.*";
                    ofd.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyComputer);
                    ofd.Multiselect = false;
                    ofd.ShowHelp = false;
                    ofd.Title = "Select File";
                    // Only an OK result goes on to scan; cancelling or closing the dialog leaves
                    // the handler without sending anything.
                    if (ofd.ShowDialog(this).Equals(DialogResult.OK))
                    {
                        // The command runs on a thread-pool thread, so the blocking .Result below
                        // holds up that worker and not the UI thread directly.
                        var task = Task.Run(() => {
                            // FileName is read inside the task, which is possible because the wait
                            // loop below keeps the using block, and so the dialog, alive until the
                            // task has completed.
                            string file = ofd.FileName;

                            // .Result waits for SendCommand's task to finish. The fourth argument
                            // is 150 here, while the folder scan passes 0.
                            Command cmd = p_Communicator.SendCommand(CommandIDs.ScanFile, ResponseIDs.Standby_SuccessFail, file, 150).Result;
                            if (cmd != null)
                            {
                                // Data is typed as a string for this command but isn't read; only
                                // Status is reported.
                                var result = JsonConvert.DeserializeObject<ServiceResponse<AVM_Status_Code, string>>(cmd.Info);
                                AVM_Status_Code status = result.Status;

                                // Both branches include the status code, so a failed scan still
                                // shows which code came back.
                                if (cmd.ResponseID.Equals(ResponseIDs.Response1))
                                {
                                    Global.LogEvent(this.GetType(), $"Scanned file successfully: {status}", false, false, false, "p_MenuScanFile_Click", false);
                                    debug_Add_AV_Alert($"Scanned file successfully with code {status}", AlertSeverity.Antivirus);
                                }
                                else
                                {
                                    Global.LogEvent(this.GetType(), $"Unable to scan file: {status}", false, false, false, "p_MenuScanFile_Click", false);
                                    debug_Add_AV_Alert($"Unable to scan file with code {status}", AlertSeverity.Antivirus);
                                }
                            }
                            else
                            {
                                // A null Command is the only case with no status to show, so the
                                // text is fixed.
                                Global.LogEvent(this.GetType(), $"ScanFile command failed, something went wrong", false, false, false, "p_MenuScanFile_Click", false);
                                debug_Add_AV_Alert($"ScanFile command failed", AlertSeverity.Antivirus);
                            }
                        });
                        // The handler spins here until the task is done. DoEvents processes
                        // pending window messages on each pass, so the form keeps repainting and
                        // responding instead of freezing for the length of the scan.
                        while (!task.IsCompleted)
                        {
                            Application.DoEvents();

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // This catch sees exceptions raised on the UI thread, such as from the dialog or
                // from starting the task. Anything thrown inside the task ends that task as
                // faulted, the loop then stops, and the exception stays in the task object.
                Global.LogEvent(this.GetType(), ex, false, true, true, "p_MenuScanFile_Click");
                return;
            }
        }



        /// <summary>
        /// Lets the user pick a folder and sends it as a ScanFolder command. The overall status is
        /// always reported, and on success one log line is written per scanned file.
        /// </summary>
        private void p_MenuScanFolder_Click(object sender, EventArgs e)
        {
            try
            {
                using (FolderBrowserDialog fbd = new FolderBrowserDialog())
                {
                    fbd.Description = "Scan folder";
                    fbd.RootFolder = Environment.SpecialFolder.MyComputer;
                    // Hiding the new-folder button limits the choice to folders that already
                    // exist.
                    fbd.ShowNewFolderButton = false;
                    if (fbd.ShowDialog(this).Equals(DialogResult.OK))
                    {
                        // A trailing backslash is appended, so a selected "C:\Data" is sent as
                        // "C:\Data\".
                        string folder = fbd.SelectedPath + "\\";
                        
                        var task = Task.Run(() => {

                            // Unlike the file scan, this call passes 0 as the fourth argument.
                            Command cmd = p_Communicator.SendCommand(CommandIDs.ScanFolder, ResponseIDs.Standby_SuccessFail, folder, 0).Result;
                            if (cmd != null)
                            {
                                // For this command Data is a list of path and status pairs, one
                                // pair for each file the reply covers.
                                var result = JsonConvert.DeserializeObject<ServiceResponse<AVM_Status_Code, List<KeyValuePair<string, AVM_Status_Code>>>>(cmd.Info);
                                AVM_Status_Code status = result.Status;
                                // The overall status is alerted and logged before the branch, so
                                // every reply reports it, including successful ones.
                                debug_Add_AV_Alert($"ScanFolder returned with status {status}", AlertSeverity.Antivirus);
                                Global.LogEvent(this.GetType(), $"ScanFolder returned with status {status}", false, false, false, "p_MenuScanFolder_Click", false);

                                if (cmd.ResponseID.Equals(ResponseIDs.Response1))
                                {
                                    // Per-file results go only to the log, not to alerts.
                                    foreach(var kvp in result.Data)
                                    {
                                        Global.LogEvent(this.GetType(), $"{kvp.Key} scanned with result {kvp.Value}", false, false, false, "p_MenuScanFolder_Click", false);
                                    }
                                }
                                else
                                {
                                    // On failure a second alert follows the status alert and names
                                    // the folder that was sent, trailing backslash included.
                                    debug_Add_AV_Alert($"Unable to scan folder {folder}, code: {status}", AlertSeverity.Antivirus);
                                }
                            }
                            else
                            {
                                Global.LogEvent(this.GetType(), $"ScanFolder command failed, something went wrong", false, false, false, "p_MenuScanFolder_Click", false);
                                debug_Add_AV_Alert($"ScanFolder command failed, something went wrong", AlertSeverity.Antivirus);
                            }
                        });
                        // This is the same message-pumping wait as in the file scan. The handler
                        // returns only after the folder task has completed.
                        while (!task.IsCompleted)
                        {
                            Application.DoEvents();

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(this.GetType(), ex, false, true, true, "p_MenuScanFolder_Click");
                return;
            }
        }

        /// <summary>
        /// Sends one CheckURLReputation command for each hostname in a fixed list and reports each
        /// reply separately. It doesn't wait for any of them to finish.
        /// </summary>
        private void p_MenuCheckURLReputation_Click(object sender, EventArgs e)
        {
            try
            {
                        // This array is the whole input: the checks take no user entry, so editing
                        // it is how the set of checked hostnames changes.
                        String[] urls = { "1s7wttd.nodxteh.cn", "17ebook.com", "aladel.net", "bpwhamburgorchardpark.org", "clicnews.com", "dfwdiesel.net", "divineenterprises.net", "fantasticfilms.ru", "gardensrestaurantandcatering.com", "ginedis.com", "gncr.org", "hdvideoforums.org", "hihanin.com", "photoalbum-one.example", "likaraoke.com", "mactep.org", "magic4you.nu", "marbling.pe.kr", "nacjalneg.info", "pronline.ru", "purplehoodie.com", "qsng.cn", "seksburada.net", "sportsmansclub.net", "stock888.cn", "tathli.com", "teamclouds.com", "texaswhitetailfever.com", "genealogy-two.example", "xnescat.info", "yt118.com"};
                        // The foreach variable is a fresh variable on each pass, so each lambda
                        // below captures its own url and not the last one.
                        foreach (String url in urls)
                        {
                            // The tasks are neither stored nor awaited. They run concurrently on
                            // the thread pool, so alerts appear in completion order rather than
                            // array order, and the handler returns as soon as all of them are
                            // queued.
                            Task.Run(() =>
                            {
                                // This call passes three arguments, with the hostname as the
                                // payload.
                                Command cmd = p_Communicator.SendCommand(
                                    CommandIDs.CheckURLReputation,
                                    ResponseIDs.Standby_SuccessFail,
                                   url).Result;
                                if (cmd != null)
                                {
                                    var result = JsonConvert.DeserializeObject<ServiceResponse<AVM_Status_Code, string>>(cmd.Info);
                                    AVM_Status_Code status = result.Status;

                                    if (cmd.ResponseID.Equals(ResponseIDs.Response1))
                                    {
                                        // The success log line leaves out the hostname, while the
                                        // alert beside it includes it.
                                        Global.LogEvent(this.GetType(), $"Checked URL reputation successfully: {status}", false, false, false, "p_MenuCheckURLReputation_Click", false);
                                        debug_Add_AV_Alert($"Checked {url} successfully {status}", AlertSeverity.Antivirus);
                                    }
                                    else
                                    {
                                        Global.LogEvent(this.GetType(), $"Unable to check URL reputation {url}: {status}", false, false, false, "p_MenuCheckURLReputation_Click", false);
                                        debug_Add_AV_Alert($"Unable to check {url}, {status}", AlertSeverity.Antivirus);
                                    }
                                }
                                else
                                {
                                    Global.LogEvent(this.GetType(), $"CheckURLReputation command failed, something went wrong", false, false, false, "p_MenuCheckURLReputation_Click", false);
                                    debug_Add_AV_Alert($"CheckURLReputation command failed", AlertSeverity.Antivirus);
                                }
                            });
                        }
            }
            catch (Exception ex)
            {
                // Only building the array and queuing the tasks happen inside this try. Work done
                // inside the tasks runs after the handler has returned.
                Global.LogEvent(this.GetType(), ex, false, true, true, "p_MenuCheckURLReputation_Click");
                return;
            }
        }

        /// <summary>
        /// Asks for the list of failed scans and shows each entry as its own alert. The handler
        /// returns right after starting the task.
        /// </summary>
        private void p_MenuFailedScanInformation_Click(object sender, EventArgs e)
        {
            try
            {
                Task.Run(() =>
                {
                    // The payload is the literal text "Empty", while the other handlers without a
                    // parameter send an empty string.
                    string empty = "Empty";
                    Command cmd = p_Communicator.SendCommand(
                        CommandIDs.GetFailedScanInfo,
                        ResponseIDs.Standby_SuccessFail,
                        empty).Result;

                    if (cmd != null)
                    {
                        // Data arrives here as a linked list of FailedScan entries.
                        var result = JsonConvert.DeserializeObject<ServiceResponse<AVM_Status_Code, LinkedList<FailedScan>>>(cmd.Info);
                        if (cmd.ResponseID.Equals(ResponseIDs.Response1))
                        {
                            LinkedList <FailedScan> list = result.Data;
                            // The full raw JSON reply is logged once, before the per-entry alerts.
                            Global.LogEvent(this.GetType(), $"Got Failed Scan Info successfully: {cmd.Info}", false, false, false, "p_MenuFailedScanInformation_Click", false);
                            // One alert is raised per entry, and its text comes from the entry's
                            // string conversion in the interpolation. An empty list logs the reply
                            // and raises no alerts.
                            foreach (FailedScan f in list)
                            {
                                debug_Add_AV_Alert($"{f}", AlertSeverity.Antivirus);
                            }
                        }
                        else
                        {
                            // Status is read only on the failure path, because the success path
                            // reports the entries instead.
                            AVM_Status_Code status = result.Status;
                            Global.LogEvent(this.GetType(), $"Unable to get failed scan info: {status}", false, false, false, "p_MenuFailedScanInformation_Click", false);
                            debug_Add_AV_Alert($"Unable to get failed scan info: {status}", AlertSeverity.Antivirus);
                        }

                    }
                    else
                    {
                        Global.LogEvent(this.GetType(), $"GetFailedScanInfo command failed, something went wrong", false, false, false, "p_MenuFailedScanInformation_Click", false);
                        debug_Add_AV_Alert($"GetFailedScanInfo command failed", AlertSeverity.Antivirus);
                    }

                    // This return only ends the lambda, which is what Task.Run runs as a plain
                    // action.
                    return;
                });
            }
            catch (Exception ex)
            {
                Global.LogEvent(this.GetType(), ex, false, true, true, "p_MenuFailedScanInformation_Click");
                return;
            }
        }

        /// <summary>
        /// Requests the antivirus health flags and raises one alert for each of five fixed
        /// components. It starts the task and returns at once.
        /// </summary>
        private void p_MenuCheckAVHealthStatus_Click(object sender, EventArgs e)
        {
            try
            {
                Task.Run(() =>
                {
                    // An empty string serves as the payload because this command takes no input.
                    string empty = "";
                    Command cmd = p_Communicator.SendCommand(
                        CommandIDs.CheckAVHealthStatus,
                        ResponseIDs.Standby_SuccessFail,
                        empty).Result;
                    if (cmd != null)
                    {
                        // Data maps a component name to a true or false flag.
                        var result = JsonConvert.DeserializeObject<ServiceResponse<AVM_Status_Code, Dictionary<string, bool>>>(cmd.Info);
                        if (cmd.ResponseID.Equals(ResponseIDs.Response1))
                        {
                            Dictionary<string, bool> dict = result.Data;
                            // The raw reply is logged, and a null Info is logged as an empty
                            // message.
                            Global.LogEvent(this.GetType(), cmd.Info ?? "", false, false, false, "p_MenuCheckAVHealthStatus_Click", false);
                            // The five keys are looked up by exact spelling. If the reply lacks
                            // one, the indexer throws KeyNotFoundException inside the task, which
                            // ends it and skips the remaining alerts.
                            debug_Add_AV_Alert($"AV health: Library {dict["Library Loaded"]}", AlertSeverity.Antivirus);
                            debug_Add_AV_Alert($"AV health: Engine Initialized {dict["Engine Initialized"]}", AlertSeverity.Antivirus);
                            debug_Add_AV_Alert($"AV health: File Monitor Loaded {dict["File Monitor Loaded"]}", AlertSeverity.Antivirus);
                            debug_Add_AV_Alert($"AV health: Proactive Defense Monitor Loaded {dict["Proactive Defense Monitor Loaded"]}", AlertSeverity.Antivirus);
                            debug_Add_AV_Alert($"AV health: Web Monitor Loaded {dict["Web Monitor Loaded"]}", AlertSeverity.Antivirus);
                            
                        }
                        else
                        {
                            AVM_Status_Code status = result.Status;
                            // The failure branch logs the raw Info text, while its alert shows
                            // only the parsed status.
                            Global.LogEvent(this.GetType(), $"Unable to check AV health status: {cmd.Info}", false, false, false, "p_MenuCheckAVHealthStatus_Click", false);
                            debug_Add_AV_Alert($"Unable to check AV health status {status}", AlertSeverity.Antivirus);
                        }

                    }
                    else
                    {
                        Global.LogEvent(this.GetType(), $"CheckAVHealthStatus command failed, something went wrong", false, false, false, "p_MenuCheckAVHealthStatus_Click", false);
                        debug_Add_AV_Alert($"CheckAVHealthStatus command failed", AlertSeverity.Antivirus);
                    }

                    return;
                });
            }
            catch (Exception ex)
            {
                Global.LogEvent(this.GetType(), ex, false, true, true, "p_MenuCheckAVHealthStatus_Click");
                return;
            }
        }

        /// <summary>
        /// Requests the antivirus information record and shows fifteen of its values as separate
        /// alerts, one at a time. It starts the task and returns at once.
        /// </summary>
        private void p_MenuGetAVInfo_Click(object sender, EventArgs e)
        {
            try
            {
                Task.Run(() =>
                {
                    string empty = "";
                    Command cmd = p_Communicator.SendCommand(
                        CommandIDs.GetAVInfo,
                        ResponseIDs.Standby_SuccessFail,
                        empty).Result;
                    if (cmd != null)
                    {
                        // Data arrives here as an AntiVirusInfo, with nested ksn_settings_info and
                        // ksn_info parts.
                        var result = JsonConvert.DeserializeObject<ServiceResponse<AVM_Status_Code, AntiVirusInfo>>(cmd.Info);
                        if (cmd.ResponseID.Equals(ResponseIDs.Response1))
                        {
                            AntiVirusInfo av_info = result.Data;
                            Global.LogEvent(this.GetType(), $"Got AV information successfully: {cmd.Info}", false, false, false, "p_MenuGetAVInfo_Click", false);
                            // The two date values come from method calls on the info object, while
                            // the rest of the values are read directly from fields.
                            debug_Add_AV_Alert($"AVInfo databases last updated: {av_info.DatabasesLastUpdateDate()}", AlertSeverity.Antivirus);
                            // Each of the fifteen alerts is followed by a 100 ms sleep, so the
                            // alerts arrive 100 ms apart and this pool thread is held for about
                            // 1.5 s in total.
                            System.Threading.Thread.Sleep(100);
                            debug_Add_AV_Alert($"AVInfo license expiry date: {av_info.LicenseExpirationDate()}", AlertSeverity.Antivirus);
                            System.Threading.Thread.Sleep(100);
                            debug_Add_AV_Alert($"AVInfo ksn enabled: {av_info.ksn_enabled}", AlertSeverity.Antivirus);
                            System.Threading.Thread.Sleep(100);
                            // The B, ms and Kb suffixes here and below are appended as text only,
                            // and the values are shown unconverted.
                            debug_Add_AV_Alert($"AVInfo settings structSize: {av_info.ksn_settings_info.structSize}B", AlertSeverity.Antivirus);
                            System.Threading.Thread.Sleep(100);
                            debug_Add_AV_Alert($"AVInfo settings urlCheckTimeoutMs: {av_info.ksn_settings_info.urlCheckTimeoutMs}ms", AlertSeverity.Antivirus);
                            System.Threading.Thread.Sleep(100);
                            debug_Add_AV_Alert($"AVInfo settings objectCheckOnDemandDelayed: {av_info.ksn_settings_info.objectCheckOnDemandDelayed}", AlertSeverity.Antivirus);
                            System.Threading.Thread.Sleep(100);
                            debug_Add_AV_Alert($"AVInfo settings objectCheckOnDemandTimeoutMs: {av_info.ksn_settings_info.objectCheckOnDemandTimeoutMs}ms", AlertSeverity.Antivirus);
                            System.Threading.Thread.Sleep(100);
                            debug_Add_AV_Alert($"AVInfo settings objectCheckOnAccessDelayed: {av_info.ksn_settings_info.objectCheckOnAccessDelayed}", AlertSeverity.Antivirus);
                            System.Threading.Thread.Sleep(100);
                            debug_Add_AV_Alert($"AVInfo settings objectCheckOnAccessTimeoutMs: {av_info.ksn_settings_info.objectCheckOnAccessTimeoutMs}ms", AlertSeverity.Antivirus);
                            System.Threading.Thread.Sleep(100);
                            debug_Add_AV_Alert($"AVInfo settings cacheSizeKb: {av_info.ksn_settings_info.cacheSizeKb}Kb", AlertSeverity.Antivirus);
                            System.Threading.Thread.Sleep(100);
                            // From this point on, the values come from the ksn_info part rather
                            // than from the settings part.
                            debug_Add_AV_Alert($"AVInfo ksn info region: {av_info.ksn_info.ksnRegion}", AlertSeverity.Antivirus);
                            System.Threading.Thread.Sleep(100);
                            debug_Add_AV_Alert($"AVInfo ksn info white applications: {av_info.ksn_info.whiteApplications}", AlertSeverity.Antivirus);
                            System.Threading.Thread.Sleep(100);
                            debug_Add_AV_Alert($"AVInfo ksn info malware applications: {av_info.ksn_info.malwareApplications}", AlertSeverity.Antivirus);
                            System.Threading.Thread.Sleep(100);
                            debug_Add_AV_Alert($"AVInfo ksn info blocked threats: {av_info.ksn_info.blockedThreats}", AlertSeverity.Antivirus);
                            System.Threading.Thread.Sleep(100);
                            debug_Add_AV_Alert($"AVInfo ksn info response timestamp: {av_info.ksn_info.responseTimestamp}", AlertSeverity.Antivirus);
                            System.Threading.Thread.Sleep(100);
                        }
                        else
                        {
                            AVM_Status_Code status = result.Status;
                            // On failure, only the status code is logged and alerted, without the
                            // raw reply.
                            Global.LogEvent(this.GetType(), $"Unable to get AV information: {status}", false, false, false, "p_MenuGetAVInfo_Click", false);
                            debug_Add_AV_Alert($"Unable to get AV information {status}", AlertSeverity.Antivirus);
                        }

                    }
                    else
                    {
                        // A null Command leaves no status to show, so the message is fixed.
                        Global.LogEvent(this.GetType(), $"GetAVInfo command failed, something went wrong", false, false, false, "p_MenuGetAVInfo_Click", false);
                        debug_Add_AV_Alert($"GetAVInfo command failed", AlertSeverity.Antivirus);
                    }

                    return;
                });
            }
            catch (Exception ex)
            {
                Global.LogEvent(this.GetType(), ex, false, true, true, "p_MenuGetAVInfo_Click");
                return;
            }
        }

        //Getting a BlockedList backup object info
        private void p_MenuGetBackupInfo_Click(object sender, EventArgs e)
        {
            // Every entry in the backup list is shown as its own alert, after a single log line
            // that holds the full reply.
            try
            {
                Task.Run(() =>
                {
                    // An empty string serves as the payload because this command takes no input.
                    string empty = "";
                    Command cmd = p_Communicator.SendCommand(
                        CommandIDs.GetBackupInfo,
                        ResponseIDs.Standby_SuccessFail,
                        empty).Result;
                    if (cmd != null)
                    {
                        // Data arrives here as a BackupInfo whose object_info_list holds the
                        // entries.
                        var result = JsonConvert.DeserializeObject<ServiceResponse<AVM_Status_Code, BackupInfo>>(cmd.Info);
                        if (cmd.ResponseID.Equals(ResponseIDs.Response1))
                        {
                            BackupInfo backup_info = result.Data;
                            Global.LogEvent(this.GetType(), $"Got backup information successfully: {cmd.Info}", false, false, false, "p_MenuGetBackupInfo_Click", false);
                            // Each alert shows only the entry's qb_object_info field. An empty
                            // list logs the reply and raises no alerts.
                            foreach (QBObjectInfo value in backup_info.object_info_list)
                            {
                                debug_Add_AV_Alert($"{value.qb_object_info}", AlertSeverity.Antivirus);
                            }
                        }
                        else
                        {
                            AVM_Status_Code status = result.Status;
                            // The failure branch reports the status code in both the log and the
                            // alert.
                            Global.LogEvent(this.GetType(), $"Unable to get backup information: {status}", false, false, false, "p_MenuGetBackupInfo_Click", false);
                            debug_Add_AV_Alert($"Unable to get backup information {status}", AlertSeverity.Antivirus);
                        }

                    }
                    else
                    {
                        Global.LogEvent(this.GetType(), $"GetBackupInfo command failed, something went wrong", false, false, false, "p_MenuGetBackupInfo_Click", false);
                        debug_Add_AV_Alert($"GetBackupInfo command failed", AlertSeverity.Antivirus);
                    }

                    return;
                });
            }
            catch (Exception ex)
            {
                Global.LogEvent(this.GetType(), ex, false, true, true, "p_MenuGetBackupInfo_Click");
                return;
            }
        }

        //Restoring a blockedlist backup object
        private void p_MenuRestoreBackupObject_Click(object sender, EventArgs e)
        {
            // Restores the backup object with the fixed ID below. On success it writes only a log
            // entry and raises no alert.
            try
            {
                Task.Run(() =>
                {
                    // The restore, rescan and delete handlers all send this same ID string "1", so
                    // they all act on the same backup object.
                    string id = "1";
                    Command cmd = p_Communicator.SendCommand(
                        CommandIDs.RestoreBackupObject,
                        ResponseIDs.Standby_SuccessFail,
                        id).Result;
                    if (cmd != null)
                    {
                        // The parsed reply is used only on the failure path to read Status, and
                        // its Data string is never read.
                        var result = JsonConvert.DeserializeObject<ServiceResponse<AVM_Status_Code, string>>(cmd.Info);
                        if (cmd.ResponseID.Equals(ResponseIDs.Response1))
                        {
                            // The success branch logs the raw reply text and raises no alert.
                            Global.LogEvent(this.GetType(), $"Restored object: {cmd.Info}", false, false, false, "p_MenuRestoreBackupObject_Click", false);
                        }
                        else
                        {
                            AVM_Status_Code status = result.Status;
                            Global.LogEvent(this.GetType(), $"Unable to restore backup object: {status}", false, false, false, "p_MenuRestoreBackupObject_Click", false);
                            debug_Add_AV_Alert($"Unable to restore backup object {status}", AlertSeverity.Antivirus);
                        }

                    }
                    else
                    {
                        // A null Command leaves no status to show, so the message is fixed.
                        Global.LogEvent(this.GetType(), $"RestoreBackupObject command failed, something went wrong", false, false, false, "p_MenuRestoreBackupObject_Click", false);
                        debug_Add_AV_Alert($"RestoreBackupObject command failed", AlertSeverity.Antivirus);
                    }

                    return;
                });
            }
            catch (Exception ex)
            {
                Global.LogEvent(this.GetType(), ex, false, true, true, "p_MenuRestoreBackupObject_Click");
                return;
            }
        }

        //Rescanning a blockedlist backup object
        private void p_MenuRescanBackupObject_Click(object sender, EventArgs e)
        {
            // Asks for the backup object with the fixed ID to be scanned again, then reports the
            // returned status whether or not the reply is Response1.
            try
            {
                Task.Run(() =>
                {
                    // This is the same fixed ID that the restore and delete handlers send.
                    string id = "1";
                    Command cmd = p_Communicator.SendCommand(
                        CommandIDs.RescanBackupObject,
                        ResponseIDs.Standby_SuccessFail,
                        id).Result;
                    if (cmd != null)
                    {
                        var result = JsonConvert.DeserializeObject<ServiceResponse<AVM_Status_Code, string>>(cmd.Info);
                        if (cmd.ResponseID.Equals(ResponseIDs.Response1))
                        {
                            // Both branches read Status and differ only in the wording of their
                            // log entry and alert.
                            AVM_Status_Code status = result.Status;
                            // On success the log keeps the whole raw reply, while the alert
                            // carries only the status.
                            Global.LogEvent(this.GetType(), $"Rescan object: {cmd.Info}", false, false, false, "p_MenuRescanBackupObject_Click", false);
                            debug_Add_AV_Alert($"Rescan backup object: {status}", AlertSeverity.Antivirus);
                        }
                        else
                        {
                            AVM_Status_Code status = result.Status;
                            Global.LogEvent(this.GetType(), $"Unable to rescan backup object: {status}", false, false, false, "p_MenuRescanBackupObject_Click", false);
                            debug_Add_AV_Alert($"Unable to rescan backup object {status}", AlertSeverity.Antivirus);
                        }

                    }
                    else
                    {
                        Global.LogEvent(this.GetType(), $"RescanBackupObject command failed, something went wrong", false, false, false, "p_MenuRescanBackupObject_Click", false);
                        debug_Add_AV_Alert($"RescanBackupObject command failed", AlertSeverity.Antivirus);
                    }

                    return;
                });
            }
            catch (Exception ex)
            {
                Global.LogEvent(this.GetType(), ex, false, true, true, "p_MenuRescanBackupObject_Click");
                return;
            }
        }

        //Deleting a blocklist backup object
        private void p_MenuDeleteBackupObject_Click(object sender, EventArgs e)
        {
            // Asks for the backup object with the fixed ID to be deleted, then reports the
            // returned status on either branch.
            try
            {
                Task.Run(() =>
                {
                    // This is the same fixed ID as in restore and rescan, so after a successful
                    // delete those handlers target an ID that was just removed.
                    string id = "1";
                    Command cmd = p_Communicator.SendCommand(
                        CommandIDs.DeleteBackupObject,
                        ResponseIDs.Standby_SuccessFail,
                        id).Result;
                    if (cmd != null)
                    {
                        var result = JsonConvert.DeserializeObject<ServiceResponse<AVM_Status_Code, string>>(cmd.Info);
                        if (cmd.ResponseID.Equals(ResponseIDs.Response1))
                        {
                            AVM_Status_Code status = result.Status;
                            // The success log records the raw reply text, while the alert shows
                            // only the parsed status.
                            Global.LogEvent(this.GetType(), $"Delete object: {cmd.Info}", false, false, false, "p_MenuDeleteBackupObject_Click", false);
                            debug_Add_AV_Alert($"Deleted backup object: {status}", AlertSeverity.Antivirus);
                        }
                        else
                        {
                            AVM_Status_Code status = result.Status;
                            // On failure, both the log and the alert carry only the status code.
                            Global.LogEvent(this.GetType(), $"Unable to delete backup object: {status}", false, false, false, "p_MenuDeleteBackupObject_Click", false);
                            debug_Add_AV_Alert($"Unable to delete backup object {status}", AlertSeverity.Antivirus);
                        }

                    }
                    else
                    {
                        Global.LogEvent(this.GetType(), $"DeleteBackupObject command failed, something went wrong", false, false, false, "p_MenuDeleteBackupObject_Click", false);
                        debug_Add_AV_Alert($"DeleteBackupObject command failed", AlertSeverity.Antivirus);
                    }

                    return;
                });
            }
            catch (Exception ex)
            {
                Global.LogEvent(this.GetType(), ex, false, true, true, "p_MenuDeleteBackupObject_Click");
                return;
            }
        }
        #endregion
    }
}
