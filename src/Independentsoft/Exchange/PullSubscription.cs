namespace Independentsoft.Exchange
{
    /// <summary>
    /// Defines the parameters that are used to create a pull subscription.
    /// </summary>
    public class PullSubscription : Subscription
    {
        /// <summary>
        /// Minutes; zero (the default) or anything outside 1 to 1440 is replaced by 1440 when the
        /// request is built, so the value sent is always within that range.
        /// </summary>
        private int timeout;

        /// <summary>
        /// Initializes a new instance of the PullSubscription class.
        /// </summary>
        public PullSubscription()
        {
        }

        /// <summary>
        /// Initializes a new instance of the PullSubscription class.
        /// </summary>
        /// <param name="subscribeToAllFolders">If true, the subscription is to all folders. If false, the FolderIds element specifies the folders to which to subscribe.</param>
        /// <param name="eventType">The type of event for which notifications are sent.</param>
        public PullSubscription(bool subscribeToAllFolders, EventType eventType)
        {
            // No folder is added here, so with subscribeToAllFolders false the request carries no
            // FolderIds element unless folders are added later.
            this.subscribeToAllFolders=subscribeToAllFolders;
            // Adds to the list the base class created; this relies on eventTypes being non-null at
            // construction.
            eventTypes.Add(eventType);
        }

        /// <summary>
        /// Initializes a new instance of the PullSubscription class.
        /// </summary>
        /// <param name="subscribeToAllFolders">If true, the subscription is to all folders. If false, the FolderIds element specifies the folders to which to subscribe.</param>
        /// <param name="eventTypes">The type of events for which notifications are sent.</param>
        public PullSubscription(bool subscribeToAllFolders, System.Collections.Generic.IList<EventType> eventTypes)
        {
            this.subscribeToAllFolders=subscribeToAllFolders;
            // Stores the caller's list itself, not a copy, so later changes to that list show up
            // in the request, and a null list leaves out the EventTypes element.
            this.eventTypes=eventTypes;
        }

        /// <summary>
        /// Initializes a new instance of the PullSubscription class.
        /// </summary>
        /// <param name="folderId">The folder to subscribe to.</param>
        /// <param name="eventType">The type of event for which notifications are sent.</param>
        public PullSubscription(FolderId folderId, EventType eventType)
        {
            // Appends to the base class's folder list; a null folderId is stored as is and would
            // fail when ToXml calls ToXml on it.
            this.folders.Add(folderId);
            eventTypes.Add(eventType);
        }

        /// <summary>
        /// Initializes a new instance of the PullSubscription class.
        /// </summary>
        /// <param name="folderId">The folder to subscribe to.</param>
        /// <param name="eventType">The type of event for which notifications are sent.</param>
        /// <param name="timeout">The amount of time, in minutes, allocated for the subscription.</param>
        public PullSubscription(FolderId folderId, EventType eventType, int timeout)
        {
            this.folders.Add(folderId);
            eventTypes.Add(eventType);
            // Kept unchecked here; the range rule is applied only in ToXml.
            this.timeout=timeout;
        }

        /// <summary>
        /// Initializes a new instance of the PullSubscription class.
        /// </summary>
        /// <param name="folderId">The folder to subscribe to.</param>
        /// <param name="eventType">The type of event for which notifications are sent.</param>
        /// <param name="watermark">Sets the starting point for events included in subscription.</param>
        public PullSubscription(FolderId folderId, EventType eventType, string watermark)
        {
            this.folders.Add(folderId);
            eventTypes.Add(eventType);
            // A null watermark leaves out the Watermark element; an empty string still emits an
            // empty one.
            this.watermark=watermark;
        }

        /// <summary>
        /// Initializes a new instance of the PullSubscription class.
        /// </summary>
        /// <param name="folderId">The folder to subscribe to.</param>
        /// <param name="eventType">The type of event for which notifications are sent.</param>
        /// <param name="timeout">The amount of time, in minutes, allocated for the subscription.</param>
        /// <param name="watermark">Sets the starting point for events included in subscription.</param>
        public PullSubscription(FolderId folderId, EventType eventType, int timeout, string watermark)
        {
            this.folders.Add(folderId);
            eventTypes.Add(eventType);
            this.timeout=timeout;
            this.watermark=watermark;
        }

        /// <summary>
        /// Initializes a new instance of the PullSubscription class.
        /// </summary>
        /// <param name="folderId">The folder to subscribe to.</param>
        /// <param name="eventTypes">The type of event for which notifications are sent.</param>
        public PullSubscription(FolderId folderId, System.Collections.Generic.IList<EventType> eventTypes)
        {
            this.folders.Add(folderId);
            this.eventTypes=eventTypes;
        }

        /// <summary>
        /// Initializes a new instance of the PullSubscription class.
        /// </summary>
        /// <param name="folderId">The folder to subscribe to.</param>
        /// <param name="eventTypes">The type of event for which notifications are sent.</param>
        /// <param name="timeout">The amount of time, in minutes, allocated for the subscription.</param>
        public PullSubscription(FolderId folderId, System.Collections.Generic.IList<EventType> eventTypes, int timeout)
        {
            this.folders.Add(folderId);
            this.eventTypes=eventTypes;
            this.timeout=timeout;
        }

        /// <summary>
        /// Initializes a new instance of the PullSubscription class.
        /// </summary>
        /// <param name="folderId">The folder to subscribe to.</param>
        /// <param name="eventTypes">The type of event for which notifications are sent.</param>
        /// <param name="watermark">Sets the starting point for events included in subscription.</param>
        public PullSubscription(FolderId folderId, System.Collections.Generic.IList<EventType> eventTypes, string watermark)
        {
            this.folders.Add(folderId);
            this.eventTypes=eventTypes;
            this.watermark=watermark;
        }

        /// <summary>
        /// Initializes a new instance of the PullSubscription class.
        /// </summary>
        /// <param name="folderId">The folder to subscribe to.</param>
        /// <param name="eventTypes">The type of event for which notifications are sent.</param>
        /// <param name="timeout">The amount of time, in minutes, allocated for the subscription.</param>
        /// <param name="watermark">Sets the starting point for events included in subscription.</param>
        public PullSubscription(FolderId folderId, System.Collections.Generic.IList<EventType> eventTypes, int timeout, string watermark)
        {
            this.folders.Add(folderId);
            this.eventTypes=eventTypes;
            this.timeout=timeout;
            this.watermark=watermark;
        }

        /// <summary>
        /// Initializes a new instance of the PullSubscription class.
        /// </summary>
        /// <param name="standardFolder">The folder to subscribe to.</param>
        /// <param name="eventType">The type of event for which notifications are sent.</param>
        public PullSubscription(StandardFolder standardFolder, EventType eventType)
        {
            // The StandardFolder value is wrapped in a StandardFolderId so it serializes through
            // the same FolderId path as explicit folder ids.
            this.folders.Add(new StandardFolderId(standardFolder));
            eventTypes.Add(eventType);
        }

        /// <summary>
        /// Initializes a new instance of the PullSubscription class.
        /// </summary>
        /// <param name="standardFolder">The folder to subscribe to.</param>
        /// <param name="eventType">The type of event for which notifications are sent.</param>
        /// <param name="timeout">The amount of time, in minutes, allocated for the subscription.</param>
        public PullSubscription(StandardFolder standardFolder, EventType eventType, int timeout)
        {
            this.folders.Add(new StandardFolderId(standardFolder));
            eventTypes.Add(eventType);
            this.timeout=timeout;
        }

        /// <summary>
        /// Initializes a new instance of the PullSubscription class.
        /// </summary>
        /// <param name="standardFolder">The folder to subscribe to.</param>
        /// <param name="eventType">The type of event for which notifications are sent.</param>
        /// <param name="watermark">Sets the starting point for events included in subscription.</param>
        public PullSubscription(StandardFolder standardFolder, EventType eventType, string watermark)
        {
            this.folders.Add(new StandardFolderId(standardFolder));
            eventTypes.Add(eventType);
            this.watermark=watermark;
        }

        /// <summary>
        /// Initializes a new instance of the PullSubscription class.
        /// </summary>
        /// <param name="standardFolder">The folder to subscribe to.</param>
        /// <param name="eventType">The type of event for which notifications are sent.</param>
        /// <param name="timeout">The amount of time, in minutes, allocated for the subscription.</param>
        /// <param name="watermark">Sets the starting point for events included in subscription.</param>
        public PullSubscription(StandardFolder standardFolder, EventType eventType, int timeout, string watermark)
        {
            this.folders.Add(new StandardFolderId(standardFolder));
            eventTypes.Add(eventType);
            this.timeout=timeout;
            this.watermark=watermark;
        }

        /// <summary>
        /// Initializes a new instance of the PullSubscription class.
        /// </summary>
        /// <param name="standardFolder">The folder to subscribe to.</param>
        /// <param name="eventTypes">The type of event for which notifications are sent.</param>
        public PullSubscription(StandardFolder standardFolder, System.Collections.Generic.IList<EventType> eventTypes)
        {
            this.folders.Add(new StandardFolderId(standardFolder));
            this.eventTypes=eventTypes;
        }

        /// <summary>
        /// Initializes a new instance of the PullSubscription class.
        /// </summary>
        /// <param name="standardFolder">The folder to subscribe to.</param>
        /// <param name="eventTypes">The type of event for which notifications are sent.</param>
        /// <param name="timeout">The amount of time, in minutes, allocated for the subscription.</param>
        public PullSubscription(StandardFolder standardFolder, System.Collections.Generic.IList<EventType> eventTypes, int timeout)
        {
            this.folders.Add(new StandardFolderId(standardFolder));
            this.eventTypes=eventTypes;
            this.timeout=timeout;
        }

        /// <summary>
        /// Initializes a new instance of the PullSubscription class.
        /// </summary>
        /// <param name="standardFolder">The folder to subscribe to.</param>
        /// <param name="eventTypes">The type of event for which notifications are sent.</param>
        /// <param name="watermark">Sets the starting point for events included in subscription.</param>
        public PullSubscription(StandardFolder standardFolder, System.Collections.Generic.IList<EventType> eventTypes, string watermark)
        {
            this.folders.Add(new StandardFolderId(standardFolder));
            this.eventTypes=eventTypes;
            this.watermark=watermark;
        }

        /// <summary>
        /// Initializes a new instance of the PullSubscription class.
        /// </summary>
        /// <param name="standardFolder">The folder to subscribe to.</param>
        /// <param name="eventTypes">The type of event for which notifications are sent.</param>
        /// <param name="timeout">The amount of time, in minutes, allocated for the subscription.</param>
        /// <param name="watermark">Sets the starting point for events included in subscription.</param>
        public PullSubscription(StandardFolder standardFolder, System.Collections.Generic.IList<EventType> eventTypes, int timeout, string watermark)
        {
            this.folders.Add(new StandardFolderId(standardFolder));
            this.eventTypes=eventTypes;
            this.timeout=timeout;
            this.watermark=watermark;
        }
	
        /// <summary>
        /// Initializes a new instance of the PullSubscription class.
        /// </summary>
        /// <param name="folders">The folders to subscribe to.</param>
        /// <param name="eventTypes">The type of event for which notifications are sent.</param>
        public PullSubscription(System.Collections.Generic.IList<FolderId> folders, System.Collections.Generic.IList<EventType> eventTypes)
        {
            // Replaces the base class's folder list with the caller's list, which is kept by
            // reference.
            this.folders=folders;
            this.eventTypes=eventTypes;
        }

        /// <summary>
        /// Initializes a new instance of the PullSubscription class.
        /// </summary>
        /// <param name="folders">The folders to subscribe to.</param>
        /// <param name="eventTypes">The type of event for which notifications are sent.</param>
        /// <param name="timeout">The amount of time, in minutes, allocated for the subscription.</param>
        public PullSubscription(System.Collections.Generic.IList<FolderId> folders, System.Collections.Generic.IList<EventType> eventTypes, int timeout)
        {
            this.folders=folders;
            this.eventTypes=eventTypes;
            this.timeout=timeout;
        }

        /// <summary>
        /// Initializes a new instance of the PullSubscription class.
        /// </summary>
        /// <param name="folders">The folders to subscribe to.</param>
        /// <param name="eventTypes">The type of event for which notifications are sent.</param>
        /// <param name="watermark">Sets the starting point for events included in subscription.</param>
        public PullSubscription(System.Collections.Generic.IList<FolderId> folders, System.Collections.Generic.IList<EventType> eventTypes, string watermark)
        {
            this.folders=folders;
            this.eventTypes=eventTypes;
            this.watermark=watermark;
        }

        /// <summary>
        /// Initializes a new instance of the PullSubscription class.
        /// </summary>
        /// <param name="folders">The folders to subscribe to.</param>
        /// <param name="eventTypes">The type of event for which notifications are sent.</param>
        /// <param name="timeout">The amount of time, in minutes, allocated for the subscription.</param>
        /// <param name="watermark">Sets the starting point for events included in subscription.</param>
        public PullSubscription(System.Collections.Generic.IList<FolderId> folders, System.Collections.Generic.IList<EventType> eventTypes, int timeout, string watermark)
        {
            this.folders=folders;
            this.eventTypes=eventTypes;
            this.timeout=timeout;
            this.watermark=watermark;
        }

        /// <summary>
        /// Builds the PullSubscriptionRequest fragment. Element order is fixed as FolderIds,
        /// EventTypes, Watermark, Timeout, and the t: prefix assumes the enclosing document
        /// declares it.
        /// </summary>
        internal override string ToXml()
        {
            // Empty string means the attribute is left out entirely rather than written as false.
            string subscribeToAllFoldersValue="";

            if(subscribeToAllFolders)
            {
                subscribeToAllFoldersValue=" SubscribeToAllFolders=\"true\"";
            }

            //Subscribe
            string xml="<PullSubscriptionRequest"+subscribeToAllFoldersValue+">";

            //Folders
            if(folders!=null && folders.Count>0)
            {
                xml+="<t:FolderIds>";

                for(int i=0; i<folders.Count; i++)
                {
                    xml+=folders[i].ToXml();
                }

                xml+="</t:FolderIds>";
            }

            // An empty or null event list likewise writes no EventTypes element.
            if(eventTypes!=null && eventTypes.Count>0)
            {
                xml+="<t:EventTypes>";

                for(int i=0; i<eventTypes.Count; i++)
                {
                    xml+="<t:EventType>"+EnumUtil.ParseEventType(eventTypes[i])+"</t:EventType>";
                }

                xml+="</t:EventTypes>";
            }

            if(watermark!=null)
            {
                // The watermark comes from the server, but it is escaped so that any markup
                // characters cannot break the XML.
                xml+="<t:Watermark>"+Util.EncodeEscapeCharacters(watermark)+"</t:Watermark>";
            }

            // Clamps the timeout before writing it. Example: 0 or 2000 becomes 1440, while 30 is
            // kept. This writes back to the field, so the Timeout property reads 1440 after
            // serialization.
            if(timeout<1 || timeout>1440)
            {
                timeout=1440;
            }

            // Timeout is always written, even when the caller never set it.
            xml+="<t:Timeout>"+timeout.ToString()+"</t:Timeout>";

            xml+="</PullSubscriptionRequest>";

            return xml;
        }

        /// <summary>
        /// The amount of time, in minutes, allocated for the subscription.
        /// </summary>
        public int Timeout
        {
            get { return timeout; } 
            set { timeout=value; }
        }
    }
}
