namespace SolnoTia.Backend
{
    /// <summary>
    /// The launcher's update level, the third token of the launch string (Global.UpdateLevel).
    /// 1 is a silent application update and 2 an interactive, mandatory one (FormMain.LaunchSetup).
    /// </summary>
    public enum UpdateLevel
    {
        None = 0,
        Application = 1,
        Mandatory = 2,
        Debug = 3
    }
}
