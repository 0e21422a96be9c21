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
	public class AccountQL {

        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        /// <summary>
        /// Null when the key is absent; callers check before reading the trackers.
        /// </summary>
        [JsonProperty(PropertyName = "usage")]
        public UsageQL Usage { get; set; }

        [JsonProperty(PropertyName = "customer")]
        public ChargebeeCustomerQL Customer { get; set; }

        /// <summary>
        /// Any add-on in the list turns the add-on features on.
        /// </summary>
        [JsonProperty(PropertyName = "addons")]
        public List<string> Addons { get; set; }

        [JsonProperty(PropertyName = "subscriptions")]
        public List<ChargebeeSubscriptionQL> Subscriptions { get; set; }
	}
}
