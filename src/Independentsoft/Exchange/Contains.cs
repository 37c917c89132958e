using System;
using System.Globalization;

namespace Independentsoft.Exchange
{
	/// <summary>
	/// Specifies a search restriction that searches for items that have a property whose value contains another specified value.
	/// </summary>
	public class Contains : Restriction
	{
		/// <summary>
		/// Both the property path and the value must be non-null for ToString to emit anything.
		/// Leaving either unset yields an empty string, so the restriction silently contributes no
		/// filter.
		/// </summary>
		private PropertyPath propertyPath = null;
		private String value = null;
		/// <summary>
		/// None is the sentinel for "not specified". While mode is None, ToString omits the
		/// ContainmentMode attribute entirely, and the server's own default applies.
		/// </summary>
		ContainmentMode mode = ContainmentMode.None;
		/// <summary>
		/// As with mode, None leaves out the ContainmentComparison attribute, so the server decides
		/// how to compare.
		/// </summary>
		ContainmentComparison comparison = ContainmentComparison.None;

		/// <summary>
		/// Initializes a new instance of the Contains class. 
		/// </summary>
		public Contains()
		{			
		}

		/// <summary>
		/// Initializes a new instance of the Contains class. 
		/// </summary>
		/// <param name="propertyPath">The name of the property being searched.</param>
		/// <param name="value">The integer value being sought in the property.</param>
		public Contains(PropertyPath propertyPath, long value) : this(propertyPath, value.ToString())
		{	
		}

		/// <summary>
		/// Initializes a new instance of the Contains class. 
		/// </summary>
		/// <param name="propertyPath">The name of the property being searched.</param>
		/// <param name="value">The integer value being sought in the property.</param>
		/// <param name="mode">How the value sought compares with the value in the property. </param>
		public Contains(PropertyPath propertyPath, long value, ContainmentMode mode)
			: this(propertyPath, value.ToString(), mode)
		{
		}

		/// <summary>
		/// Initializes a new instance of the Contains class. 
		/// </summary>
		/// <param name="propertyPath">The name of the property being searched.</param>
		/// <param name="value">The integer value being sought in the property.</param>
		/// <param name="comparison">Which attribute gets compared, for instance ApplicationName or FullString.</param>
		public Contains(PropertyPath propertyPath, long value, ContainmentComparison comparison)
			: this(propertyPath, value.ToString(), comparison)
		{
		}

		/// <summary>
		/// Initializes a new instance of the Contains class. 
		/// </summary>
		/// <param name="propertyPath">The name of the property being searched.</param>
		/// <param name="value">The integer value being sought in the property.</param>
		/// <param name="mode">How the value sought compares with the value in the property. </param>
		/// <param name="comparison">Which attribute gets compared, for instance ApplicationName or FullString.</param>
		public Contains(PropertyPath propertyPath, long value, ContainmentMode mode, ContainmentComparison comparison)
			: this(propertyPath, value.ToString(), mode, comparison)
		{
		}

		/// <summary>
		/// Initializes a new instance of the Contains class. 
		/// </summary>
		/// <param name="propertyPath">The name of the property being searched.</param>
		/// <param name="value">The double value being sought in the property.</param>
		public Contains(PropertyPath propertyPath, double value) : this(propertyPath, value.ToString(CultureInfo.InvariantCulture))
		{	
		}

		/// <summary>
		/// Initializes a new instance of the Contains class. 
		/// </summary>
		/// <param name="propertyPath">The name of the property being searched.</param>
		/// <param name="value">The double value being sought in the property.</param>
		/// <param name="mode">How the value sought compares with the value in the property. </param>
		public Contains(PropertyPath propertyPath, double value, ContainmentMode mode)
			: this(propertyPath, value.ToString(CultureInfo.InvariantCulture), mode)
		{
		}

		/// <summary>
		/// Initializes a new instance of the Contains class. 
		/// </summary>
		/// <param name="propertyPath">The name of the property being searched.</param>
		/// <param name="value">The double value being sought in the property.</param>
		/// <param name="comparison">Which attribute gets compared, for instance ApplicationName or FullString.</param>
		public Contains(PropertyPath propertyPath, double value, ContainmentComparison comparison)
			: this(propertyPath, value.ToString(CultureInfo.InvariantCulture), comparison)
		{
		}

