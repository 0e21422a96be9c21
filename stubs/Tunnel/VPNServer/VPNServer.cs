// Stand-in for the VPN servers the tunnel connects to: a UDP responder on each loopback endpoint it is given, which
// answers a handshake initiation (Handshake.cs) that names the server's own public key with a handshake response,
// as a WireGuard server does, and drops any other. It carries no traffic.
//
//   mono VPNServer.exe --data <backend stand-in's data.json> [server key ...]
//   mono VPNServer.exe <ip:port> <public key> [<ip:port> <public key> ...]
//
// With --data it serves the enabled servers of the backend stand-in's data (endpointIp:endpointPort, publicKey), or
// only the ones whose keys are named; otherwise the endpoints and keys of the arguments. Each server answers on its own
// port and on every port the VPN can be told to use (NetworkDefaultPorts). A server it does not serve, or
// stopping it (Ctrl+C), is a server that is down: the tunnel's handshakes then go unanswered.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;
using RensaRix.Shared;

namespace Tunnel
{
	internal static class VPNServer
	{
		private static int Main(string[] args)
		{
			List<Tuple<IPEndPoint, string>> servers = new List<Tuple<IPEndPoint, string>>();
			if (args.Length >= 2 && args[0] == "--data")
			{
				string[] keys = args.Skip(2).ToArray();
				foreach (JObject server in JObject.Parse(File.ReadAllText(args[1]))["servers"].Children<JObject>())
				{
					if ((bool)server["enabled"] && (keys.Length == 0 || keys.Contains((string)server["key"])))
					{
						servers.Add(Tuple.Create(new IPEndPoint(IPAddress.Parse((string)server["endpointIp"]), (int)server["endpointPort"]), (string)server["publicKey"]));
					}
				}
			}
			else if (args.Length % 2 == 0)
			{
				for (int i = 0; i + 1 < args.Length; i += 2)
				{
					servers.Add(Tuple.Create(ParseEndpoint(args[i]), args[i + 1]));
				}
			}
			if (servers.Count == 0)
			{
				Console.Error.WriteLine("usage: mono VPNServer.exe --data <data.json> [server key ...]");
				Console.Error.WriteLine("       mono VPNServer.exe <ip:port> <public key> [<ip:port> <public key> ...]");
				return 2;
			}
			foreach (Tuple<IPEndPoint, string> server in servers)
			{
				foreach (int port in Enum.GetValues(typeof(NetworkDefaultPorts)).Cast<int>().Where(port => port != (int)NetworkDefaultPorts.RANDOM)
					.Prepend(server.Item1.Port).Distinct())
				{
					Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
					socket.Bind(new IPEndPoint(server.Item1.Address, port));
					new Thread(() => Serve(socket, server.Item2)) { IsBackground = true }.Start();
				}
				Console.WriteLine($"VPN server listening on {server.Item1} and the default ports, public key {server.Item2}");
			}
			ManualResetEvent stop = new ManualResetEvent(false);
			Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
			stop.WaitOne();
			return 0;
		}

		private static void Serve(Socket socket, string publicKey)
		{
			byte[] buffer = new byte[1500];
			Random random = new Random();
			while (true)
			{
				EndPoint from = new IPEndPoint(IPAddress.Any, 0);
				int length;
				try
				{
					length = socket.ReceiveFrom(buffer, ref from);
				}
				catch (SocketException)
				{
					continue;
				}
				if (Handshake.Type(buffer, length) != Handshake.Initiation)
				{
					continue;
				}
				if (Handshake.ServerPublicKey(buffer, length) != publicKey)
				{
					Console.WriteLine($"{DateTime.Now:HH:mm:ss.fff} {socket.LocalEndPoint}: initiation from {from} for another server's key, dropped");
					continue;
				}
				socket.SendTo(Handshake.MakeResponse((uint)random.Next(1, int.MaxValue), Handshake.Sender(buffer)), from);
				Console.WriteLine($"{DateTime.Now:HH:mm:ss.fff} {socket.LocalEndPoint}: handshake with {from}");
			}
		}

		private static IPEndPoint ParseEndpoint(string endpoint)
		{
			int colon = endpoint.LastIndexOf(':');
			return new IPEndPoint(IPAddress.Parse(endpoint.Substring(0, colon)), int.Parse(endpoint.Substring(colon + 1)));
		}
	}
}
