/*
 * Holds the fields of one support ticket. They are set once in the constructor and exposed only
 * through getters, whose JsonProperty names supply the lowercase keys that SupportClient.NewTicket
 * serializes into the request body.
 */
using Newtonsoft.Json;

namespace BelneDor.Backend
{
    /// <summary>
    /// Support ticket item
    /// </summary>
    public class SupportTicket
    {
        private SupportTicketCustomFields p_CustomFields;
        private string p_Description;
        private string p_Email;
        private int p_Priority;
        private int p_Status;
        private string p_Subject;

        [JsonProperty(PropertyName = "custom_fields")]
        public SupportTicketCustomFields CustomFields { get { return p_CustomFields; } }

        [JsonProperty(PropertyName = "description")]
        public string Description { get { return p_Description; } }

        [JsonProperty(PropertyName = "email")]
        public string Email { get { return p_Email; } }

        [JsonProperty(PropertyName = "priority")]
        public int Priority { get { return p_Priority; } }

        [JsonProperty(PropertyName = "status")]
        public int Status { get { return p_Status; } }

        [JsonProperty(PropertyName = "subject")]
        public string Subject { get { return p_Subject; } }

        /// <summary>
        /// Priority and status default to 1 and 2 when omitted, and customFields defaults to null,
        /// which Json.NET's default settings write as a null custom_fields value.
        /// </summary>
        public SupportTicket(string email, string subject, string description, int priority = 1, int status = 2, SupportTicketCustomFields customFields = null)
        {
            p_CustomFields = customFields;
            p_Description = description;
            p_Email = email;
            p_Priority = priority;
            p_Status = status;
            p_Subject = subject;
        }
    }
}
