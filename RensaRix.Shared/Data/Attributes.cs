namespace RensaRix.Shared.VPN
{
    /// <summary>
    /// Values VPNSettings carries as numbers: AutoConnect is a StateSelection, VPNPlus a
    /// BlockLevel.
    /// </summary>
    public static class Attributes
    {
        /// <summary>
        /// When the VPN connects by itself.
        /// </summary>
        public enum StateSelection
        {
            Off = 0,
            Wi_Fi_Networks = 1,
            Untrusted_Networks = 2,
            Always = 3,
        }

        /// <summary>
        /// What VPN+ blocks.
        /// </summary>
        public enum BlockLevel
        {
            Ads = 0,
            Malware = 1,
            Everything = 2,
            Off = 3,
        }
    }
}
