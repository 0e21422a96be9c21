/*
 * Posts a support ticket as JSON to the helpdesk URL from application settings, authenticating
 * with HTTP Basic and the stored API key. NewTicket checks its inputs, sends one request and
 * reports the outcome only through Global.LogEvent, never to the caller.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json;

namespace SolnoTia.Backend
{
    public class SupportClient
    {
        /// <summary>
        /// Set once by the constructor and never changed. A null or empty key makes every NewTicket
        /// call log a message and return without sending.
        /// </summary>
        private string p_APIKey;
        public string APIKey {
            get { return p_APIKey; }
        }

        public SupportClient(string apiKey)
        {
            p_APIKey = apiKey;
        }

        /// <summary>
        /// Being async void, this returns to the caller at its first await and cannot be awaited.
        /// Every exception, including an invalid URL in settings or a network failure, is caught
        /// and logged below.
        /// </summary>
        public async void NewTicket(SupportTicket ticket)
        {
            try
            {
                if (!string.IsNullOrEmpty(p_APIKey) && ticket != null)
                {
                    //Log
                    Global.LogEvent(GetType(), "Creating new support ticket...", false, false, false, "NewTicket", false);

                    //Create request
                    using (HttpClient client = new HttpClient())
                    using (HttpRequestMessage request = new HttpRequestMessage()
                    {
                        RequestUri = new Uri(Properties.Settings.Default.HelpdeskURL),
                        Method = HttpMethod.Post,
                    })
                    {
                        //Setup authorization
                        string encodedAPIKey = Convert.ToBase64String(Encoding.ASCII.GetBytes(p_APIKey + ":X"));
                        // The key is the Basic user name and the literal X is the password. For
                        // example, key abc gives abc:X, which is ASCII-encoded and base64-encoded
                        // to YWJjOlg=. Non-ASCII characters in the key become ? under ASCII
                        // encoding.
                        request.Headers.Authorization = new AuthenticationHeaderValue("Basic", encodedAPIKey);

                        //Setup the content
                        request.Content = new StringContent(JsonConvert.SerializeObject(ticket));
                        // StringContent starts with a text/plain content type. This replaces it
                        // with application/json, and the body stays UTF-8.
                        request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/json");

                        //Send request and wait for response
                        HttpResponseMessage response = await client.SendAsync(request);
                        if (response != null)
                        {
                            if (response.IsSuccessStatusCode)
                            {
                                //Log
                                Global.LogEvent(GetType(), "Support ticket created successfully", false, false, false, "NewTicket", false);
                            }
                            else
                            {
                                // A non-success status is only logged with its reason phrase and
                                // code. Nothing is retried or thrown.
                                Global.LogEvent(GetType(), string.Format("Support ticket failed: {0}, Status code: {1}", response.ReasonPhrase, response.StatusCode), false, false, false, "NewTicket", false);
                            }
                        }
                    }
                }
                else
                {
                    Global.LogEvent(GetType(), string.Format("Invalid API key/ticket provided"), false, false, false, "NewTicket", false);
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(GetType(), ex, false, true, true, "NewTicket");
            }
        }
    }
}
