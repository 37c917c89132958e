using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Rebex.Net;
using NodaTime;
using NodaTime.TimeZones;
using System.Net;

namespace Independentsoft.Exchange
{
	/// <summary>
	/// Represents an Exchange server service.
	/// </summary>
	public partial class Service
	{
        /// <summary>
        /// Builds and sends a GetServerTimeZones request and returns the parsed result. It throws
        /// ServiceRequestException when the server answers with an error response class.
        /// </summary>
        private GetServerTimeZonesResponse GetServerTimeZonesImplementation(IList<string> timeZoneId, bool returnFullTimeZoneData)
        {
            string timeZoneDataAttribute = "";

            // The ReturnFullTimeZoneData attribute is always written, as "true" or "false", so the
            // server never falls back to its own default.
            if (returnFullTimeZoneData)
            {
                timeZoneDataAttribute += "ReturnFullTimeZoneData=\"true\"";
            }
            else
            {
                timeZoneDataAttribute += "ReturnFullTimeZoneData=\"false\"";
            }

            // The attribute string is placed inside the opening tag. It starts without a leading
            // space, so the space before it in this literal is required.
            string request = "<GetServerTimeZones xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\" xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\" " + timeZoneDataAttribute + " >";

            // A null or empty id list leaves out the whole Ids element, so no zone is named in the
            // request.
            if (timeZoneId != null && timeZoneId.Count > 0)
            {
                request += "<Ids>";

                for (int i = 0; i < timeZoneId.Count; i++)
                {
                    // Every id is escaped before it goes into the markup, so characters such as
                    // '<' or '&' in an id cannot break the request.
                    request += "<t:Id>" + Util.EncodeEscapeCharacters(timeZoneId[i]) + "</t:Id>";
                }

                request += "</Ids>";
            }

            request += "</GetServerTimeZones>";

            GetServerTimeZonesResponse response;

            // The response object is created inside both using blocks. The stream and the HTTP
            // response are disposed before the error check runs, so the response class must parse
            // the stream eagerly in its constructor.
            try
            {
                using (HttpResponse httpWebResponse = SendRequest(request))
                {
                    using (Stream stream = httpWebResponse.GetResponseStream())
                    {
                        response = new GetServerTimeZonesResponse(stream);
                    }
                }
            }
            catch (WebException webException)
            {
                // Transport failures are turned into library exceptions. The request text is
                // passed along so that the failing payload travels with the error.
                throw ParseWebException(webException, request);
            }
            catch (System.Exception)
            {
                // A bare throw rethrows every other exception unchanged and keeps its original
                // stack trace.
                throw;
            }

            // An error response class is raised as an exception here, so callers only ever receive
            // responses that did not report an error.
            if (response.ResponseClass == ResponseClass.Error)
            {
                string code = EnumUtil.ParseResponseCode(response.ResponseCode);
                string message = response.Message;
                string xmlMessage = response.XmlMessage;
                ServerVersionInfo serverVersionInfo = response.ServerVersionInfo;

                throw new ServiceRequestException(code, message, xmlMessage, request, serverVersionInfo);
            }

            return response;
        }

        /// <summary>
        /// Searches for message tracking reports.
        /// </summary>
        /// <param name="scope">Search scope.</param>
        /// <param name="domain">Name of the domain for which you want to search message tracking reports.</param>
        /// <returns>FindMessageTrackingReportResponse.</returns>
        /// <exception cref="Independentsoft.Exchange.ServiceRequestException">Exchange service error.</exception>
        /// <exception cref="Independentsoft.Exchange.ServiceRequestTimeoutException">Request timeout.</exception>
        /// <exception cref="Independentsoft.Exchange.ServiceConnectionException">Connection error.</exception>
        /// <exception cref="Independentsoft.Exchange.Exception">Exchange error.</exception>
        /// <exception cref="System.Exception">Unexpected error.</exception>
        public FindMessageTrackingReportResponse FindMessageTrackingReport(MessageTrackingScope scope, string domain)
        {
            // The overloads below form a chain. Each one supplies null, or DateTime.MinValue for
            // the times, as "not given", and the longest overload does the work.
            return FindMessageTrackingReport(scope, domain, null);
        }

        /// <summary>
        /// Searches for message tracking reports.
        /// </summary>
        /// <param name="scope">Search scope.</param>
        /// <param name="domain">Name of the domain for which you want to search message tracking reports.</param>
        /// <param name="sender">Email address of the message originator.</param>
        /// <returns>FindMessageTrackingReportResponse.</returns>
        /// <exception cref="Independentsoft.Exchange.ServiceRequestException">Exchange service error.</exception>
        /// <exception cref="Independentsoft.Exchange.ServiceRequestTimeoutException">Request timeout.</exception>
        /// <exception cref="Independentsoft.Exchange.ServiceConnectionException">Connection error.</exception>
        /// <exception cref="Independentsoft.Exchange.Exception">Exchange error.</exception>
        /// <exception cref="System.Exception">Unexpected error.</exception>
        public FindMessageTrackingReportResponse FindMessageTrackingReport(MessageTrackingScope scope, string domain, Mailbox sender)
        {
            return FindMessageTrackingReport(scope, domain, sender, null);
        }

        /// <summary>
        /// Searches for message tracking reports.
        /// </summary>
        /// <param name="scope">Search scope.</param>
        /// <param name="domain">Name of the domain for which you want to search message tracking reports.</param>
        /// <param name="sender">Email address of the message originator.</param>
        /// <param name="purportedSender">Email address as provided as the sender in the actual message.</param>
        /// <returns>FindMessageTrackingReportResponse.</returns>
        /// <exception cref="Independentsoft.Exchange.ServiceRequestException">Exchange service error.</exception>
        /// <exception cref="Independentsoft.Exchange.ServiceRequestTimeoutException">Request timeout.</exception>
        /// <exception cref="Independentsoft.Exchange.ServiceConnectionException">Connection error.</exception>
        /// <exception cref="Independentsoft.Exchange.Exception">Exchange error.</exception>
        /// <exception cref="System.Exception">Unexpected error.</exception>
        public FindMessageTrackingReportResponse FindMessageTrackingReport(MessageTrackingScope scope, string domain, Mailbox sender, Mailbox purportedSender)
        {
            return FindMessageTrackingReport(scope, domain, sender, purportedSender, null);
        }

        /// <summary>
        /// Searches for message tracking reports.
        /// </summary>
        /// <param name="scope">Search scope.</param>
        /// <param name="domain">Name of the domain for which you want to search message tracking reports.</param>
        /// <param name="sender">Email address of the message originator.</param>
        /// <param name="purportedSender">Email address as provided as the sender in the actual message.</param>
        /// <param name="recipient">Email address of the recipient of the message.</param>
        /// <returns>FindMessageTrackingReportResponse.</returns>
        /// <exception cref="Independentsoft.Exchange.ServiceRequestException">Exchange service error.</exception>
        /// <exception cref="Independentsoft.Exchange.ServiceRequestTimeoutException">Request timeout.</exception>
        /// <exception cref="Independentsoft.Exchange.ServiceConnectionException">Connection error.</exception>
        /// <exception cref="Independentsoft.Exchange.Exception">Exchange error.</exception>
        /// <exception cref="System.Exception">Unexpected error.</exception>
        public FindMessageTrackingReportResponse FindMessageTrackingReport(MessageTrackingScope scope, string domain, Mailbox sender, Mailbox purportedSender, Mailbox recipient)
        {
            return FindMessageTrackingReport(scope, domain, sender, purportedSender, recipient, null);
        }

        /// <summary>
        /// Searches for message tracking reports.
        /// </summary>
        /// <param name="scope">Search scope.</param>
        /// <param name="domain">Name of the domain for which you want to search message tracking reports.</param>
        /// <param name="sender">Email address of the message originator.</param>
        /// <param name="purportedSender">Email address as provided as the sender in the actual message.</param>
        /// <param name="recipient">Email address of the recipient of the message.</param>
        /// <param name="subject">Subject of the message.</param>
        /// <returns>FindMessageTrackingReportResponse.</returns>
        /// <exception cref="Independentsoft.Exchange.ServiceRequestException">Exchange service error.</exception>
        /// <exception cref="Independentsoft.Exchange.ServiceRequestTimeoutException">Request timeout.</exception>
        /// <exception cref="Independentsoft.Exchange.ServiceConnectionException">Connection error.</exception>
        /// <exception cref="Independentsoft.Exchange.Exception">Exchange error.</exception>
        /// <exception cref="System.Exception">Unexpected error.</exception>
        public FindMessageTrackingReportResponse FindMessageTrackingReport(MessageTrackingScope scope, string domain, Mailbox sender, Mailbox purportedSender, Mailbox recipient, string subject)
        {
            // DateTime.MinValue is the sentinel for "no start time". The implementation writes no
            // StartDateTime element when it sees it.
            return FindMessageTrackingReport(scope, domain, sender, purportedSender, recipient, subject, DateTime.MinValue);
        }

