/*
 * Names four kinds of critical area, numbered 0 to 3; SYSTEM_MEMORY is the default.
 */
namespace kavsdk8l3.Enums
{
    public enum CRITICAL_AREA_TYPE
    {
        SYSTEM_MEMORY,
        BOOT_SECTORS,
        STARTUP_OBJECTS,
        STARTUP_QSCAN
    }
}
