namespace RensaRix.Shared
{
    /// <summary>
    /// How the VPN location was chosen: the fastest server, or a location the user picked.
    /// </summary>
    public enum ConnectionTypes
    {
        Fastest,
        Location,
    }
}
