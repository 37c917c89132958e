using Rebex.Net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Xml;

namespace Independentsoft.Exchange
{
	/// <summary>
	/// Defines an Exchange service.
	/// </summary>
	public partial class Service
	{
		/// <summary>
		/// Shared body for removing an IM group. It builds the request, sends it, parses the single
		/// reply message and turns an error reply into an exception. Every other IM operation in
		/// this file follows the same steps.
		/// </summary>
		private Response RemoveImGroupImplementation(ItemId groupId)
		{
			// The check runs before any request is built, so a null identifier fails locally and
			// nothing is sent to the server.
			if (groupId == null)
			{
				throw new ArgumentNullException("groupId");
			}

			// The identifier writes itself as a GroupId element. Only the wrapper element and its
			// namespace are written here.
			string request = @"<RemoveImGroup xmlns=""http://schemas.microsoft.com/exchange/services/2006/messages"">" + groupId.ToXml("GroupId");
			request = request + "</RemoveImGroup>";

			// Stays null until parsing succeeds. Any failure before that leaves through one of the
			// catch blocks, so the error check below only runs on a parsed reply.
			Response response = null;
			try
			{
				using (HttpResponse httpResponse = SendRequest(request))
				{
					using (System.IO.Stream stream = httpResponse.GetResponseStream())
					{
						// Takes the first RemoveImGroupResponse element in the reply. If the reply
						// has no such element the list is empty, and indexing it throws instead of
						// returning null.
						response = ParseResponse(stream, "RemoveImGroupResponse")[0];
					}
				}
			}
			catch (WebException e)
			{
				// Transport failures are turned into this library's exception type. The request
				// text is passed along so the exception can report what was sent.
				throw ParseWebException(e, request);
			}
			catch (Exception)
			{
				// Any other exception, such as an XML or IO failure, is rethrown unchanged with
				// its original stack.
				throw;
			}

			// The server can answer with HTTP success and still report failure inside the message.
			// This check turns that case into a ServiceRequestException, so callers only ever get
			// back replies that are not errors.
			if (response.ResponseClass == ResponseClass.Error)
			{
				// Gives the exception the response code name as its message. The server's own text
				// and raw XML travel with it as separate values.
				string responseCode = EnumUtil.ParseResponseCode(response.ResponseCode);
				string message = response.Message;
				string xmlMessage = response.XmlMessage;
				// The value is null when the reply had no ServerVersionInfo element before the
				// message.
				ServerVersionInfo serverVersionInfo = response.ServerVersionInfo;

				throw new ServiceRequestException(responseCode, message, xmlMessage, request, serverVersionInfo);
			}

			return response;
		}

		/// <summary>
		/// Removes a contact from the list of IM contacts in the Contacts folder.
		/// </summary>
		/// <param name="contactId">The unique identifier of the contact.</param>
		/// <returns>Response of server.</returns>
		/// <exception cref="System.ArgumentNullException">System.ArgumentException">Parameter 'contactId' cannot be null.</exception>
		/// <exception cref="Independentsoft.Exchange.ServiceRequestException">Represents SOAP error. Check ResponseCode property for details.</exception>
		/// <exception cref="Independentsoft.Exchange.ServiceException">Represents failed request.</exception>
		/// <exception cref="Independentsoft.Exchange.ServiceXmlException">Represents XML parsing error.</exception>
		/// <exception cref="System.IO.IOException">Represents IO error.</exception>
		public Response RemoveContactFromImList(ItemId contactId)
		{
			return RemoveContactFromImListImplementation(contactId);
		}

		/// <summary>
		/// Same flow as RemoveImGroupImplementation. The only differences are the ContactId element
		/// and the RemoveContactFromImListResponse element name that is looked for.
		/// </summary>
		private Response RemoveContactFromImListImplementation(ItemId contactId)
		{
			if (contactId == null)
			{
				throw new ArgumentNullException("contactId");
			}

			string request = @"<RemoveContactFromImList xmlns=""http://schemas.microsoft.com/exchange/services/2006/messages"">" + contactId.ToXml("ContactId");
			request = request + "</RemoveContactFromImList>";

			Response response = null;
			try
			{
				using (HttpResponse httpResponse = SendRequest(request))
				{
					using (System.IO.Stream stream = httpResponse.GetResponseStream())
					{
						// As in the other removals, an empty match list throws here rather than
						// yielding a null response.
						response = ParseResponse(stream, "RemoveContactFromImListResponse")[0];
					}
				}
			}
			catch (WebException e)
			{
				throw ParseWebException(e, request);
			}
			catch (Exception)
			{
				throw;
			}

			if (response.ResponseClass == ResponseClass.Error)
			{
				string responseCode = EnumUtil.ParseResponseCode(response.ResponseCode);
				string message = response.Message;
				string xmlMessage = response.XmlMessage;
				ServerVersionInfo serverVersionInfo = response.ServerVersionInfo;

				throw new ServiceRequestException(responseCode, message, xmlMessage, request, serverVersionInfo);
			}

			return response;
		}

		/// <summary>
		/// Removes a distribution group of IM groups in the Contacts folder.
		/// </summary>
		/// <param name="groupId">The unique identifier of the group.</param>
		/// <returns>Response of server.</returns>
		/// <exception cref="System.ArgumentNullException">System.ArgumentException">Parameter 'groupId' cannot be null.</exception>
		/// <exception cref="Independentsoft.Exchange.ServiceRequestException">Represents SOAP error. Check ResponseCode property for details.</exception>
		/// <exception cref="Independentsoft.Exchange.ServiceException">Represents failed request.</exception>
		/// <exception cref="Independentsoft.Exchange.ServiceXmlException">Represents XML parsing error.</exception>
		/// <exception cref="System.IO.IOException">Represents IO error.</exception>
		public Response RemoveDistributionGroupFromImList(ItemId groupId)
		{
			return RemoveDistributionGroupFromImListImplementation(groupId);
		}

