using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;
using RensaRix.Shared;

namespace RensaRix.Backend
{
    /// <summary>
    /// The launcher's log file and the helpers its window uses.
    /// </summary>
    public static class Global
    {
        private const int MSG_UPDATE_LOG_FILE = 200;

        private static readonly object p_LogLock = new object();

        /// <summary>
        /// The folder of every program's log files, the same one the uninstaller clears.
        /// </summary>
        public static string LogFolder => Platform.LogFolder;

        /// <summary>
        /// Today's log file of the launcher, which the UI writes to as well.
        /// </summary>
        public static string LogFile { get; private set; }

        /// <summary>
        /// Sets up graphics for smooth shapes and scaled images (highQuality), or for images drawn pixel for pixel.
        /// </summary>
        public static void AdjustGraphicsParams(Graphics graphics, bool highQuality)
        {
            if (highQuality)
            {
                graphics.SmoothingMode = SmoothingMode.AntiAlias;
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
                graphics.CompositingQuality = CompositingQuality.HighQuality;
            }
            else
            {
                graphics.SmoothingMode = SmoothingMode.None;
                graphics.InterpolationMode = InterpolationMode.NearestNeighbor;
                graphics.PixelOffsetMode = PixelOffsetMode.Half;
                graphics.CompositingQuality = CompositingQuality.Default;
            }
        }

        /// <summary>
        /// Puts a window above the others and gives it the focus.
        /// </summary>
        public static void BringToFront(Form form)
        {
            form.TopMost = true;
            form.TopMost = false;
            form.Activate();
        }

        /// <summary>
        /// Writes an event to the log file. log and notify are the UI's flags for its other outlets; the launcher
        /// has only its log file and writes every event there.
        /// </summary>
        public static void LogEvent(Type type, string message, bool log, bool notify, string methodName)
        {
            try
            {
                lock (p_LogLock)
                {
                    File.AppendAllText(LogFile, string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1}.{2}: {3}{4}", DateTime.Now, type.FullName,
                        methodName, message, Environment.NewLine));
                }
            }
            catch
            {
                // Nowhere left to report it
            }
        }

        public static void LogEvent(Type type, Exception ex, bool log, bool notify, string methodName)
        {
            LogEvent(type, ex.ToString(), log, notify, methodName);
        }

        /// <summary>
        /// Starts the log file of today (making its folder) and tells the UI, if loaded, to write to it too.
        /// </summary>
        public static void UpdateLogFile(UserControl control)
        {
            Directory.CreateDirectory(LogFolder);

            LogFile = Path.Combine(LogFolder, string.Format("RensaRix_{0:yyyy-MM-dd}.txt", DateTime.Now));

            if (control != null)
                Win32.SendMessage(control.Handle, Win32.WM_USER, (IntPtr)MSG_UPDATE_LOG_FILE, LogFile);
        }
    }
}