        /// <summary>
        /// Searches for message tracking reports.
        /// </summary>
        /// <param name="scope">Search scope.</param>
        /// <param name="domain">Name of the domain for which you want to search message tracking reports.</param>
        /// <param name="sender">Email address of the message originator.</param>
        /// <param name="purportedSender">Email address as provided as the sender in the actual message.</param>
        /// <param name="recipient">Email address of the recipient of the message.</param>
        /// <param name="subject">Subject of the message.</param>
        /// <param name="startTime">Date and time of the earliest message-tracking event to include in the search.</param>
        /// <returns>FindMessageTrackingReportResponse.</returns>
        /// <exception cref="Independentsoft.Exchange.ServiceRequestException">Exchange service error.</exception>
        /// <exception cref="Independentsoft.Exchange.ServiceRequestTimeoutException">Request timeout.</exception>
        /// <exception cref="Independentsoft.Exchange.ServiceConnectionException">Connection error.</exception>
        /// <exception cref="Independentsoft.Exchange.Exception">Exchange error.</exception>
        /// <exception cref="System.Exception">Unexpected error.</exception>
        public FindMessageTrackingReportResponse FindMessageTrackingReport(MessageTrackingScope scope, string domain, Mailbox sender, Mailbox purportedSender, Mailbox recipient, string subject, DateTime startTime)
        {
            // DateTime.MinValue is the sentinel for "no end time". The implementation writes no
            // EndDateTime element when it sees it.
            return FindMessageTrackingReport(scope, domain, sender, purportedSender, recipient, subject, startTime, DateTime.MinValue);
        }

        /// <summary>
        /// Searches for message tracking reports.
        /// </summary>
        /// <param name="scope">Search scope.</param>
        /// <param name="domain">Name of the domain for which you want to search message tracking reports.</param>
        /// <param name="sender">Email address of the message originator.</param>
        /// <param name="purportedSender">Email address as provided as the sender in the actual message.</param>
        /// <param name="recipient">Email address of the recipient of the message.</param>
        /// <param name="subject">Subject of the message.</param>
        /// <param name="startTime">Date and time of the earliest message-tracking event to include in the search.</param>
        /// <param name="endTime">Date and time of the latest message-tracking event to include in the search.</param>
        /// <returns>FindMessageTrackingReportResponse.</returns>
        /// <exception cref="Independentsoft.Exchange.ServiceRequestException">Exchange service error.</exception>
        /// <exception cref="Independentsoft.Exchange.ServiceRequestTimeoutException">Request timeout.</exception>
        /// <exception cref="Independentsoft.Exchange.ServiceConnectionException">Connection error.</exception>
        /// <exception cref="Independentsoft.Exchange.Exception">Exchange error.</exception>
        /// <exception cref="System.Exception">Unexpected error.</exception>
        public FindMessageTrackingReportResponse FindMessageTrackingReport(MessageTrackingScope scope, string domain, Mailbox sender, Mailbox purportedSender, Mailbox recipient, string subject, DateTime startTime, DateTime endTime)
        {
            return FindMessageTrackingReport(scope, domain, sender, purportedSender, recipient, subject, startTime, endTime, null);
        }

        /// <summary>
        /// Searches for message tracking reports.
        /// </summary>
        /// <param name="scope">Search scope.</param>
        /// <param name="domain">Name of the domain for which you want to search message tracking reports.</param>
        /// <param name="sender">Email address of the message originator.</param>
        /// <param name="purportedSender">Email address as provided as the sender in the actual message.</param>
        /// <param name="recipient">Email address of the recipient of the message.</param>
        /// <param name="subject">Subject of the message.</param>
        /// <param name="startTime">Date and time of the earliest message-tracking event to include in the search.</param>
        /// <param name="endTime">Date and time of the latest message-tracking event to include in the search.</param>
        /// <param name="messageId">
        /// Internet message identifier of the message.
        /// </param>
        /// <returns>FindMessageTrackingReportResponse.</returns>
        /// <exception cref="Independentsoft.Exchange.ServiceRequestException">Exchange service error.</exception>
        /// <exception cref="Independentsoft.Exchange.ServiceRequestTimeoutException">Request timeout.</exception>
        /// <exception cref="Independentsoft.Exchange.ServiceConnectionException">Connection error.</exception>
        /// <exception cref="Independentsoft.Exchange.Exception">Exchange error.</exception>
        /// <exception cref="System.Exception">Unexpected error.</exception>
        public FindMessageTrackingReportResponse FindMessageTrackingReport(MessageTrackingScope scope, string domain, Mailbox sender, Mailbox purportedSender, Mailbox recipient, string subject, DateTime startTime, DateTime endTime, string messageId)
        {
            return FindMessageTrackingReport(scope, domain, sender, purportedSender, recipient, subject, startTime, endTime, messageId, null);
        }

        /// <summary>
        /// Searches for message tracking reports.
        /// </summary>
        /// <param name="scope">Search scope.</param>
        /// <param name="domain">Name of the domain for which you want to search message tracking reports.</param>
        /// <param name="sender">Email address of the message originator.</param>
        /// <param name="purportedSender">Email address as provided as the sender in the actual message.</param>
        /// <param name="recipient">Email address of the recipient of the message.</param>
        /// <param name="subject">Subject of the message.</param>
        /// <param name="startTime">Date and time of the earliest message-tracking event to include in the search.</param>
        /// <param name="endTime">Date and time of the latest message-tracking event to include in the search.</param>
        /// <param name="messageId">
        /// Internet message identifier of the message.
        /// </param>
        /// <param name="federatedDeliveryMailbox">SMTP email address of the federated resource mailbox in Exchange Online in the form CN={GUID}, CN=Mailboxes, CN=Exchange Administrative Group (FYDIBOHF23SPDLT), CN=Administrative Groups, CN={GUID}, CN=Microsoft Exchange, CN=Services, CN=Configuration, DC=gbl.</param>
        /// <returns>FindMessageTrackingReportResponse.</returns>
        /// <exception cref="Independentsoft.Exchange.ServiceRequestException">Exchange service error.</exception>
        /// <exception cref="Independentsoft.Exchange.ServiceRequestTimeoutException">Request timeout.</exception>
        /// <exception cref="Independentsoft.Exchange.ServiceConnectionException">Connection error.</exception>
        /// <exception cref="Independentsoft.Exchange.Exception">Exchange error.</exception>
        /// <exception cref="System.Exception">Unexpected error.</exception>
        public FindMessageTrackingReportResponse FindMessageTrackingReport(MessageTrackingScope scope, string domain, Mailbox sender, Mailbox purportedSender, Mailbox recipient, string subject, DateTime startTime, DateTime endTime, string messageId, Mailbox federatedDeliveryMailbox)
        {
            return FindMessageTrackingReport(scope, domain, sender, purportedSender, recipient, subject, startTime, endTime, messageId, federatedDeliveryMailbox, null);
        }

        /// <summary>
        /// Searches for message tracking reports.
        /// </summary>
        /// <param name="scope">Search scope.</param>
        /// <param name="domain">Name of the domain for which you want to search message tracking reports.</param>
        /// <param name="sender">Email address of the message originator.</param>
        /// <param name="purportedSender">Email address as provided as the sender in the actual message.</param>
        /// <param name="recipient">Email address of the recipient of the message.</param>
        /// <param name="subject">Subject of the message.</param>
        /// <param name="startTime">Date and time of the earliest message-tracking event to include in the search.</param>
        /// <param name="endTime">Date and time of the latest message-tracking event to include in the search.</param>
        /// <param name="messageId">
        /// Internet message identifier of the message.
        /// </param>
        /// <param name="federatedDeliveryMailbox">SMTP email address of the federated resource mailbox in Exchange Online in the form CN={GUID}, CN=Mailboxes, CN=Exchange Administrative Group (FYDIBOHF23SPDLT), CN=Administrative Groups, CN={GUID}, CN=Microsoft Exchange, CN=Services, CN=Configuration, DC=gbl.</param>
        /// <param name="diagnosticsLevel">The level of diagnostics that you want to view. 
        /// If you set this attribute to Full for a request where you’re investigating a message, the response will include the SCL status and the complete routes that a message traverses.
        /// </param>
        /// <returns>FindMessageTrackingReportResponse.</returns>
        /// <exception cref="Independentsoft.Exchange.ServiceRequestException">Exchange service error.</exception>
        /// <exception cref="Independentsoft.Exchange.ServiceRequestTimeoutException">Request timeout.</exception>
        /// <exception cref="Independentsoft.Exchange.ServiceConnectionException">Connection error.</exception>
        /// <exception cref="Independentsoft.Exchange.Exception">Exchange error.</exception>
        /// <exception cref="System.Exception">Unexpected error.</exception>
        public FindMessageTrackingReportResponse FindMessageTrackingReport(MessageTrackingScope scope, string domain, Mailbox sender, Mailbox purportedSender, Mailbox recipient, string subject, DateTime startTime, DateTime endTime, string messageId, Mailbox federatedDeliveryMailbox, string diagnosticsLevel)
        {
            return FindMessageTrackingReportImplementation(scope, domain, sender, purportedSender, recipient, subject, startTime, endTime, messageId, federatedDeliveryMailbox, diagnosticsLevel);
        }

