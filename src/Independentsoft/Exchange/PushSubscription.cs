namespace Independentsoft.Exchange
{
    /// <summary>
    /// Defines the parameters that are used to create a push subscription.
    /// </summary>
    public class PushSubscription : Subscription
    {
        /// <summary>
        /// Minutes; zero (the default) or anything outside 1 to 1440 is replaced by 30 when the
        /// request is built.
        /// </summary>
        private int statusFrequency;

        private string url;

        /// <summary>
        /// Optional; it is written only when not null.
        /// </summary>
        private string callerData;

        /// <summary>
        /// Initializes a new instance of the PushSubscription class.
        /// </summary>
        public PushSubscription()
        {
        }

        /// <summary>
        /// Initializes a new instance of the PushSubscription class.
        /// </summary>
        /// <param name="subscribeToAllFolders">If true, the subscription is to all folders. If false, the FolderIds element specifies the folders to which to subscribe.</param>
        /// <param name="eventType">The type of event for which notifications are sent.</param>
        public PushSubscription(bool subscribeToAllFolders, EventType eventType)
        {
            // These two constructors set no URL, so Url must be assigned before sending, or the
            // request carries no URL element.
            this.subscribeToAllFolders=subscribeToAllFolders;
            // Adds to the list the base class created; this relies on eventTypes being non-null at
            // construction.
            eventTypes.Add(eventType);
        }

        /// <summary>
        /// Initializes a new instance of the PushSubscription class.
        /// </summary>
        /// <param name="subscribeToAllFolders">If true, the subscription is to all folders. If false, the FolderIds element specifies the folders to which to subscribe.</param>
        /// <param name="eventTypes">The type of events for which notifications are sent.</param>
        public PushSubscription(bool subscribeToAllFolders, System.Collections.Generic.IList<EventType> eventTypes)
        {
            this.subscribeToAllFolders=subscribeToAllFolders;
            // Stores the caller's list by reference; a null list leaves out the EventTypes
            // element.
            this.eventTypes=eventTypes;
        }

        /// <summary>
        /// Initializes a new instance of the PushSubscription class.
        /// </summary>
        /// <param name="folderId">The folder to subscribe to.</param>
        /// <param name="eventType">The type of event for which notifications are sent.</param>
        /// <param name="url">Defines the URL that is called by the push notification.</param>
        public PushSubscription(FolderId folderId, EventType eventType, string url)
        {
            // Appends to the base class's folder list; a null folderId would fail when ToXml calls
            // ToXml on it.
            this.folders.Add(folderId);
            eventTypes.Add(eventType);
            this.url=url;
        }

        /// <summary>
        /// Initializes a new instance of the PushSubscription class.
        /// </summary>
        /// <param name="folderId">The folder to subscribe to.</param>
        /// <param name="eventType">The type of event for which notifications are sent.</param>
        /// <param name="url">Defines the URL that is called by the push notification.</param>
        /// <param name="watermark">Sets the starting point for events included in subscription.</param>
        public PushSubscription(FolderId folderId, EventType eventType, string url, string watermark)
        {
            this.folders.Add(folderId);
            eventTypes.Add(eventType);
            this.url=url;
            this.watermark=watermark;
        }

        /// <summary>
        /// Initializes a new instance of the PushSubscription class.
        /// </summary>
        /// <param name="folderId">The folder to subscribe to.</param>
        /// <param name="eventType">The type of event for which notifications are sent.</param>
        /// <param name="url">Defines the URL that is called by the push notification.</param>
        /// <param name="statusFrequency">Defines the frequency, in minutes, at which status events are generated.</param>
        public PushSubscription(FolderId folderId, EventType eventType, string url, int statusFrequency)
        {
            this.folders.Add(folderId);
            eventTypes.Add(eventType);
            this.url=url;
            // Kept unchecked here; the range rule is applied only in ToXml.
            this.statusFrequency=statusFrequency;
        }

        /// <summary>
        /// Initializes a new instance of the PushSubscription class.
        /// </summary>
        /// <param name="folderId">The folder to subscribe to.</param>
        /// <param name="eventType">The type of event for which notifications are sent.</param>
        /// <param name="url">Defines the URL that is called by the push notification.</param>
        /// <param name="statusFrequency">Defines the frequency, in minutes, at which status events are generated.</param>
        /// <param name="watermark">Sets the starting point for events included in subscription.</param>
        public PushSubscription(FolderId folderId, EventType eventType, string url, int statusFrequency, string watermark)
        {
            this.folders.Add(folderId);
            eventTypes.Add(eventType);
            this.url=url;
            this.statusFrequency=statusFrequency;
            this.watermark=watermark;
        }

        /// <summary>
        /// Initializes a new instance of the PushSubscription class.
        /// </summary>
        /// <param name="folderId">The folder to subscribe to.</param>
        /// <param name="eventTypes">The type of event for which notifications are sent.</param>
        /// <param name="url">Defines the URL that is called by the push notification.</param>
        public PushSubscription(FolderId folderId, System.Collections.Generic.IList<EventType> eventTypes, string url)
        {
            this.folders.Add(folderId);
            this.eventTypes=eventTypes;
            this.url=url;
        }

        /// <summary>
        /// Initializes a new instance of the PushSubscription class.
        /// </summary>
        /// <param name="folderId">The folder to subscribe to.</param>
        /// <param name="eventTypes">The type of event for which notifications are sent.</param>
        /// <param name="url">Defines the URL that is called by the push notification.</param>
        /// <param name="watermark">Sets the starting point for events included in subscription.</param>
        public PushSubscription(FolderId folderId, System.Collections.Generic.IList<EventType> eventTypes, string url, string watermark)
        {
            this.folders.Add(folderId);
            this.eventTypes=eventTypes;
            this.url=url;
            this.watermark=watermark;
        }

        /// <summary>
        /// Initializes a new instance of the PushSubscription class.
        /// </summary>
        /// <param name="folderId">The folder to subscribe to.</param>
        /// <param name="eventTypes">The type of event for which notifications are sent.</param>
        /// <param name="url">Defines the URL that is called by the push notification.</param>
        /// <param name="statusFrequency">Defines the frequency, in minutes, at which status events are generated.</param>
        public PushSubscription(FolderId folderId, System.Collections.Generic.IList<EventType> eventTypes, string url, int statusFrequency)
        {
            this.folders.Add(folderId);
            this.eventTypes=eventTypes;
            this.url=url;
            this.statusFrequency=statusFrequency;
        }

        /// <summary>
        /// Initializes a new instance of the PushSubscription class.
        /// </summary>
        /// <param name="folderId">The folder to subscribe to.</param>
        /// <param name="eventTypes">The type of event for which notifications are sent.</param>
        /// <param name="url">Defines the URL that is called by the push notification.</param>
        /// <param name="statusFrequency">Defines the frequency, in minutes, at which status events are generated.</param>
        /// <param name="watermark">Sets the starting point for events included in subscription.</param>
        public PushSubscription(FolderId folderId, System.Collections.Generic.IList<EventType> eventTypes, string url, int statusFrequency, string watermark)
        {
            this.folders.Add(folderId);
            this.eventTypes=eventTypes;
            this.url=url;
            this.statusFrequency=statusFrequency;
            this.watermark=watermark;
        }

        /// <summary>
        /// Initializes a new instance of the PushSubscription class.
        /// </summary>
        /// <param name="standardFolder">The folder to subscribe to.</param>
        /// <param name="eventType">The type of event for which notifications are sent.</param>
        /// <param name="url">Defines the URL that is called by the push notification.</param>
        public PushSubscription(StandardFolder standardFolder, EventType eventType, string url)
        {
            // The StandardFolder value is wrapped in a StandardFolderId so it serializes through
            // the same path as explicit folder ids.
            this.folders.Add(new StandardFolderId(standardFolder));
            eventTypes.Add(eventType);
            this.url=url;
        }

        /// <summary>
        /// Initializes a new instance of the PushSubscription class.
        /// </summary>
        /// <param name="standardFolder">The folder to subscribe to.</param>
        /// <param name="eventType">The type of event for which notifications are sent.</param>
        /// <param name="url">Defines the URL that is called by the push notification.</param>
        /// <param name="watermark">Sets the starting point for events included in subscription.</param>
        public PushSubscription(StandardFolder standardFolder, EventType eventType, string url, string watermark)
        {
            this.folders.Add(new StandardFolderId(standardFolder));
            eventTypes.Add(eventType);
            this.url=url;
            this.watermark=watermark;
        }

        /// <summary>
        /// Initializes a new instance of the PushSubscription class.
        /// </summary>
        /// <param name="standardFolder">The folder to subscribe to.</param>
        /// <param name="eventType">The type of event for which notifications are sent.</param>
        /// <param name="url">Defines the URL that is called by the push notification.</param>
        /// <param name="statusFrequency">Defines the frequency, in minutes, at which status events are generated.</param>
        public PushSubscription(StandardFolder standardFolder, EventType eventType, string url, int statusFrequency)
        {
            this.folders.Add(new StandardFolderId(standardFolder));
            eventTypes.Add(eventType);
            this.url=url;
            this.statusFrequency=statusFrequency;
        }

        /// <summary>
        /// Initializes a new instance of the PushSubscription class.
        /// </summary>
        /// <param name="standardFolder">The folder to subscribe to.</param>
        /// <param name="eventType">The type of event for which notifications are sent.</param>
        /// <param name="url">Defines the URL that is called by the push notification.</param>
        /// <param name="statusFrequency">Defines the frequency, in minutes, at which status events are generated.</param>
        /// <param name="watermark">Sets the starting point for events included in subscription.</param>
        public PushSubscription(StandardFolder standardFolder, EventType eventType, string url, int statusFrequency, string watermark)
        {
            this.folders.Add(new StandardFolderId(standardFolder));
            eventTypes.Add(eventType);
            this.url=url;
            this.statusFrequency=statusFrequency;
            this.watermark=watermark;
        }

        /// <summary>
        /// Initializes a new instance of the PushSubscription class.
        /// </summary>
        /// <param name="standardFolder">The folder to subscribe to.</param>
        /// <param name="eventTypes">The type of event for which notifications are sent.</param>
        /// <param name="url">Defines the URL that is called by the push notification.</param>
        public PushSubscription(StandardFolder standardFolder, System.Collections.Generic.IList<EventType> eventTypes, string url)
        {
            this.folders.Add(new StandardFolderId(standardFolder));
            this.eventTypes=eventTypes;
            this.url=url;
        }

        /// <summary>
        /// Initializes a new instance of the PushSubscription class.
        /// </summary>
        /// <param name="standardFolder">The folder to subscribe to.</param>
        /// <param name="eventTypes">The type of event for which notifications are sent.</param>
        /// <param name="url">Defines the URL that is called by the push notification.</param>
        /// <param name="watermark">Sets the starting point for events included in subscription.</param>
        public PushSubscription(StandardFolder standardFolder, System.Collections.Generic.IList<EventType> eventTypes, string url, string watermark)
        {
            this.folders.Add(new StandardFolderId(standardFolder));
            this.eventTypes=eventTypes;
            this.url=url;
            this.watermark=watermark;
        }

        /// <summary>
        /// Initializes a new instance of the PushSubscription class.
        /// </summary>
        /// <param name="standardFolder">The folder to subscribe to.</param>
        /// <param name="eventTypes">The type of event for which notifications are sent.</param>
        /// <param name="url">Defines the URL that is called by the push notification.</param>
        /// <param name="statusFrequency">Defines the frequency, in minutes, at which status events are generated.</param>
        public PushSubscription(StandardFolder standardFolder, System.Collections.Generic.IList<EventType> eventTypes, string url, int statusFrequency)
        {
            this.folders.Add(new StandardFolderId(standardFolder));
            this.eventTypes=eventTypes;
            this.url=url;
            this.statusFrequency=statusFrequency;
        }

        /// <summary>
        /// Initializes a new instance of the PushSubscription class.
        /// </summary>
        /// <param name="standardFolder">The folder to subscribe to.</param>
        /// <param name="eventTypes">The type of event for which notifications are sent.</param>
        /// <param name="url">Defines the URL that is called by the push notification.</param>
        /// <param name="statusFrequency">Defines the frequency, in minutes, at which status events are generated.</param>
        /// <param name="watermark">Sets the starting point for events included in subscription.</param>
        public PushSubscription(StandardFolder standardFolder, System.Collections.Generic.IList<EventType> eventTypes, string url, int statusFrequency, string watermark)
        {
            this.folders.Add(new StandardFolderId(standardFolder));
            this.eventTypes=eventTypes;
            this.url=url;
            this.statusFrequency=statusFrequency;
            this.watermark=watermark;
        }
	
        /// <summary>
        /// Initializes a new instance of the PushSubscription class.
        /// </summary>
        /// <param name="folders">The folders to subscribe to.</param>
        /// <param name="eventTypes">The type of event for which notifications are sent.</param>
        /// <param name="url">Defines the URL that is called by the push notification.</param>
        public PushSubscription(System.Collections.Generic.IList<FolderId> folders, System.Collections.Generic.IList<EventType> eventTypes, string url)
        {
            // Replaces the base class's folder list with the caller's list, which is kept by
            // reference.
            this.folders=folders;
            this.eventTypes=eventTypes;
            this.url=url;
        }

        /// <summary>
        /// Initializes a new instance of the PushSubscription class.
        /// </summary>
        /// <param name="folders">The folders to subscribe to.</param>
        /// <param name="eventTypes">The type of event for which notifications are sent.</param>
        /// <param name="url">Defines the URL that is called by the push notification.</param>
        /// <param name="watermark">Sets the starting point for events included in subscription.</param>
        public PushSubscription(System.Collections.Generic.IList<FolderId> folders, System.Collections.Generic.IList<EventType> eventTypes, string url, string watermark)
        {
            this.folders=folders;
            this.eventTypes=eventTypes;
            this.url=url;
            this.watermark=watermark;
        }

        /// <summary>
        /// Initializes a new instance of the PushSubscription class.
        /// </summary>
        /// <param name="folders">The folders to subscribe to.</param>
        /// <param name="eventTypes">The type of event for which notifications are sent.</param>
        /// <param name="url">Defines the URL that is called by the push notification.</param>
        /// <param name="statusFrequency">Defines the frequency, in minutes, at which status events are generated.</param>
        public PushSubscription(System.Collections.Generic.IList<FolderId> folders, System.Collections.Generic.IList<EventType> eventTypes, string url, int statusFrequency)
        {
            this.folders=folders;
            this.eventTypes=eventTypes;
            this.url=url;
            this.statusFrequency=statusFrequency;
        }

        /// <summary>
        /// Initializes a new instance of the PushSubscription class.
        /// </summary>
        /// <param name="folders">The folders to subscribe to.</param>
        /// <param name="eventTypes">The type of event for which notifications are sent.</param>
        /// <param name="url">Defines the URL that is called by the push notification.</param>
        /// <param name="statusFrequency">Defines the frequency, in minutes, at which status events are generated.</param>
        /// <param name="watermark">Sets the starting point for events included in subscription.</param>
        public PushSubscription(System.Collections.Generic.IList<FolderId> folders, System.Collections.Generic.IList<EventType> eventTypes, string url, int statusFrequency, string watermark)
        {
            this.folders=folders;
            this.eventTypes=eventTypes;
            this.url=url;
            this.statusFrequency=statusFrequency;
            this.watermark=watermark;
        }

        /// <summary>
        /// Builds the PushSubscriptionRequest fragment. Element order is FolderIds, EventTypes,
        /// Watermark, StatusFrequency, URL, CallerData, and the t: prefix assumes the enclosing
        /// document declares it.
        /// </summary>
        internal override string ToXml()
        {
            // Empty string means the attribute is left out rather than written as false.
            string subscribeToAllFoldersValue="";

            if(subscribeToAllFolders)
            {
                subscribeToAllFoldersValue=" SubscribeToAllFolders=\"true\"";
            }

            //Subscribe
            string xml="<PushSubscriptionRequest"+subscribeToAllFoldersValue+">";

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

            // An empty or null event list writes no EventTypes element.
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
                // Escaped so that markup characters in the watermark cannot break the XML.
                xml+="<t:Watermark>"+Util.EncodeEscapeCharacters(watermark)+"</t:Watermark>";
            }

            // Clamps the frequency before writing it. Example: 0 or 5000 becomes 30, while 15 is
            // kept. This writes back to the field, so the StatusFrequency property reads 30
            // afterwards.
            if(statusFrequency<1 || statusFrequency>1440)
            {
                statusFrequency=30;
            }

            // StatusFrequency is always written, even when the caller never set it.
            xml+="<t:StatusFrequency>"+statusFrequency.ToString()+"</t:StatusFrequency>";

            // A null URL leaves the element out entirely.
            if(url!=null)
            {
                // Escaping matters here because URLs often contain characters such as ampersands
                // in query strings.
                xml+="<t:URL>"+Util.EncodeEscapeCharacters(url)+"</t:URL>";
            }

            if(callerData!=null)
            {
                // Caller data is escaped the same way, so it can hold arbitrary text.
                xml+="<t:CallerData>"+Util.EncodeEscapeCharacters(callerData)+"</t:CallerData>";
            }

            xml+="</PushSubscriptionRequest>";

            return xml;
        }

        /// <summary>
        /// Defines the frequency, in minutes, at which status events are generated.
        /// </summary>
        public int StatusFrequency
        {
            get { return statusFrequency; } 
            set { statusFrequency=value; }
        }

        /// <summary>
        /// Defines the URL that is called by the push notification.
        /// </summary>
        public string Url
        {
            get { return url; } 
            set { url=value; }
        }

        /// <summary>
        /// Defines an arbitrary block of data that is sent to the endpoint.
        /// </summary>
        public string CallerData
        {
            get { return callerData; } 
            set { callerData=value; }
        }
    }
}
