namespace RensaRix.Shared.AV
{
    /// <summary>
    /// One object a scan could not check, and why.
    /// </summary>
    public struct FailedScan
    {
        public string path;
        public ScanFailCode fail_code;

        /// <summary>
        /// The UI shows each entry by this text.
        /// </summary>
        public override string ToString()
        {
            return $"{path}: {fail_code}";
        }
    }
}
