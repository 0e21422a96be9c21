namespace RensaRix.Shared.AV
{
    /// <summary>
    /// The Info of a ReportDatabasesUpdateProgress command: the databases file just taken from the
    /// update source and how far the update has come; the UI logs it.
    /// </summary>
    public struct DatabasesUpdateReport
    {
        public int percent;
        public string file_name;

        public override string ToString()
        {
            return $"{file_name} ({percent}%)";
        }
    }
}
