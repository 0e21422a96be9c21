namespace RensaRix.Shared.AV
{
    /// <summary>
    /// The Info of a ReportDatabasesUpdateProgress command; the UI only logs that it came.
    /// </summary>
    public struct DatabasesUpdateReport
    {
    }
}
