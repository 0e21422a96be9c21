/*
 * Monitor kinds numbered 1 to 5, so a default zero value matches no member.
 */
namespace kavsdk8l3.Enums
{
    public enum MONITOR_TYPE : uint
    {
        FILE_MONITOR = 1u,
        POP3_MONITOR,
        SMTP_MONITOR,
        WEB_MONITOR,
        PDM_MONITOR
    }
}