		/// <summary>
		/// Same flow as RemoveImGroupImplementation. The only differences are the wrapper element
		/// and the element name looked for in the reply.
		/// </summary>
		private Response RemoveDistributionGroupFromImListImplementation(ItemId groupId)
		{
			if (groupId == null)
			{
				throw new ArgumentNullException("groupId");
			}

			string request = @"<RemoveDistributionGroupFromImList xmlns=""http://schemas.microsoft.com/exchange/services/2006/messages"">" + groupId.ToXml("GroupId");
			request = request + "</RemoveDistributionGroupFromImList>";

			Response response = null;
			try
			{
				using (HttpResponse httpResponse = SendRequest(request))
				{
					using (System.IO.Stream stream = httpResponse.GetResponseStream())
					{
						response = ParseResponse(stream, "RemoveDistributionGroupFromImListResponse")[0];
					}
				}
			}
			catch (WebException e)
			{
				throw ParseWebException(e, request);
			}
			catch (Exception)
			{
				throw;
			}

			if (response.ResponseClass == ResponseClass.Error)
			{
				string responseCode = EnumUtil.ParseResponseCode(response.ResponseCode);
				string message = response.Message;
				string xmlMessage = response.XmlMessage;
				ServerVersionInfo serverVersionInfo = response.ServerVersionInfo;

				throw new ServiceRequestException(responseCode, message, xmlMessage, request, serverVersionInfo);
			}

			return response;
		}

		/// <summary>
		/// Removes a contact or a distribution group or a Microsoft Exchange distribution group from a contact group.
		/// </summary>
		/// <param name="groupId">The unique identifier of the group.</param>
		/// <param name="contactId">The unique identifier of the contact.</param>
		/// <returns>Response of server.</returns>
		/// <exception cref="System.ArgumentNullException">System.ArgumentException">Parameter 'groupId' cannot be null.
		/// System.ArgumentException">Parameter 'contactId' cannot be null.</exception>
		/// <exception cref="Independentsoft.Exchange.ServiceRequestException">Represents SOAP error. Check ResponseCode property for details.</exception>
		/// <exception cref="Independentsoft.Exchange.ServiceException">Represents failed request.</exception>
		/// <exception cref="Independentsoft.Exchange.ServiceXmlException">Represents XML parsing error.</exception>
		/// <exception cref="System.IO.IOException">Represents IO error.</exception>
		public Response RemoveImContactFromGroup(ItemId groupId, ItemId contactId)
		{
			return RemoveImContactFromGroupImplementation(groupId, contactId);
		}

		/// <summary>
		/// Both identifiers are checked before any XML is built, so one null argument never leads
		/// to a partial request.
		/// </summary>
		private Response RemoveImContactFromGroupImplementation(ItemId groupId, ItemId contactId)
		{
			if (groupId == null)
			{
				throw new ArgumentNullException("groupId");
			}

			if (contactId == null)
			{
				throw new ArgumentNullException("contactId");
			}

			string request = @"<RemoveImContactFromGroup xmlns=""http://schemas.microsoft.com/exchange/services/2006/messages"">";
			// ContactId is written before GroupId. This is the order the server receives, whatever
			// order the parameters come in.
			request = request + contactId.ToXml("ContactId");
			request = request + groupId.ToXml("GroupId");
			request = request + "</RemoveImContactFromGroup>";

			Response response = null;
			try
			{
				using (HttpResponse httpResponse = SendRequest(request))
				{
					using (System.IO.Stream stream = httpResponse.GetResponseStream())
					{
						response = ParseResponse(stream, "RemoveImContactFromGroupResponse")[0];
					}
				}
			}
			catch (WebException e)
			{
				throw ParseWebException(e, request);
			}
			catch (Exception)
			{
				throw;
			}

			if (response.ResponseClass == ResponseClass.Error)
			{
				string responseCode = EnumUtil.ParseResponseCode(response.ResponseCode);
				string message = response.Message;
				string xmlMessage = response.XmlMessage;
				ServerVersionInfo serverVersionInfo = response.ServerVersionInfo;

				throw new ServiceRequestException(responseCode, message, xmlMessage, request, serverVersionInfo);
			}

			return response;
		}

		/// <summary>
		/// Adds a new TelURI contact, and optionally an SIP address for the contact, to a group of IM contacts in the Contacts folder for the current user.
		/// A TelURI is a URI that contains a telephone URI.
		/// </summary>
		/// <param name="groupId">The unique identifier of the group.</param>
		/// <param name="telUriAddress">The TelURI address to be added to group.</param>
		/// <param name="imTelephoneNumber">The telephone number associated with the TelURI.</param>
		/// <param name="imContactSipUriAddress">SIP address that is added to the contact item in the ImAddresses element</param>
		/// <returns>Response of server.</returns>
		/// <exception cref="Independentsoft.Exchange.ServiceRequestException">Represents SOAP error. Check ResponseCode property for details.</exception>
		/// <exception cref="Independentsoft.Exchange.ServiceException">Represents failed request.</exception>
		/// <exception cref="Independentsoft.Exchange.ServiceXmlException">Represents XML parsing error.</exception>
		/// <exception cref="System.IO.IOException">Represents IO error.</exception>
		public PersonaInfoResponse AddNewTelUriContactToGroup(ItemId groupId, string telUriAddress, string imTelephoneNumber, string imContactSipUriAddress)
		{
			return AddNewTelUriContactToGroupImplementation(groupId, telUriAddress, imTelephoneNumber, imContactSipUriAddress);
		}

