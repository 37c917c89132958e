/*
 * Exception types that carry a message and, for some, details a catcher can read: error texts and
 * a count from an image copy result, a reason for a custom data load failure, or an install
 * failure's log flag and the steps it took.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using NodaTime;
using SmartAssembly.Attributes;

namespace Evtalor.EmailSignatureManager.Shared.Exceptions
{
	[DoNotObfuscateType]
	public class CopyImagesLocalFailedException : Exception
	{
		internal CopyImagesLocalFailedException( string msg, CopyImagesEngine.ProcessResult result ) : base( msg )
		{
			// With no error list, Errors stays null and the count falls back to the result's
			// FailureCount, so callers should rely on ErrorCount rather than counting Errors.
			if ( result.Errors != null )
			{
				Errors = result.Errors;
				ErrorCount = Errors.Count();
			}
			else
			{
				ErrorCount = result.FailureCount;
			}
		}

		public IEnumerable<string> Errors { get; }

		public int ErrorCount { get; }
	}

	[DoNotObfuscateType]
	public class CustomDataLoadException : Exception
	{
		internal CustomDataLoadException( Enumerations.CustomDataLoadExceptionReason reason, string msg ) : base( msg )
		{
			Reason = reason;
		}

		public Enumerations.CustomDataLoadExceptionReason Reason { get; private set; }
	}
	
	[DoNotObfuscateType]
	public class FailedToUpdateSchemaException : Exception
	{
		internal FailedToUpdateSchemaException( string message ) : base(message)
		{
		}
	}

	[DoNotObfuscateType]
	public class InstallTemplateException : Exception
	{
		internal InstallTemplateException( string message ) : base( message )
		{
			WriteToApplicationLog = true;
		}

		internal InstallTemplateException( string message, bool writeToApplicationLog ) : base( message )
		{
			WriteToApplicationLog = writeToApplicationLog;
		}

		/// <summary>
		/// This overload leaves WriteToApplicationLog false, unlike the message-only one, and it is
		/// the only one that sets StepsTaken; the collection wraps the given list rather than
		/// copying it.
		/// </summary>
		internal InstallTemplateException( string message, IList<string> stepsTaken ) : base( message )
		{
			StepsTaken = new ReadOnlyCollection<string>(stepsTaken);
		}

		public bool WriteToApplicationLog { get; private set; }

		public ReadOnlyCollection<string> StepsTaken { get; private set; }
	}  

	[DoNotObfuscateType]
	public class IncompatibleXmlException : Exception
	{
		internal IncompatibleXmlException(string message) : base( message )
		{
		}
	}
}
