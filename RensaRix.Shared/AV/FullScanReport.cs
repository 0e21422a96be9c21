namespace RensaRix.Shared.AV
{
    /// <summary>
    /// The Info of a ReportFullScanProgress command. total_files is null while the files are
    /// still being counted; run_time is in milliseconds.
    /// </summary>
    public struct FullScanReport
    {
        public int? total_files;
        public int scanned_files;
        public double scan_rate;
        public long run_time;
    }
}
