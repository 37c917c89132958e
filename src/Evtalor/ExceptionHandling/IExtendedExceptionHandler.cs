/*
 * Defines a hook that receives reported exceptions and exposes application and operating-system
 * details, which ToList gathers into one list.
 */
using System;
using System.Collections.Generic;

namespace Evtalor.ExceptionHandling
{
    public interface IExtendedExceptionHandler
	{
		void Report(Exception ex, IHandlingOperation operation);

		IExtendedExceptionDetails ApplicationDetails { get; }
		IExtendedExceptionDetails OperatingSystemDetails { get; }
	}

    internal static class IExtendedExceptionHandlerExtensions
    {
	    public static IList<IExtendedExceptionDetails> ToList(this IExtendedExceptionHandler handler)
	    {
		    var list = new List<IExtendedExceptionDetails>();

		    // A null handler yields an empty list, so callers need no null check of their own.
		    if (handler != null)
		    {
			    // Null details are skipped, so the list holds zero, one or two entries.
			    if (handler.ApplicationDetails != null)
			    {
				    list.Add(handler.ApplicationDetails);
			    }

			    if (handler.OperatingSystemDetails != null)
			    {
				    list.Add(handler.OperatingSystemDetails);
			    }
		    }
		    return list;
	    }
    }
}
