/*
 * Describes which data a conversation-items response should carry: a base shape plus optional
 * extra property paths. ToString renders it as an XML fragment. The fragment holds a BaseShape
 * element and, when paths exist, an AdditionalProperties element listing each path's own ToString
 * output in list order.
 */
using System;
using System.Collections.Generic;

namespace Independentsoft.Exchange
{
	/// <summary>
	/// Defines information included in the response of a GetConversationItems operation. 
	/// </summary>
	public class ConversationShape
	{
		private ShapeType type;
		/// <summary>
		/// Starts as an empty list, but the constructors that take a list replace it with the
		/// caller's reference, which may be null. That list is shared with the caller, not copied.
		/// </summary>
		private IList<PropertyPath> propertyPaths = new List<PropertyPath>();

        /// <summary>
        /// Initializes a new instance of the ConversationShape class.
        /// </summary>
		public ConversationShape()
		{
		}

        /// <summary>
        /// Initializes a new instance of the ConversationShape class.
        /// </summary>
        /// <param name="type">A shape type that defines how the ConversationShape is processed in a GetConversationItems operation response.</param>
        public ConversationShape(ShapeType type)
		{
			this.type = type;
		}

        /// <summary>
        /// Initializes a new instance of the ConversationShape class.
        /// </summary>
        /// <param name="propertyPaths">A collection of paths to specify additional properties.</param>
        public ConversationShape(IList<PropertyPath> propertyPaths)
		{
			// Stores the reference, so later changes to the passed list show in the output, and
			// Type keeps its default value.
			this.propertyPaths = propertyPaths;
		}

        /// <summary>
        /// Initializes a new instance of the ConversationShape class.
        /// </summary>
        /// <param name="type">A shape type that defines how the ConversationShape is processed in a GetConversationItems operation response.</param>
        /// <param name="propertyPaths">A collection of paths to specify additional properties.</param>
        public ConversationShape(ShapeType type, IList<PropertyPath> propertyPaths)
		{
			this.type = type;
			this.propertyPaths = propertyPaths;
		}

		/// <summary>
		/// Returns the Xml representation of the specified object. 
		/// </summary>
		/// <returns>An Xml string.</returns>
		public override string ToString()
		{
			string xml = "<ConversationShape>";
			// BaseShape is always written. When Type was never set, the enum's default value is
			// the one converted.
			xml = xml + "<t:BaseShape>" + EnumUtil.ParseShapeType(type) + "</t:BaseShape>";

			// A null or empty path list leaves out AdditionalProperties entirely. For example, two
			// paths give BaseShape followed by AdditionalProperties wrapping the two paths' markup
			// in list order.
			if (propertyPaths != null && propertyPaths.Count > 0)
			{
				xml = xml + "<t:AdditionalProperties>";

				for (int i = 0; i < propertyPaths.Count; i++)
				{
					xml = xml + propertyPaths[i].ToString();
				}

				xml = xml + "</t:AdditionalProperties>";
			}

			xml = xml + "</ConversationShape>";

			return xml;
		}

		/// <summary>
		/// Gets or sets a shape type that defines how the ConversationShape is processed in a GetConversationItems operation response.
		/// </summary>
		public ShapeType Type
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
		/// Gets a collection of path objects that indicate additional properties to include in the conversation.
		/// </summary>
		public IList<PropertyPath> PropertyPaths
		{
			get
			{
				// Exposes the stored list so callers can add paths, or returns null when a
				// constructor was given null.
				return propertyPaths;
			}
		}
	}
}
