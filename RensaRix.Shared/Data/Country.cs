using System.Drawing;
using Newtonsoft.Json;

namespace RensaRix.Shared
{
    /// <summary>
    /// A VPN location: a country, or a state within it. The id joins the country code and the
    /// state ("USTexas", "USFastest"); the name is what the list shows.
    /// </summary>
    public class Country
    {
        [JsonProperty(PropertyName = "id")]
        public string ID { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "countryCode")]
        public string CountryCode { get; set; }

        /// <summary>
        /// Empty for a whole country; "Fastest" for the fastest server of the country.
        /// </summary>
        [JsonProperty(PropertyName = "state")]
        public string State { get; set; }

        /// <summary>
        /// Not saved with the rest: it is looked up again by CountryCode after loading.
        /// </summary>
        [JsonIgnore]
        public Image Flag { get; set; }

        public Country(string id, string name, string countryCode, string state, Image flag)
        {
            ID = id;
            Name = name;
            CountryCode = countryCode;
            State = state;
            Flag = flag;
        }
    }
}
