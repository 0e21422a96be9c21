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
	public class AppSettings : JsonSettings {

        /// <summary>
        /// The JSON key "hideToTray" is how the UI tells this group apart in a LoadAllSettings
        /// reply, so it must not change.
        /// </summary>
        [JsonProperty(PropertyName = "hideToTray")]
        public bool HideToTray { get; set; }

        [JsonProperty(PropertyName = "hotKeys")]
        public bool HotKeys { get; set; }

        [JsonProperty(PropertyName = "openOnStartup")]
        public bool OpenOnStartup { get; set; }

        [JsonProperty(PropertyName = "showInfoTips")]
        public bool ShowInfoTips { get; set; }

        public AppSettings(bool hideToTray, bool hotKeys, bool openOnStartup, bool showInfoTips)
        {
            HideToTray = hideToTray;
            HotKeys = hotKeys;
            OpenOnStartup = openOnStartup;
            ShowInfoTips = showInfoTips;
        }
	}
}
