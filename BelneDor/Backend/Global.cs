using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json;
using RensaRix.Sentry;
using RensaRix.Shared;
using BelneDor.Properties;

namespace BelneDor.Backend
{
    /// <summary>
    /// The service's paths and its log.
    /// </summary>
    public static class Global
    {
        private static readonly object p_LogLock = new object();

        /// <summary>
        /// When the last error was reported (see Report).
        /// </summary>
        private static DateTime p_LastSentryEvent;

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
        /// error, which with logLineNumbers (where it was logged from) is also reported (see Report). The callers pass
        /// their !DEBUG_* switches in show_line_numbers or debug: true there is a DEBUG line of a build without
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

            if (showWindow && logLineNumbers)
            {
                Report(type, message, line, false);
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
            if (showWindow && logLineNumbers)
            {
                Report(type, ex.GetType().Name + ": " + ex.Message, ex.ToString(), true);
            }
        }

        /// <summary>
        /// Sends a reported entry as an event to the error-report API (Settings.EventURL), at most one an hour, and
        /// hands its event id to the UI, which asks the user about it: an exception as FatalError (the crash-report
        /// form), a message as UserFeedback (the feedback form). The data is the report's subject, the details the
        /// event's message.
        /// </summary>
        private static void Report(Type type, string data, string details, bool fatal)
        {
            lock (p_LogLock)
            {
                if (RensaRixService.Instance == null || DateTime.Now < p_LastSentryEvent.AddHours(1))
                {
                    return;
                }
                p_LastSentryEvent = DateTime.Now;
            }
            Task.Run(async () =>
            {
                try
                {
                    using (UserFeedbackWebClient client = new UserFeedbackWebClient(data, string.Empty, fatal, string.Empty))
                    {
                        EventId eventId = JsonConvert.DeserializeObject<EventId>(client.UploadString(Settings.Default.EventURL,
                            JsonConvert.SerializeObject(new { level = fatal ? "fatal" : "error", logger = type.FullName, platform = "csharp", message = details })));
                        await RensaRixService.SendCommand(fatal ? CommandIDs.FatalError : CommandIDs.UserFeedback, ResponseIDs.Standby_OK,
                            JsonConvert.SerializeObject(new SentryDetails { Data = data, EventID = eventId.Id }));
                    }
                }
                catch (Exception ex)
                {
                    LogEvent(typeof(Global), ex, showWindow: false, logLineNumbers: false, methodName: "Report");
                }
            });
        }
    }
}
