/*
 * Proxy authentication choices: automatic at 0, the default, then basic and NTLM.
 */
namespace kavsdk8l3.Enums
{
    public enum KAV_PROXY_AUTH_METHOD : uint
    {
        KAV_PAM_AUTO = 0u,
        KAV_PAM_BASIC = 1u,
        KAV_PAM_NTLM = 2u
    }
}
