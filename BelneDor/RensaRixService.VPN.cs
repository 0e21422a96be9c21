using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RensaRix.Shared;
using RensaRix.Shared.VPN;
using BelneDor.Account;
using BelneDor.Backend;
using BelneDor.Properties;

namespace BelneDor
{
    /// <summary>
    /// The VPN's commands. TurnOnVPN and TurnOffVPN are answered at once (the process started, or the VPN is already
    /// on/off); the work then runs off the Communicator's receiving thread, so that a CancelVPNConnectionProcess is read
    /// meanwhile, and its end is pushed to the UI as TurnOnVPNResponse / TurnOffVPNResponse. The tunnel's states on the
    /// way are pushed by VPN.Service's log timer (VPNConnectionStateChanged, VPNConnectionInterrupted).
    /// </summary>
    public partial class RensaRixService
    {
        /// <summary>
        /// How long Add waits for the tunnel to come up, in milliseconds. It is longer than WireGuard's handshake
        /// retries take to reach VPN.Service.CONNECTING_STREAK_THRESHOLD, so a server that does not answer is reset by
        /// the log timer's streak rule.
        /// </summary>
        private const int VPNConnectionTimeout = 30000;

        /// <summary>
        /// One connection or disconnection at a time.
        /// </summary>
        private readonly SemaphoreSlim p_VPNProcess = new SemaphoreSlim(1, 1);

        /// <summary>
        /// The connections asked for (TurnOnVPN, and TurnOffVPN with a new location) are numbered; a cancellation
        /// cancels every one asked for until then, whether it is on its way or still waiting for its turn. Pending
        /// counts those that have not ended.
        /// </summary>
        private int p_VPNRequests;
        private int p_VPNCancelledUpTo;
        private int p_VPNPending;
        private readonly object p_VPNRequestLock = new object();

        /// <summary>
        /// True while Add is bringing the tunnel up: a cancellation then removes the tunnel.
        /// </summary>
        private volatile bool p_VPNAdding;

        private int NewVPNRequest()
        {
            lock (p_VPNRequestLock)
            {
                p_VPNPending++;
                return ++p_VPNRequests;
            }
        }

        private bool VPNCancelled(int request)
        {
            lock (p_VPNRequestLock)
            {
                return request <= p_VPNCancelledUpTo;
            }
        }

        /// <summary>
        /// The info is the UI's VPNConnectionInfo: a location (country code, "Fastest" or empty for the location last
        /// saved) and a sub location (state, "Fastest" or empty for any). The UI's automatic connections carry the
        /// network the machine is on, and connect only where the saved auto-connect mode allows it.
        /// </summary>
        private void TurnOnVPN(Command command)
        {
            VPNConnectionInfo info = JsonConvert.DeserializeObject<VPNConnectionInfo>(command.Info);
            if (VPN.Service.Connected)
            {
                Respond(command, false, StatusCodes.VPN_Already_Connected, info);
                return;
            }
            if (!string.IsNullOrEmpty(info.NetworkName) && !AutoConnectAllowed(info.NetworkName))
            {
                Global.LogEvent(GetType(), $"No automatic connection on {info.NetworkName}, auto-connect: {(Attributes.StateSelection)Settings.Default.VPNSettings.AutoConnect}",
                    methodName: "TurnOnVPN");
                Respond(command, false, StatusCodes.VPN_Still_Disconnected, info);
                return;
            }
            int request = NewVPNRequest();
            Respond(command, true, StatusCodes.VPN_Connection_Process_Started, info);
            Task.Run(async () =>
            {
                await p_VPNProcess.WaitAsync();
                try
                {
                    await ConnectVPN(info, request);
                }
                finally
                {
                    p_VPNProcess.Release();
                }
            });
        }

