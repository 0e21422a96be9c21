namespace RensaRix.Shared
{
    /// <summary>
    /// Ports the VPN can be told to use, each with the value of the port itself; RANDOM (0) keeps
    /// the last port that worked.
    /// </summary>
    public enum NetworkDefaultPorts
    {
        RANDOM = 0,
        WIREGUARD = 51820,
        OPENVPN = 1194,
        ADMIRALVPN = 2049,
        INNETCLOAK = 2050,
        ADMIRALGUARD = 30587,
        EXPRESSVPN = 41893,
        NORDVPN = 48574,
        PRIVATEINTERNETACCESS = 58237,
    }
}
