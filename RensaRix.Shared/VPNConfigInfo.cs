/*
 * Holds a VPN server's address, DNS, public key, endpoint IP and port, and location, each as a
 * string.
 */
namespace RensaRix.Shared
{
    public struct VPNConfigInfo
    {
        public string address;
        public string DNSs;
        public string public_key;
        public string endpoint_port;
        public string endpointIp;
        public string city;
        public string state;
        public string countryCode;
        public string countryName;
    }
}
