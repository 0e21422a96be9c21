namespace SolnoTia.Backend
{
    /// <summary>
    /// The add-on an update check is for; App_Update is 0.
    /// </summary>
    public enum ADDONTYPES
    {
        App_Update = 0
    }
}
