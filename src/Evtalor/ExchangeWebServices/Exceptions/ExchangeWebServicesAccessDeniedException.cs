using System;
using Rebex;
using SmartAssembly.Attributes;
using Independentsoft.Exchange;

namespace Evtalor.ExchangeWebServices.Exceptions
{
    /// <summary>
    /// Denotes an exception thrown as a result of access denied to an external web service (such as EWS or Graph) 
    /// </summary>
    [DoNotObfuscateType]
    public class ExchangeWebServicesAccessDeniedException : ExchangeWebServicesResponseException
    {
        /// <summary>
        /// Creates a new ExchangeWebServicesAccessDeniedException
        /// </summary>
        /// <param name="message">The exception message</param>
        /// <param name="service">The service used to attempt the call</param>
        /// <param name="response">The Response object returned from the Independentsoft library</param>
        /// <param name="innerException">Any inner exceptions that caused this exception</param>
        public ExchangeWebServicesAccessDeniedException(string message, Service service, Response response = null,
            Exception innerException = null) : base(message, service, response, innerException)
        {

        }
    }
}
