/*
 * Wraps an exception that nothing handled as InnerException under a fixed message; the manager
 * overload takes ExceptionManager.Exception first.
 */
namespace Evtalor.RuntimeSupport.Exceptions
{
    using System;

    public class UnhandledException : Exception
    {
        internal UnhandledException(ExceptionManager manager) : this(manager.Exception)
        {
        }

        internal UnhandledException(Exception unhandled) : base("An unhandled application exception has occurred", unhandled)
        {
        }
    }
}