        /// <summary>
        /// Builds a FindMessageTrackingReport request. Scope is always written. Every other field
        /// is written only when it is given: null for references, and later than DateTime.MinValue
        /// for the times. Fields are appended in a fixed order, and that order is the element order
        /// in the document.
        /// </summary>
        private FindMessageTrackingReportResponse FindMessageTrackingReportImplementation(MessageTrackingScope scope, string domain, Mailbox sender, Mailbox purportedSender, Mailbox recipient, string subject, DateTime startTime, DateTime endTime, string messageId, Mailbox federatedDeliveryMailbox, string diagnosticsLevel)
        {
            string request = "<FindMessageTrackingReport xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\" xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">";
            // Scope is a value type, so it is always emitted, and it comes first.
            request += "<Scope>" + EnumUtil.ParseMessageTrackingScope(scope) + "</Scope>";

            if (domain != null)
            {
                request += "<Domain>" + Util.EncodeEscapeCharacters(domain) + "</Domain>";
            }

            if (sender != null)
            {
                // The Mailbox serializes itself under the element name passed in. The name decides
                // what role the address plays in the request.
                request += sender.ToXml("Sender");
            }

            if (purportedSender != null)
            {
                request += purportedSender.ToXml("PurportedSender");
            }

            if (recipient != null)
            {
                request += recipient.ToXml("Recipient");
            }

            if (subject != null)
            {
                request += "<Subject>" + Util.EncodeEscapeCharacters(subject) + "</Subject>";
            }

            // Only a time strictly later than DateTime.MinValue is sent. Passing MinValue is how
            // the shorter overloads leave the time out.
            if (startTime.CompareTo(DateTime.MinValue) > 0)
            {
                // The format string appends a literal 'Z' and performs no time-zone conversion, so
                // startTime must already hold UTC. For example, 2024-03-01 14:05:09.250 is written
                // as "2024-03-01T14:05:09.250Z" whatever its Kind is. InvariantCulture keeps the
                // digits and separators independent of the thread culture.
                request += "<StartDateTime>" + startTime.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", System.Globalization.CultureInfo.InvariantCulture) + "</StartDateTime>";
            }

            if (endTime.CompareTo(DateTime.MinValue) > 0)
            {
                // The same rule applies here: a literal 'Z' is added and no conversion is done, so
                // endTime must be UTC.
                request += "<EndDateTime>" + endTime.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", System.Globalization.CultureInfo.InvariantCulture) + "</EndDateTime>";
            }

            if (messageId != null)
            {
                request += "<MessageId>" + Util.EncodeEscapeCharacters(messageId) + "</MessageId>";
            }

            if (federatedDeliveryMailbox != null)
            {
                request += federatedDeliveryMailbox.ToXml("FederatedDeliveryMailbox");
            }

            if (diagnosticsLevel != null)
            {
                // diagnosticsLevel is sent as free text, escaped, and it is not checked against
                // any list of allowed values.
                request += "<DiagnosticsLevel>" + Util.EncodeEscapeCharacters(diagnosticsLevel) + "</DiagnosticsLevel>";
            }

            request += "</FindMessageTrackingReport>";

            FindMessageTrackingReportResponse response;

            try
            {
                using (HttpResponse httpWebResponse = SendRequest(request))
                {
                    using (Stream stream = httpWebResponse.GetResponseStream())
                    {
                        response = new FindMessageTrackingReportResponse(stream);
                    }
                }
            }
            catch (WebException webException)
            {
                // Transport failures are turned into library exceptions, carrying the request
                // text.
                throw ParseWebException(webException, request);
            }
            catch (System.Exception)
            {
                throw;
            }

            // An error response class is raised as a ServiceRequestException, so only non-error
            // results are returned.
            if (response.ResponseClass == ResponseClass.Error)
            {
                string code = EnumUtil.ParseResponseCode(response.ResponseCode);
                string message = response.Message;
                string xmlMessage = response.XmlMessage;
                ServerVersionInfo serverVersionInfo = response.ServerVersionInfo;

                throw new ServiceRequestException(code, message, xmlMessage, request, serverVersionInfo);
            }

            return response;
        }

        /// <summary>
        /// Gets detailed information for a given message tracking report, or an overview of all the messages returned in a report.
        /// </summary>
        /// <param name="scope">Search scope.</param>
        /// <param name="template">Report template.</param>
        /// <param name="messageTrackingReportId">Identifier of the message tracking report.</param>
        /// <returns>GetMessageTrackingReportResponse.</returns>
        /// <exception cref="Independentsoft.Exchange.ServiceRequestException">Exchange service error.</exception>
        /// <exception cref="Independentsoft.Exchange.ServiceRequestTimeoutException">Request timeout.</exception>
        /// <exception cref="Independentsoft.Exchange.ServiceConnectionException">Connection error.</exception>
        /// <exception cref="Independentsoft.Exchange.Exception">Exchange error.</exception>
        /// <exception cref="System.Exception">Unexpected error.</exception>
        public GetMessageTrackingReportResponse GetMessageTrackingReport(MessageTrackingScope scope, MessageTrackingReportTemplate template, string messageTrackingReportId)
        {
            // This overload chain defaults to no recipient filter, no queue events and no
            // diagnostics level.
            return GetMessageTrackingReport(scope, template, messageTrackingReportId, null);
        }

        /// <summary>
        /// Gets detailed information for a given message tracking report, or an overview of all the messages returned in a report.
        /// </summary>
        /// <param name="scope">Search scope.</param>
        /// <param name="template">Report template.</param>
        /// <param name="messageTrackingReportId">Identifier of the message tracking report.</param>
        /// <param name="recipientFilter">Email address for which you need to know the tracking status of the message.</param>
        /// <returns>GetMessageTrackingReportResponse.</returns>
        /// <exception cref="Independentsoft.Exchange.ServiceRequestException">Exchange service error.</exception>
        /// <exception cref="Independentsoft.Exchange.ServiceRequestTimeoutException">Request timeout.</exception>
        /// <exception cref="Independentsoft.Exchange.ServiceConnectionException">Connection error.</exception>
        /// <exception cref="Independentsoft.Exchange.Exception">Exchange error.</exception>
        /// <exception cref="System.Exception">Unexpected error.</exception>
        public GetMessageTrackingReportResponse GetMessageTrackingReport(MessageTrackingScope scope, MessageTrackingReportTemplate template, string messageTrackingReportId, Mailbox recipientFilter)
        {
            return GetMessageTrackingReport(scope, template, messageTrackingReportId, recipientFilter, false);
        }

        /// <summary>
        /// Gets detailed information for a given message tracking report, or an overview of all the messages returned in a report.
        /// </summary>
        /// <param name="scope">Search scope.</param>
        /// <param name="template">Report template.</param>
        /// <param name="messageTrackingReportId">Identifier of the message tracking report.</param>
        /// <param name="recipientFilter">Email address for which you need to know the tracking status of the message.</param>
        /// <param name="returnQueueEvents">Return detailed queue events.</param>
        /// <returns>GetMessageTrackingReportResponse.</returns>
        /// <exception cref="Independentsoft.Exchange.ServiceRequestException">Exchange service error.</exception>
        /// <exception cref="Independentsoft.Exchange.ServiceRequestTimeoutException">Request timeout.</exception>
        /// <exception cref="Independentsoft.Exchange.ServiceConnectionException">Connection error.</exception>
        /// <exception cref="Independentsoft.Exchange.Exception">Exchange error.</exception>
        /// <exception cref="System.Exception">Unexpected error.</exception>
        public GetMessageTrackingReportResponse GetMessageTrackingReport(MessageTrackingScope scope, MessageTrackingReportTemplate template, string messageTrackingReportId, Mailbox recipientFilter, bool returnQueueEvents)
        {
            return GetMessageTrackingReport(scope, template, messageTrackingReportId, recipientFilter, returnQueueEvents, null);
        }

        /// <summary>
        /// Gets detailed information for a given message tracking report, or an overview of all the messages returned in a report.
        /// </summary>
        /// <param name="scope">Search scope.</param>
        /// <param name="template">Report template.</param>
        /// <param name="messageTrackingReportId">Identifier of the message tracking report.</param>
        /// <param name="recipientFilter">Email address for which you need to know the tracking status of the message.</param>
        /// <param name="returnQueueEvents">Return detailed queue events.</param>
        /// <param name="diagnosticsLevel">The level of diagnostics that you want to view. 
        /// If you set this attribute to Full for a request where you’re investigating a message, the response will include the SCL status and the complete routes that a message traverses.
        /// </param>
        /// <returns>GetMessageTrackingReportResponse.</returns>
        /// <exception cref="Independentsoft.Exchange.ServiceRequestException">Exchange service error.</exception>
        /// <exception cref="Independentsoft.Exchange.ServiceRequestTimeoutException">Request timeout.</exception>
        /// <exception cref="Independentsoft.Exchange.ServiceConnectionException">Connection error.</exception>
        /// <exception cref="Independentsoft.Exchange.Exception">Exchange error.</exception>
        /// <exception cref="System.Exception">Unexpected error.</exception>
        public GetMessageTrackingReportResponse GetMessageTrackingReport(MessageTrackingScope scope, MessageTrackingReportTemplate template, string messageTrackingReportId, Mailbox recipientFilter, bool returnQueueEvents, string diagnosticsLevel)
        {
            return GetMessageTrackingReportImplementation(scope, template, messageTrackingReportId, recipientFilter, returnQueueEvents, diagnosticsLevel);
        }

        /// <summary>
        /// Builds a GetMessageTrackingReport request. Scope and ReportTemplate are always written.
        /// RecipientFilter is appended before MessageTrackingReportId, and that order is the order
        /// in the document.
        /// </summary>
        private GetMessageTrackingReportResponse GetMessageTrackingReportImplementation(MessageTrackingScope scope, MessageTrackingReportTemplate template, string messageTrackingReportId, Mailbox recipientFilter, bool returnQueueEvents, string diagnosticsLevel)
        {
            string request = "<GetMessageTrackingReport xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\" xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">";
            request += "<Scope>" + EnumUtil.ParseMessageTrackingScope(scope) + "</Scope>";
            request += "<ReportTemplate>" + EnumUtil.ParseMessageTrackingReportTemplate(template) + "</ReportTemplate>";

            // With no filter, the RecipientFilter element is left out, so the report is not
            // narrowed to one recipient.
            if (recipientFilter != null)
            {
                request += recipientFilter.ToXml("RecipientFilter");
            }

            if (messageTrackingReportId != null)
            {
                request += "<MessageTrackingReportId>" + Util.EncodeEscapeCharacters(messageTrackingReportId) + "</MessageTrackingReportId>";
            }

            // ReturnQueueEvents is written only when it is true. A false value is expressed by
            // leaving the element out.
            if (returnQueueEvents)
            {
                request += "<ReturnQueueEvents>true</ReturnQueueEvents>";
            }

            if (diagnosticsLevel != null)
            {
                request += "<DiagnosticsLevel>" + Util.EncodeEscapeCharacters(diagnosticsLevel) + "</DiagnosticsLevel>";
            }

            request += "</GetMessageTrackingReport>";

            GetMessageTrackingReportResponse response;

            try
            {
                using (HttpResponse httpWebResponse = SendRequest(request))
                {
                    using (Stream stream = httpWebResponse.GetResponseStream())
                    {
                        response = new GetMessageTrackingReportResponse(stream);
                    }
                }
            }
            catch (WebException webException)
            {
                // Transport failures are turned into library exceptions, carrying the request
                // text.
                throw ParseWebException(webException, request);
            }
            catch (System.Exception)
            {
                throw;
            }

            // An error response class is raised as a ServiceRequestException.
            if (response.ResponseClass == ResponseClass.Error)
            {
                string code = EnumUtil.ParseResponseCode(response.ResponseCode);
                string message = response.Message;
                string xmlMessage = response.XmlMessage;
                ServerVersionInfo serverVersionInfo = response.ServerVersionInfo;

                throw new ServiceRequestException(code, message, xmlMessage, request, serverVersionInfo);
            }

            return response;
        }

