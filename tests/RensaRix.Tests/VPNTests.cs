using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using BelneDor.Backend;
using BelneDor.VPN;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RensaRix.Shared;
using Xunit;
using State = RensaRix.Shared.WireGuardState.State;
using StateSelection = RensaRix.Shared.VPN.Attributes.StateSelection;

namespace RensaRix.Tests
{
	/// <summary>
	/// The tunnel stand-ins: tunnel.exe (built into install/, copied here beside BelneDor.exe, where VPN.Service.Add
	/// looks for it) and VPNServer.exe (stubs/Tunnel/bin/) serving servers of the backend stand-in's data.json.
	/// </summary>
	internal static class TunnelStandIns
	{
		private static readonly string Repo = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", ".."));
		public static readonly string Data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json");

		public static string TunnelHost()
		{
			string tunnel = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "tunnel.exe");
			File.Copy(Path.Combine(LauncherTests.Install, "tunnel.exe"), tunnel, true);
			return tunnel;
		}

		public static Process StartVPNServer(params string[] keys)
		{
			string server = Path.Combine(Repo, "stubs", "Tunnel", "bin", "VPNServer.exe");
			Process process = Process.Start(new ProcessStartInfo("mono", $"\"{server}\" --data \"{Data}\" {string.Join(" ", keys)}")
				{ UseShellExecute = false, RedirectStandardOutput = true });
			process.StandardOutput.ReadLine();
			return process;
		}

