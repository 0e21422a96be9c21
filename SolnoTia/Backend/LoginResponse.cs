/*
 * Models the JSON login reply: a status code, a message and the account data under data. Json.NET
 * fills it through the parameterless constructor, and LoginResponseNoAddons builds one through the
 * second constructor.
 */
using Newtonsoft.Json;

namespace SolnoTia.Backend
{
    public class LoginResponse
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
        public LoginData Data {
            get;
            set;
        }

        public LoginResponse() { }

        public LoginResponse(int status, string message, LoginData data)
        {
            Status = status;
            Message = message;
            Data = data;
        }
    }
}
