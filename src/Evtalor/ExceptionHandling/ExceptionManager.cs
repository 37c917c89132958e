using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

namespace Evtalor.ExceptionHandling
{
    public class ExceptionManager
    {
        private readonly List<IExtendedExceptionDetails> _extendedDetails = new List<IExtendedExceptionDetails>();
        
        public Exception Exception { get; private set; }
        public IHandlingOperation Operation { get; private set; }

        private static readonly List<ExceptionManagerEventHandler> Handlers = new List<ExceptionManagerEventHandler>();
        internal static IExtendedExceptionHandler ExtendedHandler = null;

        private static event ExceptionManagerEventHandler ExceptionThrown;

        private ExceptionManager(Exception ex, IHandlingOperation operation)
        {
            Exception = ex;
            Operation = operation;
            // ToList returns an empty list when no extended handler is registered, so construction
            // never needs a handler.
            var extendedDetails = ExtendedHandler.ToList();
            if (!extendedDetails.IsNullOrEmpty())
            {
                _extendedDetails.AddRange(extendedDetails);
            }
        }

		public static void HandleFrameworkException(Exception ex)
		{
			HandleFrameworkException(ex, null);
		}

		public static void HandleFrameworkException(Exception ex, IHandlingOperation operation)
		{
			// An UnhandledException is what OnExceptionThrown throws, so passing it back in would
			// wrap and raise it again; it is returned untouched to stop that cycle.
			if (ex is UnhandledException)
			{
				//don't handle :) 
				return;
			}
			// Reporting happens before listeners run, so the extended handler sees every exception
			// even if a listener later throws.
			if (ExtendedHandler != null)
			{
				ExtendedHandler.Report(ex, operation);
			}
			// If no listener sets Handled, this call ends by throwing UnhandledException, so
			// callers must expect the original exception to come back wrapped.
			OnExceptionThrown(new ExceptionManagerEventArgs(Build(ex, operation)));
		}

        public void AddExtendedDetails(IExtendedExceptionDetails details, bool checkForObjectWithSameType = false)
        {
            if (details == null)
	        {
		        return;
	        }
	        // Contains uses the details type's own equality, so an equal but distinct object is
	        // also skipped.
	        if (_extendedDetails.Contains(details))
	        {
		        return;
	        }
	        // With type checking on, only the first existing entry of the exact same runtime type
	        // is replaced; subclasses do not count as the same type.
	        if (checkForObjectWithSameType)
	        {
		        var detailsType = details.GetType();
		        var toRemove = _extendedDetails.FirstOrDefault(c => c.GetType().Equals(detailsType));
		        if (toRemove != null)
		        {
			        _extendedDetails.Remove(toRemove);
		        }
	        }
	        _extendedDetails.Add(details);
        }

        /// <summary>
        /// A null sequence throws when enumerated; null items inside it are skipped by the
        /// single-item overload.
        /// </summary>
        public void AddExtendedDetails(IEnumerable<IExtendedExceptionDetails> details, bool checkForObjectWithSameType = false)
        {
            foreach (var detail in details)
            {
                AddExtendedDetails(detail, checkForObjectWithSameType);
            }
        }
		
        /// <summary>
        ///     Subscribes to the <see cref="ExceptionManager.ExceptionThrown" /> event.  It also adds the handler to the list of
        ///     registered handlers.  See the documentation for the <see cref="ExceptionManager.IsHandlerRegistered" /> method for
        ///     detailed information on why this is necessary.  Registering the handler using this method is the preferred way over
        ///     directly subscribing/unsubscribing to the event.
        /// </summary>
        /// <param name="handler">The event handler that should be registered. Cannot be a <c>null</c> reference.</param>
        /// <param name="extendedDetails">
        ///     The optional <see cref="IExtendedExceptionHandler" /> details that should be captured for the
        ///     operation that threw the exception.
        /// </param>
        public static void RegisterExceptionThrownHandler(ExceptionManagerEventHandler handler, IExtendedExceptionHandler extendedDetails)
        {
	        // Registering the same handler twice subscribes it twice and adds it twice to
	        // Handlers, so it also runs twice per exception.
	        ExceptionThrown += handler;
	        Handlers.Add(handler);
	        // Each registration replaces the extended handler, including with null, so the last
	        // caller's value wins for all handlers.
	        ExtendedHandler = extendedDetails;
        }

        /// <summary>
        ///     Subscribes to the <see cref="ExceptionManager.ExceptionThrown" /> event, leaving any registered
        ///     <see cref="IExtendedExceptionHandler" /> unchanged.
        /// </summary>
        public static void RegisterExceptionThrownHandler(ExceptionManagerEventHandler handler)
        {
	        ExceptionThrown += handler;
	        Handlers.Add(handler);
        }

        /// <summary>
        ///     Describes the exception: the operation's name, the exception (with inner exceptions and stack trace), the
        ///     operation's stack trace and, if requested, the extended details.
        /// </summary>
        public string BuildDescription(bool includeExtendedDetails)
        {
	        var sb = new StringBuilder();
	        if (!string.IsNullOrWhiteSpace(Operation?.Name))
	        {
		        sb.AppendLine("Operation: " + Operation.Name);
	        }
	        Exception?.WriteTo(sb);
	        if (!string.IsNullOrWhiteSpace(Operation?.StackTrace))
	        {
		        sb.AppendLine();
		        sb.AppendLine("Stack Trace:");
		        sb.AppendLine(Operation.StackTrace);
	        }
	        if (includeExtendedDetails)
	        {
		        foreach (var details in _extendedDetails)
		        {
			        sb.AppendLine();
			        details.AddToStringBuilder(sb);
		        }
	        }
	        return sb.ToString();
        }

