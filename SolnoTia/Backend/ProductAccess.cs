/*
 * Holds six optional integers, one per product, bound to fixed JSON keys and filled from XML by
 * LoginData. Null means no value was supplied. The parameterless constructor sets all six to null,
 * and the second assigns them as given.
 */
using Newtonsoft.Json;

namespace SolnoTia.Backend
{
    [System.Serializable]
    public class ProductAccess
    {
        /// <summary>
        /// The JSON key must match the payload exactly, including everything after the underscore.
        /// The C# property name plays no part in JSON binding.
        /// </summary>
        [JsonProperty(PropertyName = "vpn_jl2c5a02")]
        public int? VPN {
            get;
            set;
        }

        [JsonProperty(PropertyName = "identisafe-basic_6fen71y4")]
        public int? PrivacyBasic {
            get;
            set;
        }

        [JsonProperty(PropertyName = "identisafe-plus_at83s9ok")]
        public int? PrivacyPlus {
            get;
            set;
        }

        [JsonProperty(PropertyName = "maxperformance-basic_ya0hjd25")]
        public int? MaxPerformanceBasic {
            get;
            set;
        }

        [JsonProperty(PropertyName = "maxperformance-plus_3dc5cdfh")]
        public int? MaxPerformancePlus {
            get;
            set;
        }

        [JsonProperty(PropertyName = "everything_75e3yfcw")]
        public int? Everything {
            get;
            set;
        }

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
}
