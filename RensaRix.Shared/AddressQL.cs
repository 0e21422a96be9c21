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
    [Obsolete("Use VsVpnAccessQL instead.")]
    public class AddressQL {

        /// <summary>
        /// Kept only for older data, as the Obsolete attribute says; new code uses VsVpnAccessQL.
        /// </summary>
        [JsonProperty(PropertyName = "server")]
        public ServerQL Server { get; set; }

        [JsonProperty(PropertyName = "address")]
        public string Address { get; set; }

        [JsonProperty(PropertyName = "dns")]
        public List<string> DNS { get; set; }

        /// <summary>
        /// The private key is held as a plain string and is written out wherever this object is
        /// serialized, including binary settings.
        /// </summary>
        [JsonProperty(PropertyName = "privateKey")]
        public string PrivateKey { get; set; }
    }
}