		public static VsVpnServerQL Server(string key)
		{
			return JObject.Parse(File.ReadAllText(Data))["servers"].Children<JObject>().Single(server => (string)server["key"] == key).ToObject<VsVpnServerQL>();
		}
	}

	/// <summary>
	/// The backend stand-in (alice signed in, her plan made paid by the test's own billing call), the VPN server
	/// stand-in serving us-tx-1 and us-ny-1 (ca-on-1 is down), BelneDor.exe pointed at the backend, and the UI's end
	/// of the link, which answers and keeps every command the service pushes.
	/// </summary>
	public class VPNFixture : IDisposable
	{
		private readonly global::Backend.Program p_StandIn;
		private readonly Process p_VPNServer;
		private readonly Process p_Service;
		public readonly Communicator UI = new Communicator("UI-Service", "Service-UI");
		public readonly BlockingCollection<Command> Pushed = new BlockingCollection<Command>();

		public VPNFixture()
		{
			TunnelStandIns.TunnelHost();
			p_StandIn = AccountFixture.StartStandIn(Path.Combine(Path.GetTempPath(), "RensaRix.Tests.vpn.jsonl"), out string url);
			p_VPNServer = TunnelStandIns.StartVPNServer("us-tx-1", "us-ny-1");
			File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BelneDor.settings.json"));
			UI.CommandReceived += command =>
			{
				Pushed.Add(command);
				UI.SendResponse(command, ResponseIDs.Response1, string.Empty);
				return Task.Delay(0);
			};
			UI.StartComms();
			p_Service = ServiceTests.StartService("BackendURL=" + url + "graphql");
			Send<LoginDataQL>(CommandIDs.Login, JsonConvert.SerializeObject(new Credentials { username = "alice@example.com", password = "alice-pass-1" }));
			using (WebClient billing = new WebClient())
			{
				billing.UploadString(url + "billing", "{\"email\":\"alice@example.com\",\"status\":\"ACTIVE\"}");
			}
		}

		public ServiceResponse<StatusCodes, T> Send<T>(CommandIDs commandID, string info, bool success = true, ResponseIDs responseID = ResponseIDs.Standby_SuccessFail)
		{
			Command reply = UI.SendCommand(commandID, responseID, info, 20).Result;
			Assert.Equal(success ? ResponseIDs.Response1 : ResponseIDs.Response2, reply.ResponseID);
			return JsonConvert.DeserializeObject<ServiceResponse<StatusCodes, T>>(reply.Info);
		}

		public ServiceResponse<StatusCodes, VPNConnectionInfo> Toggle(CommandIDs commandID, string location, string subLocation, bool success = true)
		{
			return Send<VPNConnectionInfo>(commandID, JsonConvert.SerializeObject(new VPNConnectionInfo(location, subLocation, string.Empty, string.Empty)), success);
		}

		/// <summary>
		/// Waits for the next push of that kind; the tunnel states pushed on the way are added to states.
		/// </summary>
		public Command Next(CommandIDs commandID, int seconds, List<State> states)
		{
			DateTime end = DateTime.Now.AddSeconds(seconds);
			while (Pushed.TryTake(out Command command, Math.Max(0, (int)(end - DateTime.Now).TotalMilliseconds)))
			{
				if (command.CommandID == CommandIDs.VPNConnectionStateChanged)
				{
					states.Add(JsonConvert.DeserializeObject<State>(command.Info));
				}
				if (command.CommandID == commandID)
				{
					return command;
				}
			}
			return null;
		}

		/// <summary>
		/// The state pushes follow the tunnel's log, so they may come after the response: waits until the state arrives.
		/// </summary>
		public void UntilState(State state, List<State> states)
		{
			while (!states.Contains(state) && Next(CommandIDs.VPNConnectionStateChanged, 5, states) != null)
			{
			}
		}

		public ServiceResponse<StatusCodes, VPNStatus> NextResponse(CommandIDs commandID, int seconds, List<State> states)
		{
			Command command = Next(commandID, seconds, states);
			Assert.NotNull(command);
			return JsonConvert.DeserializeObject<ServiceResponse<StatusCodes, VPNStatus>>(command.Info);
		}

		public void Dispose()
		{
			ServiceTests.StopService(p_Service);
			p_VPNServer.Kill();
			UI.StopComms();
			p_StandIn.Stop();
		}
	}

	public class VPNCancelFixture : VPNFixture { }

	public class VPNServerDownFixture : VPNFixture { }

	public class VPNSettingsFixture : VPNFixture { }

	// Connect, switch location, disconnect: through the service's handlers and VPN.Service, with the tunnel host
	// exchanging handshakes with the VPN server at the configuration's endpoint.
	[Collection("Communicator")]
	public class VPNTests : IClassFixture<VPNFixture>
	{
		private readonly VPNFixture p_Fixture;

		public VPNTests(VPNFixture fixture)
		{
			p_Fixture = fixture;
		}

		[Fact]
		public void ConnectSwitchLocationAndDisconnect()
		{
			List<State> states = new List<State>();
			VsVpnServerQL texas = TunnelStandIns.Server("us-tx-1");
			Assert.Equal(StatusCodes.VPN_Connection_Process_Started, p_Fixture.Toggle(CommandIDs.TurnOnVPN, "US", "Texas").Status);
			ServiceResponse<StatusCodes, VPNStatus> connected = p_Fixture.NextResponse(CommandIDs.TurnOnVPNResponse, 20, states);
			Assert.Equal(StatusCodes.Connection_Success, connected.Status);
			Assert.True(connected.Data.Connected);
			Assert.Equal("Dallas", connected.Data.City);
			Assert.Equal(texas.EndpointIp, connected.Data.EndpointIp);
			p_Fixture.UntilState(State.Connected, states);
			Assert.Equal(State.Connected, states.Last());
			string config = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RensaRix.conf"));
			Assert.Contains($"Endpoint = {texas.EndpointIp}:{texas.EndpointPort}", config);
			Assert.Contains($"PublicKey = {texas.PublicKey}", config);
			Assert.Equal(StatusCodes.VPN_Already_Connected, p_Fixture.Toggle(CommandIDs.TurnOnVPN, "", "", false).Status);

			// The UI switches location with TurnOffVPN and the new location: down, and up there.
			states.Clear();
			Assert.Equal(StatusCodes.VPN_Disconnection_Process_Started, p_Fixture.Toggle(CommandIDs.TurnOffVPN, "US", "New York").Status);
			connected = p_Fixture.NextResponse(CommandIDs.TurnOnVPNResponse, 20, states);
			Assert.Equal(StatusCodes.Connection_Success, connected.Status);
			Assert.Equal("New York", connected.Data.City);
			Assert.Equal(TunnelStandIns.Server("us-ny-1").EndpointIp, connected.Data.EndpointIp);
			Assert.Equal("Disconnecting, Disconnected", string.Join(", ", states.Take(2)));
			p_Fixture.UntilState(State.Connected, states);
			Assert.Equal(State.Connected, states.Last());

			states.Clear();
			Assert.Equal(StatusCodes.VPN_Disconnection_Process_Started, p_Fixture.Toggle(CommandIDs.TurnOffVPN, "", "").Status);
			ServiceResponse<StatusCodes, VPNStatus> disconnected = p_Fixture.NextResponse(CommandIDs.TurnOffVPNResponse, 20, states);
			Assert.Equal(StatusCodes.Disconnect_Success, disconnected.Status);
			Assert.False(disconnected.Data.Connected);
			p_Fixture.UntilState(State.Disconnected, states);
			Assert.Equal(State.Disconnected, states.Last());
			Assert.Equal(StatusCodes.VPN_Already_Disconnected, p_Fixture.Toggle(CommandIDs.TurnOffVPN, "", "", false).Status);
		}
	}

	// What the saved VPN settings change: the UI's automatic connections (a TurnOnVPN that carries the network) follow
	// the auto-connect mode and the trusted networks, the default port is the tunnel's endpoint port, and the UI's
	// default toggle connects to the fastest server of the saved location.
	[Collection("Communicator")]
	public class VPNSettingsTests : IClassFixture<VPNSettingsFixture>
	{
		private readonly VPNSettingsFixture p_Fixture;

		public VPNSettingsTests(VPNSettingsFixture fixture)
		{
			p_Fixture = fixture;
		}

		private VPNStatus Connected(List<State> states)
		{
			ServiceResponse<StatusCodes, VPNStatus> connected = p_Fixture.NextResponse(CommandIDs.TurnOnVPNResponse, 20, states);
			Assert.Equal(StatusCodes.Connection_Success, connected.Status);
			p_Fixture.UntilState(State.Connected, states);
			Assert.Equal(State.Connected, states.Last());
			return connected.Data;
		}

		private void Disconnect()
		{
			List<State> states = new List<State>();
			Assert.Equal(StatusCodes.VPN_Disconnection_Process_Started, p_Fixture.Toggle(CommandIDs.TurnOffVPN, "", "").Status);
			Assert.Equal(StatusCodes.Disconnect_Success, p_Fixture.NextResponse(CommandIDs.TurnOffVPNResponse, 20, states).Status);
			p_Fixture.UntilState(State.Disconnected, states);
		}

		private ServiceResponse<StatusCodes, VPNConnectionInfo> Automatic(string network, bool success)
		{
			return p_Fixture.Send<VPNConnectionInfo>(CommandIDs.TurnOnVPN, JsonConvert.SerializeObject(new VPNConnectionInfo("", "", Guid.NewGuid().ToString(), network)), success);
		}

		[Fact]
		public void AutomaticConnectionsFollowTheModeAndTheTrustedNetworks()
		{
			p_Fixture.Send<Tuple<string, string>>(CommandIDs.SaveCurrentLocation, JsonConvert.SerializeObject(Tuple.Create("US", "Texas")));
			StringCollection trusted = new StringCollection { "Home" };
			foreach (StateSelection mode in new[] { StateSelection.Off, StateSelection.Wi_Fi_Networks, StateSelection.Untrusted_Networks })
			{
				p_Fixture.Send<VPNSettings>(CommandIDs.SaveVPNSettings, JsonConvert.SerializeObject(new VPNSettings(false, false, (int)mode, trusted, 3)));
				Assert.Equal(StatusCodes.VPN_Still_Disconnected, Automatic("Home", false).Status);
			}
			List<State> states = new List<State>();
			Assert.Null(p_Fixture.Next(CommandIDs.TurnOnVPNResponse, 1, states));
			Assert.Empty(states);

			Assert.Equal(StatusCodes.VPN_Connection_Process_Started, Automatic("Cafe", true).Status);
			Assert.Equal("Dallas", Connected(states).City);
			Disconnect();
		}

		[Fact]
		public void DefaultPortIsTheEndpointPort()
		{
			VsVpnServerQL texas = TunnelStandIns.Server("us-tx-1");
			p_Fixture.Send<AdvancedVPNSettings>(CommandIDs.SaveAdvancedVPNSettings,
				JsonConvert.SerializeObject(new AdvancedVPNSettings(false, new StringCollection(), "", DateTime.Now, (int)NetworkDefaultPorts.OPENVPN)));
			try
			{
				List<State> states = new List<State>();
				Assert.Equal(StatusCodes.VPN_Connection_Process_Started, p_Fixture.Toggle(CommandIDs.TurnOnVPN, "US", "Texas").Status);
				Connected(states);
				Assert.Contains($"Endpoint = {texas.EndpointIp}:1194", File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RensaRix.conf")));
				Disconnect();
			}
			finally
			{
				p_Fixture.Send<AdvancedVPNSettings>(CommandIDs.SaveAdvancedVPNSettings,
					JsonConvert.SerializeObject(new AdvancedVPNSettings(false, new StringCollection(), "", DateTime.Now, (int)NetworkDefaultPorts.RANDOM)));
			}
		}

		// The power button sends no location: the service takes the saved one, here the fastest of the two US servers.
		[Fact]
		public void DefaultToggleConnectsToTheFastestServerOfTheSavedCountry()
		{
			p_Fixture.Send<Tuple<string, string>>(CommandIDs.SaveCurrentLocation, JsonConvert.SerializeObject(Tuple.Create("US", "Fastest")));
			List<State> states = new List<State>();
			Assert.Equal(StatusCodes.VPN_Connection_Process_Started, p_Fixture.Toggle(CommandIDs.TurnOnVPN, "", "").Status);
			VPNStatus status = Connected(states);
			Assert.Equal("US", status.CountryCode);
			Assert.Contains(status.EndpointIp, new[] { TunnelStandIns.Server("us-tx-1").EndpointIp, TunnelStandIns.Server("us-ny-1").EndpointIp });
			Assert.Contains($"Endpoint = {status.EndpointIp}:51820", File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RensaRix.conf")));
			Disconnect();
		}
	}

	// Cancel while the tunnel is still handshaking with a server that is down: the connection ends at once as
	// cancelled and the tunnel is removed.
	[Collection("Communicator")]
	public class VPNCancelTests : IClassFixture<VPNCancelFixture>
	{
		private readonly VPNCancelFixture p_Fixture;

		public VPNCancelTests(VPNCancelFixture fixture)
		{
			p_Fixture = fixture;
		}

		[Fact]
		public void CancelWhileConnecting()
		{
			List<State> states = new List<State>();
			p_Fixture.Toggle(CommandIDs.TurnOnVPN, "CA", "");
			Assert.Null(p_Fixture.Next(CommandIDs.TurnOnVPNResponse, 3, states));
			Assert.Equal("Connecting", string.Join(", ", states));
			Assert.Equal(StatusCodes.Connection_Cancellation_Requested,
				p_Fixture.Send<string>(CommandIDs.CancelVPNConnectionProcess, string.Empty, true, ResponseIDs.Standby_OK).Status);
			ServiceResponse<StatusCodes, VPNStatus> cancelled = p_Fixture.NextResponse(CommandIDs.TurnOnVPNResponse, 5, states);
			Assert.Equal(StatusCodes.Connection_Cancelled, cancelled.Errors.Single().Status);
			Assert.Null(cancelled.Data);
			p_Fixture.UntilState(State.Disconnected, states);
			Assert.Equal("Connecting, Disconnecting, Disconnected", string.Join(", ", states));
		}
	}

	// A server that does not answer: the state stays Connecting while the tunnel retries its handshakes, until
	// VPN.Service's streak rule (CONNECTING_STREAK_THRESHOLD) resets the tunnel and the UI is told it was interrupted.
	[Collection("Communicator")]
	public class VPNServerDownTests : IClassFixture<VPNServerDownFixture>
	{
		private readonly VPNServerDownFixture p_Fixture;

		public VPNServerDownTests(VPNServerDownFixture fixture)
		{
			p_Fixture = fixture;
		}

		[Fact]
		public void ServerDownStaysConnectingUntilTheStreakReset()
		{
			List<State> states = new List<State>();
			p_Fixture.Toggle(CommandIDs.TurnOnVPN, "CA", "");
			Assert.Null(p_Fixture.Next(CommandIDs.VPNConnectionInterrupted, 12, states));
			Assert.Equal("Connecting", string.Join(", ", states));
			Command interrupted = p_Fixture.Next(CommandIDs.VPNConnectionInterrupted, 25, states);
			Assert.NotNull(interrupted);
			Assert.Empty(JsonConvert.DeserializeObject<List<string>>(interrupted.Info));
			Assert.Equal("Connecting, Disconnecting, Disconnected", string.Join(", ", states));
		}
	}

	// The rules under those jobs, without the service: the tunnel host's lines, read back from its ring log with
	// Ringlogger, move WireGuardState as VPN.Service's timer sees them. In the Communicator collection only so that it
	// does not run beside the fixtures above, whose VPN server stand-in holds the same endpoints.
	[Collection("Communicator")]
	public class TunnelRingLogTests
	{
		private static Process StartTunnel(string folder, VsVpnServerQL server, string publicKey)
		{
			Directory.CreateDirectory(folder);
			string config = Path.Combine(folder, "RensaRix.conf");
			File.WriteAllText(config, $"[Interface]\nPrivateKey = {Convert.ToBase64String(new byte[32])}\nAddress = 127.0.10.2/32\n\n" +
				$"[Peer]\nPublicKey = {publicKey}\nAllowedIPs = 0.0.0.0/0\nEndpoint = {server.EndpointIp}:{server.EndpointPort}\n");
			return Process.Start(new ProcessStartInfo("mono", $"\"{TunnelStandIns.TunnelHost()}\" \"{config}\"") { UseShellExecute = false, RedirectStandardInput = true });
		}

		/// <summary>
		/// Reads the ring log like VPN.Service's timer for the given time; the states after each line, and the
		/// Connecting lines counted as its streak counts them.
		/// </summary>
		private static List<State> Follow(Ringlogger ring, ref uint cursor, WireGuardState state, int milliseconds, ref int streak)
		{
			List<State> states = new List<State>();
			DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
			while (DateTime.Now < end)
			{
				foreach (Ringlogger.Line line in ring.FollowFromCursor(ref cursor))
				{
					state.RecordNewEvent(line.Message);
					states.Add(state.CurrentState);
					if (state.CurrentState == State.Connecting)
					{
						streak++;
					}
				}
				Thread.Sleep(100);
			}
			return states;
		}

		[Fact]
		public void HandshakeConnectsAndStopDisconnects()
		{
			string folder = Path.Combine(Path.GetTempPath(), "RensaRix.Tests.tunnel");
			File.Delete(Path.Combine(folder, "log.bin"));
			Directory.CreateDirectory(folder);
			Ringlogger ring = new Ringlogger(Path.Combine(folder, "log.bin"), "WG");
			uint cursor = Ringlogger.CursorAll;
			WireGuardState state = new WireGuardState(State.Startup);
			int streak = 0;
			VsVpnServerQL texas = TunnelStandIns.Server("us-tx-1");
			Process server = TunnelStandIns.StartVPNServer("us-tx-1");
			Process tunnel = StartTunnel(folder, texas, texas.PublicKey);
			try
			{
				List<State> states = Follow(ring, ref cursor, state, 3000, ref streak);
				Assert.Equal("Startup, Connecting, Connected", string.Join(", ", states.Distinct()));
				Assert.Equal(State.Connected, state.CurrentState);
				tunnel.StandardInput.WriteLine("stop");
				Assert.True(tunnel.WaitForExit(5000));
				states = Follow(ring, ref cursor, state, 300, ref streak);
				Assert.Equal("Disconnecting, Disconnected", string.Join(", ", states.Distinct()));
			}
			finally
			{
				server.Kill();
				if (!tunnel.HasExited) { tunnel.Kill(); }
			}
		}

		// A server drops an initiation meant for another key: the tunnel retries every 5 seconds and the state stays
		// Connecting, each retry adding to the streak that VPN.Service compares with CONNECTING_STREAK_THRESHOLD.
		[Fact]
		public void UnansweredHandshakesStayConnecting()
		{
			string folder = Path.Combine(Path.GetTempPath(), "RensaRix.Tests.tunnel2");
			File.Delete(Path.Combine(folder, "log.bin"));
			Directory.CreateDirectory(folder);
			Ringlogger ring = new Ringlogger(Path.Combine(folder, "log.bin"), "WG");
			uint cursor = Ringlogger.CursorAll;
			WireGuardState state = new WireGuardState(State.Startup);
			int streak = 0;
			VsVpnServerQL texas = TunnelStandIns.Server("us-tx-1");
			Process server = TunnelStandIns.StartVPNServer("us-tx-1");
			Process tunnel = StartTunnel(folder, texas, TunnelStandIns.Server("us-ny-1").PublicKey);
			try
			{
				List<State> states = Follow(ring, ref cursor, state, 7500, ref streak);
				Assert.Equal("Startup, Connecting", string.Join(", ", states.Distinct()));
				Assert.Equal(3, streak);
				Assert.True(streak <= BelneDor.VPN.Service.CONNECTING_STREAK_THRESHOLD);
			}
			finally
			{
				server.Kill();
				tunnel.Kill();
			}
		}
	}
}
