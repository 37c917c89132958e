using System.Collections.Generic;
using System.Xml;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents a search configuration for Discovery Search.
    /// </summary>
    public class DiscoverySearchConfiguration
    {
        private string searchId;
        private string searchQuery;
        private IList<SearchableMailbox> searchableMailboxes = new List<SearchableMailbox>();
        private string inPlaceHoldIdentity;
        private string managedByOrganization;

        internal DiscoverySearchConfiguration(XmlTextReader reader)
        {
            Parse(reader);
        }

        /// <summary>
        /// Initializes a new instance of the DiscoverySearchConfiguration class.
        /// </summary>
        public DiscoverySearchConfiguration()
        {

        }

        /// <summary>
        /// The reader must already be inside the DiscoverySearchConfiguration element. Parsing
        /// stops at its end tag, or at once if that element is empty, leaving the reader on that
        /// node for the caller. Elements that never appear leave their fields null and the mailbox
        /// list empty.
        /// </summary>
        private void Parse(XmlTextReader reader)
        {
            // Each ReadString leaves the reader on the end of the child it read, and the Read at
            // the bottom then moves past it. Unknown elements are simply stepped over.
            while (true)
            {
                if (reader.IsStartElement() && reader.LocalName == "SearchId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    searchId = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "SearchQuery" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    searchQuery = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "SearchableMailboxes" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // This loop owns the reader until the closing SearchableMailboxes tag. An
                    // empty SearchableMailboxes element exits on the first pass with no mailboxes
                    // added.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "SearchableMailbox" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            // The SearchableMailbox constructor reads from the current position,
                            // so the reader is passed on still sitting on that start element.
                            SearchableMailbox value = new SearchableMailbox(reader);
                            searchableMailboxes.Add(value);
                        }

                        // The exit test runs after the item check, so the reader is not advanced
                        // past the end tag before the outer loop sees it.
                        if (reader.LocalName == "SearchableMailboxes" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "InPlaceHoldIdentity" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    inPlaceHoldIdentity = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "ManagedByOrganization" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    managedByOrganization = reader.ReadString();
                }

                // This test also sees the reader left by the branches above, so an end tag reached
                // there ends the parse without an extra Read.
                if (reader.LocalName == "DiscoverySearchConfiguration" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }
        }

        /// <summary>
        /// Gets the SearchId, which is an internal identifier that represents the search.
        /// </summary>
        public string SearchId
        {
            get { return searchId; }
        }

        /// <summary>
        /// Gets the SearchQuery field used to specify the keyword-based search query to the server.
        /// </summary>
        public string SearchQuery
        {
            get { return searchQuery; }
        }

        /// <summary>
        /// Gets the search configuration for the mailboxes included in the search or preview.
        /// </summary>
        public IList<SearchableMailbox> SearchableMailboxes
        {
            get { return searchableMailboxes; }
        }

        /// <summary>
        /// Gets the In-Place Hold identity for the mailbox.
        /// </summary>
        public string InPlaceHoldIdentity
        {
            get { return inPlaceHoldIdentity; }
        }

        /// <summary>
        /// Gets the ManagedByOrganization of the mailbox.
        /// </summary>
        public string ManagedByOrganization
        {
            get { return managedByOrganization; }
        }



    }
}
