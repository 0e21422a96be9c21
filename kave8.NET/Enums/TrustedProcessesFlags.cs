/*
 * Flag bits combined with OR; 0x10 through 0x40 are unused, so KAV_TRUSTED_SSL_ONLY stands apart
 * at 0x80.
 */
namespace kavsdk8l3.Enums
{
    [System.Flags]
    public enum TrustedProcessesFlags : uint
    {
        KAV_TRUSTED_OPEN_FILES = 1u,
        KAV_TRUSTED_BEHAVIOR = 2u,
        KAV_TRUSTED_REGISTRY = 4u,
        KAV_TRUSTED_NET = 8u,
        KAV_TRUSTED_SSL_ONLY = 0x80u
    }
}
