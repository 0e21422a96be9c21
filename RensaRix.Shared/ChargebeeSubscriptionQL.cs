namespace RensaRix.Shared {
	using System;
	using System.Collections.Generic;
	using System.Configuration;

	using RensaRix.Shared;

	using System;
	using Newtonsoft.Json;
	using Newtonsoft.Json.Converters;

	//
	// Usage: 
	//    1) If you don't transform .GetValue(), which is how a SettingsProvider uses .SetValue(),
	//       then the object needs to be serializable and anotated with either
	//       [Serializable] or [SettingsSerializeAs(SettingsSerializeAs.Binary)]
	//
	//    2) If you transform in .GetValue and .SetValue then you are free
	//       to choose any marshaling mechanism and anotate accordingly
	//        [SettingsSerializeAs(SettingsSerializeAs.String)] or
	//        [SettingsSerializeAs(SettingsSerializeAs.Xml)]
	//        
	//
	[SettingsSerializeAs(SettingsSerializeAs.Binary)]
	public class ChargebeeSubscriptionQL
    {

        /// <summary>
        /// Status, price and billing fields map one to one onto service JSON keys.
        /// </summary>
        [JsonProperty(PropertyName = "status")]
        public ChargebeeSubscriptionStatusQL Status { get; set; }

        [JsonProperty(PropertyName = "currencyCode")]
        public string CurrencyCode { get; set; }

        /// <summary>
        /// Nullable because a subscription may have no next billing date; a missing or null key
        /// leaves it null rather than DateTime.MinValue.
        /// </summary>
        [JsonProperty(PropertyName = "nextBillingAt")]
        public DateTime? NextBillingAt { get; set; }

        /// <summary>
        /// Stored as double, so sums of prices can carry rounding error.
        /// </summary>
        [JsonProperty(PropertyName = "finalPrice")]
        public double FinalPrice { get; set; }

        /// <summary>
        /// Null, not empty, when the key is absent.
        /// </summary>
        [JsonProperty(PropertyName = "itemPrices")]
        public List<ChargebeeItemPriceQL> ItemPrices { get; set; }

        [JsonProperty(PropertyName = "period")]
        public DateTimeRangeQL Period { get; set; }
    }
}
