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
	public class Addons : JsonSettings {

        /// <summary>
        /// Settings group of a save request; the UI numbers its settings pages with these values
        /// (4 is the manual scan page, which has nothing to save).
        /// </summary>
        public enum Identifiers
        {
            App_Settings = 0,
            Addons = 1,
            VPN_Settings = 2,
            Advanced_VPN_Settings = 3,
            Antivirus = 5,
            None = 6,
        }

        /// <summary>
        /// The JSON key "disableWebcam" is how the UI tells this group apart in a LoadAllSettings
        /// reply, so it must not change.
        /// </summary>
        [JsonProperty(PropertyName = "disableWebcam")]
        public bool DisableWebcam { get; set; }

        [JsonProperty(PropertyName = "disableMicrophone")]
        public bool DisableMicrophone { get; set; }

        [JsonProperty(PropertyName = "realTimeProtection")]
        public bool RealTimeProtection { get; set; }

        [JsonProperty(PropertyName = "emptyRecycleBin")]
        public bool EmptyRecycleBin { get; set; }

        [JsonProperty(PropertyName = "closeWebBrowser")]
        public bool CloseWebBrowser { get; set; }

        [JsonProperty(PropertyName = "cleanTempFiles")]
        public bool CleanTempFiles { get; set; }

        [JsonProperty(PropertyName = "clearBrowsingData")]
        public bool ClearBrowsingData { get; set; }

        /// <summary>
        /// Free text the user types to leave items out of the clean-up.
        /// </summary>
        [JsonProperty(PropertyName = "ignoreFilter")]
        public string IgnoreFilter { get; set; }

        public Addons(bool disableWebcam, bool disableMicrophone, bool realTimeProtection, bool emptyRecycleBin, bool closeWebBrowser, bool cleanTempFiles, bool clearBrowsingData, string ignoreFilter)
        {
            DisableWebcam = disableWebcam;
            DisableMicrophone = disableMicrophone;
            RealTimeProtection = realTimeProtection;
            EmptyRecycleBin = emptyRecycleBin;
            CloseWebBrowser = closeWebBrowser;
            CleanTempFiles = cleanTempFiles;
            ClearBrowsingData = clearBrowsingData;
            IgnoreFilter = ignoreFilter;
        }
	}
}
