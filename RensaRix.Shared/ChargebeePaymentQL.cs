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
	public class ChargebeePaymentQL {

        /// <summary>
        /// Type selects which of Card or Paypal holds data; the other is expected to be null, so
        /// read the dictionary that matches Type.
        /// </summary>
        [JsonProperty(PropertyName = "type")]
        public string Type { get; set; }

        //When Type==card
        [JsonProperty(PropertyName = "card")]
        public Dictionary<string, string> Card { get; set; }

        //When Type==paypal
        [JsonProperty(PropertyName = "paypal")]
        public Dictionary<string, string> Paypal { get; set; }
    }
}
