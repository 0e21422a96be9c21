/*
 * Builds the custom_fields object attached to a support ticket from optional login data and an
 * optional feedback client. When a source is missing, its fields fall back to empty or false
 * values. The app version and operating system are read when the properties are serialized, not
 * when the object is built.
 */
using System;
using Newtonsoft.Json;
using UserFeedbackWebClient = BelneDor.Backend.UserFeedbackWebClient;

namespace SolnoTia.Backend
{
    public class SupportTicketCustomFields
    {
        private string p_CustomerID;
        [JsonProperty(PropertyName = "cf_customer_id")]
        public string CustomerID {
            get { return p_CustomerID; }
        }

        private bool p_TwoFactorAuthentication;
        [JsonProperty(PropertyName = "cf_2_factor_authentication")]
        public string TwoFactorAuthentication {
            // Serialized as the word Enabled or Disabled rather than as a JSON boolean.
            get { return (p_TwoFactorAuthentication) ? "Enabled" : "Disabled"; }
        }

        [JsonProperty(PropertyName = "cf_app_version")]
        public string AppVersion {
            get { return System.Windows.Forms.Application.ProductVersion; }
        }

        [JsonProperty(PropertyName = "cf_operating_system")]
        public string OperatingSystem {
            // The platform name, a space, and the OS version number in dotted form, such as
            // 10.0.19045.0.
            get { return RensaRix.Shared.Platform.Name + " " + Environment.OSVersion.Version.ToString(); }
        }

        private string p_EventID;
        [JsonProperty(PropertyName = "cf_event_id")]
        public string EventID {
            get { return p_EventID; }
        }

        private string p_SentryURL;
        [JsonProperty(PropertyName = "cf_sentry_url")]
        public string SentryURL {
            get { return p_SentryURL; }
        }

        private bool p_FatalError;
        [JsonProperty(PropertyName = "cf_fatal_error")]
        public string FatalError {
            // bool.ToString gives True or False, so the value is sent as that string rather than
            // as a JSON boolean.
            get { return p_FatalError.ToString(); }
        }

        public SupportTicketCustomFields(RensaRix.Shared.LoginDataQL loginData = null, UserFeedbackWebClient client = null)
        {
            if (loginData != null)
            {
                p_CustomerID = loginData.Id;
                p_TwoFactorAuthentication = loginData.TwoFactorAuthEnabled;
            }
            else
            {
                p_CustomerID = string.Empty;
                p_TwoFactorAuthentication = false;
            }

            if (client != null)
            {
                p_EventID = client.EventID;
                // The link is a fixed prefix with the event ID appended. With a null or empty ID
                // it is just the bare prefix.
                p_SentryURL = "https://sentry.io/organizations/rensarix/issues/" + p_EventID;
                p_FatalError = client.Fatal;
            }
            else
            {
                p_EventID = string.Empty;
                p_SentryURL = string.Empty;
                p_FatalError = false;
            }
        }
    }
}
