/*
 * Wraps an unhandled exception under a fixed message, keeping the original as the inner exception.
 */
using System;

namespace Evtalor.ExceptionHandling
{
    public class UnhandledException : Exception
	{
		internal UnhandledException(ExceptionManager manager)
			: this(manager.Exception)
		{ }

		internal UnhandledException(Exception unhandled)
			: base("An unhandled application exception has occurred", unhandled)
		{ }
	}
}
