using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using RensaRix.Shared;

namespace BelneDor.Backend
{
    /// <summary>
    /// The service's paths and its log.
    /// </summary>
    public static class Global
    {
        private static readonly object p_LogLock = new object();

        /// <summary>
        /// The install folder: the service's own folder until the UI sends the launcher's (CommandIDs.LogFile).
        /// </summary>
        public static string AppPath { get; set; } = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

        /// <summary>
        /// The folder of every program's log files, the same one the launcher, the UI and the uninstaller use.
        /// </summary>
        public static string LogFolder => Platform.LogFolder;

        /// <summary>
        /// The log file: today's log of the launcher until the UI sends the one it writes to (CommandIDs.LogFile).
        /// The WireGuard tunnel service process gets it as its argument.
        /// </summary>
        public static string LogFile { get; set; } = Path.Combine(LogFolder, string.Format("RensaRix_{0:yyyy-MM-dd}.txt", DateTime.Now));

        /// <summary>
        /// The tunnel's WireGuard configuration; the tunnel service and its adapter are named after it.
        /// </summary>
        public static string VPNConfigFile
        {
            get { return Path.Combine(AppPath, "RensaRix.conf"); }
        }

        /// <summary>
        /// The ring log the tunnel writes beside its configuration, which VPN.Service tails.
        /// </summary>
        public static string WGLogFile
        {
            get { return Path.Combine(AppPath, "log.bin"); }
        }

        /// <summary>
        /// Top-level domain of the account backend: "com" (production) or "dev" (staging), set by
        /// CommandIDs.SwitchStagingProduction.
        /// </summary>
        public static string Server { get; set; } = "com";

        /// <summary>
        /// Appends a line to the log file: time, type and method, and the message. showWindow marks the line as an
        /// error (a service has no window to show it in); logLineNumbers adds where it was logged from. The callers
        /// pass their !DEBUG_* switches in show_line_numbers or debug: true there is a DEBUG line of a build without
        /// netstandard.dll, which is left out. append is kept for the callers, which all pass false: every line is
        /// appended.
        /// </summary>
        public static void LogEvent(Type type, string message, bool append = false, bool showWindow = false, bool logLineNumbers = false,
            string methodName = "", bool show_line_numbers = false, bool debug = false)
        {
            if (show_line_numbers || debug)
            {
                return;
            }

            string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1}{2}: {3}{4}{5}", DateTime.Now, type.FullName,
                string.IsNullOrEmpty(methodName) ? string.Empty : "." + methodName, showWindow ? "Error: " : string.Empty, message,
                logLineNumbers ? Environment.NewLine + new StackTrace(1, true) : string.Empty);

            try
            {
                lock (p_LogLock)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(LogFile));
                    // The launcher and the UI write to the same file.
                    using (FileStream stream = new FileStream(LogFile, FileMode.Append, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete))
                    using (StreamWriter writer = new StreamWriter(stream))
                    {
                        writer.WriteLine(line);
                    }
                }
            }
            catch
            {
                // Nowhere left to report it
            }
        }

        /// <summary>
        /// Logs an exception: its type and message, or with logLineNumbers the whole exception (stack with line
        /// numbers, inner exceptions). writeEntry also writes it to the Windows event log of RensaRixService.
        /// writeYosemiteEntry names an outlet this build does not have; the log file holds the line.
        /// </summary>
        public static void LogEvent(Type type, Exception ex, bool append = false, bool showWindow = true, bool logLineNumbers = true,
            string methodName = "", bool writeEntry = false, bool writeYosemiteEntry = false)
        {
            string message = logLineNumbers ? ex.ToString() : ex.GetType().Name + ": " + ex.Message;
            LogEvent(type, message, append, showWindow, false, methodName);
            if (writeEntry && Platform.IsWindows && RensaRixService.Instance != null)
            {
                RensaRixService.Instance.EventLog.WriteEntry(type.FullName + ": " + message, EventLogEntryType.Error);
            }
        }
    }
}
