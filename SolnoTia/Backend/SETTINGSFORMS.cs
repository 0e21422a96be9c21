namespace SolnoTia.Backend
{
    /// <summary>
    /// The settings form a save starts from; Server is 0.
    /// </summary>
    public enum SETTINGSFORMS
    {
        Server = 0
    }
}
