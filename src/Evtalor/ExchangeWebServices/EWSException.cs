/*
 * A distinct exception type lets callers catch these failures separately from other errors.
 */
using System;

namespace Evtalor.ExchangeWebServices
{
    public class EWSException : Exception
    {
        internal EWSException(string message) : base(message) { }
        /// <summary>
        /// The base class exposes innerException as InnerException, keeping the original failure's
        /// stack trace.
        /// </summary>
        internal EWSException(string message, Exception innerException) : base(message, innerException) { }
    }
}
