/*
 * ConversationAction holds the settings for one action on a conversation and turns them into a
 * t:ConversationAction XML fragment through ToXml, which only code in the same assembly can call.
 * The properties store values without checks. ToXml reads every field when it runs, so the output
 * reflects the state at that moment. The Action element is always written. Every other element
 * appears only when its field differs from its default.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Independentsoft.Exchange
{
    public class ConversationAction
    {    
        private ConversationActionType action;

        private ItemId conversationId;

        private FolderId contextFolderId;

        private DateTime conversationLastSyncTime;

        private bool processRightAway;

        private FolderId destinationFolderId;

        /// <summary>
        /// There is no setter, so callers fill this list in place. It starts empty, so no
        /// Categories element is written until something is added.
        /// </summary>
        private IList<string> categories = new List<string>();

        private bool enableAlwaysDelete;

        private bool isRead;

        /// <summary>
        /// None means the DeleteType element is omitted entirely.
        /// </summary>
        private DeleteType deleteType = DeleteType.None;

        public ConversationAction()
        {         
        }

        internal string ToXml()
        {
            string xml = "<t:ConversationAction>";

            // This element is written even if Action was never assigned, in which case the enum's
            // default value is emitted.
            xml += "<t:Action>" + EnumUtil.ParseConversationActionType(action) + "</t:Action>";
            
            if (conversationId != null)
            {
                // The id writes its own element under the name passed in, whereas the folder ids
                // below are wrapped in tags here.
                xml += conversationId.ToXml("t:ConversationId");
            }
            
            if (contextFolderId != null)
            {
                xml += "<t:ContextFolderId>";
                xml += contextFolderId.ToXml();
                xml += "</t:ContextFolderId>";
            }           
                      
            // An unset DateTime equals MinValue and is skipped. Any later value is converted to
            // UTC and written with millisecond precision and a trailing Z.
            if (conversationLastSyncTime.CompareTo(DateTime.MinValue) > 0)
            {
                xml += "<t:ConversationLastSyncTime>" + conversationLastSyncTime.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture) + "</t:ConversationLastSyncTime>";
            }

            // These flags are written only when true; false produces no element rather than an
            // explicit false.
            if (processRightAway)
            {
                xml += "<t:ProcessRightAway>true</t:ProcessRightAway>";
            }
            
            if (destinationFolderId != null)
            {
                xml += "<t:DestinationFolderId>";
                xml += destinationFolderId.ToXml();
                xml += "</t:DestinationFolderId>";
            }           

            // Null entries are skipped one by one. A list holding only nulls still yields an empty
            // Categories element.
            if (categories != null && categories.Count > 0)
            {
                xml += "<t:Categories>";

                for (int i = 0; i < categories.Count; i++)
                {
                    if (categories[i] != null)
                    {
                        // Each category name passes through Util.EncodeEscapeCharacters before it
                        // is placed inside the String element.
                        xml += "<t:String>" + Util.EncodeEscapeCharacters(categories[i]) + "</t:String>";
                    }
                }

                xml += "</t:Categories>";
            }

            if (enableAlwaysDelete)
            {
                xml += "<t:EnableAlwaysDelete>true</t:EnableAlwaysDelete>";
            }

            if (isRead)
            {
                xml += "<t:IsRead>true</t:IsRead>";
            }

            if (deleteType != DeleteType.None)
            {
                xml += "<t:DeleteType>" + EnumUtil.ParseDeleteType(deleteType) + "</t:DeleteType>";
            }
 
            xml += "</t:ConversationAction>";

            return xml;
        }       

        public ConversationActionType Action
        {
            get { return action; }
            set { action = value; }
        }
        public ItemId ConversationId
        {
            get { return conversationId; }
            set { conversationId = value; }
        }
        public FolderId ContextFolderId
        {
            get { return contextFolderId; }
            set { contextFolderId = value; }
        }
        public DateTime ConversationLastSyncTime
        {
            get { return conversationLastSyncTime; }
            set { conversationLastSyncTime = value; }
        }
        public bool ProcessRightAway
        {
            get { return processRightAway; }
            set { processRightAway = value; }
        }
        public FolderId DestinationFolderId
        {
            get { return destinationFolderId; }
            set { destinationFolderId = value; }
        }
        public IList<string> Categories
        {
            get { return categories; }
        }
        public bool EnableAlwaysDelete
        {
            get { return enableAlwaysDelete; }
            set { enableAlwaysDelete = value; }
        }
        public bool IsRead
        {
            get { return isRead; }
            set { isRead = value; }
        }
        public DeleteType DeleteType
        {
            get { return deleteType; }
            set { deleteType = value; }
        }
    }
}