		/// <summary>
		/// Unlike the removals, no argument is checked here. Each null value simply leaves its
		/// element out of the request, so the server decides what is required.
		/// </summary>
		private PersonaInfoResponse AddNewTelUriContactToGroupImplementation(ItemId groupId, string telUriAddress, string imTelephoneNumber, string imContactSipUriAddress)
		{
			string request = @"<AddNewTelUriContactToGroup xmlns=""http://schemas.microsoft.com/exchange/services/2006/messages"">";

			if (telUriAddress != null)
			{
				// Text values are escaped before they are embedded, so characters such as angle
				// brackets or ampersands cannot break the request XML.
				request = request + "<TelUriAddress>" + Util.EncodeEscapeCharacters(telUriAddress) + "</TelUriAddress>";
			}

			// The SIP address is written before the telephone number even though it is the last
			// parameter. The element order here is fixed and does not follow the parameter list.
			if (imContactSipUriAddress != null)
			{
				request = request + "<ImContactSipUriAddress>" + Util.EncodeEscapeCharacters(imContactSipUriAddress) + "</ImContactSipUriAddress>";
			}

			if (imTelephoneNumber != null)
			{
				request = request + "<ImTelephoneNumber>" + Util.EncodeEscapeCharacters(imTelephoneNumber) + "</ImTelephoneNumber>";
			}

			if (groupId != null)
			{
				// GroupId comes last. A null group identifier sends the request without any group
				// element.
				request = request + groupId.ToXml("GroupId");
			}

			request = request + "</AddNewTelUriContactToGroup>";

			PersonaInfoResponse response = null;
			try
			{
				using (HttpResponse httpResponse = SendRequest(request))
				{
					using (System.IO.Stream stream = httpResponse.GetResponseStream())
					{
						// Reads a single persona reply named after the request. If several
						// matching elements appear, the last one wins.
						response = ParsePersonaInfoResponse(stream, "AddNewTelUriContactToGroupResponse");
					}
				}
			}
			catch (WebException e)
			{
				throw ParseWebException(e, request);
			}
			catch (Exception)
			{
				throw;
			}

			if (response.ResponseClass == ResponseClass.Error)
			{
				string responseCode = EnumUtil.ParseResponseCode(response.ResponseCode);
				string message = response.Message;
				string xmlMessage = response.XmlMessage;
				ServerVersionInfo serverVersionInfo = response.ServerVersionInfo;

				throw new ServiceRequestException(responseCode, message, xmlMessage, request, serverVersionInfo);
			}

			return response;
		}

		/// <summary>
		/// Adds a new distribution group to a group of IM contacts in the Contacts folder.
		/// </summary>
		/// <param name="smtpAddress">The Simple Mail Transfer Protocol (SMTP) address of the group.</param>
		/// <param name="displayName">The name of the group.</param>
		/// <returns>Response of server.</returns>
		/// <exception cref="Independentsoft.Exchange.ServiceRequestException">Represents SOAP error. Check ResponseCode property for details.</exception>
		/// <exception cref="Independentsoft.Exchange.ServiceException">Represents failed request.</exception>
		/// <exception cref="Independentsoft.Exchange.ServiceXmlException">Represents XML parsing error.</exception>
		/// <exception cref="System.IO.IOException">Represents IO error.</exception>
		public ImGroupInfoResponse AddDistributionGroupToImList(string smtpAddress, string displayName)
		{
			return AddDistributionGroupToImListImplementation(smtpAddress, displayName);
		}

		/// <summary>
		/// Both values are optional at this level. A null value leaves its element out, and with
		/// both null the request is just the empty wrapper element.
		/// </summary>
		private ImGroupInfoResponse AddDistributionGroupToImListImplementation(string smtpAddress, string displayName)
		{
			string request = @"<AddDistributionGroupToImList xmlns=""http://schemas.microsoft.com/exchange/services/2006/messages"">";

			if (smtpAddress != null)
			{
				// The SMTP address is escaped like any other text value, so reserved XML
				// characters in it do not change the structure.
				request = request + "<SmtpAddress>" + Util.EncodeEscapeCharacters(smtpAddress) + "</SmtpAddress>";
			}

			if (displayName != null)
			{
				request = request + "<DisplayName>" + Util.EncodeEscapeCharacters(displayName) + "</DisplayName>";
			}

			request = request + "</AddDistributionGroupToImList>";

			ImGroupInfoResponse response = null;
			try
			{
				using (HttpResponse httpResponse = SendRequest(request))
				{
					using (System.IO.Stream stream = httpResponse.GetResponseStream())
					{
						// Reads a single group-info reply. If no element named
						// AddDistributionGroupToImListResponse is found, the parser returns null.
						response = ParseImGroupInfoResponse(stream, "AddDistributionGroupToImListResponse");
					}
				}
			}
			catch (WebException e)
			{
				throw ParseWebException(e, request);
			}
			catch (Exception)
			{
				throw;
			}

			if (response.ResponseClass == ResponseClass.Error)
			{
				string responseCode = EnumUtil.ParseResponseCode(response.ResponseCode);
				string message = response.Message;
				string xmlMessage = response.XmlMessage;
				ServerVersionInfo serverVersionInfo = response.ServerVersionInfo;

				throw new ServiceRequestException(responseCode, message, xmlMessage, request, serverVersionInfo);
			}

			return response;
		}

		/// <summary>
		/// Adds a new instant messaging address contact to a group in groups list for the current user.
		/// </summary>
		/// <param name="groupId">The unique identifier of the group.</param>
		/// <param name="imAddress">The URI to use when starting an IM session with the contact you want to add to the group.</param>
		/// <returns>Response of server.</returns>
		/// <exception cref="Independentsoft.Exchange.ServiceRequestException">Represents SOAP error. Check ResponseCode property for details.</exception>
		/// <exception cref="Independentsoft.Exchange.ServiceException">Represents failed request.</exception>
		/// <exception cref="Independentsoft.Exchange.ServiceXmlException">Represents XML parsing error.</exception>
		/// <exception cref="System.IO.IOException">Represents IO error.</exception>
		public PersonaInfoResponse AddNewImContactToGroup(ItemId groupId, string imAddress)
		{
			// Passes null as the display name, so the DisplayName element is left out of the
			// request.
			return AddNewImContactToGroup(groupId, imAddress, null);
		}

