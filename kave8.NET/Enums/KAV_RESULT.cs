namespace kavsdk8l3.Enums
{
    /// <summary>
    /// Values are implicit, 0 to 10 in declaration order; for example, KAV_S_R_CANCELED is 7.
    /// Inserting or moving a member renumbers all that follow.
    /// </summary>
    public enum KAV_RESULT : uint
    {
        KAV_S_R_CLEAN,//Object is healthy.
        KAV_S_R_INFECTED,//Object has not been healed and contains the malicious code.
        KAV_S_R_DISINFECTED,//Object is healed.
        KAV_S_R_SUSPICIOUS,//Object has similarities to threats in a healing priority or heuristic method.
        KAV_S_R_NONSCANNED,//Object has not been scanned
        KAV_S_R_CORRUPTED,//Object cannot be disinfected or deleted due to malicious code damage.
        KAV_S_R_ACCESSDENIED,//The object can not be accessed due to permissions.
        KAV_S_R_CANCELED,//The task is aborted. Object wasn't scanned entirely.
        KAV_S_R_FAILURE,//Processing went wrong
        KAV_S_R_SKIPPED,//Object has been skipped due to settings
        KAV_S_R_PASSWORD_PROTECTED //Object has not been scanned because it is password protected
    }
}
