namespace SolnoTia.Properties
{
    /// <summary>
    /// The UI's own settings. User-scoped values are saved per user by Save() (LocalFileSettingsProvider:
    /// user.config under the local application data folder); the application-scoped ones are read-only
    /// and come from the host's .config file or the defaults below.
    /// </summary>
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
        /// Writes the user settings. The .NET Framework counts a collection setting as changed once it
        /// has been read, so items added to or removed from Alerts and TerminatedThreats are saved; Mono
        /// saves only what was assigned (a collection still holding its default is written empty), so
        /// there the collections are assigned to themselves first.
        /// </summary>
        public override void Save()
        {
            if (global::RensaRix.Shared.Platform.IsLinux)
            {
                foreach (global::System.Configuration.SettingsProperty property in this.Properties)
                {
                    if (property.PropertyType == typeof(global::System.Collections.Specialized.StringCollection))
                    {
                        this[property.Name] = this[property.Name];
                    }
                }
            }
            base.Save();
        }

        /// <summary>
        /// A NAME=VALUE argument on the launcher's command line sets a setting when the settings are
        /// loaded (the README's start command points HelpdeskURL and FeedbackURL at the stand-in that
        /// way); it is kept with the next Save.
        /// </summary>
        protected override void OnSettingsLoaded(object sender, global::System.Configuration.SettingsLoadedEventArgs e)
        {
            base.OnSettingsLoaded(sender, e);
            global::RensaRix.Shared.Utilities.ApplyCommandLineSettings(this);
        }

        /// <summary>
        /// Seconds to wait between two tries of a failed service request.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("3")]
        public int WaitTime
        {
            get
            {
                return ((int)(this["WaitTime"]));
            }
        }

        /// <summary>
        /// Tries of a service request before it is given up.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("3")]
        public int MaximumTries
        {
            get
            {
                return ((int)(this["MaximumTries"]));
            }
        }

