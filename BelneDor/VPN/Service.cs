using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.ComponentModel;
using System.ServiceProcess;
using System.Configuration.Install;
using System.Threading;

using Newtonsoft.Json;

using Win32 = RensaRix.Shared.Win32;
using RensaRix.Shared;
using BelneDor.Backend;


namespace BelneDor.VPN
{
    /// <summary>
    ///   Wireguards
    /// </summary>
    public static class Service
    {
        #region private constants

        private const string LongName = "RensaRix WireGuard";

        private const string Description = "RensaRix's tunnel for WireGuard";

        #endregion private constants

        #region internal fields

        /// <summary>
        /// Starts at CursorAll, so the first read covers the whole ring. FollowFromCursor advances
        /// it through ref, so the next tick continues from there.
        /// </summary>
        private static uint cursor = Ringlogger.CursorAll;
        /// <summary>
        /// Checked at the top of each tick. DisposeWireGuardStateTracker clears it before disposing
        /// the timer, because a callback may already be queued when Dispose runs.
        /// </summary>
        private static bool LoggerSwitch = false;

        /// <summary>
        /// Used as the wait when the log callback removes the service after an interruption.
        /// </summary>
        public static int CONNECTION_TIMEOUT = 5000;  /* In milliseconds */

        /* If the state is connecting for too long, the WireGuard service will be reset. It might happen that
         * WireGuard auto-heals, but it may also be better to handle other specific scenarios where the VPN
         * would be attempting to connect, but it would keep waiting for the new connection establishment, forever.
         * In these cases the hard reset here is the safest way to handle the scenario. The default settings are
         * considered safe and reasonnable. */
        public static int CONNECTING_STREAK_THRESHOLD = 7;
        /// <summary>
        /// Reset on a transition to a stable state, after each Add, and after a forced teardown.
        /// </summary>
        private static int connecting_state_streak = 0;
        /// <summary>
        /// 1 while a tick removes the service after an interruption. Ticks go on meanwhile, since Remove waits for
        /// what they read from the log, but no other tick removes it again.
        /// </summary>
        private static int removing_after_interruption = 0;
        private static bool connected = false;

        // if we init the WireGuard service ourselves, it is important to remember that
        // so we can clean it up later on
        private static bool WG_service_launched = false;
        // On Linux, where there is no service manager, the tunnel host stand-in process is the service
        private static Process p_TunnelHost;
        /// <summary>
        /// Written and read from timer threads as well as by callers of Add and Remove.
        /// </summary>
        public static volatile WireGuardState p_WGState;
        private static Ringlogger p_Ringlogger;
        private static Timer p_WireGuardLog;

        // This event will be toggled whenever the
        // WireGuard connection state is connected/tunnel is up
        public static AutoResetEvent p_WireGuardConnectednessTrigger;

