using System.Collections.Generic;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents a meeting registration response.
    /// </summary>
    public abstract class MeetingRegistrationResponse : ResponseItem
    {
        /// <summary>
        /// The collections are created at construction, so the getters never return null and an
        /// empty list means no entries.
        /// </summary>
        internal IList<InternetMessageHeader> internetMessageHeaders = new List<InternetMessageHeader>();
        internal Mailbox sender;
        internal IList<Mailbox> toRecipients = new List<Mailbox>();
        internal IList<Mailbox> ccRecipients = new List<Mailbox>();
        internal IList<Mailbox> bccRecipients = new List<Mailbox>();
        internal bool isReadReceiptRequested;
        internal bool isDeliveryReceiptRequested;
        internal Mailbox from;
        internal Mailbox receivedBy;
        internal Mailbox receivedRepresenting;
       
        /// <summary>
        /// Protected because the type is abstract; only derived response types create it.
        /// </summary>
        protected MeetingRegistrationResponse() { }

        /// <summary>
        /// Gets the header property of an e-mail message that is returned in a DSN or MDN message.
        /// </summary>
        public IList<InternetMessageHeader> InternetMessageHeaders
        {
            // No setter: callers edit the returned list in place, and those changes are visible on
            // this object.
            get { return internetMessageHeaders; }
        }

        /// <summary>
        /// Gets or sets the email address of the person who sends a message on behalf of someone else.
        /// </summary>
        public Mailbox Sender
        {
            get { return sender; }
            set { sender = value; }
        }
        
        /// <summary>
        /// The recipient of an e-mail message.
        /// </summary>
        public IList<Mailbox> ToRecipients
        {
            // The same list instance is returned each time, so adding recipients here changes this
            // response directly.
            get
            {
                return toRecipients;
            }
        }

        /// <summary>
        /// Carbon copied recipients of an e-mail message.
        /// </summary>
        public IList<Mailbox> CcRecipients
        {
            get
            {
                return ccRecipients;
            }
        }

        /// <summary>
        /// Blind carbon copied recipients of an e-mail message.
        /// </summary>
        public IList<Mailbox> BccRecipients
        {
            get
            {
                return bccRecipients;
            }
        }

        /// <summary>
        /// Gets or sets value indicating whether a read receipt is requested.
        /// </summary>
        public bool IsReadReceiptRequested
        {
            get
            {
                return isReadReceiptRequested;
            }
            set
            {
                isReadReceiptRequested = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether a delivery receipt is requested.
        /// </summary>
        public bool IsDeliveryReceiptRequested
        {
            get
            {
                return isDeliveryReceiptRequested;
            }
            set
            {
                isDeliveryReceiptRequested = value;
            }
        }

        /// <summary>
        /// Gets or sets the e-mail address of the person who sent a message.
        /// </summary>
        public Mailbox From
        {
            get { return from; }
            set { from = value; }
        }

        /// <summary>
        /// Gets the recipient of an e-mail message.
        /// </summary>
        public Mailbox ReceivedBy
        {
            // Read-only to callers; only code in this assembly can set it, through the internal
            // field.
            get { return receivedBy; }
        }

        /// <summary>
        /// Gets the mailbox on whose behalf the message was received.
        /// </summary>
        public Mailbox ReceivedRepresenting
        {
            // Read-only like ReceivedBy, and null unless code in this assembly assigns it.
            get { return receivedRepresenting; }
        }       
    }
}