        /// <summary>
        ///  Gets folder information for a person or a group that is publishing folders for others to open in their mailbox.
        /// </summary>
        /// <param name="smtpAddress">SMTP address of the person that publishes folders.</param>
        /// <param name="type">Shared data type.</param>
        /// <returns>GetSharingFolderResponse.</returns>
        /// <exception cref="Independentsoft.Exchange.ServiceRequestException">Exchange service error.</exception>
        /// <exception cref="Independentsoft.Exchange.ServiceRequestTimeoutException">Request timeout.</exception>
        /// <exception cref="Independentsoft.Exchange.ServiceConnectionException">Connection error.</exception>
        /// <exception cref="Independentsoft.Exchange.Exception">Exchange error.</exception>
        /// <exception cref="System.Exception">Unexpected error.</exception>
        public GetSharingFolderResponse GetSharingFolder(string smtpAddress, SharingDataType type)
        {
            return GetSharingFolder(smtpAddress, type, null);
        }

        /// <summary>
        ///  Gets folder information for a person or a group that is publishing folders for others to open in their mailbox.
        /// </summary>
        /// <param name="smtpAddress">SMTP address of the person that publishes folders.</param>
        /// <param name="sharedFolderId">The unique identifier of the shared folder.</param>
        /// <returns>GetSharingFolderResponse.</returns>
        /// <exception cref="Independentsoft.Exchange.ServiceRequestException">Exchange service error.</exception>
        /// <exception cref="Independentsoft.Exchange.ServiceRequestTimeoutException">Request timeout.</exception>
        /// <exception cref="Independentsoft.Exchange.ServiceConnectionException">Connection error.</exception>
        /// <exception cref="Independentsoft.Exchange.Exception">Exchange error.</exception>
        /// <exception cref="System.Exception">Unexpected error.</exception>
        public GetSharingFolderResponse GetSharingFolder(string smtpAddress, string sharedFolderId)
        {
            // Passing SharingDataType.None means the DataType element is left out. In that case
            // the folder is selected only by sharedFolderId.
            return GetSharingFolder(smtpAddress, SharingDataType.None, sharedFolderId);
        }

        /// <summary>
        ///  Gets folder information for a person or a group that is publishing folders for others to open in their mailbox.
        /// </summary>
        /// <param name="smtpAddress">SMTP address of the person that publishes folders.</param>
        /// <param name="type">Shared data type.</param>
        /// <param name="sharedFolderId">The unique identifier of the shared folder.</param>
        /// <returns>GetSharingFolderResponse.</returns>
        /// <exception cref="Independentsoft.Exchange.ServiceRequestException">Exchange service error.</exception>
        /// <exception cref="Independentsoft.Exchange.ServiceRequestTimeoutException">Request timeout.</exception>
        /// <exception cref="Independentsoft.Exchange.ServiceConnectionException">Connection error.</exception>
        /// <exception cref="Independentsoft.Exchange.Exception">Exchange error.</exception>
        /// <exception cref="System.Exception">Unexpected error.</exception>
        public GetSharingFolderResponse GetSharingFolder(string smtpAddress, SharingDataType type, string sharedFolderId)
        {
            return GetSharingFolderImplementation(smtpAddress, type, sharedFolderId);
        }

        /// <summary>
        /// Builds a GetSharingFolder request. Each of the three fields is written only when it is
        /// given, so a call with all of them absent sends an empty element.
        /// </summary>
        private GetSharingFolderResponse GetSharingFolderImplementation(string smtpAddress, SharingDataType type, string sharedFolderId)
        {
            string request = "<GetSharingFolder xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\" xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">";

            if (smtpAddress != null)
            {
                request += "<SmtpAddress>" + Util.EncodeEscapeCharacters(smtpAddress) + "</SmtpAddress>";
            }

            // SharingDataType.None is the sentinel for "no data type" and is never serialized.
            if (type != SharingDataType.None)
            {
                request += "<DataType>" + EnumUtil.ParseSharingDataType(type) + "</DataType>";
            }

            if (sharedFolderId != null)
            {
                request += "<SharedFolderId>" + Util.EncodeEscapeCharacters(sharedFolderId) + "</SharedFolderId>";
            }

            request += "</GetSharingFolder>";

            GetSharingFolderResponse response;

            try
            {
                using (HttpResponse httpWebResponse = SendRequest(request))
                {
                    using (Stream stream = httpWebResponse.GetResponseStream())
                    {
                        response = new GetSharingFolderResponse(stream);
                    }
                }
            }
            catch (WebException webException)
            {
                // Transport failures are turned into library exceptions, carrying the request
                // text.
                throw ParseWebException(webException, request);
            }
            catch (System.Exception)
            {
                throw;
            }

            // An error response class is raised as a ServiceRequestException.
            if (response.ResponseClass == ResponseClass.Error)
            {
                string code = EnumUtil.ParseResponseCode(response.ResponseCode);
                string message = response.Message;
                string xmlMessage = response.XmlMessage;
                ServerVersionInfo serverVersionInfo = response.ServerVersionInfo;

                throw new ServiceRequestException(code, message, xmlMessage, request, serverVersionInfo);
            }

            return response;
        }

        /// <summary>
        ///  Gets sharing meta data for a sharing invitation or refresh operation.
        /// </summary>
        /// <param name="folderId">Identifier of the folder that is being shared.</param>
        /// <param name="senderSmtpAddress">SMTP address of the mailbox that is sharing the folder.</param>
        /// <param name="recipients">SMTP addresses of recipients of the sharing invitation.</param>
        /// <returns>GetSharingMetadataResponse.</returns>
        /// <exception cref="Independentsoft.Exchange.ServiceRequestException">Exchange service error.</exception>
        /// <exception cref="Independentsoft.Exchange.ServiceRequestTimeoutException">Request timeout.</exception>
        /// <exception cref="Independentsoft.Exchange.ServiceConnectionException">Connection error.</exception>
        /// <exception cref="Independentsoft.Exchange.Exception">Exchange error.</exception>
        /// <exception cref="System.Exception">Unexpected error.</exception>
        public GetSharingMetadataResponse GetSharingMetadata(FolderId folderId, string senderSmtpAddress, IList<string> recipients)
        {
            return GetSharingMetadataImplementation(folderId, senderSmtpAddress, recipients);
        }

        /// <summary>
        /// Builds a GetSharingMetadata request. The folder id is serialized under the element name
        /// IdOfFolderToShare.
        /// </summary>
        private GetSharingMetadataResponse GetSharingMetadataImplementation(FolderId folderId, string senderSmtpAddress, IList<string> recipients)
        {
            string request = "<GetSharingMetadata xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\" xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">";

            if (folderId != null)
            {
                request += folderId.ToXml("IdOfFolderToShare");
            }

            if (senderSmtpAddress != null)
            {
                request += "<SenderSmtpAddress>" + Util.EncodeEscapeCharacters(senderSmtpAddress) + "</SenderSmtpAddress>";
            }

            // A null or empty recipient list leaves out the Recipients element entirely.
            if (recipients != null && recipients.Count > 0)
            {
                request += "<Recipients>";

                for (int i = 0; i < recipients.Count; i++)
                {
                    // Null entries are skipped. A list made only of nulls therefore produces an
                    // empty Recipients element.
                    if (recipients[i] != null)
                    {
                        request += "<t:SmtpAddress>" + Util.EncodeEscapeCharacters(recipients[i]) + "</t:SmtpAddress>";
                    }
                }

                request += "</Recipients>";
            }

            request += "</GetSharingMetadata>";


            GetSharingMetadataResponse response;

            try
            {
                using (HttpResponse httpWebResponse = SendRequest(request))
                {
                    using (Stream stream = httpWebResponse.GetResponseStream())
                    {
                        response = new GetSharingMetadataResponse(stream);
                    }
                }
            }
            catch (WebException webException)
            {
                // Transport failures are turned into library exceptions, carrying the request
                // text.
                throw ParseWebException(webException, request);
            }
            catch (System.Exception)
            {
                throw;
            }

            // An error response class is raised as a ServiceRequestException.
            if (response.ResponseClass == ResponseClass.Error)
            {
                string code = EnumUtil.ParseResponseCode(response.ResponseCode);
                string message = response.Message;
                string xmlMessage = response.XmlMessage;
                ServerVersionInfo serverVersionInfo = response.ServerVersionInfo;

                throw new ServiceRequestException(code, message, xmlMessage, request, serverVersionInfo);
            }

            return response;
        }

