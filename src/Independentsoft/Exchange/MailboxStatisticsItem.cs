/*
 * Holds search statistics for one mailbox, read from a response. Parse copies the mailbox id,
 * display name, item count and size from child elements in WebServiceNamespace.Types, and stops at
 * the closing MailboxStat element. The parameterless constructor leaves every field at its
 * default.
 */
using System.Xml;
using Independentsoft.Exchange;

namespace Independentsoft.Exchange
{
    public class MailboxStatisticsItem
	{
        private string mailboxId;
        private string displayName;
        private int itemCount;
        /// <summary>
        /// A long, so sizes beyond the int range still fit.
        /// </summary>
        private long size;

        public MailboxStatisticsItem()
        {

        }

        internal MailboxStatisticsItem(XmlTextReader reader)
		{
			Parse(reader);			
		}

		private void Parse(XmlTextReader reader)
		{
			while (true)
			{
                if (reader.IsStartElement() && reader.LocalName == "MailboxId" && reader.NamespaceURI == WebServiceNamespace.Types)
                {
                    this.mailboxId = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "DisplayName" && reader.NamespaceURI == WebServiceNamespace.Types)
                {
                    this.displayName = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "ItemCount" && reader.NamespaceURI == WebServiceNamespace.Types)
                {
                    string value = reader.ReadString();

                    // Empty text keeps zero. Otherwise int.Parse turns, for example, 42 into 42;
                    // it throws OverflowException above int.MaxValue and FormatException on
                    // non-numeric text.
                    if (value != null && value.Length > 0)
                    {
                        this.itemCount = int.Parse(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Size" && reader.NamespaceURI == WebServiceNamespace.Types)
                {
                    string value = reader.ReadString();

                    if (value != null && value.Length > 0)
                    {
                        // Same rule as ItemCount but with long.Parse, so a value such as
                        // 3000000000 parses here where it would overflow an int.
                        this.size = long.Parse(value);
                    }
                }

                // The closing test matches the name MailboxStat, not the class name, so parsing
                // runs until that element ends or is found empty.
                if (reader.LocalName == "MailboxStat" && reader.NamespaceURI == WebServiceNamespace.Types && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
			}
		}

        public override string ToString()
        {
            // When no display name was parsed, falls back to base.ToString, which gives the type's
            // full name.
            if (displayName != null)
            {
                return displayName;
            }

            return base.ToString();
        }

        /// <summary>
        /// Gets the SMTP address of the mailbox.
        /// </summary>
        public string MailboxId
        {
            get { return mailboxId; }
        }

        /// <summary>
        /// Gets the display name associated with the mailbox.
        /// </summary>
        public string DisplayName
        {
            get { return displayName; }
        }

        /// <summary>
        /// Gets the number of matching messages in the mailbox.
        /// </summary>
        public int ItemCount
        {
            get { return itemCount; }
        }

        /// <summary>
        /// Gets the size, in kilobytes, for all messages that were found in the user's mailbox by a particular search.
        /// </summary>
        public long Size
        {
            get { return size; }
        }
    }
}
