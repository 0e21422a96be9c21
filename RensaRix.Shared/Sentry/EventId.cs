/*
 * Holds one event identifier string, which Json.NET writes and reads under the lowercase JSON key
 * "id".
 */
using Newtonsoft.Json;
using System.ServiceProcess;

namespace RensaRix.Sentry
{
    public class EventId
    {
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        public EventId(string id)
        {
            Id = id;
        }
    }
}
