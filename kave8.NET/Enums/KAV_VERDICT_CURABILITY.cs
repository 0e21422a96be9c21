/*
 * Curability as 0 non-curable, 1 curable, 2 unknown; a default value reads non-curable.
 */
namespace kavsdk8l3.Enums
{
    public enum KAV_VERDICT_CURABILITY : uint
    {
        KVC_NON_CURABLE = 0u,
        KVC_CURABLE = 1u,
        KVC_UNKNOWN = 2u
    }
}