        /// <summary>
        /// The RefreshSharingFolder operation retrieves updates to a folder that is being shared.
        /// </summary>
        /// <param name="folderId">Identifier of the sharing folder on a receiving client.</param>
        /// <returns>Response.</returns>
        /// <exception cref="Independentsoft.Exchange.ServiceRequestException">Exchange service error.</exception>
        /// <exception cref="Independentsoft.Exchange.ServiceRequestTimeoutException">Request timeout.</exception>
        /// <exception cref="Independentsoft.Exchange.ServiceConnectionException">Connection error.</exception>
        /// <exception cref="Independentsoft.Exchange.Exception">Exchange error.</exception>
        /// <exception cref="System.Exception">Unexpected error.</exception>
        public Response RefreshSharingFolder(FolderId folderId)
        {
            return RefreshSharingFolderImplementation(folderId);
        }

        /// <summary>
        /// Builds a RefreshSharingFolder request. A null folder id sends the element with no
        /// SharingFolderId.
        /// </summary>
        private Response RefreshSharingFolderImplementation(FolderId folderId)
        {
            string request = "<RefreshSharingFolder xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\" xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">";

            if (folderId != null)
            {
                request += folderId.ToXml("SharingFolderId");
            }

            request += "</RefreshSharingFolder>";

            Response response;

            try
            {
                using (HttpResponse httpWebResponse = SendRequest(request))
                {
                    using (Stream stream = httpWebResponse.GetResponseStream())
                    {
                        // Only the first parsed response message is used. Indexing with [0] throws
                        // if the parser returns none.
                        response = ParseResponse(stream, "RefreshSharingFolderResponse")[0];
                    }
                }
            }
            catch (WebException webException)
            {
                // Transport failures are turned into library exceptions, carrying the request
                // text.
                throw ParseWebException(webException, request);
            }
            catch (System.Exception)
            {
                throw;
            }

            // An error response class is raised as a ServiceRequestException.
            if (response.ResponseClass == ResponseClass.Error)
            {
                string code = EnumUtil.ParseResponseCode(response.ResponseCode);
                string message = response.Message;
                string xmlMessage = response.XmlMessage;
                ServerVersionInfo serverVersionInfo = response.ServerVersionInfo;

                throw new ServiceRequestException(code, message, xmlMessage, request, serverVersionInfo);
            }

            return response;
        }

        /// <summary>
        /// The GetMailTips operation retrieves the MailTip information that's available for each of the specified recipients.
        /// </summary>
        /// <param name="sender">Email address of the user submitting the request.</param>
        /// <param name="recipients">Email addresses of the recipients for which you want to retrieve MailTip information (up to 150 recipients).</param>
        /// <returns>GetMailTipsResponse.</returns>
        /// <exception cref="Independentsoft.Exchange.ServiceRequestException">Exchange service error.</exception>
        /// <exception cref="Independentsoft.Exchange.ServiceRequestTimeoutException">Request timeout.</exception>
        /// <exception cref="Independentsoft.Exchange.ServiceConnectionException">Connection error.</exception>
        /// <exception cref="Independentsoft.Exchange.Exception">Exchange error.</exception>
        /// <exception cref="System.Exception">Unexpected error.</exception>
        public GetMailTipsResponse GetMailTips(Mailbox sender, IList<Mailbox> recipients)
        {
            // This overload defaults to requesting every MailTip type.
            return GetMailTips(sender, recipients, MailTipType.All);
        }

        /// <summary>
        /// The GetMailTips operation retrieves the MailTip information that's available for each of the specified recipients.
        /// </summary>
        /// <param name="sender">Email address of the user submitting the request.</param>
        /// <param name="recipients">Email addresses of the recipients for which you want to retrieve MailTip information (up to 150 recipients).</param>
        /// <param name="type">Type of MailTip that to retrieve.</param>
        /// <returns>GetMailTipsResponse.</returns>
        /// <exception cref="Independentsoft.Exchange.ServiceRequestException">Exchange service error.</exception>
        /// <exception cref="Independentsoft.Exchange.ServiceRequestTimeoutException">Request timeout.</exception>
        /// <exception cref="Independentsoft.Exchange.ServiceConnectionException">Connection error.</exception>
        /// <exception cref="Independentsoft.Exchange.Exception">Exchange error.</exception>
        /// <exception cref="System.Exception">Unexpected error.</exception>
        public GetMailTipsResponse GetMailTips(Mailbox sender, IList<Mailbox> recipients, MailTipType type)
        {
            return GetMailTipsImplementation(sender, recipients, type);
        }

        /// <summary>
        /// Builds a GetMailTips request. The sender is written as SendingAs, then the recipients,
        /// then MailTipsRequested, which is always present.
        /// </summary>
        private GetMailTipsResponse GetMailTipsImplementation(Mailbox sender, IList<Mailbox> recipients, MailTipType type)
        {
            string request = "<GetMailTips xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\" xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">";

            if (sender != null)
            {
                request += sender.ToXml("SendingAs");
            }

            // A null or empty recipient list leaves out the Recipients element.
            if (recipients != null && recipients.Count > 0)
            {
                request += "<Recipients>";

                for (int i = 0; i < recipients.Count; i++)
                {
                    // Null recipients are skipped. The remaining ones are written as t:Mailbox
                    // elements, prefixed with the types namespace declared on the root.
                    if (recipients[i] != null)
                    {
                        request += recipients[i].ToXml("t:Mailbox");
                    }
                }

                request += "</Recipients>";
            }

            // MailTipsRequested is always sent and is appended after Recipients.
            request += "<MailTipsRequested>" + EnumUtil.ParseMailTipType(type) + "</MailTipsRequested>";
            request += "</GetMailTips>";

            GetMailTipsResponse response;

            try
            {
                using (HttpResponse httpWebResponse = SendRequest(request))
                {
                    using (Stream stream = httpWebResponse.GetResponseStream())
                    {
                        response = new GetMailTipsResponse(stream);
                    }
                }
            }
            catch (WebException webException)
            {
                // Transport failures are turned into library exceptions, carrying the request
                // text.
                throw ParseWebException(webException, request);
            }
            catch (System.Exception)
            {
                throw;
            }

            // An error response class is raised as a ServiceRequestException.
            if (response.ResponseClass == ResponseClass.Error)
            {
                string code = EnumUtil.ParseResponseCode(response.ResponseCode);
                string message = response.Message;
                string xmlMessage = response.XmlMessage;
                ServerVersionInfo serverVersionInfo = response.ServerVersionInfo;

                throw new ServiceRequestException(code, message, xmlMessage, request, serverVersionInfo);
            }

            return response;
        }

        /// <summary>
        /// The GetUserConfiguration operation retrieves personal settings stored for another user with the CreateUserConfiguration and UpdateUserConfiguration operations.
        /// </summary>
        /// <param name="name">The name and location of the user configuration to retrieve.</param>
        /// <returns>GetUserConfigurationResponse.</returns>
        /// <exception cref="Independentsoft.Exchange.ServiceRequestException">Exchange service error.</exception>
        /// <exception cref="Independentsoft.Exchange.ServiceRequestTimeoutException">Request timeout.</exception>
        /// <exception cref="Independentsoft.Exchange.ServiceConnectionException">Connection error.</exception>
        /// <exception cref="Independentsoft.Exchange.Exception">Exchange error.</exception>
        /// <exception cref="System.Exception">Unexpected error.</exception>
        public GetUserConfigurationResponse GetUserConfiguration(UserConfigurationName name)
        {
            // This overload asks for all parts of the configuration.
            return GetUserConfigurationImplementation(name, UserConfigurationProperty.All);
        }

        /// <summary>
        /// The GetUserConfiguration operation retrieves personal settings stored for another user with the CreateUserConfiguration and UpdateUserConfiguration operations.
        /// </summary>
        /// <param name="name">The name and location of the user configuration to retrieve.</param>
        /// <param name="property">The part of the user configuration content to return.</param>
        /// <returns>GetUserConfigurationResponse.</returns>
        /// <exception cref="Independentsoft.Exchange.ServiceRequestException">Exchange service error.</exception>
        /// <exception cref="Independentsoft.Exchange.ServiceRequestTimeoutException">Request timeout.</exception>
        /// <exception cref="Independentsoft.Exchange.ServiceConnectionException">Connection error.</exception>
        /// <exception cref="Independentsoft.Exchange.Exception">Exchange error.</exception>
        /// <exception cref="System.Exception">Unexpected error.</exception>
        public GetUserConfigurationResponse GetUserConfiguration(UserConfigurationName name, UserConfigurationProperty property)
        {
            return GetUserConfigurationImplementation(name, property);
        }

        /// <summary>
        /// Builds a GetUserConfiguration request. UserConfigurationProperties is always written,
        /// after the name.
        /// </summary>
        private GetUserConfigurationResponse GetUserConfigurationImplementation(UserConfigurationName name, UserConfigurationProperty property)
        {
            string request = "<GetUserConfiguration xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\" xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">";

            if (name != null)
            {
                request += name.ToXml("UserConfigurationName");
            }

            request += "<UserConfigurationProperties>" + EnumUtil.ParseUserConfigurationProperty(property) + "</UserConfigurationProperties>";
            request += "</GetUserConfiguration>";

            GetUserConfigurationResponse response;

            try
            {
                using (HttpResponse httpWebResponse = SendRequest(request))
                {
                    using (Stream stream = httpWebResponse.GetResponseStream())
                    {
                        response = new GetUserConfigurationResponse(stream);
                    }
                }
            }
            catch (WebException webException)
            {
                // Transport failures are turned into library exceptions, carrying the request
                // text.
                throw ParseWebException(webException, request);
            }
            catch (System.Exception)
            {
                throw;
            }

            // An error response class is raised as a ServiceRequestException.
            if (response.ResponseClass == ResponseClass.Error)
            {
                string code = EnumUtil.ParseResponseCode(response.ResponseCode);
                string message = response.Message;
                string xmlMessage = response.XmlMessage;
                ServerVersionInfo serverVersionInfo = response.ServerVersionInfo;

                throw new ServiceRequestException(code, message, xmlMessage, request, serverVersionInfo);
            }

            return response;
        }

