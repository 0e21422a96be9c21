/*
 * Holds six optional integers, one per add-on, bound to JSON keys and filled from the
 * ProductAddons and Addons sections of LoginData's XML. Null marks a value that was not supplied.
 * Both constructors set every property, either to null or to the arguments.
 */
using Newtonsoft.Json;

namespace SolnoTia.Backend
{
    [System.Serializable]
    public class ProductAddons
    {
        [JsonProperty(PropertyName = "monthly-maintenance_wpoa86gu")]
        public int? MonthlyMaintenance {
            get;
            set;
        }

        [JsonProperty(PropertyName = "unrestricted-streaming_z94teu3j")]
        public int? UnrestrictedStreaming {
            get;
            set;
        }

        [JsonProperty(PropertyName = "protection-plus_5nkdjfcd")]
        public int? ProtectionPlus {
            get;
            set;
        }

        [JsonProperty(PropertyName = "phone-support_7yf6ei0r")]
        public int? PremiumPhoneSupport {
            get;
            set;
        }

        /// <summary>
        /// The JSON keys for PrivacyBasic and PrivacyPlus must match the payload exactly. Their XML
        /// element names in LoginData are IdentiSafeBasic and IdentiSafePlus.
        /// </summary>
        [JsonProperty(PropertyName = "xig3eS")]
        public int? PrivacyBasic {
            get;
            set;
        }

        [JsonProperty(PropertyName = "kT8tzC")]
        public int? PrivacyPlus {
            get;
            set;
        }

        public ProductAddons()
        {
            MonthlyMaintenance = null;
            UnrestrictedStreaming = null;
            ProtectionPlus = null;
            PremiumPhoneSupport = null;
            PrivacyBasic = null;
            PrivacyPlus = null;
        }

        public ProductAddons(int? monthlyMaintenance, int? unrestrictedStreaming, int? protectionPlus, int? premiumPhoneSupport, int? privacyBasic, int? privacyPlus)
        {
            MonthlyMaintenance = monthlyMaintenance;
            UnrestrictedStreaming = unrestrictedStreaming;
            ProtectionPlus = protectionPlus;
            PremiumPhoneSupport = premiumPhoneSupport;
            PrivacyBasic = privacyBasic;
            PrivacyPlus = privacyPlus;
        }
    }
}
