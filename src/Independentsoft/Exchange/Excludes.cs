/*
 * Builds the XML for an Excludes search restriction, which tests a property against a bitmask. It
 * writes the property path followed by a Bitmask element. The element is produced only when both
 * the path and the bitmask have been set.
 */
namespace Independentsoft.Exchange
{
	public class Excludes : Restriction
	{
		private PropertyPath propertyPath;
		/// <summary>
		/// The bitmask is placed in the Value attribute as given; nothing here checks that it is
		/// hexadecimal.
		/// </summary>
		private string bitmask;
		
		public Excludes()
		{
			
		}

		/// <summary>
		/// Initializes a new instance of the Excludes class.
		/// </summary>
		/// <param name="propertyPath">
		/// You must set a PropertyPath to search on. Valid propertyPath values include a extended property path, all e-mail message properties and an ID of the folder.
		/// </param>
		public Excludes(PropertyPath propertyPath)
		{
			this.propertyPath = propertyPath;
		}

		/// <summary>
		/// Initializes a new instance of the Excludes class. All elements that exclude a second element are returned for a sequential search.
		/// </summary>
		/// <param name="propertyPath">A property path to search on.</param>
		/// <param name="bitmask">A hexadecimal formatted bitmask.</param>
		public Excludes(PropertyPath propertyPath, string bitmask)
		{
			this.propertyPath = propertyPath;
			this.bitmask = bitmask;
		}

		public override string ToString()
		{
			string xml = "";

			// If either part is missing, the method returns an empty string, so the restriction
			// adds nothing to the request instead of failing.
			if (propertyPath != null && bitmask != null)
			{
				xml += "<t:Excludes>";

				xml += propertyPath.ToString();
				// The bitmask goes through Util.EncodeEscapeCharacters before it is placed inside
				// the quoted attribute.
				xml += "<t:Bitmask Value=\"" + Util.EncodeEscapeCharacters(bitmask) + "\"/>";
				
				xml += "</t:Excludes>";
			}
			
			return xml;
		}

		/// <summary>
		/// Gets or sets a property path to search on. Valid propertyPath values include a extended property path, all e-mail message properties and an ID of the folder.
		/// </summary>
		public PropertyPath PropertyPath
		{
			get{return propertyPath;}
			set{propertyPath = value;}
		}

		/// <summary>
		/// Gets or sets a hexadecimal formatted bitmask.
		/// </summary>
		public string Bitmask
		{
			get{return bitmask;}
			set{bitmask = value;}
		}
	}
}
