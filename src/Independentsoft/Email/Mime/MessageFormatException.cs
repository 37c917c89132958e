using System;

namespace Independentsoft.Email.Mime
{
	/// <summary>
	/// The exception that is thrown when the format of message is invalid
	/// </summary>
	public class MessageFormatException : Exception
	{
		/// <summary>
		/// Constructs an instance of MessageFormatException
		/// </summary>
		public MessageFormatException() : base()
		{
		}

		/// <summary>
		/// Constructs an instance of MessageFormatException
		/// </summary>
		/// <param name="message">The error message that explains the reason for the exception</param>
		public MessageFormatException(string message) : base(message)
		{
		}

        /// <summary>
        /// Constructs an instance of MessageFormatException
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception</param>
        /// <param name="innerException">The exception that is the cause of the current exception. If the innerException parameter is not a null reference, the current exception is 
        /// raised in a catch block that handles the inner exception.</param>
        public MessageFormatException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
