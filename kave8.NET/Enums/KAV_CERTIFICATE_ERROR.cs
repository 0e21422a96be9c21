/*
 * Flags for certificate problems; KCE_VALIDITY_PERIOD is implicitly 2, so every member is a
 * distinct bit from 1 to 0x10.
 */
namespace kavsdk8l3.Enums
{
    [System.Flags]
    public enum KAV_CERTIFICATE_ERROR
    {
        KCE_ISSUER = 1,
        KCE_VALIDITY_PERIOD,
        KCE_SIGNATURE = 4,
        KCE_UNTRUSTED = 8,
        KCE_COMMON_NAME = 0x10
    }
}
