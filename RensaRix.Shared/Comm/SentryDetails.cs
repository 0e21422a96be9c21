namespace RensaRix.Shared
{
    /// <summary>
    /// The Info of a FatalError or UserFeedback command: the report data and the Sentry event id
    /// the user's feedback is attached to.
    /// </summary>
    public class SentryDetails
    {
        public string Data { get; set; }
        public string EventID { get; set; }
    }
}
