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
	public class AntivirusSettings : JsonSettings {

        [JsonProperty(PropertyName = "cloudProtection")]
        public bool CloudProtection { get; set; }

        [JsonProperty(PropertyName = "protectionTier")]
        public AntivirusProtectionTier ProtectionTier { get; set; }

        /// <summary>
        /// Full paths of the files and folders the scans leave out.
        /// </summary>
        [JsonProperty(PropertyName = "exclusions")]
        public StringCollection Exclusions { get; set; }

        public AntivirusSettings(bool cloudProtection, AntivirusProtectionTier protectionTier, StringCollection exclusions)
        {
            CloudProtection = cloudProtection;
            ProtectionTier = protectionTier;
            Exclusions = exclusions;
        }
	}
}
