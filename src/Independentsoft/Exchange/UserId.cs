/*
 * Represents a user in service data by a SID, an SMTP address, a display name, a standard-user tag
 * or an external identity. Deserialise and the internal constructor read a UserId element, ToXml
 * writes one, and ToString shows the display name when there is one. Reading an external identity
 * also fills in the display name, and ToXml then leaves that derived name out so only the identity
 * goes back.
 */
using System;

namespace Independentsoft.Exchange
{
	public class UserId
	{
		private string			sid;
		private string			primarySmtpAddress;
        private string          displayName;
        /// <summary>
        /// None means no standard user, and ToXml omits the DistinguishedUser element in that case.
        /// </summary>
        private StandardUser    standardUser        = StandardUser.None;
        private string          externalUserIdentity;

		public UserId()
		{
            
		}

		public UserId(string primarySmtpAddress)
		{
            this.primarySmtpAddress = primarySmtpAddress;
		}

        public UserId(string primarySmtpAddress, string displayName)
        {
            this.primarySmtpAddress = primarySmtpAddress;
            this.displayName = displayName;
        }

        public UserId(StandardUser standardUser)
        {
            this.standardUser = standardUser;
        }
        
        internal UserId(System.Xml.XmlTextReader reader)
		{
            Parse(reader); 
		}

        /// <summary>
        /// Copies the current element's outer XML into a fresh XmlTextReader, which gives Parse the
        /// reader type it needs and leaves the caller's reader past that element. The new reader
        /// starts before any node, and the IsStartElement call in Parse moves it onto the root
        /// first.
        /// </summary>
        public static UserId Deserialise(System.Xml.XmlReader reader)
        {
            using (System.IO.StringReader stringReader = new System.IO.StringReader(reader.ReadOuterXml()))
            {
                using (System.Xml.XmlTextReader xmlTextReader = new System.Xml.XmlTextReader(stringReader))
                {
                    return new UserId(xmlTextReader);
                }
            }
        }

		/// <summary>
		/// Stops at the UserId end tag or a self-closing UserId in the types namespace. Elements
		/// are handled in document order, so a DisplayName after ExternalUserIdentity replaces the
		/// derived name, and one before it is overwritten.
		/// </summary>
		private void Parse(System.Xml.XmlTextReader reader)
		{
			while(true)
			{
				if(reader.IsStartElement() && reader.LocalName == "SID" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
                    sid = reader.ReadString();
				}
                else if (reader.IsStartElement() && reader.LocalName == "PrimarySmtpAddress" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    primarySmtpAddress = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "DisplayName" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    displayName = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "DistinguishedUser" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string data = reader.ReadString();

                    // Empty text keeps StandardUser.None.
                    if (data != null && data.Length > 0)
                    {
                        standardUser = EnumUtil.ParseStandardUser(data);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "ExternalUserIdentity" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    externalUserIdentity = reader.ReadString();

                    // The prefix check ignores case, and the name becomes the text after the first
                    // dot plus " (Published)"; the prefix followed by "a.b" gives "a.b
                    // (Published)". Any other identity, such as "abc", becomes "abc (External)".
                    if (externalUserIdentity.StartsWith("ExchangePublishedUser.", StringComparison.InvariantCultureIgnoreCase))
                    {
                        int index = externalUserIdentity.IndexOf(".");
                        displayName = string.Format("{0} (Published)", externalUserIdentity.Substring(index + 1));
                    }
                    else
                    {
                        displayName = string.Format("{0} (External)", externalUserIdentity);
                    }
                }

                if (reader.LocalName == "UserId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == System.Xml.XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }
                
                reader.Read();
			}
		}

		internal string ToXml()
		{
            string xml = "<t:UserId>";

            if (sid != null)
            {
                xml += "<t:SID>" + Util.EncodeEscapeCharacters(sid) + "</t:SID>";
            }

			if(primarySmtpAddress != null)
			{
                xml += "<t:PrimarySmtpAddress>" + Util.EncodeEscapeCharacters(primarySmtpAddress) + "</t:PrimarySmtpAddress>";
			}

            // DisplayName is written only when no external identity is set, because Parse builds
            // that name from the identity itself.
            if (displayName != null && string.IsNullOrEmpty(externalUserIdentity))
            {
                xml += "<t:DisplayName>" + Util.EncodeEscapeCharacters(displayName) + "</t:DisplayName>";
            }

            if (standardUser != StandardUser.None)
            {
                xml += "<t:DistinguishedUser>" + EnumUtil.ParseStandardUser(standardUser) + "</t:DistinguishedUser>";
            }

            // A non-null but empty identity is still written as an empty element, although
            // IsExternalUserIdentity reports false for it.
            if (externalUserIdentity != null)
            {
                xml += "<t:ExternalUserIdentity>" + Util.EncodeEscapeCharacters(externalUserIdentity) + "</t:ExternalUserIdentity>";
            }

            xml += "</t:UserId>";

            return xml;
		}
		
		public override string ToString()
		{
            if (displayName != null)
            {
                return displayName;
            }

			return base.ToString();
		}

		public string Sid
		{
            get { return sid; }
            set { sid = value; }
		}

		public string PrimarySmtpAddress
		{
			get{ return primarySmtpAddress; }	
			set{ primarySmtpAddress = value; }	
		}

		public string DisplayName
		{
			get{ return displayName; }	
			set{ displayName = value; }	
		}

		public StandardUser StandardUser
		{
			get{ return standardUser; }	
			set{ standardUser = value; }	
		}

        public string ExternalUserIdentity
		{
            get { return externalUserIdentity; }
            set { externalUserIdentity = value; }	
		}

        public bool IsExternalUserIdentity
        {
            get { return !string.IsNullOrEmpty(externalUserIdentity); }
        }
	}
}
