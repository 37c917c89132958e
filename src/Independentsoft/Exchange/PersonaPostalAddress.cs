/*
 * Holds a postal address with optional geographic coordinates, read from and written back to
 * Exchange Web Services types-namespace XML. Parse fills the fields from child elements of the
 * element named by the caller. ToXml writes the same fields back as t-prefixed elements inside a
 * wrapper the caller names, skipping any field still unset. A string counts as unset while it is
 * null, and each of the five doubles while it equals double.MinValue, so fields the source XML
 * lacked are left out when the object is written back. Every property has a setter, so an address
 * to send is built with the public constructor and setters.
 */
using System;
using System.Globalization;
using System.Xml;

namespace Independentsoft.Exchange
{
	public class PersonaPostalAddress
	{
		private string street;
		private string city;
		private string state;
		private string country;
		private string postalCode;
		private string postOfficeBox;
		private string type;
		/// <summary>
		/// double.MinValue marks a coordinate as not given, since 0 is a valid coordinate and could
		/// not serve. Parse replaces it only when the element has text, and ToXml writes the value
		/// only when it is greater than this marker.
		/// </summary>
		private double latitude = double.MinValue;
		private double longitude = double.MinValue;
		private double accuracy = double.MinValue;
		private double altitude = double.MinValue;
		private double altitudeAccuracy = double.MinValue;
		private string formattedAddress;
		private string locationUri;
		private LocationSource locationSource;

		public PersonaPostalAddress()
		{			
		}

		/// <summary>
		/// The reader must be on the start element named localName. Parsing ends on its closing
		/// tag, or at once if that element is self-closing.
		/// </summary>
		internal PersonaPostalAddress(XmlTextReader reader, string localName)
		{
			Parse(reader, localName);
		}

