/*
 * Registers, removes, starts and stops the antivirus host service by running installutil.exe or
 * sc.exe as hidden child processes and judging success from the text they print. Each method
 * builds a ProcessStartInfo with redirected streams, attaches handlers that log each line and may
 * set a captured local result flag, starts the process, drains both streams and waits for exit
 * before returning that flag. On Linux every method returns early without launching a process. Any
 * exception is logged and becomes false. The methods share no state beyond Global.AppPath,
 * Global.LogFile and AVUtils.ServiceName, so they can be called in any order.
 */
using System;
using System.Diagnostics;
using System.IO;

using RensaRix.Shared.AV;

namespace BelneDor.Backend
{
    public class AVServiceUtils
    {
        /// <summary>
        /// Installs the antivirus service using installUtil.exe
        /// </summary>
        /// <returns>True if success, false if failure</returns>
        public static bool InstallAVService()
        {
            // Failures in path building, process start or the file deletions below all land in the
            // catch, are logged, and the method returns false.
            try
            {
                // On Linux the engine came with the programs in av/bin and runs inside this
                // service: installing checks that it loads with every export the Wrapper binds.
                if (RensaRix.Shared.Platform.IsLinux)
                {
                    // The result is whatever the Wrapper's FreeLibrary call returns; an exception
                    // thrown while building the Wrapper is caught below and yields false.
                    return new kavsdk8l3.Wrapper(Path.Combine(Global.AppPath, "av", "bin")).FreeLibrary();
                }

                // The path is fixed to the .NET Framework 4 folder under the Windows directory, so
                // with a Windows directory of C:\Windows it becomes
                // C:\Windows\Microsoft.NET\Framework\v4.0.30319\installutil.exe.
                String installUtilEXE = Environment.GetFolderPath(Environment.SpecialFolder.Windows) + "\\Microsoft.NET\\Framework\\v4.0.30319\\installutil.exe";

                // Install starts as true and only turns false when stderr delivers a non-blank
                // line; stdout is redirected but not inspected here.
                bool result = true;

                ProcessStartInfo info = new ProcessStartInfo();
                info.FileName = installUtilEXE;
                info.WorkingDirectory = Path.GetDirectoryName(installUtilEXE);
                // The path is wrapped in quotes so an application folder containing spaces still
                // reaches installutil as a single argument.
                info.Arguments = '"' + Path.Combine(Global.AppPath, AVUtils.ServiceName + ".exe") + '"';
                info.RedirectStandardOutput = true;
                info.RedirectStandardError = true;
                // UseShellExecute must be false for the streams to be redirected; CreateNoWindow
                // keeps the console tool hidden.
                info.UseShellExecute = false;
                info.CreateNoWindow = true;

                Process process = new Process();
                // Stream handlers run on thread-pool threads as lines arrive and write the
                // captured local result.
                process.ErrorDataReceived += (sender, e) =>
                {
                    if (!String.IsNullOrWhiteSpace(e.Data))
                    {
                        result = false;
                        Global.LogEvent(typeof(AVServiceUtils), new Exception(e.Data), false, true, true, "InstallAVService");
                    }
                };

                process.StartInfo = info;

                process.EnableRaisingEvents = true;

                process.Start();
                // Both streams are read asynchronously after Start so that neither pipe fills and
                // blocks the child while WaitForExit is pending.
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
                // The parameterless WaitForExit also waits for the redirected streams to reach
                // end-of-file, so every handler has finished before result is read.
                process.WaitForExit();

                // These three leftover files are cleared from the application folder when present,
                // whether or not the install succeeded.
                if (File.Exists(Path.Combine(Global.AppPath, "RensaRixAV.InstallLog")))
                    File.Delete(Path.Combine(Global.AppPath, "RensaRixAV.InstallLog"));

                if (File.Exists(Path.Combine(Global.AppPath, "RensaRixAV.InstallState")))
                    File.Delete(Path.Combine(Global.AppPath, "RensaRixAV.InstallState"));

                if (File.Exists(Path.Combine(Global.AppPath, "InstallUtil.InstallLog")))
                    File.Delete(Path.Combine(Global.AppPath, "InstallUtil.InstallLog"));

                return result;
            }
            catch (Exception e)
            {
                Global.LogEvent(typeof(AVServiceUtils), e, false, true, true, "InstallAVService");
            }

            return false;
        }

        /// <summary>
        /// Uninstalls the antivirus service using installUtil.exe
        /// </summary>
        /// <returns>True if success, false if failure</returns>
        public static bool UninstallAVService()
        {
            try
            {
                // On Linux no host service was registered: the engine stays in av/bin with the
                // programs, which the uninstaller removes.
                if (RensaRix.Shared.Platform.IsLinux)
                {
                    return true;
                }

                String installUtilEXE = Environment.GetFolderPath(Environment.SpecialFolder.Windows) + "\\Microsoft.NET\\Framework\\v4.0.30319\\installutil.exe";

                // Uninstall starts as false and becomes true only when a stdout line contains
                // "successfully removed"; stderr lines are logged but leave the result unchanged.
                bool result = false;

                ProcessStartInfo info = new ProcessStartInfo();
                info.FileName = installUtilEXE;
                info.WorkingDirectory = Path.GetDirectoryName(installUtilEXE);
                // The "/u" switch runs installutil in uninstall mode against the same quoted
                // service executable.
                info.Arguments = "/u " + '"' + Path.Combine(Global.AppPath, AVUtils.ServiceName + ".exe") + '"';
                info.RedirectStandardOutput = true;
                info.RedirectStandardError = true;
                info.UseShellExecute = false;
                info.CreateNoWindow = true;

                Process process = new Process();
                process.ErrorDataReceived += (sender, e) =>
                {
                    if (!String.IsNullOrWhiteSpace(e.Data))
                        Global.LogEvent(typeof(AVServiceUtils), new Exception(e.Data), false, true, true, "UninstallAVService");
                };

                process.OutputDataReceived += (sender, e) =>
                {
                    if (!String.IsNullOrWhiteSpace(e.Data))
                    {
                        // Each non-blank stdout line is logged as plain text before it is checked
                        // for the success phrase.
                        Global.LogEvent(typeof(AVServiceUtils), e.Data, false, false, false, "UninstallAVService", false);

                        if (e.Data.Contains("successfully removed"))
                            result = true;
                    }
                };

                process.StartInfo = info;

                process.EnableRaisingEvents = true;

                process.Start();
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
                process.WaitForExit();

                return result;
            }
            catch (Exception e)
            {
                Global.LogEvent(typeof(AVServiceUtils), e, false, true, true, "UninstallAVService");
            }

            return false;
        }

