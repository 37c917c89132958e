/*
 * Reads a mailbox's retention configuration from an XML reader and writes it back as a
 * UserConfiguration document. Parse takes the Enabled, RetentionComment and RetentionUrl
 * attributes from the node the reader starts on. It then reads forward, turning each PolicyTag,
 * ArchiveTag or DefaultArchiveTag element into a RetentionPolicyTag and taking the flag from
 * ArchiveSync. ToXml emits a RetentionHold element, an ArchiveSync element and then every tag in
 * list order.
 */
using System.Collections.Generic;
using System.Xml;

namespace Independentsoft.Exchange
{
    /// <summary>
	/// Represents retention settings for user folders.
	/// </summary>
    public class RetentionSettings
    {
        private bool enabled;
        private string comment;
        private string url;
        private bool fullCrawlRequired;

        /// <summary>
        /// Created once per instance and exposed through RetentionPolicyTags; callers add or remove
        /// tags through that reference, and ToXml writes whatever the list holds.
        /// </summary>
        IList<RetentionPolicyTag> retentionPolicyTags = new List<RetentionPolicyTag>();

		/// <summary>
		/// Initializes a new instance of the RetentionSettings class.
		/// </summary>
        public RetentionSettings()
        {
        }

        internal RetentionSettings(XmlTextReader reader)
        {
            Parse(reader);
        }

        private void Parse(XmlTextReader reader)
        {
            comment = reader.GetAttribute("RetentionComment");
            url = reader.GetAttribute("RetentionUrl");

            string hold = reader.GetAttribute("Enabled");

            if (hold != null && hold.Length > 0)
            {
                // Only a case-insensitive true enables; any other non-empty value leaves it false.
                enabled = hold.ToLower() == "true" ? true : false;
            }

            // Read comes before the first check, so the starting element is never taken as a tag.
            // The loop has no end-element check and runs until Read returns false at the end of
            // the input, so it consumes everything after the starting node.
            while (reader.Read())
            {
                if (reader.IsStartElement() && reader.LocalName == "PolicyTag")
                {
                    // The tag constructor advances the reader to that tag's end element; passing
                    // the element name sets the tag's archive flags.
                    RetentionPolicyTag item = new RetentionPolicyTag(reader, "PolicyTag");
                    retentionPolicyTags.Add(item);
                }
                else if (reader.IsStartElement() && reader.LocalName == "ArchiveTag")
                {
                    RetentionPolicyTag item = new RetentionPolicyTag(reader, "ArchiveTag");
                    retentionPolicyTags.Add(item);
                }
                else if (reader.IsStartElement() && reader.LocalName == "DefaultArchiveTag")
                {
                    RetentionPolicyTag item = new RetentionPolicyTag(reader, "DefaultArchiveTag");
                    retentionPolicyTags.Add(item);
                }
                else if (reader.IsStartElement() && reader.LocalName == "ArchiveSync")
                {
                    string crawlString = reader.GetAttribute("FullCrawlRequired");

                    if (crawlString != null && crawlString.Length > 0)
                    {
                        fullCrawlRequired = crawlString.ToLower() == "true" ? true : false;
                    }
                }
            }
        }

		internal string ToXml()
		{
            // Attribute text is built first so it can be placed inside RetentionHold; Enabled is
            // always written, the comment and URL only when not null.
            string attribute = "";

            if (enabled)
            {
                attribute = attribute + " Enabled=\"True\"";
            }
            else
            {
                attribute = attribute + " Enabled=\"False\"";
            }

            if (comment != null)
            {
                attribute = attribute + " RetentionComment=\"" + Util.EncodeEscapeCharacters(comment) + "\"";
            }

            if (url != null)
            {
                attribute = attribute + " RetentionUrl=\"" + Util.EncodeEscapeCharacters(url) + "\"";
            }

			string retval = "<UserConfiguration><Info version=\"Exchange.14\"><Data>";
            retval = retval + "<RetentionHold " + attribute + "/>";

            // ArchiveSync is always written, even when false.
            if (fullCrawlRequired)
            {
                retval = retval + "<ArchiveSync FullCrawlRequired=\"True\"/>";
            }
            else
            {
                retval = retval + "<ArchiveSync FullCrawlRequired=\"False\"/>";
            }

            // Tags follow ArchiveSync in the same order as the list, each serialised in its own
            // attribute form.
            foreach (RetentionPolicyTag item in retentionPolicyTags)
            {
                retval = retval + item.ToXml();
            }

            retval = retval + "</Data></Info></UserConfiguration>"; 
		
			return retval;
		}

        /// <summary>
        /// Gets or sets value that indicates whether retention settings are enabled.
        /// </summary>
        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        /// <summary>
        /// Gets or sets the retention comment.
        /// </summary>
        public string Comment
        {
            get { return comment; }
            set { comment = value; }
        }

        /// <summary>
        /// Gets or sets the retention URL.
        /// </summary>
        public string Url
        {
            get { return url; }
            set { url = value; }
        }

        /// <summary>
        /// Gets or sets the value that indicates whether to restart a full crawl of the mailbox on the on-premises Exchange 2010 or Exchange 2013 server.
        /// </summary>
        public bool FullCrawlRequired
        {
            get { return fullCrawlRequired; }
            set { fullCrawlRequired = value; }
        }

        /// <summary>
        /// Gets a collection of the retention policy tags.
        /// </summary>
        public IList<RetentionPolicyTag> RetentionPolicyTags
        {
            get { return retentionPolicyTags; }
        }
    }
}
