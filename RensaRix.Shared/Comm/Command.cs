using System;
using Newtonsoft.Json;

namespace RensaRix.Shared
{
    /// <summary>
    /// One message between the UI and the service. The Communicators send it as JSON
    /// (ComSysUtils.Encode checks IsSerializable, so the attribute must stay). A reply carries the
    /// guid of the command it answers.
    /// </summary>
    [Serializable]
    public class Command
    {
        public Guid guid { get; private set; }
        public CommandIDs CommandID { get; private set; }
        public ResponseIDs ResponseID { get; private set; }
        public string Info { get; set; }

        /// <summary>
        /// A Standby_* id asks the correspondent for a reply.
        /// </summary>
        [JsonIgnore]
        public bool ResponseRequired
        {
            get
            {
                return ResponseID == ResponseIDs.Standby_OK || ResponseID == ResponseIDs.Standby_SuccessFail || ResponseID == ResponseIDs.Standby_YesNoCancel;
            }
        }

        /// <summary>
        /// A Response* id marks the command as the reply to an earlier one.
        /// </summary>
        [JsonIgnore]
        public bool IsResponse
        {
            get
            {
                return ResponseID >= ResponseIDs.Response1;
            }
        }

        [JsonConstructor]
        public Command(Guid guid, CommandIDs commandID, ResponseIDs responseID, string info)
        {
            this.guid = guid;
            CommandID = commandID;
            ResponseID = responseID;
            Info = info;
        }
    }
}
