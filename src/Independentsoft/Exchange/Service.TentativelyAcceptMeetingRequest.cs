using System.Collections.Generic;

namespace Independentsoft.Exchange
{
	public partial class Service
	{
		/// <summary>
		/// Overloads that omit a disposition send the reply and save a copy; sentItemsFolderId
		/// defaults to null.
		/// </summary>
		public ItemInfoResponse TentativelyAcceptMeetingRequest(TentativelyAcceptItem tentativelyAcceptItem)
		{
			return TentativelyAcceptMeetingRequest(tentativelyAcceptItem, MessageDisposition.SendAndSaveCopy);
		}

		public ItemInfoResponse TentativelyAcceptMeetingRequest(TentativelyAcceptItem tentativelyAcceptItem, FolderId sentItemsFolderId)
		{
			return TentativelyAcceptMeetingRequest(tentativelyAcceptItem, MessageDisposition.SendAndSaveCopy, sentItemsFolderId);
		}

		public ItemInfoResponse TentativelyAcceptMeetingRequest(TentativelyAcceptItem tentativelyAcceptItem, MessageDisposition messageDisposition)
		{
			return TentativelyAcceptMeetingRequest(tentativelyAcceptItem, messageDisposition, null);
		}

		/// <summary>
		/// Single-item form: one-element list, first response returned. Errors follow the
		/// single-response rule of CreateItemImplementation.
		/// </summary>
		public ItemInfoResponse TentativelyAcceptMeetingRequest(TentativelyAcceptItem tentativelyAcceptItem, MessageDisposition messageDisposition, FolderId sentItemsFolderId)
		{
			IList<TentativelyAcceptItem> items = new List<TentativelyAcceptItem>();
			items.Add(tentativelyAcceptItem);
			return TentativelyAcceptMeetingRequest(items, messageDisposition, sentItemsFolderId)[0];
		}

		public IList<ItemInfoResponse> TentativelyAcceptMeetingRequest(IList<TentativelyAcceptItem> tentativelyAcceptItems)
		{
			return TentativelyAcceptMeetingRequest(tentativelyAcceptItems, MessageDisposition.SendAndSaveCopy);
		}

		public IList<ItemInfoResponse> TentativelyAcceptMeetingRequest(IList<TentativelyAcceptItem> tentativelyAcceptItems, FolderId sentItemsFolderId)
		{
			return TentativelyAcceptMeetingRequest(tentativelyAcceptItems, MessageDisposition.SendAndSaveCopy, sentItemsFolderId);
		}

		public IList<ItemInfoResponse> TentativelyAcceptMeetingRequest(IList<TentativelyAcceptItem> tentativelyAcceptItems, MessageDisposition messageDisposition)
		{
			return TentativelyAcceptMeetingRequest(tentativelyAcceptItems, messageDisposition, null);
		}

		public IList<ItemInfoResponse> TentativelyAcceptMeetingRequest(IList<TentativelyAcceptItem> tentativelyAcceptItems, MessageDisposition messageDisposition, FolderId sentItemsFolderId)
		{
			return TentativelyAcceptMeetingRequestImplementation(tentativelyAcceptItems, messageDisposition, sentItemsFolderId);
		}

		/// <summary>
		/// A tentative acceptance is created as a new response item through CreateItem, with
		/// meeting invitations fixed to SendToNone.
		/// </summary>
		private IList<ItemInfoResponse> TentativelyAcceptMeetingRequestImplementation(IList<TentativelyAcceptItem> tentativelyAcceptItems, MessageDisposition messageDisposition, FolderId sentItemsFolderId)
		{
			IList<Item> items = new List<Item>();
			// The elements are copied into a new list because an IList of a derived type cannot be
			// passed where IList<Item> is required.
			for (int i = 0; i < tentativelyAcceptItems.Count; i++)
			{
				items.Add(tentativelyAcceptItems[i]);
			}

			return CreateItemImplementation(items, sentItemsFolderId, messageDisposition, SendMeetingInvitations.SendToNone);
		}
	}
}
