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
	public class AdvancedVPNSettings : JsonSettings {

        /// <summary>
        /// The JSON key "killSwitch" is how the UI tells this group apart in a LoadAllSettings
        /// reply, so it must not change.
        /// </summary>
        [JsonProperty(PropertyName = "killSwitch")]
        public bool KillSwitch { get; set; }

        /// <summary>
        /// Full paths of the applications that may only go out through the tunnel.
        /// </summary>
        [JsonProperty(PropertyName = "applications")]
        public StringCollection Applications { get; set; }

        [JsonProperty(PropertyName = "publicKey")]
        public string PublicKey { get; set; }

        /// <summary>
        /// When the key pair was last made; the UI shows its age from this.
        /// </summary>
        [JsonProperty(PropertyName = "publicKeyUpdated")]
        public DateTime PublicKeyUpdated { get; set; }

        /// <summary>
        /// A port of NetworkDefaultPorts, the tunnel's endpoint port; 0 (RANDOM) keeps the server's own port.
        /// </summary>
        [JsonProperty(PropertyName = "defaultPort")]
        public int DefaultPort { get; set; }

        public AdvancedVPNSettings(bool killSwitch, StringCollection applications, string publicKey, DateTime publicKeyUpdated, int defaultPort)
        {
            KillSwitch = killSwitch;
            Applications = applications;
            PublicKey = publicKey;
            PublicKeyUpdated = publicKeyUpdated;
            DefaultPort = defaultPort;
        }
	}
}