		/// <summary>
		/// Initializes a new instance of the Contains class. 
		/// </summary>
		/// <param name="propertyPath">The name of the property being searched.</param>
		/// <param name="value">The double value being sought in the property.</param>
		/// <param name="mode">How the value sought compares with the value in the property. </param>
		/// <param name="comparison">Which attribute gets compared, for instance ApplicationName or FullString.</param>
		public Contains(PropertyPath propertyPath, double value, ContainmentMode mode, ContainmentComparison comparison)
			: this(propertyPath, value.ToString(CultureInfo.InvariantCulture), mode, comparison)
		{
		}	

		/// <summary>
		/// Initializes a new instance of the Contains class. 
		/// </summary>
		/// <param name="propertyPath">The name of the property being searched.</param>
		/// <param name="value">The bool value being sought in the property.</param>
		public Contains(PropertyPath propertyPath, bool value) : this(propertyPath, value.ToString().ToLower())
		{				
		}

		/// <summary>
		/// Initializes a new instance of the Contains class. 
		/// </summary>
		/// <param name="propertyPath">The name of the property being searched.</param>
		/// <param name="value">The bool value being sought in the property.</param>
		/// <param name="mode">How the value sought compares with the value in the property. </param>
		public Contains(PropertyPath propertyPath, bool value, ContainmentMode mode)
			: this(propertyPath, value.ToString().ToLower(), mode)
		{
			
		}

		/// <summary>
		/// Initializes a new instance of the Contains class. 
		/// </summary>
		/// <param name="propertyPath">The name of the property being searched.</param>
		/// <param name="value">The bool value being sought in the property.</param>
		/// <param name="comparison">Which attribute gets compared, for instance ApplicationName or FullString.</param>
		public Contains(PropertyPath propertyPath, bool value, ContainmentComparison comparison)
			: this(propertyPath, value.ToString().ToLower(), comparison)
		{
		}

		/// <summary>
		/// Initializes a new instance of the Contains class. 
		/// </summary>
		/// <param name="propertyPath">The name of the property being searched.</param>
		/// <param name="value">The bool value being sought in the property.</param>
		/// <param name="mode">How the value sought compares with the value in the property. </param>
		/// <param name="comparison">Which attribute gets compared, for instance ApplicationName or FullString.</param>
		public Contains(PropertyPath propertyPath, bool value, ContainmentMode mode, ContainmentComparison comparison)
			: this(propertyPath, value.ToString().ToLower(), mode, comparison)
		{
		}

		/// <summary>
		/// Initializes a new instance of the Contains class. 
		/// </summary>
		/// <param name="propertyPath">The name of the property being searched.</param>
		/// <param name="value">The DateTime value being sought in the property.</param>
		public Contains(PropertyPath propertyPath, DateTime value) : this(propertyPath, value.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture))
		{
			
		}

