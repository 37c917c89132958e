/*
 * Wraps the library's get and set out-of-office calls with server-side retry. Each public method
 * starts a private overload at retry count zero. On a ServiceRequestException that overload asks
 * the exception wrapper whether to retry, and if so calls itself with the updated count. Otherwise
 * it throws a wrapped exception, and other exception types pass through untouched.
 */
using Independentsoft.Exchange;

using static Evtalor.ExchangeWebServices.EWSUtilities;
using Evtalor.ExchangeWebServices.Exceptions;

namespace Evtalor.ExchangeWebServices.OutOfOffice
{
	public static class ServiceRetryExtensions
	{
		public static OutOfOfficeResponse GetOutOfOfficeWithRetry(this Service service, string emailAddress)
		{
			return service.GetOutOfOfficeWithRetry(emailAddress, 0);
		}

		private static OutOfOfficeResponse GetOutOfOfficeWithRetry(this Service service, string emailAddress, int retryCount)
		{
			try
			{
				return service.GetOutOfOffice(emailAddress);
			}
			catch (ServiceRequestException ex)
			{
				WebExceptionWrapper exWrapper = WebExceptionWrapper.FromException(ex);

				// TestForRetryServerSide receives retryCount by reference, so the count it leaves
				// is what the next attempt starts from; a null wrapper means no retry.
				if (exWrapper != null && exWrapper.TestForRetryServerSide(service, ref retryCount))
				{
					return service.GetOutOfOfficeWithRetry(emailAddress, retryCount);
				}
				else
				{
					// The original exception and its wrapper travel along as inner data, and the
					// library message is appended to the fixed prefix.
					throw new ExchangeWebServicesServiceRequestException("Failed to read the out-of-office settings via Exchange Web Services: " + ex.Message, ex, exWrapper);
				}
			}
		}

		public static Response SetOutOfOfficeWithRetry(this Service service, string emailAddress, Independentsoft.Exchange.OutOfOffice settings)
		{
			return service.SetOutOfOfficeWithRetry(emailAddress, settings, 0);
		}

		private static Response SetOutOfOfficeWithRetry(this Service service, string emailAddress, Independentsoft.Exchange.OutOfOffice settings, int retryCount)
		{
			try
			{
				// The library takes the settings before the address, the reverse of this method's
				// parameter order.
				return service.SetOutOfOffice(settings, emailAddress);
			}
			catch (ServiceRequestException ex)
			{
				WebExceptionWrapper exWrapper = WebExceptionWrapper.FromException(ex);

				if (exWrapper != null && exWrapper.TestForRetryServerSide(service, ref retryCount))
				{
					return service.SetOutOfOfficeWithRetry(emailAddress, settings, retryCount);
				}
				else
				{
					throw new ExchangeWebServicesServiceRequestException("Failed to write the out-of-office settings via Exchange Web Services: " + ex.Message, ex, exWrapper);
				}
			}
		}
	}
}
