namespace RensaRix.Shared {
	using System;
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
	public class TrackerLimitQL {

        /// <summary>
        /// Name, Current, Available and Limit come straight from the service; nothing here checks
        /// that Current stays at or below Limit.
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }
        [JsonProperty(PropertyName = "current")]
        public int Current { get; set; }
        /// <summary>
        /// Available is its own flag from the service, not derived from Current and Limit, so the
        /// two can disagree.
        /// </summary>
        [JsonProperty(PropertyName = "available")]
        public bool Available { get; set; }
        [JsonProperty(PropertyName = "limit")]
        public int Limit { get; set; }



	}
}
