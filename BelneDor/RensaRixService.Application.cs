using System.Configuration;
using System.Diagnostics;
using System.IO;
using Newtonsoft.Json;
using RensaRix.Shared;
using BelneDor.Backend;
using BelneDor.Properties;

namespace BelneDor
{
    /// <summary>
    /// The application's commands: the log, the backend server, the update.
    /// </summary>
    public partial class RensaRixService
    {
        /// <summary>
        /// The UI tells the install folder and the log file to write to (a new one each day).
        /// </summary>
        private void LogFile(Command command)
        {
            LogFileInfo info = JsonConvert.DeserializeObject<LogFileInfo>(command.Info);
            Global.AppPath = info.AppPath;
            Global.LogFile = info.LogFile;
            Global.LogEvent(GetType(), $"Log file updated: {Global.LogFile}, Application path: {Global.AppPath}", methodName: "LogFile");
            Respond(command, true, StatusCodes.Request_Success, Global.LogFile);
        }

        /// <summary>
        /// Writes the service's settings and paths to the log, as the UI does with its own: the session's token and
        /// the tunnel's private key are shown as "[hidden]".
        /// </summary>
        private void LogProperties(Command command)
        {
            foreach (SettingsPropertyValue value in Settings.Default.PropertyValues)
            {
                bool secret = value.Name == "AuthToken" || value.Name == "PrivateKey";
                string text = secret ? (string.IsNullOrEmpty((string)value.PropertyValue) ? "" : "[hidden]") : JsonConvert.SerializeObject(value.PropertyValue);
                Global.LogEvent(GetType(), $"Settings.Default.{value.Name} {text}", methodName: "LogProperties");
            }
            Global.LogEvent(GetType(), $"Global.AppPath {Global.AppPath}, Global.LogFile {Global.LogFile}, Global.Server {Global.Server}", methodName: "LogProperties");
            Respond(command, true, StatusCodes.Request_Success, Global.LogFile);
        }

        /// <summary>
        /// The debug menu's switch between the production ("com") and the staging ("dev") backend.
        /// </summary>
        private void SwitchStagingProduction(Command command)
        {
            Global.Server = command.Info;
            Global.LogEvent(GetType(), $"Backend server: {Global.Server}", methodName: "SwitchStagingProduction");
            Respond(command, true, StatusCodes.Request_Success, Global.Server);
        }

        /// <summary>
        /// Sent by the UI on Linux, where the service runs the setup for it: the info is "folder" "desktop folder",
        /// the folder holding RensaRixSetup.exe and the user's desktop, which the setup gets as its argument. No
        /// answer is asked for.
        /// </summary>
        private void Update(Command command)
        {
            string[] folders = command.Info.Split('"');
            string setup = Path.Combine(folders[1], "RensaRixSetup.exe");
            if (File.Exists(setup))
            {
                Global.LogEvent(GetType(), "Launching RensaRix Setup: " + setup, methodName: "Update");
                Process.Start(new ProcessStartInfo(setup, Utilities.EscapeArguments(folders[3])) { WorkingDirectory = folders[1], UseShellExecute = false });
            }
            else
            {
                Global.LogEvent(GetType(), "Setup not found: " + setup, methodName: "Update");
            }
        }
    }
}
