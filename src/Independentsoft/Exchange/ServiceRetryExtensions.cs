/*
 * Wraps EWS calls with a retry on service request failures. The caught exception is turned into a
 * WebExceptionWrapper, which decides whether to retry and updates the retry count by reference. On
 * a retry the operation is called again with the new count. Otherwise the failure is rethrown as
 * an ExchangeWebServicesServiceRequestException that carries the wrapper.
 */
using System;
using Evtalor.ExchangeWebServices;
using Evtalor.ExchangeWebServices.Exceptions;

namespace Independentsoft.Exchange
{
    public static class ServiceRetryExtensions
    {
        /// <summary>
        /// The retryable method receives the updated count so that its own catch block can pass it
        /// back here, keeping the count growing across attempts.
        /// </summary>
        static public TReturnType RetryOrThrow<TReturnType>(this Service service, ServiceRequestException ex, Func<int, TReturnType> retryableMethod, string description, int retryCount)
        {
            WebExceptionWrapper wrapper = WebExceptionWrapper.FromException(ex);

            if (wrapper != null && wrapper.TestForRetryServerSide(service, ref retryCount))
            {
                return retryableMethod(retryCount);
            }
            else
            {
                // Fatal error...

                throw new ExchangeWebServicesServiceRequestException("Failed to " + description + " via Exchange Web Services: " + ex.Message, ex, wrapper);
            }
        }

        /// <summary>
        /// The public entry point starts the retry count at zero.
        /// </summary>
        static internal ConvertIdResponse ConvertIdWithRetry(this Service service, SourceId sourceId, IdFormat format)
        {
            return ConvertIdWithRetry(service, sourceId, format, 0);
        }

        /// <summary>
        /// Recurses once per retry. The limit is decided by TestForRetryServerSide, which receives
        /// the count by reference and updates it before the next call.
        /// </summary>
        static private ConvertIdResponse ConvertIdWithRetry(this Service service, SourceId sourceId, IdFormat format, int retryCount)
        {
            try
            {
                return service.ConvertId(sourceId, format);
            }
            catch (ServiceRequestException ex)
            {
                WebExceptionWrapper wrapper = WebExceptionWrapper.FromException(ex);

                if (wrapper != null && wrapper.TestForRetryServerSide(service, ref retryCount))
                {
                    return ConvertIdWithRetry(service, sourceId, format, retryCount);
                }
                else
                {
                    // Fatal error...

                    throw new ExchangeWebServicesServiceRequestException("Failed to convert the ID using Exchange Web Services: " + ex.Message, ex, wrapper);
                }
            }
        }
    }
}