        /// <summary>
        /// The CreateUserConfiguration operation creates a configuration file to store personalized settings for a user.
        /// </summary>
        /// <param name="userConfiguration">User configuration to create.</param>
        /// <returns>Response.</returns>
        /// <exception cref="Independentsoft.Exchange.ServiceRequestException">Exchange service error.</exception>
        /// <exception cref="Independentsoft.Exchange.ServiceRequestTimeoutException">Request timeout.</exception>
        /// <exception cref="Independentsoft.Exchange.ServiceConnectionException">Connection error.</exception>
        /// <exception cref="Independentsoft.Exchange.Exception">Exchange error.</exception>
        /// <exception cref="System.Exception">Unexpected error.</exception>
        public Response CreateUserConfiguration(UserConfiguration userConfiguration)
        {
            return CreateUserConfigurationImplementation(userConfiguration);
        }

        /// <summary>
        /// Builds a CreateUserConfiguration request.
        /// </summary>
        private Response CreateUserConfigurationImplementation(UserConfiguration userConfiguration)
        {       
            // The xsi prefix is declared on the root element so that markup produced by
            // userConfiguration.ToXml() can use it.
            string request = "<CreateUserConfiguration xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\" xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">";

            if (userConfiguration != null)
            {
                request += userConfiguration.ToXml();
            }

            request += "</CreateUserConfiguration>";

            Response response;

            try
            {
                using (HttpResponse httpWebResponse = SendRequest(request))
                {
                    using (Stream stream = httpWebResponse.GetResponseStream())
                    {
                        // Only the first parsed response message is used. Indexing with [0] throws
                        // if the parser returns none.
                        response = ParseResponse(stream, "CreateUserConfigurationResponseMessage")[0];
                    }
                }
            }
            catch (WebException webException)
            {
                // Transport failures are turned into library exceptions, carrying the request
                // text.
                throw ParseWebException(webException, request);
            }
            catch (System.Exception)
            {
                throw;
            }

            // An error response class is raised as a ServiceRequestException.
            if (response.ResponseClass == ResponseClass.Error)
            {
                string code = EnumUtil.ParseResponseCode(response.ResponseCode);
                string message = response.Message;
                string xmlMessage = response.XmlMessage;
                ServerVersionInfo serverVersionInfo = response.ServerVersionInfo;

                throw new ServiceRequestException(code, message, xmlMessage, request, serverVersionInfo);
            }

            return response;
        }

        /// <summary>
        /// The UpdateUserConfiguration operation updates the configuration file for the user, or changes personalized settings for another user.
        /// </summary>
        /// <param name="userConfiguration">User configuration to update.</param>
        /// <returns>Response.</returns>
        /// <exception cref="Independentsoft.Exchange.ServiceRequestException">Exchange service error.</exception>
        /// <exception cref="Independentsoft.Exchange.ServiceRequestTimeoutException">Request timeout.</exception>
        /// <exception cref="Independentsoft.Exchange.ServiceConnectionException">Connection error.</exception>
        /// <exception cref="Independentsoft.Exchange.Exception">Exchange error.</exception>
        /// <exception cref="System.Exception">Unexpected error.</exception>
        public Response UpdateUserConfiguration(UserConfiguration userConfiguration)
        {
            return UpdateUserConfigurationConfigurationImplementation(userConfiguration);
        }

        /// <summary>
        /// Builds an UpdateUserConfiguration request. The root declares xsi, as the create request
        /// does, for the configuration markup.
        /// </summary>
        private Response UpdateUserConfigurationConfigurationImplementation(UserConfiguration userConfiguration)
        {
            string request = "<UpdateUserConfiguration xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\" xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">";

            if (userConfiguration != null)
            {
                request += userConfiguration.ToXml();
            }

            request += "</UpdateUserConfiguration>";

            Response response;

            try
            {
                using (HttpResponse httpWebResponse = SendRequest(request))
                {
                    using (Stream stream = httpWebResponse.GetResponseStream())
                    {
                        // Only the first parsed response message is used. Indexing with [0] throws
                        // if the parser returns none.
                        response = ParseResponse(stream, "UpdateUserConfigurationResponseMessage")[0];
                    }
                }
            }
            catch (WebException webException)
            {
                // Transport failures are turned into library exceptions, carrying the request
                // text.
                throw ParseWebException(webException, request);
            }
            catch (System.Exception)
            {
                throw;
            }

            // An error response class is raised as a ServiceRequestException.
            if (response.ResponseClass == ResponseClass.Error)
            {
                string code = EnumUtil.ParseResponseCode(response.ResponseCode);
                string message = response.Message;
                string xmlMessage = response.XmlMessage;
                ServerVersionInfo serverVersionInfo = response.ServerVersionInfo;

                throw new ServiceRequestException(code, message, xmlMessage, request, serverVersionInfo);
            }

            return response;
        }

        /// <summary>
        /// The DeleteUserConfiguration operation deletes the contents of the user configuration.
        /// </summary>
        /// <param name="name">The name and location of the user configuration to be deleted.</param>
        /// <returns>Response.</returns>
        /// <exception cref="Independentsoft.Exchange.ServiceRequestException">Exchange service error.</exception>
        /// <exception cref="Independentsoft.Exchange.ServiceRequestTimeoutException">Request timeout.</exception>
        /// <exception cref="Independentsoft.Exchange.ServiceConnectionException">Connection error.</exception>
        /// <exception cref="Independentsoft.Exchange.Exception">Exchange error.</exception>
        /// <exception cref="System.Exception">Unexpected error.</exception>
        public Response DeleteUserConfiguration(UserConfigurationName name)
        {
            return DeleteUserConfigurationConfigurationImplementation(name);
        }

        /// <summary>
        /// Builds a DeleteUserConfiguration request. A null name sends the element with no
        /// UserConfigurationName.
        /// </summary>
        private Response DeleteUserConfigurationConfigurationImplementation(UserConfigurationName name)
        {
            string request = "<DeleteUserConfiguration xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\" xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">";

            if (name != null)
            {
                request += name.ToXml("UserConfigurationName");
            }

            request += "</DeleteUserConfiguration>";

            Response response;

            try
            {
                using (HttpResponse httpWebResponse = SendRequest(request))
                {
                    using (Stream stream = httpWebResponse.GetResponseStream())
                    {
                        // Only the first parsed response message is used. Indexing with [0] throws
                        // if the parser returns none.
                        response = ParseResponse(stream, "DeleteUserConfigurationResponseMessage")[0];
                    }
                }
            }
            catch (WebException webException)
            {
                // Transport failures are turned into library exceptions, carrying the request
                // text.
                throw ParseWebException(webException, request);
            }
            catch (System.Exception)
            {
                throw;
            }

            // An error response class is raised as a ServiceRequestException.
            if (response.ResponseClass == ResponseClass.Error)
            {
                string code = EnumUtil.ParseResponseCode(response.ResponseCode);
                string message = response.Message;
                string xmlMessage = response.XmlMessage;
                ServerVersionInfo serverVersionInfo = response.ServerVersionInfo;

                throw new ServiceRequestException(code, message, xmlMessage, request, serverVersionInfo);
            }

            return response;
        }

        /// <summary>
        /// The ConvertId operation is used to convert represents Exchange identifiers between formats.
        /// </summary>
        /// <param name="sourceId">Source identifier.</param>
        /// <param name="destinationFormat">Destination identifier format.</param>
        /// <returns>ConvertIdResponse.</returns>
        /// <exception cref="Independentsoft.Exchange.ServiceRequestException">Exchange service error.</exception>
        /// <exception cref="Independentsoft.Exchange.ServiceRequestTimeoutException">Request timeout.</exception>
        /// <exception cref="Independentsoft.Exchange.ServiceConnectionException">Connection error.</exception>
        /// <exception cref="Independentsoft.Exchange.Exception">Exchange error.</exception>
        /// <exception cref="System.Exception">Unexpected error.</exception>
        public ConvertIdResponse ConvertId(SourceId sourceId, IdFormat destinationFormat)
        {
            // A single id is wrapped in a one-element list. Because the list has exactly one
            // entry, an error for it is raised as an exception by the implementation rather than
            // returned.
            IList<SourceId> list = new List<SourceId>();
            list.Add(sourceId);
            return ConvertId(list, destinationFormat)[0];
        }

        /// <summary>
        /// The ConvertId operation is used to convert represents Exchange identifiers between formats.
        /// </summary>
        /// <param name="sourceIds">Source identifiers.</param>
        /// <param name="destinationFormat">Destination identifiers format.</param>
        /// <returns>List of ConvertIdResponse.</returns>
        /// <exception cref="Independentsoft.Exchange.ServiceRequestException">Exchange service error.</exception>
        /// <exception cref="Independentsoft.Exchange.ServiceRequestTimeoutException">Request timeout.</exception>
        /// <exception cref="Independentsoft.Exchange.ServiceConnectionException">Connection error.</exception>
        /// <exception cref="Independentsoft.Exchange.Exception">Exchange error.</exception>
        /// <exception cref="System.Exception">Unexpected error.</exception>
        public IList<ConvertIdResponse> ConvertId(IList<SourceId> sourceIds, IdFormat destinationFormat)
        {
            return ConvertIdImplementation(sourceIds, destinationFormat);
        }

