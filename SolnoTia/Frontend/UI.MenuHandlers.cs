/*
 * Handles clicks on the main control's context menu items and fills in those menus' item bitmaps
 * when the menu pops up. Debug entries write settings values and a communicator memory snapshot to
 * the log, ask the backend through p_Communicator to log its properties or its detection book,
 * switch between staging and production, and fill the alert and threat lists with sample alerts.
 * Service entries launch elevated cmd.exe processes that run the AV service executable or sc.
 * Navigation entries share one pattern: hide the scan panel if it is shown, return if
 * BusyOrWaiting reports true, then open the requested view. Several handlers move blocking
 * SendCommand calls onto Task.Run so the UI thread does not wait for the backend.
 */
using System;
using System.Diagnostics;
using System.Drawing.Text;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Net.WebSockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Json;
using System.Security.Principal;
using System.ServiceProcess;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Win32;
using Microsoft.WindowsAPICodePack.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RensaRix.Shared;
using RensaRix.Shared.AV;
using SolnoTia.Backend;
using Command = RensaRix.Shared.Command;
using AlertSeverity = SolnoTia.Backend.AlertSeverity;
using SolnoTia.Properties;

namespace SolnoTia.Frontend {
    public partial class UI : VirtualUserControl {

        #region EVENTS
        #region MENU ITEM CLICK
        /// <summary>
        /// Logs whether a network was found, then on a pool thread logs each Settings.Default value
        /// and asks the backend to log its own properties. The results appear only in the log and
        /// nothing is shown in the UI.
        /// </summary>
        private void p_MenuLogProperties_Click(object sender, EventArgs e) {
            try {

                // Called before p_Network is read, because the null check below picks one of the
                // two log messages from p_Network.
                UpdateNetwork(false, false);

                if(p_Network == null) {
                    SolnoTia.Backend.Global.LogEvent(this.GetType(), "No internet connection", false, false, false, "p_MenuLogProperties_Click", false);
                }
                else {
                    SolnoTia.Backend.Global.LogEvent(this.GetType(), "Network found, name: " + p_Network.Name, false, false, false, "p_MenuLogProperties_Click", false);
                }

                // The settings dump and the command run on a pool thread that is not awaited. An
                // exception thrown inside this lambda therefore ends the task and does not reach
                // the catch of this handler.
                Task.Run(() => {

                    SolnoTia.Backend.Global.LogEvent(this.GetType(), $"Settings.Default.Alerts           {Settings.Default.Alerts}", false, false, false, "p_MenuLogProperties_Click", false);
                    SolnoTia.Backend.Global.LogEvent(this.GetType(), $"Settings.Default.Context          {Settings.Default.Context}", false, false, false, "p_MenuLogProperties_Click", false);
                    SolnoTia.Backend.Global.LogEvent(this.GetType(), $"Settings.Default.IsSynchronized   {Settings.Default.IsSynchronized}", false, false, false, "p_MenuLogProperties_Click", false);
                    SolnoTia.Backend.Global.LogEvent(this.GetType(), $"Settings.Default.LastLoggedIn   {Settings.Default.LastLoggedIn}", false, false, false, "p_MenuLogProperties_Click", false);
                    // The login data itself is never written. The entry shows "[hidden]" when
                    // LoginData has a value and an empty string when it is null or empty.
                    SolnoTia.Backend.Global.LogEvent(this.GetType(), "Settings.Default.LoginData        " + (string.IsNullOrEmpty(Settings.Default.LoginData) ? "" : "[hidden]"), false, false, false, "p_MenuLogProperties_Click", false);
                    SolnoTia.Backend.Global.LogEvent(this.GetType(), $"Settings.Default.Properties       {Settings.Default.Properties}", false, false, false, "p_MenuLogProperties_Click", false);
                    SolnoTia.Backend.Global.LogEvent(this.GetType(), $"Settings.Default.PropertyValues   {Settings.Default.PropertyValues}", false, false, false, "p_MenuLogProperties_Click", false);
                    SolnoTia.Backend.Global.LogEvent(this.GetType(), $"Settings.Default.Providers        {Settings.Default.Providers}", false, false, false, "p_MenuLogProperties_Click", false);
                    SolnoTia.Backend.Global.LogEvent(this.GetType(), $"Settings.Default.ServiceTimeout   {Settings.Default.ServiceTimeout}", false, false, false, "p_MenuLogProperties_Click", false);
                    SolnoTia.Backend.Global.LogEvent(this.GetType(), "Settings.Default.SettingsKey      " + Settings.Default.SettingsKey, false, false, false, "p_MenuLogProperties_Click", false);
                    SolnoTia.Backend.Global.LogEvent(this.GetType(), $"Settings.Default.ShowNotification {Settings.Default.ShowNotification}", false, false, false, "p_MenuLogProperties_Click", false);
                    SolnoTia.Backend.Global.LogEvent(this.GetType(), $"Settings.Default.StaySignedIn     {Settings.Default.StaySignedIn}", false, false, false, "p_MenuLogProperties_Click", false);
                    SolnoTia.Backend.Global.LogEvent(this.GetType(), $"Settings.Default.AntivirusEnabled {Settings.Default.AntivirusEnabled}", false, false, false, "p_MenuLogProperties_Click", false);


                    // .Result blocks this pool thread until SendCommand completes. A null response
                    // is logged as a failed command, Response1 counts as success, and any other
                    // response ID logs Info as the reason.
                    RensaRix.Shared.Command response = p_Communicator.SendCommand(CommandIDs.LogProperties, ResponseIDs.Standby_OK, "", 100).Result;
                    if (response != null) {
                        if (response.ResponseID.Equals(ResponseIDs.Response1)) {
                            SolnoTia.Backend.Global.LogEvent(this.GetType(), "Logged properties successfully: " + response.Info, false, false, false, "p_MenuLogProperties_Click", false);
                        }
                        else {
                            SolnoTia.Backend.Global.LogEvent(this.GetType(), "Unable to log properties: " + response.Info, false, false, false, "p_MenuLogProperties_Click", false);
                        }
                    }
                    else {
                        SolnoTia.Backend.Global.LogEvent(this.GetType(), "LogProperties command failed, something went wrong", false, false, false, "p_MenuLogProperties_Click", false);
                    }

                });
            }
            catch(Exception ex) {
                SolnoTia.Backend.Global.LogEvent(this.GetType(), ex, false, true, true, "p_MenuLogProperties_Click");
            }
        }
        /// <summary>
        /// Writes the sender's processing_switch value and then the text of ShowMemoryMap to
        /// MemoryMapSnapshot.txt, in the same directory as the log file. StreamWriter with only a
        /// path overwrites the file, so each click replaces the previous snapshot.
        /// </summary>
        private void p_MenuDebugInfoLog_Click(object sender, EventArgs e) {
            try {
                using (StreamWriter file = new StreamWriter(Path.Combine(Path.GetDirectoryName(Backend.Global.LogFile), "MemoryMapSnapshot.txt"))) {

                    file.WriteLine($"p_Communicator.sender.processing_switch {p_Communicator.sender.processing_switch}");
                    file.WriteLine(p_Communicator.ShowMemoryMap());
                }
            }
            catch(Exception ex) {
                SolnoTia.Backend.Global.LogEvent(this.GetType(), ex, false, true, true, "p_MenuDebugInfoLog_Click");
            }
        }
        /// <summary>
        /// Opens the log folder through the shell. There is no try block here, so a failure to open
        /// it propagates out of the click handler.
        /// </summary>
        private void p_MenuLogFolder_Click(object sender, EventArgs e) {
            Process.Start(Backend.Global.LogFolder);
        }
        /// <summary>
        /// Asks the backend to change the server it targets. The menu text records the current
        /// direction and is flipped only after the backend reports success.
        /// </summary>
        private void p_MenuSwitchServer_Click(object sender, EventArgs e) {
            try {

                Task.Run(() => {
                    // The text "Staging -> Production" sends "com"; any other text sends "dev".
                    // For example, after one successful switch the text reads "Production ->
                    // Staging", so the next click sends "dev".
                    string server = ((p_MenuSwitchServer.Text == "Staging -> Production") ? "com" : "dev");

                    RensaRix.Shared.Command response = p_Communicator.SendCommand(CommandIDs.SwitchStagingProduction, ResponseIDs.Standby_OK, server, 100).Result;
                    if (response != null) {
                        if (response.ResponseID.Equals(ResponseIDs.Response1)) {
                            SolnoTia.Backend.Global.LogEvent(this.GetType(), $"Switched servers successfully, debug mode was {p_DebugMode}", false, false, false, "p_MenuSwitchServer_Click", false);

                            // The label flips only inside the Response1 branch. A failed or null
                            // response therefore leaves the text unchanged, and the next click
                            // repeats the same request.
                            if (p_MenuSwitchServer.Text.Equals("Staging -> Production") == true) {
                                p_MenuSwitchServer.Text = "Production -> Staging";
                            } else {
                                p_MenuSwitchServer.Text = "Staging -> Production";
                            }
                        }
                        else {
                            SolnoTia.Backend.Global.LogEvent(this.GetType(), "Unable to switch servers: " + response.Info, false, false, false, "p_MenuSwitchServer_Click", false);
                        }
                    }
                    else {
                        SolnoTia.Backend.Global.LogEvent(this.GetType(), "SwitchStagingProduction command failed, something went wrong", false, false, false, "p_MenuSwitchServer_Click", false);
                    }

                });

            }
            catch(Exception ex) {
                SolnoTia.Backend.Global.LogEvent(this.GetType(), ex, false, true, true, "p_MenuSwitchServer_Click");
            }
        }

