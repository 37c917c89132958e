/*
 * Reads a stored signature-settings item from a mailbox over EWS and turns its XML into a
 * signatures response, with one audited block per attempt. The steps recorded by the mailbox
 * reader are echoed into that block before the result is checked. Failures that are not web errors
 * are logged and end with a null return. Web failures may recurse with a new address and the
 * advanced retry count.
 */
using System;
using System.Collections.Generic;
using Evtalor.Common;
using Evtalor.EmailSignatureManager.Shared;
using Evtalor.EmailSignatureManager.Shared.ClientServer;
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using Evtalor.EmailSignatureManager.Shared.Operations;
using Evtalor.ExchangeWebServices;
using Evtalor.ExchangeWebServices.Exceptions;
using Evtalor.RuntimeSupport;

namespace Independentsoft.Exchange
{
    public static partial class ServiceExtensions
    {
        /// <summary>
        /// Reads the signature settings written for the user (identifier from the UPN) from the mailbox. Missing settings
        /// give the default response that removes the installed signatures, flagged as missing from the mailbox. A web
        /// error may retry against another SMTP address, as the submit log writer does.
        /// </summary>
        private static GetSignaturesResponse ReadSignatureResponseFromMailbox(this Service service, string emailAddress, string userPrincipalName, int retryCount)
        {
            Guard.NotNull(nameof(service), service);
            Guard.NotNullEmptyOrWhitespace(nameof(emailAddress), emailAddress);

            GetSignaturesResponse result = null;

            var operation = new SignSharedOperation("ServiceExtensions.ReadSignatureResponseFromMailbox");
            using (var parent = new AuditedBlock(operation))
            {
                try
                {
                    Mailbox mailbox = new Mailbox(emailAddress);
                    string identifier = SignRuntime.BuildIdentifierIfDefined(userPrincipalName);
                    // Filled by the reader with the steps it took; they reach the audit log only
                    // when the read returns rather than throws.
                    var stepsTaken = new List<string>();

                    ReadXmlFromMailboxResult read = mailbox.ReadXmlFromMailbox(service, SignRuntime.Constants.MAILBOX_SIGNATURE_SETTINGS_IDENTIFIER,
                        identifier, stepsTaken, retryCount);

                    foreach (string step in stepsTaken)
                        parent.WriteLine("  {0}", step);

                    // This exception lands in the general catch below, so it is logged, and the
                    // method returns null unless it counts as a web error with a retry address.
                    if (read.Result != EWSOperationResult.Success)
                        throw new InvalidOperationException("Failed to read the signature settings from mailbox '" + emailAddress + "'");

                    // The identifier the read resolved, which may differ from the one requested,
                    // is what Deserialise receives.
                    result = string.IsNullOrWhiteSpace(read.Xml)
                        ? GetSignaturesResponse.BuildRemoveInstalledSignatures(true)
                        : GetSignaturesResponse.Deserialise(read.Xml, read.ResolvedIdentifier, true);
                }
                catch (ExchangeWebServicesAccessDeniedException)
                {
                    // Access-denied and response errors skip logging and retry and reach the
                    // caller unchanged.
                    throw;
                }
                catch (ExchangeWebServicesResponseException)
                {
                    throw;
                }
                catch (Exception exception)
                {
                    string retrySmtpAddress = null;

                    ApplicationLog.WriteFrameworkException(exception, operation);

                    WebExceptionWrapper webEx1 = WebExceptionWrapper.FromException(exception);
                    if (webEx1 != null)
                    {
                        webEx1.WriteExtendedDetails(false);
                        // Can throw access denied from inside this catch, which ends the retry
                        // chain.
                        webEx1.CheckAndThrowAccessDeniedException(service);

                        // May advance retryCount by reference, and the recursive call receives
                        // that new count.
                        retrySmtpAddress = webEx1.TestForRetryClientSide(emailAddress, ref retryCount);
                    }

                    if (!string.IsNullOrWhiteSpace(retrySmtpAddress))
                    {
                        result = ReadSignatureResponseFromMailbox(service, retrySmtpAddress, userPrincipalName, retryCount);
                    }
                }
            }

            // Null when a non-web error occurred or no retry address was offered.
            return result;
        }
    }
}
