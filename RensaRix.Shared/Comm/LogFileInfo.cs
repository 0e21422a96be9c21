namespace RensaRix.Shared
{
    /// <summary>
    /// Sent by the UI with CommandIDs.LogFile: the application folder and the log file the
    /// service should write to.
    /// </summary>
    public class LogFileInfo
    {
        public string AppPath { get; set; }
        public string LogFile { get; set; }

        public LogFileInfo(string appPath, string logFile)
        {
            AppPath = appPath;
            LogFile = logFile;
        }
    }
}
