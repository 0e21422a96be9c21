namespace RensaRix.Shared
{
    /// <summary>
    /// Standby_* ids ask for a reply of that kind; Response* ids are the replies (Response1 is
    /// success, OK or Yes; Response2 fail or No; Response3 Cancel). Command.IsResponse relies on
    /// the replies coming after the Standby_* ids.
    /// </summary>
    public enum ResponseIDs
    {
        None,
        Standby_OK,
        Standby_SuccessFail,
        Standby_YesNoCancel,
        Response1,
        Response2,
        Response3
    }
}
