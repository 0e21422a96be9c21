/*
 * Bundles a proxy host, port, user name, password and authentication method into one value, using
 * the SDK's own enum for the method.
 */
using kavsdk8l3.Enums;

namespace RensaRix.Shared.AV
{
    public struct ProxyInformation
    {
        public string proxy_host;
        public uint proxy_port;
        public string proxy_username;
        public string proxy_password;
        public KAV_PROXY_AUTH_METHOD proxy_method;
    }
}
