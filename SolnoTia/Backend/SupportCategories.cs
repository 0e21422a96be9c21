namespace SolnoTia.Backend
{
    /// <summary>
    /// The helpdesk category of a ticket (SupportTicket's "category"), sent by name. The UI files its
    /// subscription cancellation and reactivation requests under Cancellation.
    /// </summary>
    public enum SupportCategories
    {
        Cancellation
    }
}
