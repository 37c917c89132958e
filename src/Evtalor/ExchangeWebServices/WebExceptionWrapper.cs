using Independentsoft.Exchange;
using Evtalor.ExchangeWebServices.Enumerations;
using Evtalor.ExchangeWebServices.Exceptions;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.Enumerations;
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Xml;

namespace Evtalor.ExchangeWebServices
{
    /// <summary>This wrapper class takes a raw <see cref="WebException"/> and populates its content
    /// and other items so that it can be used as a LINQ object trapped by <see cref="ExecutionPipeline.Run{TIn}"/>
    /// (the raw web exception can't be trapped in most cases because the web stream will already have been read
    /// when generating the exception; reading it again will throw an exception).</summary>
    public class WebExceptionWrapper
    {
        #region - Properties -

        /// <summary>The original web exception</summary>
        public WebException Exception { get; }

        /// <summary>Retrieve the content of the response, which is the message text returned by the
        /// bound website.  If the content type of the response is "text/xml" then we
        /// assume the message will be in that format, although that is not guaranteed.</summary>
        public string Content { get; }

        /// <summary>If true, the content returned was in XML format</summary>
        public bool IsContentXml { get; }

        /// <summary>Contains the faultcode-like string from the EWS server</summary>
        public string FaultCode { get; }

        /// <summary>Contains the faultstring-like string from the EWS server</summary>
        public string FaultString { get; }

        /// <summary>Contains the responsecode-like string from the EWS server</summary>
        public string ResponseCode { get; }

        /// <summary>Contains a full-length explanation from the EWS server about the rrror</summary>
        public string XmlMessage { get; }

        /// <summary>Contains a decimal numeric error code that corresponds to certain error conditions</summary>
        public string ErrorCode { get; }

        /// <summary>If the server indicates that it is busy in a recent response header, this returns the number
        /// of ms to sleep before using the server again</summary>
        public long BackoffMilliseconds { get; private set; } = 0;

        /// <summary>This is the value of the DataMailbox.EmailAddress that was set when the client was asked to access
        /// another (user or public) mailbox; this is the email address of the original data mailbox.  This property
        /// will only be valid if the response code is ResponseCode.ErrorNonPrimarySmtpAddress</summary>
        public string PrimaryEmailAddress { get; }

        /// <summary>Contains the server version info when the error occured if available</summary>
        public ServerVersionInfo ServerVersionInfo { get; }

        /// <summary>Returns true if the cause of the web exception was that a connection could
        /// not be made to the remote server (probably network access problem or invalid URI).</summary>
        public bool IsConnectFailure => Exception != null && Exception.Status == WebExceptionStatus.ConnectFailure;

        /// <summary>Gets the maximum amount of times a call can be retried on the server-side, client-side or cooldown period</summary>
        /// <value>
        /// A value of zero indicates that sleecific retry functionality is disabled.
        /// </value>
        public static int MaximumRetryCount { get; } = 5;

        #endregion

        #region - Constructor -

