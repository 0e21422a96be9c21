/*
 * Five working modes, numbered 0 to 4; KAV_FM_M_ON_SMART, at zero, is the default.
 */
namespace kavsdk8l3.Enums
{
    public enum KAV_FM_WORKING_MODE : uint
    {
        KAV_FM_M_ON_SMART,
        KAV_FM_M_ON_ACCESS_MODIFY,
        KAV_FM_M_ON_ACCESS,
        KAV_FM_M_ON_EXECUTE,
        KAV_FM_M_ON_SMART3
    }
}
