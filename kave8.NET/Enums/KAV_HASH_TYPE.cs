/*
 * Flags for hash kinds; KAV_HASH_NONE is zero and MD5 with SHA256 combine to 3.
 */
namespace kavsdk8l3.Enums
{
    [System.Flags]
    public enum KAV_HASH_TYPE : uint
    {
        KAV_HASH_NONE = 0u,
        KAV_HASH_MD5 = 1u,
        KAV_HASH_SHA256 = 2u
    }
}