        /// <summary>
        /// Every field is copied from the service request exception when there is one, and is null
        /// or zero when there is not. The response body is read only when the exception carries no
        /// fault code and no fault string. If it does carry them, reading the stream again would
        /// throw and lose the data already parsed.
        /// </summary>
        internal WebExceptionWrapper(WebException webException, ServiceRequestException serviceRequestException)
        {
            Exception = webException;

            IsContentXml = false;
            Content = null;

            // Stays true when there is no service request exception. That way a raw WebException
            // always has its body read when a response exists.
            bool passThroughCopyContent = true;

            if (serviceRequestException != null)
            {
                this.ServerVersionInfo = serviceRequestException.ServerVersionInfo;
                this.FaultCode = serviceRequestException.FaultCode;
                this.FaultString = serviceRequestException.FaultString;
                this.ResponseCode = serviceRequestException.ResponseCode;
                this.ErrorCode = serviceRequestException.ErrorCode;
                this.XmlMessage = serviceRequestException.XmlMessage;
                this.BackoffMilliseconds = serviceRequestException.BackOffMilliseconds;
                this.PrimaryEmailAddress = serviceRequestException.PrimaryEmailAddress;

                // Example: when FaultCode is "a:ErrorAccessDenied", the body is not read and
                // Content stays null.
                passThroughCopyContent = (serviceRequestException.FaultCode == null && serviceRequestException.FaultString == null);
            }
            else
            {
                this.ServerVersionInfo = null;
                this.FaultCode = null;
                this.FaultString = null;
                this.ResponseCode = null;
                this.ErrorCode = null;
                this.XmlMessage = null;
                this.BackoffMilliseconds = 0;
                this.PrimaryEmailAddress = null;
            }

            // Extract the content we got from the URL, which is the body of the response.  It appears
            // that Xml.Content will throw an exception if we try reading it when there is nothing
            // there (Content property is null) but the exception check is better than ignoring
            // it because we want to be able to RETURN the content of the message in future, if needed.

            if (webException != null)
            {
                // Any unexpected failure while looking at the response is logged and leaves
                // Content null. Constructing the wrapper therefore never throws for the caller.
                try
                {
                    WebResponse response = webException.Response;

                    if (response != null)
                    {
                        // ContentLength is -1 when the length is unknown, so this branch also
                        // covers unknown lengths, not only positive ones. As a result, the
                        // "already been read" branch below can never be reached.
                        if (response.ContentLength != 0)
                        {
                            // If the header is populated, and it indicates that the response
                            // was text/xml, then it will be retrieved for logging later.  Note:
                            // Some servers return empty content and do not specify the type
                            // specifically, so they cannot be read; in fact if the Content-Length
                            // is zero they can't be read at all because all attempts to read the
                            // response will throw a web exception directly.

                            if (!string.IsNullOrWhiteSpace(response.ContentType))
                            {
                                // If we can't find "text/xml" then we will return false; at present
                                // this isn't critical as IsXml is only relevant in certain circumstances.
                                IsContentXml = !(response.ContentType.IndexOf("text/xml", StringComparison.OrdinalIgnoreCase) == -1);
                            }

                            // If the caller prevented copying the content (when a ServiceRequestException
                            // was set in this case) then don't read the stream because it will throw an
                            // exception which would otherwise render the contents useless.

                            if (passThroughCopyContent == true)
                            {
                                // Don't read the content directly with XmlDocument, because it will throw an
                                // exception if the stream is empty somehow, and this in turn will render more
                                // of the function useless by aborting it.  If we detect that there is no
                                // content we just won't populate it.

                                try
                                {
                                    // Both the stream and the reader are disposed here. The
                                    // response body can only be read once, so it is read now and
                                    // kept in Content.
                                    using (Stream responseStream = response.GetResponseStream())
                                    {
                                        using (StreamReader streamReader = new StreamReader(responseStream))
                                        {
                                            Content = streamReader.ReadToEnd();
                                        }
                                    }
                                }
                                catch
                                {
                                    // Check for a NullReferenceException inside BufferlessMessageReader (in EWS DLL),
                                    // if we find that then the read has failed because of a networking/firewall issue?
                                    // We can then send off an appropriate error message about it.

                                    // In terms of what has happened, the response object exists but the stream
                                    // returned from it is null: therefore we didn't get any content from it.

                                    Content = "<No content available (read stream error)>";
                                    // Marks the read as failed. No code after this line in the
                                    // constructor reads the flag.
                                    passThroughCopyContent = false;
                                }
                            }
                        }
                        else if (response.ContentLength == 0)
                        {
                            // Placeholder text rather than null, so the log shows that the
                            // response was present but empty.
                            Content = "<No content is available>";
                        }
                        else
                        {
                            Content = "<The content has already been read and parsed>";
                        }
                    }
                }
                catch (Exception ex)
                {
                    ApplicationLog.WriteFrameworkException(ex);
                    Content = null;
                }
            }
        }

        #endregion


        #region - Static Methods -

