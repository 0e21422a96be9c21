/*
 * Reference points begin, end and current, numbered 0 to 2; SC_O_BEGIN is default.
 */
namespace kavsdk8l3.Enums
{
    public enum KAV_SC_ORIGIN
    {
        SC_O_BEGIN,
        SC_O_END,
        SC_O_CURRENT
    }
}
