using System;

namespace RensaRix.Shared
{
    /// <summary>
    /// An exception to be thrown if a message ID does not match the expected one
    /// </summary>
    public class MessageIdMismatch : Exception
    {
        public MessageIdMismatch(string message)
          : base(message)
        { }

        public MessageIdMismatch(string message, Exception innerException)
          : base(message, innerException)
        { }
        /// <summary>
        /// Fixed text replaces any constructor message, so Message reads the same for every
        /// instance thrown here.
        /// </summary>
        public override string Message
        {
            get
            {
                return "Message ID mismatch";
            }
        }
    }
}
