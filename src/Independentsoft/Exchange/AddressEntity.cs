using System.Xml;

namespace Independentsoft.Exchange
{
	/// <summary>
	/// Places a directory lookup object that represents an entity at a particular address.
	/// </summary>
	public class AddressEntity
	{
		private string address;
		/// <summary>
		/// Other is the value reported when the response has no Position element.
		/// </summary>
		private Position position = Position.Other;

		/// <summary>
		/// Default ctor.
		/// </summary>
		public AddressEntity()
		{
		}

		internal AddressEntity(XmlTextReader reader)
		{
			Parse(reader);
		}

		/// <summary>
		/// Reads Position and Address until the closing AddressEntity tag or its empty form. Other
		/// children are skipped.
		/// </summary>
		private void Parse(XmlTextReader reader)
		{
			while (true)
			{
				if (reader.IsStartElement() && reader.LocalName == "Position" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					string str = reader.ReadString();

					// An empty Position keeps the Other default.
					if (str != null && str.Length > 0)
					{
						position = EnumUtil.ParsePosition(str);
					}	
				}
				else if (reader.IsStartElement() && reader.LocalName == "Address" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					address = reader.ReadString();
				}			
			
				if (reader.LocalName == "AddressEntity" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
				{
					break;
				}

				reader.Read();
			}
		}

		/// <summary>
		/// Returns the address when one was parsed; otherwise the type name.
		/// </summary>
		public override string ToString()
		{
			if (address != null)
			{
				return address;
			}

			return base.ToString();
		}

		/// <summary>
		/// Gets the position value for the AddressEntity.
		/// </summary>
		public Position Position
		{
			get
			{
				return position;
			}
		}

		/// <summary>
		/// Gets the address of the AddressEntity.
		/// </summary>		
		public string Address
		{
			get
			{
				return address;
			}
		}
	}
}
