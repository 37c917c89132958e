/*
 * Carries the details of an autodiscover service error to the calling code as an exception. It is
 * built either from a parsed Error, copying its time, id, code, message and debug data, or from a
 * code and message given directly. In the second case Time keeps its default value and Id stays
 * null. Message and ToString return the stored message rather than the base exception's text.
 */
using System;

namespace Independentsoft.Exchange.Autodiscover
{
    /// <summary>
    /// The exception that is thrown when autodiscover web service error occurs.
    /// </summary>
    public class AutodiscoverException : Exception
    {
        private DateTime time;
        private string id;
        private string code;
        private string message;
        private string debugData;

        /// <summary>
        /// Private, so every instance must come from one of the internal constructors that fill in
        /// the error details.
        /// </summary>
        private AutodiscoverException() { }

        internal AutodiscoverException(Error error)
        {
            this.time = error.Time;
            this.id = error.Id;
            this.code = error.Code;
            this.message = error.Message;
            this.debugData = error.DebugData;
        }

        /// <summary>
        /// The enum code is turned into its string form by EnumUtil.ParseErrorCode, so Code is
        /// always a string whichever constructor is used.
        /// </summary>
        internal AutodiscoverException(ErrorCode code, string message)
        {
            this.code = EnumUtil.ParseErrorCode(code);
            this.message = message;
        }

        internal AutodiscoverException(string code, string message, string debugData)
        {
            this.code = code;
            this.message = message;
            this.debugData = debugData;
        }

        /// <summary>
        /// Returns only the message when there is one, without the type name or stack trace that
        /// the base ToString adds.
        /// </summary>
        public override string ToString()
        {
            if (message != null)
            {
                return message;
            }
            else
            {
                return base.ToString();
            }
        }

        /// <summary>
        /// Represents the time that the Autodiscover service encountered the error.
        /// </summary>
        public DateTime Time
        {
            get
            {
                // Set only by the constructor that takes an Error; otherwise it is
                // default(DateTime).
                return time;
            }
        }

        /// <summary>
        /// Is represented as a globally unique identifier (GUID) and is used by other providers to locate the failure point within the Autodiscover service for troubleshooting.
        /// </summary>
        public string Id
        {
            get
            {
                return id;
            }
        }

        /// <summary>
        /// Error code that was returned.
        /// </summary>
        public string Code
        {
            get
            {
                return code;
            }
        }

        /// <summary>
        /// Human-readable error message that is used to report information about error condition.
        /// </summary>
        public override string Message
        {
            get
            {
                return message;
            }
        }

        /// <summary>
        /// Debug information that is used by Autodiscover clients.
        /// </summary>
        public string DebugData
        {
            get
            {
                return debugData;
            }
        }
    }
}
