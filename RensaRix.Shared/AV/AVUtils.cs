namespace RensaRix.Shared.AV
{
    public static class AVUtils
    {
        /// <summary>
        /// Name of the antivirus host service; its executable is ServiceName + ".exe" in the
        /// application folder.
        /// </summary>
        public const string ServiceName = "RensaRixAV";
    }
}
