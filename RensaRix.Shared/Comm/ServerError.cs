namespace RensaRix.Shared
{
    /// <summary>
    /// One error reported by the service, carried in ServiceResponse.Errors.
    /// </summary>
    public class ServerError
    {
        public StatusCodes Status { get; set; }
        public string Message { get; set; }

        public ServerError(StatusCodes status, string message)
        {
            Status = status;
            Message = message;
        }
    }
}
