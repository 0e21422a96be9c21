/*
 * Tracks the state of a WireGuard tunnel by sorting its log lines, one at a time, against lists of
 * regular-expression patterns. Each list is joined into one alternation regex when the type is
 * first used. RecordNewEvent first tries the lists that lead to a state from anywhere, then the
 * lists allowed from the current state. A line that fits no list leaves the tracker in Unknown for
 * that call, while the last known state is kept separately and becomes the starting point for the
 * next line. Callers feed lines in log order and read the return value to learn of changes.
 */
using System;
using System.Text.RegularExpressions;
using System.Linq;

namespace RensaRix.Shared
{
    public class WireGuardState
    {
        /// <summary>
        /// Lines matching these any-state lists set the state whatever it was before.
        /// RecordNewEvent tests them in the same order as these arrays, so a line fitting two of
        /// them takes the earlier one.
        /// </summary>
        private static string[] any_to_startup_str = new string[] {
            "Starting WireGuard",
        };

        private static string[] any_to_connected_str = new string[] {
            "Received handshake response",
            "Sending handshake response",
            "Receiving handshake response from peer",
            "Receiving handshake initiation from peer",
        };


        private static string[] any_to_disconnecting_str = new string[] {
            "Device closing",
            "Spawning native process to remove instance",
        };

        /// <summary>
        /// These are regex sources, so literal parentheses are escaped. A binding to interface 0
        /// with blackhole=true lands here, while the per-state lists accept bindings with
        /// blackhole=false.
        /// </summary>
        private static string[] any_to_Interrupted_str = new string[] {
            @"Binding v(4|6) socket to interface 0 \(blackhole\=true\)",
            @"Timed out waiting for device query: The wait operation timed out. \(Code 0x00000102\)",
            @"Failed to setup adapter \(problem code: 0x1F, ntstatus: 0xC0000035\): Cannot create a file when that file already exists. \(Code 0x000000B7\)",
        };

        private static string[] any_to_no_internet_str = new string[] {
            "No such host is known",
            "A socket operation was attempted to an unreachable network",
        };

        private static string[] any_to_disconnected_str = new string[] {
            "Shutting down",
        };

        /// <summary>
        /// Lines that a tunnel in Startup may log without leaving Startup. Patterns with .* or \d+
        /// accept any routine name or number, so "Peer 3 created" fits.
        /// </summary>
        private static string[] startup_to_startup_str = new string[] {
            "Watching network interfaces",
            "Resolving DNS names",
            "Creating Wintun interface",
            "CreateAdapter: Creating adapter",
            "SelectDriver: Using existing driver",
            "Using Wintun",
            "Enabling firewall rules",
            "Dropping privileges",
            "Creating interface instance",
            "Setting interface configuration",
            @"Routine: .* started",
            @"UAPI: .*",
            @"Bringing peers up",
            "UDP bind has been updated",
            @"Starting\.\.\.",
            @"Binding v(4|6) socket to interface \d+ \(blackhole\=false\)",
            @"Interface state was Down, requested Up, now Up",
            @"Monitoring default v(4|6) routes",
            @"Setting device v(4|6) addresses",
            "Listening for UAPI requests",
            "Startup complete",
            @"Creating network adapter",
            @"Using existing driver",
            @"Creating adapter",
            @"Using WireGuardNT",
            "Interface created",
            @"Peer \d+ created",
            "Monitoring MTU of default v(4|6) routes",
            "Interface up"
        };

        /// <summary>
        /// These are tested only after startup_to_startup fails, so a line fitting both lists keeps
        /// Startup instead of moving to Connecting.
        /// </summary>
        private static string[] startup_to_connecting_str = new string[] {
            @"Sending handshake initiation",
            @"Received handshake initiation",
            @"Handshake for peer \d+ \(\d{1,3}\.\d{1,3}\.\d{1,3}\.\d{1,3}:\d{1,5}\) did not complete after \d+ seconds, retrying \(try \d+\)"

        };