		/// <summary>
		/// Adds a new instant messaging address contact to a group in groups list for the current user.
		/// </summary>
		/// <param name="groupId">The unique identifier of the group.</param>
		/// <param name="imAddress">The URI to use when starting an IM session with the contact you want to add to the group.</param>
		/// <param name="displayName">The name of the contact.</param>
		/// <returns>Response of server.</returns>
		/// <exception cref="Independentsoft.Exchange.ServiceRequestException">Represents SOAP error. Check ResponseCode property for details.</exception>
		/// <exception cref="Independentsoft.Exchange.ServiceException">Represents failed request.</exception>
		/// <exception cref="Independentsoft.Exchange.ServiceXmlException">Represents XML parsing error.</exception>
		/// <exception cref="System.IO.IOException">Represents IO error.</exception>
		public PersonaInfoResponse AddNewImContactToGroup(ItemId groupId, string imAddress, string displayName)
		{
			return AddNewImContactToGroupImplementation(groupId, imAddress, displayName);
		}

		/// <summary>
		/// ImAddress is always written, even when it is null, because no check guards it here.
		/// DisplayName is written only when it is given. GroupId is written last.
		/// </summary>
		private PersonaInfoResponse AddNewImContactToGroupImplementation(ItemId groupId, string imAddress, string displayName)
		{
			string request = @"<AddNewImContactToGroup xmlns=""http://schemas.microsoft.com/exchange/services/2006/messages""><ImAddress>" + Util.EncodeEscapeCharacters(imAddress) + "</ImAddress>";

			if (displayName != null)
			{
				request = request + "<DisplayName>" + Util.EncodeEscapeCharacters(displayName) + "</DisplayName>";
			}

			// The group identifier writes its own element. The wrapper is closed in the same step.
			request = request + groupId.ToXml("GroupId") + "</AddNewImContactToGroup>";

			PersonaInfoResponse response = null;
			try
			{
				using (HttpResponse httpResponse = SendRequest(request))
				{
					using (System.IO.Stream stream = httpResponse.GetResponseStream())
					{
						response = ParsePersonaInfoResponse(stream, "AddNewImContactToGroupResponse");
					}
				}
			}
			catch (WebException e)
			{
				throw ParseWebException(e, request);
			}
			catch (Exception)
			{
				throw;
			}

			if (response.ResponseClass == ResponseClass.Error)
			{
				string responseCode = EnumUtil.ParseResponseCode(response.ResponseCode);
				string message = response.Message;
				string xmlMessage = response.XmlMessage;
				ServerVersionInfo serverVersionInfo = response.ServerVersionInfo;

				throw new ServiceRequestException(responseCode, message, xmlMessage, request, serverVersionInfo);
			}

			return response;
		}

		/// <summary>
		/// Adds an instant-messaging contact in the Contacts folder to a group of IM contacts in the Contacts folder.
		/// </summary>
		/// <param name="groupId">The unique identifier of the group.</param>
		/// <param name="contactId">The unique identifier of the contact to be added to group.</param>
		/// <returns>Response of server.</returns>
		/// <exception cref="Independentsoft.Exchange.ServiceRequestException">Represents SOAP error. Check ResponseCode property for details.</exception>
		/// <exception cref="Independentsoft.Exchange.ServiceException">Represents failed request.</exception>
		/// <exception cref="Independentsoft.Exchange.ServiceXmlException">Represents XML parsing error.</exception>
		/// <exception cref="System.IO.IOException">Represents IO error.</exception>
		public Response AddImContactToGroup(ItemId groupId, ItemId contactId)
		{
			return AddImContactToGroupImplementation(groupId, contactId);
		}

		/// <summary>
		/// The ContactId is written before the GroupId, the same order used by
		/// RemoveImContactFromGroupImplementation.
		/// </summary>
		private Response AddImContactToGroupImplementation(ItemId groupId, ItemId contactId)
		{
			string request = @"<AddImContactToGroup xmlns=""http://schemas.microsoft.com/exchange/services/2006/messages"">";
			request = request + contactId.ToXml("ContactId");
			request = request + groupId.ToXml("GroupId");
			request = request + "</AddImContactToGroup>";

			Response response = null;
			try
			{
				using (HttpResponse httpResponse = SendRequest(request))
				{
					using (System.IO.Stream stream = httpResponse.GetResponseStream())
					{
						response = ParseResponse(stream, "AddImContactToGroupResponse")[0];
					}
				}
			}
			catch (WebException e)
			{
				throw ParseWebException(e, request);
			}
			catch (Exception)
			{
				throw;
			}

			if (response.ResponseClass == ResponseClass.Error)
			{
				string responseCode = EnumUtil.ParseResponseCode(response.ResponseCode);
				string message = response.Message;
				string xmlMessage = response.XmlMessage;
				ServerVersionInfo serverVersionInfo = response.ServerVersionInfo;

				throw new ServiceRequestException(responseCode, message, xmlMessage, request, serverVersionInfo);
			}

			return response;
		}

		/// <summary>
		/// Gets the list of IM groups and their memberships.
		/// </summary>
		/// <returns>Response of server.</returns>
		/// <exception cref="Independentsoft.Exchange.ServiceRequestException">Represents SOAP error. Check ResponseCode property for details.</exception>
		/// <exception cref="Independentsoft.Exchange.ServiceException">Represents failed request.</exception>
		/// <exception cref="Independentsoft.Exchange.ServiceXmlException">Represents XML parsing error.</exception>
		/// <exception cref="System.IO.IOException">Represents IO error.</exception>
		public GetImItemListResponse GetImItemList()
		{
			// Passes null, so no ExtendedProperties element is sent.
			return GetImItemList(null);
		}

		/// <summary>
		/// Gets the list of IM groups and their memberships.
		/// </summary>
		/// <param name="extendedProperties">Client requested extended properties.</param>
		/// <returns>Response of server.</returns>
		/// <exception cref="Independentsoft.Exchange.ServiceRequestException">Represents SOAP error. Check ResponseCode property for details.</exception>
		/// <exception cref="Independentsoft.Exchange.ServiceException">Represents failed request.</exception>
		/// <exception cref="Independentsoft.Exchange.ServiceXmlException">Represents XML parsing error.</exception>
		/// <exception cref="System.IO.IOException">Represents IO error.</exception>
		public GetImItemListResponse GetImItemList(ExtendedPropertyList extendedProperties)
		{
			return GetImItemListImplementation(extendedProperties);
		}

