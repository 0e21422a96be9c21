/*
 * Rollback off, automatic or ask as 0 to 2; off is the default.
 */
namespace kavsdk8l3.Enums
{
    public enum PDM_ROLLBACK_MODE
    {
        PDM_ROLLBACK_OFF,
        PDM_ROLLBACK_AUTO,
        PDM_ROLLBACK_ASK
    }
}
