namespace BelneDor.Properties
{
    /// <summary>
    /// The service's settings, kept as JSON in its own folder by JsonSettingsProvider: the device id and the settings
    /// groups the UI loads and saves through the service. A group without a default stays null until the UI's copy
    /// (sent with its load request) is taken.
    /// </summary>
    [global::System.Configuration.SettingsProvider(typeof(global::BelneDor.Backend.JsonSettingsProvider))]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        /// <summary>
        /// This installation's id, made on the service's first start; the performance events name the device by it.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string UserGUID
        {
            get
            {
                return ((string)(this["UserGUID"]));
            }
            set
            {
                this["UserGUID"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        public global::RensaRix.Shared.AppSettings AppSettings
        {
            get
            {
                return ((global::RensaRix.Shared.AppSettings)(this["AppSettings"]));
            }
            set
            {
                this["AppSettings"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        public global::RensaRix.Shared.Addons Addons
        {
            get
            {
                return ((global::RensaRix.Shared.Addons)(this["Addons"]));
            }
            set
            {
                this["Addons"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("{\"splitTunneling\":false,\"ipv6Protection\":false,\"autoConnect\":0,\"trustedNetworks\":[],\"vpnPlus\":3}")]
        public global::RensaRix.Shared.VPNSettings VPNSettings
        {
            get
            {
                return ((global::RensaRix.Shared.VPNSettings)(this["VPNSettings"]));
            }
            set
            {
                this["VPNSettings"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("{\"killSwitch\":false,\"applications\":[],\"publicKey\":\"\",\"publicKeyUpdated\":\"0001-01-01T00:00:00\",\"defaultPort\":0}")]
        public global::RensaRix.Shared.AdvancedVPNSettings AdvancedVPNSettings
        {
            get
            {
                return ((global::RensaRix.Shared.AdvancedVPNSettings)(this["AdvancedVPNSettings"]));
            }
            set
            {
                this["AdvancedVPNSettings"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("{\"cloudProtection\":false,\"protectionTier\":\"Balanced\",\"exclusions\":[]}")]
        public global::RensaRix.Shared.AntivirusSettings AntivirusSettings
        {
            get
            {
                return ((global::RensaRix.Shared.AntivirusSettings)(this["AntivirusSettings"]));
            }
            set
            {
                this["AntivirusSettings"] = value;
            }
        }

        /// <summary>
        /// The VPN location the UI last chose: country code and state; an empty country is "Fastest".
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("{\"Item1\":\"\",\"Item2\":\"\"}")]
        public global::System.Tuple<string, string> CurrentLocation
        {
            get
            {
                return ((global::System.Tuple<string, string>)(this["CurrentLocation"]));
            }
            set
            {
                this["CurrentLocation"] = value;
            }
        }
    }
}