        /// <summary>
        /// Runs the command through cmd.exe /C with the "runas" verb, which asks Windows for
        /// elevation. The process starts in C:\ with no visible window, and the method returns only
        /// after the process exits.
        /// </summary>
        public static void ExecuteCommand(string command) {
            var proc = Process.Start(new ProcessStartInfo("cmd.exe", "/C " + command) {
                CreateNoWindow = true,
                WindowStyle = ProcessWindowStyle.Hidden,
                UseShellExecute = true,
                Verb = "runas",
                WorkingDirectory = @"C:\"
            });

            // Spins while pumping the message loop with DoEvents so the form keeps painting during
            // the wait. This also means other click handlers can run before this method returns.
            while (!proc.HasExited) {
                Application.DoEvents();
            }

            // Close releases the process handle after exit, and Dispose frees the Process object.
            proc.Close();
            proc.Dispose();

        }
        
        /// <summary>
        /// Installs the AV service by running its executable, found next to this assembly, with
        /// --install and a log file named after the service in the log folder. The executable is
        /// launched through elevated cmd.exe.
        /// </summary>
        private void p_MenuInstallAVService_Click(object sender, EventArgs e) {
            try {
                Task installationTask = Task.Run(() => {
                    // The directory of the executing assembly is where the service executable,
                    // named after AVUtils.ServiceName, is expected to be.
                    string executableDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                    string AVServiceExe = AVUtils.ServiceName + ".exe";


                    // Logs the exact argument string that is passed to cmd.exe below, built with
                    // the same EscapeArguments call.
                    SolnoTia.Backend.Global.LogEvent(this.GetType(), $"DEBUG AVServiceInstall, arguments: " + RensaRix.Shared.Utilities.EscapeArguments("/C", Path.Combine(executableDirectory, AVServiceExe), "--install", "--logfile", Path.Combine(Global.LogFolder, AVUtils.ServiceName + ".txt")), false, false, false, "p_MenuInstallAVService_Click", false);

                    Process proc = new Process();
                    ProcessStartInfo startInfo = new ProcessStartInfo();
                    startInfo.FileName = "cmd.exe";
                    // The "runas" verb only takes effect through shell execution, so
                    // UseShellExecute must stay true.
                    startInfo.UseShellExecute = true;
                    startInfo.Verb = "runas";
                    startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    startInfo.Arguments = Utilities.EscapeArguments("/C", Path.Combine(executableDirectory, AVServiceExe), "--install", "--logfile", Path.Combine(Global.LogFolder, AVUtils.ServiceName + ".txt"));
                    proc.StartInfo = startInfo;
                    // Start returns as soon as the process is launched. Completion of this task
                    // therefore means the elevated process was started, not that installation
                    // finished. If Start throws, for example because the elevation prompt is
                    // declined, the task ends faulted and the exception is not rethrown into the
                    // catch below.
                    proc.Start();
                });

                // Pumps messages until the launch task completes, so the window keeps responding
                // while the elevation prompt is open.
                while (!installationTask.IsCompleted) {
                    Application.DoEvents();
                }
            }
            catch (Exception ex) {
                SolnoTia.Backend.Global.LogEvent(this.GetType(), ex, false, true, true, "p_MenuInstallAVService_Click");
            }
        }
        /// <summary>
        /// Same as the install handler, except it passes --uninstall to the service executable with
        /// the same log file argument.
        /// </summary>
        private void p_MenuUninstallAVService_Click(object sender, EventArgs e) {
            try {
                Task uninstallationTask = Task.Run(() => {
                    string executableDirectory = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                    string AVServiceExe = AVUtils.ServiceName + ".exe";


                    // Logs the argument string that is passed to cmd.exe below.
                    SolnoTia.Backend.Global.LogEvent(this.GetType(), $"DEBUG AVServiceUninstall, arguments: " + Utilities.EscapeArguments("/C", Path.Combine(executableDirectory, AVServiceExe), "--uninstall", "--logfile", Path.Combine(Global.LogFolder, AVUtils.ServiceName + ".txt")), false, false, false, "p_MenuUninstallAVService_Click", false);

                    Process proc = new Process();
                    ProcessStartInfo startInfo = new ProcessStartInfo();
                    startInfo.FileName = "cmd.exe";
                    startInfo.UseShellExecute = true;
                    startInfo.Verb = "runas";
                    startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    startInfo.Arguments = Utilities.EscapeArguments("/C", Path.Combine(executableDirectory, AVServiceExe), "--uninstall", "--logfile", Path.Combine(Global.LogFolder, AVUtils.ServiceName + ".txt"));
                    proc.StartInfo = startInfo;
                    // As with install, only the launch is awaited by the loop below, not the
                    // uninstall itself.
                    proc.Start();
                });

                // Keeps the UI responsive until the background launch task has completed.
                while (!uninstallationTask.IsCompleted) {
                    Application.DoEvents();
                }
            }
            catch (Exception ex) {
                SolnoTia.Backend.Global.LogEvent(this.GetType(), ex, false, true, true, "p_MenuUninstallAVService_Click");
            }
        }



