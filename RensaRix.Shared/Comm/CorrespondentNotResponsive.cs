using System;

namespace RensaRix.Shared
{
    /// <summary>
    /// An exception to be thrown if the  client has gone silent
    /// </summary>
    public class CorrespondentNotResponsive : Exception
    {
        public CorrespondentNotResponsive(string message)
          : base(message)
        { }

        public CorrespondentNotResponsive(string message, Exception innerException)
          : base(message, innerException)
        { }
        /// <summary>
        /// Always returns this fixed text, so the message passed to either constructor never shows
        /// through Message.
        /// </summary>
        public override string Message
        {
            get
            {
                return "Correspondent Not Responsive";
            }
        }
    }
}
