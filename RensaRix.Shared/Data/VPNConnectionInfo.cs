using Newtonsoft.Json;

namespace RensaRix.Shared
{
    /// <summary>
    /// What the UI sends with TurnOnVPN and TurnOffVPN: the location asked for (empty for the
    /// fastest one) and the network the machine is on.
    /// </summary>
    public class VPNConnectionInfo
    {
        /// <summary>
        /// Country code of the location, empty for the fastest location.
        /// </summary>
        [JsonProperty(PropertyName = "location")]
        public string Location { get; set; }

        /// <summary>
        /// State within the country, empty when none was picked.
        /// </summary>
        [JsonProperty(PropertyName = "subLocation")]
        public string SubLocation { get; set; }

        [JsonProperty(PropertyName = "networkId")]
        public string NetworkId { get; set; }

        [JsonProperty(PropertyName = "networkName")]
        public string NetworkName { get; set; }

        public VPNConnectionInfo(string location, string subLocation, string networkId, string networkName)
        {
            Location = location;
            SubLocation = subLocation;
            NetworkId = networkId;
            NetworkName = networkName;
        }
    }
}
