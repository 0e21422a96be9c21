namespace SolnoTia.Backend
{
    /// <summary>
    /// The settings category a save or key request starts from; None is 0.
    /// </summary>
    public enum Category
    {
        None = 0
    }
}