        /// <summary>Attempts to create a new instance from the given exception.  If the parameter
        /// is not a WebException, or it is null, then null is returned rather than an instance.</summary>
        public static WebExceptionWrapper FromException(Exception ex)
        {
            // Tries three routes in turn: reuse an existing wrapper, pull a
            // ServiceRequestException out of an ExchangeWebServicesServiceRequestException, or
            // take a raw WebException. Any other exception type gives null.
            WebException webException = null;
            ServiceRequestException serviceException = null;

            if (ex is ExchangeWebServicesServiceRequestException)
            {
                // Did someone else already create the wrapper for us?  Note: I have never seen
                // this actually work (i.e. the Wrapper property is always NULL), but it certainly
                // should work and it is best able to generate a clear error message which would
                // make the effect of impersonation much clearer; unfortunately we get a GENERIC
                // error back initially.
                ExchangeWebServicesServiceRequestException exchangeEwsSrvRequestEx = (ExchangeWebServicesServiceRequestException)ex;

                if (exchangeEwsSrvRequestEx.Wrapper != null)
                {
                    return exchangeEwsSrvRequestEx.Wrapper;
                }

                // Second-chance; if the inner exception is something we can work with then
                // use that when constructing the wrapper
                if (exchangeEwsSrvRequestEx.InnerException is ServiceRequestException)
                {
                    // Here webException stays null, so the wrapper carries only the fault details.
                    // It has no response, and its Status-based checks see nothing.
                    serviceException = (ServiceRequestException)exchangeEwsSrvRequestEx.InnerException;
                }
            }
            else if (ex is WebException)
            {
                webException = (WebException)ex;
            }
            else
            {
                // Note: It simplifies things a bit and provides improved output quality
                // if we read the content and produce it our way when we get either a
                // raw WebException, or an EWS ServiceRequestException (which, incidentally,
                // is actually derived from WebException, although the inheritance structure
                // seems broken somehow).

                // We check for the EWS-specific a ServiceRequestException here and pass it
                // along because we can construct clearer errors (FaultCode, etc) for the caller.

                serviceException = (ex as ServiceRequestException);

                // Both values can be non-null at once: a ServiceRequestException whose inner
                // exception is a WebException. Null ex reaches this branch and leaves both null,
                // so the method returns null.
                webException = (ex?.InnerException as WebException);
            }

            // If one of our exception types was thrown, then pass it through up the chain, but make sure it
            // is one which we actually TEST AND HANDLE somewhere before allowing it through (don't allow an
            // EWS exception which we don't handle to be passed through).

            if (webException != null || serviceException != null)
            {
                return new WebExceptionWrapper(webException, serviceException);
            }

            return null;
        }

        #endregion

        #region - Functions -

        /// <summary>Writes all details about this exception out to the log, including its
        /// network response data (if available) so that the user may diagnose the problem
        /// more easily with the console log output.</summary>
        public void WriteExtendedDetails(bool rawDataLoggingOnly = false)
        {
            // When rawDataLoggingOnly is true, nothing is written unless raw data logging is
            // enabled.
            if (rawDataLoggingOnly == false || ApplicationLog.RawDataLogging == true)
            {
                // The footer is built from this string's length, so any change to the header text
                // also changes the footer width.
                string sep = "####################### Extended WebException Data ######################";

                ApplicationLog.WriteLine(LogLineType.Plain, true, sep);

                WebResponse response = null;

                if (string.IsNullOrWhiteSpace(ResponseCode) == false)
                {
                    ApplicationLog.WriteLine(LogLineType.Indented, false, "Response Code: {0}", ResponseCode);
                }

                if (string.IsNullOrWhiteSpace(FaultString) == false)
                {
                    if (string.IsNullOrWhiteSpace(FaultCode) == false)
                    {
                        ApplicationLog.WriteLine(LogLineType.Indented, false, "Fault: {0} ({1})", FaultString, FaultCode);
                    }
                    else
                    {
                        ApplicationLog.WriteLine(LogLineType.Indented, false, "Fault: {0} (Code Not Available)", FaultString);
                    }
                }

                if (string.IsNullOrWhiteSpace(XmlMessage) == false)
                {
                    ApplicationLog.WriteLine(LogLineType.Indented, false, "XML Message: {0}", XmlMessage);
                }

                if (ServerVersionInfo != null)
                {
                    ApplicationLog.WriteLine(LogLineType.Indented, false, "Server: v{0}.{1}, Schema = {2}", ServerVersionInfo.MajorVersion, ServerVersionInfo.MinorVersion, ServerVersionInfo.Version);
                }

                if (Exception != null)
                {
                    ApplicationLog.WriteLine(LogLineType.Indented, false, "Status: {0}", Exception.Status);
                    response = Exception.Response;
                }

                if (BackoffMilliseconds != 0)
                {
                    ApplicationLog.WriteLine(LogLineType.Indented, false, "BackOff Milliseconds: {0:#,##0}ms", BackoffMilliseconds);
                }

                if (response != null)
                {
                    ApplicationLog.WriteLine(LogLineType.Indented, false, "Response URI: {0}", response.ResponseUri);
                    ApplicationLog.WriteLine(LogLineType.Indented, false, "Response Content Length: {0}", response.ContentLength);
                    ApplicationLog.WriteLine(LogLineType.Indented, false, "Response Content Type: {0}", response.ContentType);

                    if (Content != null)
                    {
                        ApplicationLog.WriteLine(LogLineType.Indented, false, "Response Content: {0}", Content);
                    }

                    if (response.Headers != null)
                    {
                        ApplicationLog.WriteLine(LogLineType.Indented, false, "{0} Header(s):", response.Headers.Count);

                        foreach (string headerName in response.Headers)
                        {
                            String headerValue = response.Headers[headerName];

                            ApplicationLog.WriteLine(LogLineType.Indented, false, "  {0}: {1}", headerName, headerValue);
                        }
                    }
                    else
                    {
                        ApplicationLog.WriteLine(LogLineType.Indented, false, "No headers defined in the response");
                    }

                    // Handle the type of HttpResponse by Rebex (Exchange.Service implementation) like other HttpWebRequests
                    if (response is Rebex.Net.HttpResponse)
                    {
                        Rebex.Net.HttpResponse httpResponse = (Rebex.Net.HttpResponse)response;

                        ApplicationLog.WriteLine(LogLineType.Indented, false, "HTTP Response Status Code: {0}", httpResponse.StatusCode);
                        ApplicationLog.WriteLine(LogLineType.Indented, false, "HTTP Response Protocol Version: {0}", httpResponse.ProtocolVersion);
                        ApplicationLog.WriteLine(LogLineType.Indented, false, "HTTP Response Method: {0}", httpResponse.Method);
                    }
                    else if (response is HttpWebResponse)
                    {
                        HttpWebResponse httpResponse = (HttpWebResponse)response;

                        ApplicationLog.WriteLine(LogLineType.Indented, false, "HTTP Response Status Code: {0}", httpResponse.StatusCode);
                        ApplicationLog.WriteLine(LogLineType.Indented, false, "HTTP Response Protocol Version: {0}", httpResponse.ProtocolVersion);
                        ApplicationLog.WriteLine(LogLineType.Indented, false, "HTTP Response Method: {0}", httpResponse.Method);
                    }
                    else
                    {
                        // This branch dereferences Exception. It is reached only when a response
                        // was found, and a response is only found through Exception, so Exception
                        // is never null here.
                        ApplicationLog.WriteLine(LogLineType.Indented, false, "HttpWebResponse Not Available: Exception = {0}, Response = {1}", Exception.GetType().FullName, response.GetType().FullName);
                    }
                }
                else
                {
                    ApplicationLog.WriteLine(LogLineType.Indented, false, "No response available with the exception");
                }

                // The footer is a row of '#' exactly as long as the header line, so the block
                // lines up in the log.
                string footer = new string('#', sep.Length);

                ApplicationLog.WriteLine(LogLineType.Trailing2, true, footer);
            }
        }

