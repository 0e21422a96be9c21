/*
 * Starts at 1, so KAV_REQUEST is 5 and a default zero value names no mode.
 */
namespace kavsdk8l3.Enums
{
    public enum CleaningMode : uint
    {
        KAV_SKIP = 1u,
        KAV_DELETE,
        KAV_CLEAN_DELETE,
        KAV_CLEAN_SKIP,
        KAV_REQUEST
    }
}
