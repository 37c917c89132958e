/*
 * Holds a body's text, its type and a truncation flag, set either through the public constructors
 * and properties or by the internal constructors. The internal constructors pass an XmlTextReader
 * positioned on the body element to Parse. Parse takes both attributes and the text, then moves
 * the reader to that element's end so the caller's reading continues after it. ToXml and
 * ToNewBodyContentXml write the same attributes and content under different element names.
 */
using System;
using System.Xml;

namespace Independentsoft.Exchange
{
	/// <summary>
	/// Represents item body.
	/// </summary> 
	public class Body
	{
		private string text ;
		bool isTruncated;
		/// <summary>
		/// Defaults to Text, which Parse keeps when the BodyType attribute is missing or empty.
		/// </summary>
		private BodyType type = BodyType.Text;

		/// <summary>
		/// Initialize a new class instance.
		/// </summary>    
		public Body()
		{
		}

		/// <summary>
		/// Initialize a new class instance.
		/// </summary>    
		public Body(string text)
		{
			this.text = text;
		}

		/// <summary>
		/// Initialize a new class instance.
		/// </summary>        
		public Body(BodyType type)
		{
			this.type = type;
		}

		/// <summary>
		/// Initialize a new class instance.
		/// </summary>         
		public Body(string text, BodyType type)
		{
			this.text = text;
			this.type = type;
		}

		/// <summary>
		/// Initialize a new class instance.
		/// </summary>              
		public Body(string text, BodyType type, bool isTruncated)
		{
			this.text = text;
			this.type = type;
			this.isTruncated = isTruncated;
		}

		internal Body(XmlTextReader reader)
		{
			Parse(reader, "Body");
		}

		internal Body(XmlTextReader reader, string startLocalName)
		{
			Parse(reader, startLocalName);
		}

		private void Parse(XmlTextReader reader, string startLocalName)
		{
			// Attributes are read first, because ReadString below moves the reader off the start
			// element.
			string bodyType = reader.GetAttribute("BodyType");
			string truncated = reader.GetAttribute("IsTruncated");

			if (bodyType != null && bodyType.Length > 0)
			{
				type = EnumUtil.ParseBodyType(bodyType);
			}

			if (truncated != null && truncated.Length > 0)
			{
				// bool.Parse accepts only true or false in any letter case and throws on anything
				// else, such as 1.
				isTruncated = bool.Parse(truncated);
			}

			text = reader.ReadString();

			while (true)
			{
				// Stops on the closing tag of the named element in the Exchange types namespace,
				// or on that element itself when it is empty, leaving the reader there for the
				// caller.
				if (reader.LocalName == startLocalName && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" &&
					(reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
				{
					break;
				}

				reader.Read();
            }
        }

		internal string ToXml()
		{
			string options = "";

			// Any type other than HTML is written as Text, and IsTruncated is written only when
			// true, so a false flag adds no attribute.
			if (type == BodyType.HTML)
			{
				options += " BodyType=\"HTML\"";
			}
			else
			{
				options += " BodyType=\"Text\"";
			}

			if (isTruncated)
			{
				options += " IsTruncated=\"true\"";
            }

			return "<t:Body" + options + ">" + Util.EncodeEscapeCharacters(text) + "</t:Body>";
        }

		internal string ToNewBodyContentXml()
		{
            string options = "";

            if (type == BodyType.HTML)
            {
                options += " BodyType=\"HTML\"";
            }
            else
            {
                options += " BodyType=\"Text\"";
            }

            if (isTruncated)
            {
                options += " IsTruncated=\"true\"";
            }

            return "<t:NewBodyContent" + options + ">" + Util.EncodeEscapeCharacters(text) + "</t:NewBodyContent>";
        }

		/// <summary>
		/// Returns the text in XML format.
		/// </summary>  
		/// <returns>Body in XML format.</returns>       
		public override string ToString()
		{
			return ToXml();
		}

		/// <summary>
		/// Gets or set body text.
		/// </summary>
		public string Text
		{
			get
			{
				return text;
			}
			set
			{
				text = value;
			}
		}

		/// <summary>
		/// Gets or set body type.
		/// </summary>
		public BodyType Type
		{
			get
			{
				return type;
			}
			set
			{
				type = value;
			}
		}

		/// <summary>
		/// Gets or sets IsTruncated property. 
		/// </summary>
		public bool IsTruncated
		{
			get
			{
				return isTruncated;
			}
			set
			{
				isTruncated = value;
			}
		}
	}
}