        /// <summary>
        /// Starts the Windows service with "sc start" from elevated cmd.exe. sc hands any text
        /// after the service name to the service as start arguments, so the --logfile pair reaches
        /// the service.
        /// </summary>
        private void p_Start_AV_Service(object sender, EventArgs e) {
            try {
                Process proc = new Process();
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.FileName = "cmd.exe";
                startInfo.UseShellExecute = true;
                startInfo.Verb = "runas";
                // The log file path is wrapped in quotes so a path that contains spaces stays a
                // single argument.
                startInfo.Arguments = "/c sc start " + AVUtils.ServiceName + " --logfile \"" + Backend.Global.LogFile + "\"";
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                proc.StartInfo = startInfo;
                // The handler does not wait for the process and does not check its exit code; only
                // an exception thrown while launching is logged.
                proc.Start();
            }
            catch (Exception ex) {
                // Two entries are logged for each failure: a message that contains the exception
                // text, then the exception itself with the other logging flags.
                SolnoTia.Backend.Global.LogEvent(this.GetType(), $"Service controller failed to start AV service, {ex} - {ex.Message}", false, false, false, "p_Start_AV_Service", false);
                SolnoTia.Backend.Global.LogEvent(this.GetType(), ex, false, true, true, "p_Start_AV_Service");
            }
        }
        /// <summary>
        /// Stops the service with "sc stop" from elevated cmd.exe. As with start, only a failure to
        /// launch is caught and logged.
        /// </summary>
        private void p_Stop_AV_Service(object sender, EventArgs e) {
            try {


                Process proc = new Process();
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.FileName = "cmd.exe";
                startInfo.UseShellExecute = true;
                startInfo.Verb = "runas";
                startInfo.Arguments = "/c sc stop " + AVUtils.ServiceName;
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                proc.StartInfo = startInfo;
                proc.Start();
            }
            catch (Exception ex) {
                SolnoTia.Backend.Global.LogEvent(this.GetType(), $"Service controller failed to stop AV service, {ex} - {ex.Message}", false, false, false, "p_Stop_AV_Service", false);
                SolnoTia.Backend.Global.LogEvent(this.GetType(), ex, false, true, true, "p_Stop_AV_Service");
            }
        }