		/// <summary>
		/// Initializes a new instance of the Contains class. 
		/// </summary>
		/// <param name="propertyPath">The name of the property being searched.</param>
		/// <param name="value">The DateTime value being sought in the property.</param>
		/// <param name="mode">How the value sought compares with the value in the property. </param>
		public Contains(PropertyPath propertyPath, DateTime value, ContainmentMode mode)
			: this(propertyPath, value.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture), mode)
		{
		}

		/// <summary>
		/// Initializes a new instance of the Contains class. 
		/// </summary>
		/// <param name="propertyPath">The name of the property being searched.</param>
		/// <param name="value">The DateTime value being sought in the property.</param>
		/// <param name="comparison">Which attribute gets compared, for instance ApplicationName or FullString.</param>
		public Contains(PropertyPath propertyPath, DateTime value, ContainmentComparison comparison)
			: this(propertyPath, value.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture), comparison)
		{
		}

		/// <summary>
		/// Initializes a new instance of the Contains class. 
		/// </summary>
		/// <param name="propertyPath">The name of the property being searched.</param>
		/// <param name="value">The DateTime value being sought in the property.</param>
		/// <param name="mode">How the value sought compares with the value in the property. </param>
		/// <param name="comparison">Which attribute gets compared, for instance ApplicationName or FullString.</param>
		public Contains(PropertyPath propertyPath, DateTime value, ContainmentMode mode, ContainmentComparison comparison)
			: this(propertyPath, value.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture), mode, comparison)
		{
		}
		/// <summary>
		/// Initializes a new instance of the Contains class. 
		/// </summary>
		/// <param name="propertyPath">The name of the property being searched.</param>
		/// <param name="value">The String value being sought in the property.</param>
		public Contains(PropertyPath propertyPath, String value)
		{
			// Every other constructor funnels here after turning its typed value into text, so
			// this string is exactly what is written into the Constant element's Value attribute.
			// A null value makes ToString produce an empty string rather than a Contains element.
			this.propertyPath = propertyPath;
			this.value = value;
		}

		/// <summary>
		/// Initializes a new instance of the Contains class. 
		/// </summary>
		/// <param name="propertyPath">The name of the property being searched.</param>
		/// <param name="value">The String value being sought in the property.</param>
		/// <param name="mode">How the value sought compares with the value in the property.</param>
		public Contains(PropertyPath propertyPath, String value, ContainmentMode mode)
		{
			// Comparison keeps its None default here, so only the ContainmentMode attribute will
			// be written.
			this.propertyPath = propertyPath;
			this.value = value;
			this.mode = mode;
		}
		
		/// <summary>
		/// Initializes a new instance of the Contains class. 
		/// </summary>
		/// <param name="propertyPath">The name of the property being searched.</param>
		/// <param name="value">The String value being sought in the property.</param>
		/// <param name="comparison">Which attribute gets compared, for instance ApplicationName or FullString.</param>
		public Contains(PropertyPath propertyPath, String value, ContainmentComparison comparison)
		{
			// Mode keeps its None default here, so only the ContainmentComparison attribute will
			// be written.
			this.propertyPath = propertyPath;
			this.value = value;
			this.comparison = comparison;
		}

		/// <summary>
		/// Initializes a new instance of the Contains class. 
		/// </summary>
		/// <param name="propertyPath">The name of the property being searched.</param>
		/// <param name="value">The String value being sought in the property.</param>
		/// <param name="mode">How the value sought compares with the value in the property.</param>
		/// <param name="comparison">Which attribute gets compared, for instance ApplicationName or FullString.</param>
		public Contains(PropertyPath propertyPath, String value, ContainmentMode mode, ContainmentComparison comparison)
		{
			this.propertyPath = propertyPath;
			this.value = value;
			this.mode = mode;
			this.comparison = comparison;
		}


		/// <summary>
		/// Returns a string that represents the current object.
		/// </summary>
		/// <returns>String that represents the current object.</returns>
		public override string ToString()
		{			
			// This collects the optional attributes, each with a leading space, so they can sit
			// directly after the element name. When both mode and comparison are None it stays
			// empty and the tag is just <t:Contains>.
			string containmentMode = "";
			
			if (mode != ContainmentMode.None)
			{
				// The enum is mapped to its wire spelling through EnumUtil rather than
				// Enum.ToString, so the attribute text follows the mapper and not the C# member
				// name.
				containmentMode = containmentMode + " ContainmentMode=\"" + EnumUtil.ParseContainmentMode(mode) + "\"";
			}

			if (comparison != ContainmentComparison.None)
			{
				containmentMode = containmentMode + " ContainmentComparison=\"" + EnumUtil.ParseContainmentComparison(comparison) + "\"";
			}

			String xml = "";
			// Without both a path and a value there is nothing to match against. An empty string
			// is returned, and an enclosing restriction would then hold nothing for this term.
			if (propertyPath != null && value != null)
			{
				xml = xml + "<t:Contains" + containmentMode + ">";
				// The property path has to come before the constant inside the element.
				// PropertyPath.ToString supplies its own XML fragment, and it is inserted as is.
				xml = xml + propertyPath.ToString();
				// Only the value is escaped. It lands inside a double-quoted attribute, so quotes
				// and angle brackets in user text would otherwise break the document.
				xml = xml + "<t:Constant Value=\"" + Util.EncodeEscapeCharacters(value) + "\"/>";
				xml = xml + "</t:Contains>";
			}
			return xml;
		}

		/// <summary>
		/// The name and type of a property being searched. ContainsExpression selects a specific named property to test for containment.
		/// </summary>
		public PropertyPath PropertyPath
		{
			get { return propertyPath; }
			set { propertyPath = value; }
		}
		
		/// <summary>
		/// The value being sought in the property.
		/// </summary>
		public String Value
		{
			// Any string can be assigned here, including text that the typed constructors would
			// never produce. It is sent verbatim apart from XML escaping.
			get { return value; }
			set { this.value = value; }
		}

		/// <summary>
		/// 	How the value sought compares with the value in the property
		/// </summary>
		public ContainmentMode Mode
		{
			get { return mode; }
			set { mode = value; }
		}
		
		/// <summary>
		/// 	Which attribute gets compared, for instance ApplicationName or FullString.
		/// </summary>
		public ContainmentComparison Comparison
		{
			get { return comparison; }
			set { comparison = value; }
		}
	}
}
