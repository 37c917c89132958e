using System;
using System.Collections.Generic;
using Independentsoft.Exchange;

namespace Independentsoft.Exchange
{
	/// <summary>
	/// Request body for keyword statistics; ToXml writes only the child elements, with no wrapper,
	/// for the caller to place inside the operation element.
	/// </summary>
	public class MailboxStatisticsByKeywords
	{
        private string language;
        private DateTime fromDate;
        private DateTime toDate;
        private bool searchDumpster;
        private bool includePersonalArchive;
        private bool includeUnsearchableItems;

        private IList<UserMailbox> mailboxes = new List<UserMailbox>();
        private IList<string> keywords = new List<string>();
        private IList<string> senders = new List<string>();
        private IList<string> recipients = new List<string>();
        private IList<SearchItemKind> messageTypes = new List<SearchItemKind>();

		public MailboxStatisticsByKeywords()
		{
            
		}
	
		internal string ToXml()
		{
			string request = "";

            // Mailboxes and Keywords are always written, even when empty; the other lists are
            // written only when they hold items.
            request += "<Mailboxes>";

            for (int i = 0; i < mailboxes.Count; i++ )
            {
                request += mailboxes[i].ToXml();
            }

            request += "</Mailboxes>";

            request += "<Keywords>";

            for (int i = 0; i < keywords.Count; i++)
            {
                // Null keywords and addresses are skipped, so a list of only nulls still writes
                // its wrapper element with nothing inside it.
                if (keywords[i] != null)
                {
                    request = request + "<t:String>" + Util.EncodeEscapeCharacters(keywords[i]) + "</t:String>";
                }
            }

            request += "</Keywords>";

            if (language != null)
            {
                request = request + "<Language>" + Util.EncodeEscapeCharacters(language) + "</Language>";
            }

            if (senders != null && senders.Count > 0)
            {
                request += "<Senders>";

                for (int i = 0; i < senders.Count; i++)
                {
                    if (senders[i] != null)
                    {
                        request = request + "<t:SmtpAddress>" + Util.EncodeEscapeCharacters(senders[i]) + "</t:SmtpAddress>";
                    }
                }

                request += "</Senders>";
            }

            if (recipients != null && recipients.Count > 0)
            {
                request += "<Recipients>";

                for (int i = 0; i < recipients.Count; i++)
                {
                    if (recipients[i] != null)
                    {
                        request = request + "<t:SmtpAddress>" + Util.EncodeEscapeCharacters(recipients[i]) + "</t:SmtpAddress>";
                    }
                }

                request += "</Recipients>";
            }

            // A date left at its default MinValue counts as unset and is not sent.
            if (fromDate.CompareTo(DateTime.MinValue) > 0)
            {
                // The time is converted to UTC and given milliseconds with a Z suffix; for example
                // 2020-03-01 14:05 local at UTC+2 is written as 2020-03-01T12:05:00.000Z. A value
                // whose Kind is Unspecified is treated as local time by ToUniversalTime.
                request = request + "<FromDate>" + fromDate.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", System.Globalization.CultureInfo.InvariantCulture) + "</FromDate>";
            }

            if (toDate.CompareTo(DateTime.MinValue) > 0)
            {
                request = request + "<ToDate>" + toDate.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", System.Globalization.CultureInfo.InvariantCulture) + "</ToDate>";
            }

            if (messageTypes != null && messageTypes.Count > 0)
            {
                request += "<MessageTypes>";

                for (int i = 0; i < messageTypes.Count; i++)
                {
                    request = request + "<t:SearchItemKind>" + EnumUtil.ParseSearchItemKind(messageTypes[i]) + "</t:SearchItemKind>";
                }

                request += "</MessageTypes>";
            }

            // The three flags are written only when true, so false is sent as an absent element
            // and the server's default applies.
            if (searchDumpster)
            {
                request += "<SearchDumpster>true</SearchDumpster>";
            }

            if (includePersonalArchive)
            {
                request += "<IncludePersonalArchive>true</IncludePersonalArchive>";
            }

            if (includeUnsearchableItems)
            {
                request += "<IncludeUnsearchableItems>true</IncludeUnsearchableItems>";
            }

			return request;
		}

        /// <summary>
        /// An array of type UserMailbox that represents the set of user mailboxes that [MS-OXWSEDISC] queries.
        /// </summary>
        public IList<UserMailbox> Mailboxes
        {
            get { return mailboxes; }
        }

        /// <summary>
        /// An array of type String that contains search keywords.
        /// </summary>
        public IList<string> Keywords
        {
            get { return keywords; }
        }

        /// <summary>
        /// A String object that contains the language in which the mailbox is enabled.
        /// </summary>
        public string Language
        {
            get { return language; }
            set { language = value; }
        }

        /// <summary>
        /// A list of SMTP addresses that represents the senders from whom messages were received.
        /// </summary>
        public IList<string> Senders
        {
            get { return senders; }
        }

        /// <summary>
        /// A list of SMTP addresses that represents the recipients to whom messages were sent or cc'd.
        /// </summary>
        public IList<string> Recipients
        {
            get { return recipients; }
        }

        /// <summary>
        /// A DateTime object that contains the timestamp of the first message sent or received.
        /// </summary>
        public DateTime FromDate
        {
            get { return fromDate; }
            set { fromDate = value; }
        }

        /// <summary>
        /// A DateTime object that contains the timestamp of the last message sent or received.
        /// </summary>
        public DateTime ToDate
        {
            get { return toDate; }
            set { toDate = value; }
        }

        /// <summary>
        /// An array of type SearchItemKind that represents the kind of message the messages are.
        /// </summary>
        public IList<SearchItemKind> MessageTypes
        {
            get { return messageTypes; }
        }

        /// <summary>
        /// A boolean value that specifies whether to calculate statistics for items in the dumpster.
        /// </summary>
        public bool SearchDumpster
        {
            get { return searchDumpster; }
            set { searchDumpster = value; }
        }

        /// <summary>
        /// A boolean value that specifies whether to calculate statistics for items in a personal archive.
        /// </summary>
        public bool IncludePersonalArchive
        {
            get { return includePersonalArchive; }
            set { includePersonalArchive = value; }
        }

        /// <summary>
        /// A boolean value that specifies whether to include mailboxes that have unsearchable items.
        /// </summary>
        public bool IncludeUnsearchableItems
        {
            get { return includeUnsearchableItems; }
            set { includeUnsearchableItems = value; }
        }
    }
}
