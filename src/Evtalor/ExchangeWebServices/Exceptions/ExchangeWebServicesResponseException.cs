using System;
using Rebex;
using SmartAssembly.Attributes;
using Independentsoft.Exchange;

namespace Evtalor.ExchangeWebServices.Exceptions
{
    /// <summary>
    /// Denotes an exception thrown as a result of an EWS call
    /// </summary>
    [DoNotObfuscateType]
    public class ExchangeWebServicesResponseException : Exception
    {
        /// <summary>
        /// Office 365 detection runs only when a service is given. Without one the flag stays
        /// false, so a missing service looks the same as an on-premises server.
        /// </summary>
        internal ExchangeWebServicesResponseException(string message, Service service = null, Response response = null,
            Exception innerException = null) : base(message, innerException)
        {
            if (service != null)
            {
                IsOffice365Service = Office365Settings.IsOffice365URL(service.Url, false);
            }
            else
            {
                IsOffice365Service = false;
            }

            // Response may be null, for example when the failure happened before any EWS response
            // arrived.
            Response = response;
        }

        /// <summary>
        /// Gets whether the remote server target is Office 365 or on-premise
        /// </summary>
        public bool IsOffice365Service { get; }

        /// <summary>
        /// Gets the raw EWS response returned from the remote server, if any
        /// </summary>
        public Response Response { get; }
    }
}
