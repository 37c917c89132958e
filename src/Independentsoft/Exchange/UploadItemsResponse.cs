/*
 * Parses one UploadItemsResponseMessage from a reader, filling the response class, message text,
 * response code, descriptive link key and message XML inherited from Response, plus the uploaded
 * item's id. ResponseClass comes from the current element's attribute. The loop then matches
 * children in the messages namespace and stops on the closing or empty UploadItemsResponseMessage
 * element.
 */
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents the response message of an UploadItems request.
    /// </summary>
    public class UploadItemsResponse : Response
    {
        /// <summary>
        /// Stays null when the message has no ItemId child.
        /// </summary>
        private ItemId itemId;
        
        /// <summary>
        /// Private, so instances come only from the reader constructor.
        /// </summary>
        private UploadItemsResponse()
        {
        }

        internal UploadItemsResponse(XmlTextReader reader)
        {
            Parse(reader);
        }

        private void Parse(XmlTextReader reader)
        {
            string responseClass = reader.GetAttribute("ResponseClass");

            // A missing or empty ResponseClass leaves the inherited value untouched.
            if ((responseClass != null) && (responseClass.Length > 0))
            {
                this.responseClass = EnumUtil.ParseResponseClass(responseClass);
            }

            while (true)
            {
                if ((reader.IsStartElement()) 
                && (reader.LocalName == "MessageText") 
                && (reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages"))
                {
                    message = reader.ReadString();
                }
                else if ((reader.IsStartElement()) 
                && (reader.LocalName == "ResponseCode") 
                && (reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages"))
                {
                    string value = reader.ReadString();
                    responseCode = EnumUtil.ParseResponseCode(value);
                }
                else if ((reader.IsStartElement()) 
                && (reader.LocalName == "DescriptiveLinkKey") 
                && (reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages"))
                {
                    descriptiveLinkKey = reader.ReadString();
                }
                else if ((reader.IsStartElement()) 
                && (reader.LocalName == "MessageXml") 
                && (reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages"))
                {
                    // ReadInnerXml returns the markup inside MessageXml as one string rather than
                    // parsed objects.
                    xmlMessage = reader.ReadInnerXml();
                }
                else if ((reader.IsStartElement()) 
                && (reader.LocalName == "ItemId") 
                && (reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages"))
                {
                    // ItemId is matched in the messages namespace, and its Id and ChangeKey
                    // attributes are written straight into the new object's fields; a missing
                    // attribute leaves that field null.
                    itemId = new ItemId();
                    itemId.id = reader.GetAttribute("Id");
                    itemId.changeKey = reader.GetAttribute("ChangeKey");
                }

                // An empty message element ends the loop on its first pass, leaving everything but
                // the response class at defaults.
                if ((reader.LocalName == "UploadItemsResponseMessage") 
                && (reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages") 
                && ((reader.NodeType == XmlNodeType.EndElement) || (reader.IsEmptyElement)))
                {
                    break;
                }

                reader.Read();
            }
        }

        /// <summary>
        /// Gets the ItemId element of the UploadItemsResponse object
        /// </summary>
        public ItemId ItemId
        {
            get
            {
                return itemId;
            }
        }
    }
}
