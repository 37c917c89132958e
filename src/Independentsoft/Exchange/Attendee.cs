using System;
using System.Xml;

namespace Independentsoft.Exchange
{
	/// <summary>
	/// Represents an attendee of the meeting.
	/// </summary>
	public class Attendee
	{
		/// <summary>
		/// Null is allowed; ToXml then writes an Attendee element with no Mailbox.
		/// </summary>
		private Mailbox mailbox;
        /// <summary>
        /// None means no response is sent in XML.
        /// </summary>
        private ResponseType responseType = ResponseType.None;
        /// <summary>
        /// Set only by parsing; it stays DateTime.MinValue for attendees built in code.
        /// </summary>
        private DateTime lastResponseTime;    
	
		internal Attendee(XmlTextReader reader)
		{
			Parse(reader);
		}

        /// <summary>
        /// Default constructor. Initializes instance.
        /// </summary>
		public Attendee()
		{
		}

        /// <summary>
        /// Initializes instance with the specified attribute.
        /// </summary>
        /// <param name="mailbox">Mailbox.</param>
        public Attendee(Mailbox mailbox)
        {
            this.mailbox = mailbox;
        }

        /// <summary>
        /// Initializes instance with the specified parameters.
        /// </summary>
        /// <param name="emailAddress">SMTP address.</param>
        public Attendee(string emailAddress)
            : this(new Mailbox(emailAddress))
        {
        }

        /// <summary>
        /// Initializes instance with the specified parameters.
        /// </summary>
        /// <param name="emailAddress">SMTP address.</param>
        /// <param name="name">The display name of that mailbox.</param>
        public Attendee(string emailAddress, string name)
            : this(new Mailbox(emailAddress, name))
        {
        }

        /// <summary>
        /// Initializes instance with the specified parameters.
        /// </summary>
        /// <param name="mailbox">Mailbox.</param>
        /// <param name="responseType">Attendee’s response to the meeting.</param>
        public Attendee(Mailbox mailbox, ResponseType responseType)
        {
            this.mailbox = mailbox;
            this.responseType = responseType;
        }

        /// <summary>
        /// Initializes instance with the specified parameters.
        /// </summary>
        /// <param name="emailAddress">SMTP address.</param>
        /// <param name="responseType">Attendee’s response to the meeting.</param>
        public Attendee(string emailAddress, ResponseType responseType)
            : this(new Mailbox(emailAddress), responseType)
        {
        }

        /// <summary>
        /// Initializes instance with the specified parameters.
        /// </summary>
        /// <param name="emailAddress">SMTP address.</param>
        /// <param name="name">The display name of that mailbox.</param>
        /// <param name="responseType">Attendee’s response to the meeting.</param>
        public Attendee(string emailAddress, string name, ResponseType responseType)
            : this(new Mailbox(emailAddress, name), responseType)
        {
        }

		/// <summary>
		/// Reads until the closing Attendee element, or an empty one, so the reader is left on that
		/// node for the caller.
		/// </summary>
		private void Parse(XmlTextReader reader)
		{
			while(true)
			{
				// Elements are matched by local name and namespace, so any prefix the server uses
				// works.
				if (reader.IsStartElement() && reader.LocalName=="Mailbox" && reader.NamespaceURI=="http://schemas.microsoft.com/exchange/services/2006/types") 
				{
					mailbox = new Mailbox(reader);
				}
                else if (reader.IsStartElement() && reader.LocalName == "ResponseType" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string value = reader.ReadString();

                    // An empty ResponseType element leaves the default None.
                    if (value != null && value.Length > 0)
                    {
                        responseType = EnumUtil.ParseResponseType(value);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "LastResponseTime" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string time = reader.ReadString();
                    // An empty or invalid time is passed on unchanged, so what happens depends on
                    // Util.ParseDateTime.
                    lastResponseTime = Util.ParseDateTime(time);
                }     
            
				// This check also runs on the start node, so a self-closing Attendee element stops
				// at once.
				if (reader.LocalName=="Attendee" && reader.NamespaceURI=="http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType==XmlNodeType.EndElement || reader.IsEmptyElement))
				{
					break;
				}

				// If the stream ends first, Read returns false, the node stays the same and the
				// loop never ends.
				reader.Read();
			}
		}

		/// <summary>
		/// LastResponseTime is never written, since it is read-only and set only by the server.
		/// </summary>
		internal string ToXml()
		{
			string attendeeXml = "<t:Attendee>";

			if(mailbox != null)
			{
				attendeeXml = attendeeXml + mailbox.ToXml("t:Mailbox");
			}

            if (responseType != ResponseType.None)
            {
                attendeeXml = attendeeXml + "<t:ResponseType>" + EnumUtil.ParseResponseType(responseType) + "</t:ResponseType>";
            }

			attendeeXml = attendeeXml + "</t:Attendee>";
			return attendeeXml;
		}

        /// <summary>
        /// Gets or sets Mailbox.
        /// </summary>
        public Mailbox Mailbox
        {
            get { return mailbox; }
            set { mailbox = value; }
        }

        /// <summary>
        /// Gets or sets attendee’s response to the meeting.
        /// </summary>
        public ResponseType ResponseType
        { 
            get { return responseType; }
            set { responseType = value; }
        }

        /// <summary>
        /// Gets the time of the last response to the meeting.
        /// </summary>
        public DateTime LastResponseTime
        {
            get { return lastResponseTime; }
        }


        /// <summary>
        /// Returns the XML representation for this object.
        /// </summary>
        /// <returns>The XML representation for this object.</returns>
        public override string ToString()
        {
            // With no mailbox, the default ToString (the type name) is returned instead of XML.
            if (mailbox != null)
            {
                return ToXml();
            }

            return base.ToString();
        }
	}
}
