namespace RensaRix.Shared.AV
{
    /// <summary>
    /// The Info of an Inform command: a message from the antivirus module and its alert level.
    /// </summary>
    public struct Information
    {
        public string message;
        public AVAlertLevel alert_level;
    }
}
