using System.Collections.Generic;

namespace Independentsoft.Exchange
{
	public partial class Service
	{
		/// <summary>
		/// RemoveItem overloads default to sending and saving a copy, with no sent-items folder.
		/// </summary>
		public ItemInfoResponse CancelMeetingRequest(RemoveItem removeItem)
		{
			return CancelMeetingRequest(removeItem, MessageDisposition.SendAndSaveCopy);
		}

		public ItemInfoResponse CancelMeetingRequest(RemoveItem removeItem, FolderId sentItemsFolderId)
		{
			return CancelMeetingRequest(removeItem, MessageDisposition.SendAndSaveCopy, sentItemsFolderId);
		}

		public ItemInfoResponse CancelMeetingRequest(RemoveItem removeItem, MessageDisposition messageDisposition)
		{
			return CancelMeetingRequest(removeItem, messageDisposition, null);
		}

		public ItemInfoResponse CancelMeetingRequest(RemoveItem removeItem, MessageDisposition messageDisposition, FolderId sentItemsFolderId)
		{
			IList<RemoveItem> items = new List<RemoveItem>();
			items.Add(removeItem);
			return CancelMeetingRequest(items, messageDisposition, sentItemsFolderId)[0];
		}

		public IList<ItemInfoResponse> CancelMeetingRequest(IList<RemoveItem> removeItems)
		{
			return CancelMeetingRequest(removeItems, MessageDisposition.SendAndSaveCopy);
		}

		public IList<ItemInfoResponse> CancelMeetingRequest(IList<RemoveItem> removeItems, FolderId sentItemsFolderId)
		{
			return CancelMeetingRequest(removeItems, MessageDisposition.SendAndSaveCopy, sentItemsFolderId);
		}

		public IList<ItemInfoResponse> CancelMeetingRequest(IList<RemoveItem> removeItems, MessageDisposition messageDisposition)
		{
			return CancelMeetingRequest(removeItems, messageDisposition, null);
		}

		public IList<ItemInfoResponse> CancelMeetingRequest(IList<RemoveItem> removeItems, MessageDisposition messageDisposition, FolderId sentItemsFolderId)
		{
			return CancelMeetingRequestImplementation(removeItems, messageDisposition, sentItemsFolderId);
		}

		/// <summary>
		/// Removal responses go through the same CreateItem path as the other meeting replies, with
		/// invitations fixed to SendToNone.
		/// </summary>
		private IList<ItemInfoResponse> CancelMeetingRequestImplementation(IList<RemoveItem> removeItems, MessageDisposition messageDisposition, FolderId sentItemsFolderId)
		{
			IList<Item> items = new List<Item>();
			// The items are copied into an IList<Item> because IList<RemoveItem> cannot be
			// converted to IList<Item> directly.
			for (int i = 0; i < removeItems.Count; i++)
			{
				items.Add(removeItems[i]);
			}

			return CreateItemImplementation(items, sentItemsFolderId, messageDisposition, SendMeetingInvitations.SendToNone);
		}

		/// <summary>
		/// CancelItem overloads mirror the RemoveItem set; the parameter type alone selects the
		/// overload.
		/// </summary>
		public ItemInfoResponse CancelMeetingRequest(CancelItem cancelItem)
		{
			return CancelMeetingRequest(cancelItem, MessageDisposition.SendAndSaveCopy);
		}

		public ItemInfoResponse CancelMeetingRequest(CancelItem cancelItem, FolderId sentItemsFolderId)
		{
			return CancelMeetingRequest(cancelItem, MessageDisposition.SendAndSaveCopy, sentItemsFolderId);
		}

		public ItemInfoResponse CancelMeetingRequest(CancelItem cancelItem, MessageDisposition messageDisposition)
		{
			return CancelMeetingRequest(cancelItem, messageDisposition, null);
		}

		public ItemInfoResponse CancelMeetingRequest(CancelItem cancelItem, MessageDisposition messageDisposition, FolderId sentItemsFolderId)
		{
			IList<CancelItem> items = new List<CancelItem>();
			items.Add(cancelItem);
			return CancelMeetingRequest(items, messageDisposition, sentItemsFolderId)[0];
		}

		public IList<ItemInfoResponse> CancelMeetingRequest(IList<CancelItem> cancelItems)
		{
			return CancelMeetingRequest(cancelItems, MessageDisposition.SendAndSaveCopy);
		}

		public IList<ItemInfoResponse> CancelMeetingRequest(IList<CancelItem> cancelItems, FolderId sentItemsFolderId)
		{
			return CancelMeetingRequest(cancelItems, MessageDisposition.SendAndSaveCopy, sentItemsFolderId);
		}

		public IList<ItemInfoResponse> CancelMeetingRequest(IList<CancelItem> cancelItems, MessageDisposition messageDisposition)
		{
			return CancelMeetingRequest(cancelItems, messageDisposition, null);
		}

		public IList<ItemInfoResponse> CancelMeetingRequest(IList<CancelItem> cancelItems, MessageDisposition messageDisposition, FolderId sentItemsFolderId)
		{
			return CancelMeetingRequestImplementation(cancelItems, messageDisposition, sentItemsFolderId);
		}

		/// <summary>
		/// A cancellation is built as a CreateItem of cancel items. SendToNone only sets the
		/// invitations flag; what the cancel item itself sends depends on messageDisposition.
		/// </summary>
		private IList<ItemInfoResponse> CancelMeetingRequestImplementation(IList<CancelItem> cancelItems, MessageDisposition messageDisposition, FolderId sentItemsFolderId)
		{
			IList<Item> items = new List<Item>();
			// The elements are copied into a new list because an IList of a derived type cannot be
			// passed where IList<Item> is required.
			for (int i = 0; i < cancelItems.Count; i++)
			{
				items.Add(cancelItems[i]);
			}

			return CreateItemImplementation(items, sentItemsFolderId, messageDisposition, SendMeetingInvitations.SendToNone);
		}
	}
}