        /// <summary>
        /// Lines that keep Connecting. In Connecting, any line that fits neither this list nor the
        /// one below turns the state to Unknown for that call instead of keeping Connecting.
        /// </summary>
        private static string[] connecting_to_connecting_str = new string[] {
            "Sending handshake initiation",
            "Received handshake initiation",
            "Retrying handshake because we stopped hearing back after [0-9]+ seconds",
            @"Binding v(4|6) socket to interface [1-9]\d* \(blackhole\=false\)",
            "Received invalid response message from",
            @"Removing all keys, since we haven't received a new one in \d+ seconds",
            @"Sending handshake initiation to peer \d+",
            @"Handshake for peer \d+ \(\d{1,3}\.\d{1,3}\.\d{1,3}\.\d{1,3}:\d{1,5}\) did not complete after \d+ seconds, retrying \(try \d+\)",
            @"Startup complete",
            @"Peer \d+ created",
            @"Monitoring MTU of default v(4|6) routes",
            @"Interface up",
            @"Setting device v(4|6) addresses",
            @"Using WireGuardNT",
            @"Enabling firewall rules",
            @"Retrying handshake with peer \d+ \(\d{1,3}\.\d{1,3}\.\d{1,3}\.\d{1,3}:\d{1,5}\) because we stopped hearing back after \d+ seconds",
            @"Zeroing out all keys for peer",
            @"Keypair \d+ (created|destroyed) for peer \d+",
            @"Invalid handshake response from"
        };

        private static string[] connecting_to_interrupted_str = new string[] {
            "abcdefghijklmnopqrstuvwxyz",
        };

        /// <summary>
        /// Lines that keep Connected, such as keepalives and keypair changes. This list is checked
        /// before connected_to_connecting, so a line fitting both stays Connected.
        /// </summary>
        private static string[] connected_to_connected_str = new string[] {
            "Sending handshake initiation",
            "Sending keepalive packet",
            "Receiving keepalive packet",
            "Received handshake initiation",
            @"Binding v(4|6) socket to interface [1-9]\d* \(blackhole\=false\)",
            "Received invalid response message from",
            @"Removing all keys, since we haven't received a new one in \d+ seconds",
            @"Keypair \d+ (created|destroyed) for peer \d+",
            @"Sending keepalive packet to peer",
            "Startup complete",
            @"Peer \d+ created",
            @"Monitoring MTU of default v(4|6) routes",
            @"Interface up",
            @"Setting device v(4|6) addresses",
            "Using WireGuardNT",
            @"Enabling firewall rules",
            @"Invalid handshake response from",
            @"Packet has invalid nonce",
        };

        private static string[] connected_to_interrupted_str = new string[] {
            "abcdefghijklmnopqrstuvwxyz",
        };

        /// <summary>
        /// Handshake retries after the peer stops answering drop Connected back to Connecting.
        /// </summary>
        private static string[] connected_to_connecting_str = new string[] {
            "Retrying handshake because we stopped hearing back after [0-9]+ seconds",
            @"Retrying handshake with peer \d+ \(\d{1,3}\.\d{1,3}\.\d{1,3}\.\d{1,3}:\d{1,5}\) because we stopped hearing back after \d+ seconds",
            @"Handshake for peer \d+ \(\d{1,3}\.\d{1,3}\.\d{1,3}\.\d{1,3}:\d{1,5}\) did not complete after \d+ seconds, retrying \(try \d+\)",

        };

        private static string[] disconnecting_to_disconnecting_str = new string[] {
            @"Stopping\.\.\."
        };

        /// <summary>
        /// Only "Stopping..." keeps Disconnecting. "Device closed" or a stopped routine moves it on
        /// to Disconnected.
        /// </summary>
        private static string[] disconnecting_to_disconnected_str = new string[] {
            "Device closed",
            @"Routine: .* stopped",
        };

        /// <summary>
        /// Disconnected has no list leading to another state. Only the any-state lists, such as the
        /// startup line, move it on.
        /// </summary>
        private static string[] disconnected_to_disconnected_str = new string[] {
            "Device closed",
            @"Stopping\.\.\.",
            @"Routine: .* stopped",
        };

