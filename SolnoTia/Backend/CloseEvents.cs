namespace SolnoTia.Backend
{
    /// <summary>
    /// What follows a VPN turn-off or an antivirus install (p_ExitOrLogout): 1 (exit) is passed as
    /// a number by its callers, 2 signs out.
    /// </summary>
    public enum CloseEvents
    {
        Neither = 0,
        Logout = 2
    }
}
