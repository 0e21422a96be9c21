namespace RensaRix.Shared
{
    /// <summary>
    /// Scan depth of the antivirus engine. No string converter: it travels to the service as its
    /// number, so Light is 0.
    /// </summary>
    public enum AntivirusProtectionTier
    {
        Light,
        Balanced,
        Full,
    }
}
