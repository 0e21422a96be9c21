namespace SolnoTia.Backend
{
    /// <summary>
    /// Values of VirtualAntivirusCategory.InstallOrUpgradeRequired, which is an int: 0 hides the
    /// install/upgrade button, 1 gives the upgrade look, 2 the install look.
    /// </summary>
    public static class AntivirusState
    {
        public const int NoUpdatesRequired = 0;
        public const int UpdatesRequired = 1;
        public const int InstallationRequired = 2;
    }
}
