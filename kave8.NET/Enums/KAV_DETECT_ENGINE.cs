/*
 * Engine ids start at 1, so KDE_APUF is 2 and zero names none.
 */
namespace kavsdk8l3.Enums
{
    public enum KAV_DETECT_ENGINE
    {
        KDE_WMUF = 1,
        KDE_APUF
    }
}
