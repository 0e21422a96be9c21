using System;

namespace RensaRix.Shared
{
    /// <summary>
    /// Features an account has unlocked, one flag for each product tracker of UsageQL. Being
    /// flags, ToString lists them, e.g. "VPN, Antivirus", as the performance log prints them.
    /// </summary>
    [Flags]
    public enum AccountFeatures
    {
        None = 0,
        VPN = 1,
        VPNPlus = 2,
        IdentityProtection = 4,
        Antivirus = 8,
    }
}