        /// <summary>
        ///     Unsubscribes to the <see cref="ExceptionManager.ExceptionThrown" /> event.  This method also removes the registered
        ///     handler from the list of registered handlers.
        /// </summary>
        /// <param name="handler">The event handler that should be unregistered. Cannot be a <c>null</c> reference.</param>
        /// <remarks>
        ///     <para>
        ///         It is recommended that the <c>UnregisterExceptionThrownHandler</c> method be used instead of
        ///         directly unsubscribing to the <see cref="ExceptionManager.ExceptionThrown" /> event because it will safely ignore
        ///         handlers that have not been registered.
        ///     </para>
        /// </remarks>
        public static void UnregisterExceptionThrownHandler(ExceptionManagerEventHandler handler)
        {
            if (IsHandlerRegistered(handler))
            {
                // Only one matching subscription and one list entry are removed, so a handler
                // registered twice must be unregistered twice.
                ExceptionThrown -= handler;
                Handlers.Remove(handler);
            }
        }

        /// <summary>
        ///     Determines if the specified <paramref name="handler" /> is registered in the list of registered handlers.  This
        ///     method can be used in scenarios where handlers need to be registered more than once.
        /// </summary>
        /// <param name="handler">The event handler to check.</param>
        /// <returns><c>true</c> if the handler has been registered; otherwise, <c>false</c>.</returns>
        /// <remarks>
        ///     This method is here assist with the unsubscribing and subscribing to the
        ///     <see cref="ExceptionManager.ExceptionThrown" /> event.
        /// </remarks>
        public static bool IsHandlerRegistered(ExceptionManagerEventHandler handler)
        {
            return handler != null && Handlers.Contains(handler);
        }

        /// <summary>
        ///     Gets the total number of exception-thrown handlers that have been registered using the
        ///     <see cref="ExceptionManager.RegisterExceptionThrownHandler" /> method.
        /// </summary>
        /// <returns>The total number of registered handlers.</returns>
        public static int GetRegisteredHandlerCount()
        {
            return GetRegisteredHandlerCount(null);
        }

        /// <summary>
        ///     Gets the total number of exception-thrown handlers that have been registered using the
        ///     <see cref="ExceptionManager.RegisterExceptionThrownHandler" /> method and excludes the specified handler.
        /// </summary>
        /// <param name="handlerToExclude">The event delegate that should not be included in the returned count.</param>
        /// <returns>The total number of registered handlers excluding the specified <paramref name="handlerToExclude" />.</returns>
        public static int GetRegisteredHandlerCount(ExceptionManagerEventHandler handlerToExclude)
        {
            var count = Handlers.Count;
            // Only one is subtracted even if the handler was registered more than once.
            if (IsHandlerRegistered(handlerToExclude))
            {
                count--;
            }
            return count;
        }

        private static void OnExceptionThrown(ExceptionManagerEventArgs e)
		{
			try
			{
				// Listeners run in subscription order; an exception in one stops the rest from
				// running for this event.
				ExceptionThrown?.Invoke(null, e);
			}
			catch (Exception handlerExceptionWithNoManager)
			{
				// let's clean this up and not get stuck in a rethrow loop

				var sb = new StringBuilder();
				sb.AppendLine("The following exception was thrown by the handler for the ExceptionManager.ExceptionThrown event:");
				sb.Append(handlerExceptionWithNoManager.GetType().FullName);
				sb.Append(": ");
				sb.AppendLine(handlerExceptionWithNoManager.Message);
				sb.AppendLine(handlerExceptionWithNoManager.StackTrace);

				var header = "######################## Exception Handler Error ########################";
				var msg = sb.ToString();
				var footer = new string('#', header.Length);
				Trace.WriteLine(header);
				Trace.WriteLine(msg);
				Trace.WriteLine(footer);

				//no matter what we must not rethrow the unhandled exception because this will cause an infinite loop
				e.Handled = true;
			}
			
			//Exception Handler did not acknowledge as handled. 
			//Handle it via standard procedure 
			if (!e.Handled && e.Manager != null)
			{
				// The thrown exception keeps the original as InnerException, which lets
				// HandleFrameworkException recognise and ignore it.
				throw new UnhandledException(e.Manager);
			}
		}

		/// <summary>
		/// Builds a new <see cref="ExceptionManager"/> instance for use in event handling and reporting.
		/// This method does not include an Operation Name.
		/// See <see cref="Build(Exception,IHandlingOperation)"/> for Extended Exception Handling
		/// </summary>
		/// <param name="ex">The exception to add to the report</param>
		/// <returns>a new ExceptionManager object</returns>
		public static ExceptionManager Build(Exception ex)
		{
			return Build(ex, null);
		}

		/// <summary>
		/// Builds a new <see cref="ExceptionManager"/> instance for use in event handling and reporting.
		/// This method adds the specified exception to the report and if a callback exists to build Extended Details on the exception
		/// it will be added as well. If no callback found, the report is still built.
		/// </summary>
		/// <param name="ex">The exception to add to the report</param>
		/// <param name="operation">An object that implements the <see cref="IHandlingOperation"/> interface indicating the action being taken by the user</param>
		/// <returns>a new ExceptionManager object</returns>
		public static ExceptionManager Build(Exception ex, IHandlingOperation operation)
		{
			// Each call builds a new manager, taking a fresh snapshot of the current extended
			// handler's details.
			return new ExceptionManager(ex, operation);
		}
    }
}
