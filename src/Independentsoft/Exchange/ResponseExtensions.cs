/*
 * Checks Exchange Web Services responses for success and decides what happens on failure. A single
 * private routine adds a one-line summary to an optional step list. When the response failed or
 * raw data logging is on, it also writes the class, code, message and XML to an audited block.
 * Then, depending on the InvalidResponseAction, it returns false or throws. The public and
 * internal wrappers differ only in the defaults they pass and in whether they return the response,
 * a flag or nothing. A separate method sorts failed response codes into fatal and non-fatal ones
 * for the caller's per-server or per-mailbox loop.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Evtalor.Common;
using Evtalor.ExchangeWebServices.Enumerations;
using Evtalor.ExchangeWebServices.Exceptions;
using Evtalor.RuntimeSupport;

namespace Independentsoft.Exchange
{
    public static class ResponseExtensions
    {
        /// <summary>
        /// Returns true only when the class is Success and the code is NoError. A failed response
        /// under ExitNormally just returns false. Under any other action, access denied and
        /// connection failed always throw the access-denied exception, while other codes throw only
        /// for ThrowForAll and otherwise return false.
        /// </summary>
        static private bool InternalValidate(this Response response, Service service, InvalidResponseAction action, AuditedBlock auditedBlock, List<string> stepsTaken)
        {
            Guard.NotNull(response);

            bool isValid = true;

            // The step summary is added for every response, valid or not, so the list reads as a
            // trace of each call.
            if (stepsTaken != null)
            {
                string thisDescription = null;

                // ServerVersionInfo can be null, so the version fields are read only when it is
                // present.
                if (response.ServerVersionInfo != null)
                {
                    thisDescription = string.Format("Response: Class = {0}, Code = {1}, Server = v{2}.{3}, Schema = {4}", response.ResponseClass.ToEnglishName(), response.ResponseCode.ToEnglishName(), response.ServerVersionInfo.MajorVersion, response.ServerVersionInfo.MinorVersion, response.ServerVersionInfo.Version);
                }
                else
                {
                    thisDescription = string.Format("Response: Class = {0}, Code = {1} (no server information)", response.ResponseClass.ToEnglishName(), response.ResponseCode.ToEnglishName());
                }

                if (!response.Message.IsNullOrWhiteSpace())
                {
                    thisDescription += ": " + response.Message;
                }

                stepsTaken.Add(thisDescription);
            }

            // Both checks are needed, because a Success class carrying an error code still counts
            // as invalid.
            if (response.ResponseClass != ResponseClass.Success)
            {
                isValid = false;
            }
            else if (response.ResponseCode != ResponseCode.NoError)
            {
                isValid = false;
            }

            // A valid response is logged only when raw data logging is on. An invalid one is
            // always logged when an audited block is supplied.
            if (!isValid || ApplicationLog.RawDataLogging)
            {
                if (auditedBlock != null)
                {
                    // Write the response code and class

                    if (response.ServerVersionInfo != null)
                    {
                        auditedBlock.WriteLine("EWS Response: Class = {0}, Code = {1}, Server = v{2}.{3}, Schema = {4}", response.ResponseClass.ToEnglishName(), response.ResponseCode.ToEnglishName(), response.ServerVersionInfo.MajorVersion, response.ServerVersionInfo.MinorVersion, response.ServerVersionInfo.Version);
                    }
                    else
                    {
                        auditedBlock.WriteLine("EWS Response: Class = {0}, Code = {1} (no server information)", response.ResponseClass.ToEnglishName(), response.ResponseCode.ToEnglishName());
                    }

                    // Only write the message if there is one otherwise there is no 
                    // point cluttering the log

                    if (!response.Message.IsNullOrWhiteSpace())
                    {
                        auditedBlock.WriteLine("EWS Message: {0}", response.Message);
                    }

                    // The raw XML is written under the same condition as the summary lines above,
                    // so it appears for every failure that has an audited block.
                    if (!response.XmlMessage.IsNullOrWhiteSpace())
                    {
                        auditedBlock.WriteLine("XML Message: {0}", response.XmlMessage);
                    }
                }
            }

            if (!isValid && action != InvalidResponseAction.ExitNormally)
            {
                // Something didn't work

                string description = string.Format("Invalid response from Exchange Web Services; class = {0}, code = {1}, message = '{2}'", response.ResponseClass.ToEnglishName(), response.ResponseCode.ToEnglishName(), response.Message);

                // Throw an exception
                // EWS doesn't return an appropriate http status code for access denied responses :-(

                if ((response.ResponseCode == ResponseCode.ErrorAccessDenied) || (response.ResponseCode == ResponseCode.ErrorConnectionFailed))
                {
                    // Access denied and connection failed raise the dedicated exception under any
                    // action except ExitNormally, including actions that would not throw for other
                    // codes.
                    throw new ExchangeWebServicesAccessDeniedException(description, service, response);
                }
                else if (action == InvalidResponseAction.ThrowForAll)
                {
                    // Any other failure throws only for ThrowForAll; the remaining actions fall
                    // through and return false.
                    throw new ExchangeWebServicesResponseException(description, service, response);
                }
            }

            return isValid;
        }

        /// <summary>
        /// Returns the same response on success so calls can be chained. It returns null when the
        /// response is invalid and the action did not throw.
        /// </summary>
        static public TResponseType Validate<TResponseType>(this TResponseType response, Service service, InvalidResponseAction action, AuditedBlock auditedBlock, List<string> stepsTaken = null)
            where TResponseType : Response
                => InternalValidate(response, service, action, auditedBlock, stepsTaken) ? response : null;

        static public bool IsValid(this Response response, Service service, InvalidResponseAction action, AuditedBlock auditedBlock, List<string> stepsTaken = null)
            => InternalValidate(response, service, action, auditedBlock, stepsTaken);

        /// <summary>
        /// Passes no service and ExitNormally, so this overload only logs and returns the flag and
        /// never reaches the throwing branch.
        /// </summary>
        static internal bool IsValid(this Response response, AuditedBlock auditedBlock)
            => InternalValidate(response, null, InvalidResponseAction.ExitNormally, auditedBlock, null);

        /// <summary>
        /// This is the same call as the internal IsValid with the result discarded, used only to
        /// write the response to the audited block.
        /// </summary>
        static internal void Report(this Response response, AuditedBlock auditedBlock)
            => InternalValidate(response, null, InvalidResponseAction.ExitNormally, auditedBlock, null);

        /// <summary>
        /// Returns true only for store unavailable, non-existent mailbox and connection failed. A
        /// non-primary SMTP address, access denied and every other code return false. Each case
        /// writes one warning or error line, and nothing is written when the audited block is null.
        /// </summary>
        static public bool IsFatalError(this Response response, AuditedBlock auditedBlock)
        {
            Guard.NotNull(response);

            bool isFatalError = false;

            string rc = response.ResponseCode.ToEnglishName();

            if (response.ResponseCode == ResponseCode.ErrorNonPrimarySmtpAddress)
            {
                auditedBlock?.WriteLine("WARNING: The response from EWS ({0}) indicates that the specified email address is not valid for accessing the mailbox", rc);

                // This is not fatal - we move on to the next domain
                isFatalError = false;
            }
            else if (response.ResponseCode == ResponseCode.ErrorMailboxStoreUnavailable)
            {
                auditedBlock?.WriteLine("ERROR: The response from EWS ({0}) indicates that the mailbox store is not available", rc);

                isFatalError = true;
            }
            else if (response.ResponseCode == ResponseCode.ErrorNonExistentMailbox)
            {
                auditedBlock?.WriteLine("ERROR: The response from EWS ({0}) indicates that the mailbox does not exist", rc);

                isFatalError = true;
            }
            else if (response.ResponseCode == ResponseCode.ErrorConnectionFailed)
            {
                auditedBlock?.WriteLine("ERROR: The response from EWS ({0}) indicates that the mailbox exists but is not currently available", rc);

                isFatalError = true;
            }
            else if (response.ResponseCode == ResponseCode.ErrorAccessDenied)
            {
                auditedBlock?.WriteLine("ERROR: The response from EWS ({0}) indicates that the credentials are not valid for accessing this server; skipping to the next server/mailbox...", rc);

                isFatalError = false;
            }
            else
            {
                auditedBlock?.WriteLine("WARNING: The response from EWS ({0}) is not a known error code; skipping to the next server/mailbox...", rc);

                isFatalError = false;
            }

            return isFatalError;
        }
    }
}