        /// <summary>
        /// From Interrupted, handshake attempts lead to Connecting, while a rebound socket or a
        /// received keepalive lead straight to Connected.
        /// </summary>
        private static string[] interrupted_to_connecting_str = new string[] {
            "Sending handshake initiation",
            "Received handshake initiation",
            @"Retrying handshake because we stopped hearing back after [0-9]+ seconds",
            @"Handshake did not complete after [0-9]+ seconds, retrying",
            @"Binding v(4|6) socket to interface [1-9]\d* \(blackhole\=false\)",
            @"Sending handshake initiation to peer \d+",
            @"Handshake for peer \d+ \(\d{1,3}\.\d{1,3}\.\d{1,3}\.\d{1,3}:\d{1,5}\) did not complete after \d+ seconds, retrying \(try \d+\)",
        };

        private static string[] interrupted_to_connected_str = new string[] {
            @"Binding v(4|6) socket to interface [1-9]\d* \(blackhole\=false\)",
            "Receiving keepalive packet from peer"
        };

        /// <summary>
        /// Static initializers run in textual order, so these Regex fields must stay below the
        /// arrays they join. Placed above them, JoinRegexCases would get null and the foreach would
        /// throw.
        /// </summary>
        private static Regex any_to_startup = new Regex(JoinRegexCases(any_to_startup_str));
        private static Regex any_to_connected = new Regex(JoinRegexCases(any_to_connected_str));
        private static Regex any_to_disconnecting = new Regex(JoinRegexCases(any_to_disconnecting_str));
        private static Regex any_to_Interrupted = new Regex(JoinRegexCases(any_to_Interrupted_str));
        private static Regex any_to_no_internet = new Regex(JoinRegexCases(any_to_no_internet_str));
        private static Regex any_to_disconnected = new Regex(JoinRegexCases(any_to_disconnected_str));

        private static Regex startup_to_startup = new Regex(JoinRegexCases(startup_to_startup_str));
        private static Regex startup_to_connecting = new Regex(JoinRegexCases(startup_to_connecting_str));

        private static Regex connecting_to_connecting = new Regex(JoinRegexCases(connecting_to_connecting_str));
        private static Regex connecting_to_interrupted = new Regex(JoinRegexCases(connecting_to_interrupted_str));

        private static Regex connected_to_connected = new Regex(JoinRegexCases(connected_to_connected_str));
        private static Regex connected_to_interrupted = new Regex(JoinRegexCases(connected_to_interrupted_str));
        private static Regex connected_to_connecting = new Regex(JoinRegexCases(connected_to_connecting_str));

        private static Regex disconnecting_to_disconnecting = new Regex(JoinRegexCases(disconnecting_to_disconnecting_str));
        private static Regex disconnecting_to_disconnected = new Regex(JoinRegexCases(disconnecting_to_disconnected_str));

        private static Regex disconnected_to_disconnected = new Regex(JoinRegexCases(disconnected_to_disconnected_str));

        private static Regex interrupted_to_connecting = new Regex(JoinRegexCases(interrupted_to_connecting_str));
        private static Regex interrupted_to_connected = new Regex(JoinRegexCases(interrupted_to_connected_str));

        /// <summary>
        /// Wraps each case in a group and joins the groups with '|', then cuts the trailing bar, so
        /// ["a","b"] becomes "(a)|(b)". The result is unanchored, so IsMatch finds a pattern
        /// anywhere in a line. An empty array would leave ret empty, and Substring(0, -1) would
        /// throw.
        /// </summary>
        private static String JoinRegexCases(string[] cases)
        {
            string ret = "";

            foreach (string s in cases)
            {
                ret += "(" + s + ")|";
            }

            return ret.Substring(0, ret.Length - 1);
        }

        /// <summary>
        /// Unknown is the starting value of both tracked fields and also marks a line that fit no
        /// list. NoInternet has no per-state list, so only the any-state lists lead out of it.
        /// </summary>
        public enum State
        {
            Startup,
            Connecting,
            Connected,
            Disconnecting,
            Disconnected,
            Interrupted,
            NoInternet,
            Unknown,
        };

