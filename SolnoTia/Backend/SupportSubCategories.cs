namespace SolnoTia.Backend
{
    /// <summary>
    /// The helpdesk sub-category of a ticket (SupportTicket's "sub_category"), sent by name.
    /// </summary>
    public enum SupportSubCategories
    {
        NoSubcategory
    }
}
