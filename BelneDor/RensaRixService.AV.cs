using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using kavsdk8l3;
using kavsdk8l3.Enums;
using kavsdk8l3.Functions;
using kavsdk8l3.Structures;
using RensaRix.Shared;
using RensaRix.Shared.AV;
using BelneDor.AV;
using BelneDor.Backend;
using BelneDor.Properties;

namespace BelneDor
{
    /// <summary>
    /// The antivirus commands, answered through kavsdk8l3.Wrapper over the engine library in the install folder's
    /// av/bin. The engine keeps its files beside it: av/bases (databases; urls.deny is the URL deny-list), av/backup
    /// (the quarantine), av/temp, av/license (the engine's key file, which is not ours to make) and av/updates (the
    /// local folder UpdateDatabases takes the databases from). Exclusions are the service's: a scan skips an
    /// excluded object when the engine begins it.
    /// </summary>
    public partial class RensaRixService
    {
        private readonly object p_AVLock = new object();
        private Wrapper p_AVWrapper;
        private bool p_AVInitialized;
        private bool p_AVEnabled;
        private bool p_AVMonitorLoaded;

        /// <summary>
        /// InitializeAV's payload: the plan holds the antivirus features (cloud protection, protection tier,
        /// exclusions), which the UI enables only then; without it the engine runs with its defaults.
        /// </summary>
        private bool p_AVFullPlan;

        /// <summary>
        /// Automatic handling cures or deletes a threat (deleted ones are quarantined first); manual handling asks
        /// the UI (RequestAction).
        /// </summary>
        private CleaningMode p_AVCleaningMode = CleaningMode.KAV_CLEAN_DELETE;

        private string p_AVRestorePath;
        private PFNCALLBACKW p_AVCallback;
        private PFNCALLBACKW p_AVMonitorCallback;
        private readonly ConcurrentDictionary<IntPtr, ScanJob> p_AVJobs = new ConcurrentDictionary<IntPtr, ScanJob>();
        private int p_AVLastJob;
        private ScanJob p_AVMonitorJob;
        private ScanJob p_AVFullScan;
        private ScanJob p_AVCriticalScan;
        private LinkedList<FailedScan> p_AVFailedScans = new LinkedList<FailedScan>();
        private readonly LinkedList<ThreatInfo> p_AVDetectionBook = new LinkedList<ThreatInfo>();
        private readonly LinkedList<ThreatInfo> p_AVTerminatedThreats = new LinkedList<ThreatInfo>();
        private bool p_AVUpdating;
        private volatile bool p_AVUpdateCancel;
        private DateTime p_AVLastKSNInfo = DateTime.MinValue;
        private CancellationTokenSource p_AVInstall;

        private async Task AVCommandReceived(Command command)
        {
            switch (command.CommandID)
            {
                case CommandIDs.InstallAV:
                    await InstallAV(command);
                    break;
                case CommandIDs.UninstallAV:
                    await UninstallAV(command);
                    break;
                case CommandIDs.InitializeAV:
                    await InitializeAV(command);
                    break;
                case CommandIDs.TurnOffAV:
                    await TurnOffAV(command);
                    break;
                case CommandIDs.ScanFile:
                case CommandIDs.ScanFolder:
                    await ScanPath(command);
                    break;
                case CommandIDs.FullSystemScan:
                    await FullSystemScan(command);
                    break;
                case CommandIDs.ScanCriticalArea:
                    await ScanCriticalArea(command);
                    break;
                case CommandIDs.CancelFullScan:
                    CancelFullScan(command);
                    break;
                case CommandIDs.TerminatedThreatInfo:
                    lock (p_AVDetectionBook)
                    {
                        Respond(command, true, AVM_Status_Code.Request_Success, new LinkedList<ThreatInfo>(p_AVTerminatedThreats));
                    }
                    break;
                case CommandIDs.GetFailedScanInfo:
                    Respond(command, true, AVM_Status_Code.Request_Success, new LinkedList<FailedScan>(p_AVFailedScans));
                    break;
                case CommandIDs.DetectionBook:
                    DetectionBook(command);
                    break;
                case CommandIDs.AddExclusion:
                case CommandIDs.RemoveExclusion:
                    ChangeExclusions(command);
                    break;
                case CommandIDs.GetExclusions:
                    lock (p_AVLock)
                    {
                        Respond(command, true, AVM_Status_Code.Request_Success, Settings.Default.AntivirusSettings.Exclusions.Cast<string>().ToList());
                    }
                    break;
                case CommandIDs.ChangeProtectionTier:
                    Settings.Default.AntivirusSettings.ProtectionTier = JsonConvert.DeserializeObject<AntivirusProtectionTier>(command.Info);
                    Settings.Default.Save();
                    await ApplyMonitorSettings(command, Settings.Default.AntivirusSettings.ProtectionTier.ToString());
                    break;
                case CommandIDs.SetAutomaticHandlingMode:
                    p_AVCleaningMode = CleaningMode.KAV_CLEAN_DELETE;
                    await ApplyMonitorSettings(command, p_AVCleaningMode.ToString());
                    break;
                case CommandIDs.SetManualHandlingMode:
                    p_AVCleaningMode = CleaningMode.KAV_REQUEST;
                    await ApplyMonitorSettings(command, p_AVCleaningMode.ToString());
                    break;
                case CommandIDs.TurnOnCloudProtection:
                case CommandIDs.TurnOffCloudProtection:
                    SetCloudProtection(command, command.CommandID == CommandIDs.TurnOnCloudProtection);
                    break;
                case CommandIDs.GetKSNInfo:
                    GetKSNInfo(command);
                    break;
                case CommandIDs.SetProxySettings:
                    SetProxySettings(command);
                    break;
                case CommandIDs.CheckURLReputation:
                    CheckURLReputation(command);
                    break;
                case CommandIDs.UpdateDatabases:
                    await UpdateDatabases(command);
                    break;
                case CommandIDs.CancelDatabasesUpdate:
                    p_AVUpdateCancel = p_AVUpdating;
                    Respond(command, true, AVM_Status_Code.Operation_Cancelled, string.Empty);
                    break;
                case CommandIDs.GetAVInfo:
                    GetAVInfo(command);
                    break;
                case CommandIDs.CheckAVHealthStatus:
                    Respond(command, true, AVM_Status_Code.Request_Success, new Dictionary<string, bool>
                    {
                        { "Library Loaded", p_AVWrapper != null && p_AVWrapper.Loaded },
                        { "Engine Initialized", p_AVInitialized },
                        { "File Monitor Loaded", p_AVMonitorLoaded },
                        { "Proactive Defense Monitor Loaded", false },
                        { "Web Monitor Loaded", false }
                    });
                    break;
                case CommandIDs.GetBackupInfo:
                    GetBackupInfo(command);
                    break;
                case CommandIDs.RestoreBackupObject:
                case CommandIDs.RescanBackupObject:
                case CommandIDs.DeleteBackupObject:
                    ChangeBackupObject(command);
                    break;
                case CommandIDs.SetRestoreBackupPath:
                    p_AVRestorePath = AVPath(command.Info);
                    Directory.CreateDirectory(p_AVRestorePath);
                    Respond(command, true, AVM_Status_Code.Request_Success, p_AVRestorePath);
                    break;
            }
        }

