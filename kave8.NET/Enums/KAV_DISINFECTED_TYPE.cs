/*
 * Tells whether disinfection happened normally, value 0, or on reboot, value 1.
 */
namespace kavsdk8l3.Enums
{
    public enum KAV_DISINFECTED_TYPE : uint
    {
        KDIS_NORMAL,
        KDIS_ON_REBOOT
    }
}