        /// <summary>
        /// Runs on the UI thread, and .Result blocks the window until the backend answers the
        /// UninstallAV command. The outcome is shown to the user as an antivirus alert.
        /// </summary>
        private void p_Uninstall_AV_Click(object sender, EventArgs e)
        {
            try
            {
                // This response is not checked for null. A null response, null Info or JSON that
                // cannot be parsed throws on the next lines, and the catch logs it; no alert is
                // added in that case.
                RensaRix.Shared.Command response = p_Communicator.SendCommand(CommandIDs.UninstallAV, ResponseIDs.Standby_OK, "", 100).Result;
                // Info holds a JSON ServiceResponse, and its bool Data field is the uninstall
                // result.
                RensaRix.Shared.ServiceResponse<RensaRix.Shared.AV.AVM_Status_Code, bool> uninstallSucessful = JsonConvert.DeserializeObject<RensaRix.Shared.ServiceResponse<RensaRix.Shared.AV.AVM_Status_Code, bool>>(response.Info);

                // Data false produces the failure alert; only true produces "AV uninstalled".
                if (uninstallSucessful.Data == true)
                {
                    debug_Add_AV_Alert("AV uninstalled", Backend.AlertSeverity.Antivirus);
                }
                else
                {
                    debug_Add_AV_Alert("AV failed to uninstall", Backend.AlertSeverity.Antivirus);
                }



            }
            catch (Exception ex)
            {
                SolnoTia.Backend.Global.LogEvent(this.GetType(), $"Uninstalling AV failed {ex} - {ex.Message}", false, false, false, "p_Uninstall_AV_Click", false);
                SolnoTia.Backend.Global.LogEvent(this.GetType(), ex, false, true, true, "p_Uninstall_AV_Click");
            }
        }



