using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RensaRix.Shared;
using BelneDor.Backend;
using BelneDor.Properties;

namespace BelneDor.Account
{
    /// <summary>
    /// The account backend's GraphQL client. Each call POSTs {operationName, query, variables} to BackendURL,
    /// with the signed-in account's token (Settings.AuthToken) as bearer; the reply's data field of the operation's
    /// name becomes the GraphQLResponse's data. A backend that can't be reached gives an error of code
    /// "UNREACHABLE" instead of an exception.
    /// </summary>
    public static class BackendClient
    {
        private const string UserFields = "{ id email name firstName lastName twoFactorAuthEnabled }";
        private const string ServerFields = "{ key countryCode countryName state city endpointIp endpointPort publicKey enabled }";
        private const string TrackerFields = "{ name current available limit }";
        private const string KeyFields = "{ publicKey updated }";

        private static readonly HttpClient p_Client = new HttpClient();

        /// <summary>
        /// The production backend (Settings.BackendURL), or the staging one (Settings.StagingBackendURL) while the debug
        /// menu's switch has chosen it (Global.Server "dev").
        /// </summary>
        internal static string BackendURL
        {
            get { return Global.Server == "dev" ? Settings.Default.StagingBackendURL : Settings.Default.BackendURL; }
        }

        public static async Task<GraphQLResponse<T>> Send<T>(string operation, string query, object variables = null)
        {
            try
            {
                using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, BackendURL))
                {
                    if (!string.IsNullOrEmpty(Settings.Default.AuthToken))
                    {
                        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", Settings.Default.AuthToken);
                    }
                    request.Content = new StringContent(JsonConvert.SerializeObject(new { operationName = operation, query, variables }), Encoding.UTF8, "application/json");
                    HttpResponseMessage response = await p_Client.SendAsync(request);
                    JObject reply = JObject.Parse(await response.Content.ReadAsStringAsync());
                    JToken data = (reply["data"] as JObject)?[operation];
                    return new GraphQLResponse<T>(data == null || data.Type == JTokenType.Null ? default(T) : data.ToObject<T>(),
                        reply["errors"]?.ToObject<GraphQL.GraphQLError[]>());
                }
            }
            catch (Exception ex)
            {
                Global.LogEvent(typeof(BackendClient), $"{operation}: {ex.GetType().Name}: {ex.Message}", methodName: "Send");
                return new GraphQLResponse<T>(default(T), new[] { new GraphQL.GraphQLError
                {
                    Message = $"Backend unreachable ({BackendURL}): {ex.Message}",
                    Extensions = new Dictionary<string, object> { { "code", "UNREACHABLE" } }
                } });
            }
        }

        /// <summary>
        /// Signs in; the data holds the session's "token" and the "user" (LoginDataQL).
        /// </summary>
        public static Task<GraphQLResponse<JObject>> Login(Credentials credentials)
        {
            return Send<JObject>("login", "mutation login($email: String!, $password: String!, $token: String) { login(email: $email, password: $password, token: $token) { token user " + UserFields + " } }",
                new { email = credentials.username, password = credentials.password, token = credentials.two_fa_token });
        }

        public static Task<GraphQLResponse<LoginDataQL>> Me()
        {
            return Send<LoginDataQL>("me", "query me { me " + UserFields + " }");
        }

        public static Task<GraphQLResponse<bool>> Logout()
        {
            return Send<bool>("logout", "mutation logout { logout }");
        }

        public static Task<GraphQLResponse<bool>> ForgotPassword(string email)
        {
            return Send<bool>("forgotPassword", "mutation forgotPassword($email: String!) { forgotPassword(email: $email) }", new { email });
        }

        public static Task<GraphQLResponse<bool>> Enable2FA(PhoneNumber phone)
        {
            return Send<bool>("enable2FA", "mutation enable2FA($phoneNumber: String!, $countryCode: String!) { enable2FA(phoneNumber: $phoneNumber, countryCode: $countryCode) }",
                new { phoneNumber = phone.phone_number, countryCode = phone.country_code });
        }

        /// <summary>
        /// The otpauth:// address of the account's 2FA secret, which the QR code shows.
        /// </summary>
        public static Task<GraphQLResponse<string>> QRCode()
        {
            return Send<string>("qrCode", "query qrCode { qrCode }");
        }

        public static Task<GraphQLResponse<bool>> Verify2FA(string token)
        {
            return Send<bool>("verify2FA", "mutation verify2FA($token: String!) { verify2FA(token: $token) }", new { token });
        }

        public static Task<GraphQLResponse<string>> Request2FASMS(string email)
        {
            return Send<string>("request2FASMS", "mutation request2FASMS($email: String!) { request2FASMS(email: $email) }", new { email });
        }

        public static Task<GraphQLResponse<AccountQL>> Account()
        {
            return Send<AccountQL>("account", "query account { account { id usage { list users " + TrackerFields + " vpn " + TrackerFields + " vpnPlus " + TrackerFields +
                " identityProtection " + TrackerFields + " antivirus " + TrackerFields + " } customer { primaryPaymentSource { type card paypal } } addons" +
                " subscriptions { status currencyCode nextBillingAt finalPrice itemPrices { name period periodUnit } period { finish } } } }");
        }

        public static Task<GraphQLResponse<List<VsVpnServerQL>>> Servers()
        {
            return Send<List<VsVpnServerQL>>("servers", "query servers { servers " + ServerFields + " }");
        }

        /// <summary>
        /// The device's access to a server: its tunnel address, DNS and the server. Needs a paid VPN plan and the
        /// device's public key registered (UpdatePublicKey).
        /// </summary>
        public static Task<GraphQLResponse<VsVpnAccessQL>> VPNAccess(string serverKey)
        {
            return Send<VsVpnAccessQL>("vpnAccess", "query vpnAccess($serverKey: String!, $device: String!) { vpnAccess(serverKey: $serverKey, device: $device) { address dns server " + ServerFields + " } }",
                new { serverKey, device = Settings.Default.UserGUID });
        }

        /// <summary>
        /// Registers the device's public key; the data holds "publicKey" and "updated".
        /// </summary>
        public static Task<GraphQLResponse<JObject>> UpdatePublicKey(string publicKey)
        {
            return Send<JObject>("updatePublicKey", "mutation updatePublicKey($device: String!, $publicKey: String!) { updatePublicKey(device: $device, publicKey: $publicKey) " + KeyFields + " }",
                new { device = Settings.Default.UserGUID, publicKey });
        }

        /// <summary>
        /// The public key registered for the device ("publicKey", "updated"), or null data when there is none.
        /// </summary>
        public static Task<GraphQLResponse<JObject>> PublicKey()
        {
            return Send<JObject>("publicKey", "query publicKey($device: String!) { publicKey(device: $device) " + KeyFields + " }", new { device = Settings.Default.UserGUID });
        }

        /// <summary>
        /// Where the backend sees this device's address.
        /// </summary>
        public static Task<GraphQLResponse<VsVpnIpInfoQL>> IpInfo()
        {
            return Send<VsVpnIpInfoQL>("ipInfo", "query ipInfo { ipInfo { ip isp city state countryName countryCode } }");
        }

        public static Task<GraphQLResponse<AppQL>> App(string channel)
        {
            return Send<AppQL>("app", "query app($channel: String!) { app(channel: $channel) { version downloadUrl } }", new { channel });
        }
    }
}
