namespace RensaRix.Shared.AV
{
    /// <summary>
    /// Data of an InstallAVProgress command. Equal counts mean the download is done; both 0 means
    /// the installation has completed.
    /// </summary>
    public struct AVProgress
    {
        public long bytes_received;
        public long bytes_total;
    }
}