        /// <summary>Checks in the FaultString, FaultCode or other status codes to try to
        /// verify whether this error means that the current user has insufficient permissions
        /// to continue operation.</summary>
        public bool IsUnauthorisedError()
        {
            // Exception is null when the wrapper was built from a service request exception with
            // no WebException. What happens then depends on the IsUnauthorisedError extension.
            return this.Exception.IsUnauthorisedError();
        }

        /// <summary>Checks in the FaultString, FaultCode or other status codes to try to
        /// verify whether this error means that the Impersonation client taking part
        /// in the query is not attached to a valid target.</summary>
        /// <param name="service">A reference to a Service object from which the ExchangeImpersonation
        /// client identity data can be retrieved; this is used to ensure that the current
        /// state of Impersonation for this attempt is valid, because the server does not normally
        /// include the impersonation/delegation email address in its error messages (boo).</param>
        public bool IsImpersonationError(Service service)
        {
            bool result = false;

            // Returns false whenever the service is not impersonating. In that case the same
            // response codes are not blamed on impersonation.
            if (service != null && service.ExchangeImpersonation != null)
            {
                // We can use the impersonation address here to tell us whether the error message
                // we got is likely to be the result of an impersonation attempt.

                if (result == false && ResponseCode != null)
                {
                    // If response code is ErrorImpersonateUserDenied, or anything similar
                    // likely related to requesting an impersonated email box when there was
                    // a problem.  Note: Sometimes we get BOTH of these error codes
                    // downloading AutoDiscover information, even if impersonation was clearly
                    // set to null and the data mailbox was a valid, ordinary mailbox.

                    ResponseCode responseCode = EnumUtil.ParseResponseCode(ResponseCode);

                    result = (
                        responseCode == Independentsoft.Exchange.ResponseCode.ErrorImpersonationDenied
                        || responseCode == Independentsoft.Exchange.ResponseCode.ErrorImpersonateUserDenied);
                }

                if (result == false && FaultCode != null)
                {
                    // EndsWith is used because the fault code usually carries a namespace prefix.
                    // Example: "a:ErrorImpersonateUserDenied" matches.
                    result = FaultCode.EndsWith("ErrorImpersonateUserDenied", StringComparison.OrdinalIgnoreCase);
                }
            }

            return result;
        }

