using Newtonsoft.Json;

namespace BelneDor.Backend
{
    /// <summary>
    /// Access for a particular product
    /// </summary>
    public class ProductAccess
    {
        /// <summary>
        /// 0 if no access, 1 is access
        /// </summary>
        [JsonProperty(PropertyName = "vpn_jl2c5a02")]
        public int? VPN { get; set; }

        /// <summary>
        /// 0 if no access, 1 is access
        /// </summary>
        [JsonProperty(PropertyName = "identisafe-basic_6fen71y4")]
        public int? PrivacyBasic { get; set; }

        /// <summary>
        /// 0 if no access, 1 is access
        /// </summary>
        [JsonProperty(PropertyName = "identisafe-plus_at83s9ok")]
        public int? PrivacyPlus { get; set; }

        /// <summary>
        /// 0 if no access, 1 is access
        /// </summary>
        [JsonProperty(PropertyName = "maxperformance-basic_ya0hjd25")]
        public int? MaxPerformanceBasic { get; set; }

        /// <summary>
        /// 0 if no access, 1 is access
        /// </summary>
        [JsonProperty(PropertyName = "maxperformance-plus_3dc5cdfh")]
        public int? MaxPerformancePlus { get; set; }

        /// <summary>
        /// 0 if no access, 1 is access
        /// </summary>
        [JsonProperty(PropertyName = "everything_75e3yfcw")]
        public int? Everything { get; set; }

        /// <summary>
        /// All flags start null, meaning the service sent no value, which differs from 0 for no
        /// access.
        /// </summary>
        public ProductAccess()
        {
            VPN = null;
            PrivacyBasic = null;
            PrivacyPlus = null;
            MaxPerformanceBasic = null;
            MaxPerformancePlus = null;
            Everything = null;
        }

        public ProductAccess(int? vpn, int? privacyBasic, int? privacyPlus, int? maxPerformanceBasic, int? maxPerformancePlus, int? everything)
        {
            VPN = vpn;
            PrivacyBasic = privacyBasic;
            PrivacyPlus = privacyPlus;
            MaxPerformanceBasic = maxPerformanceBasic;
            MaxPerformancePlus = maxPerformancePlus;
            Everything = everything;
        }
    }

    /// <summary>
    /// Access for a particular product add-ons
    /// </summary>
    public class ProductAddons
    {
        /// <summary>
        /// 0 if no access, 1 is access
        /// </summary>
        [JsonProperty(PropertyName = "monthly-maintenance_wpoa86gu")]
        public int? MonthlyMaintenance { get; set; }

        /// <summary>
        /// 0 if no access, 1 is access
        /// </summary>
        [JsonProperty(PropertyName = "unrestricted-streaming_z94teu3j")]
        public int? UnrestrictedStreaming { get; set; }

        /// <summary>
        /// 0 if no access, 1 is access
        /// </summary>
        [JsonProperty(PropertyName = "protection-plus_5nkdjfcd")]
        public int? ProtectionPlus { get; set; }

        /// <summary>
        /// 0 if no access, 1 is access
        /// </summary>
        [JsonProperty(PropertyName = "phone-support_7yf6ei0r")]
        public int? PremiumPhoneSupport { get; set; }

        /// <summary>
        /// 0 if no access, 1 is access
        /// </summary>
        [JsonProperty(PropertyName = "xig3eS")]
        public int? PrivacyBasic { get; set; }

        /// <summary>
        /// 0 if no access, 1 is access
        /// </summary>
        [JsonProperty(PropertyName = "kT8tzC")]
        public int? PrivacyPlus { get; set; }

        /// <summary>
        /// All flags start null so an absent key stays distinguishable from an explicit 0.
        /// </summary>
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
    /// <summary>
    /// User details when requested through an API request
    /// </summary>
    public class UserDetailsData
    {
        [JsonProperty(PropertyName = "id")]
        public string ID { get; set; }

        [JsonProperty(PropertyName = "first_name")]
        public string FirstName { get; set; }

        [JsonProperty(PropertyName = "last_name")]
        public string LastName { get; set; }

        [JsonProperty(PropertyName = "email")]
        public string Email { get; set; }

        /// <summary>
        /// Holds a credential as plain text; it is serialized with the rest of the object.
        /// </summary>
        [JsonProperty(PropertyName = "vpnpassword")]
        public string VPNPassword { get; set; }

        /// <summary>
        /// Kept as the raw string from the service; no date or boolean parsing happens here.
        /// </summary>
        [JsonProperty(PropertyName = "trial_end")]
        public string TrialEnd { get; set; }
        
        [JsonProperty(PropertyName = "in_trial")]
        public string InTrial { get; set; }

        /// <summary>
        /// May be null if the response omits product_access, so readers should check before use.
        /// </summary>
        [JsonProperty(PropertyName = "product_access")]
        public ProductAccess ProductAccess { get; set; }

        [JsonProperty(PropertyName = "product_addons")]
        public ProductAddons ProductAddons { get; set; }

        [JsonProperty(PropertyName = "plan_names")]
        public string[] PlanNames { get; set; }

        public UserDetailsData()
        {
        }

        public UserDetailsData(string id, string firstName, string lastName, string email, string vpnPassword, string trialEnd, string inTrial, ProductAccess productAccess, ProductAddons productAddons, string[] planNames)
        {
            ID = id;
            FirstName = firstName;
            LastName = lastName;
            Email = email;
            VPNPassword = vpnPassword;
            TrialEnd = trialEnd;
            InTrial = inTrial;
            ProductAccess = productAccess;
            ProductAddons = productAddons;
            PlanNames = planNames;
        }
    }
}