        /// <summary>
        /// Starts the antivirus service using sc.exe
        /// </summary>
        /// <returns>True if success, false if failure</returns>
        public static bool StartAVService()
        {
            try
            {
                // On Linux the engine runs inside this service: there is no host service to start.
                if (RensaRix.Shared.Platform.IsLinux)
                {
                    return true;
                }

                // sc.exe is taken from the system directory, for example
                // C:\Windows\System32\sc.exe.
                String scEXE = Environment.GetFolderPath(Environment.SpecialFolder.System) + "\\sc.exe";

                // Start reports false unless the sc output contains a PID line.
                bool result = false;

                ProcessStartInfo info = new ProcessStartInfo();
                info.FileName = scEXE;
                info.WorkingDirectory = Path.GetDirectoryName(scEXE);
                // Words after the service name are passed by sc to the service as start arguments,
                // here "--logfile" followed by the quoted log path.
                info.Arguments = "start " + AVUtils.ServiceName + " --logfile \"" + Global.LogFile + "\"";
                info.RedirectStandardOutput = true;
                info.RedirectStandardError = true;
                info.UseShellExecute = false;
                info.CreateNoWindow = true;

                Process process = new Process();
                process.ErrorDataReceived += (sender, e) =>
                {
                    if (!String.IsNullOrWhiteSpace(e.Data))
                        Global.LogEvent(typeof(AVServiceUtils), new Exception(e.Data), false, true, true, "StartAVService");
                };

                process.OutputDataReceived += (sender, e) =>
                {
                    if (!String.IsNullOrWhiteSpace(e.Data))
                    {
                        Global.LogEvent(typeof(AVServiceUtils), e.Data, false, false, false, "StartAVService", false);

                        // Any line containing the substring "PID" counts as success; sc prints the
                        // new process id in its status block once the start request is accepted.
                        if (e.Data.Contains("PID"))
                            result = true;
                    }
                };

                process.StartInfo = info;

                process.EnableRaisingEvents = true;

                process.Start();
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
                process.WaitForExit();

                return result;
            }
            catch (Exception e)
            {
                // The failure is logged twice: first as a text message embedding the exception,
                // then as the exception itself.
                Global.LogEvent(typeof(AVServiceUtils), $"Service controller failed to start AV service, {e} - {e.Message}", false, false, false, "StartAVService", false);
                Global.LogEvent(typeof(AVServiceUtils), e, false, true, true, "StartAVService");
            }

            return false;
        }

        /// <summary>
        /// Stops the antivirus service using sc.exe
        /// </summary>
        /// <returns>True if success, false if failure</returns>
        public static bool StopAVService()
        {
            try
            {
                // On Linux the engine runs inside this service: there is no host service to stop.
                if (RensaRix.Shared.Platform.IsLinux)
                {
                    return true;
                }

                // This uses the same sc.exe location as StartAVService.
                String scEXE = Environment.GetFolderPath(Environment.SpecialFolder.System) + "\\sc.exe";

                bool result = false;

                ProcessStartInfo info = new ProcessStartInfo();
                info.FileName = scEXE;
                info.WorkingDirectory = Path.GetDirectoryName(scEXE);
                // The stop command needs only the service name and passes no extra arguments.
                info.Arguments = "stop " + AVUtils.ServiceName;
                info.RedirectStandardOutput = true;
                info.RedirectStandardError = true;
                info.UseShellExecute = false;
                info.CreateNoWindow = true;

                Process process = new Process();
                process.ErrorDataReceived += (sender, e) =>
                {
                    if (!String.IsNullOrWhiteSpace(e.Data))
                        Global.LogEvent(typeof(AVServiceUtils), new Exception(e.Data), false, true, true, "StopAVService");
                };

                process.OutputDataReceived += (sender, e) =>
                {
                    if (!String.IsNullOrWhiteSpace(e.Data))
                    {
                        Global.LogEvent(typeof(AVServiceUtils), e.Data, false, false, false, "StopAVService", false);

                        // Success is taken from the presence of a SERVICE_EXIT_CODE line in the
                        // status block that sc prints; the code's value is not checked.
                        if (e.Data.Contains("SERVICE_EXIT_CODE"))
                            result = true;
                    }
                };

                process.StartInfo = info;

                process.EnableRaisingEvents = true;

                process.Start();
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
                process.WaitForExit();

                return result;
            }
            catch (Exception e)
            {
                // As in StartAVService, this logs a text message first and then the exception, and
                // the method returns false below.
                Global.LogEvent(typeof(AVServiceUtils), $"Service controller failed to stop AV service, {e} - {e.Message}", false, false, false, "StopAVService", false);
                Global.LogEvent(typeof(AVServiceUtils), e, false, true, true, "StopAVService");
            }

            return false;
        }
    }
}
