using System;
using System.ServiceProcess;
using System.Threading;
using RensaRix.Shared;
using BelneDor.Backend;

namespace BelneDor
{
    internal static class Program
    {
        /// <summary>
        /// The SCM starts this program as RensaRixService, and as a WireGuard tunnel service (VPN.Service.Add) with
        /// the log file as its only argument. Started by hand (from a console, or on Linux where there is no SCM) it
        /// runs the service in the foreground until Ctrl+C.
        /// </summary>
        private static void Main(string[] args)
        {
            if (Platform.IsWindows && args.Length == 1)
            {
                Global.LogFile = args[0];
                VPN.Service.Run(Global.VPNConfigFile, false);
                return;
            }
            RensaRixService service = new RensaRixService();
            if (Platform.IsWindows && !Environment.UserInteractive)
            {
                ServiceBase.Run(service);
                return;
            }
            ManualResetEvent stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
            service.StartService();
            Console.WriteLine($"{service.ServiceName} running, log file: {Global.LogFile}. Ctrl+C stops it.");
            stop.WaitOne();
            service.StopService();
        }
    }
}
