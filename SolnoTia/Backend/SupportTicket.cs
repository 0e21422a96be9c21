/*
 * Describes a helpdesk ticket that cannot be changed once built. Json.NET serializes it through
 * its read-only properties when SupportClient posts it. The second constructor adds a category and
 * sub-category on top of the first.
 */
using Newtonsoft.Json;

namespace SolnoTia.Backend
{
    public class SupportTicket
    {
        private string p_Category;
        /// <summary>
        /// Json.NET serializes getter-only public properties, so these values reach the request
        /// body without setters.
        /// </summary>
        [JsonProperty(PropertyName = "category", NullValueHandling = NullValueHandling.Ignore)]
        public string Category {
            get { return p_Category; }
        }

        private SupportTicketCustomFields p_CustomFields;
        [JsonProperty(PropertyName = "custom_fields")]
        public SupportTicketCustomFields CustomFields {
            get { return p_CustomFields; }
        }

        private string p_Description;
        [JsonProperty(PropertyName = "description")]
        public string Description {
            get { return p_Description; }
        }

        private string p_Email;
        [JsonProperty(PropertyName = "email")]
        public string Email {
            get { return p_Email; }
        }

        private int p_Priority;
        [JsonProperty(PropertyName = "priority")]
        public int Priority {
            get { return p_Priority; }
        }

        private int p_Status;
        [JsonProperty(PropertyName = "status")]
        public int Status {
            get { return p_Status; }
        }

        private string p_SubCategory;
        [JsonProperty(PropertyName = "sub_category", NullValueHandling = NullValueHandling.Ignore)]
        public string SubCategory {
            get { return p_SubCategory; }
        }

        private string p_Subject;
        [JsonProperty(PropertyName = "subject")]
        public string Subject {
            get { return p_Subject; }
        }

        /// <summary>
        /// Priority defaults to 1 and status to 2 when omitted. Null text fields and a null
        /// customFields are still sent as JSON nulls, because only category and sub-category ignore
        /// nulls.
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

        /// <summary>
        /// A ticket filed under a helpdesk category and sub-category, sent by name; priority and
        /// status keep their defaults. Tickets built without them send neither field.
        /// </summary>
        public SupportTicket(string email, string subject, string description, SupportCategories category, SupportSubCategories subCategory, SupportTicketCustomFields customFields = null)
            : this(email, subject, description, customFields: customFields)
        {
            // Enum.ToString gives the member name, but a value not defined in the enum comes out
            // as its number instead.
            p_Category = category.ToString();
            p_SubCategory = subCategory.ToString();
        }
    }
}
