namespace RensaRix.Shared {
	using System;
	using System.Collections.Specialized;
	using System.Configuration;

	using RensaRix.Shared;

	using System;
	using Newtonsoft.Json;
	using Newtonsoft.Json.Converters;

	//
	// Usage: 
	//    1) If you don't transform .GetValue(), which is how a SettingsProvider uses .SetValue(),
	//       then the object needs to be serializable and anotated with either
	//       [Serializable] or [SettingsSerializeAs(SettingsSerializeAs.Binary)]
	//
	//    2) If you transform in .GetValue and .SetValue then you are free
	//       to choose any marshaling mechanism and anotate accordingly
	//        [SettingsSerializeAs(SettingsSerializeAs.String)] or
	//        [SettingsSerializeAs(SettingsSerializeAs.Xml)]
	//        
	//
	[SettingsSerializeAs(SettingsSerializeAs.Binary)]
	public class VPNSettings : JsonSettings {

        /// <summary>
        /// The JSON key "splitTunneling" is how the UI tells this group apart in a LoadAllSettings
        /// reply, so it must not change.
        /// </summary>
        [JsonProperty(PropertyName = "splitTunneling")]
        public bool SplitTunneling { get; set; }

        [JsonProperty(PropertyName = "ipv6Protection")]
        public bool IPv6Protection { get; set; }

        /// <summary>
        /// A VPN.Attributes.StateSelection value: 0 off, 1 Wi-Fi networks, 2 untrusted networks,
        /// 3 always.
        /// </summary>
        [JsonProperty(PropertyName = "autoConnect")]
        public int AutoConnect { get; set; }

        /// <summary>
        /// Network names on which auto-connect stays off.
        /// </summary>
        [JsonProperty(PropertyName = "trustedNetworks")]
        public StringCollection TrustedNetworks { get; set; }

        /// <summary>
        /// A VPN.Attributes.BlockLevel value: 0 ads, 1 malware, 2 everything, 3 off.
        /// </summary>
        [JsonProperty(PropertyName = "vpnPlus")]
        public int VPNPlus { get; set; }

        public VPNSettings(bool splitTunneling, bool ipv6Protection, int autoConnect, StringCollection trustedNetworks, int vpnPlus)
        {
            SplitTunneling = splitTunneling;
            IPv6Protection = ipv6Protection;
            AutoConnect = autoConnect;
            TrustedNetworks = trustedNetworks;
            VPNPlus = vpnPlus;
        }
	}
}
