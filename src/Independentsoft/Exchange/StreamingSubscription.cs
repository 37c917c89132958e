/*
 * Describes a streaming subscription, meaning the folders to watch (or all folders) and the event
 * types to report, and serializes it as a StreamingSubscriptionRequest element. The constructors
 * fill the inherited folders and eventTypes lists, and ToXml reads those lists when it is called.
 */
using System.Collections.Generic;

namespace Independentsoft.Exchange
{
    public class StreamingSubscription : Subscription
    {
        public StreamingSubscription()
        {
            
        }

        public StreamingSubscription(bool subscribeToAllFolders, EventType eventType)
        {
            this.subscribeToAllFolders = subscribeToAllFolders;
            eventTypes.Add(eventType);
        }

        /// <summary>
        /// Keeps the caller's list object rather than a copy, so later changes to that list show up
        /// in ToXml.
        /// </summary>
        public StreamingSubscription(bool subscribeToAllFolders, IList<EventType> eventTypes)
        {
            this.subscribeToAllFolders = subscribeToAllFolders;
            this.eventTypes = eventTypes;
        }

        public StreamingSubscription(FolderId folderId, EventType eventType)
        {
            folders.Add(folderId);
            eventTypes.Add(eventType);
        }

        public StreamingSubscription(FolderId folderId, IList<EventType> eventTypes)
        {
            folders.Add(folderId);
            this.eventTypes = eventTypes;
        }

        /// <summary>
        /// The folder is wrapped in a StandardFolderId that has no change key or mailbox.
        /// </summary>
        public StreamingSubscription(StandardFolder standardFolder, EventType eventType)
        {
            folders.Add(new StandardFolderId(standardFolder));
            eventTypes.Add(eventType);
        }

        public StreamingSubscription(StandardFolder standardFolder, IList<EventType> eventTypes)
        {
            folders.Add(new StandardFolderId(standardFolder));
            this.eventTypes = eventTypes;
        }

        public StreamingSubscription(IList<FolderId> folders, IList<EventType> eventTypes)
        {
            this.folders = folders;
            this.eventTypes = eventTypes;
        }

        /// <summary>
        /// The SubscribeToAllFolders attribute appears only when it is true, and FolderIds or
        /// EventTypes is left out when its list is null or empty. For one folder and one event
        /// type, the result holds one DistinguishedFolderId inside t:FolderIds and one t:EventType
        /// inside t:EventTypes.
        /// </summary>
        internal override string ToXml()
        {
            string attributes = "";

            if (subscribeToAllFolders)
            {
                attributes += " SubscribeToAllFolders=\"true\"";
            }
            
            // This element has no prefix, unlike the t: children it wraps.
            string xml = "<StreamingSubscriptionRequest" + attributes + ">";

            if (folders != null && folders.Count > 0)
            {
                xml += "<t:FolderIds>";

                for (int i = 0; i < folders.Count; i++)
                {
                    xml += folders[i].ToXml();
                }

                xml += "</t:FolderIds>";
            }

            if (eventTypes != null && eventTypes.Count > 0)
            {
                xml += "<t:EventTypes>";

                for (int i = 0; i < eventTypes.Count; i++)
                {
                    xml += "<t:EventType>" + EnumUtil.ParseEventType(eventTypes[i]) + "</t:EventType>";
                }

                xml += "</t:EventTypes>";
            }

            xml += "</StreamingSubscriptionRequest>";

            return xml;
        }
    }
}
