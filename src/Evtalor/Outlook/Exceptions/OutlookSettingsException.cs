/*
 * Defines the exception thrown when profile settings cannot be accessed, pairing an
 * OutlookSettingsError category with the usual message and optional inner exception. The
 * two-argument constructor forwards to the three-argument one with a null inner exception, so
 * Error is assigned in one place.
 */
using System;
using SmartAssembly.Attributes;
using Evtalor.Outlook.Enumerations;

namespace Evtalor.Outlook.Exceptions
{
	/// <summary>
	/// Represents errors that occur during Outlook profile property access.
	/// </summary>
	[DoNotObfuscateType]
	public class OutlookSettingsException : Exception
	{
		#region Properties
		/// <summary>
		/// Gets the error type.
		/// </summary>
		public OutlookSettingsError Error
		{
			get;
			// Error is assigned only in the constructor, so callers can branch on it but cannot
			// change it.
			private set;
		}
		#endregion

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the OutlookSettingsException class.
		/// </summary>
		/// <param name="error">The error specifier.</param>
		/// <param name="message">The message that describes the error.</param>
		/// <param name="innerException">The exception that is the underlying cause of the current exception, or a null reference if no inner exception is provided.</param>
		internal OutlookSettingsException(OutlookSettingsError error, string message, Exception innerException) : base(message, innerException)
		{
			Error = error;
		}

		/// <summary>
		/// Initializes a new instance of the OutlookSettingsException class.
		/// </summary>
		/// <param name="error">The error specifier.</param>
		/// <param name="message">The message that describes the error.</param>
		internal OutlookSettingsException(OutlookSettingsError error, string message) : this(error, message, null)
		{
		}
		#endregion
	}
}
