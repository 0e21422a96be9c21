/*
 * Three reboot kinds numbered 0 to 2; KRT_REQUIRED is the default zero.
 */
namespace kavsdk8l3.Enums
{
    public enum KAV_REBOOT_TYPE : uint
    {
        KRT_REQUIRED,
        KRT_PROPOSED,
        KRT_UPDATE
    }
}
