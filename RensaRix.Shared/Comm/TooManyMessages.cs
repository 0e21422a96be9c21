using System;

namespace RensaRix.Shared
{
    /// <summary>
    /// An exception to be thrown if too many messages are sent at once
    /// </summary>
    public class TooManyMessages : Exception
    {
        public TooManyMessages(string message)
          : base(message)
        { }

        public TooManyMessages(string message, Exception innerException)
          : base(message, innerException)
        { }
        /// <summary>
        /// Message always yields this constant; the string given at construction is never returned
        /// by this property.
        /// </summary>
        public override string Message
        {
            get
            {
                return "Too many messages added";
            }
        }
    }
}
