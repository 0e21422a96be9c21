using Newtonsoft.Json;

namespace RensaRix.Shared
{
    /// <summary>
    /// State of the VPN connection as the service reports it: whether it is up, the place and
    /// provider of the address the machine shows, and the kill switch. new VPNStatus() is the
    /// disconnected state with nothing known.
    /// </summary>
    public class VPNStatus
    {
        [JsonProperty(PropertyName = "connected")]
        public bool Connected { get; set; }

        [JsonProperty(PropertyName = "type")]
        public ConnectionTypes Type { get; set; }

        [JsonProperty(PropertyName = "city")]
        public string City { get; set; }

        [JsonProperty(PropertyName = "state")]
        public string State { get; set; }

        [JsonProperty(PropertyName = "countryName")]
        public string CountryName { get; set; }

        [JsonProperty(PropertyName = "countryCode")]
        public string CountryCode { get; set; }

        /// <summary>
        /// Address the machine is seen with: the VPN server's when connected, its own otherwise.
        /// </summary>
        [JsonProperty(PropertyName = "endpointIp")]
        public string EndpointIp { get; set; }

        [JsonProperty(PropertyName = "isp")]
        public string ISP { get; set; }

        /// <summary>
        /// Tunnel traffic counters, in bytes.
        /// </summary>
        [JsonProperty(PropertyName = "bytesReceived")]
        public ulong BytesReceived { get; set; }

        [JsonProperty(PropertyName = "bytesSent")]
        public ulong BytesSent { get; set; }

        /// <summary>
        /// 0 or 1 when the kill switch is not blocking; anything larger is the DateTime ticks of
        /// when it started blocking.
        /// </summary>
        [JsonProperty(PropertyName = "killSwitchStatus")]
        public ulong KillSwitchStatus { get; set; }

        public VPNStatus()
        {
            Connected = false;
            Type = ConnectionTypes.Fastest;
            City = string.Empty;
            State = string.Empty;
            CountryName = string.Empty;
            CountryCode = string.Empty;
            EndpointIp = string.Empty;
            ISP = string.Empty;
            BytesReceived = 0;
            BytesSent = 0;
            KillSwitchStatus = 0;
        }

        public VPNStatus(bool connected, ConnectionTypes type, string city, string state, string countryName, string countryCode, string endpointIp, string isp, ulong bytesReceived, ulong bytesSent, ulong killSwitchStatus)
        {
            Connected = connected;
            Type = type;
            City = city;
            State = state;
            CountryName = countryName;
            CountryCode = countryCode;
            EndpointIp = endpointIp;
            ISP = isp;
            BytesReceived = bytesReceived;
            BytesSent = bytesSent;
            KillSwitchStatus = killSwitchStatus;
        }
    }
}
