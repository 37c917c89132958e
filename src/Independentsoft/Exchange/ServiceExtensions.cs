using Independentsoft.Exchange;
using Serilog;
using Evtalor.Common;
using Evtalor.EmailSignatureManager.Shared.ClientServer;
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using Evtalor.EmailSignatureManager.Shared.Operations;
using Evtalor.ExchangeWebServices;
using Evtalor.ExchangeWebServices.Exceptions;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.Enumerations;
using System;
using System.Linq;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// A class containing extension methods used to implement the shared features of the EWS client for 
    /// Exchange Server and Exchange Online.
    /// </summary>
    public static partial class ServiceExtensions
    {
		#region Methods

	    /// <summary>
        /// Reads the original request from a selected mailbox.
        /// </summary>
        /// <param name="service">The service.</param>
        /// <param name="emailAddress">The email address.</param>
        /// <param name="userPrincipalName">Name of the user principal.</param>
        public static GetSignaturesResponse ReadSignatureResponseFromMailbox(this Service service, string emailAddress, string userPrincipalName)
        {
            // Starts with a retry count of zero, so this is treated as a first attempt.
            return ReadSignatureResponseFromMailbox(service, emailAddress, userPrincipalName, 0);
        }
	
		/// <summary>
	    /// Writes a submit log request to the selected mailbox.
        /// </summary>
        /// <param name="service">The service.</param>
        /// <param name="emailAddress">The email address.</param>
        /// <param name="request">The request.</param>
        public static bool WriteSubmitLogRequestToMailbox(this Service service, string emailAddress, SubmitDeploymentLogRequest request)
        {
            // Starts with a retry count of zero; the private overload only passes a retry flag to
            // the mailbox calls once the count is non-zero.
            return WriteSubmitLogRequestToMailbox(service, emailAddress, request, 0);
        }

        /// <summary>
        /// Writes a submit log request to the selected mailbox.
        /// </summary>
        /// <param name="service">The service.</param>
        /// <param name="emailAddress">The email address.</param>
        /// <param name="request">The request.</param>
        /// <param name="retryCount">The retry count.</param>
        private static bool WriteSubmitLogRequestToMailbox(
            this Service service,
            string emailAddress,
            SubmitDeploymentLogRequest request,
            int retryCount)
        {
            Guard.NotNull(nameof(service), service);
            Guard.NotNullEmptyOrWhitespace(nameof(emailAddress), emailAddress);
            Guard.NotNull(nameof(request), request);
            
            // Stays false unless both the remove and the write succeed, or a retry returns true.
            bool result = false;

            //
            // Added exception handling instrumentation
            //
            var operation = new SignSharedOperation("ServiceExtensions.WriteSubmitLogRequestToMailbox");
            using (var parent = new AuditedBlock(operation))
            {
                try
                {
                    Mailbox mailbox = new Mailbox(emailAddress);

                    // Log requests for the settings identifier are stored under the log
                    // identifier, so settings items in the same mailbox are not overwritten or
                    // removed. The match is case-sensitive.
                    string identifier = request.Identifier;
                    if (string.Equals(
                        identifier,
                        "EmailSignatureManager.Signatures.Settings",
                        StringComparison.Ordinal))
                    {
                        identifier = "EmailSignatureManager.Signatures.Log";
                    }

                    // The first call passes false and recursive retries pass true, but only if the
                    // retry helper has changed the count from zero.
                    bool retry = retryCount != 0;

                    // Hidden items with this identifier are cleared before the write so that only
                    // one log item remains. A failed clear still allows the write, but the method
                    // then returns false.
                    EWSOperationResult removeResult = Independentsoft.Exchange.MailboxExtensions.RemoveHiddenItemsFromMailbox(
                        mailbox,
                        service,
                        "EmailSignatureManager.Signatures.Log",
                        identifier,
                        false,
                        parent,
                        null,
                        retry);

                    string contents = request.Serialise();
                    EWSOperationResult writeResult = Independentsoft.Exchange.MailboxExtensions.WriteXmlToMailbox(
                        mailbox,
                        service,
                        "EmailSignatureManager.Signatures.Log",
                        identifier,
                        contents,
                        parent,
                        null,
                        retry);

                    // Both steps must report Success; a write after a failed clear still counts as
                    // failure.
                    result = (removeResult == EWSOperationResult.Success && writeResult == EWSOperationResult.Success);
                }
                catch (ExchangeWebServicesAccessDeniedException)
                {
                    // Access denied and response exceptions go back to the caller unlogged and
                    // without a retry.
                    throw;
                }
                catch (ExchangeWebServicesResponseException)
                {
                    throw;
                }
                catch (Exception exception)
                {
                    // Stays null when the exception is not web related, so the method returns
                    // false with no retry.
                    string retrySmtpAddress = null;

                    // 
                    // Log to application log
                    // 
                    ApplicationLog.WriteFrameworkException(exception, operation);

                    // 
                    // Increase the retry count if applicable
                    // 
                    WebExceptionWrapper webEx1 = WebExceptionWrapper.FromException(exception);
                    if (webEx1 != null)
                    {
                        webEx1.WriteExtendedDetails(false);
                        // This can throw an access denied exception from inside the catch block,
                        // which ends the retry chain.
                        webEx1.CheckAndThrowAccessDeniedException(service);

                        // Gives a different SMTP address to try, or nothing. It may advance
                        // retryCount by reference, and that value is passed to the recursive call.
                        retrySmtpAddress = webEx1.TestForRetryClientSide(emailAddress, ref retryCount);
                    }

                    // 
                    // Only retry if a new smtp address is available to retry...
                    // 
                    if (!string.IsNullOrWhiteSpace(retrySmtpAddress))
                    {
                        // The same request is retried against the other address, and its result
                        // replaces this one. The retry helper decides when the recursion stops.
                        result = WriteSubmitLogRequestToMailbox(
                            service,
                            retrySmtpAddress,
                            request,
                            retryCount);
                    }
                }
            }

            return result;
        }

        #endregion
    }
}
