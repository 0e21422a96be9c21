using System.Collections.Generic;

namespace RensaRix.Shared.AV
{
    /// <summary>
    /// The Info of a RequestAction command: the responses the user may choose from for a
    /// detection; the last one is the default.
    /// </summary>
    public struct ActionRequest
    {
        public LinkedList<DetectionEventResponse> possible_responses;
    }
}
