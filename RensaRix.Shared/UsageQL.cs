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
	public class UsageQL {

        /// <summary>
        /// JSON field names here must match the service's keys exactly; renaming the C# property is
        /// fine, changing the PropertyName string breaks deserialization.
        /// </summary>
        [JsonProperty(PropertyName = "list")]
        public List<string> List { get; set; }
        /// <summary>
        /// Each tracker is a separate limit record; a key absent from the response leaves the
        /// property null, so callers must check before reading Current or Limit.
        /// </summary>
        [JsonProperty(PropertyName = "users")]
        public TrackerLimitQL Users { get; set; }
        [JsonProperty(PropertyName = "vpn")]
        public TrackerLimitQL Vpn { get; set; }
        [JsonProperty(PropertyName = "vpnPlus")]
        public TrackerLimitQL VpnPlus { get; set; }
        [JsonProperty(PropertyName = "identityProtection")]
        public TrackerLimitQL IdentityProtection { get; set; }
        [JsonProperty(PropertyName = "antivirus")]
        public TrackerLimitQL Antivirus { get; set; }
    }
}