        /// <summary>
        /// p_WGState is the state after the latest line and may be Unknown. p_LastGoodState keeps
        /// the latest known state, and RecordNewEvent falls back to it when p_WGState is Unknown.
        /// </summary>
        private State p_WGState = State.Unknown;
        private State p_LastGoodState = State.Unknown;
        private string p_LastRecordedLog = null;

        public State CurrentState
        {
            get { return p_WGState; }
        }

        public bool IsWireGuardConnected{
            get { return (p_WGState == State.Connected); }
        }

        public bool IsWireGuardDisconnected
        {
            get { return (p_WGState == State.Disconnected); }
        }

        /// <summary>
        /// Sets only the current state; p_LastGoodState stays Unknown. If the first line fits no
        /// list allowed from that state, the state becomes Unknown with nothing to fall back to.
        /// After that, only startup or any-state lines restore a known state.
        /// </summary>
        public WireGuardState(State currentState)
        {
            p_WGState = currentState;
        }

        /// <summary>
        /// Both fields start as Unknown, so this first line gives a known state only through an
        /// any-state list or a startup list.
        /// </summary>
        public WireGuardState(String logEntry)
        {
            p_LastRecordedLog = logEntry;
            this.RecordNewEvent(logEntry);
            p_LastGoodState = p_WGState;
        }

        /// <summary>
        /// Returns true only when the line gives a known state that differs from oldState. Example:
        /// in Startup, "Sending handshake initiation" misses every any-state list and
        /// startup_to_startup, fits startup_to_connecting, and returns true with Connecting. The
        /// same line in Connected fits connected_to_connected and returns false.
        /// </summary>
        public bool RecordNewEvent(String logEntry)
        {
            // Uses the last known state when the current one is Unknown. A line that restores the
            // state held before an unrecognised line is then not reported as a change, e.g.
            // Connected, then an unknown line, then a keepalive returns false.
            State oldState = (p_WGState != State.Unknown) ? p_WGState : p_LastGoodState;

            p_LastRecordedLog = logEntry;

            // The any-state checks run before the per-state lists, so they win over whatever the
            // current state would allow.
            if (any_to_startup.IsMatch(logEntry))
            {
                p_WGState = State.Startup;
            }
            else if (any_to_connected.IsMatch(logEntry))
            {
                p_WGState = State.Connected;
            }
            else if (any_to_disconnecting.IsMatch(logEntry))
            {
                p_WGState = State.Disconnecting;
            }
            else if (any_to_Interrupted.IsMatch(logEntry))
            {
                p_WGState = State.Interrupted;
            }
            else if (any_to_no_internet.IsMatch(logEntry))
            {
                p_WGState = State.NoInternet;
            }
            else if (any_to_disconnected.IsMatch(logEntry))
            {
                p_WGState = State.Disconnected;
            }
            else
            {
                // When the state is Unknown, the last recognised state is used instead. If both are
                // Unknown, only the Startup branch can run, because it is checked first and always
                // assigns. The later "|| initialize_case" parts can never be reached, so with no
                // recognised state only startup lines bring back a known state.
                if (p_WGState == State.Unknown)
                {
                    p_WGState = p_LastGoodState;
                }
                var initialize_case = p_WGState == State.Unknown;

                if ((p_WGState == State.Startup) || initialize_case)
                {
                    if (startup_to_startup.IsMatch(logEntry))
                    {
                        p_WGState = State.Startup;
                    }
                    else if (startup_to_connecting.IsMatch(logEntry))
                    {
                        p_WGState = State.Connecting;
                    }
                    else
                    {
                        p_WGState = State.Unknown;
                    }
                }
                else if ((p_WGState == State.Connecting) || initialize_case)
                {
                    if (connecting_to_connecting.IsMatch(logEntry))
                    {
                        p_WGState = State.Connecting;
                    }
                    else if (connecting_to_interrupted.IsMatch(logEntry))
                    {
                        p_WGState = State.Interrupted;
                    }
                    else
                    {
                        p_WGState = State.Unknown;
                    }
                }
                else if ((p_WGState == State.Connected) || initialize_case)
                {
                    if (connected_to_connected.IsMatch(logEntry))
                    {
                        p_WGState = State.Connected;
                    }
                    else if (connected_to_connecting.IsMatch(logEntry))
                    {
                        p_WGState = State.Connecting;
                    }
                    else if (connected_to_interrupted.IsMatch(logEntry))
                    {
                        p_WGState = State.Interrupted;
                    }
                    else
                    {
                        p_WGState = State.Unknown;
                    }
                }
                else if ((p_WGState == State.Disconnecting) || initialize_case)
                {
                    if (disconnecting_to_disconnecting.IsMatch(logEntry))
                    {
                        p_WGState = State.Disconnecting;
                    }
                    else if (disconnecting_to_disconnected.IsMatch(logEntry))
                    {
                        p_WGState = State.Disconnected;
                    }
                    else
                    {
                        p_WGState = State.Unknown;
                    }
                }
                else if ((p_WGState == State.Disconnected) || initialize_case)
                {
                    if (disconnected_to_disconnected.IsMatch(logEntry))
                    {
                        p_WGState = State.Disconnected;
                    }
                    else
                    {
                        p_WGState = State.Unknown;
                    }
                }
                else if ((p_WGState == State.Interrupted) || initialize_case)
                {
                    if (interrupted_to_connecting.IsMatch(logEntry))
                    {
                        p_WGState = State.Connecting;
                    }
                    else if (interrupted_to_connected.IsMatch(logEntry))
                    {
                        p_WGState = State.Connected;
                    }
                    else
                    {
                        p_WGState = State.Unknown;
                    }
                }
                else
                {
                    // States with no branch here, NoInternet among them, become Unknown on any
                    // line the any-state lists did not catch. p_LastGoodState still holds the
                    // earlier state for the next line.
                    p_WGState = State.Unknown;
                }
            }
            // Only known states are stored as last good and reported. An Unknown outcome returns
            // false and leaves p_LastGoodState as it was.
            if (p_WGState != State.Unknown)
            {
                p_LastGoodState = p_WGState;
                return (oldState != p_WGState);
            }
            return false;
        }

