/*
 * Status unknown, clean or infected as 0 to 2; a default value reads unknown.
 */
namespace kavsdk8l3.Enums
{
    public enum KAV_SC_STATUS
    {
        SC_S_UNKNOWN,
        SC_S_CLEAN,
        SC_S_INFECTED
    }
}
