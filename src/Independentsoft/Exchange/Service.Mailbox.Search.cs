/*
 * Builds GetHoldOnMailboxes and SetHoldOnMailboxes XML requests for query-based holds, sends each
 * with SendRequest, and reads the reply stream into a HoldOnMailboxesInfo. Each
 * HoldOnMailboxesInfo is constructed with the response element name expected for its operation.
 * Both operations follow one pattern: string values pass through Util.EncodeEscapeCharacters
 * before going into elements, and a null value leaves its element out. A WebException is converted
 * through ParseWebException with the request text. A response whose ResponseClass is Error is
 * thrown as ServiceRequestException. The short SetHoldOnMailboxes overload supplies an empty
 * mailbox list, a null language, both flags false and a null hold identity.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Independentsoft.Exchange
{
	public partial class Service
	{
		#region Mailboxs Search
		/// <summary>
		/// Gets information about the status of a query-based hold on mailboxes.
		/// </summary>
		public HoldOnMailboxesInfo GetHoldOnMailboxes(string holdId)
		{
			return GetHoldOnMailboxesImplementation(holdId);
		}

		private HoldOnMailboxesInfo GetHoldOnMailboxesImplementation(string holdId)
		{
			string request = "<GetHoldOnMailboxes xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\" xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">";

			// A null holdId sends the request with no HoldId element at all.
			if (holdId != null)
			{
				request += "<HoldId>" + Util.EncodeEscapeCharacters(holdId) + "</HoldId>";
			}

            request += "</GetHoldOnMailboxes>";

			HoldOnMailboxesInfo response;

			try
			{
				using (Rebex.Net.HttpResponse webResponse = SendRequest(request))
				{
					using (Stream stream = webResponse.GetResponseStream())
					{
                        // The second argument names the element the reply is read from. It differs
                        // per operation: GetHoldOnMailboxesResponse here,
                        // SetHoldOnMailboxesResponse in the set path.
                        response = new HoldOnMailboxesInfo(stream, "GetHoldOnMailboxesResponse");
                    }
				}
			}
			catch (System.Net.WebException exception)
			{
				throw ParseWebException(exception, request);
			}
			catch (Exception)
			{
				throw;
			}

			// The result is a single object rather than a list, so any error reply is thrown,
			// never returned.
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
		/// Operations used to create, edit, or cancel a specific search based on a unique identifier.
		/// </summary>
		public HoldOnMailboxesInfo SetHoldOnMailboxes(HoldActionType actionType, string holdId, string query)
		{
			// The empty list adds no Mailboxes element, the same as null, because the mailbox
			// block is written only when the count is above zero.
			return SetHoldOnMailboxes(actionType, holdId, query, new List<string>(), null, false, false, null);
		}

		/// <summary>
		/// Operations used to create, edit, or cancel a specific search based on a unique identifier.
		/// </summary>
		public HoldOnMailboxesInfo SetHoldOnMailboxes(HoldActionType actionType, string holdId, string query, IList<string> mailboxes, string language, bool includeNonIndexableItems, bool deduplication, string inPlaceHoldIdentity)
		{
			return SetHoldOnMailboxesImplementation(actionType, holdId, query, mailboxes, language, includeNonIndexableItems, deduplication, inPlaceHoldIdentity);
		}

		private HoldOnMailboxesInfo SetHoldOnMailboxesImplementation(HoldActionType actionType, string holdId, string query, IList<string> mailboxes, string language, bool includeNonIndexableItems, bool deduplication, string inPlaceHoldIdentity)
		{
			string request = "<SetHoldOnMailboxes xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\" xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">";

            // ActionType is always written, and written first. The optional elements after it are
            // appended in a fixed order, so moving a block changes the element order in the
            // request.
            request += "<ActionType>" + EnumUtil.ParseHoldActionType(actionType) + "</ActionType>";

            if (holdId != null)
            {
                request += "<HoldId>" + Util.EncodeEscapeCharacters(holdId) + "</HoldId>";
            }

            if (query != null)
            {
                request += "<Query>" + Util.EncodeEscapeCharacters(query) + "</Query>";
            }

            if (mailboxes != null && mailboxes.Count > 0)
			{
				request += "<Mailboxes>";
				
				for (int i = 0; i < mailboxes.Count; i++)
				{
					// Each address is wrapped in t:String, using the types namespace prefix
					// declared on the root element. Two mailboxes give Mailboxes containing two
					// t:String children, in list order.
					request += "<t:String>" + Util.EncodeEscapeCharacters(mailboxes[i]) + "</t:String>";
				}
							
				request += "</Mailboxes>";
			}

            if (language != null)
            {
                request += "<Language>" + Util.EncodeEscapeCharacters(language) + "</Language>";
            }

            // A false flag leaves the element out instead of sending false. The same holds for
            // Deduplication below.
            if (includeNonIndexableItems)
            {
				request += "<IncludeNonIndexableItems>true</IncludeNonIndexableItems>";
            }

			if (deduplication)
            {
				request += "<Deduplication>true</Deduplication>";
            }

			if (inPlaceHoldIdentity != null)
			{
                request += "<InPlaceHoldIdentity>" + Util.EncodeEscapeCharacters(inPlaceHoldIdentity) + "</InPlaceHoldIdentity>";
            }

            request += "</SetHoldOnMailboxes>";

			HoldOnMailboxesInfo response;

			try
			{
				using (Rebex.Net.HttpResponse webResponse = SendRequest(request))
				{
					using (Stream stream = webResponse.GetResponseStream())
					{
                        // Parsing happens inside both using blocks, so the stream is read before
                        // the HTTP response is disposed.
                        response = new HoldOnMailboxesInfo(stream, "SetHoldOnMailboxesResponse");
                    }
				}
			}
			catch (System.Net.WebException exception)
			{
				throw ParseWebException(exception, request);
			}
			catch (Exception)
			{
				throw;
			}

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
        #endregion
    }
}
