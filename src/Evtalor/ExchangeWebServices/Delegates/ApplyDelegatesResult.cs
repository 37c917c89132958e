/*
 * Packages the outcome of applying delegate settings to one mailbox: a call result code, plus
 * either the delegate changes made or the exceptions caught, and whether the
 * owner-added-as-delegate error occurred. Every constructor chains to the mailbox-and-result
 * constructor, which clears the optional fields, and then sets its own part. When exceptions are
 * supplied, their types decide the result code. The read-only members later search that same
 * exception list for calendar-permission reset failures and for internal server error responses,
 * including inside inner exceptions.
 */
using System;
using System.Collections.Generic;

namespace Evtalor.ExchangeWebServices.Delegates
{
    public class ApplyDelegatesResult
    {
        /// <summary>
        /// Base constructor that every other constructor chains to. Changes and Exceptions stay
        /// null and OwnerAddedAsDelegate stays false unless a chained constructor overwrites them.
        /// </summary>
        internal ApplyDelegatesResult(EWSMailbox mailbox, Enumerations.EWSCallResult result)
        {
            Mailbox = mailbox;
            Result = result;

            Changes = null;
            Exceptions = null;
            OwnerAddedAsDelegate = false;
        }

        /// <summary>
        /// Supplying a set of changes counts as success, so the result code is fixed to Success.
        /// </summary>
        internal ApplyDelegatesResult(EWSMailbox mailbox, DelegateSettings.DelegateChanges changes)
            : this(mailbox, Enumerations.EWSCallResult.Success)
        {
            Changes = changes;
        }

        internal ApplyDelegatesResult(EWSMailbox mailbox, Enumerations.EWSCallResult result, bool wasOwnerAddedAsDelegateError)
            : this(mailbox, result)
        {
            OwnerAddedAsDelegate = wasOwnerAddedAsDelegateError;
        }

        /// <summary>
        /// Starts as Failure. A null exception keeps Failure with no exception list; any other
        /// exception raises the result to ExceptionThrown, or to NoEWSServersFound when it is a
        /// NoEWSServersException.
        /// </summary>
        internal ApplyDelegatesResult(EWSMailbox mailbox, Exception exception)
            : this(mailbox, Enumerations.EWSCallResult.Failure)
        {
            if (exception != null)
            {
                Exceptions = new List<Exception>(1) { exception };

                Result = Enumerations.EWSCallResult.ExceptionThrown;

                if (exception is ExchangeWebServices.Exceptions.NoEWSServersException)
                {
                    Result = Enumerations.EWSCallResult.NoEWSServersFound;
                }
            }
        }

        /// <summary>
        /// Same mapping as the single-exception constructor, but over a list. One
        /// NoEWSServersException anywhere in it sets NoEWSServersFound and ends the scan. The
        /// caller's list itself is stored, not a new list.
        /// </summary>
        internal ApplyDelegatesResult(EWSMailbox mailbox, IList<Exception> exceptions)
            : this(mailbox, Enumerations.EWSCallResult.Failure)
        {
            if (!exceptions.IsNullOrEmpty())
            {
                Exceptions = exceptions;

                Result = Enumerations.EWSCallResult.ExceptionThrown;

                foreach (Exception exception in exceptions)
                {
                    if (exception is ExchangeWebServices.Exceptions.NoEWSServersException)
                    {
                        Result = Enumerations.EWSCallResult.NoEWSServersFound;
                        break;
                    }
                }
            }
        }

        public EWSMailbox Mailbox { get; }

        public Enumerations.EWSCallResult Result { get; }

        public DelegateSettings.DelegateChanges Changes { get; }

        public IList<Exception> Exceptions { get; }

        public bool HasExceptions => Exceptions.NotNullNorEmpty();

        public bool OwnerAddedAsDelegate { get; }

        /// <summary>
        /// True as soon as one stored exception is a ResetDelegateCalendarPermissionsException;
        /// false when no exceptions are stored.
        /// </summary>
        public bool FailedToResetCalendarPermissions
        {
            get
            {
                bool hasError = false;

                if (HasExceptions)
                {
                    foreach (Exception ex in Exceptions)
                    {
                        if (ex is ExchangeWebServices.Exceptions.ResetDelegateCalendarPermissionsException)
                        {
                            hasError = true;
                            break;
                        }
                    }
                }

                return hasError;
            }
        }

        /// <summary>
        /// Checks each stored exception, together with its chain of inner exceptions, and returns
        /// true at the first one that reports an internal server error.
        /// </summary>
        public bool HasInternalServerErrorResponse()
        {
            bool hasInternalServerErrorResponse = false;

            if(Exceptions!=null)
            {
                foreach(Exception ex in Exceptions)
                {
                    hasInternalServerErrorResponse = HasInternalServerErrorResponse(ex);

                    if(hasInternalServerErrorResponse)
                    {
                        break;
                    }
                }    
            }

            return hasInternalServerErrorResponse;
        }

        /// <summary>
        /// Recursive test on one exception. A response exception counts if its response code is
        /// InternalServerError, and a service-request exception counts if its wrapper reports one.
        /// Otherwise the same test runs on InnerException, and the recursion stops at null.
        /// </summary>
        private static bool HasInternalServerErrorResponse(Exception ex)
        {
            bool hasInternalServerErrorResponse = false;

            if (ex != null)
            {
                if (!hasInternalServerErrorResponse && ex is ExchangeWebServices.Exceptions.ExchangeWebServicesResponseException responseEx)
                {
                    if (responseEx.Response != null)
                    {
                        hasInternalServerErrorResponse = responseEx.Response.ResponseCode == Independentsoft.Exchange.ResponseCode.InternalServerError;
                    }
                }
                
                if (!hasInternalServerErrorResponse && ex is ExchangeWebServices.Exceptions.ExchangeWebServicesServiceRequestException requestEx)
                {
                    if (requestEx.Wrapper != null)
                    {
                        hasInternalServerErrorResponse = requestEx.Wrapper.IsInternalServerError();
                    }
                }

                if (!hasInternalServerErrorResponse)
                {
                    hasInternalServerErrorResponse = HasInternalServerErrorResponse(ex.InnerException);
                }
            }

            return hasInternalServerErrorResponse;
        }
    }
}
