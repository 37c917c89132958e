namespace Independentsoft.Exchange
{
    /// <summary>
    /// Defines a web query string that returns search results.
    /// </summary>
    public class QueryString
    {
        /// <summary>
        /// Null is passed straight to the escaping helper in ToXml; how that helper treats null is
        /// decided there.
        /// </summary>
        private string query;

        private bool resetCache;

        private bool returnHighlightTerms;

        private bool returnDeletedItems;

        /// <summary>
        /// Initializes a new instance of the QueryString class.
        /// </summary>
        public QueryString()
        {
        }

        /// <summary>
        /// Initializes a new instance of the QueryString class.
        /// </summary>
        public QueryString(string query)
        {
            this.query=query;
        }

        /// <summary>
        /// Each flag is emitted only when true, so false and unset are the same on the wire. The
        /// query text is escaped into the element body.
        /// </summary>
        internal string ToXml()
        {
            string resetCacheValue="";

            if(resetCache)
            {
                resetCacheValue=" ResetCache=\"true\"";
            }

            string returnHighlightTermsValue="";

            if(returnHighlightTerms)
            {
                returnHighlightTermsValue=" ReturnHighlightTerms=\"true\"";
            }

            string returnDeletedItemsValue="";

            if(returnDeletedItems)
            {
                returnDeletedItemsValue=" ReturnDeletedItems=\"true\"";
            }

            // Attribute order is ResetCache, ReturnHighlightTerms, ReturnDeletedItems. The element
            // has no t: prefix, so it takes the surrounding default namespace.
            return "<QueryString"+resetCacheValue+returnHighlightTermsValue+returnDeletedItemsValue+">"+Util.EncodeEscapeCharacters(query)+"</QueryString>";
        }

        /// <summary>
        /// Gets or sets the query to run.
        /// </summary>
        public string Query
        {
            get { return query; } 
            set { query=value; }
        }

        /// <summary>
        /// Gets or sets whether the query cache should be reset.
        /// </summary>
        public bool ResetCache
        {
            get { return resetCache; } 
            set { resetCache=value; }
        }

        /// <summary>
        /// Gets or sets whether to return the match highlighting terms.
        /// </summary>
        public bool ReturnHighlightTerms
        {
            get { return returnHighlightTerms; } 
            set { returnHighlightTerms=value; }
        }

        /// <summary>
        /// Gets or sets whether to search soft deleted items in addition to the requested item.
        /// </summary>
        public bool ReturnDeletedItems
        {
            get { return returnDeletedItems; } 
            set { returnDeletedItems=value; }
        }
    }
}