        /// <summary>
        /// Follows the same pattern as the property log, using the DetectionBook command: it runs
        /// on a pool thread, and its result goes only to the log.
        /// </summary>
        private void p_DetectionBook_Click(object sender, EventArgs e) {
            try {


                Task.Run(() => {


                    // .Result blocks the pool thread. null, Response1 and any other response ID
                    // each lead to their own log message.
                    RensaRix.Shared.Command response = p_Communicator.SendCommand(CommandIDs.DetectionBook, ResponseIDs.Standby_OK, "", 100).Result;
                    if (response != null) {
                        if (response.ResponseID.Equals(ResponseIDs.Response1)) {
                            SolnoTia.Backend.Global.LogEvent(this.GetType(), "Logged Detection Book successfully: " + response.Info, false, false, false, "p_DetectionBook_Click", false);
                        }
                        else {
                            SolnoTia.Backend.Global.LogEvent(this.GetType(), "Unable to log detection book: " + response.Info, false, false, false, "p_DetectionBook_Click", false);
                        }
                    }
                    else {
                        SolnoTia.Backend.Global.LogEvent(this.GetType(), "DetectionBook command failed, something went wrong", false, false, false, "p_DetectionBook_Click", false);
                    }


                });
            }
            catch (Exception ex) {
                SolnoTia.Backend.Global.LogEvent(this.GetType(), ex, false, true, true, "p_DetectionBook_Click");
            }
        }
        /// <summary>
        /// Changes only the item's text; no other state is touched.
        /// </summary>
        private void p_MenuDebugCanary_Click(object sender, EventArgs e) {
            p_MenuDebugCanary.Text = "Canary...";
        }
        /// <summary>
        /// Adds 15 sample alerts to p_Alerts, three passes of five severities, then redraws the
        /// alert list.
        /// </summary>
        private void p_MenuDebugAlerts_Click(object sender, EventArgs e) {
            try {
                int count = 0;
                VirtualAlert alert_object = null;

                //Create dummy alerts
                for (int i = 0; i < 3; i++) {
                    // count is 1, 2 and 3 on the three passes. For example, the second pass
                    // creates "Warning Alert #2" and "High Severity Alert #2".
                    count += 1;

                    alert_object = new VirtualAlert($"Application Alert #{count}", "This is just a test alert", "https://support.product.example/support/solutions/", AlertSeverity.Application);
                    // Sample alerts are connected to the same AlertClicked and AlertButtonClicked
                    // handlers as other alerts, so clicking a sample goes through that same path.
                    alert_object.AlertClicked += new EventHandler(AlertClicked);
                    alert_object.ButtonClicked += new EventHandler(AlertButtonClicked);

                    // Each alert is added right after its handlers are attached, and the same
                    // local variable is then reused for the next severity.
                    p_Alerts.Add(alert_object);

                    alert_object = new VirtualAlert($"Information Alert #{count}", "This is just a test alert", "https://support.product.example/support/solutions/", AlertSeverity.Information);
                    alert_object.AlertClicked += new EventHandler(AlertClicked);
                    alert_object.ButtonClicked += new EventHandler(AlertButtonClicked);

                    p_Alerts.Add(alert_object);

                    alert_object = new VirtualAlert($"Warning Alert #{count}", "This is just a test alert", "https://support.product.example/support/solutions/", AlertSeverity.Warning);
                    alert_object.AlertClicked += new EventHandler(AlertClicked);
                    alert_object.ButtonClicked += new EventHandler(AlertButtonClicked);

                    p_Alerts.Add(alert_object);

                    alert_object = new VirtualAlert($"Low Severity Alert #{count}", "This is just a test alert", "https://support.product.example/support/solutions/", AlertSeverity.Low);
                    alert_object.AlertClicked += new EventHandler(AlertClicked);
                    alert_object.ButtonClicked += new EventHandler(AlertButtonClicked);

                    p_Alerts.Add(alert_object);

                    alert_object = new VirtualAlert($"High Severity Alert #{count}", "This is just a test alert", "https://support.product.example/support/solutions/", AlertSeverity.High);
                    alert_object.AlertClicked += new EventHandler(AlertClicked);
                    alert_object.ButtonClicked += new EventHandler(AlertButtonClicked);

                    p_Alerts.Add(alert_object);
                }

                // Runs UpdateAlerts on the control's own thread when this handler is called from
                // another thread, and calls it directly otherwise.
                if (InvokeRequired) {
                    Invoke(new Action(() => {
                        UpdateAlerts(true);
                    }));
                }
                else {
                    UpdateAlerts(true);
                }
            }
            catch (Exception ex) {
                SolnoTia.Backend.Global.LogEvent(this.GetType(), ex, false, true, true, "p_MenuDebugAlerts_Click");
            }
        }
        /// <summary>
        /// Same as the sample-alert handler, but it fills p_Threats and redraws through
        /// UpdateThreats.
        /// </summary>
        private void p_MenuDebugThreats_Click(object sender, EventArgs e) {
            try {
                int count = 0;
                VirtualAlert alert_object = null;

                //Create dummy alerts
                for (int i = 0; i < 3; i++) {
                    count += 1;

                    // Titles, text and severities match the sample alerts, so the two lists can be
                    // compared side by side.
                    alert_object = new VirtualAlert($"Application Alert #{count}", "This is just a test alert", "https://support.product.example/support/solutions/", AlertSeverity.Application);
                    alert_object.AlertClicked += new EventHandler(AlertClicked);
                    alert_object.ButtonClicked += new EventHandler(AlertButtonClicked);

                    p_Threats.Add(alert_object);

                    alert_object = new VirtualAlert($"Information Alert #{count}", "This is just a test alert", "https://support.product.example/support/solutions/", AlertSeverity.Information);
                    alert_object.AlertClicked += new EventHandler(AlertClicked);
                    alert_object.ButtonClicked += new EventHandler(AlertButtonClicked);

                    p_Threats.Add(alert_object);

                    alert_object = new VirtualAlert($"Warning Alert #{count}", "This is just a test alert", "https://support.product.example/support/solutions/", AlertSeverity.Warning);
                    alert_object.AlertClicked += new EventHandler(AlertClicked);
                    alert_object.ButtonClicked += new EventHandler(AlertButtonClicked);

                    p_Threats.Add(alert_object);

                    alert_object = new VirtualAlert($"Low Severity Alert #{count}", "This is just a test alert", "https://support.product.example/support/solutions/", AlertSeverity.Low);
                    alert_object.AlertClicked += new EventHandler(AlertClicked);
                    alert_object.ButtonClicked += new EventHandler(AlertButtonClicked);

                    p_Threats.Add(alert_object);

                    alert_object = new VirtualAlert($"High Severity Alert #{count}", "This is just a test alert", "https://support.product.example/support/solutions/", AlertSeverity.High);
                    alert_object.AlertClicked += new EventHandler(AlertClicked);
                    alert_object.ButtonClicked += new EventHandler(AlertButtonClicked);

                    p_Threats.Add(alert_object);
                }

                // Runs UpdateThreats on the control's thread when InvokeRequired is true.
                if (InvokeRequired) {
                    Invoke(new Action(() => {
                        UpdateThreats(true);
                    }));
                }
                else {
                    UpdateThreats(true);
                }
            }
            catch (Exception ex) {
                SolnoTia.Backend.Global.LogEvent(this.GetType(), ex, false, true, true, "p_MenuDebugThreats_Click");
            }
        }

