namespace RensaRix.Shared.AV
{
    /// <summary>
    /// How urgent an Information from the antivirus module is; the UI picks the toast's severity
    /// from it.
    /// </summary>
    public enum AVAlertLevel
    {
        INFORMATION,
        NON_IMMEDIATE_ACTION_REQUIRED,
        IMMEDIATE_ACTION_REQUIRED
    }
}
