namespace Independentsoft.Exchange
{
	/// <summary>
	/// Represents an AggregateOn operator on a QueryString predicate.
	/// </summary>
	public class AggregateOn
	{		
		private PropertyPath propertyPath;        
        /// <summary>
        /// Maximum is the default aggregate whenever none is given.
        /// </summary>
        private Aggregate aggregate = Aggregate.Maximum;

		/// <summary>
		/// Default ctor.
		/// </summary>
		public AggregateOn()
		{
		}

		/// <summary>
		/// Creates an AggregateOn element with Aggregate.Maximum operator.
		/// </summary>
		/// <param name="propertyPath">The search key that contains the m values.</param>
		public AggregateOn(PropertyPath propertyPath)
		{
			this.propertyPath = propertyPath;
		}

		/// <summary>
		/// Creates an AggregateOn element.
		/// </summary>
		/// <param name="propertyPath">The search key that contains the m values.</param>
		/// <param name="aggregate">The type of aggregation operation (Maximum, Minimum)on the data referenced by PropertyPath.</param>
		public AggregateOn(PropertyPath propertyPath, Aggregate aggregate)
		{
			this.propertyPath = propertyPath;
			this.aggregate = aggregate;
		}

	    /// <summary>
	    /// Serializes as an AggregateOn element with the Aggregate attribute always present. With
	    /// no property path, the element is written with no child.
	    /// </summary>
	    public override string ToString()
		{ 
			// The attribute text comes from EnumUtil, not from the enum's own name.
			string retVal = "<t:AggregateOn Aggregate=\"" + EnumUtil.ParseAggregate(aggregate) + "\">";

			if (propertyPath != null)
			{
				// PropertyPath.ToString is expected to yield its own XML element.
				retVal += propertyPath.ToString();
			}

			retVal += "</t:AggregateOn>";

			return retVal;
		}

		/// <summary>
		/// Gets or sets the search key that contains the m values.
		/// </summary>
		public PropertyPath PropertyPath 
		{
			get
			{ 
				return propertyPath;
			}

			set
			{
				propertyPath = value;
			}
		}

		/// <summary>
		/// Gets or sets the type of aggregation operation (Maximum, Minimum)on the data referenced by PropertyPath.
		/// </summary>
		public Aggregate Aggregate 
		{
			get
			{ 
				return aggregate;
			}

			set
			{
				aggregate = value;
			}
		}
	}
}
