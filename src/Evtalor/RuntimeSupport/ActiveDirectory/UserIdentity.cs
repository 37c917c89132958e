using Evtalor.Common;
using Evtalor.RuntimeSupport.ActiveDirectory.Enumerations;
using System;
using System.Xml;

namespace Evtalor.RuntimeSupport.ActiveDirectory
{
    /// <summary>
    /// Represents a user's identity.
    /// </summary>
    public class UserIdentity
    {
        /// <summary>
        /// Constant for the XML element name.
        /// </summary>
        private const string XML_ELEMENT_NAME_TYPE = "Type";

        /// <summary>
        /// Constant for the XML element name.
        /// </summary>
        private const string XML_ELEMENT_NAME_IDENTITY = "Identity";

        /// <summary>
        /// Initialises a new instance of the <see cref="UserIdentity"/> class.
        /// </summary>
        /// <param name="type">The identity type.</param>
        /// <param name="identity">The identity.</param>
        public UserIdentity(IdentityType type, string identity)
        {
            this.Type = type;
            this.Identity = identity;
        }

        /// <summary>
        /// Gets the identity type.
        /// </summary>
        public IdentityType Type { get; private set; }

        /// <summary>
        /// Gets the user identity; either a mail address style name, or an Exchange alias.
        /// </summary>
        public string Identity { get; private set; }

        /// <summary>
        /// Gets the mail address, if any.
        /// </summary>
        /// <returns>The mail address, or null.</returns>
        public string GetMailAddress()
        {
            string mailAddress = null;

            // Only the three mail-style identity types count as addresses. A user principal name
            // returns null even if it looks like an address.
            if((IdentityType.MailProperty == this.Type) || (IdentityType.PrimarySMTPAddress == Type) || (IdentityType.SecondarySMTPAddress == Type))
            {
                mailAddress = this.Identity;
            }

            return mailAddress;
        }

        /// <summary>
        /// Writes the XML representation of this object to the specified writer.
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <param name="elementName">The name of the element to serialise into.</param>
        public void Serialise(XmlWriter writer, string elementName)
        {
            writer.WriteStartElement(elementName);

            writer.WriteElementString(XML_ELEMENT_NAME_TYPE, this.Type);

            writer.WriteElementString(XML_ELEMENT_NAME_IDENTITY, this.Identity);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads the instance from the specified XML.
        /// </summary>
        /// <param name="reader">The xml reader.</param>
        /// <returns>The instance, or null.</returns>
        public static UserIdentity Deserialise(XmlReader reader)
        {
            Guard.NotNull(nameof(reader), reader);

            IdentityType? identityType = null;
            string identity = null;

            // Moves off the node the reader is on. The depth of the first node read becomes the
            // depth that marks the end of this identity's content.
            bool readMoreData = reader.Read();

            int identityDepth = reader.Depth;

            // Stops at the first node shallower than that depth, which is where the enclosing
            // element closes, or at the end of input.
            while(readMoreData && reader.Depth >= identityDepth)
            {
                bool wasElementRead = false;

                if(XmlNodeType.Element == reader.NodeType)
                {
                    // ReadElementContentAsString already moves the reader past the element, so a
                    // further Read here would skip the next sibling.
                    wasElementRead = true;

                    switch(reader.Name)
                    {
                        case XML_ELEMENT_NAME_TYPE:
                            string serialisedType = reader.ReadElementContentAsString();
                            // Unrecognised text is mapped to Unknown, and Unknown is rejected
                            // below.
                            identityType = serialisedType.Deserialise<IdentityType>(IdentityType.Unknown);
                            break;

                        case XML_ELEMENT_NAME_IDENTITY:
                            identity = reader.ReadElementContentAsString();
                            break;

                        default:
                            // Unrecognised elements are stepped over one node at a time, including
                            // their children.
                            wasElementRead = false;
                            break;
                    }
                }

                if(!wasElementRead)
                {
                    readMoreData = reader.Read();
                }
            }

            // Returns null when the type is missing or Unknown, or when there is no Identity
            // element. An empty Identity element is still accepted.
            if(identityType.HasValue && (IdentityType.Unknown != identityType.Value) && (null != identity))
            {
                return new UserIdentity(identityType.Value, identity);
            }

            return null;
        }

        /// <summary>
        /// Determines whether the specified <see cref="UserIdentity"/> is equal to this instance.
        /// </summary>
        /// <param name="other">The <see cref="UserIdentity"/> to compare with this instance.</param>
        /// <returns>true if the specified <see cref="UserIdentity"/> is equal to this instance; otherwise, false.</returns>
        public bool Equals(UserIdentity other)
        {
            if(null == other)
            {
                return false;
            }

            if(object.ReferenceEquals(this, other))
            {
                return true;
            }

            // The type must match exactly, while the identity text is compared ordinally and
            // without regard to case.
            if(this.Type != other.Type)
            {
                return false;
            }

            return String.Equals(this.Identity, other.Identity, StringComparison.OrdinalIgnoreCase);
        }
    }
}