        /// <summary>
        /// Hides the scan panel, and stops if BusyOrWaiting reports true. Otherwise it brings the
        /// window up and toggles the VPN with empty strings, null, false flags and 0.
        /// </summary>
        private void p_MenuToggleVPN_Click(object sender, EventArgs e) {
            if (p_PanelScan.Visible) {
                p_PanelScan.Hide(false, false);
            }
            // When BusyOrWaiting returns true the click is dropped, so a second action cannot
            // start while another is running. The scan panel is still hidden, because that happens
            // first.
            if (BusyOrWaiting(true, true)) return;
            // The window is shown before ToggleVPN, so any output from the toggle appears in a
            // visible window.
            ShowWindow(true);
            ToggleVPN("", "", null, false, false, false, 0);

        }
        /// <summary>
        /// Opens the VPN settings view. Unlike the VPN toggle, it is wrapped in a try block and
        /// does not call ShowWindow.
        /// </summary>
        private void p_MenuVPNSettings_Click(object sender, EventArgs e) {
            try {
                if (p_PanelScan.Visible) {
                    p_PanelScan.Hide(false, false);
                }
                if (BusyOrWaiting(true, true)) return;
                LoadVPNSettings(true, 0);

            }
            catch (Exception ex) {
                SolnoTia.Backend.Global.LogEvent(this.GetType(), ex, false, true, true, "p_MenuVPNSettings_Click");
            }
        }
        /// <summary>
        /// Opens the advanced VPN settings using the same hide, busy-check and load sequence.
        /// </summary>
        private void p_MenuAdvancedVPNSettings_Click(object sender, EventArgs e) {
            try {
                if (p_PanelScan.Visible) {
                    p_PanelScan.Hide(false, false);
                }
                if (BusyOrWaiting(true, true)) return;
                LoadAdvancedVPNSettings(true, 0);


            }
            catch (Exception ex) {
                SolnoTia.Backend.Global.LogEvent(this.GetType(), ex, false, true, true, "p_MenuAdvancedVPNSettings_Click");
            }
        }
        /// <summary>
        /// Opens the location list using the same hide, busy-check and load sequence.
        /// </summary>
        private void p_MenuChooseLocation_Click(object sender, EventArgs e) {
            try {
                if (p_PanelScan.Visible) {
                    p_PanelScan.Hide(false, false);
                }
                if (BusyOrWaiting(true, true)) return;
                LoadLocations(true, 0);

            }
            catch (Exception ex) {
                SolnoTia.Backend.Global.LogEvent(this.GetType(), ex, false, true, true, "p_MenuChooseLocation_Click");
            }
        }