        /// <summary>Checks in the FaultString, FaultCode or other status codes to try to
        /// verify whether this error means that the user is trying to do an application
        /// impersonation assuming the identifier is of the current user (us) only at
        /// which point it cannot be used at all (blah!).  We use a bit of luck to determine
        /// whether this is the situation since it isn't very clear from the error message
        /// exactly where the problem is.</summary>
        public bool IsNotMailboxOwnerError()
        {
            bool result = false;

            // It seems that we can't get certain error messages in the property.Message of the exception,
            // only from the XML data (the HTML data doesn't replace these details it seems).

            try
            {
                string errorCode = ErrorCode;

                // The XML body is parsed only when no ErrorCode was copied from the service
                // exception. Content is null whenever fault details were present, so in practice
                // this only covers raw web responses with an XML body.
                if ((errorCode == null) && IsContentXml == true && Content != null)
                {
                    // There doesn't seem to be a direct way to get error details from the EWS exceptions,
                    // because they have such a loose structure with FaultCode and other optional/indirect
                    // fields that it would just create a mess to try to capture and retrieve it all inside
                    // the exception type.
                    // So we are using the response Content directly instead, which for EWS mail errors
                    // specifically means we can manually XPath the XML messages to get the error code,
                    // which is not so readable without XML knowledge (such as that it has a namespace
                    // in it, which needs to be accounted for inside the XPath sub-system).

                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(Content);

                    XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
                    nsmgr.AddNamespace("msg", "http://schemas.microsoft.com/exchange/services/2006/messages");

                    // The prefix must be registered with the messages namespace, because an XPath
                    // without a prefix would not match the namespaced ErrorCode element.
                    XmlNode errorCodeNode = doc.DocumentElement.SelectSingleNode("//msg:ErrorCode", nsmgr);

                    if (errorCodeNode != null)
                    {
                        errorCode = errorCodeNode.InnerText;
                    }
                }

                // Only this exact decimal string marks the error. Any other value, or no error
                // code at all, gives false.
                if (errorCode == "-2146233088")
                {
                    result = true;
                }
            }
            catch (Exception ex)
            {
                // Malformed XML or a missing document element is logged and counted as "not this
                // error" instead of being thrown.
                ApplicationLog.WriteFrameworkException(ex);
            }

            return result;
        }

        /// <summary>Checks in the FaultString, FaultCode or other status codes to try to
        /// verify whether this error means that the user is trying to do something disallowed
        /// to the owner of a mailbox.  This was previously done by selecting the current service
        /// account as a delegate for a user, which created an error as follows:
        /// "Cannot add the owner as a delegate user."</summary>
        public bool IsOwnerAddedAsDelegateError()
        {
            bool result = false;

            if (result == false && ResponseCode != null)
            {
                result = (EnumUtil.ParseResponseCode(ResponseCode) == Independentsoft.Exchange.ResponseCode.ErrorDelegateCannotAddOwner);
            }

            if (result == false && FaultCode != null)
            {
                result = FaultCode.EndsWith("ErrorDelegateCannotAddOwner", StringComparison.OrdinalIgnoreCase);
            }

            return result;
        }

        /// <summary>Attempts to determine whether the error indicates an internal server error.</summary>
        public bool IsInternalServerError()
        {
            bool result = false;

            if (result == false && ResponseCode != null)
            {
                result = (EnumUtil.ParseResponseCode(ResponseCode) == Independentsoft.Exchange.ResponseCode.ErrorInternalServerError);
            }

            if (result == false && FaultCode != null)
            {
                result = FaultCode.EndsWith("ErrorInternalServerError", StringComparison.OrdinalIgnoreCase);
            }

            return result;
        }

