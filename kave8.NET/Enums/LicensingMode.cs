/*
 * Three licensing modes numbered 0 to 2; full mode is the default zero.
 */
namespace kavsdk8l3.Enums
{
    public enum LicensingMode : uint
    {
        KAV_LIC_MODE_FULL,
        KAV_LIC_MODE_SIMPLIFIED,
        KAV_LIC_MODE_ONLINE
    }
}