		private GetImItemListResponse GetImItemListImplementation(ExtendedPropertyList extendedProperties)
		{
			string request = @"<GetImItemList xmlns=""http://schemas.microsoft.com/exchange/services/2006/messages"">";

			// An empty list is treated the same as null. The ExtendedProperties element is only
			// written when it has at least one child, so the server never receives an empty
			// container.
			if (extendedProperties != null && extendedProperties.Count > 0)
			{
				request = request + "<ExtendedProperties>";

				for (int i = 0; i < extendedProperties.Count; i++)
				{
					// Each entry writes its own XML through ToString. Entries are written in list
					// order.
					request = request + extendedProperties[i].ToString();
				}

				request = request + "</ExtendedProperties>";
			}

			request = request + "</GetImItemList>";

			GetImItemListResponse response = null;
			try
			{
				using (HttpResponse httpResponse = SendRequest(request))
				{
					using (System.IO.Stream stream = httpResponse.GetResponseStream())
					{
						// This parser matches on the fixed name GetImItemListResponse, so no
						// element name is passed in.
						response = ParseGetImItemListResponse(stream);
					}
				}
			}
			catch (WebException e)
			{
				throw ParseWebException(e, request);
			}
			catch (Exception)
			{
				throw;
			}

			if (response.ResponseClass == ResponseClass.Error)
			{
				string responseCode = EnumUtil.ParseResponseCode(response.ResponseCode);
				string message = response.Message;
				string xmlMessage = response.XmlMessage;
				ServerVersionInfo serverVersionInfo = response.ServerVersionInfo;

				throw new ServiceRequestException(responseCode, message, xmlMessage, request, serverVersionInfo);
			}

			return response;
		}

		/// <summary>
		/// Gets information about the IM groups and the IM members of the group, represented by the specified unique identifiers.
		/// </summary>
		/// <param name="groupIds">The unique identifiers of groups.</param>
		/// <returns>Response of server.</returns>
		/// <exception cref="System.ArgumentNullException">System.ArgumentException">Parameter 'groupIds' cannot be null.</exception>
		/// <exception cref="Independentsoft.Exchange.ServiceRequestException">Represents SOAP error. Check ResponseCode property for details.</exception>
		/// <exception cref="Independentsoft.Exchange.ServiceException">Represents failed request.</exception>
		/// <exception cref="Independentsoft.Exchange.ServiceXmlException">Represents XML parsing error.</exception>
		/// <exception cref="System.IO.IOException">Represents IO error.</exception>
		public GetImItemsResponse GetImItems(IList<ItemId> groupIds)
		{
			// Passing null for both contacts and extended properties means only GroupIds is
			// written.
			return GetImItems(groupIds, null, null);
		}

		/// <summary>
		/// Gets information about the specified IM groups and the IM members of the group.
		/// </summary>
		/// <param name="groupIds">The unique identifiers of groups.</param>
		/// <param name="contactIds">The unique identifiers of the contact members in the IM group. If more than one contact identifier is specified, the contacts must belong to the same IM group.</param>
		/// <returns>Response of server.</returns>
		/// <exception cref="System.ArgumentNullException">System.ArgumentException">Parameter 'groupIds' cannot be null.</exception>
		/// <exception cref="Independentsoft.Exchange.ServiceRequestException">Represents SOAP error. Check ResponseCode property for details.</exception>
		/// <exception cref="Independentsoft.Exchange.ServiceException">Represents failed request.</exception>
		/// <exception cref="Independentsoft.Exchange.ServiceXmlException">Represents XML parsing error.</exception>
		/// <exception cref="System.IO.IOException">Represents IO error.</exception>
		public GetImItemsResponse GetImItems(IList<ItemId> groupIds, IList<ItemId> contactIds)
		{
			return GetImItems(groupIds, contactIds, null);
		}

		/// <summary>
		/// Gets information about the specified IM groups and the IM members of the group.
		/// </summary>
		/// <param name="groupIds">The unique identifiers of groups.</param>
		/// <param name="contactIds">The unique identifiers of the contact members in the IM group. If more than one contact identifier is specified, the contacts must belong to the same IM group.</param>
		/// <param name="extendedProperties">Client requested extended properties.</param>
		/// <returns>Response of server.</returns>
		/// <exception cref="System.ArgumentNullException">System.ArgumentException">Parameter 'groupIds' cannot be null.</exception>
		/// <exception cref="Independentsoft.Exchange.ServiceRequestException">Represents SOAP error. Check ResponseCode property for details.</exception>
		/// <exception cref="Independentsoft.Exchange.ServiceException">Represents failed request.</exception>
		/// <exception cref="Independentsoft.Exchange.ServiceXmlException">Represents XML parsing error.</exception>
		/// <exception cref="System.IO.IOException">Represents IO error.</exception>
		public GetImItemsResponse GetImItems(IList<ItemId> groupIds, IList<ItemId> contactIds, ExtendedPropertyList extendedProperties)
		{
			return GetImItemsImplementation(groupIds, contactIds, extendedProperties);
		}