        /// <summary>Checks in the FaultString, FaultCode or other status codes to try to
        /// verify whether this error means that the user's mailbox or the current user's
        /// mailbox is invalid, not accessible, not correctly configured or intermittent. / unhealthy</summary>
        public bool IsMailboxUnavailable()
        {
            bool result = false;

            if (result == false && ResponseCode != null)
            {
                // Each of the three codes below counts as unavailable.
                // ErrorMailboxStoreUnavailable is also the only code that
                // IsMailboxStoreUnavailable checks for.
                ResponseCode responseCode = EnumUtil.ParseResponseCode(ResponseCode);

                if (responseCode == Independentsoft.Exchange.ResponseCode.ErrorNonExistentMailbox)
                {
                    result = true;
                }
                else if (responseCode == Independentsoft.Exchange.ResponseCode.ErrorConnectionFailed)
                {
                    result = true;
                }
                else if (responseCode == Independentsoft.Exchange.ResponseCode.ErrorMailboxStoreUnavailable)
                {
                    result = true;
                }
            }

            if (result == false && FaultCode != null)
            {
                // Matches the same three codes as the response code check above, by suffix, so
                // namespace-prefixed fault codes are covered too.
                if (FaultCode.EndsWith("ErrorNonExistentMailbox", StringComparison.OrdinalIgnoreCase))
                {
                    result = true;
                }
                else if (FaultCode.EndsWith("ErrorConnectionFailed", StringComparison.OrdinalIgnoreCase))
                {
                    result = true;
                }
                else if (FaultCode.EndsWith("ErrorMailboxStoreUnavailable", StringComparison.OrdinalIgnoreCase))
                {
                    result = true;
                }
            }

            return result;
        }

        /// <summary>Checks in the FaultString, FaultCode or other status codes to try to
        /// verify whether this error means that the server being accessed is not able to
        /// answer requests right now (this seems to occur when trying to access a large
        /// mailbox on a server which is busy doing a lot of I/O).</summary>
        public bool IsMailboxStoreUnavailable()
        {
            bool result = false;

            if (result == false && ResponseCode != null)
            {
                // If response code is ErrorMailboxStoreUnavailable, this is a code that will get
                // returned if the server is down (i.e. has no greylist response, but a 503).  This
                // may be what caused the eventual timeout with no response and PL issue with mailbox exports.

                result = (EnumUtil.ParseResponseCode(ResponseCode) == Independentsoft.Exchange.ResponseCode.ErrorMailboxStoreUnavailable);
            }

            if (result == false && FaultCode != null)
            {
                result = FaultCode.EndsWith("ErrorMailboxStoreUnavailable", StringComparison.OrdinalIgnoreCase);
            }

            return result;
        }

        /// <summary>Checks in the FaultString, FaultCode or other status codes to try to
        /// verify whether access was completely denied for the current operation.</summary>
        public bool IsErrorAccessDeniedError()
        {
            bool result = false;

            if (result == false && ResponseCode != null)
            {
                result = (EnumUtil.ParseResponseCode(ResponseCode) == Independentsoft.Exchange.ResponseCode.ErrorAccessDenied);
            }

            if (result == false && FaultCode != null)
            {
                result = FaultCode.EndsWith("ErrorAccessDenied", StringComparison.OrdinalIgnoreCase);
            }

            return result;
        }

        /// <summary>Calls various other functions of the exception to determine whether we
        /// have encountered an access denied error, in which case we should try converting
        /// this error into a "nicer" error message for the user.</summary>
        public void CheckAndThrowAccessDeniedException(Service service)
        {
            // Note: Other response code messages (I haven't encountered any specific ones so far
            // in my testing, although the unauthorised error does produce the 403/410001 message)
            // exist, see http://msdn.microsoft.com/en-us/library/x9f7cdk1(v=exchg.140).aspx

            if (Exception.IsUnauthorisedError())
            {
                // The checks run in this order and throw on the first match, so an unauthorised
                // error is always reported with the web exception's own message. The method
                // returns normally when none of them match.
                throw new ExchangeWebServicesAccessDeniedException(Exception.Message, service);
            }
            else if (IsImpersonationError(service))
            {
                throw new ExchangeWebServicesAccessDeniedException("Impersonation Error", service);
            }
            else if (IsNotMailboxOwnerError())
            {
                throw new ExchangeWebServicesAccessDeniedException("Not Mailbox Owner Error", service);
            }
            else if (IsErrorAccessDeniedError())
            {
                throw new ExchangeWebServicesAccessDeniedException("Access Denied", service);
            }
        }

