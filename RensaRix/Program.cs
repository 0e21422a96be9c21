using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using RensaRix.Backend;
using RensaRix.Frontend;
using RensaRix.Shared;

namespace RensaRix
{
    internal static class Program
    {
        private const int MSG_SET_WINDOW_FRONT = 201;

        /// <summary>
        /// Starts the launcher: "/hide" starts it hidden in the tray, "/update N" hands the update level to the UI.
        /// A second start hands the running instance's window to FormMain, which brings that window to the front
        /// and closes.
        /// </summary>
        [STAThread]
        private static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            var hideWindow = false;
            var updateLevel = 0;

            for (var i = 0; i < args.Length; i++)
            {
                if (args[i].ToLower().Equals("/hide"))
                    hideWindow = true;
                else if (args[i].ToLower().Equals("/update") && i + 1 < args.Length)
                    int.TryParse(args[++i], out updateLevel);
            }

            Global.UpdateLogFile(null);

            // Named mutexes and process names are not seen across Mono processes: the running instance is found
            // by a file holding its process id and window handle. On Linux a window of another process gets no
            // message, so a second start leaves a front file that the running instance looks for.
            var instanceFile = Path.Combine(Global.LogFolder, "RensaRix.instance");
            var frontFile = Path.Combine(Global.LogFolder, "RensaRix.front");
            var hWnd = FindInstance(instanceFile);

            using (var form = new FormMain(hideWindow, updateLevel, hWnd))
            {
                if (hWnd.Equals(IntPtr.Zero))
                {
                    // Hiding to the tray recreates the window, so each new handle is written again
                    form.HandleCreated += (sender, e) => File.WriteAllText(instanceFile,
                        Process.GetCurrentProcess().Id + " " + form.Handle);

                    if (Platform.IsLinux)
                    {
                        File.Delete(frontFile);

                        var timerFront = new Timer { Interval = 500, Enabled = true };

                        timerFront.Tick += (sender, e) =>
                        {
                            if (File.Exists(frontFile))
                            {
                                File.Delete(frontFile);
                                Win32.SendMessage(form.Handle, Win32.WM_USER, (IntPtr)MSG_SET_WINDOW_FRONT, form.Handle);
                            }
                        };
                    }
                }
                else if (Platform.IsLinux)
                {
                    File.WriteAllText(frontFile, hWnd.ToString());
                }

                Application.Run(form);
            }
        }

        /// <summary>
        /// The window handle of the instance that wrote the instance file, if that process still runs (it
        /// started before it wrote the file), or zero.
        /// </summary>
        private static IntPtr FindInstance(string instanceFile)
        {
            try
            {
                var values = File.ReadAllText(instanceFile).Split(' ');
                var process = Process.GetProcessById(int.Parse(values[0]));

                if (process.StartTime <= File.GetLastWriteTime(instanceFile))
                    return new IntPtr(long.Parse(values[1]));
            }
            catch
            {
                // No instance file, or its process has ended
            }

            return IntPtr.Zero;
        }
    }
}
