namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents the properties that determine how much information to return with items in a find operation and whether an offset is used for paging.    
    /// </summary>
    public abstract class View
    {
        /// <summary>
        /// Internal so that derived views can write it from ToXml; no range check is made here.
        /// </summary>
        internal int maxEntriesReturned;

        /// <summary>
        /// Represents the maximum number of items that will be returned with a response.  
        /// </summary>
        public int MaxEntriesReturned
        {
            get
            {
                return maxEntriesReturned;
            }
            set
            {
                maxEntriesReturned = value;
            }
        }

        /// <summary>
        /// Each view writes its own XML element under the local name the caller supplies.
        /// </summary>
        internal abstract string ToXml(string localName);
    }
}
