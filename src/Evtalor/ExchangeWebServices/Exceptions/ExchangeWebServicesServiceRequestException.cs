using System;
using Independentsoft.Exchange;
using SmartAssembly.Attributes;

namespace Evtalor.ExchangeWebServices.Exceptions
{
    /// <summary>
    /// Represents a web layer-level exception thrown by EWS servers
    /// </summary>
    [DoNotObfuscateType]
    public class ExchangeWebServicesServiceRequestException : Exception
    {
        /// <summary>
        /// Creates a new ExchangeWebServicesServiceRequestException
        /// </summary>
        /// <param name="message">The exception message</param>
        /// <param name="ex">The ServiceRequestException being wrapped</param>
        /// <param name="wrapper">A WebExceptionWrapper object containing further information on why the request failed</param>
        public ExchangeWebServicesServiceRequestException(string message, ServiceRequestException ex, WebExceptionWrapper wrapper)
            : base(message, ex)
        {
            // The wrapped ServiceRequestException becomes InnerException, and the wrapper carries
            // the extra web-level detail next to it.
            Wrapper = wrapper;
        }

        /// <summary>
        /// WebExceptionWrapper object containing further information on why the request failed
        /// </summary>
        public WebExceptionWrapper Wrapper { get; private set; }
    }
}
