/*
 * Holds the conversation id and optional sync state that name one conversation in a
 * conversation-items request. ToXml writes them as a t:Conversation fragment for the request body.
 */
namespace Independentsoft.Exchange
{
	/// <summary>
	/// Provides information about a request to get conversation.
	/// </summary>
	public class ConversationRequest
	{
        private ItemId conversationId;
		private string syncState; 

		/// <summary>
		/// Initializes a new instance of the ConversationRequest class.
		/// </summary>
		public ConversationRequest()
		{
		}

        /// <summary>
        /// Initializes a new instance of the ConversationRequest class.
        /// </summary>
        /// <param name="conversationId">Unique identifier for the conversation.</param>
        public ConversationRequest(ItemId conversationId)
        {
            this.conversationId = conversationId;
        }

        /// <summary>
        /// Initializes a new instance of the ConversationRequest class.
        /// </summary>
        /// <param name="conversationId">Unique identifier for the conversation.</param>
        public ConversationRequest(ItemId conversationId, string syncState)
	{
            this.conversationId = conversationId;
			this.syncState = syncState;
	}

        /// <summary>
        /// Requires ConversationId to be set, since its ToXml is called unconditionally; a null id
        /// throws NullReferenceException. For example, an id with a null SyncState gives
        /// "&lt;t:Conversation&gt;", then the id markup, then "&lt;/t:Conversation&gt;", with no
        /// SyncState element.
        /// </summary>
        internal string ToXml()
		{
			string xml = "<t:Conversation>";
			
            xml = xml + conversationId.ToXml("t:ConversationId");

			// Only null skips the element; an empty string still writes an empty SyncState
			// element, passed through Util.EncodeEscapeCharacters like any other value.
			if (syncState != null)
			{
				xml = xml + "<t:SyncState>" + Util.EncodeEscapeCharacters(syncState) + "</t:SyncState>";
			}

			xml = xml + "</t:Conversation>";

			return xml;
		}

		/// <summary>
		/// Gets or sets the unique identifier for the conversation.
		/// </summary>
		public ItemId ConversationId
		{
			get
			{
                return conversationId;
			}
			set
			{
                conversationId = value;
			}
		}

        /// <summary>
		/// Gets or sets the current conversation synchronization state.
		/// </summary>
		public string SyncState
		{
			get
			{
				return syncState;
			}
			set
			{
				syncState = value;
			}
		}
	}
}
