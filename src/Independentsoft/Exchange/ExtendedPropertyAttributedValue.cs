/*
 * Reads an attributed extended-property value from a reply. It collects the text of each
 * Attribution element into a list and stops at the closing ExtendedPropertyAttributedValue tag.
 */
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Security.Cryptography.X509Certificates;
using NodaTime;
using NodaTime.Text;

namespace Independentsoft.Exchange
{
	public class ExtendedPropertyAttributedValue
	{
		private ExtendedProperty value;
		/// <summary>
		/// Starts empty and is never null; entries keep document order.
		/// </summary>
		private IList<string> attributions = new List<string>();

		public ExtendedPropertyAttributedValue()
		{

		}

		internal ExtendedPropertyAttributedValue(XmlTextReader reader)
		{
			Parse(reader);
		}

		private void Parse(XmlTextReader reader)
		{
            while (true)
            {
                if (reader.IsStartElement("Value", "http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                }
                else if (reader.IsStartElement("Attributions", "http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    // This inner loop over the Attributions children ends on that element's
                    // closing tag, or at once when the element is self-closing, so an empty
                    // <Attributions/> adds nothing.
                    while (true)
                    {
                        if (reader.IsStartElement("Attribution", "http://schemas.microsoft.com/exchange/services/2006/types"))
                        {
                            string tempValue = reader.ReadString();
                            attributions.Add(tempValue);
                        }

                        if (reader.LocalName == "Attributions" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }

                // A self-closing outer element ends parsing right away and leaves the attribution
                // list empty.
                if (reader.LocalName == "ExtendedPropertyAttributedValue" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }
        }

		public ExtendedProperty Value
		{
			get{return value;}
		}

		public IList<string> Attributions
		{
			// Returns the live list, so changes a caller makes affect this object.
			get{return attributions;}
		}
	}
}
