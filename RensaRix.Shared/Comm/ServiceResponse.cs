using System.Collections.Generic;

namespace RensaRix.Shared
{
    /// <summary>
    /// The JSON body of a reply's Command.Info: a status (StatusCodes or AV.AVM_Status_Code), the
    /// data asked for and the errors met. Errors is null unless the sender fills it.
    /// </summary>
    public class ServiceResponse<TStatus, TData>
    {
        public TStatus Status { get; set; }
        public TData Data { get; set; }
        public List<ServerError> Errors { get; set; }
    }
}
