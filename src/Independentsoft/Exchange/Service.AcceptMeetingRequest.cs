using System.Collections.Generic;

namespace Independentsoft.Exchange
{
	public partial class Service
	{
		/// <summary>
		/// Overloads that omit a disposition send the reply and save a copy; a null
		/// sentItemsFolderId is passed through.
		/// </summary>
		public ItemInfoResponse AcceptMeetingRequest(AcceptItem acceptItem)
		{
			return AcceptMeetingRequest(acceptItem, MessageDisposition.SendAndSaveCopy);
		}

		public ItemInfoResponse AcceptMeetingRequest(AcceptItem acceptItem, FolderId sentItemsFolderId)
		{
			return AcceptMeetingRequest(acceptItem, MessageDisposition.SendAndSaveCopy, sentItemsFolderId);
		}

		public ItemInfoResponse AcceptMeetingRequest(AcceptItem acceptItem, MessageDisposition messageDisposition)
		{
			return AcceptMeetingRequest(acceptItem, messageDisposition, null);
		}

		/// <summary>
		/// Single-item form: one-element list, first response returned. Errors follow the
		/// single-response rule of the list overload it calls.
		/// </summary>
		public ItemInfoResponse AcceptMeetingRequest(AcceptItem acceptItem, MessageDisposition messageDisposition, FolderId sentItemsFolderId)
		{
			IList<AcceptItem> items = new List<AcceptItem>();
			items.Add(acceptItem);
			return AcceptMeetingRequest(items, messageDisposition, sentItemsFolderId)[0];
		}

		public IList<ItemInfoResponse> AcceptMeetingRequest(IList<AcceptItem> acceptItems)
		{
			return AcceptMeetingRequest(acceptItems, MessageDisposition.SendAndSaveCopy);
		}

		public IList<ItemInfoResponse> AcceptMeetingRequest(IList<AcceptItem> acceptItems, FolderId sentItemsFolderId)
		{
			return AcceptMeetingRequest(acceptItems, MessageDisposition.SendAndSaveCopy, sentItemsFolderId);
		}

		public IList<ItemInfoResponse> AcceptMeetingRequest(IList<AcceptItem> acceptItems, MessageDisposition messageDisposition)
		{
			return AcceptMeetingRequest(acceptItems, messageDisposition, null);
		}
	}
}
