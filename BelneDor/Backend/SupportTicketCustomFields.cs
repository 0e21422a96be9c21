/*
 * Collects per-ticket metadata from optional login data and an optional feedback client, and
 * stores empty strings and false for whichever source is null. Getters turn the stored values into
 * text for serialization. The operating-system field is not stored; it is recomputed from the
 * platform name and OS version on every read.
 */
using Newtonsoft.Json;

using RensaRix.Shared;

namespace BelneDor.Backend
{
    /// <summary>
    /// Support ticket custom fields
    /// </summary>
    public class SupportTicketCustomFields
    {
        private string p_CustomerID;
        private bool p_TwoFactorAuthentication;
        private string p_EventID;
        private string p_SentryURL;
        private bool p_FatalError;

        [JsonProperty(PropertyName = "cf_customer_id")]
        public string CustomerID { get { return p_CustomerID; } }

        /// <summary>
        /// Serialized as the text Enabled or Disabled rather than as a JSON boolean.
        /// </summary>
        [JsonProperty(PropertyName = "cf_2_factor_authentication")]
        public string TwoFactorAuthentication { get { return p_TwoFactorAuthentication ? "Enabled" : "Disabled"; } }

        [JsonProperty(PropertyName = "cf_operating_system")]
        public string OperatingSystem { get { return Platform.Name + " " + System.Environment.OSVersion.Version.ToString(); } }

        [JsonProperty(PropertyName = "cf_event_id")]
        public string EventID { get { return p_EventID; } }

        [JsonProperty(PropertyName = "cf_sentry_url")]
        public string SentryURL { get { return p_SentryURL; } }

        /// <summary>
        /// bool.ToString yields the text True or False, never a JSON boolean.
        /// </summary>
        [JsonProperty(PropertyName = "cf_fatal_error")]
        public string FatalError { get { return p_FatalError.ToString(); } }

        public SupportTicketCustomFields(LoginDataQL loginData = null, UserFeedbackWebClient client = null)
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
                // The event ID is appended to a fixed issues path, so an empty event ID from the
                // client leaves the URL ending in a slash.
                p_SentryURL = "https://sentry.io/organizations/sample-org/issues/" + p_EventID;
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
