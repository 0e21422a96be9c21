/*
 * Tells whether a delete happens now, value 0, or on reboot, value 1.
 */
namespace kavsdk8l3.Enums
{
    public enum KAV_DELETE_TYPE : uint
    {
        KDLT_NORMAL,
        KDLT_ON_REBOOT
    }
}
