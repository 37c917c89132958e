using System.Collections.Generic;

namespace Independentsoft.Exchange
{
	public partial class Service
	{
		/// <summary>
		/// Overloads that omit a disposition send the reply and save a copy; a null
		/// sentItemsFolderId is passed on unchanged.
		/// </summary>
		public ItemInfoResponse DeclineMeetingRequest(DeclineItem declineItem)
		{
			return DeclineMeetingRequest(declineItem, MessageDisposition.SendAndSaveCopy);
		}

		public ItemInfoResponse DeclineMeetingRequest(DeclineItem declineItem, FolderId sentItemsFolderId)
		{
			return DeclineMeetingRequest(declineItem, MessageDisposition.SendAndSaveCopy, sentItemsFolderId);
		}

		public ItemInfoResponse DeclineMeetingRequest(DeclineItem declineItem, MessageDisposition messageDisposition)
		{
			return DeclineMeetingRequest(declineItem, messageDisposition, null);
		}

		public ItemInfoResponse DeclineMeetingRequest(DeclineItem declineItem, MessageDisposition messageDisposition, FolderId sentItemsFolderId)
		{
			IList<DeclineItem> items = new List<DeclineItem>();
			items.Add(declineItem);
			return DeclineMeetingRequest(items, messageDisposition, sentItemsFolderId)[0];
		}

		public IList<ItemInfoResponse> DeclineMeetingRequest(IList<DeclineItem> declineItems)
		{
			return DeclineMeetingRequest(declineItems, MessageDisposition.SendAndSaveCopy);
		}

		public IList<ItemInfoResponse> DeclineMeetingRequest(IList<DeclineItem> declineItems, FolderId sentItemsFolderId)
		{
			return DeclineMeetingRequest(declineItems, MessageDisposition.SendAndSaveCopy, sentItemsFolderId);
		}

		public IList<ItemInfoResponse> DeclineMeetingRequest(IList<DeclineItem> declineItems, MessageDisposition messageDisposition)
		{
			return DeclineMeetingRequest(declineItems, messageDisposition, null);
		}

		public IList<ItemInfoResponse> DeclineMeetingRequest(IList<DeclineItem> declineItems, MessageDisposition messageDisposition, FolderId sentItemsFolderId)
		{
			return DeclineMeetingRequestImplementation(declineItems, messageDisposition, sentItemsFolderId);
		}

		/// <summary>
		/// A decline is sent as a CreateItem of response items. SendToNone is fixed because the
		/// response item is itself the message to the organizer, not a meeting update for
		/// attendees.
		/// </summary>
		private IList<ItemInfoResponse> DeclineMeetingRequestImplementation(IList<DeclineItem> declineItems, MessageDisposition messageDisposition, FolderId sentItemsFolderId)
		{
			IList<Item> items = new List<Item>();
			// The items are copied into an IList<Item> because IList<DeclineItem> cannot be
			// converted to IList<Item> directly.
			for (int i = 0; i < declineItems.Count; i++)
			{
				items.Add(declineItems[i]);
			}

			return CreateItemImplementation(items, sentItemsFolderId, messageDisposition, SendMeetingInvitations.SendToNone);
		}
	}
}
