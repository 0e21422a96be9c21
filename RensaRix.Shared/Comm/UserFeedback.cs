using Newtonsoft.Json;

namespace RensaRix.Shared
{
    /// <summary>
    /// The body posted to Sentry's user-feedback endpoint; the JSON keys are the ones that API
    /// reads.
    /// </summary>
    public class UserFeedback
    {
        [JsonProperty(PropertyName = "event_id")]
        public string EventID { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "email")]
        public string Email { get; set; }

        [JsonProperty(PropertyName = "comments")]
        public string Comments { get; set; }

        public UserFeedback(string eventID, string name, string email, string comments)
        {
            EventID = eventID;
            Name = name;
            Email = email;
            Comments = comments;
        }
    }
}