        /// <summary>Attempts to determine whether the provides web exception includes an email
        /// address that should be used to retry the request.  For example, if Mailbox A is
        /// configured to redirect its email to Mailbox B, then attempts to access Mailbox A
        /// with EWS will return an explicit error indicating that the user should be redirected.</summary>
        public string GetRedirectEmailAddress()
        {
            string result = null;

            if (string.IsNullOrWhiteSpace(ResponseCode) == false)
            {
                // Use the primary address if we got a non-primary SMTP address response code
                if (EnumUtil.ParseResponseCode(ResponseCode) == Independentsoft.Exchange.ResponseCode.ErrorNonPrimarySmtpAddress)
                {
                    // A redirect address is returned only for ErrorNonPrimarySmtpAddress. Any
                    // other response code gives null.
                    result = PrimaryEmailAddress;
                }
            }

            return result;
        }

        /// <summary>Analyses the response code of this class (which is if fact a property of the wrapped)
        /// WebException to determine whether the user should retry the request on the server side,
        /// and returns this indicator via the return value.  If the retry count is the same as the value
        /// defined in <see cref="MaximumRetryCount"/> and the function would return true, it will return
        /// false without doing anything to signify that the retry should not be attempted.</summary>
        /// <param name="service">The Service which is the target of the request and which could need to be
        /// reconfigured in some way before performing a retry request.</param>
        /// <param name="retryCount">If true is returned then the count is incremented to make sure it will
        /// not attempt exceed the retry count.</param>
        public bool TestForRetryServerSide(Service service, ref int retryCount)
        {
            bool result = false;

            // A maximum of zero removes the limit. Otherwise, with a maximum of 5, calls with
            // retryCount 0 to 4 may retry, and at 5 this returns false.
            if (MaximumRetryCount == 0 || retryCount < MaximumRetryCount)
            {
                if (result == false)
                {
                    // A redirect takes priority over a server back-off. The back-off is waited out
                    // only when no redirect was applied.
                    result = ReconfigureForRedirect(service);
                }

                if (result == false)
                {
                    result = HandleCooldownPeriod();
                }

                if (result == true)
                {
                    // The count goes up only when a retry will actually happen, so ordinary
                    // failures do not use up attempts.
                    retryCount++;
                }
            }

            return result;
        }

        /// <summary>Analyses the response code of this class (which is if fact a property of the wrapped)
        /// WebException to determine whether the user should retry the request on the server side,
        /// and returns this indicator via the return value.  If the retry count is the same as the value
        /// defined in <see cref="MaximumRetryCount"/> and the function would return true, it will return
        /// false without doing anything to signify that the retry should not be attempted.</summary>
        /// <param name="emailAddress">The current email address for this request which will be checked
        /// against the retry data from the response and if the email address needs to be changed, will be
        /// set and passed to us use by the calling code.</param>
        /// <param name="retryCount">If a valid push-back result is returned the retry count is incremented,
        /// however in the case of s cool-down, the email address is just returned so that the original
        /// method can retry without having to assign a new email address first.</param>
        /// <returns>If not null, this is the corrected email address which should be retried immediately (i.e. a
        /// redirect); NULL indicates this was not the code.  If email address doesn't need to change, and we
        /// need to wait on the back-off period through HandleCooldownPeriod(), then the original email address
        /// is returned instead (although it may not need to be changed in this case).</returns>
        public string TestForRetryClientSide(string emailAddress, ref int retryCount)
        {
            string result = null;

            if (MaximumRetryCount == 0 || retryCount < MaximumRetryCount)
            {
                if (result == null)
                {
                    string redirectEmailAddress = GetRedirectEmailAddress();

                    // Returned redirect address is a different address meaning that we must try again:

                    if (string.Equals(emailAddress, redirectEmailAddress, StringComparison.OrdinalIgnoreCase) == false)
                    {
                        result = redirectEmailAddress;
                    }
                }

                if (result == null)
                {
                    // Reached only when there is no redirect. A completed back-off retries the
                    // same address. A cancelled back-off returns false, so the result stays null.
                    if (HandleCooldownPeriod() == true)
                    {
                        // If same email address is returned, but cool-down is indicated, then just the same email address
                        // again (object WebException is cleared each time a request is made).

                        result = emailAddress;
                    }
                }

                // A null or blank result means no retry, and the count is left unchanged.
                if (string.IsNullOrWhiteSpace(result) == false)
                {
                    retryCount++;
                }
            }

            return result;
        }