        /// <summary>
        /// Whether the saved auto-connect mode lets the VPN connect by itself on the network: never (Off), on a wireless
        /// one as this machine's interfaces tell (Wi-Fi networks), on one that is not trusted (Untrusted networks), or
        /// always.
        /// </summary>
        private static bool AutoConnectAllowed(string network)
        {
            VPNSettings settings = Settings.Default.VPNSettings;
            switch ((Attributes.StateSelection)settings.AutoConnect)
            {
                case Attributes.StateSelection.Wi_Fi_Networks:
                    return NetworkInterface.GetAllNetworkInterfaces().Any(adapter => adapter.Name == network && adapter.NetworkInterfaceType == NetworkInterfaceType.Wireless80211);
                case Attributes.StateSelection.Untrusted_Networks:
                    return settings.TrustedNetworks == null || !settings.TrustedNetworks.Contains(network);
                case Attributes.StateSelection.Always:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// With a location in the info the UI switches location: the tunnel is brought down and up again there, and
        /// the end is a TurnOnVPNResponse.
        /// </summary>
        private void TurnOffVPN(Command command)
        {
            VPNConnectionInfo info = JsonConvert.DeserializeObject<VPNConnectionInfo>(command.Info);
            if (!VPN.Service.WG_Service_Launched)
            {
                Respond(command, false, StatusCodes.VPN_Already_Disconnected, info);
                return;
            }
            int request = string.IsNullOrEmpty(info.Location) ? 0 : NewVPNRequest();
            Respond(command, true, StatusCodes.VPN_Disconnection_Process_Started, info);
            Task.Run(async () =>
            {
                await p_VPNProcess.WaitAsync();
                try
                {
                    List<ServerError> errors = new List<ServerError>();
                    Global.LogEvent(GetType(), $"Disconnecting, new location: {info.Location} {info.SubLocation}", methodName: "TurnOffVPN");
                    try
                    {
                        VPN.Service.Remove(Global.VPNConfigFile, true, VPN.Service.CONNECTION_TIMEOUT);
                    }
                    catch (Exception ex)
                    {
                        Global.LogEvent(GetType(), ex, methodName: "TurnOffVPN");
                        errors.Add(new ServerError(StatusCodes.Disconnection_Failed, ex.Message));
                    }
                    if (request > 0 && errors.Count == 0)
                    {
                        await ConnectVPN(info, request);
                        return;
                    }
                    if (request > 0)
                    {
                        lock (p_VPNRequestLock)
                        {
                            p_VPNPending--;
                        }
                    }
                    if (VPN.Service.Connected)
                    {
                        errors.Add(new ServerError(StatusCodes.VPN_Still_Connected, "The tunnel did not stop"));
                    }
                    await PushVPNResponse(CommandIDs.TurnOffVPNResponse, errors.Count == 0 ? StatusCodes.Disconnect_Success : StatusCodes.Disconnection_Failed,
                        new VPNStatus { Connected = VPN.Service.Connected }, errors);
                }
                finally
                {
                    p_VPNProcess.Release();
                }
            });
        }

        /// <summary>
        /// Stops the connections on their way, which end at once with a TurnOnVPNResponse of Connection_Cancelled:
        /// one that has not added the tunnel yet does nothing more, while it is being added it is removed.
        /// </summary>
        private void CancelVPNConnectionProcess(Command command)
        {
            bool pending;
            lock (p_VPNRequestLock)
            {
                p_VPNCancelledUpTo = p_VPNRequests;
                pending = p_VPNPending > 0;
            }
            Global.LogEvent(GetType(), $"Cancelling the VPN connection, connections on their way: {pending}, tunnel being added: {p_VPNAdding}",
                methodName: "CancelVPNConnectionProcess");
            Respond(command, true, StatusCodes.Connection_Cancellation_Requested, string.Empty);
            if (pending)
            {
                Task.Run(() => PushVPNResponse(CommandIDs.TurnOnVPNResponse, StatusCodes.Connection_Cancelled, null,
                    new List<ServerError> { new ServerError(StatusCodes.Connection_Cancelled, "Connection cancelled") }));
            }
            if (p_VPNAdding)
            {
                Task.Run(() => VPN.Service.Remove(Global.VPNConfigFile, true, VPN.Service.CONNECTION_TIMEOUT));
            }
        }

        /// <summary>
        /// Picks the server, writes the tunnel's configuration from the backend's VPN access, brings the tunnel up
        /// (in place of one that is up) and pushes the outcome: Connection_Success with the VPNStatus of the server,
        /// or the errors. A cancelled connection has had its answer.
        /// </summary>
        private async Task ConnectVPN(VPNConnectionInfo info, int request)
        {
            List<ServerError> errors = new List<ServerError>();
            VPNStatus status = null;
            try
            {
                string location = info.Location;
                string subLocation = info.SubLocation;
                if (string.IsNullOrEmpty(location))
                {
                    location = Settings.Default.CurrentLocation.Item1;
                    subLocation = Settings.Default.CurrentLocation.Item2;
                }
                ConnectionTypes type = string.IsNullOrEmpty(location) || location == "Fastest" ? ConnectionTypes.Fastest : ConnectionTypes.Location;
                VPNConfigInfo? config = VPNCancelled(request) ? null : await VPNConfig(type == ConnectionTypes.Fastest ? string.Empty : location, subLocation, errors);
                if (config.HasValue && !VPNCancelled(request))
                {
                    if (VPN.Service.WG_Service_Launched)
                    {
                        VPN.Service.Remove(Global.VPNConfigFile, true, VPN.Service.CONNECTION_TIMEOUT);
                    }
                    File.WriteAllText(Global.VPNConfigFile, WireGuardConfig(config.Value));
                    Global.LogEvent(GetType(), $"Connecting to {config.Value.endpointIp}:{config.Value.endpoint_port} ({config.Value.city}, {config.Value.countryCode})", methodName: "ConnectVPN");
                    VPN.Service.DisposeWireGuardStateTracker();
                    VPN.Service.InitWireGuardStateTracker();
                    p_VPNAdding = true;
                    bool connected = VPN.Service.Add(Global.VPNConfigFile, false, VPNConnectionTimeout);
                    p_VPNAdding = false;
                    if (connected)
                    {
                        status = new VPNStatus(true, type, config.Value.city, config.Value.state, config.Value.countryName, config.Value.countryCode,
                            config.Value.endpointIp, string.Empty, 0, 0, 0);
                    }
                    else
                    {
                        errors.Add(new ServerError(StatusCodes.Connection_Failed, $"No handshake with {config.Value.endpointIp}:{config.Value.endpoint_port}"));
                    }
                }
            }
            catch (Exception ex)
            {
                p_VPNAdding = false;
                Global.LogEvent(GetType(), ex, methodName: "ConnectVPN");
                errors.Add(new ServerError(StatusCodes.Connection_Failed, ex.Message));
            }
            bool cancelled;
            lock (p_VPNRequestLock)
            {
                p_VPNPending--;
                cancelled = request <= p_VPNCancelledUpTo;
            }
            if (cancelled)
            {
                Global.LogEvent(GetType(), $"Connection cancelled, tunnel up: {status != null}", methodName: "ConnectVPN");
                if (status != null)
                {
                    VPN.Service.Remove(Global.VPNConfigFile, true, VPN.Service.CONNECTION_TIMEOUT);
                }
            }
            else if (status != null)
            {
                await PushVPNResponse(CommandIDs.TurnOnVPNResponse, StatusCodes.Connection_Success, status, errors);
            }
            else
            {
                await PushVPNResponse(CommandIDs.TurnOnVPNResponse, errors[errors.Count - 1].Status, null, errors);
            }
        }

        /// <summary>
        /// The tunnel's configuration for the location: the fastest enabled server there (all of them for an empty
        /// location), the device's key pair registered with the backend (made when there is none), and the backend's
        /// VPN access to that server, at the saved default port unless that is RANDOM. Null, with the errors, when any step fails.
        /// </summary>
        private async Task<VPNConfigInfo?> VPNConfig(string location, string subLocation, List<ServerError> errors)
        {
            GraphQLResponse<List<VsVpnServerQL>> servers = await BackendClient.Servers();
            if (servers.HasFaulted())
            {
                errors.AddRange(ServerErrors(servers, StatusCodes.List_Servers_Failed));
                return null;
            }
            List<VsVpnServerQL> candidates = servers.Data.Where(server => server.Enabled
                && (string.IsNullOrEmpty(location) || server.CountryCode == location)
                && (string.IsNullOrEmpty(subLocation) || subLocation == "Fastest" || server.State == subLocation)).ToList();
            if (candidates.Count == 0)
            {
                errors.Add(new ServerError(StatusCodes.Current_Location_Not_Available, $"No enabled server at {location} {subLocation}"));
                return null;
            }
            VsVpnServerQL fastest = candidates[0];
            if (candidates.Count > 1)
            {
                List<ServerPinger> pingers = candidates.Select(server => new ServerPinger(server)).ToList();
                await Task.WhenAll(pingers.Select(pinger => pinger.RevaluateStats(true)));
                fastest = pingers.OrderBy(pinger => pinger.loss).ThenBy(pinger => pinger.avg_ping).First().server;
                Global.LogEvent(GetType(), $"Fastest of {pingers.Count}: {string.Join("; ", pingers.Select(pinger => pinger.server.Key + " " + pinger))}", methodName: "VPNConfig");
            }

            if (!await RegisterKeyPair(errors))
            {
                return null;
            }
            GraphQLResponse<VsVpnAccessQL> access = await BackendClient.VPNAccess(fastest.Key);
            if (access.HasFaulted())
            {
                errors.AddRange(ServerErrors(access, StatusCodes.VPN_Access_Info_Failed));
                return null;
            }
            return new VPNConfigInfo
            {
                address = access.Data.Address,
                DNSs = string.Join(", ", access.Data.DNS ?? new List<string>()),
                public_key = access.Data.Server.PublicKey,
                endpoint_port = (Settings.Default.AdvancedVPNSettings.DefaultPort != (int)NetworkDefaultPorts.RANDOM
                    ? Settings.Default.AdvancedVPNSettings.DefaultPort : access.Data.Server.EndpointPort).ToString(),
                endpointIp = access.Data.Server.EndpointIp,
                city = access.Data.Server.City,
                state = access.Data.Server.State,
                countryCode = access.Data.Server.CountryCode,
                countryName = access.Data.Server.CountryName
            };
        }

        /// <summary>
        /// The backend must hold the device's public key before it gives VPN access: a device without a key pair gets
        /// one, and a key the backend does not hold is registered.
        /// </summary>
        private async Task<bool> RegisterKeyPair(List<ServerError> errors)
        {
            Tuple<string, string> keyPair = Tuple.Create(Settings.Default.PrivateKey, Settings.Default.AdvancedVPNSettings.PublicKey);
            if (string.IsNullOrEmpty(keyPair.Item1) || string.IsNullOrEmpty(keyPair.Item2))
            {
                keyPair = Curve25519.NewKeyPair();
            }
            else
            {
                GraphQLResponse<JObject> registered = await BackendClient.PublicKey();
                if (registered.HasFaulted())
                {
                    errors.AddRange(ServerErrors(registered, StatusCodes.Verify_Public_Key_Failed));
                    return false;
                }
                if (registered.Data != null && (string)registered.Data["publicKey"] == keyPair.Item2)
                {
                    return true;
                }
            }
            GraphQLResponse<JObject> response = await BackendClient.UpdatePublicKey(keyPair.Item2);
            if (response.HasFaulted())
            {
                errors.AddRange(ServerErrors(response, StatusCodes.Update_Public_Key_Failed));
                return false;
            }
            if (keyPair.Item2 != Settings.Default.AdvancedVPNSettings.PublicKey)
            {
                KeepKeyPair(keyPair);
            }
            Global.LogEvent(GetType(), $"Public key registered: {keyPair.Item2}", methodName: "RegisterKeyPair");
            return true;
        }

        private static IEnumerable<ServerError> ServerErrors<T>(GraphQLResponse<T> response, StatusCodes failure)
        {
            return response.Errors.Select(error => new ServerError(Status(error, failure), error.Message));
        }

        /// <summary>
        /// The WireGuard configuration of the tunnel: the device's private key and tunnel address, the server as the
        /// one peer, all traffic through it (IPv6 too with IPv6 protection on).
        /// </summary>
        private static string WireGuardConfig(VPNConfigInfo config)
        {
            StringBuilder text = new StringBuilder();
            text.AppendLine("[Interface]");
            text.AppendLine("PrivateKey = " + Settings.Default.PrivateKey);
            text.AppendLine("Address = " + config.address);
            if (!string.IsNullOrEmpty(config.DNSs))
            {
                text.AppendLine("DNS = " + config.DNSs);
            }
            text.AppendLine();
            text.AppendLine("[Peer]");
            text.AppendLine("PublicKey = " + config.public_key);
            text.AppendLine("AllowedIPs = " + (Settings.Default.VPNSettings.IPv6Protection ? "0.0.0.0/0, ::/0" : "0.0.0.0/0"));
            text.AppendLine("Endpoint = " + config.endpointIp + ":" + config.endpoint_port);
            return text.ToString();
        }

        /// <summary>
        /// Pushes the end of a connection or disconnection as the UI's handler reads it; the UI answers it at once.
        /// </summary>
        private async Task PushVPNResponse(CommandIDs commandID, StatusCodes status, VPNStatus vpnStatus, List<ServerError> errors)
        {
            Global.LogEvent(GetType(), $"{commandID}: {status}, connected: {vpnStatus?.Connected}, errors: {string.Join("; ", errors.Select(error => error.Status + " " + error.Message))}",
                methodName: "PushVPNResponse");
            ServiceResponse<StatusCodes, VPNStatus> response = new ServiceResponse<StatusCodes, VPNStatus> { Status = status, Data = vpnStatus, Errors = errors };
            await SendCommand(commandID, ResponseIDs.Standby_OK, JsonConvert.SerializeObject(response));
        }
    }
}