        /// <summary>
        /// True only when netstandard.dll sits next to this assembly. The negated value is passed
        /// as the last argument of every DEBUG log call.
        /// </summary>
        public static bool DEBUG_WG = File.Exists(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\netstandard.dll");

        #endregion internal fields

        #region native methods from the tunnel library

        // Wireguard native entrypoints are exported through "tunnel.dll"
        // note the supported call convention is cdecl, and platform is x64
        [DllImport(@"tunnel.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool WireGuardTunnelService(
            [MarshalAs(UnmanagedType.LPWStr)] string configFile);

        #endregion native methods from the tunnel library

        // our native method wrapper
        private static bool Run(string configFile)
        {
            return WireGuardTunnelService(configFile);
        }

        /// <summary>
        ///   attach your perferred name to wireguard process name
        /// </summary>
        private static string ServiceName
        {
            get
            {
                return p_ServiceName;
            }
            set
            {
                p_ServiceName = value;
            }
        }
        private static string p_ServiceName;

        /// <summary>
        ///   Checks whether the wireguard is already on
        /// </summary>
        public static bool Connected
        {
            get
            {
                // False while no state object exists, for example after Run failed with setState.
                return (p_WGState != null && p_WGState.IsWireGuardConnected);
            }
        }

        public static bool WG_Service_Launched
        {
            get
            {
                return WG_service_launched;
            }
        }
        
#pragma warning disable CS0809

        /// <summary>
        /// Original function for Wireguard legacy releases, no longer used
        /// </summary>
        [Obsolete("Usable with Wireguard 0.3.8, use GetAdapter instead with the newer Wireguard")]
        public static NamedPipeClientStream GetPipe (string configFile)
        {
            // return a per-configfile pipe: deterministic spawning and termination
            return new NamedPipeClientStream($"ProtectedPrefix\\Administrators\\WireGuard\\{Path.GetFileNameWithoutExtension(configFile)}");
        }

#pragma warning restore CS0809


        /// <summary>
        /// The adapter is named after the config file name without its extension, the same name the
        /// service uses.
        /// </summary>
        public static Driver.Adapter GetAdapter(string configFile)
        {
            // return a per-configfile adapter object: deterministic spawning and termination
            return new Driver.Adapter(Path.GetFileNameWithoutExtension(configFile));
        }


        /// <summary>
        ///   Adds and starts the Wireguard service with given config
        /// </summary>
        /// <param name="configFile">Path to the config for the Wireguard service</param>
        /// <returns>True on success, False on fail</returns>
        /// 
#pragma warning disable CS0219  // Ignore unused variable warning because it's used and required in Windows API
        public static Boolean Add(string configFile, bool ephemeral, int timeout)
        {
            // Before we fire up the WGService, speed up the WireGuard state monitoring logger
            // so we can track the WGService state changes easier during this session
            SpeedUpWireGuardStateMonitoring();

            // declear a var to store exception if any
            Exception ex = null;

            // the Path of Wireguard is equivalent to args[2] in Wireguard 0.3.2
            string tunnelName = Path.GetFileNameWithoutExtension(configFile);

            // The SCM name is built from the config file name without its extension, so
            // "C:\cfg\wg0.conf" gives "WireGuardTunnel$wg0". Add, Remove and GetAdapter all derive
            // the name the same way, so the same config file always maps to the same service.
            string serviceName = string.Format("WireGuardTunnel${0}", tunnelName);
            string serviceLongName = string.Format("{0}: {1}", LongName, tunnelName);


            // The processPath is actually the server process and does not need to be changed
            string processPath = Process.GetCurrentProcess().MainModule.FileName;
            // The SCM launches this same executable as the service process, with the log file path
            // as its second argument.
            string lpBinaryPathName = Utilities.EscapeArguments(new[] { processPath, Global.LogFile });
            ServiceName = serviceName;

            if (Platform.IsLinux)
            {
                // No service manager here: the tunnel host stand-in beside this program (tunnel.exe, where tunnel.dll
                // sits on Windows) runs as the service process, under the runtime that runs this one.
                if (p_TunnelHost != null)
                {
                    Remove(configFile, true, timeout);
                }
                Global.LogEvent(typeof(VPN.Service), $"Creating service, Short name: {serviceName}, Long name: {serviceLongName}");
                string tunnelHost = Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "tunnel.exe");
                p_TunnelHost = Process.Start(new ProcessStartInfo(processPath, Utilities.EscapeArguments(tunnelHost, configFile))
                    { UseShellExecute = false, RedirectStandardInput = true });
                WG_service_launched = true;
                p_WireGuardConnectednessTrigger.WaitOne(timeout);
                connected = p_WGState.IsWireGuardConnected;
                connecting_state_streak = 0;
                if (!connected) { Remove(configFile, true, timeout); }
                SlowDownWireGuardStateMonitoring();
                return connected;
            }

            var scHandle = Win32.OpenSCManager(null, null, Win32.ScmAccessRights.AllAccess);
            if (scHandle.Equals(IntPtr.Zero))
            {
                ex = new Win32Exception(Marshal.GetLastWin32Error());
                Global.LogEvent(typeof(VPN.Service), $"Win32.OpenSCManager failed: {ex.ToString()}");
                return false;
            }
            try
            {
                var serviceHandle = Win32.OpenService(scHandle, serviceName, Win32.ServiceAccessRights.AllAccess);
                if (serviceHandle != IntPtr.Zero)
                {
                    Win32.CloseServiceHandle(serviceHandle);
                    // An existing service with this name is stopped and deleted before creating a
                    // new one. With waitForStop true this can block for up to about 180 seconds,
                    // plus the timeout wait at the end of Remove.
                    Remove(configFile, true, timeout);
                }

                Global.LogEvent(typeof(VPN.Service), $"Creating service, Short name: {serviceName}, Long name: {serviceLongName}");

                // The dependency list is separated by "\0", so the SCM starts Nsi and TcpIp before
                // this service. A further dependency is appended as another "\0Name".
                serviceHandle = Win32.CreateService(
                    scHandle,
                    serviceName,
                    serviceLongName,
                    Win32.ServiceAccessRights.AllAccess,
                    Win32.ServiceType.Win32OwnProcess,
                    Win32.ServiceStartType.Demand,
                    Win32.ServiceError.Normal,
                    lpBinaryPathName,
                    null,
                    IntPtr.Zero,   //tag
                    "Nsi\0TcpIp",// dependencies //network driver needs to be loaded already
                    null,   //user account name, must have the SeServiceLogonRight, we use LocalSystem
                    null);  //password

                if (serviceHandle.Equals(IntPtr.Zero))
                {
                    ex = new Win32Exception(Marshal.GetLastWin32Error());
                    Global.LogEvent(typeof(VPN.Service), $"Win32.CreateService failed: {ex.ToString()}");
                    return false;
                }

                try
                {
                    // change the SERVICE_SID_INFO to SERVICE_SID_TYPE_UNRESTRICTED
                    var serviceSidType = Win32.ServiceSidType.Unrestricted;
                    // With the unrestricted SID type the SCM adds a per-service SID to the
                    // service's token, so access rules can name this service alone.
                    if (Win32.ChangeServiceConfig2(serviceHandle, Win32.ServiceConfigType.SidInfo, ref serviceSidType) == false)
                    {
                        ex = new Win32Exception(Marshal.GetLastWin32Error());
                        Global.LogEvent(typeof(VPN.Service), $"Win32.ChangeServiceConfig2(SidInfo) failed: {ex.ToString()}");
                        return false;
                    }

                    var serviceDescription = new Win32.ServiceDescription { lpDescription = Description };
                    if (Win32.ChangeServiceConfig2(serviceHandle, Win32.ServiceConfigType.Description, ref serviceDescription) == false)
                    {
                        ex = new Win32Exception(Marshal.GetLastWin32Error());
                        Global.LogEvent(typeof(VPN.Service), $"Win32.ChangeServiceConfig2(Description) failed: {ex.ToString()}");
                        return false;
                    }

                    // start has no effect if the service is already running
                    if (Win32.StartService(serviceHandle, 0, null) == false)
                    {
                        ex = new Win32Exception(Marshal.GetLastWin32Error());
                        Global.LogEvent(typeof(VPN.Service), $"Win32.StartService failed: {ex.ToString()}");
                        return false;
                    }

                    // delete the service now if ephemeral
                    if (ephemeral && Win32.DeleteService(serviceHandle) == false)
                    {
                        ex = new Win32Exception(Marshal.GetLastWin32Error());
                        Global.LogEvent(typeof(VPN.Service), $"Win32.DeleteService failed: {ex.ToString()}");
                        return false;
                    }
                    // Set only when every step above succeeded. An early return leaves the created
                    // service registered, and the next Add removes it through the OpenService
                    // check.
                    WG_service_launched = true;
                }
                finally { Win32.CloseServiceHandle(serviceHandle); }
            }
            finally { Win32.CloseServiceHandle(scHandle); }

            // The wait ends on a Set from the log timer or after timeout milliseconds. Its result
            // is not used; the state object decides. This needs InitWireGuardStateTracker to have
            // run first, because the event is created only there.
            p_WireGuardConnectednessTrigger.WaitOne(timeout);
            connected = p_WGState.IsWireGuardConnected;
            // In case our logger-thread has been slighty messed up in terms of tracking the handshake state, 
            // we simply reset it here after the connection has been established. It should help to reduce the
            // instances of "accidental" disconnections when the requested handshake was done successfully
            // but the logger somehow thinks the repeating handshakes are handshake packet retransmissions and
            // erroneously sets the state to "Connecting", which eventually triggers a disconnection.
            connecting_state_streak = 0;
            
            // If the VPN connection failed for some reason, remove the WireGuard service.
            // Otherwise some users have noticed that the Wireguard keeps looping around
            // trying repeated connection attempts in the background, which creates heavy
            // network traffice from the WireGuard client's repeated handshakes we see here
            // in the code.
            if (!connected) { Remove(configFile, true, timeout); }
            SlowDownWireGuardStateMonitoring();
            return connected;
        }
#pragma warning restore CS0219   // Restore the compiler's warning settings on unused variable 

        /// <summary>
        ///   Removes and stops the Wireguard service with given config
        /// </summary>
        /// <param name="configFile">Path to the config for the Wireguard service</param>
        /// <returns>True on success, False on fail</returns>
#pragma warning disable CS0219  // Ignore unused variable warning because it's used and required in Windows API
        public static Boolean Remove(string configFile, bool waitForStop, int timeout)
        {
            // Before we fire up the WGService, speed up the WireGuard state monitoring logger
            // so we can track the WGService state changes easier during this session
            SpeedUpWireGuardStateMonitoring();

            // declear a var to store exception if any
            Exception ex = null;

            // the Path of Wireguard is equivalent to args[2] in Wireguard 0.3.2
            string tunnelName = Path.GetFileNameWithoutExtension(configFile);
            string serviceName = string.Format("WireGuardTunnel${0}", tunnelName);


            Global.LogEvent(typeof(VPN.Service), $"Deleting service, Tunnel name: {tunnelName}, Short name: {serviceName}");
            if (Platform.IsLinux)
            {
                // taken by one caller only: the log timer and the handlers may remove at the same time
                var tunnelHost = Interlocked.Exchange(ref p_TunnelHost, null);
                if (tunnelHost != null)
                {
                    // the stop control: the tunnel host shuts down on a "stop" line; it need not be running
                    if (!tunnelHost.HasExited)
                    {
                        tunnelHost.StandardInput.WriteLine("stop");
                        tunnelHost.StandardInput.Flush();
                    }
                    for (var i = 0; waitForStop && i < 180; i++)
                    {
                        if (tunnelHost.WaitForExit(1000)) break;
                    }
                    tunnelHost.Dispose();
                }
                WG_service_launched = false;
                p_WireGuardConnectednessTrigger.WaitOne(timeout);
                connected = p_WGState.IsWireGuardConnected;
                SlowDownWireGuardStateMonitoring();
                return true;
            }
            var scHandle = Win32.OpenSCManager(null, null, Win32.ScmAccessRights.AllAccess);
            if (scHandle.Equals(IntPtr.Zero))
            {
                ex = new Win32Exception(Marshal.GetLastWin32Error());
                Global.LogEvent(typeof(VPN.Service), $"Win32.OpenSCManager failed: {ex.ToString()}");
                return false;
            }
            try
            {
                var serviceHandle = Win32.OpenService(scHandle, serviceName, Win32.ServiceAccessRights.AllAccess);
                if (serviceHandle != IntPtr.Zero)
                {
                    try
                    {
                        // send a stop code, the service need not be running for this to succeed
                        var ss = new Win32.ServiceStatus();
                        Win32.ControlService(serviceHandle, Win32.ServiceControl.Stop, ss);

                        // wait for it to exit
                        for (var i = 0; waitForStop && i < 180; i++)
                        {
                            if (Win32.QueryServiceStatus(serviceHandle, ss) == false) break;
                            if (ss.dwCurrentState == Win32.ServiceState.Stopped) break;
                            Thread.Sleep(1000);
                        }

                        // mark the service for deletion
                        if (Win32.DeleteService(serviceHandle) == false && Marshal.GetLastWin32Error() !=
                            Win32.ERROR_SERVICE_MARKED_FOR_DELETE)
                        {
                            ex = new Win32Exception(Marshal.GetLastWin32Error());
                            Global.LogEvent(typeof(VPN.Service), $"Win32.DeleteService failed: {ex.ToString()}");
                            Win32.CloseServiceHandle(serviceHandle);
                            return false;
                        }
                        WG_service_launched = false;
                    }
                    finally { Win32.CloseServiceHandle(serviceHandle); }
                }
                // Cleared even when no service with this name existed.
                WG_service_launched = false;
            }
            finally { Win32.CloseServiceHandle(scHandle); }

            // Remove always waits here, either for a Set from the log timer or for the full
            // timeout.
            p_WireGuardConnectednessTrigger.WaitOne(timeout);
            connected = p_WGState.IsWireGuardConnected;
            // Now slow down the ticking of WGLogger
            SlowDownWireGuardStateMonitoring();
            return true;
        }
#pragma warning restore CS0219   // Restore the compiler's warning settings on unused variable 

        /// <summary>
        ///   Just run the tunnel service. This is an old way to run the service
        ///   but will not track its state, neither will offer log messages anything..
        /// </summary>
        /// <param name="configFile">Path to the config for the Wireguard service</param>
        public static void Run(string configFile, bool setState)
        {
            if (setState)
            {
                // The state is replaced only when setState is true. A failed call sets it to null,
                // and ticks then end in the NullReferenceException handler.
                if (Run(configFile))
                {
                    p_WGState = new WireGuardState(WireGuardState.State.Startup);
                }
                else
                {
                    p_WGState = null;
                }
            }
            else
            {
                Run(configFile);
            }
        }
        public static void InitWireGuardStateTracker()
        {

            try
            {
                if (p_WGState == null)
                {
                    // An existing state object is kept across re-initialisation.
                    p_WGState = new WireGuardState(WireGuardState.State.Startup);
                }

                // First ensure the previous logfile has been deleted
                // raise an error if it can't be deleted, because this shouldn't be possible
                // in any case
                try
                {
                    // The old log is deleted before the Ringlogger is created, so the new logger
                    // starts from an empty file. File.Delete does not throw when the file is
                    // absent.
                    File.Delete(Global.WGLogFile);
                }
                catch (Exception ex)
                {
                    Global.LogEvent(typeof(VPN.Service), $"Unable to delete the file {Global.WGLogFile}, {ex.Message}");
                }



                // now create a new empty log
                p_Ringlogger = new Ringlogger(Global.WGLogFile, "WG");

                // create the trigger event for notifying if the WireGuard connection is up
                p_WireGuardConnectednessTrigger = new AutoResetEvent(false);

                // The following events are called from a background thread
                LoggerSwitch = true;
                // The WG logger ticks every 0.1 seconds
                p_WireGuardLog = new Timer(WGThreadTailLog, null, 100, 100);

            }
            catch (Exception ex)
            {
                Global.LogEvent(typeof(WireGuardState), ex, false, true, true, "InitWireGuardStateTracker");
            }
        }

        private static void SlowDownWireGuardStateMonitoring()
        {
            if (p_WireGuardLog != null)
            {
                // First tick after 300 ms, then one tick per second.
                p_WireGuardLog.Change(300, 1000);
            }
        }


        private static void SpeedUpWireGuardStateMonitoring()
        {
            if (p_WireGuardLog != null)
            {
                // Back to the initialisation rate: first tick after 100 ms, then every 100 ms.
                p_WireGuardLog.Change(100, 100);
            }
        }

        public static void DisposeWireGuardStateTracker()
        {
            LoggerSwitch = false;
            if (p_WireGuardLog != null)
            {
                p_WireGuardLog.Dispose();
                p_WireGuardLog = null;
                // make sure we have cleaned up the temp data
                // prevent cluttering 
                try
                {
                    File.Delete(Global.WGLogFile);
                }
                catch (Exception ex)
                {
                    Global.LogEvent(typeof(VPN.Service), $"Unable to delete the file {Global.WGLogFile}, {ex.Message}");
                }
            }
            if (p_WireGuardConnectednessTrigger != null)
            {
                p_WireGuardConnectednessTrigger.Close();
                p_WireGuardConnectednessTrigger.Dispose();
            }
            // Nulled even when it was already null, so a later Add fails at the wait instead of
            // using a closed handle.
            p_WireGuardConnectednessTrigger = null;
            p_Ringlogger = null;
        }


        public static bool IsWGInStableState()
        {
            // Throws NullReferenceException while no state object exists.
            return p_WGState.IsWireGuardInStableState();
        }

        /// <summary>
        /// Read the Wireguard Logfiles continuously and call action
        /// on each tick of the timer.
        /// </summary>
        /// <param name="state">Not used</param>
        private static async void WGThreadTailLog(object state)
        {
            try
            {
                // tear down immediately, if we're no longer running
                if (LoggerSwitch == false) return;

                // store the last state for a comparison to the current state
                // to trigger an event when the state has truly changed
                bool previousState = !(p_WGState.IsWireGuardInStableState());

                // filter the log messages to all recent messages until now
                var tail = p_Ringlogger.FollowFromCursor(ref cursor);

                // if any of the logged events is a state change, the following vars are set to true:
                //          RecordNewEvent(), returns true when the p_WGState changed
                //          checkConnectednessLoss() is true when the connection has been considered as lost.
                //              i. e. a type == "Handshake" message has been received, but state != "Connected"
                bool stateChangedByLog = false;
                bool checkIfstateIsInterrupted = false;


                foreach (var entry in tail)
                {
                    // Kept once any entry in the batch changed the state, as the comment above the
                    // loop says, so a change followed by an unchanged line is still reported.
                    stateChangedByLog |= p_WGState.RecordNewEvent(entry.Message);
                    Global.LogEvent(typeof(VPN.Service), $"DEBUG a new log message: {p_WGState.ToString()}", false, false, false, "WGThreadTailLog", !DEBUG_WG);

                    // Evaluate the WireGuard's state after this new log message has been registered in the state tracker
                    if (p_WGState.CurrentState == WireGuardState.State.Interrupted || p_WGState.CurrentState == WireGuardState.State.NoInternet)
                    {
                        // Once any entry in the batch was Interrupted or NoInternet, the tunnel is
                        // torn down, even if later entries in the same batch recovered.
                        checkIfstateIsInterrupted = true;
                    }


                    // This scenario handles some untested library bugs and keeps
                    // track of repeated "Connecting" messages that could imply
                    // that the WG is performing a hard restart with an intermediate state while
                    // trying to fix something. The VPN will be crapped out because on a mobile connection
                    // and external APIs the network configurations can change on the fly. This is included
                    // in here for being extra safe because it handles both normal and edge case scenarios
                    // in a manner that seems to be safe enough.
                    if (p_WGState.CurrentState == WireGuardState.State.Connecting)
                    {
                        // Counts log entries, not ticks. Eight Connecting entries with the default
                        // threshold of 7 force a reset, even when all eight arrive in one tick.
                        connecting_state_streak++;
                    }

                }

                // check if the WireGuard service has established a stable state
                // as it is important, that the WireGuard service does not start
                // doing state transitions on the fly (which is not allowed and will
                // cause spurious crashes in connection establisment).
                bool newState = p_WGState.IsWireGuardInStableState();

                // if we've formerly been in a connecting state
                // and a handshake has been established, raise an event
                //
                // notice that the EP to peer might be invalid state even before
                // any log messages has been received, so this action must rely on
                // previous state of the tunnel.
                if (previousState && newState)
                {
                    // Repeated Connecting entries before a successful handshake do not count
                    // toward the next reset.
                    connecting_state_streak = 0;
                    p_WireGuardConnectednessTrigger.Set();
                }

                // if the connection has been interrupted, notify backend about it
                // and attempt to repair from the error. Note that more handling needs
                // to be added before the VPN service is sufficiently stable. The idea
                // is: We wrap a possibly (still) unstable WireGuard software so that it could
                // be as stable as the OpenVPN used to be.
                if (checkIfstateIsInterrupted || connecting_state_streak > CONNECTING_STREAK_THRESHOLD)
                {
                    if (checkIfstateIsInterrupted)
                    {
                        Global.LogEvent(typeof(VPN.Service), $"Connection interrupted with log message: {p_WGState.ToString()}", false, false, false, "WGThreadTailLog");
                    } else
                    {
                        Global.LogEvent(typeof(VPN.Service), $"Connection state repeated too often, " +
                            $"connection streak {connecting_state_streak}, log message: {p_WGState.ToString()}",
                            false, false, false, "WGThreadTailLog");
                    }
                    
                    Global.LogEvent(typeof(VPN.Service), $"DEBUG VPN state changed: {p_WGState.CurrentState.ToString()}, Connection dropped/interrupted", false, false, false, "WGThreadTailLog", !DEBUG_WG);
                    // reset the connecting streak counter here
                    connecting_state_streak = 0;
                    // if the VPN tunnel is interrupted, the Wireguard service will be removed now
                    // 1. Wireguard service currently (v0.3.2.53) does not handle interrupted connections
                    // properly. I have even compiled my own version of the tunnel.dll but the issue remains.
                    // This is a generic programming bug that is necessary for making the VPN connections
                    // more stable than whatever they are now in RensaRix.
                    //
                    // 2. In consequence: until the Wireguard team has released a seemingly bug-less
                    // tunnel.dll, the VPN software must close down the tunnel instead of leaving it hanging
                    // in an intermediate state that 99% of the time results in an unexpected stop
                    // with OS reporting that the VPN service has been malfunctioning. This should not 
                    // be the case.
                    //
                    // Note that the timeouts must be sufficiently large to admit shutting down an active
                    // tunnel, otherwise the subsequent VPN configuration attempt will fail
                    Global.LogEvent(typeof(VPN.Service), $"DEBUG Shutting down WireGuard service...", false, false, false, "WGThreadTailLog", !DEBUG_WG);
                    // This runs on a timer thread. It may block for minutes, and
                    // System.Threading.Timer keeps dispatching further ticks meanwhile, so only the
                    // first of them removes. Remove also switches the timer to fast and then slow polling.
                    if (Interlocked.Exchange(ref removing_after_interruption, 1) == 1) return;
                    try
                    {
                        Remove(Global.VPNConfigFile, true, VPN.Service.CONNECTION_TIMEOUT);

                        // report the error to the backend
                        // all instances should be the same (companion-instance)
                        await RensaRixService.Instance.ConnectionInterrupted();
                    }
                    finally { removing_after_interruption = 0; }
                    // Returning here skips the state-change notification below for this tick.
                    return;
                }

                // if the state has changed, notify backend about it
                if (stateChangedByLog)
                {
                    switch (p_WGState.CurrentState)
                    {
                        // these are states that are OK
                        case WireGuardState.State.Startup:
                        case WireGuardState.State.Unknown:
                            Global.LogEvent(typeof(VPN.Service), $"DEBUG VPN state changed: {p_WGState.CurrentState.ToString()}, Will be ignored", false, false, false, "WGThreadTailLog", !DEBUG_WG);
                            // ignore as normal event
                            return;
                        default:
                            Global.LogEvent(typeof(VPN.Service), $"DEBUG VPN state changed: {p_WGState.CurrentState.ToString()}, Connection changed", false, false, false, "WGThreadTailLog", !DEBUG_WG);
                            // send a message to the backend
                            await RensaRixService.SendCommand(CommandIDs.VPNConnectionStateChanged,
                                   ResponseIDs.Standby_OK, JsonConvert.SerializeObject(p_WGState.CurrentState), 0);

                            break;
                    }
                }

            }
            catch (NullReferenceException)
            {
                Global.LogEvent(typeof(VPN.Service), $"Logging WireGuard WGTailLog failed, null object detected " +
                    $"[p_WGState is null {p_WGState == null} | " +
                    $"p_Ringlogger is null {p_Ringlogger == null} | " +
                    $"p_WireGuardConnectednessTrigger is null {p_WireGuardConnectednessTrigger == null}]",
                    false, false, false, "WGThreadTailLog");
                return;
            }
            catch (Exception ex)
            {
                Global.LogEvent(typeof(VPN.Service), $"Logging WireGuard WGTailLog failed, {ex.Message}, {ex.StackTrace}",
                    false, false, false, "WGThreadTailLog");
                return;
            }



        }
    }
}
