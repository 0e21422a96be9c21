using System;
using System.Configuration;

namespace BelneDor.Properties
{
    /// <summary>
    /// The account's settings: the backends', the helpdesk's and the error-report API's addresses, the signed-in
    /// session and the tunnel's private key. A NAME=VALUE argument on the service's command line sets a setting when
    /// the settings are loaded (the README's start command points the addresses at the stand-in that way); it is kept
    /// with the next Save.
    /// </summary>
    internal sealed partial class Settings
    {
        protected override void OnSettingsLoaded(object sender, SettingsLoadedEventArgs e)
        {
            base.OnSettingsLoaded(sender, e);
            RensaRix.Shared.Utilities.ApplyCommandLineSettings(this);
        }

        /// <summary>
        /// The account backend's GraphQL endpoint. The code names no address of its own, so it is empty until set.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string BackendURL
        {
            get
            {
                return ((string)(this["BackendURL"]));
            }
            set
            {
                this["BackendURL"] = value;
            }
        }

        /// <summary>
        /// The staging backend's GraphQL endpoint, which the debug menu's switch chooses (Global.Server "dev"); empty until
        /// set, as BackendURL.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string StagingBackendURL
        {
            get
            {
                return ((string)(this["StagingBackendURL"]));
            }
            set
            {
                this["StagingBackendURL"] = value;
            }
        }

        /// <summary>
        /// Where SupportClient files its helpdesk tickets.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://support.helpdesk.example/api/v2/tickets")]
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
        /// Where Global reports an error as an event (Sentry's store API, at the host and project of the DSN that
        /// UserFeedbackWebClient sends); its answer is the event's id.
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

        /// <summary>
        /// The bearer token of the signed-in account ("stay signed in" signs in again with it); empty when signed out.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string AuthToken
        {
            get
            {
                return ((string)(this["AuthToken"]));
            }
            set
            {
                this["AuthToken"] = value;
            }
        }

        /// <summary>
        /// The tunnel's private key (base64), the other half of AdvancedVPNSettings.PublicKey; it never leaves the
        /// device.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string PrivateKey
        {
            get
            {
                return ((string)(this["PrivateKey"]));
            }
            set
            {
                this["PrivateKey"] = value;
            }
        }
    }
}
