/*
 * Provides a WebClient whose HTTP requests do not reuse connections and are sent as HTTP/1.0.
 */
using System;
using System.Net;
using System.Net.Http.Headers;

namespace SolnoTia.Backend
{
    public class NoKeepAliveWebClient : WebClient
    {
        protected override WebRequest GetWebRequest(Uri address)
        {
            var request = base.GetWebRequest(address);
            // Requests that are not HTTP, such as those for file URIs, are returned unchanged.
            if (request is HttpWebRequest)
            {
                ((HttpWebRequest) request).KeepAlive = false;
                ((HttpWebRequest) request).ProtocolVersion = HttpVersion.Version10;
            }
            return request;
        }
    }
}