        /// <summary>
        /// Converts a batch of ids in one request. A null list throws ArgumentNullException before
        /// anything is sent. Each entry serializes itself, so a null entry fails while the request
        /// is being built.
        /// </summary>
        private IList<ConvertIdResponse> ConvertIdImplementation(IList<SourceId> sourceIds, IdFormat destinationFormat)
        {
            if (sourceIds == null)
            {
                throw new ArgumentNullException(nameof(sourceIds));
            }

            // The destination format is sent as an attribute of the ConvertId root element, not as
            // a child element.
            string destinationFormatAttribute = "DestinationFormat=\"" + EnumUtil.ParseIdFormat(destinationFormat) + "\"";

            string request = "<ConvertId " + destinationFormatAttribute + " xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\" xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">";

            request += "<SourceIds>";

            for (int i = 0; i < sourceIds.Count; i++)
            {
                request += sourceIds[i].ToXml();
            }

            request += "</SourceIds>";

            request += "</ConvertId>";

            IList<ConvertIdResponse> response;

            try
            {
                using (HttpResponse httpWebResponse = SendRequest(request))
                {
                    using (Stream stream = httpWebResponse.GetResponseStream())
                    {
                        response = ParseConvertIdResponse(stream);
                    }
                }
            }
            catch (WebException webException)
            {
                // Transport failures are turned into library exceptions, carrying the request
                // text.
                throw ParseWebException(webException, request);
            }
            catch (System.Exception)
            {
                throw;
            }

            // An exception is raised only when exactly one result comes back and that result is an
            // error. With several results, per-id errors are returned in the list, and the caller
            // must check each ResponseClass.
            if (response.Count == 1 && response[0].ResponseClass == ResponseClass.Error)
            {
                string code = EnumUtil.ParseResponseCode(response[0].ResponseCode);
                string message = response[0].Message;
                string xmlMessage = response[0].XmlMessage;
                ServerVersionInfo serverVersionInfo = response[0].ServerVersionInfo;

                throw new ServiceRequestException(code, message, xmlMessage, request, serverVersionInfo);
            }

            return response;
        }

        /// <summary>
        /// The ResolveNames operation resolves an ambiguous email name using Active Directory Domain Services (AD DS) or the offline address book (OAB).
        /// </summary>
        /// <param name="name">An ambiguous recipient name to resolve.</param>
        /// <returns>ResolveNamesResponse.</returns>
        /// <exception cref="Independentsoft.Exchange.ServiceRequestException">Exchange service error.</exception>
        /// <exception cref="Independentsoft.Exchange.ServiceRequestTimeoutException">Request timeout.</exception>
        /// <exception cref="Independentsoft.Exchange.ServiceConnectionException">Connection error.</exception>
        /// <exception cref="Independentsoft.Exchange.Exception">Exchange error.</exception>
        /// <exception cref="System.Exception">Unexpected error.</exception>
        public ResolveNamesResponse ResolveNames(string name)
        {
            // This overload chain defaults to no parent folder, no full contact data,
            // ResolveNamesSearchScope.None and ContactDataShapeType.None. The None values are
            // never serialized.
            return ResolveNames(name, null);
        }

        /// <summary>
        /// The ResolveNames operation resolves an ambiguous email name using Active Directory Domain Services (AD DS) or the offline address book (OAB).
        /// </summary>
        /// <param name="name">An ambiguous recipient name to resolve.</param>
        /// <param name="parentFolderId">A folder with up to 100 contacts folders in which the ResolveNames operation searches for the recipient email name.</param>
        /// <returns>ResolveNamesResponse.</returns>
        /// <exception cref="Independentsoft.Exchange.ServiceRequestException">Exchange service error.</exception>
        /// <exception cref="Independentsoft.Exchange.ServiceRequestTimeoutException">Request timeout.</exception>
        /// <exception cref="Independentsoft.Exchange.ServiceConnectionException">Connection error.</exception>
        /// <exception cref="Independentsoft.Exchange.Exception">Exchange error.</exception>
        /// <exception cref="System.Exception">Unexpected error.</exception>
        public ResolveNamesResponse ResolveNames(string name, FolderId parentFolderId)
        {
            return ResolveNames(name, parentFolderId, false);
        }

        /// <summary>
        /// The ResolveNames operation resolves an ambiguous email name using Active Directory Domain Services (AD DS) or the offline address book (OAB).
        /// </summary>
        /// <param name="name">An ambiguous recipient name to resolve.</param>
        /// <param name="returnFullContactData">true if indicates that the ResolveNames operation should return full contact data for each matching address book entry; otherwise false.</param>
        /// <returns>ResolveNamesResponse.</returns>
        /// <exception cref="Independentsoft.Exchange.ServiceRequestException">Exchange service error.</exception>
        /// <exception cref="Independentsoft.Exchange.ServiceRequestTimeoutException">Request timeout.</exception>
        /// <exception cref="Independentsoft.Exchange.ServiceConnectionException">Connection error.</exception>
        /// <exception cref="Independentsoft.Exchange.Exception">Exchange error.</exception>
        /// <exception cref="System.Exception">Unexpected error.</exception>
        public ResolveNamesResponse ResolveNames(string name, bool returnFullContactData)
        {
            return ResolveNames(name, null, returnFullContactData, ResolveNamesSearchScope.None);
        }

        /// <summary>
        /// The ResolveNames operation resolves an ambiguous email name using Active Directory Domain Services (AD DS) or the offline address book (OAB).
        /// </summary>
        /// <param name="name">An ambiguous recipient name to resolve.</param>
        /// <param name="searchScope">Search scope</param>
        /// <returns>ResolveNamesResponse.</returns>
        /// <exception cref="Independentsoft.Exchange.ServiceRequestException">Exchange service error.</exception>
        /// <exception cref="Independentsoft.Exchange.ServiceRequestTimeoutException">Request timeout.</exception>
        /// <exception cref="Independentsoft.Exchange.ServiceConnectionException">Connection error.</exception>
        /// <exception cref="Independentsoft.Exchange.Exception">Exchange error.</exception>
        /// <exception cref="System.Exception">Unexpected error.</exception>
        public ResolveNamesResponse ResolveNames(string name, ResolveNamesSearchScope searchScope)
        {
            return ResolveNames(name, null, false, searchScope);
        }

        /// <summary>
        /// The ResolveNames operation resolves an ambiguous email name using Active Directory Domain Services (AD DS) or the offline address book (OAB).
        /// </summary>
        /// <param name="name">An ambiguous recipient name to resolve.</param>
        /// <param name="parentFolderId">A folder with up to 100 contacts folders in which the ResolveNames operation searches for the recipient email name.</param>
        /// <param name="returnFullContactData">true if indicates that the ResolveNames operation should return full contact data for each matching address book entry; otherwise false.</param>
        /// <returns>ResolveNamesResponse.</returns>
        /// <exception cref="Independentsoft.Exchange.ServiceRequestException">Exchange service error.</exception>
        /// <exception cref="Independentsoft.Exchange.ServiceRequestTimeoutException">Request timeout.</exception>
        /// <exception cref="Independentsoft.Exchange.ServiceConnectionException">Connection error.</exception>
        /// <exception cref="Independentsoft.Exchange.Exception">Exchange error.</exception>
        /// <exception cref="System.Exception">Unexpected error.</exception>
        public ResolveNamesResponse ResolveNames(string name, FolderId parentFolderId, bool returnFullContactData)
        {
            return ResolveNames(name, parentFolderId, returnFullContactData, ResolveNamesSearchScope.None);
        }

        /// <summary>
        /// The ResolveNames operation resolves an ambiguous email name using Active Directory Domain Services (AD DS) or the offline address book (OAB).
        /// </summary>
        /// <param name="name">An ambiguous recipient name to resolve.</param>
        /// <param name="parentFolderId">A folder with up to 100 contacts folders in which the ResolveNames operation searches for the recipient email name.</param>
        /// <param name="searchScope">Search scope</param>
        /// <returns>ResolveNamesResponse.</returns>
        /// <exception cref="Independentsoft.Exchange.ServiceRequestException">Exchange service error.</exception>
        /// <exception cref="Independentsoft.Exchange.ServiceRequestTimeoutException">Request timeout.</exception>
        /// <exception cref="Independentsoft.Exchange.ServiceConnectionException">Connection error.</exception>
        /// <exception cref="Independentsoft.Exchange.Exception">Exchange error.</exception>
        /// <exception cref="System.Exception">Unexpected error.</exception>
        public ResolveNamesResponse ResolveNames(string name, FolderId parentFolderId, ResolveNamesSearchScope searchScope)
        {
            return ResolveNames(name, parentFolderId, false, searchScope);
        }

        /// <summary>
        /// The ResolveNames operation resolves an ambiguous email name using Active Directory Domain Services (AD DS) or the offline address book (OAB).
        /// </summary>
        /// <param name="name">An ambiguous recipient name to resolve.</param>
        /// <param name="returnFullContactData">true if indicates that the ResolveNames operation should return full contact data for each matching address book entry; otherwise false.</param>
        /// <param name="searchScope">Search scope</param>
        /// <returns>ResolveNamesResponse.</returns>
        /// <exception cref="Independentsoft.Exchange.ServiceRequestException">Exchange service error.</exception>
        /// <exception cref="Independentsoft.Exchange.ServiceRequestTimeoutException">Request timeout.</exception>
        /// <exception cref="Independentsoft.Exchange.ServiceConnectionException">Connection error.</exception>
        /// <exception cref="Independentsoft.Exchange.Exception">Exchange error.</exception>
        /// <exception cref="System.Exception">Unexpected error.</exception>
        public ResolveNamesResponse ResolveNames(string name, bool returnFullContactData, ResolveNamesSearchScope searchScope)
        {
            return ResolveNames(name, null, returnFullContactData, searchScope, ContactDataShapeType.None);
        }