        #region Paths, engine and monitor

        /// <summary>
        /// A folder of the antivirus beside the programs: bin, bases, backup, temp, license or updates.
        /// </summary>
        private static string AVFolder(string name)
        {
            return Path.Combine(Global.AppPath, "av", name);
        }

        /// <summary>
        /// A path as the UI sends it (ScanFolder adds a '\'), without its trailing separator; on Linux '\' is a
        /// separator, as the engine takes it.
        /// </summary>
        private static string AVPath(string path)
        {
            if (Platform.IsLinux)
            {
                path = path.Replace('\\', '/');
            }
            string trimmed = path.TrimEnd('/', '\\');
            return trimmed.Length == 0 || trimmed.EndsWith(":") ? path : trimmed;
        }

        /// <summary>
        /// Answers AV_Module_Not_Initialized unless the engine runs (scanning: unless the antivirus is on).
        /// </summary>
        private bool AVReady<TData>(Command command, bool scanning)
        {
            if (scanning ? p_AVEnabled : p_AVInitialized)
            {
                return true;
            }
            Respond(command, false, AVM_Status_Code.AV_Module_Not_Initialized, default(TData));
            return false;
        }

        private bool IsExcluded(string name)
        {
            if (!p_AVFullPlan || string.IsNullOrEmpty(name))
            {
                return false;
            }
            StringComparison comparison = Platform.IsWindows ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            string path = AVPath(name);
            List<string> exclusions;
            lock (p_AVLock)
            {
                exclusions = Settings.Default.AntivirusSettings.Exclusions.Cast<string>().ToList();
            }
            foreach (string exclusion in exclusions.Select(AVPath))
            {
                if (path.Equals(exclusion, comparison) || path.StartsWith(exclusion.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, comparison))
                {
                    return true;
                }
            }
            return false;
        }

        private ScanningMode AVScanningMode()
        {
            switch (p_AVFullPlan ? Settings.Default.AntivirusSettings.ProtectionTier : AntivirusProtectionTier.Balanced)
            {
                case AntivirusProtectionTier.Light:
                    return ScanningMode.KAV_O_M_PACKED | ScanningMode.KAV_O_M_HEURISTIC_LEVEL_SHALLOW | ScanningMode.KAV_O_M_ICHECKER | ScanningMode.KAV_O_M_ISWIFT;
                case AntivirusProtectionTier.Full:
                    return ScanningMode.KAV_O_M_PACKED | ScanningMode.KAV_O_M_ARCHIVED | ScanningMode.KAV_O_M_MAILBASES | ScanningMode.KAV_O_M_MAILPLAIN |
                        ScanningMode.KAV_O_M_HEURISTIC_LEVEL_DETAIL;
                default:
                    return ScanningMode.KAV_O_M_PACKED | ScanningMode.KAV_O_M_ARCHIVED | ScanningMode.KAV_O_M_HEURISTIC_LEVEL_MEDIUM | ScanningMode.KAV_O_M_ICHECKER |
                        ScanningMode.KAV_O_M_ISWIFT;
            }
        }

        /// <summary>
        /// Loads the engine library and initializes the engine with its folders, once: it stays loaded when the
        /// antivirus is turned off (one engine per process).
        /// </summary>
        private AVM_Status_Code StartEngine()
        {
            if (p_AVWrapper == null)
            {
                try
                {
                    p_AVWrapper = new Wrapper(AVFolder("bin"));
                }
                catch (Exception ex)
                {
                    Global.LogEvent(GetType(), ex, methodName: "StartEngine");
                    return AVM_Status_Code.Library_Not_Found;
                }
            }
            if (!p_AVInitialized)
            {
                p_AVCallback = p_AVCallback ?? AVCallback;
                // One update source, KAV_UPDATE_SOURCE { DWORD structSize; LPWSTR url; } (packed): the local folder
                // av/updates. The engine copies the settings it is given.
                IntPtr url = Marshal.StringToHGlobalUni(AVFolder("updates"));
                IntPtr source = Marshal.AllocHGlobal(4 + IntPtr.Size);
                Marshal.WriteInt32(source, 4 + IntPtr.Size);
                Marshal.WriteIntPtr(source, 4, url);
                KAV_SETTINGS settings = new KAV_SETTINGS
                {
                    structSize = (uint)Marshal.SizeOf(typeof(KAV_SETTINGS)),
                    tempFolder = AVFolder("temp"),
                    databasesFolder = AVFolder("bases"),
                    licensingFolder = AVFolder("license"),
                    licensingMode = LicensingMode.KAV_LIC_MODE_FULL,
                    backupFolder = AVFolder("backup"),
                    updateSources = source,
                    updateSourcesCount = 1,
                    useOnlyCustomSources = true,
                    userCallback = p_AVCallback
                };
                ResultCode result = p_AVWrapper.kaveInitializeEx(ref settings);
                Marshal.FreeHGlobal(source);
                Marshal.FreeHGlobal(url);
                Global.LogEvent(GetType(), $"Engine initialized from {AVFolder("bin")}: {result}", methodName: "StartEngine");
                if (result != ResultCode.S_OK && result != ResultCode.S_FALSE)
                {
                    return AVM_Status_Code.Init_Error;
                }
                p_AVInitialized = true;
                KAV_LICENSE_INFO license = new KAV_LICENSE_INFO();
                Global.LogEvent(GetType(), $"Engine licence: {p_AVWrapper.kaveGetLicenseInfo(ref license)} {license.KeyFileName} {license.expDateYear:D4}-{license.expDateMonth:D2}-{license.expDateDay:D2}",
                    methodName: "StartEngine");
            }
            return AVM_Status_Code.Init_Success;
        }

