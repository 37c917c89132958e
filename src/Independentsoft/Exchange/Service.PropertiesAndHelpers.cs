/*
 * Holds the connection settings of the service client as plain get/set properties over private
 * fields, and adds private helpers used around requests. ParseWebException turns an HTTP 500 reply
 * with an XML body into a ServiceRequestException and otherwise hands back the original
 * WebException. The filter methods remove property paths from item and folder requests according
 * to requestServerVersion, so that setting must be in place before they run.
 * CertificateValidationCallBack accepts a server certificate only when the TLS check found no
 * policy errors.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Security;
using System.Text;
using System.Xml;
using Rebex.Net;
using System.Security.Cryptography.X509Certificates;
using System.IO;

namespace Independentsoft.Exchange
{
	public partial class Service
	{ 
		public bool AllowAutoRedirect
		{
			get { return allowAutoRedirect; }
			set { allowAutoRedirect = value; }
		}

		public bool AllowWriteStreamBuffering
		{
			get { return allowWriteStreamBuffering; }
			set { allowWriteStreamBuffering = value; }
		}

		public bool SendChunked
		{
			get { return sendChunked; }
			set { sendChunked = value; }
		}

		public bool PreAuthenticate
		{
			get { return preAuthenticate; }
			set { preAuthenticate = value; }
		}

		public bool KeepAlive
		{
			get { return keepAlive; }
			set { keepAlive = value; }
		}

		public int Timeout
		{
			get { return timeout; }
			set { timeout = value; }
		}

		public CookieContainer CookieContainer
		{
			get { return cookieContainer; }
			set { cookieContainer = value; }
		}

		public X509Certificate ClientCertificate
		{
			get { return clientCertificate; }
			set { clientCertificate = value; }
		}

		public ICredentials Credentials
		{
			get { return credentials; }
			set { credentials = value; }
		}

		public string Url
		{
			get { return url; }
			set { url = value; }
		}

		public Encoding RequestEncoding
		{
			get { return requestEncoding; }
			set { requestEncoding = value; }
		}

		public Identity ExchangeImpersonation
		{
			get { return exchangeImpersonation; }
			set { exchangeImpersonation = value; }
		}

		/// <summary>
		/// The filter methods below read this value, so changing it changes which item and folder
		/// properties later requests keep.
		/// </summary>
		public RequestServerVersion RequestServerVersion
		{
			get { return requestServerVersion; }
			set { requestServerVersion = value; }
		}

		public DateTimePrecision DateTimePrecision
		{
			get { return dateTimePrecision; }
			set { dateTimePrecision = value; }
		}

		public TimeZoneDefinition TimeZoneContext
		{
			get { return timeZoneContext; }
			set { timeZoneContext = value; }
		}

		public string MailboxCulture
		{
			get { return mailboxCulture; }
			set { mailboxCulture = value; }
		}

		public string ConnectionGroupName
		{
			get { return connectionGroupName; }
			set { connectionGroupName = value; }
		}

		/// <summary>
		/// The getter returns the field itself, not a copy, and there is no setter. Callers add or
		/// change headers by mutating the returned dictionary.
		/// </summary>
		public IDictionary<string, string> Headers
		{
			get
			{
				return headers;
			}
		}

		public OAuthToken OAuthToken
		{
			get { return oAuthToken; }
			set { oAuthToken = value; }
		}

		/// <summary>
		/// Only one case produces a ServiceRequestException: the response must be an HttpResponse
		/// with status 500, a content length other than zero, and a content type containing
		/// text/xml. That exception keeps requestBody and wraps webException as its inner
		/// exception. Every other case, including a missing response, returns the WebException
		/// unchanged, so callers throw whatever comes back.
		/// </summary>
		private static Exception ParseWebException(WebException webException, string requestBody)
		{
			HttpResponse response = (webException.Response as HttpResponse);

			if (response != null)
			{
				// ContentType is checked for null here because the IndexOf call below would throw
				// on it.
				if (response.StatusCode == HttpStatusCode.InternalServerError && response.ContentLength != 0 && response.ContentType != null)
				{
					// The match can fall anywhere in the header, so a value such as text/xml;
					// charset=utf-8 qualifies.
					if (response.ContentType.IndexOf("text/xml") > -1)
					{
						// The stream and reader are disposed when the method returns. The
						// exception constructor runs Parse inside itself, so the whole reply is
						// read before disposal.
						using (Stream stream = response.GetResponseStream())
						{
							using (XmlTextReader reader = new XmlTextReader(stream))
							{
								return new ServiceRequestException(reader, requestBody, webException);
							}
						}
					}
				}
			}

			return webException;
		}

		/// <summary>
		/// Removes entries in place from the caller's list. Several blocks each apply to a range of
		/// versions, and a final block applies to every version. IList Remove drops only the first
		/// equal entry and does nothing when the path is absent. Example: with Exchange2010SP1, the
		/// StoreEntryId and contact block and the pre-2013 block both apply, but IsAssociated stays
		/// because only the 2007 block removes it.
		/// </summary>
		private void FilterItemPropertyPaths(IList<PropertyPath> propertyPaths)
		{
			if (requestServerVersion != RequestServerVersion.Exchange2007 || requestServerVersion != RequestServerVersion.Exchange2007SP1)
			{
				propertyPaths.Remove(AppointmentPropertyPath.MeetingTimeZone);
				propertyPaths.Remove(MeetingRequestPropertyPath.MeetingTimeZone);
			}

			// Only the original Exchange2007 release loses EffectiveRights and Uid;
			// Exchange2007SP1 keeps them.
			if (requestServerVersion == RequestServerVersion.Exchange2007)
			{
				propertyPaths.Remove(ItemPropertyPath.EffectiveRights);
				propertyPaths.Remove(AppointmentPropertyPath.Uid);
				propertyPaths.Remove(AppointmentPropertyPath.Uid);
				propertyPaths.Remove(AppointmentPropertyPath.Uid);
			}

			// The paths in this block are dropped for both 2007 releases and kept from
			// Exchange2010 on.
			if (requestServerVersion == RequestServerVersion.Exchange2007 || requestServerVersion == RequestServerVersion.Exchange2007SP1)
			{
				propertyPaths.Remove(ItemPropertyPath.IsAssociated);
				propertyPaths.Remove(ItemPropertyPath.WebClientEditFormQueryString);
				propertyPaths.Remove(ItemPropertyPath.WebClientReadFormQueryString);
				propertyPaths.Remove(ItemPropertyPath.ConversationId);
				propertyPaths.Remove(ItemPropertyPath.UniqueBody);
				propertyPaths.Remove(AppointmentPropertyPath.StartTimeZone);
				propertyPaths.Remove(AppointmentPropertyPath.EndTimeZone);
				propertyPaths.Remove(MeetingRequestPropertyPath.StartTimeZone);
				propertyPaths.Remove(MeetingRequestPropertyPath.EndTimeZone);
			}

			// StoreEntryId and the contact directory fields are kept only for versions outside the
			// 2007 and 2010 releases listed here, such as Exchange2013.
			if (requestServerVersion == RequestServerVersion.Exchange2007 || requestServerVersion == RequestServerVersion.Exchange2007SP1 || requestServerVersion == RequestServerVersion.Exchange2010 || requestServerVersion == RequestServerVersion.Exchange2010SP1 || requestServerVersion == RequestServerVersion.Exchange2010SP2)
			{
				propertyPaths.Remove(ItemPropertyPath.StoreEntryId);
				propertyPaths.Remove(ContactPropertyPath.Alias);
				propertyPaths.Remove(ContactPropertyPath.DirectoryId);
				propertyPaths.Remove(ContactPropertyPath.DirectReports);
				propertyPaths.Remove(ContactPropertyPath.ManagerMailbox);
				propertyPaths.Remove(ContactPropertyPath.MSExchangeCertificate);
				propertyPaths.Remove(ContactPropertyPath.Notes);
				propertyPaths.Remove(ContactPropertyPath.PhoneticFullName);
				propertyPaths.Remove(ContactPropertyPath.PhoneticFirstName);
				propertyPaths.Remove(ContactPropertyPath.PhoneticLastName);
				propertyPaths.Remove(ContactPropertyPath.Photo);
				propertyPaths.Remove(ContactPropertyPath.UserSMIMECertificate);
			}

			// The test is negative, so every version value except these three loses the paths
			// below.
			if (requestServerVersion != RequestServerVersion.Exchange2013 && requestServerVersion != RequestServerVersion.Exchange2013SP1 && requestServerVersion != RequestServerVersion.Exchange2016)
			{
				propertyPaths.Remove(ItemPropertyPath.Flag);
				propertyPaths.Remove(ItemPropertyPath.InstanceKey);
				propertyPaths.Remove(ItemPropertyPath.RetentionTag);
				propertyPaths.Remove(ItemPropertyPath.ArchiveTag);
				propertyPaths.Remove(ItemPropertyPath.RetentionDate);
				propertyPaths.Remove(ItemPropertyPath.Preview);
				propertyPaths.Remove(ItemPropertyPath.IconIndex);
				propertyPaths.Remove(AppointmentPropertyPath.ReminderNextTime);
				propertyPaths.Remove(AppointmentPropertyPath.StartWallClock);
				propertyPaths.Remove(AppointmentPropertyPath.EndWallClock);
				propertyPaths.Remove(AppointmentPropertyPath.EnhancedLocation);
				propertyPaths.Remove(AppointmentPropertyPath.JoinOnlineMeetingUrl);
				propertyPaths.Remove(AppointmentPropertyPath.OnlineMeetingSettings);
				propertyPaths.Remove(MeetingRequestPropertyPath.ReminderNextTime);
				propertyPaths.Remove(MeetingRequestPropertyPath.StartWallClock);
				propertyPaths.Remove(MeetingRequestPropertyPath.EndWallClock);
				propertyPaths.Remove(MeetingRequestPropertyPath.EnhancedLocation);
				propertyPaths.Remove(MeetingRequestPropertyPath.JoinOnlineMeetingUrl);
				propertyPaths.Remove(MeetingRequestPropertyPath.OnlineMeetingSettings);				
				propertyPaths.Remove(MeetingRequestPropertyPath.ChangeHighlights);				
			}

			// From here on, removal no longer depends on the version. Bodies, attachments,
			// recipient lists, recurrence and meeting details are always stripped from the list.
			propertyPaths.Remove(ItemPropertyPath.Body);
			propertyPaths.Remove(ItemPropertyPath.Attachments);
			propertyPaths.Remove(ItemPropertyPath.MimeContent);
			propertyPaths.Remove(ItemPropertyPath.UniqueBody);
			propertyPaths.Remove(ItemPropertyPath.BlockStatus);
			propertyPaths.Remove(ItemPropertyPath.HasBlockedImages);
			propertyPaths.Remove(ItemPropertyPath.TextBody);
			propertyPaths.Remove(ItemPropertyPath.NextPredictedAction);
			propertyPaths.Remove(ItemPropertyPath.GroupingAction);
			propertyPaths.Remove(AppointmentPropertyPath.OriginalStartTime);
			propertyPaths.Remove(AppointmentPropertyPath.IsCancelled);
			propertyPaths.Remove(AppointmentPropertyPath.RequiredAttendees);
			propertyPaths.Remove(AppointmentPropertyPath.OptionalAttendees);
			propertyPaths.Remove(AppointmentPropertyPath.Resources);
			propertyPaths.Remove(AppointmentPropertyPath.ConflictingMeetingCount);
			propertyPaths.Remove(AppointmentPropertyPath.AdjacentMeetingCount);
			propertyPaths.Remove(AppointmentPropertyPath.ConflictingMeetings);
			propertyPaths.Remove(AppointmentPropertyPath.AdjacentMeetings);
			propertyPaths.Remove(AppointmentPropertyPath.Recurrence);
			propertyPaths.Remove(AppointmentPropertyPath.FirstOccurrence);
			propertyPaths.Remove(AppointmentPropertyPath.LastOccurrence);
			propertyPaths.Remove(AppointmentPropertyPath.ModifiedOccurrences);
			propertyPaths.Remove(AppointmentPropertyPath.DeletedOccurrences);
			propertyPaths.Remove(AppointmentPropertyPath.MeetingTimeZone);
			propertyPaths.Remove(MessagePropertyPath.InternetMessageHeaders);
			propertyPaths.Remove(MessagePropertyPath.ResponseItems);
			propertyPaths.Remove(MessagePropertyPath.ToRecipients);
			propertyPaths.Remove(MessagePropertyPath.CcRecipients);
			propertyPaths.Remove(MessagePropertyPath.BccRecipients);
			propertyPaths.Remove(MessagePropertyPath.ReplyTo);
			propertyPaths.Remove(TaskPropertyPath.Recurrence);
			propertyPaths.Remove(MeetingMessagePropertyPath.AppointmentId);
			propertyPaths.Remove(MeetingMessagePropertyPath.IsDelegated);
			propertyPaths.Remove(MeetingMessagePropertyPath.IsOutOfDate);
			propertyPaths.Remove(MeetingRequestPropertyPath.OriginalStartTime);
			propertyPaths.Remove(MeetingRequestPropertyPath.IsCancelled);
			propertyPaths.Remove(MeetingRequestPropertyPath.RequiredAttendees);
			propertyPaths.Remove(MeetingRequestPropertyPath.OptionalAttendees);
			propertyPaths.Remove(MeetingRequestPropertyPath.Resources);
			propertyPaths.Remove(MeetingRequestPropertyPath.ConflictingMeetingCount);
			propertyPaths.Remove(MeetingRequestPropertyPath.AdjacentMeetingCount);
			propertyPaths.Remove(MeetingRequestPropertyPath.ConflictingMeetings);
			propertyPaths.Remove(MeetingRequestPropertyPath.AdjacentMeetings);
			propertyPaths.Remove(MeetingRequestPropertyPath.Recurrence);
			propertyPaths.Remove(MeetingRequestPropertyPath.FirstOccurrence);
			propertyPaths.Remove(MeetingRequestPropertyPath.LastOccurrence);
			propertyPaths.Remove(MeetingRequestPropertyPath.ModifiedOccurrences);
			propertyPaths.Remove(MeetingRequestPropertyPath.DeletedOccurrences);
			propertyPaths.Remove(MeetingRequestPropertyPath.MeetingTimeZone);
			propertyPaths.Remove(MeetingRequestPropertyPath.MeetingRequestType);
			propertyPaths.Remove(MessagePropertyPath.BodyRtf);
		}

		/// <summary>
		/// Removes from the shape's PropertyPaths collection. EffectiveRights goes only for
		/// Exchange2007. DistinguishedFolderId, RetentionTag and ArchiveTag go for every version
		/// other than 2013, 2013 SP1 and 2016. A null folderShape throws NullReferenceException.
		/// </summary>
		private void FilterFolderShape1(FolderShape folderShape)
		{
			if (requestServerVersion == RequestServerVersion.Exchange2007)
			{
				folderShape.PropertyPaths.Remove(FolderPropertyPath.EffectiveRights);
			}

			if (requestServerVersion != RequestServerVersion.Exchange2013 && requestServerVersion != RequestServerVersion.Exchange2013SP1 && requestServerVersion != RequestServerVersion.Exchange2016)
			{
				folderShape.PropertyPaths.Remove(FolderPropertyPath.DistinguishedFolderId);
				folderShape.PropertyPaths.Remove(FolderPropertyPath.RetentionTag);
				folderShape.PropertyPaths.Remove(FolderPropertyPath.ArchiveTag);
			}
		}

		/// <summary>
		/// Drops PermissionSet and ManagedFolderInformation whatever the version; unlike
		/// FilterFolderShape1, it never reads requestServerVersion.
		/// </summary>
		private void FilterFolderShape2(FolderShape folderShape)
		{
			folderShape.PropertyPaths.Remove(FolderPropertyPath.PermissionSet);
			folderShape.PropertyPaths.Remove(FolderPropertyPath.ManagedFolderInformation);
		}

		/// <summary>
		/// Matches the RemoteCertificateValidationCallback signature and returns true only for
		/// SslPolicyErrors.None. A name mismatch, chain errors or a missing certificate each reject
		/// the connection.
		/// </summary>
		private static bool CertificateValidationCallBack(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
		{
			return sslPolicyErrors == SslPolicyErrors.None;
		}
	}
}
