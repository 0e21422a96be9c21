// Stand-in for WireGuard's tunnel.dll/wireguard.dll together with the service process WireGuardTunnel$<config> that
// the Windows service manager runs for BelneDor.VPN.Service.Add. On Linux, where there is no service manager, Add
// starts this program instead ("mono tunnel.exe <config file>") and Remove writes "stop" to its standard input (the
// service manager's stop control); the end of its input stops it as well.
//
// It reads the WireGuard configuration the service wrote, exchanges handshakes (Handshake.cs) over UDP with the VPN
// server at the configuration's [Peer] Endpoint, and writes WireGuard's log lines into the ring log beside the
// configuration (log.bin, RingLog.cs), which the service tails into WireGuardState:
//   startup lines                                        -> Startup
//   "Sending handshake initiation to peer 1 (ip:port)"   -> Connecting
//   "Receiving handshake response from peer 1 (ip:port)" -> Connected
//   no answer within 5 seconds: "Handshake for peer 1 (ip:port) did not complete after 5 seconds, retrying (try n)"
//     and a new initiation, for as long as it runs (Connecting)
//   a new handshake every 120 seconds while connected, as WireGuard rekeys
//   on stop: "Device closing" (Disconnecting), "Routine: ... stopped", "Device closed", "Shutting down" (Disconnected)
// The tunnel carries no traffic: no adapter, no routes, no keys used.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Tunnel
{
	internal static class TunnelHost
	{
		private const int RekeyTimeout = 5;      // seconds without an answer before a handshake is retried
		private const int RekeyAfterTime = 120;  // seconds after a handshake before the next one
		private const int StepPause = 200;       // milliseconds between the steps of startup and shutdown

		private static readonly ManualResetEvent p_Stop = new ManualResetEvent(false);
		private static RingLog p_Log;

		private static int Main(string[] args)
		{
			if (args.Length != 1)
			{
				Console.Error.WriteLine("usage: mono tunnel.exe <WireGuard config file>");
				return 2;
			}
			string configFile = Path.GetFullPath(args[0]);
			string tunnel = Path.GetFileNameWithoutExtension(configFile);
			p_Log = new RingLog(Path.Combine(Path.GetDirectoryName(configFile), "log.bin"), "TUN", tunnel);

			// The service manager's stop control: a "stop" line, or the end of the input when the service is gone.
			new Thread(() =>
			{
				string line;
				while ((line = Console.In.ReadLine()) != null && line.Trim() != "stop")
				{
				}
				p_Stop.Set();
			}) { IsBackground = true }.Start();

			p_Log.Write("Starting WireGuard/stand-in (" + Environment.OSVersion + ")");
			p_Log.Write("Watching network interfaces");
			Dictionary<string, Dictionary<string, string>> config = ReadConfig(configFile);
			Dictionary<string, string> peer;
			if (!config.TryGetValue("Peer", out peer) || !peer.ContainsKey("Endpoint") || !peer.ContainsKey("PublicKey"))
			{
				p_Log.Write("Unable to load configuration: no [Peer] with a PublicKey and an Endpoint");
				ShutDown();
				return 1;
			}
			p_Log.Write("Resolving DNS names");
			IPEndPoint endpoint = Resolve(peer["Endpoint"]);
			if (endpoint == null)
			{
				p_Log.Write($"Unable to resolve {peer["Endpoint"]}: No such host is known");
				p_Stop.WaitOne();
				ShutDown();
				return 1;
			}
			p_Log.Write("Creating network adapter");
			p_Log.Write("Interface created");
			p_Log.Write("Setting interface configuration");
			p_Log.Write("Peer 1 created");
			p_Log.Write("UDP bind has been updated");
			Pause(StepPause);
			p_Log.Write("Setting device v4 addresses");
			p_Log.Write("Interface up");
			p_Log.Write("Startup complete");
			Pause(StepPause);

			using (Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
			{
				socket.Bind(new IPEndPoint(IPAddress.Any, 0));
				uint index = (uint)new Random().Next(1, int.MaxValue);
				int keypair = 0;
				int tries = 1;
				while (!p_Stop.WaitOne(0))
				{
					p_Log.Write($"Sending handshake initiation to peer 1 ({endpoint})");
					socket.SendTo(Handshake.MakeInitiation(index, peer["PublicKey"]), endpoint);
					if (AwaitResponse(socket, index))
					{
						p_Log.Write($"Receiving handshake response from peer 1 ({endpoint})");
						p_Log.Write($"Keypair {++keypair} created for peer 1");
						tries = 1;
						Pause(RekeyAfterTime * 1000);
					}
					else if (!p_Stop.WaitOne(0))
					{
						tries++;
						p_Log.Write($"Handshake for peer 1 ({endpoint}) did not complete after {RekeyTimeout} seconds, retrying (try {tries})");
					}
				}
			}
			ShutDown();
			return 0;
		}

		/// <summary>
		/// Waits up to RekeyTimeout seconds for the server's response to the initiation with this index; false when
		/// none came or the tunnel is stopped.
		/// </summary>
		private static bool AwaitResponse(Socket socket, uint index)
		{
			byte[] buffer = new byte[1500];
			DateTime end = DateTime.UtcNow.AddSeconds(RekeyTimeout);
			while (DateTime.UtcNow < end && !p_Stop.WaitOne(0))
			{
				if (!socket.Poll(100000, SelectMode.SelectRead))
				{
					continue;
				}
				EndPoint from = new IPEndPoint(IPAddress.Any, 0);
				int length;
				try
				{
					length = socket.ReceiveFrom(buffer, ref from);
				}
				catch (SocketException)
				{
					// The server's port is closed (ICMP unreachable): as good as no answer.
					continue;
				}
				if (Handshake.Type(buffer, length) == Handshake.Response && length >= 12 && Handshake.Receiver(buffer) == index)
				{
					return true;
				}
			}
			return false;
		}

		private static void ShutDown()
		{
			p_Log.Write("Device closing");
			Pause(StepPause);
			p_Log.Write("Routine: receive incoming v4 - stopped");
			p_Log.Write("Routine: handshake worker - stopped");
			p_Log.Write("Device closed");
			p_Log.Write("Shutting down");
		}

		/// <summary>
		/// Sleeps, or returns early when the tunnel is stopped (the pauses of shutdown run to the end).
		/// </summary>
		private static void Pause(int milliseconds)
		{
			if (p_Stop.WaitOne(0))
			{
				Thread.Sleep(Math.Min(milliseconds, StepPause));
				return;
			}
			p_Stop.WaitOne(milliseconds);
		}

		private static IPEndPoint Resolve(string endpoint)
		{
			int colon = endpoint.LastIndexOf(':');
			int port;
			if (colon < 0 || !int.TryParse(endpoint.Substring(colon + 1), out port))
			{
				return null;
			}
			string host = endpoint.Substring(0, colon).Trim('[', ']');
			try
			{
				IPAddress address;
				if (!IPAddress.TryParse(host, out address))
				{
					address = Array.Find(Dns.GetHostAddresses(host), a => a.AddressFamily == AddressFamily.InterNetwork);
				}
				return address == null ? null : new IPEndPoint(address, port);
			}
			catch (SocketException)
			{
				return null;
			}
		}

		/// <summary>
		/// The sections of a WireGuard configuration, each a map of its "Key = Value" lines.
		/// </summary>
		private static Dictionary<string, Dictionary<string, string>> ReadConfig(string configFile)
		{
			Dictionary<string, Dictionary<string, string>> sections = new Dictionary<string, Dictionary<string, string>>();
			Dictionary<string, string> section = null;
			foreach (string raw in File.ReadAllLines(configFile))
			{
				string line = raw.Split('#')[0].Trim();
				if (line.StartsWith("[") && line.EndsWith("]"))
				{
					section = new Dictionary<string, string>();
					sections[line.Substring(1, line.Length - 2)] = section;
				}
				else if (section != null && line.Contains("="))
				{
					int equals = line.IndexOf('=');
					section[line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim();
				}
			}
			return sections;
		}
	}
}