        /// <summary>
        /// Applies a requested state by a fixed table. The same state is a no-op, and any state is
        /// accepted from Unknown. Listed pairs, such as Disconnected to Connecting, or Connected,
        /// Connecting or Disconnecting to Interrupted, are applied. Any other request sets Unknown.
        /// It never updates p_LastGoodState, which RecordNewEvent falls back to.
        /// </summary>
        [Obsolete("Used to be used to change states, now RecordNewEvent does the job internally")]
        public void StateTransitionTo(State sigma)
        {

            if (p_WGState == sigma)
            {
                return;
            }
            else if (p_WGState == State.Unknown)
            {
                p_WGState = sigma;
                return;
            }
            else if ((p_WGState == State.Disconnected && sigma == State.Connecting) ||
                (p_WGState == State.Connecting && sigma == State.Connected) ||
                (p_WGState == State.Connected && sigma == State.Disconnecting) ||
                (p_WGState == State.Disconnecting && sigma == State.Disconnected) ||
                (p_WGState == State.Connecting && sigma == State.Disconnecting))
            {
                p_WGState = sigma;
                return;
            }
            else if ((p_WGState == State.Connected && sigma == State.Interrupted) ||
                (p_WGState == State.Connecting && sigma == State.Interrupted) ||
                (p_WGState == State.Disconnecting && sigma == State.Interrupted))
            {
                p_WGState = sigma;
                return;
            }
            else
            {
                p_WGState = State.Unknown;
                return;
            }

        }

        /// <summary>
        /// True only for Connected or Disconnected. Unknown, NoInternet and every transitional
        /// state count as not stable.
        /// </summary>
        public bool IsWireGuardInStableState()
        {
            return IsWireGuardConnected || IsWireGuardDisconnected;
        }

        /// <summary>
        /// p_LastRecordedLog is still null after the State constructor, and String.Format prints a
        /// null argument as an empty string.
        /// </summary>
        public override String ToString()
        {
            return String.Format("Current state: {0}, last recorded log message: {1}", p_WGState, p_LastRecordedLog);
        }

    }
}