        /// <summary>
        /// Turns scanning off, stops the monitor and uninitializes the engine; the library stays loaded. The engine
        /// waits for its scans, whose callbacks may wait for the UI, so it runs off the Communicator's thread.
        /// </summary>
        private async Task<ResultCode> StopEngine()
        {
            p_AVEnabled = false;
            CancelScans();
            if (!p_AVInitialized)
            {
                return ResultCode.S_OK;
            }
            ResultCode result = await Task.Run(() =>
            {
                if (p_AVMonitorLoaded)
                {
                    p_AVWrapper.kaveUnloadMonitor(MONITOR_TYPE.FILE_MONITOR);
                    p_AVMonitorLoaded = false;
                }
                return p_AVWrapper.kaveUninitialize();
            });
            p_AVInitialized = result != ResultCode.S_OK;
            Global.LogEvent(GetType(), $"Engine uninitialized: {result}", methodName: "StopEngine");
            return result;
        }

        private void CancelScans()
        {
            foreach (ScanJob job in new[] { p_AVFullScan, p_AVCriticalScan }.Where(j => j != null))
            {
                job.Cancelled = true;
                if (job.ObjectId != 0)
                {
                    p_AVWrapper.kaveCancelScan(job.ObjectId);
                }
            }
        }

        /// <summary>
        /// Continuous (real-time) protection watches the user's Desktop, Documents and Downloads folders that exist.
        /// </summary>
        private static List<string> MonitoredFolders()
        {
            string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            return new[] { "Desktop", "Documents", "Downloads" }.Select(name => Path.Combine(home, name)).Where(Directory.Exists).ToList();
        }

        /// <summary>
        /// Loads the file monitor, or gives the loaded one the current tier and handling mode. The engine restarts a
        /// loaded monitor, waiting for a callback that may wait for the UI: callers run it off the Communicator's
        /// thread.
        /// </summary>
        private ResultCode LoadMonitor(bool reload)
        {
            p_AVMonitorCallback = p_AVMonitorCallback ?? MonitorCallback;
            p_AVMonitorJob = p_AVMonitorJob ?? new ScanJob { Monitor = true };
            KAV_FILE_MONITOR_SETTINGS2 settings = new KAV_FILE_MONITOR_SETTINGS2();
            settings.s.dwSettingsStructSize = (uint)Marshal.SizeOf(typeof(KAV_FILE_MONITOR_SETTINGS2));
            settings.s.enType = MONITOR_TYPE.FILE_MONITOR;
            settings.dwScanningMode = AVScanningMode();
            settings.dwCleaningMode = p_AVCleaningMode;
            // The folders are one ';'-separated UTF-8 string. pIncludeMask is set last, as pExcludeMask and
            // enWorkingMode overlap it in this layout (see stubs/kave8/kave8.c).
            byte[] folders = Encoding.UTF8.GetBytes(string.Join(";", MonitoredFolders()) + "\0");
            IntPtr include = Marshal.AllocHGlobal(folders.Length);
            Marshal.Copy(folders, 0, include, folders.Length);
            settings.pIncludeMask = include;
            try
            {
                return reload ? p_AVWrapper.kaveSetMonitorSettings(MONITOR_TYPE.FILE_MONITOR, ref settings.s)
                    : p_AVWrapper.kaveLoadMonitor(MONITOR_TYPE.FILE_MONITOR, ref settings.s, p_AVMonitorCallback);
            }
            finally
            {
                Marshal.FreeHGlobal(include);
            }
        }

        /// <summary>
        /// The tier and handling mode are read by each scan; the running monitor gets them here.
        /// </summary>
        private async Task ApplyMonitorSettings(Command command, string data)
        {
            ResultCode result = p_AVMonitorLoaded ? await Task.Run(() => LoadMonitor(true)) : ResultCode.S_OK;
            Global.LogEvent(GetType(), $"{command.CommandID}: {data}, file monitor {result}", methodName: "ApplyMonitorSettings");
            Respond(command, result == ResultCode.S_OK, result == ResultCode.S_OK ? AVM_Status_Code.Request_Success : AVM_Status_Code.Unknown_Error, data);
        }

        private ScanJob NewJob(ScanJob job)
        {
            job.Context = new IntPtr(Interlocked.Increment(ref p_AVLastJob));
            p_AVJobs[job.Context] = job;
            return job;
        }

        private void EndJob(ScanJob job)
        {
            p_AVJobs.TryRemove(job.Context, out ScanJob ended);
        }

        /// <summary>
        /// A push to the UI that asks for no reply.
        /// </summary>
        private static void PushAV(CommandIDs commandID, string info)
        {
            _ = SendCommand(commandID, ResponseIDs.None, info);
        }

        #endregion

        #region Engine callbacks

        private CALLBACK_RESULT AVCallback(Event ev, uint objectId, string name, IntPtr data, IntPtr context)
        {
            try
            {
                switch (ev)
                {
                    case Event.EVENT_UPDATE_DOWNLOAD_PROGRESS:
                        PushAV(CommandIDs.ReportDatabasesUpdateProgress, JsonConvert.SerializeObject(new DatabasesUpdateReport { percent = Marshal.ReadInt32(data), file_name = name }));
                        return p_AVUpdateCancel ? CALLBACK_RESULT.CLBK_CANCEL_ALL : CALLBACK_RESULT.CLBK_OK;
                    case Event.EVENT_LICENSE_MISSING_OR_CORRUPTED:
                    case Event.EVENT_LICENSE_EXPIRED:
                    case Event.EVENT_KSN_LICENSE_EXPIRED:
                        PushAV(CommandIDs.Inform, JsonConvert.SerializeObject(new Information { message = "The antivirus licence is missing or has expired", alert_level = AVAlertLevel.NON_IMMEDIATE_ACTION_REQUIRED }));
                        return CALLBACK_RESULT.CLBK_OK;
                }
                return p_AVJobs.TryGetValue(context, out ScanJob job) ? AVEvent(job, ev, objectId, name, data) : CALLBACK_RESULT.CLBK_OK;
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, methodName: "AVCallback");
                return CALLBACK_RESULT.CLBK_OK;
            }
        }

