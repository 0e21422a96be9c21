/*
 * Sends one support ticket as a JSON POST to the helpdesk endpoint held in application settings.
 * The request is authenticated with HTTP Basic credentials built from the API key fixed at
 * construction. Each NewTicket call opens its own HttpClient and request, and logs the start, the
 * outcome or any exception through Global.LogEvent.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json;

using RensaRix.Shared;

namespace BelneDor.Backend
{
    /// <summary>
    /// Support ticket client for Freshdesk
    /// </summary>
    public class SupportClient
    {
        private string p_APIKey;
        public string APIKey { get { return p_APIKey; } }

        public SupportClient(string apiKey)
        {
            p_APIKey = apiKey;
        }

        /// <summary>
        /// The method returns void while it awaits the send, so callers cannot await it or observe
        /// when it finishes; every failure, including serialization or network exceptions, ends
        /// only in a log entry.
        /// </summary>
        public async void NewTicket(SupportTicket ticket)
        {
            try
            {
                // An empty API key or a null ticket skips the request and logs a single
                // invalid-input message.
                if ((string.IsNullOrEmpty(p_APIKey) == false) && (ticket != null))
                {
                    Global.LogEvent(this.GetType(), "Creating new support ticket...");
                    using (HttpClient client = new HttpClient())
                    {
                        using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, Properties.Settings.Default.HelpdeskURL))
                        {
                            // The key is the user name and X is the password: key abc becomes
                            // abc:X, which is ASCII-encoded and Base64-encoded to YWJjOlg=.
                            string combinedPair = Convert.ToBase64String(Encoding.ASCII.GetBytes(p_APIKey + ":X"));
                            request.Headers.Authorization = new AuthenticationHeaderValue("Basic", combinedPair);
                            request.Content = new StringContent(JsonConvert.SerializeObject(ticket));
                            // Replaces the default text/plain content type of StringContent so the
                            // body is declared as JSON.
                            request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/json");
                            HttpResponseMessage response = await client.SendAsync(request);
                            // A non-success status logs its reason phrase and code, while a null
                            // response logs nothing.
                            if (response != null)
                            {
                                if (response.IsSuccessStatusCode == true)
                                {
                                    Global.LogEvent(this.GetType(), "Support ticket created successfully");
                                }
                                else
                                {
                                    Global.LogEvent(this.GetType(), string.Format("Support ticket failed: {0}, Status code: {1}", response.ReasonPhrase, response.StatusCode));
                                }
                            }
                        }
                    }
                }
                else
                {
                    Global.LogEvent(this.GetType(), "Invalid API key/ticket provided");
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(this.GetType(), ex, writeEntry: true, writeYosemiteEntry: true);
            }
        }
    }
}
