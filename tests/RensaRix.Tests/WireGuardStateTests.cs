using RensaRix.Shared;
using Xunit;
using State = RensaRix.Shared.WireGuardState.State;

namespace RensaRix.Tests
{
	public class WireGuardStateTests
	{
		// One row per transition table of RecordNewEvent: state before, WireGuard log line, state after,
		// and whether the change is reported (the service sends VPNConnectionStateChanged only then).
		[Theory]
		[InlineData(State.Connected, "[TUN] [RensaRix] Starting WireGuard/0.5.3 (Windows 10.0.19045; amd64)", State.Startup, true)]
		[InlineData(State.Startup, "[TUN] [RensaRix] Creating network adapter", State.Startup, false)]
		[InlineData(State.Startup, "peer(gN65…aV8=) - Sending handshake initiation", State.Connecting, true)]
		[InlineData(State.Connecting, "peer(gN65…aV8=) - Received handshake response", State.Connected, true)]
		[InlineData(State.Connected, "peer(gN65…aV8=) - Sending keepalive packet", State.Connected, false)]
		[InlineData(State.Connected, "peer(gN65…aV8=) - Retrying handshake because we stopped hearing back after 15 seconds", State.Connecting, true)]
		[InlineData(State.Connecting, "peer(gN65…aV8=) - Keypair 3 destroyed for peer 1", State.Connecting, false)]
		[InlineData(State.Connected, "[TUN] [RensaRix] Binding v4 socket to interface 0 (blackhole=true)", State.Interrupted, true)]
		[InlineData(State.Interrupted, "peer(gN65…aV8=) - Receiving keepalive packet from peer", State.Connected, true)]
		[InlineData(State.Interrupted, "peer(gN65…aV8=) - Handshake did not complete after 5 seconds, retrying (try 2)", State.Connecting, true)]
		[InlineData(State.Connecting, "[TUN] [RensaRix] Unable to resolve vpn.example.com: No such host is known.", State.NoInternet, true)]
		[InlineData(State.Connected, "[TUN] [RensaRix] Device closing", State.Disconnecting, true)]
		[InlineData(State.Disconnecting, "[TUN] [RensaRix] Stopping...", State.Disconnecting, false)]
		[InlineData(State.Disconnecting, "Routine: receive incoming v4 - stopped", State.Disconnected, true)]
		[InlineData(State.Connected, "[TUN] [RensaRix] Shutting down", State.Disconnected, true)]
		[InlineData(State.Connected, "[TUN] [RensaRix] Some line no table knows", State.Unknown, false)]
		public void LogLineMovesState(State from, string line, State to, bool changed)
		{
			WireGuardState state = new WireGuardState(from);
			Assert.Equal(changed, state.RecordNewEvent(line));
			Assert.Equal(to, state.CurrentState);
		}

		// After an unknown line the last known state's table reads the next line, and a return to that state is no change.
		[Fact]
		public void UnknownKeepsLastGoodState()
		{
			WireGuardState state = new WireGuardState("[TUN] [RensaRix] Starting WireGuard/0.5.3 (Windows 10.0.19045; amd64)");
			Assert.True(state.RecordNewEvent("peer(gN65…aV8=) - Received handshake response"));
			Assert.False(state.RecordNewEvent("[TUN] [RensaRix] Some line no table knows"));
			Assert.False(state.RecordNewEvent("peer(gN65…aV8=) - Sending keepalive packet"));
			Assert.Equal(State.Connected, state.CurrentState);
			Assert.False(state.RecordNewEvent("peer(gN65…aV8=) - Received handshake response"));
			Assert.True(state.IsWireGuardInStableState());
		}
	}
}
