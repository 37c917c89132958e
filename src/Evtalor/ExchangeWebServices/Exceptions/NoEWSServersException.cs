using System;
using System.Collections.Generic;
using SmartAssembly.Attributes;

namespace Evtalor.ExchangeWebServices.Exceptions
{
    /// <summary>
    /// Thrown when the system could not find any available EWS servers to perform an operation
    /// </summary>
    [DoNotObfuscateType]
    public class NoEWSServersException : Exception
    {
        /// <summary>
        /// StepsTaken starts null and is filled in only when a server collection is supplied.
        /// </summary>
        private NoEWSServersException(IEWSObject obj, string message) : base(message)
        {
            Object = obj;
            StepsTaken = null;
        }

        /// <summary>
        /// obj must not be null, because DisplayName is read while the message is built.
        /// </summary>
        internal NoEWSServersException(IEWSObject obj, EWSServerCollection servers) : this(obj, $"No available EWS servers for '{obj.DisplayName}'")
        {
            if (servers != null)
            {
                // When servers is null, StepsTaken stays null rather than empty, so callers need a
                // null check.
                StepsTaken = servers.GetStepsTaken();
            }
        }
        
        /// <summary>
        /// Gets the object enumeration or access was tried against
        /// </summary>
        public IEWSObject Object { get; }

        /// <summary>
        /// Gets any diagnostic information about what was tried against the server (such as calls to Autodiscover), if any were performed
        /// </summary>
        public IReadOnlyCollection<string> StepsTaken { get; }
    }
}