        /// <summary>
        /// Ticks of the one-second service timer without a service connection before Setup is launched.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("30")]
        public int ServiceTimeout
        {
            get
            {
                return ((int)(this["ServiceTimeout"]));
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ShowInfoTips
        {
            get
            {
                return ((bool)(this["ShowInfoTips"]));
            }
            set
            {
                this["ShowInfoTips"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool HotKeys
        {
            get
            {
                return ((bool)(this["HotKeys"]));
            }
            set
            {
                this["HotKeys"] = value;
            }
        }

        /// <summary>
        /// JSON of the signed-in account's LoginDataQL; empty when signed out.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LoginData
        {
            get
            {
                return ((string)(this["LoginData"]));
            }
            set
            {
                this["LoginData"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool AccountActive
        {
            get
            {
                return ((bool)(this["AccountActive"]));
            }
            set
            {
                this["AccountActive"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool AntivirusEnabled
        {
            get
            {
                return ((bool)(this["AntivirusEnabled"]));
            }
            set
            {
                this["AntivirusEnabled"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool AntivirusActive
        {
            get
            {
                return ((bool)(this["AntivirusActive"]));
            }
            set
            {
                this["AntivirusActive"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool StateSelection
        {
            get
            {
                return ((bool)(this["StateSelection"]));
            }
            set
            {
                this["StateSelection"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0001-01-01T00:00:00")]
        public global::System.DateTime LastLoggedIn
        {
            get
            {
                return ((global::System.DateTime)(this["LastLoggedIn"]));
            }
            set
            {
                this["LastLoggedIn"] = value;
            }
        }

        /// <summary>
        /// XML of every alert shown in the Alerts panel.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<ArrayOfString xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" />")]
        public global::System.Collections.Specialized.StringCollection Alerts
        {
            get
            {
                return ((global::System.Collections.Specialized.StringCollection)(this["Alerts"]));
            }
            set
            {
                this["Alerts"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool StaySignedIn
        {
            get
            {
                return ((bool)(this["StaySignedIn"]));
            }
            set
            {
                this["StaySignedIn"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool HideToTray
        {
            get
            {
                return ((bool)(this["HideToTray"]));
            }
            set
            {
                this["HideToTray"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool KillSwitch
        {
            get
            {
                return ((bool)(this["KillSwitch"]));
            }
            set
            {
                this["KillSwitch"] = value;
            }
        }

        /// <summary>
        /// JSON list of (country code, state) pairs.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Favorites
        {
            get
            {
                return ((string)(this["Favorites"]));
            }
            set
            {
                this["Favorites"] = value;
            }
        }

        /// <summary>
        /// True until the first hide-to-tray notification has been shown.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ShowNotification
        {
            get
            {
                return ((bool)(this["ShowNotification"]));
            }
            set
            {
                this["ShowNotification"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0001-01-01T00:00:00")]
        public global::System.DateTime FeaturesUpdated
        {
            get
            {
                return ((global::System.DateTime)(this["FeaturesUpdated"]));
            }
            set
            {
                this["FeaturesUpdated"] = value;
            }
        }

        /// <summary>
        /// JSON of the last chosen Country.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Country
        {
            get
            {
                return ((string)(this["Country"]));
            }
            set
            {
                this["Country"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LocalState
        {
            get
            {
                return ((string)(this["LocalState"]));
            }
            set
            {
                this["LocalState"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LocalISP
        {
            get
            {
                return ((string)(this["LocalISP"]));
            }
            set
            {
                this["LocalISP"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LocalEndpointIp
        {
            get
            {
                return ((string)(this["LocalEndpointIp"]));
            }
            set
            {
                this["LocalEndpointIp"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LocalCountryCode
        {
            get
            {
                return ((string)(this["LocalCountryCode"]));
            }
            set
            {
                this["LocalCountryCode"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LocalCountry
        {
            get
            {
                return ((string)(this["LocalCountry"]));
            }
            set
            {
                this["LocalCountry"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LocalCity
        {
            get
            {
                return ((string)(this["LocalCity"]));
            }
            set
            {
                this["LocalCity"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ContinuousProtection
        {
            get
            {
                return ((bool)(this["ContinuousProtection"]));
            }
            set
            {
                this["ContinuousProtection"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0001-01-01T00:00:00")]
        public global::System.DateTime AppUpdatesCheck
        {
            get
            {
                return ((global::System.DateTime)(this["AppUpdatesCheck"]));
            }
            set
            {
                this["AppUpdatesCheck"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool VSOne
        {
            get
            {
                return ((bool)(this["VSOne"]));
            }
            set
            {
                this["VSOne"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool VPNActive
        {
            get
            {
                return ((bool)(this["VPNActive"]));
            }
            set
            {
                this["VPNActive"] = value;
            }
        }

        /// <summary>
        /// XML of every threat shown in the Terminated Threats panel.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<ArrayOfString xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" />")]
        public global::System.Collections.Specialized.StringCollection TerminatedThreats
        {
            get
            {
                return ((global::System.Collections.Specialized.StringCollection)(this["TerminatedThreats"]));
            }
            set
            {
                this["TerminatedThreats"] = value;
            }
        }

        /// <summary>
        /// Times the antivirus has been enabled.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int AntivirusCounter
        {
            get
            {
                return ((int)(this["AntivirusCounter"]));
            }
            set
            {
                this["AntivirusCounter"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool VPNPlus
        {
            get
            {
                return ((bool)(this["VPNPlus"]));
            }
            set
            {
                this["VPNPlus"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0001-01-01T00:00:00")]
        public global::System.DateTime LastSentryEvent
        {
            get
            {
                return ((global::System.DateTime)(this["LastSentryEvent"]));
            }
            set
            {
                this["LastSentryEvent"] = value;
            }
        }

        /// <summary>
        /// Where SupportClient files its helpdesk tickets.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://support.rensarix.example/api/v2/tickets")]
        public string HelpdeskURL
        {
            get
            {
                return ((string)(this["HelpdeskURL"]));
            }
            set
            {
                this["HelpdeskURL"] = value;
            }
        }

        /// <summary>
        /// Where RequestUserFeedback sends the user's feedback on a Sentry event.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://sentry.io/api/0/projects/rensarix/vs-windows/user-feedback/")]
        public string FeedbackURL
        {
            get
            {
                return ((string)(this["FeedbackURL"]));
            }
            set
            {
                this["FeedbackURL"] = value;
            }
        }

        /// <summary>
        /// Where Global reports an error as an event (Sentry's store API, at the host and project of
        /// the DSN that UserFeedbackWebClient sends); its answer is the event's id.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://oORG_ID.ingest.sentry.io/api/PROJECT_ID/store/")]
        public string EventURL
        {
            get
            {
                return ((string)(this["EventURL"]));
            }
            set
            {
                this["EventURL"] = value;
            }
        }
    }
}
