/*
 * Models the same reply for payloads whose data carries addons as a list. Convert produces a
 * regular LoginResponse from it.
 */
using System;
using Newtonsoft.Json;

namespace SolnoTia.Backend
{
    public class LoginResponseNoAddons
    {
        [JsonProperty(PropertyName = "status")]
        public int Status {
            get;
            set;
        }

        [JsonProperty(PropertyName = "message")]
        public string Message {
            get;
            set;
        }

        [JsonProperty(PropertyName = "data")]
        public LoginDataNoAddons Data {
            get;
            set;
        }

        public LoginResponse Convert()
        {
            // Data must be non-null here, since its Convert is called directly. Status and message
            // pass through unchanged.
            return new LoginResponse(Status, Message, Data.Convert());
        }
    }
}