        /// <summary>
        /// Shows the window and toggles antivirus protection once the busy check passes. This
        /// handler has no try block, so exceptions leave the handler.
        /// </summary>
        private void p_MenuToggleAntivirus_Click(object sender, EventArgs e) {
            if (p_PanelScan.Visible) {
                p_PanelScan.Hide(false, false);
            }
            if (BusyOrWaiting(true, true)) return;
            ShowWindow(true);
            ToggleAntivirus();

        }
        /// <summary>
        /// Opens the manual scan view. LoadManualScan takes only the flag and not the trailing 0
        /// that the other Load calls pass.
        /// </summary>
        private void p_MenuManualScan_Click(object sender, EventArgs e) {
            if (p_PanelScan.Visible) {
                p_PanelScan.Hide(false, false);
            }
            if (BusyOrWaiting(true, true)) return;
            LoadManualScan(true);
        }
        /// <summary>
        /// Opens the antivirus settings view; like the other antivirus handlers, it has no try
        /// block.
        /// </summary>
        private void p_MenuAntivirusSettings_Click(object sender, EventArgs e) {
            if (p_PanelScan.Visible) {
                p_PanelScan.Hide(false, false);
            }
            if (BusyOrWaiting(true, true)) return;
            LoadAntivirusSettings(true, 0);

        }

        /// <summary>
        /// Opens the subscription view after the scan panel is hidden and the busy check passes.
        /// </summary>
        private void p_MenuMySubscription_Click(object sender, EventArgs e) {
            try {

                if (p_PanelScan.Visible) {
                    p_PanelScan.Hide(false, false);
                }
                if (BusyOrWaiting(true, true)) return;
                ShowMySubscription(true);
            }
            catch (Exception ex) {
                SolnoTia.Backend.Global.LogEvent(this.GetType(), ex, false, true, true, "p_MenuMySubscription_Click");
            }
        }
        /// <summary>
        /// Opens account settings with the flag combination true, true, false, false.
        /// </summary>
        private void p_MenuAccountSettings_Click(object sender, EventArgs e) {
            try {

                if (p_PanelScan.Visible) {
                    p_PanelScan.Hide(false, false);
                }
                if (BusyOrWaiting(true, true)) return;
                ShowSettings(true, true, false, false);
            }
            catch (Exception ex) {
                SolnoTia.Backend.Global.LogEvent(this.GetType(), ex, false, true, true, "p_MenuAccountSettings_Click");
            }
        }
        /// <summary>
        /// Opens the application settings view using the shared navigation sequence.
        /// </summary>
        private void p_MenuAppSettings_Click(object sender, EventArgs e) {
            try {

                if (p_PanelScan.Visible) {
                    p_PanelScan.Hide(false, false);
                }
                if (BusyOrWaiting(true, true)) return;
                LoadAppSettings(true, 0);
            }
            catch (Exception ex) {
                SolnoTia.Backend.Global.LogEvent(this.GetType(), ex, false, true, true, "p_MenuAppSettings_Click");
            }
        }
        /// <summary>
        /// Opens the add-ons view using the shared navigation sequence.
        /// </summary>
        private void p_MenuAddons_Click(object sender, EventArgs e) {
            try {

                if (p_PanelScan.Visible) {
                    p_PanelScan.Hide(false, false);
                }
                if (BusyOrWaiting(true, true)) return;
                LoadAddons(true, 0);
            }
            catch (Exception ex) {
                SolnoTia.Backend.Global.LogEvent(this.GetType(), ex, false, true, true, "p_MenuAddons_Click");
            }
        }

        /// <summary>
        /// Shows the window first and then calls Logout, so logging out happens in a visible
        /// window.
        /// </summary>
        private void p_MenuLogOut_Click(object sender, EventArgs e) {
            try {

                if (p_PanelScan.Visible) {
                    p_PanelScan.Hide(false, false);
                }

                // The busy check also applies here, so logging out is refused while an operation
                // is running.
                if (BusyOrWaiting(true, true)) return;
                ShowWindow(true);
                Logout(true);

            }
            catch (Exception ex) {
                SolnoTia.Backend.Global.LogEvent(this.GetType(), ex, false, true, true, "p_MenuLogOut_Click");
            }
        }
        /// <summary>
        /// Declared async void because it is an event handler. Exceptions from the awaited
        /// CloseWindow are caught by the catch below. There is no BusyOrWaiting check, so Exit runs
        /// even while another operation is busy.
        /// </summary>
        private async void p_MenuExit_Click(object sender, EventArgs e) {
            try {

                if (p_PanelScan.Visible) {
                    p_PanelScan.Hide(false, false);
                }
                await CloseWindow(true, true);

            }
            catch (Exception ex) {
                SolnoTia.Backend.Global.LogEvent(this.GetType(), ex, false, true, true, "p_MenuExit_Click");
            }
        }

