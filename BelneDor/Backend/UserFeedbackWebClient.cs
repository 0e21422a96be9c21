using System;
using System.Net;
using System.Text;

namespace BelneDor.Backend
{
    /// <summary>
    /// A customised <see cref="System.Net.WebClient"/> for sending data to Sentry with the sepecific keep alive and POST requirements
    /// </summary>
    public class UserFeedbackWebClient : WebClient
    {
        private string p_Data;
        public string Data { get { return p_Data; } }

        private string p_EventID;
        public string EventID { get { return p_EventID; } }

        private bool p_Fatal;
        public bool Fatal { get { return p_Fatal; } }

        private string p_Feedback;
        public string Feedback { get { return p_Feedback; } }

        /// <summary>
        /// Creates a new web client for sending user feedback to Sentry
        /// </summary>
        public UserFeedbackWebClient(string data, string eventID, bool fatal, string feedback)
        {
            p_Data = data;
            p_EventID = eventID;
            p_Fatal = fatal;
            p_Feedback = feedback;
            // UTF-8 so non-ASCII feedback text is encoded correctly in the JSON body.
            this.Encoding = Encoding.UTF8;
            // Authorization and Content-Type are set once per client; the same headers go with
            // every upload it makes.
            this.Headers.Add("Authorization", @"DSN https://SENTRY_PUBLIC_KEY@oORG_ID.ingest.sentry.io/PROJECT_ID");
            this.Headers.Add("Content-Type", "application/json");
        }

        /// <summary>
        /// Configure web request
        /// </summary>
        protected override WebRequest GetWebRequest(Uri address)
        {
            // Overridden so every request this client creates is a POST without keep-alive,
            // whichever upload method is called.
            WebRequest w = base.GetWebRequest(address);
            if (w is HttpWebRequest)
            {
                HttpWebRequest httpRequest;
                httpRequest = w as HttpWebRequest;
                // Disables connection reuse so each send opens and closes its own connection.
                httpRequest.KeepAlive = false;
                httpRequest.Method = "POST";
            }
            return w;
        }
    }
}