        /// <summary>
        /// The ResolveNames operation resolves an ambiguous email name using Active Directory Domain Services (AD DS) or the offline address book (OAB).
        /// </summary>
        /// <param name="name">An ambiguous recipient name to resolve.</param>
        /// <param name="returnFullContactData">true if indicates that the ResolveNames operation should return full contact data for each matching address book entry; otherwise false.</param>
        /// <param name="searchScope">Search scope</param>
        /// <param name="contactDataShape">Shape of the contact data to return in the response.</param>
        /// <returns>ResolveNamesResponse.</returns>
        /// <exception cref="Independentsoft.Exchange.ServiceRequestException">Exchange service error.</exception>
        /// <exception cref="Independentsoft.Exchange.ServiceRequestTimeoutException">Request timeout.</exception>
        /// <exception cref="Independentsoft.Exchange.ServiceConnectionException">Connection error.</exception>
        /// <exception cref="Independentsoft.Exchange.Exception">Exchange error.</exception>
        /// <exception cref="System.Exception">Unexpected error.</exception>
        public ResolveNamesResponse ResolveNames(string name, bool returnFullContactData, ResolveNamesSearchScope searchScope, ContactDataShapeType contactDataShape)
        {
            return ResolveNames(name, null, returnFullContactData, searchScope, contactDataShape);
        }

        /// <summary>
        /// The ResolveNames operation resolves an ambiguous email name using Active Directory Domain Services (AD DS) or the offline address book (OAB).
        /// </summary>
        /// <param name="name">An ambiguous recipient name to resolve.</param>
        /// <param name="parentFolderId">A folder with up to 100 contacts folders in which the ResolveNames operation searches for the recipient email name.</param>
        /// <param name="returnFullContactData">true if indicates that the ResolveNames operation should return full contact data for each matching address book entry; otherwise false.</param>
        /// <param name="searchScope">Search scope</param>
        /// <returns>ResolveNamesResponse.</returns>
        /// <exception cref="Independentsoft.Exchange.ServiceRequestException">Exchange service error.</exception>
        /// <exception cref="Independentsoft.Exchange.ServiceRequestTimeoutException">Request timeout.</exception>
        /// <exception cref="Independentsoft.Exchange.ServiceConnectionException">Connection error.</exception>
        /// <exception cref="Independentsoft.Exchange.Exception">Exchange error.</exception>
        /// <exception cref="System.Exception">Unexpected error.</exception>
        public ResolveNamesResponse ResolveNames(string name, FolderId parentFolderId, bool returnFullContactData, ResolveNamesSearchScope searchScope)
        {
            return ResolveNamesImplementation(name, parentFolderId, returnFullContactData, searchScope, ContactDataShapeType.None);
        }

        /// <summary>
        /// The ResolveNames operation resolves an ambiguous email name using Active Directory Domain Services (AD DS) or the offline address book (OAB).
        /// </summary>
        /// <param name="name">An ambiguous recipient name to resolve.</param>
        /// <param name="parentFolderId">A folder with up to 100 contacts folders in which the ResolveNames operation searches for the recipient email name.</param>
        /// <param name="returnFullContactData">true if indicates that the ResolveNames operation should return full contact data for each matching address book entry; otherwise false.</param>
        /// <param name="searchScope">Search scope</param>
        /// <param name="contactDataShape">Shape of the contact data to return in the response.</param>
        /// <returns>ResolveNamesResponse.</returns>
        /// <exception cref="Independentsoft.Exchange.ServiceRequestException">Exchange service error.</exception>
        /// <exception cref="Independentsoft.Exchange.ServiceRequestTimeoutException">Request timeout.</exception>
        /// <exception cref="Independentsoft.Exchange.ServiceConnectionException">Connection error.</exception>
        /// <exception cref="Independentsoft.Exchange.Exception">Exchange error.</exception>
        /// <exception cref="System.Exception">Unexpected error.</exception>
        public ResolveNamesResponse ResolveNames(string name, FolderId parentFolderId, bool returnFullContactData, ResolveNamesSearchScope searchScope, ContactDataShapeType contactDataShape)
        {
            return ResolveNamesImplementation(name, parentFolderId, returnFullContactData, searchScope, contactDataShape);
        }

        /// <summary>
        /// Builds a ResolveNames request. Options are written as attributes of the root element,
        /// and UnresolvedEntry is always written last.
        /// </summary>
        private ResolveNamesResponse ResolveNamesImplementation(string name, FolderId parentFolderId, bool returnFullContactData, ResolveNamesSearchScope searchScope, ContactDataShapeType contactDataShape)
        {
            string returnFullContactDataAttribute = "";

            if (returnFullContactData)
            {
                // Each attribute string starts with its own space, so the strings can be joined
                // directly after the element name.
                returnFullContactDataAttribute = " ReturnFullContactData=\"true\"";
            }
            else
            {
                returnFullContactDataAttribute = " ReturnFullContactData=\"false\"";
            }

            string searchScopeAttribute = ""; 

            // ResolveNamesSearchScope.None leaves out the SearchScope attribute.
            if (searchScope != ResolveNamesSearchScope.None)
            {
                searchScopeAttribute = " SearchScope=\"" + EnumUtil.ParseResolveNamesSearchScope(searchScope) + "\"";
            }

            string contactDataShapeAttribute = ""; 

            // ContactDataShapeType.None leaves out the ContactDataShape attribute.
            if (contactDataShape != ContactDataShapeType.None)
            {
                contactDataShapeAttribute = " ContactDataShape=\"" + EnumUtil.ParseContactDataShapeType(contactDataShape) + "\"";
            }

            string request = "<ResolveNames" + returnFullContactDataAttribute + searchScopeAttribute + contactDataShapeAttribute + " xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\" xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">";

            // Only one parent folder can be given. It is wrapped in ParentFolderIds as a
            // t:FolderId element.
            if (parentFolderId != null)
            {
                request += "<ParentFolderIds>";
                request += parentFolderId.ToXml("t:FolderId");
                request += "</ParentFolderIds>";
            }

            // The name is always sent, escaped, whether or not a parent folder is given.
            request += "<UnresolvedEntry>" + Util.EncodeEscapeCharacters(name) + "</UnresolvedEntry>";
            request += "</ResolveNames>";

            ResolveNamesResponse response;

            try
            {
                using (HttpResponse httpWebResponse = SendRequest(request))
                {
                    using (Stream stream = httpWebResponse.GetResponseStream())
                    {
                        response = new ResolveNamesResponse(stream);
                    }
                }
            }
            catch (WebException webException)
            {
                // Transport failures are turned into library exceptions, carrying the request
                // text.
                throw ParseWebException(webException, request);
            }
            catch (System.Exception)
            {
                throw;
            }

            // An error response class is raised as a ServiceRequestException.
            if (response.ResponseClass == ResponseClass.Error)
            {
                string code = EnumUtil.ParseResponseCode(response.ResponseCode);
                string message = response.Message;
                string xmlMessage = response.XmlMessage;
                ServerVersionInfo serverVersionInfo = response.ServerVersionInfo;

                throw new ServiceRequestException(code, message, xmlMessage, request, serverVersionInfo);
            }

            return response;
        }

        /// <summary>
        /// The FindItem operation finds items in Mailbox.
        /// </summary>
        /// <param name="standardFolder">Standard folder.</param>
        /// <param name="propertyPaths">A list of item and folder paths representing the properties that you want to include in the response.</param>
        /// <returns>FindItemResponse.</returns>
        /// <exception cref="Independentsoft.Exchange.ServiceRequestException">Exchange service error.</exception>
        /// <exception cref="Independentsoft.Exchange.ServiceRequestTimeoutException">Request timeout.</exception>
        /// <exception cref="Independentsoft.Exchange.ServiceConnectionException">Connection error.</exception>
        /// <exception cref="Independentsoft.Exchange.Exception">Exchange error.</exception>
        /// <exception cref="System.Exception">Unexpected error.</exception>
        public FindItemResponse FindItem(StandardFolder standardFolder, IList<PropertyPath> propertyPaths)
        {
            // This overload defaults to no restriction and the other optional arguments to null,
            // and uses a shallow traversal.
            return FindItem(standardFolder, propertyPaths, null, null, (IList<PropertyOrder>)null, null, ItemQueryTraversal.Shallow);
        }

        /// <summary>
        /// The FindItem operation finds items in Mailbox.
        /// </summary>
        /// <param name="standardFolder">Standard folder.</param>
        /// <param name="propertyPaths">A list of item and folder paths representing the properties that you want to include in the response.</param>
        /// <param name="restriction">Search criteria used to restrict the scope of the results.</param>
        /// <returns>FindItemResponse.</returns>
        /// <exception cref="Independentsoft.Exchange.ServiceRequestException">Exchange service error.</exception>
        /// <exception cref="Independentsoft.Exchange.ServiceRequestTimeoutException">Request timeout.</exception>
        /// <exception cref="Independentsoft.Exchange.ServiceConnectionException">Connection error.</exception>
        /// <exception cref="Independentsoft.Exchange.Exception">Exchange error.</exception>
        /// <exception cref="System.Exception">Unexpected error.</exception>
        public FindItemResponse FindItem(StandardFolder standardFolder, IList<PropertyPath> propertyPaths, Restriction restriction)
        {
            // The other optional arguments default to null, and the traversal is shallow.
            return FindItem(standardFolder, propertyPaths, restriction, null, (IList<PropertyOrder>)null, null, ItemQueryTraversal.Shallow);
        }
    }
}