		private void Parse(XmlTextReader reader, string localName)
		{
			while(true)
			{				
				if(reader.IsStartElement() && reader.LocalName == "Street" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					street = reader.ReadString();					
				}
				else if(reader.IsStartElement() && reader.LocalName == "City" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					city = reader.ReadString();					
				}
				else if(reader.IsStartElement() && reader.LocalName == "State" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					state = reader.ReadString();					
				}
				else if(reader.IsStartElement() && reader.LocalName == "Country" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					country = reader.ReadString();					
				}
				else if(reader.IsStartElement() && reader.LocalName == "PostalCode" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					postalCode = reader.ReadString();					
				}
				else if(reader.IsStartElement() && reader.LocalName == "PostOfficeBox" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					postOfficeBox = reader.ReadString();					
				}
				else if(reader.IsStartElement() && reader.LocalName == "Type" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					type = reader.ReadString();					
				}				
				else if(reader.IsStartElement() && reader.LocalName == "Latitude" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					// The text is parsed with the invariant culture, so a value such as 47.6 reads
					// the same under any thread culture. An empty element keeps double.MinValue,
					// and text that is not a number makes double.Parse throw. Longitude, Accuracy,
					// Altitude and AltitudeAccuracy follow the same pattern.
					string temp = reader.ReadString();
					if(temp != null && temp.Length > 0)
					{
						latitude = double.Parse(temp, CultureInfo.InvariantCulture);
					}
				}
				else if(reader.IsStartElement() && reader.LocalName == "Longitude" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					string temp = reader.ReadString();
					if(temp != null && temp.Length > 0)
					{
						longitude = double.Parse(temp, CultureInfo.InvariantCulture);
					}
				}
				else if(reader.IsStartElement() && reader.LocalName == "Accuracy" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					string temp = reader.ReadString();
					if(temp != null && temp.Length > 0)
					{
						accuracy = double.Parse(temp, CultureInfo.InvariantCulture);
					}
				}
				else if(reader.IsStartElement() && reader.LocalName == "Altitude" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					string temp = reader.ReadString();
					if(temp != null && temp.Length > 0)
					{
						altitude = double.Parse(temp, CultureInfo.InvariantCulture);
					}
				}
				else if(reader.IsStartElement() && reader.LocalName == "AltitudeAccuracy" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					string temp = reader.ReadString();
					if(temp != null && temp.Length > 0)
					{
						altitudeAccuracy = double.Parse(temp, CultureInfo.InvariantCulture);
					}
				}
				else if(reader.IsStartElement() && reader.LocalName == "FormattedAddress" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					formattedAddress = reader.ReadString();					
				}
				else if(reader.IsStartElement() && reader.LocalName == "LocationUri" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					locationUri = reader.ReadString();					
				}
				else if(reader.IsStartElement() && reader.LocalName == "LocationSource" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					// Empty text keeps the current locationSource. Non-empty text is converted by
					// the string overload of EnumUtil.ParseLocationSource.
					string temp = reader.ReadString();
					if(temp != null && temp.Length > 0)
					{
						locationSource = EnumUtil.ParseLocationSource(temp);	
					}
				}
							
				// The exit test matches the caller-given name in the types namespace, covering
				// both a closing tag and a self-closing element.
				if(reader.LocalName == localName && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
				{
					break;
				}
				
				reader.Read();
			}
		}

		/// <summary>
		/// Builds the XML as a string by appending one child element per set field in a fixed
		/// order, Street first and LocationSource last, between an opening and a closing
		/// t:localName tag. The t prefix is written but not declared here, so the result only
		/// parses inside markup that binds t. When every string is null, every double is
		/// double.MinValue and LocationSource is None, the output is just the empty pair, for
		/// example &lt;t:Address&gt;&lt;/t:Address&gt; for localName Address.
		/// </summary>
		internal string ToXml(string localName)
		{
			// attributes collects element markup, not XML attributes. localName is inserted
			// without escaping, so it must be a valid element name.
			string attributes = "<t:" + localName + ">";

			if(street != null)
			{
				// String values pass through Util.EncodeEscapeCharacters before they are inserted.
				// An empty string is not null, so it still writes a Street element.
				attributes += "<t:Street>" + Util.EncodeEscapeCharacters(street) + "</t:Street>"; 
			}

			if(city != null)
			{
				attributes += "<t:City>" + Util.EncodeEscapeCharacters(city) + "</t:City>"; 
			}

			if(state != null)
			{
				attributes += "<t:State>" + Util.EncodeEscapeCharacters(state) + "</t:State>"; 
			}

			if(country != null)
			{
				attributes += "<t:Country>" + Util.EncodeEscapeCharacters(country) + "</t:Country>"; 
			}

			if(postalCode != null)
			{
				attributes += "<t:PostalCode>" + Util.EncodeEscapeCharacters(postalCode) + "</t:PostalCode>"; 
			}

			if(postOfficeBox != null)
			{
				attributes += "<t:PostOfficeBox>" + Util.EncodeEscapeCharacters(postOfficeBox) + "</t:PostOfficeBox>"; 
			}

			if(type != null)
			{
				attributes += "<t:Type>" + Util.EncodeEscapeCharacters(type) + "</t:Type>"; 
			}	

			// The test is "greater than", so only the marker itself is skipped. A negative value
			// such as -33.9 is still written, as <t:Latitude>-33.9</t:Latitude> under the
			// invariant culture. NaN also fails the comparison and is left out.
			if(latitude > double.MinValue)
			{
				attributes += "<t:Latitude>" + latitude.ToString(CultureInfo.InvariantCulture) + "</t:Latitude>"; 
			}

			if(longitude > double.MinValue)
			{
				attributes += "<t:Longitude>" + longitude.ToString(CultureInfo.InvariantCulture) + "</t:Longitude>"; 
			}

			if(accuracy > double.MinValue)
			{
				attributes += "<t:Accuracy>" + accuracy.ToString(CultureInfo.InvariantCulture) + "</t:Accuracy>"; 
			}

			if(altitude > double.MinValue)
			{
				attributes += "<t:Altitude>" + altitude.ToString(CultureInfo.InvariantCulture) + "</t:Altitude>"; 
			}

			if(altitudeAccuracy > double.MinValue)
			{
				attributes += "<t:AltitudeAccuracy>" + altitudeAccuracy.ToString(CultureInfo.InvariantCulture) + "</t:AltitudeAccuracy>"; 
			}

			if(formattedAddress != null)
			{
				attributes += "<t:FormattedAddress>" + Util.EncodeEscapeCharacters(formattedAddress) + "</t:FormattedAddress>"; 
			}

			if(locationUri != null)
			{
				attributes += "<t:LocationUri>" + Util.EncodeEscapeCharacters(locationUri) + "</t:LocationUri>"; 
			}

			// LocationSource is an enum, so it is compared with LocationSource.None instead of a
			// null marker. The enum overload of EnumUtil.ParseLocationSource turns it back into
			// text.
			if(locationSource != LocationSource.None)
			{
				attributes += "<t:LocationSource>" + EnumUtil.ParseLocationSource(locationSource) + "</t:LocationSource>"; 
			}
		
			// The closing tag reuses localName, so the wrapper opened at the top is always closed.
			attributes += "</t:" + localName + ">";

			return attributes;
		}

		public string Street
		{
			get
			{
				return street;
			}
			set
			{
				street = value;
			}
		}

		public string City
		{
			get
			{
				return city;
			}
			set
			{
				city = value;
			}
		}

		public string State
		{
			get
			{
				return state;
			}
			set
			{
				state = value;
			}
		}

		public string Country
		{
			get
			{
				return country;
			}
			set
			{
				country = value;
			}
		}

		public string PostalCode
		{
			get
			{
				return postalCode;
			}
			set
			{
				postalCode = value;
			}
		}

		public string PostOfficeBox
		{
			get
			{
				return postOfficeBox;
			}
			set
			{
				postOfficeBox = value;
			}
		}

		public string Type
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
		/// Setting a coordinate back to double.MinValue makes ToXml leave it out again.
		/// </summary>
		public double Latitude
		{
			get
			{
				return latitude;
			}
			set
			{
				latitude = value;
			}
		}

		public double Longitude
		{
			get
			{
				return longitude;
			}
			set
			{
				longitude = value;
			}
		}

		public double Accuracy
		{
			get
			{
				return accuracy;
			}
			set
			{
				accuracy = value;
			}
		}

		public double Altitude
		{
			get
			{
				return altitude;
			}
			set
			{
				altitude = value;
			}
		}

		public double AltitudeAccuracy
		{
			get
			{
				return altitudeAccuracy;
			}
			set
			{
				altitudeAccuracy = value;
			}
		}

		public string FormattedAddress
		{
			get
			{
				return formattedAddress;
			}
			set
			{
				formattedAddress = value;
			}
		}

		public string LocationUri
		{
			get
			{
				return locationUri;
			}
			set
			{
				locationUri = value;
			}
		}

		/// <summary>
		/// Setting LocationSource.None makes ToXml leave out the LocationSource element.
		/// </summary>
		public LocationSource LocationSource
		{
			get
			{
				return locationSource;
			}
			set
			{
				locationSource = value;
			}
		}
	}
}
