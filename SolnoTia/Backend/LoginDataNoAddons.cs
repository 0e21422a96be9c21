/*
 * Carries the same JSON fields as LoginData except that product_addons is bound as a list, so a
 * payload whose addons are an array can still be deserialized. Convert turns it into a LoginData.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using Newtonsoft.Json;

namespace SolnoTia.Backend
{
    [SettingsSerializeAs(SettingsSerializeAs.Binary)]
    public class LoginDataNoAddons
    {
        [JsonProperty(PropertyName = "id")]
        public string ID {
            get;
            set;
        }

        [JsonProperty(PropertyName = "first_name")]
        public string FirstName {
            get;
            set;
        }

        [JsonProperty(PropertyName = "last_name")]
        public string LastName {
            get;
            set;
        }

        [JsonProperty(PropertyName = "email")]
        public string Email {
            get;
            set;
        }

        [JsonProperty(PropertyName = "vpnpassword")]
        public string VPNPassword {
            get;
            set;
        }

        [JsonProperty(PropertyName = "security_token")]
        public string SecurityToken {
            get;
            set;
        }

        [JsonProperty(PropertyName = "trial_end")]
        public string TrialEnd {
            get;
            set;
        }

        [JsonProperty(PropertyName = "in_trial")]
        public string InTrial {
            get;
            set;
        }

        [JsonProperty(PropertyName = "product_access")]
        public ProductAccess ProductAccess {
            get;
            set;
        }

        /// <summary>
        /// Declared as a list so Json.NET can bind a JSON array under this key. Convert does not
        /// use its contents.
        /// </summary>
        [JsonProperty(PropertyName = "product_addons")]
        public List<ProductAddons> ProductAddons {
            get;
            set;
        }

        [JsonProperty(PropertyName = "plan_names")]
        public string[] PlanNames {
            get;
            set;
        }

        /// <summary>
        /// Copies each field into LoginData through its full constructor, sharing the ProductAccess
        /// and PlanNames instances. The addon list is replaced by a new ProductAddons whose values
        /// are all null.
        /// </summary>
        public LoginData Convert()
        {
            return new LoginData(this.ID, this.FirstName, this.LastName, this.Email, this.VPNPassword, this.SecurityToken, this.TrialEnd, this.InTrial, this.ProductAccess, new ProductAddons(), this.PlanNames);
        }
    }
}
