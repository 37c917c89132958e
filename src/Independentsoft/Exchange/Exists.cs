/*
 * Builds the XML for an Exists restriction, which wraps a single property path and matches items
 * where that property is present.
 */
namespace Independentsoft.Exchange
{
	public class Exists : Restriction
	{
		private PropertyPath propertyPath;
		
		public Exists()
		{
			
		}

		/// <summary>
		/// Initializes a new instance of the Exists class.
		/// </summary>
		/// <param name="propertyPath">
		/// You must set a PropertyPath to search on. Valid propertyPath values include a extended property path, all e-mail message properties and an ID of the folder.
		/// </param>
		public Exists(PropertyPath propertyPath)
		{
			this.propertyPath = propertyPath;
		}

		public override string ToString()
		{
			string xml = "";

			// Without a path the result is an empty string, so nothing is added to the enclosing
			// restriction.
			if (propertyPath != null)
			{
				xml += "<t:Exists>";

				xml += propertyPath.ToString();

				xml += "</t:Exists>";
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
	}
}
