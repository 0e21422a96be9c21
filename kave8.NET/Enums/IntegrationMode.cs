/*
 * Two uint modes: gateway at 0, the default, and desktop at 1.
 */
namespace kavsdk8l3.Enums
{
    public enum IntegrationMode : uint
    {
        KAV_INT_TYPE_GATEWAY,
        KAV_INT_TYPE_DESKTOP
    }
}