        /// <summary>Checks the web response data to see if this error includes a request to use a different
        /// email address when sending the request (e.g. if the mailbox in the request redirects its
        /// email to a different mailbox).  If an alternative email address is indicated, sets that email
        /// address and returns true.  If the response does not request an alternative email address
        /// the current Service is returned in an unchanged configuration.</summary>
        public bool ReconfigureForRedirect(Service service)
        {
            bool result = false;

            string redirectEmailAddress = GetRedirectEmailAddress();

            // A redirect is applied only to a service that is already impersonating. A service
            // without impersonation is never changed, and this returns false.
            if (service != null && service.ExchangeImpersonation != null && string.IsNullOrWhiteSpace(redirectEmailAddress) == false)
            {
                bool assignEmailAddress = false;

                string currentImpersonationPrimarySmtpAddress = service.ExchangeImpersonation.PrimarySmtpAddress;

                if (string.IsNullOrWhiteSpace(currentImpersonationPrimarySmtpAddress))
                {
                    assignEmailAddress = true;
                }
                else
                {
                    // Returns false when the service already impersonates the redirect address, so
                    // the same redirect does not cause endless retries.
                    assignEmailAddress = (currentImpersonationPrimarySmtpAddress.Equals(redirectEmailAddress, StringComparison.OrdinalIgnoreCase) == false);
                }

                if (assignEmailAddress == true)
                {
                    // Impersonate the primary address and try again
                    service.ExchangeImpersonation = new Independentsoft.Exchange.Identity(redirectEmailAddress);

                    result = true;

                    // If the server did not specify a back-off period, wait for
                    // one second before the request is retried anyway.
                    if (BackoffMilliseconds == 0)
                    {
                        // This one-second wait is manual: it is not logged and cannot be
                        // cancelled, and its return value is ignored. When the server did give a
                        // back-off, it is not waited out here, because TestForRetryServerSide
                        // skips the back-off wait once a redirect returns true.
                        PerformCooldown(TimeSpan.FromSeconds(1), true);
                    }
                }
            }

            return result;
        }

        /// <summary>Inspects the response data held in the web exception to see if it contains any
        /// indication that the server is not in a position to handle the request ATM, and therefore
        /// the request should be retried after a short delay.  If a delay is requested, it is
        /// handled inside this method and then we return.</summary>
        /// <returns>Returns true if a cooldown period was handled, otherwise false is returned. If
        /// the server requested a pause but the user cancelled the request, both ReconfigureForRedirect
        /// and this method return false together.</returns>
        public bool HandleCooldownPeriod()
        {
            // A zero or negative back-off means no cooldown was requested, so the caller should
            // not retry on this basis.
            if (BackoffMilliseconds > 0)
            {
                TimeSpan timeSpan = TimeSpan.FromMilliseconds(BackoffMilliseconds);
                return PerformCooldown(timeSpan, false);
            }

            return false;
        }
        /// <summary>
        /// Sleeps for the period in slices of at most 500 ms, so a server-requested wait can be
        /// cancelled between slices. Example: a 1,200 ms period sleeps 500, 500, then 200. Returns
        /// false only when the wait was cancelled.
        /// </summary>
        private bool PerformCooldown(TimeSpan period, bool isManualCooldown)
        {
            if (isManualCooldown == false)
            {
                ApplicationLog.WriteLine(ReportLogLevel.Warning, true, "The server is busy and has specified a back-off period of {0:#,##0}ms", period.TotalMilliseconds);
                // Flushes cached log output before the wait, so the back-off warning is shown
                // while the thread sleeps.
                ApplicationLog.WriteCachedOutput();
            }

            bool result = false;
            bool cancelled = false;

            // Uses UtcNow so that a change to the local clock during the wait does not stretch or
            // cut short the elapsed time.
            DateTime start = DateTime.UtcNow;

            while (!result && !cancelled)
            {
                TimeSpan elapsed = DateTime.UtcNow - start;

                if (elapsed >= period)
                {
                    result = true;
                }
                else
                {
                    TimeSpan remaining = period - elapsed;
                    TimeSpan thisSleep = TimeSpan.FromMilliseconds(500);

                    // If the period we return is shorter than the time to
                    // wait, then clamp it

                    if (remaining < thisSleep)
                    {
                        thisSleep = remaining;
                        // The last slice ends the wait once it has been slept, without checking
                        // the elapsed time again.
                        result = true;
                    }

                    if (thisSleep > TimeSpan.Zero)
                    {
                        Thread.Sleep(thisSleep);
                    }

                    // Cancellation is checked only for server back-offs and only between slices.
                    // It is never checked after the last slice, so a wait that finishes is never
                    // reported as cancelled.
                    if (!isManualCooldown && !result)
                    {
                        cancelled = EWSUtilities.ShouldCancelOperation(EWSCancellableOperation.CoolDownPeriod);
                    }
                }
            }

            return !cancelled;
        }

        #endregion

    }
}
