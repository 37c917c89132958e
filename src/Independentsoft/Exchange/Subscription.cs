using System.Collections.Generic;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Shared state for subscription requests. The fields are internal so derived constructors can
    /// swap in caller-supplied lists.
    /// </summary>
    public abstract class Subscription
    {
        internal IList<FolderId> folders = new List<FolderId>();
        internal IList<EventType> eventTypes = new List<EventType>();
        internal string watermark;
        internal bool subscribeToAllFolders;

        internal abstract string ToXml();

        public IList<FolderId> Folders
        {
            get
            {
                return folders;
            }
        }

        public IList<EventType> EventTypes
        {
            get
            {
                return eventTypes;
            }
        }

        /// <summary>
        /// Gets or sets a beginning bookmark from which the payload of the event begins. If watermark is not specified, the events in the queue are discarded.
        /// </summary>
        public string Watermark
        {
            get
            {
                return watermark;
            }
            set
            {
                watermark = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to subscribe to all folders in a mailbox.
        /// </summary>
        public bool SubscribeToAllFolders
        {
            get
            {
                return subscribeToAllFolders;
            }
            set
            {
                subscribeToAllFolders = value;
            }
        }
    }
}
