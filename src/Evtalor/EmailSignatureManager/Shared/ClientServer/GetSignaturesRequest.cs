using System;
using System.Text;
using System.Xml;

using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.Enumerations;
using Evtalor.EmailSignatureManager.Shared.Enumerations;

namespace Evtalor.EmailSignatureManager.Shared.ClientServer {

	/// <summary>
	/// Contains the request to get signatures for a user
	/// </summary>
	public partial class GetSignaturesRequest
	{
		internal static class Constants
		{
			internal const string XML_ELEMENT_NAME_ROOT = "Request";

			internal const string XML_ATTRIBUTE_NAME_TYPE = "Type";
			internal const string XML_ATTRIBUTE_NAME_VERSION = "Version";
			internal const string XML_ATTRIBUTE_NAME_SOURCE = "Source";

			internal const string XML_ELEMENT_NAME_EMAIL_ADDRESS = "EmailAddress";
			internal const string XML_ELEMENT_NAME_USER_PRINCIPAL_NAME = "UserPrincipalName";
			internal const string XML_ELEMENT_NAME_EMAIL_ADDRESS_TAKES_PRECEDENCE = "EmailAddressTakesPrecedence";

			internal const string TYPE_NAME = "GetSignatures";
			/// <summary>
			/// A receiver parsing an older request will not find EmailAddressTakesPrecedence and
			/// should treat it as Unknown.
			/// </summary>
			internal const string CURRENT_VERSION = "1.1.0"; //Added EmailAddressTakesPrecedence
		}
		/// <summary>
		/// The 1.1.0 literal must stay in step with CURRENT_VERSION.
		/// </summary>
		public GetSignaturesRequest(RequestSource source, string emailAddress = null) : this("1.1.0", null)
        {
            this.Source = source;
			this.EmailAddress = emailAddress;
        }

        /// <summary>
        /// Version of the request
        /// </summary>
        public Version Version { get; private set; }

        /// <summary>
        /// The source of the original request
        /// </summary>
        public RequestSource Source { get; private set; }

        /// <summary>
        /// The email address we need to request signatures for
        /// </summary>
        public string EmailAddress { get; set; }

        /// <summary>
        /// The user principal name for the user - this will be populated if
        /// it was available
        /// </summary>
        public string UserPrincipalName { get; set; }

		/// <summary>
		/// Whether the email address takes precedence if there is an intersection with the current mailbox
		/// </summary>
		public TripleState EmailAddressTakesPrecedence { get; set; }

		public string Serialise()
        {
            StringBuilder xml = new StringBuilder();
            using (XmlWriter xw = XmlSerialisationUtilities.GetXmlWriter(xml, false, Encoding.Unicode))
            {
                xw.WriteStartElement(Constants.XML_ELEMENT_NAME_ROOT);
                xw.WriteAttributeString(Constants.XML_ATTRIBUTE_NAME_TYPE, Constants.TYPE_NAME);
                xw.WriteAttributeString(Constants.XML_ATTRIBUTE_NAME_VERSION, this.Version);
                xw.WriteAttributeString(Constants.XML_ATTRIBUTE_NAME_SOURCE, this.Source);

                // EmailAddress and UserPrincipalName may be null; the optional constructor
                // argument leaves EmailAddress null.
                xw.WriteElementString(Constants.XML_ELEMENT_NAME_EMAIL_ADDRESS, this.EmailAddress, true);
                xw.WriteElementString(Constants.XML_ELEMENT_NAME_USER_PRINCIPAL_NAME, this.UserPrincipalName, true);
                // Passing Unknown as the default value means the element is written only when the
                // caller set True or False.
                xw.WriteElementString(Constants.XML_ELEMENT_NAME_EMAIL_ADDRESS_TAKES_PRECEDENCE, this.EmailAddressTakesPrecedence, TripleState.Unknown);
                xw.WriteEndElement();
            }
            return xml.ToString();
        }
    }
}