		/// <summary>
		/// This request also declares the types namespace under the t prefix. Child elements
		/// written with that prefix resolve against this declaration.
		/// </summary>
		private GetImItemsResponse GetImItemsImplementation(IList<ItemId> groupIds, IList<ItemId> contactIds, ExtendedPropertyList extendedProperties)
		{
			string request = @"<GetImItems xmlns=""http://schemas.microsoft.com/exchange/services/2006/messages"" xmlns:t=""http://schemas.microsoft.com/exchange/services/2006/types"">";

			// Contact identifiers go before group identifiers. Null lists and empty lists both
			// leave their container element out.
			if (contactIds != null && contactIds.Count > 0)
			{
				request = request + "<ContactIds>";

				for (int i = 0; i < contactIds.Count; i++)
				{
					// Each identifier writes its default element form inside the container, with
					// no element name passed in.
					request = request + contactIds[i].ToXml();
				}

				request = request + "</ContactIds>";
			}

			// Although the public documentation says groupIds cannot be null, a null or empty list
			// here simply leaves out GroupIds.
			if (groupIds != null && groupIds.Count > 0)
			{
				request = request + "<GroupIds>";

				for (int i = 0; i < groupIds.Count; i++)
				{
					request = request + groupIds[i].ToXml();
				}

				request = request + "</GroupIds>";
			}

			if (extendedProperties != null && extendedProperties.Count > 0)
			{
				request = request + "<ExtendedProperties>";

				for (int i = 0; i < extendedProperties.Count; i++)
				{
					request = request + extendedProperties[i].ToString();
				}

				request = request + "</ExtendedProperties>";
			}

			request = request + "</GetImItems>";

			GetImItemsResponse response = null;
			try
			{
				using (HttpResponse httpResponse = SendRequest(request))
				{
					using (System.IO.Stream stream = httpResponse.GetResponseStream())
					{
						response = ParseGetImItemsResponse(stream);
					}
				}
			}
			catch (WebException e)
			{
				throw ParseWebException(e, request);
			}
			catch (Exception)
			{
				throw;
			}

			if (response.ResponseClass == ResponseClass.Error)
			{
				string responseCode = EnumUtil.ParseResponseCode(response.ResponseCode);
				string message = response.Message;
				string xmlMessage = response.XmlMessage;
				ServerVersionInfo serverVersionInfo = response.ServerVersionInfo;

				throw new ServiceRequestException(responseCode, message, xmlMessage, request, serverVersionInfo);
			}

			return response;
		}

