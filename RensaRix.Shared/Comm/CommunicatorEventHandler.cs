namespace RensaRix.Shared
{
    /// <summary>
    /// Raised by a Communicator when its communication starts or stops.
    /// </summary>
    public delegate void CommunicatorEventHandler();
}
