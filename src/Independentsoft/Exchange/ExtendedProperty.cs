/*
 * Represents one extended property as a path plus either a single value or a list of values, all
 * kept as strings. The typed constructors convert numbers, booleans and times to the text form
 * written into requests. Parse rebuilds a property from a reply, choosing the kind of path from
 * the attributes of ExtendedFieldURI. ToString, ToUpdateItem and ToUpdateFolder write the request
 * XML from the path, value and values fields inherited from Property.
 */
using System;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Serialization;
using System.Security.Cryptography.X509Certificates;
using NodaTime;
using NodaTime.Text;

namespace Independentsoft.Exchange
{
	public class ExtendedProperty : Property
	{
		public ExtendedProperty()
		{

		}

		public ExtendedProperty(ExtendedPropertyPath propertyPath)
		{ 
			this.propertyPath = propertyPath;
		}

		public ExtendedProperty(ExtendedPropertyPath propertyPath, string value)
		{ 
			this.propertyPath = propertyPath;
			this.value = value;
		}

		public ExtendedProperty(ExtendedPropertyPath propertyPath, long value)
		{ 
			this.propertyPath = propertyPath;
            this.value = value.ToString();
		}

		public ExtendedProperty(ExtendedPropertyPath propertyPath, double value)
		{ 
			this.propertyPath = propertyPath;
            // The invariant culture always uses a period as the decimal separator, so 1.5 is
            // written as 1.5 even where the current culture would write 1,5.
            this.value = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}

		public ExtendedProperty(ExtendedPropertyPath propertyPath, bool value)
		{ 
			this.propertyPath = propertyPath;
			// Boolean.ToString gives True or False, which is lowered here to true or false.
			this.value = value.ToString().ToLower();
		}

		public ExtendedProperty(ExtendedPropertyPath propertyPath, DateTime value)
		{ 
			this.propertyPath = propertyPath;
			// A local or unspecified-kind time is treated as local and converted to UTC first. It
			// is then written with milliseconds and a Z suffix.
			this.value = value.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", System.Globalization.CultureInfo.InvariantCulture);
		}

		public ExtendedProperty(ExtendedPropertyPath propertyPath, IList<string> values)
		{ 
			this.propertyPath = propertyPath;
			// Stores the caller's list reference itself, so later changes to that list appear in
			// the XML written from this property.
			this.values = values;
		}

		internal ExtendedProperty(XmlTextReader reader)
		{
			Parse(reader);
		}