        #endregion
        /// <summary>
        /// Runs each time the context menu opens. It hides p_MenuVPN, then assigns bitmaps to
        /// visible items in three menus with SetMenuItemInfo, addressing each item by its position
        /// in the native menu.
        /// </summary>
        private void p_ContextMenu_Popup(object sender, EventArgs e) {
            try {
                p_MenuVPN.Hide();

                // fMask : 128u => Specifies that the fBitmap member is valid or to be set.
                // See here : https://msdn.microsoft.com/en-us/library/windows/desktop/ms647578(v=vs.85).aspx

                MENUITEMINFO menu_item = new MENUITEMINFO();
                // Declared here and reset before each menu's loop below.
                uint currentMenuIndex = 0;

                //VIRTUAL VPN MENU ITEMS (bitm)

                menu_item = new MENUITEMINFO();
                // Positions restart at 0 for each menu, because SetMenuItemInfo is called per menu
                // handle.
                currentMenuIndex = 0;

                // cbSize must hold the size of the structure for Win32 to accept it; it is set
                // again for each new structure.
                menu_item.cbSize = (uint)Marshal.SizeOf(typeof(MENUITEMINFO));
                menu_item.fMask = 128u;

                // Only visible items advance the position. For example, with items A hidden, B
                // visible and C visible, B is set at position 0 and C at position 1. A visible
                // item that has no bitmap still moves the position on.
                foreach (MenuItem currentMenuItem in p_ContextMenuVPN.MenuItems) {
                    //Note: I think I do this because if the Item menu is not visible, its index takes on -1 so it will not display other image icons correctly.
                    if (currentMenuItem.Visible == true) {
                        // TryGetValue writes the bitmap directly into hbmpItem. Only items found
                        // in VPNBitmaps are updated, and passing true makes currentMenuIndex a
                        // position rather than a command identifier.
                        if (Global.VPNBitmaps.TryGetValue(currentMenuItem, out menu_item.hbmpItem)) {
                            Win32.SetMenuItemInfo(p_ContextMenuVPN.Handle, currentMenuIndex, true, ref menu_item);
                        }
                        currentMenuIndex++;
                    }
                }


                //VIRTUAL ANTIVIRUS MENU ITEMS (bitm)

                menu_item = new MENUITEMINFO();
                currentMenuIndex = 0;

                menu_item.cbSize = (uint)Marshal.SizeOf(typeof(MENUITEMINFO));
                menu_item.fMask = 128u;

                foreach (MenuItem currentMenuItem in p_ContextMenuAntivirus.MenuItems) {
                    //Note: I think I do this because if the Item menu is not visible, its index takes on -1 so it will not display other image icons correctly.
                    if (currentMenuItem.Visible == true) {
                        // Looks items up in AntivirusBitmaps and updates the antivirus submenu by
                        // position, in the same way as the VPN loop.
                        if (Global.AntivirusBitmaps.TryGetValue(currentMenuItem, out menu_item.hbmpItem)) {
                            Win32.SetMenuItemInfo(p_ContextMenuAntivirus.Handle, currentMenuIndex, true, ref menu_item);
                        }
                        currentMenuIndex++;
                    }
                }



                //VIRTUAL CONTEXT MENU ITEMS (bitm)

                menu_item = new MENUITEMINFO();
                // Restarts at position 0 for the top-level context menu.
                currentMenuIndex = 0;
                
                menu_item.cbSize = (uint) Marshal.SizeOf(typeof(MENUITEMINFO));
                menu_item.fMask = 128u;

                foreach (MenuItem currentMenuItem in p_ContextMenu.MenuItems) {
                    //Note: I think I do this because if the Item menu is not visible, it's index takes on -1 so it will not display other image icons correctly.
                    if(currentMenuItem.Visible == true) {
                        // Uses MenuBitmaps for top-level items. An item with no entry keeps
                        // whatever bitmap it already had, because SetMenuItemInfo is not called
                        // for it.
                        if(Global.MenuBitmaps.TryGetValue(currentMenuItem, out menu_item.hbmpItem)) {
                            Win32.SetMenuItemInfo(p_ContextMenu.Handle, currentMenuIndex, true, ref menu_item);
                        }
                        currentMenuIndex++;
                    }
                }
            }
            catch (Exception ex) {
                // A failure in any of the three loops skips the menus after it; the exception is
                // only logged, and the menu still opens.
                SolnoTia.Backend.Global.LogEvent(this.GetType(), ex, false, true, true, "p_ContextMenu_Popup");
            }
        }
        #endregion
    }
}
