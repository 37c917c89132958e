using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace Independentsoft.Exchange
{
	public partial class Service
	{
		/// <summary>
		/// Overloads that omit options hard-delete, send cancellations to all attendees and save a
		/// copy, and apply to all task occurrences.
		/// </summary>
		public Response DeleteItem(ItemId itemId)
		{
			return DeleteItem(itemId, DeleteType.HardDelete);
		}

		public Response DeleteItem(ItemId itemId, DeleteType deleteType)
		{
			return DeleteItem(itemId, deleteType, SendMeetingInvitations.SendToAllAndSaveCopy);
		}

		public Response DeleteItem(ItemId itemId, SendMeetingInvitations sendMeetingInvitations)
		{
			return DeleteItem(itemId, DeleteType.HardDelete, sendMeetingInvitations);
		}

		public Response DeleteItem(ItemId itemId, DeleteType deleteType, SendMeetingInvitations sendMeetingInvitations)
		{
			return DeleteItem(itemId, deleteType, sendMeetingInvitations, AffectedTaskOccurrences.AllOccurrences);
		}

		public Response DeleteItem(ItemId itemId, AffectedTaskOccurrences affectedTaskOccurrences)
		{
			return DeleteItem(itemId, DeleteType.HardDelete, SendMeetingInvitations.SendToAllAndSaveCopy, affectedTaskOccurrences);
		}

		public Response DeleteItem(ItemId itemId, DeleteType deleteType, AffectedTaskOccurrences affectedTaskOccurrences)
		{
			return DeleteItem(itemId, deleteType, SendMeetingInvitations.SendToAllAndSaveCopy, affectedTaskOccurrences);
		}

		/// <summary>
		/// Wraps the single id in a one-element list and returns the first response. A lone error
		/// is thrown before indexing, so a failure surfaces as ServiceRequestException rather than
		/// as an empty result.
		/// </summary>
		public Response DeleteItem(ItemId itemId, DeleteType deleteType, SendMeetingInvitations sendMeetingInvitations, AffectedTaskOccurrences affectedTaskOccurrences)
		{
			IList<ItemId> items = new List<ItemId>();
			items.Add(itemId);
			return DeleteItem(items, deleteType, sendMeetingInvitations, affectedTaskOccurrences)[0];
		}

		public IList<Response> DeleteItem(IList<ItemId> items)
		{
			return DeleteItem(items, DeleteType.HardDelete);
		}

		public IList<Response> DeleteItem(IList<ItemId> items, DeleteType deleteType)
		{
			return DeleteItem(items, deleteType, SendMeetingInvitations.SendToAllAndSaveCopy);
		}

		public IList<Response> DeleteItem(IList<ItemId> items, SendMeetingInvitations sendMeetingInvitations)
		{
			return DeleteItem(items, DeleteType.HardDelete, sendMeetingInvitations, AffectedTaskOccurrences.AllOccurrences);
		}

		public IList<Response> DeleteItem(IList<ItemId> items, DeleteType deleteType, SendMeetingInvitations sendMeetingInvitations)
		{
			return DeleteItem(items, deleteType, sendMeetingInvitations, AffectedTaskOccurrences.AllOccurrences);
		}

		public IList<Response> DeleteItem(IList<ItemId> items, AffectedTaskOccurrences affectedTaskOccurrences)
		{
			return DeleteItem(items, DeleteType.HardDelete, SendMeetingInvitations.SendToAllAndSaveCopy, affectedTaskOccurrences);
		}

		public IList<Response> DeleteItem(IList<ItemId> items, DeleteType deleteType, AffectedTaskOccurrences affectedTaskOccurrences)
		{
			return DeleteItem(items, deleteType, SendMeetingInvitations.SendToAllAndSaveCopy, affectedTaskOccurrences);
		}

		public IList<Response> DeleteItem(IList<ItemId> items, DeleteType deleteType, SendMeetingInvitations sendMeetingInvitations, AffectedTaskOccurrences affectedTaskOccurrences)
		{
			return DeleteItemImplementation(items, deleteType, sendMeetingInvitations, affectedTaskOccurrences);
		}

		/// <summary>
		/// Every item in the list shares the same delete type, cancellation and occurrence
		/// settings, because they are written as attributes on the one DeleteItem element.
		/// </summary>
		private IList<Response> DeleteItemImplementation(IList<ItemId> items, DeleteType deleteType, SendMeetingInvitations sendMeetingInvitations, AffectedTaskOccurrences affectedTaskOccurrences)
		{
			string attributes = @" DeleteType=""" + EnumUtil.ParseDeleteType(deleteType) + @"""";
			// The SendMeetingInvitations value is written under the SendMeetingCancellations
			// attribute name.
			attributes += @" SendMeetingCancellations=""" + EnumUtil.ParseSendMeetingInvitations(sendMeetingInvitations) + @"""";
			attributes += @" AffectedTaskOccurrences=""" + EnumUtil.ParseAffectedTaskOccurrences(affectedTaskOccurrences) + @"""";

			string soap = @"<DeleteItem xmlns=""http://schemas.microsoft.com/exchange/services/2006/messages"" xmlns:t=""http://schemas.microsoft.com/exchange/services/2006/types""" + attributes + @">";
			soap += @"<ItemIds>";
			// Ids are written in list order; the responses are expected to follow that order, one
			// per id.
			for (int i = 0; i < items.Count; i++)
			{
				soap += items[i].ToXml();
			}

			soap += @"</ItemIds>";
			soap += @"</DeleteItem>";

			IList<Response> responses;

			try
			{
				using (Rebex.Net.HttpResponse response = SendRequest(soap))
				{
					using (Stream stream = response.GetResponseStream())
					{
						responses = ParseResponse(stream, "DeleteItemResponseMessage");
					}
				}
			}
			catch (WebException ex)
			{
				throw ParseWebException(ex, soap);
			}
			catch (Exception)
			{
				throw;
			}

			// With several ids, a failed item does not throw; its error stays in the returned list
			// beside the successful ones.
			if (responses.Count == 1 && responses[0].ResponseClass == ResponseClass.Error)
			{
				string responseCode = EnumUtil.ParseResponseCode(responses[0].ResponseCode);
				throw new ServiceRequestException(responseCode, responses[0].Message, responses[0].XmlMessage, soap, responses[0].ServerVersionInfo);
			}

			return responses;
		}
	}
}