		private void Parse(XmlTextReader reader)
		{
            // Loops over the property's child nodes until its end tag, taking the path from
            // ExtendedFieldURI and the content from Value or Values.
            while (true)
            {
                if (reader.IsStartElement("ExtendedFieldURI", "http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    string propertyTag = reader.GetAttribute("PropertyTag");
                    string distinguishedPropertySetId = reader.GetAttribute("DistinguishedPropertySetId");
                    string propertySetId = reader.GetAttribute("PropertySetId");
                    string propertyName = reader.GetAttribute("PropertyName");
                    string propertyId = reader.GetAttribute("PropertyId");
                    string propertyType = reader.GetAttribute("PropertyType");

                    // The attributes choose the kind of path in a fixed priority: PropertyTag
                    // first, then DistinguishedPropertySetId, then PropertySetId. Within each set,
                    // a PropertyName wins over a PropertyId. If none of the three is present, the
                    // path stays null.
                    if (propertyTag != null)
                    {
                        // The tag is parsed as hexadecimal, so a tag written as 1A gives 26.
                        int tag = Convert.ToInt32(propertyTag, 16);
                        MapiPropertyType mapiPropertyType = EnumUtil.ParseMapiPropertyType(propertyType);
                        this.propertyPath = new PropertyTag(tag, mapiPropertyType);
                    }
                    else if (distinguishedPropertySetId != null)
                    {
                        if (propertyName != null)
                        {
                            StandardPropertySet standardPropertySet = EnumUtil.ParseStandardPropertySet(distinguishedPropertySetId);
                            MapiPropertyType mapiPropertyType = EnumUtil.ParseMapiPropertyType(propertyType);
                            this.propertyPath = new PropertyName(propertyName, standardPropertySet, mapiPropertyType);
                        }
                        else
                        {
                            // Reached only when there is no PropertyName, so PropertyId must then
                            // be a decimal integer; a null or non-numeric id makes int.Parse
                            // throw.
                            int id = int.Parse(propertyId);
                            StandardPropertySet standardPropertySet = EnumUtil.ParseStandardPropertySet(distinguishedPropertySetId);
                            MapiPropertyType mapiPropertyType = EnumUtil.ParseMapiPropertyType(propertyType);
                            this.propertyPath = new PropertyId(id, standardPropertySet, mapiPropertyType);
                        }
                    }
                    else if (propertySetId != null)
                    {
                        if (propertyName != null)
                        {
                            MapiPropertyType mapiPropertyType = EnumUtil.ParseMapiPropertyType(propertyType);
                            this.propertyPath = new CustomPropertyName(propertyName, propertySetId, mapiPropertyType);
                        }
                        else
                        {
                            int id = int.Parse(propertyId);
                            MapiPropertyType mapiPropertyType = EnumUtil.ParseMapiPropertyType(propertyType);
                            this.propertyPath = new CustomPropertyId(id, propertySetId, mapiPropertyType);
                        }
                    }
                }
                else if (reader.IsStartElement("Value", "http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    value = reader.ReadString();
                }
                else if (reader.IsStartElement("Values", "http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    // A fresh list replaces any earlier one. Each Value child then adds one entry
                    // in document order, with an empty element giving an empty string.
                    values = new List<string>();

                    while (true)
                    {
                        if (reader.IsStartElement("Value", "http://schemas.microsoft.com/exchange/services/2006/types"))
                        {
                            string tempValue = reader.ReadString();

                            values.Add(tempValue);
                        }

                        if (reader.LocalName == "Values" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }

                if (reader.LocalName == "ExtendedProperty" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }
        }

        public override string ToString()
		{
			// The wrapper element is always written, even when both the path and the value are
			// unset.
			string xml = "<t:ExtendedProperty>";

			if(propertyPath != null)
			{
				xml += propertyPath.ToString();
			}
			
			// A single value takes precedence: when value is set, values is not written at all.
			if(value != null)
			{
				xml += "<t:Value>" + Util.EncodeEscapeCharacters(value) + "</t:Value>";
			}
			else if(values != null)
			{
				xml += "<t:Values>";

				for(int i = 0; i < values.Count; i++ )
				{
					// Null entries are skipped, so a list of three strings with one null writes
					// two Value elements.
					if(values[i] != null)
					{
						xml += "<t:Value>" + Util.EncodeEscapeCharacters(values[i]) + "</t:Value>";
					}
				}
				
				xml += "</t:Values>";
			}

			xml += "</t:ExtendedProperty>";

			return xml;
		}


		internal override string ToUpdateItem()
		{
			string xml = "";

			if (propertyPath != null)
			{
				xml += propertyPath.ToString();
			}

			// The path is written before the Item wrapper, and the wrapper then repeats the full
			// property, path included.
			xml += "<t:Item>";

			xml += ToString();

			xml += "</t:Item>";
		
			return xml;
		}

		internal override string ToUpdateFolder()
		{
			string xml = "";

			if (propertyPath != null)
			{
				xml += propertyPath.ToString();
			}

			// Same shape as ToUpdateItem, with a Folder wrapper in place of Item.
			xml += "<t:Folder>";

			xml += ToString();

			xml += "</t:Folder>";
		
			return xml;
		}

		public new ExtendedPropertyPath PropertyPath
		{
			// The getter casts the stored path, so it expects an ExtendedPropertyPath; any other
			// path kind stored through the base member would make it throw InvalidCastException.
			get{return (ExtendedPropertyPath)propertyPath;}
			set{propertyPath = value;}
		}
	}
}