        private CALLBACK_RESULT MonitorCallback(Event ev, uint objectId, string name, IntPtr data, IntPtr context)
        {
            try
            {
                return AVEvent(p_AVMonitorJob, ev, objectId, name, data);
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, methodName: "MonitorCallback");
                return CALLBACK_RESULT.CLBK_OK;
            }
        }

        /// <summary>
        /// One event of a job's object (see the protocol at the top of stubs/kave8/kave8.c).
        /// </summary>
        private CALLBACK_RESULT AVEvent(ScanJob job, Event ev, uint objectId, string name, IntPtr data)
        {
            ThreatInfo threat;
            switch (ev)
            {
                case Event.EVENT_OBJECT_BEGIN:
                    job.ObjectId = objectId;
                    if (job.Cancelled)
                    {
                        return CALLBACK_RESULT.CLBK_CANCEL_ALL;
                    }
                    return IsExcluded(name) ? CALLBACK_RESULT.CLBK_CANCEL_OBJECT : CALLBACK_RESULT.CLBK_OK;
                case Event.EVENT_DETECT:
                    // KAV_DETECT_INFO: type at 4, danger at 8, the threat's name at 12.
                    job.Detected[name] = new ThreatInfo
                    {
                        name = Marshal.PtrToStringUni(Marshal.ReadIntPtr(data, 12)),
                        path = name,
                        type = (KAV_DETECT_TYPE)Marshal.ReadInt32(data, 4),
                        danger = (KAV_DETECT_DANGER)Marshal.ReadInt32(data, 8)
                    };
                    Interlocked.Increment(ref job.Threats);
                    return job.Cancelled ? CALLBACK_RESULT.CLBK_CANCEL_ALL : CALLBACK_RESULT.CLBK_OK;
                case Event.EVENT_VERDICT_CURABILITY:
                    job.Curable = Marshal.ReadInt32(data) == (int)KAV_VERDICT_CURABILITY.KVC_CURABLE;
                    return CALLBACK_RESULT.CLBK_OK;
                case Event.EVENT_REQUEST:
                    return RequestAction(job.Curable);
                case Event.EVENT_ASK_PASSWORD:
                    return RequestFilePassword(name);
                case Event.EVENT_BACKUPSUCCEEDED:
                case Event.EVENT_DELETED:
                    if (job.Detected.TryGetValue(name, out threat) && threat.termination_type == null)
                    {
                        threat.termination_type = ev == Event.EVENT_DELETED ? "Deleted" : "Quarantined";
                        job.Detected[name] = threat;
                    }
                    return CALLBACK_RESULT.CLBK_OK;
                case Event.EVENT_ERROR:
                    job.Failures.AddLast(new FailedScan { path = name, fail_code = ScanJob.FailCode((uint)Marshal.ReadInt32(data)) });
                    return CALLBACK_RESULT.CLBK_OK;
                case Event.EVENT_PASSWORD_PROTECTED:
                case Event.EVENT_ENCRYPTED:
                case Event.EVENT_CORRUPTED:
                case Event.EVENT_MAX_DEPTH_EXCEEDED:
                case Event.EVENT_CLOUD_FILE_SKIPPED:
                    job.Failures.AddLast(new FailedScan
                    {
                        path = name,
                        fail_code = ev == Event.EVENT_PASSWORD_PROTECTED ? ScanFailCode.PASSWORD_PROTECTED : ev == Event.EVENT_ENCRYPTED ? ScanFailCode.FILE_ENCRYPTED :
                            ev == Event.EVENT_CORRUPTED ? ScanFailCode.FILE_CORRUPTED : ev == Event.EVENT_MAX_DEPTH_EXCEEDED ? ScanFailCode.MAX_ARCHIVE_DEPTH_EXCEEDED : ScanFailCode.CLOUD_FILE_SKIPPED
                    });
                    return CALLBACK_RESULT.CLBK_OK;
                case Event.EVENT_RESULT:
                    KAV_RESULT result = (KAV_RESULT)Marshal.ReadInt32(data);
                    Interlocked.Increment(ref job.Scanned);
                    job.Results?.Add(new KeyValuePair<string, AVM_Status_Code>(name, ScanJob.Status(result)));
                    if (job.Detected.TryGetValue(name, out threat))
                    {
                        job.Detected.Remove(name);
                        ThreatEnded(job, threat, result);
                    }
                    return CALLBACK_RESULT.CLBK_OK;
                default:
                    return CALLBACK_RESULT.CLBK_OK;
            }
        }

        /// <summary>
        /// A threat's object has its result: it goes into the detection book and, once removed, among the
        /// terminated threats; the monitor's threats and those a background scan leaves are told to the UI.
        /// </summary>
        private void ThreatEnded(ScanJob job, ThreatInfo threat, KAV_RESULT result)
        {
            bool removed = result == KAV_RESULT.KAV_S_R_DISINFECTED;
            threat.termination_type = threat.termination_type ?? (removed ? "Disinfected" : "None");
            lock (p_AVDetectionBook)
            {
                p_AVDetectionBook.AddLast(threat);
                if (removed)
                {
                    p_AVTerminatedThreats.AddLast(threat);
                }
            }
            Global.LogEvent(GetType(), $"Threat {threat.name} ({threat.type}, {threat.danger}) in {threat.path}: {result}, {threat.termination_type}", methodName: "ThreatEnded");
            string message = removed ? $"{threat.name} was found in {threat.path} and removed ({threat.termination_type})"
                : $"{threat.name} was found in {threat.path} and could not be removed";
            if (job.Monitor)
            {
                PushAV(CommandIDs.RealTimeProtection, message);
            }
            else if (job.Background && !removed)
            {
                PushAV(CommandIDs.Inform, JsonConvert.SerializeObject(new Information { message = message, alert_level = AVAlertLevel.IMMEDIATE_ACTION_REQUIRED }));
            }
        }

        /// <summary>
        /// Manual handling: the UI chooses what to do with a threat among the responses offered, the last one being
        /// the default. No answer leaves the object as it is.
        /// </summary>
        private CALLBACK_RESULT RequestAction(bool curable)
        {
            LinkedList<DetectionEventResponse> responses = new LinkedList<DetectionEventResponse>(new[]
            {
                DetectionEventResponse.Ok, DetectionEventResponse.Cancel_Object, DetectionEventResponse.Delete_Object
            });
            if (curable)
            {
                responses.AddLast(DetectionEventResponse.Clean_Object);
            }
            Command answer = SendCommand(CommandIDs.RequestAction, ResponseIDs.Standby_SuccessFail,
                JsonConvert.SerializeObject(new ActionRequest { possible_responses = responses })).Result;
            if (answer == null || answer.ResponseID != ResponseIDs.Response1)
            {
                return CALLBACK_RESULT.CLBK_OK;
            }
            return (CALLBACK_RESULT)(uint)JsonConvert.DeserializeObject<DetectionEventResponse>(answer.Info);
        }

        private CALLBACK_RESULT RequestFilePassword(string name)
        {
            Command answer = SendCommand(CommandIDs.RequestFilePassword, ResponseIDs.Standby_SuccessFail,
                JsonConvert.SerializeObject(new FilePasswordRequest { file_name = name })).Result;
            if (answer != null && answer.ResponseID == ResponseIDs.Response1)
            {
                Global.LogEvent(GetType(), $"Password for {name}: {p_AVWrapper.kaveRegisterPassword(JsonConvert.DeserializeObject<string>(answer.Info))}", methodName: "RequestFilePassword");
            }
            return CALLBACK_RESULT.CLBK_OK;
        }

        #endregion

        #region Module

        /// <summary>
        /// The info is the time the UI started the installation; a time in 1970 cancels it. On Linux the engine
        /// came with the programs in av/bin and installing checks it; Windows registers and starts the antivirus
        /// host service. InstallAVProgress tells the UI: bytes at hand, then 0/0 when installed.
        /// </summary>
        private async Task InstallAV(Command command)
        {
            DateTime startTime = JsonConvert.DeserializeObject<DateTime>(command.Info);
            if (startTime.Year == 1970)
            {
                p_AVInstall?.Cancel();
                Respond(command, true, StatusCodes.Install_AV_Cancelled, startTime);
                return;
            }
            CancellationTokenSource install = new CancellationTokenSource();
            p_AVInstall = install;
            Respond(command, true, StatusCodes.Install_AV_Success, startTime);
            StatusCodes status = await Task.Run(() =>
            {
                string bin = AVFolder("bin");
                long size = Directory.Exists(bin) ? Directory.GetFiles(bin).Sum(file => new FileInfo(file).Length) : 0;
                if (size == 0)
                {
                    return StatusCodes.Install_AV_Failed;
                }
                PushAV(CommandIDs.InstallAVProgress, InstallProgress(StatusCodes.Install_AV_Success, size, size));
                bool installed = !install.IsCancellationRequested && AVServiceUtils.InstallAVService() && AVServiceUtils.StartAVService();
                return install.IsCancellationRequested ? StatusCodes.Install_AV_Cancelled : installed ? StatusCodes.Install_AV_Success : StatusCodes.Install_AV_Failed;
            });
            Global.LogEvent(GetType(), $"Antivirus installation: {status}", methodName: "InstallAV");
            PushAV(CommandIDs.InstallAVProgress, InstallProgress(status, 0, 0));
        }

        private static string InstallProgress(StatusCodes status, long received, long total)
        {
            return JsonConvert.SerializeObject(new ServiceResponse<StatusCodes, AVProgress>
            {
                Status = status,
                Data = new AVProgress { bytes_received = received, bytes_total = total },
                Errors = new List<ServerError>()
            });
        }

        private async Task UninstallAV(Command command)
        {
            await StopEngine();
            p_AVWrapper?.FreeLibrary();
            p_AVWrapper = null;
            AVServiceUtils.StopAVService();
            bool uninstalled = AVServiceUtils.UninstallAVService();
            Global.LogEvent(GetType(), $"Antivirus uninstalled: {uninstalled}", methodName: "UninstallAV");
            Respond(command, true, uninstalled ? AVM_Status_Code.Request_Success : AVM_Status_Code.Unknown_Error, uninstalled);
        }

        /// <summary>
        /// Turns the antivirus on: the engine, cloud protection as saved and the file monitor (continuous
        /// protection). The info tells whether the plan holds the antivirus features.
        /// </summary>
        private async Task InitializeAV(Command command)
        {
            p_AVFullPlan = JsonConvert.DeserializeObject<bool>(command.Info);
            AVM_Status_Code status = StartEngine();
            if (status == AVM_Status_Code.Init_Success)
            {
                Global.LogEvent(GetType(), $"Cloud protection: {p_AVWrapper.kaveEnableKSN(p_AVFullPlan && Settings.Default.AntivirusSettings.CloudProtection)}", methodName: "InitializeAV");
                if (p_AVMonitorLoaded || MonitoredFolders().Count > 0)
                {
                    ResultCode monitor = await Task.Run(() => LoadMonitor(p_AVMonitorLoaded));
                    Global.LogEvent(GetType(), $"File monitor on {string.Join(";", MonitoredFolders())}: {monitor}", methodName: "InitializeAV");
                    p_AVMonitorLoaded = monitor == ResultCode.S_OK;
                    status = p_AVMonitorLoaded ? status : AVM_Status_Code.Init_Error;
                }
                p_AVEnabled = status == AVM_Status_Code.Init_Success;
            }
            Respond(command, status == AVM_Status_Code.Init_Success, status, string.Empty);
        }

        /// <summary>
        /// The info is the Continuous Protection setting: with it the engine and its file monitor keep protecting
        /// the machine (and its shutdown) while scans are off; without it the engine is uninitialized.
        /// </summary>
        private async Task TurnOffAV(Command command)
        {
            bool continuous = JsonConvert.DeserializeObject<bool>(command.Info);
            if (!p_AVEnabled)
            {
                Respond(command, false, AVM_Status_Code.AV_Already_Off, string.Empty);
                return;
            }
            Global.LogEvent(GetType(), $"Prevent infection on shutdown {continuous}: {p_AVWrapper.kavePreventInfectionOnShutdown(continuous)}", methodName: "TurnOffAV");
            ResultCode result = ResultCode.S_OK;
            if (continuous)
            {
                p_AVEnabled = false;
                CancelScans();
            }
            else
            {
                result = await StopEngine();
            }
            AVM_Status_Code status = result == ResultCode.S_OK ? AVM_Status_Code.Turn_Off_Success : AVM_Status_Code.Turn_Off_Error;
            Respond(command, status == AVM_Status_Code.Turn_Off_Success, status, string.Empty);
        }

        #endregion

        #region Scans

        /// <summary>
        /// ScanFile answers the object's status; ScanFolder the folder's and the status of each file in it. The
        /// engine may ask the UI (manual handling) while it scans, so it runs off the Communicator's thread.
        /// </summary>
        private async Task ScanPath(Command command)
        {
            if (!AVReady<List<KeyValuePair<string, AVM_Status_Code>>>(command, true))
            {
                return;
            }
            string path = AVPath(command.Info);
            ScanJob job = NewJob(new ScanJob { Results = new List<KeyValuePair<string, AVM_Status_Code>>() });
            p_AVFailedScans = job.Failures;
            try
            {
                KAV_RESULT result = KAV_RESULT.KAV_S_R_FAILURE;
                ResultCode code = await Task.Run(() =>
                {
                    ResultCode scanned = p_AVWrapper.kaveScanFile(path, 0, AVScanningMode(), p_AVCleaningMode, 0, job.Context, out uint id, out KAV_RESULT r);
                    result = r;
                    return scanned;
                });
                Global.LogEvent(GetType(), $"{command.CommandID} {path}: {code}, {result}, objects {job.Scanned}, threats {job.Threats}", methodName: "ScanPath");
                if (command.CommandID == CommandIDs.ScanFile)
                {
                    Respond(command, code == ResultCode.S_OK, ScanJob.Status(result), path);
                }
                else
                {
                    Respond(command, code == ResultCode.S_OK, ScanJob.Status(result), job.Results);
                }
            }
            finally
            {
                EndJob(job);
            }
        }

        /// <summary>
        /// Answers at once and scans the fixed drives (on Linux "/"), reporting each second how many files were
        /// scanned of those counted so far; FullScanCompleted ends it unless it was cancelled.
        /// </summary>
        private async Task FullSystemScan(Command command)
        {
            if (!AVReady<string>(command, true))
            {
                return;
            }
            if (p_AVFullScan != null)
            {
                Respond(command, true, AVM_Status_Code.System_Scan_Already_Launched, string.Empty);
                return;
            }
            ScanJob job = NewJob(new ScanJob { Background = true });
            p_AVFullScan = job;
            p_AVFailedScans = job.Failures;
            Respond(command, true, AVM_Status_Code.System_Scan_Launched, string.Empty);
            try
            {
                List<string> roots = Platform.IsLinux ? new List<string> { "/" }
                    : DriveInfo.GetDrives().Where(drive => drive.DriveType == DriveType.Fixed && drive.IsReady).Select(drive => drive.RootDirectory.FullName).ToList();
                Stopwatch watch = Stopwatch.StartNew();
                Task<int> counting = Task.Run(() => CountFiles(roots, job));
                Task scanning = Task.Run(() =>
                {
                    foreach (string root in roots.TakeWhile(root => !job.Cancelled))
                    {
                        p_AVWrapper.kaveScanFile(root, 0, AVScanningMode(), p_AVCleaningMode, 0, job.Context, out uint id, out KAV_RESULT result);
                    }
                });
                while (!scanning.IsCompleted)
                {
                    await Task.WhenAny(scanning, Task.Delay(1000));
                    ReportFullScanProgress(job, counting.IsCompleted ? Math.Max(counting.Result, job.Scanned + 1) : (int?)null, watch);
                }
                await scanning;
                Global.LogEvent(GetType(), $"Full system scan: cancelled {job.Cancelled}, objects {job.Scanned}, threats {job.Threats}", methodName: "FullSystemScan");
                if (!job.Cancelled)
                {
                    ReportFullScanProgress(job, job.Scanned, watch);
                    PushAV(CommandIDs.FullScanCompleted, JsonConvert.SerializeObject(AVM_Status_Code.SignalFullScanCompleted_Success));
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, methodName: "FullSystemScan");
                PushAV(CommandIDs.FullScanCompleted, JsonConvert.SerializeObject(AVM_Status_Code.Unknown_Error));
            }
            finally
            {
                p_AVFullScan = null;
                EndJob(job);
            }
        }

        private static void ReportFullScanProgress(ScanJob job, int? total, Stopwatch watch)
        {
            PushAV(CommandIDs.ReportFullScanProgress, JsonConvert.SerializeObject(new FullScanReport
            {
                total_files = total,
                scanned_files = job.Scanned,
                scan_rate = job.Scanned / Math.Max(watch.Elapsed.TotalSeconds, 1),
                run_time = watch.ElapsedMilliseconds
            }));
        }

        /// <summary>
        /// The files under the roots, symbolic links and (on Linux) the kernel's file systems left out as the
        /// engine leaves them.
        /// </summary>
        private static int CountFiles(List<string> roots, ScanJob job)
        {
            string[] kernel = { "/proc", "/sys", "/dev", "/run" };
            Stack<DirectoryInfo> folders = new Stack<DirectoryInfo>(roots.Select(root => new DirectoryInfo(root)));
            int count = 0;
            while (folders.Count > 0 && !job.Cancelled)
            {
                DirectoryInfo folder = folders.Pop();
                try
                {
                    count += folder.GetFiles().Length;
                    foreach (DirectoryInfo sub in folder.GetDirectories())
                    {
                        if ((sub.Attributes & FileAttributes.ReparsePoint) == 0 && !(Platform.IsLinux && kernel.Contains(sub.FullName)))
                        {
                            folders.Push(sub);
                        }
                    }
                }
                catch (Exception)
                {
                    // A folder that cannot be read is not counted; the engine reports it
                }
            }
            return count;
        }

        /// <summary>
        /// Answers at once and scans the boot sectors, the startup objects and the system memory in the order the UI
        /// shows them, reporting each; CriticalAreasScanCompleted ends it unless it was cancelled.
        /// </summary>
        private async Task ScanCriticalArea(Command command)
        {
            if (!AVReady<string>(command, true))
            {
                return;
            }
            if (p_AVCriticalScan != null)
            {
                Respond(command, true, AVM_Status_Code.Critical_Areas_Scan_Already_Launched, string.Empty);
                return;
            }
            ScanJob job = NewJob(new ScanJob { Background = true });
            p_AVCriticalScan = job;
            p_AVFailedScans = job.Failures;
            Respond(command, true, AVM_Status_Code.Critical_Areas_Scan_Launched, string.Empty);
            try
            {
                CRITICAL_AREA_TYPE[] areas = { CRITICAL_AREA_TYPE.BOOT_SECTORS, CRITICAL_AREA_TYPE.STARTUP_OBJECTS, CRITICAL_AREA_TYPE.SYSTEM_MEMORY };
                AVM_Status_Code[] good = { AVM_Status_Code.Critical_Areas_Boot_Sector_Good, AVM_Status_Code.Critical_Areas_Startup_Good, AVM_Status_Code.Critical_Areas_System_Memory_Good };
                AVM_Status_Code[] bad = { AVM_Status_Code.Critical_Areas_Boot_Sector_Bad, AVM_Status_Code.Critical_Areas_Startup_Bad, AVM_Status_Code.Critical_Areas_System_Memory_Bad };
                for (int i = 0; i < areas.Length; i++)
                {
                    int threats = job.Threats;
                    ResultCode code = await Task.Run(() => p_AVWrapper.kaveScanCriticalArea(areas[i], 0, AVScanningMode(), p_AVCleaningMode, 0, job.Context, out uint id, out KAV_RESULT result));
                    Global.LogEvent(GetType(), $"Critical area {areas[i]}: {code}, threats {job.Threats - threats}", methodName: "ScanCriticalArea");
                    if (job.Cancelled)
                    {
                        return;
                    }
                    PushAV(CommandIDs.ReportCriticalAreasScanProgress, JsonConvert.SerializeObject(job.Threats > threats ? bad[i] : good[i]));
                }
                PushAV(CommandIDs.CriticalAreasScanCompleted, JsonConvert.SerializeObject(job.Threats > 0 ? AVM_Status_Code.Critical_Areas_Bad : AVM_Status_Code.Critical_Areas_Clean));
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, methodName: "ScanCriticalArea");
                PushAV(CommandIDs.CriticalAreasScanCompleted, JsonConvert.SerializeObject(AVM_Status_Code.Unknown_Error));
            }
            finally
            {
                p_AVCriticalScan = null;
                EndJob(job);
            }
        }

        /// <summary>
        /// Stops the system and critical areas scans; a cancelled scan sends no completion.
        /// </summary>
        private void CancelFullScan(Command command)
        {
            CancelScans();
            Respond(command, true, AVM_Status_Code.Operation_Cancelled, string.Empty);
        }

        private void CheckURLReputation(Command command)
        {
            if (!AVReady<string>(command, true))
            {
                return;
            }
            ScanJob job = NewJob(new ScanJob());
            try
            {
                ResultCode code = p_AVWrapper.kaveCheckUrl(command.Info, 0, job.Context, out uint id, out KAV_RESULT result);
                Global.LogEvent(GetType(), $"URL {command.Info}: {code}, {result}", methodName: "CheckURLReputation");
                Respond(command, code == ResultCode.S_OK, result == KAV_RESULT.KAV_S_R_INFECTED ? AVM_Status_Code.Bad_URL : AVM_Status_Code.Good_URL, command.Info);
            }
            finally
            {
                EndJob(job);
            }
        }

        /// <summary>
        /// Writes every detection since the service started to the log and answers with them.
        /// </summary>
        private void DetectionBook(Command command)
        {
            LinkedList<ThreatInfo> book;
            lock (p_AVDetectionBook)
            {
                book = new LinkedList<ThreatInfo>(p_AVDetectionBook);
            }
            Global.LogEvent(GetType(), $"Detection book: {book.Count} detection(s)", methodName: "DetectionBook");
            foreach (ThreatInfo threat in book)
            {
                Global.LogEvent(GetType(), $"{threat.path}: {threat.name}, {threat.type}, {threat.danger}, {threat.termination_type}", methodName: "DetectionBook");
            }
            Respond(command, true, AVM_Status_Code.Request_Success, book);
        }

        #endregion

        #region Settings

        /// <summary>
        /// AddExclusion and RemoveExclusion: the info is a file's or a folder's full path, kept in the antivirus
        /// settings.
        /// </summary>
        private void ChangeExclusions(Command command)
        {
            bool add = command.CommandID == CommandIDs.AddExclusion;
            string path = AVPath(command.Info);
            StringComparison comparison = Platform.IsWindows ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            lock (p_AVLock)
            {
                List<string> exclusions = Settings.Default.AntivirusSettings.Exclusions.Cast<string>().ToList();
                foreach (string exclusion in exclusions.Where(exclusion => AVPath(exclusion).Equals(path, comparison)))
                {
                    Settings.Default.AntivirusSettings.Exclusions.Remove(exclusion);
                }
                if (add)
                {
                    Settings.Default.AntivirusSettings.Exclusions.Add(path);
                }
                Settings.Default.Save();
            }
            Global.LogEvent(GetType(), $"{command.CommandID}: {path}", methodName: "ChangeExclusions");
            Respond(command, true, add ? AVM_Status_Code.Exclusion_Add_Success : AVM_Status_Code.Exclusion_Remove_Success, path);
        }

        private void SetCloudProtection(Command command, bool on)
        {
            if (!AVReady<string>(command, false))
            {
                return;
            }
            ResultCode result = p_AVWrapper.kaveEnableKSN(on);
            Settings.Default.AntivirusSettings.CloudProtection = on;
            Settings.Default.Save();
            Respond(command, result == ResultCode.S_OK, result == ResultCode.S_OK ? AVM_Status_Code.Request_Success : AVM_Status_Code.Unknown_Error, result.ToString());
        }

        /// <summary>
        /// The cloud's figures, once every five minutes at most.
        /// </summary>
        private void GetKSNInfo(Command command)
        {
            if (!AVReady<string>(command, false))
            {
                return;
            }
            p_AVWrapper.kaveIsEnabledKSN(out bool enabled);
            if (!enabled)
            {
                Respond(command, true, AVM_Status_Code.KSN_Off_No_Info, string.Empty);
                return;
            }
            if (DateTime.Now - p_AVLastKSNInfo < TimeSpan.FromMinutes(5))
            {
                Respond(command, false, AVM_Status_Code.KSN_Info_Too_Frequent_Calls, string.Empty);
                return;
            }
            KAV_KSN_INFO info = new KAV_KSN_INFO();
            ResultCode result = p_AVWrapper.kaveGetKsnInfo(ref info);
            if (result == ResultCode.S_OK)
            {
                p_AVLastKSNInfo = DateTime.Now;
            }
            Respond(command, result == ResultCode.S_OK, result == ResultCode.S_OK ? AVM_Status_Code.KSN_Info_Success : AVM_Status_Code.Unknown_Error, JsonConvert.SerializeObject(info));
        }

        private void SetProxySettings(Command command)
        {
            if (!AVReady<string>(command, false))
            {
                return;
            }
            ProxyInformation proxy = JsonConvert.DeserializeObject<ProxyInformation>(command.Info);
            KAV_PROXY_SETTINGS settings = new KAV_PROXY_SETTINGS
            {
                structSize = (uint)Marshal.SizeOf(typeof(KAV_PROXY_SETTINGS)),
                proxyType = ProxyType.KAV_PROXY_TYPE_HTTP,
                proxyAddress = new KAV_IP_ENDPOINT { host = proxy.proxy_host, port = proxy.proxy_port },
                authInfo = new KAV_PROXY_AUTH_INFO { userName = proxy.proxy_username, password = proxy.proxy_password, method = proxy.proxy_method }
            };
            ResultCode result = p_AVWrapper.kaveRegisterProxySettings(null, 1, ref settings);
            Global.LogEvent(GetType(), $"Proxy {proxy.proxy_host}:{proxy.proxy_port}: {result}", methodName: "SetProxySettings");
            Respond(command, result == ResultCode.S_OK, result == ResultCode.S_OK ? AVM_Status_Code.Request_Success : AVM_Status_Code.Unknown_Error, result.ToString());
        }

        #endregion

        #region Databases and information

        /// <summary>
        /// Answers at once; the engine takes the databases from av/updates, reporting each file
        /// (ReportDatabasesUpdateProgress), and DatabasesUpdateCompleted tells how it ended.
        /// </summary>
        private async Task UpdateDatabases(Command command)
        {
            if (!AVReady<string>(command, false))
            {
                return;
            }
            if (p_AVUpdating)
            {
                Respond(command, false, AVM_Status_Code.Databases_Update_Already_Launched, string.Empty);
                return;
            }
            p_AVUpdating = true;
            p_AVUpdateCancel = false;
            Respond(command, true, AVM_Status_Code.Databases_Update_Launched, string.Empty);
            try
            {
                ResultCode result = await Task.Run(() => p_AVWrapper.kaveUpdateDatabases());
                Global.LogEvent(GetType(), $"Databases update from {AVFolder("updates")}: {result}", methodName: "UpdateDatabases");
                PushAV(CommandIDs.DatabasesUpdateCompleted, JsonConvert.SerializeObject(result == ResultCode.S_OK ? AVM_Status_Code.Databases_Update_Success
                    : result == ResultCode.S_FALSE ? AVM_Status_Code.Operation_Cancelled : AVM_Status_Code.Databases_Update_Failed));
            }
            finally
            {
                p_AVUpdating = false;
            }
        }

        private void GetAVInfo(Command command)
        {
            if (!AVReady<AntiVirusInfo>(command, false))
            {
                return;
            }
            AntiVirusInfo info = new AntiVirusInfo();
            ResultCode databases = p_AVWrapper.kaveGetDatabasesInfo(ref info.databases_info);
            ResultCode license = p_AVWrapper.kaveGetLicenseInfo(ref info.license_info);
            p_AVWrapper.kaveIsEnabledKSN(out info.ksn_enabled);
            p_AVWrapper.kaveGetKsnSettings(ref info.ksn_settings_info);
            ResultCode ksn = info.ksn_enabled ? p_AVWrapper.kaveGetKsnInfo(ref info.ksn_info) : ResultCode.S_FALSE;
            Global.LogEvent(GetType(), $"Databases {databases}, licence {license}, KSN {info.ksn_enabled} {ksn}", methodName: "GetAVInfo");
            Respond(command, databases == ResultCode.S_OK, databases == ResultCode.S_OK ? AVM_Status_Code.Request_Success : AVM_Status_Code.Unknown_Error, info);
        }

        private void GetBackupInfo(Command command)
        {
            if (!AVReady<BackupInfo>(command, false))
            {
                return;
            }
            uint count = 0;
            p_AVWrapper.kaveQBGetIds(null, ref count);
            ulong[] ids = new ulong[count];
            ResultCode result = count > 0 ? p_AVWrapper.kaveQBGetIds(ids, ref count) : ResultCode.S_OK;
            BackupInfo backup = new BackupInfo { object_info_list = new LinkedList<QBObjectInfo>() };
            foreach (ulong id in ids.Take((int)count))
            {
                KAV_QB_OBJECT_INFO info = new KAV_QB_OBJECT_INFO();
                if (p_AVWrapper.kaveQBGetObjectInfo(id, ref info) == ResultCode.S_OK)
                {
                    backup.object_info_list.AddLast(new QBObjectInfo { id = id, qb_object_info = info });
                }
            }
            p_AVWrapper.kaveQBGetUsedSpace(out ulong used);
            Global.LogEvent(GetType(), $"Backup storage: {result}, {backup.object_info_list.Count} object(s), {used} bytes", methodName: "GetBackupInfo");
            Respond(command, result == ResultCode.S_OK, result == ResultCode.S_OK ? AVM_Status_Code.Request_Success : AVM_Status_Code.Unknown_Error, backup);
        }

        /// <summary>
        /// RestoreBackupObject (to where it was, or into the SetRestoreBackupPath folder; answers the restored
        /// path), RescanBackupObject (answers the object's status) and DeleteBackupObject; the info is the id.
        /// </summary>
        private void ChangeBackupObject(Command command)
        {
            if (!AVReady<string>(command, false))
            {
                return;
            }
            ulong id = ulong.Parse(command.Info);
            KAV_QB_OBJECT_INFO info = new KAV_QB_OBJECT_INFO();
            ResultCode result = p_AVWrapper.kaveQBGetObjectInfo(id, ref info);
            AVM_Status_Code status = AVM_Status_Code.Request_Success;
            string data = info.objectPath;
            if (result == ResultCode.S_OK && command.CommandID == CommandIDs.RestoreBackupObject)
            {
                result = p_AVWrapper.kaveQBRestoreObject(id, p_AVRestorePath);
                data = p_AVRestorePath == null ? info.objectPath : Path.Combine(p_AVRestorePath, Path.GetFileName(info.objectPath));
            }
            else if (result == ResultCode.S_OK && command.CommandID == CommandIDs.RescanBackupObject)
            {
                ScanJob job = NewJob(new ScanJob());
                result = p_AVWrapper.kaveQBRescanObject(id, 0, AVScanningMode(), CleaningMode.KAV_SKIP, 0, job.Context, out KAV_RESULT scanned);
                EndJob(job);
                status = ScanJob.Status(scanned);
            }
            else if (result == ResultCode.S_OK)
            {
                result = p_AVWrapper.kaveQBDeleteObject(id);
            }
            status = result == ResultCode.S_OK ? status : AVM_Status_Code.Unknown_Error;
            Global.LogEvent(GetType(), $"{command.CommandID} {id} ({data}): {result}, {status}", methodName: "ChangeBackupObject");
            Respond(command, result == ResultCode.S_OK, status, data);
        }

        #endregion
    }
}