		/// <summary>
		/// The reply parsers below share one pattern. They read forward once through the stream and
		/// remember the latest ServerVersionInfo from the types namespace. Each matching message
		/// element in the messages namespace then gets that value. Because the SOAP header comes
		/// before the body, each message picks up the version info seen earlier in the stream.
		/// </summary>
		private static IList<UploadItemsResponse> ParseUploadItemsResponse(System.IO.Stream stream)
		{
			IList<UploadItemsResponse> list = new List<UploadItemsResponse>();

			ServerVersionInfo serverVersionInfo = null;

			XmlTextReader reader = new XmlTextReader(stream);

			while (reader.Read())
			{
				// Both the local name and the namespace must match. An element with the same local
				// name in another namespace is ignored.
				if (reader.IsStartElement() && reader.LocalName == "ServerVersionInfo" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					serverVersionInfo = new ServerVersionInfo(reader);
				}
				else if (reader.IsStartElement() && reader.LocalName == "UploadItemsResponseMessage" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
				{
					// The response object reads its own content from the reader at the current
					// element.
					UploadItemsResponse uploadItemsResponse = new UploadItemsResponse(reader);
					uploadItemsResponse.ServerVersionInfo = serverVersionInfo;
					list.Add(uploadItemsResponse);
				}
			}

			// Returns an empty list, not null, when the reply has no matching message elements.
			return list;
		}

		private static IList<MarkAsJunkResponse> ParseMarkAsJunkResponse(System.IO.Stream stream)
		{
			IList<MarkAsJunkResponse> list = new List<MarkAsJunkResponse>();

			ServerVersionInfo serverVersionInfo = null;

			XmlTextReader reader = new XmlTextReader(stream);

			while (reader.Read())
			{
				if (reader.IsStartElement() && reader.LocalName == "ServerVersionInfo" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					serverVersionInfo = new ServerVersionInfo(reader);
				}
				else if (reader.IsStartElement() && reader.LocalName == "MarkAsJunkResponseMessage" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
				{
					MarkAsJunkResponse markAsJunkResponse = new MarkAsJunkResponse(reader);
					markAsJunkResponse.ServerVersionInfo = serverVersionInfo;
					list.Add(markAsJunkResponse);
				}
			}

			return list;
		}

		private static IList<ExportItemsResponse> ParseExportItemsResponse(System.IO.Stream stream)
		{
			IList<ExportItemsResponse> list = new List<ExportItemsResponse>();

			ServerVersionInfo serverVersionInfo = null;

			XmlTextReader reader = new XmlTextReader(stream);

			while (reader.Read())
			{
				if (reader.IsStartElement() && reader.LocalName == "ServerVersionInfo" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					serverVersionInfo = new ServerVersionInfo(reader);
				}
				else if (reader.IsStartElement() && reader.LocalName == "ExportItemsResponseMessage" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
				{
					ExportItemsResponse getFoldersResponse = new ExportItemsResponse(reader);
					getFoldersResponse.ServerVersionInfo = serverVersionInfo;
					list.Add(getFoldersResponse);
				}
			}

			return list;
		}

		/// <summary>
		/// Returns a single object, not a list. Every matching element replaces the one before, so
		/// the last match is returned. If nothing matches, the result is null.
		/// </summary>
		private static ImGroupInfoResponse ParseImGroupInfoResponse(System.IO.Stream stream, string localName)
		{
			ImGroupInfoResponse imGroupInfoResponse = null;

			ServerVersionInfo serverVersionInfo = null;

			XmlTextReader reader = new XmlTextReader(stream);

			while (reader.Read())
			{
				if (reader.IsStartElement() && reader.LocalName == "ServerVersionInfo" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					serverVersionInfo = new ServerVersionInfo(reader);
				}
				else if (reader.IsStartElement() && reader.LocalName == localName && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
				{
					// The element name is passed through so the response can read an element of
					// that name.
					imGroupInfoResponse = new ImGroupInfoResponse(reader, localName);
					imGroupInfoResponse.ServerVersionInfo = serverVersionInfo;
				}
			}

			return imGroupInfoResponse;
		}

		/// <summary>
		/// Collects every element with the given name. The caller chooses the message name, so one
		/// parser serves several operations.
		/// </summary>
		private static IList<FolderInfoResponse> ParseFolderInfoResponse(System.IO.Stream stream, string localName)
		{
			IList<FolderInfoResponse> list = new List<FolderInfoResponse>();

			ServerVersionInfo serverVersionInfo = null;

			XmlTextReader reader = new XmlTextReader(stream);

			while (reader.Read())
			{
				if (reader.IsStartElement() && reader.LocalName == "ServerVersionInfo" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					serverVersionInfo = new ServerVersionInfo(reader);
				}
				else if (reader.IsStartElement() && reader.LocalName == localName && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
				{
					FolderInfoResponse folderInfoResponse = new FolderInfoResponse(reader, localName);
					folderInfoResponse.ServerVersionInfo = serverVersionInfo;
					list.Add(folderInfoResponse);
				}
			}

			return list;
		}

		private static IList<ConversationItemResponse> ParseConversationItemResponse(System.IO.Stream stream, string localName)
		{
			IList<ConversationItemResponse> list = new List<ConversationItemResponse>();

			ServerVersionInfo serverVersionInfo = null;

			XmlTextReader reader = new XmlTextReader(stream);

			while (reader.Read())
			{
				if (reader.IsStartElement() && reader.LocalName == "ServerVersionInfo" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					serverVersionInfo = new ServerVersionInfo(reader);
				}
				else if (reader.IsStartElement() && reader.LocalName == localName && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
				{
					ConversationItemResponse conversationItemResponse = new ConversationItemResponse(reader);
					conversationItemResponse.ServerVersionInfo = serverVersionInfo;
					list.Add(conversationItemResponse);
				}
			}

			return list;
		}

		private static IList<ItemInfoResponse> ParseItemInfoResponse(System.IO.Stream stream, string localName)
		{
			IList<ItemInfoResponse> list = new List<ItemInfoResponse>();

			ServerVersionInfo serverVersionInfo = null;

			XmlTextReader reader = new XmlTextReader(stream);

			while (reader.Read())
			{
				if (reader.IsStartElement() && reader.LocalName == "ServerVersionInfo" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					serverVersionInfo = new ServerVersionInfo(reader);
				}
				else if (reader.IsStartElement() && reader.LocalName == localName && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
				{
					ItemInfoResponse itemInfoResponse = new ItemInfoResponse(reader, localName);
					itemInfoResponse.ServerVersionInfo = serverVersionInfo;
					list.Add(itemInfoResponse);
				}
			}

			return list;
		}

		private static IList<FindFolderResponse> ParseFindFolderResponse(System.IO.Stream stream)
		{
			IList<FindFolderResponse> list = new List<FindFolderResponse>();

			ServerVersionInfo serverVersionInfo = null;

			XmlTextReader reader = new XmlTextReader(stream);

			while (reader.Read())
			{
				if (reader.IsStartElement() && reader.LocalName == "ServerVersionInfo" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					serverVersionInfo = new ServerVersionInfo(reader);
				}
				else if (reader.IsStartElement() && reader.LocalName == "FindFolderResponseMessage" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
				{
					FindFolderResponse findFolderResponse = new FindFolderResponse(reader);
					findFolderResponse.ServerVersionInfo = serverVersionInfo;
					list.Add(findFolderResponse);
				}
			}

			return list;
		}

		/// <summary>
		/// Single-result parser keyed to the fixed name GetImItemsResponse. If the element is
		/// missing, it returns null.
		/// </summary>
		private static GetImItemsResponse ParseGetImItemsResponse(System.IO.Stream stream)
		{
			GetImItemsResponse getImItemsResponse = null;

			ServerVersionInfo serverVersionInfo = null;

			XmlTextReader reader = new XmlTextReader(stream);

			while (reader.Read())
			{
				if (reader.IsStartElement() && reader.LocalName == "ServerVersionInfo" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					serverVersionInfo = new ServerVersionInfo(reader);
				}
				else if (reader.IsStartElement() && reader.LocalName == "GetImItemsResponse" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
				{
					getImItemsResponse = new GetImItemsResponse(reader);
					getImItemsResponse.ServerVersionInfo = serverVersionInfo;
				}
			}

			return getImItemsResponse;
		}

		/// <summary>
		/// Single-result parser keyed to the fixed name GetImItemListResponse. The last match wins,
		/// and the result is null if there is none.
		/// </summary>
		private static GetImItemListResponse ParseGetImItemListResponse(System.IO.Stream stream)
		{
			GetImItemListResponse getImItemListResponse = null;

			ServerVersionInfo serverVersionInfo = null;

			XmlTextReader reader = new XmlTextReader(stream);

			while (reader.Read())
			{
				if (reader.IsStartElement() && reader.LocalName == "ServerVersionInfo" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					serverVersionInfo = new ServerVersionInfo(reader);
				}
				else if (reader.IsStartElement() && reader.LocalName == "GetImItemListResponse" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
				{
					getImItemListResponse = new GetImItemListResponse(reader);
					getImItemListResponse.ServerVersionInfo = serverVersionInfo;
				}
			}

			return getImItemListResponse;
		}

		/// <summary>
		/// Single-result parser keyed to the fixed name FindPeopleResponse. The last match wins,
		/// and the result is null if there is none.
		/// </summary>
		private static FindPeopleResponse ParseFindPeopleResponse(System.IO.Stream stream)
		{
			FindPeopleResponse findPeopleResponse = null;

			ServerVersionInfo serverVersionInfo = null;

			XmlTextReader reader = new XmlTextReader(stream);

			while (reader.Read())
			{
				if (reader.IsStartElement() && reader.LocalName == "ServerVersionInfo" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					serverVersionInfo = new ServerVersionInfo(reader);
				}
				else if (reader.IsStartElement() && reader.LocalName == "FindPeopleResponse" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
				{
					findPeopleResponse = new FindPeopleResponse(reader);
					findPeopleResponse.ServerVersionInfo = serverVersionInfo;
				}
			}

			return findPeopleResponse;
		}

		/// <summary>
		/// Single-result parser keyed to the given name. The last match wins, and the result is
		/// null if there is none.
		/// </summary>
		private static PersonaInfoResponse ParsePersonaInfoResponse(System.IO.Stream stream, string localName)
		{
			PersonaInfoResponse personaInfoResponse = null;

			ServerVersionInfo serverVersionInfo = null;

			XmlTextReader reader = new XmlTextReader(stream);

			while (reader.Read())
			{
				if (reader.IsStartElement() && reader.LocalName == "ServerVersionInfo" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					serverVersionInfo = new ServerVersionInfo(reader);
				}
				else if (reader.IsStartElement() && reader.LocalName == localName && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
				{
					personaInfoResponse = new PersonaInfoResponse(reader, localName);
					personaInfoResponse.ServerVersionInfo = serverVersionInfo;
				}
			}

			return personaInfoResponse;
		}

		private static IList<FindItemResponse> ParseFindItemResponse(System.IO.Stream stream)
		{
			IList<FindItemResponse> list = new List<FindItemResponse>();

			ServerVersionInfo serverVersionInfo = null;

			XmlTextReader reader = new XmlTextReader(stream);

			while (reader.Read())
			{
				if (reader.IsStartElement() && reader.LocalName == "ServerVersionInfo" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					serverVersionInfo = new ServerVersionInfo(reader);
				}
				else if (reader.IsStartElement() && reader.LocalName == "FindItemResponseMessage" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
				{
					FindItemResponse findItemResponse = new FindItemResponse(reader);
					findItemResponse.ServerVersionInfo = serverVersionInfo;
					list.Add(findItemResponse);
				}
			}

			return list;
		}

		private static IList<CreateAttachmentResponse> ParseCreateAttachmentResponse(System.IO.Stream stream)
		{
			IList<CreateAttachmentResponse> list = new List<CreateAttachmentResponse>();

			ServerVersionInfo serverVersionInfo = null;

			XmlTextReader reader = new XmlTextReader(stream);

			while (reader.Read())
			{
				if (reader.IsStartElement() && reader.LocalName == "ServerVersionInfo" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					serverVersionInfo = new ServerVersionInfo(reader);
				}
				else if (reader.IsStartElement() && reader.LocalName == "CreateAttachmentResponseMessage" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
				{
					CreateAttachmentResponse createAttachmentResponse = new CreateAttachmentResponse(reader);
					createAttachmentResponse.ServerVersionInfo = serverVersionInfo;
					list.Add(createAttachmentResponse);
				}
			}

			return list;
		}

		private static IList<ConvertIdResponse> ParseConvertIdResponse(System.IO.Stream stream)
		{
			IList<ConvertIdResponse> list = new List<ConvertIdResponse>();

			ServerVersionInfo serverVersionInfo = null;

			XmlTextReader reader = new XmlTextReader(stream);

			while (reader.Read())
			{
				if (reader.IsStartElement() && reader.LocalName == "ServerVersionInfo" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					serverVersionInfo = new ServerVersionInfo(reader);
				}
				else if (reader.IsStartElement() && reader.LocalName == "ConvertIdResponseMessage" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
				{
					ConvertIdResponse convertIdResponse = new ConvertIdResponse(reader);
					convertIdResponse.ServerVersionInfo = serverVersionInfo;
					list.Add(convertIdResponse);
				}
			}

			return list;
		}

		/// <summary>
		/// The generic parser used by the IM add and remove calls above. Callers take the first
		/// entry, so the order of elements in the document decides which message is used.
		/// </summary>
		private static IList<Response> ParseResponse(System.IO.Stream stream, string localName)
		{
			IList<Response> list = new List<Response>();

			ServerVersionInfo serverVersionInfo = null;

			XmlTextReader reader = new XmlTextReader(stream);

			while (reader.Read())
			{
				if (reader.IsStartElement() && reader.LocalName == "ServerVersionInfo" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					serverVersionInfo = new ServerVersionInfo(reader);
				}
				else if (reader.IsStartElement() && reader.LocalName == localName && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
				{
					Response copyFolderResponse = new Response(reader, localName);
					// Sets the field directly rather than a property, unlike the typed parsers
					// above.
					copyFolderResponse.serverVersionInfo = serverVersionInfo;
					list.Add(copyFolderResponse);
				}
			}

			return list;
		}

		/// <summary>
		/// Wraps each folder identifier in a FolderIds container in list order. An empty list still
		/// produces the empty container. A null list throws when its Count is read.
		/// </summary>
		private static string CreateFolderIds(IList<FolderId> folders)
		{
			string xml = "<FolderIds>";

			for (int i = 0; i < folders.Count; i++)
			{
				xml = xml + folders[i].ToXml();
			}

			xml = xml + "</FolderIds>";

			return xml;
		}

		/// <summary>
		/// Same as CreateFolderIds, but with a ParentFolderIds container.
		/// </summary>
		private static string CreateParentFolderIds(IList<FolderId> folders)
		{
			string xml = "<ParentFolderIds>";

			for (int i = 0; i < folders.Count; i++)
			{
				xml = xml + folders[i].ToXml();
			}

			xml = xml + "</ParentFolderIds>";

			return xml;
		}

		/// <summary>
		/// Each folder writes its own creation XML. The container is written even when the list is
		/// empty.
		/// </summary>
		private static string CreateFoldersXml(IList<Folder> folders)
		{
			string xml = "<Folders>";

			for (int i = 0; i < folders.Count; i++)
			{
				xml = xml + folders[i].ToCreateXml();
			}

			xml = xml + "</Folders>";

			return xml;
		}

		private static string CreateFolderNamesXml(IList<string> folderNames)
		{
			string xml = "<FolderNames>";

			for (int i = 0; i < folderNames.Count; i++)
			{
				// Names use the t prefix, so the enclosing request must declare the types
				// namespace under that prefix. Each name is escaped before it is embedded.
				xml = xml + "<t:FolderName>" + Util.EncodeEscapeCharacters(folderNames[i]) + "</t:FolderName>";
			}

			xml = xml + "</FolderNames>";

			return xml;
		}
	}
}
