namespace RensaRix.Shared {
	using System;
	using System.Collections.Generic;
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
	public class VsVpnAccessQL {

        // Replaces the obsolete AddressQL (the private key stays on the device now: only its public
        // key is sent to the backend). The UI only logs the reply as it came; the service builds
        // the tunnel's configuration from it.

        /// <summary>
        /// The device's address inside the tunnel, e.g. "x.x.x.x/32".
        /// </summary>
        [JsonProperty(PropertyName = "address")]
        public string Address { get; set; }

        [JsonProperty(PropertyName = "dns")]
        public List<string> DNS { get; set; }

        [JsonProperty(PropertyName = "server")]
        public VsVpnServerQL Server { get; set; }
	}
}
