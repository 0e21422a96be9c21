/*
 * Outcome codes for proactive detection actions, numbered 0 to 10 with PDM_ACTION_UNKNOWN as
 * default.
 */
namespace kavsdk8l3.Enums
{
    public enum PDM_ACTIONS
    {
        PDM_ACTION_UNKNOWN,
        PDM_ACTION_DETECT,
        PDM_ACTION_ROLLBACK,
        PDM_ACTION_TERMINATE_FAILED,
        PDM_ACTION_ROLLBACK_FAILED,
        PDM_ACTION_PROCESS_TERMINATED,
        PDM_ACTION_ROLLBACK_SUCCEEDED,
        PDM_ACTION_DETECT_DENIABLE,
        PDM_ACTION_DENY_SUCCEEDED,
        PDM_ACTION_DENY_FAILED,
        /// <summary>
        /// Equal to 10, the number of members declared before it.
        /// </summary>
        PDM_ACTION_LAST
    }
}
