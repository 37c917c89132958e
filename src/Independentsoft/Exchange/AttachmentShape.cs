using System;
using System.Collections.Generic;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Provides extended properties that are returned in easier to read format.
    /// </summary>
    public class AttachmentShape
    {
        /// <summary>
        /// Starts empty, so ToString leaves out AdditionalProperties unless paths are added.
        /// </summary>
        private IList<PropertyPath> propertyPaths = new List<PropertyPath>();  
        private bool includeMimeContent;
        /// <summary>
        /// None means no BodyType element is written.
        /// </summary>
        private BodyType bodyType = BodyType.None;
        private bool filterHtmlContent;

        /// <summary>
        /// Gets additional properties to include in the response.
        /// </summary>
        public IList<PropertyPath> PropertyPaths
        {
            get { return propertyPaths; }
        }

        /// <summary>
        /// Initializes AttachmentShape instance.
        /// </summary>
        public AttachmentShape()
        {
        }

        /// <summary>
        /// Initializes AttachmentShape instance with the specified parameters.
        /// </summary>
        /// <param name="includeMimeContent">True item blob content will be fetched; otherwise false.</param>
        public AttachmentShape(bool includeMimeContent)
        {
            this.includeMimeContent = includeMimeContent;
        }

        /// <summary>
        /// Initializes AttachmentShape instance with the specified parameters.
        /// </summary>
        /// <param name="bodyType">Type of the content of the body of the item.</param>
        public AttachmentShape(BodyType bodyType)
        {
            this.bodyType = bodyType;
        }

        /// <summary>
        /// Initializes AttachmentShape instance with the specified parameters.
        /// </summary>
        /// <param name="includeMimeContent">True item blob content will be fetched; otherwise false.</param>
        /// <param name="bodyType">Type of the content of the body of the item.</param>
        public AttachmentShape(bool includeMimeContent, BodyType bodyType)
        {
            this.includeMimeContent = includeMimeContent;
            this.bodyType = bodyType;
        }

        /// <summary>
        /// Initializes AttachmentShape instance with the specified parameters.
        /// </summary>
        /// <param name="propertyPaths">>Additional properties to include in the response.</param>
        public AttachmentShape(IList<PropertyPath> propertyPaths)
        {
            // The caller's list is kept as is, not copied, so later changes to it show up here;
            // null is accepted and makes ToString leave out AdditionalProperties.
            this.propertyPaths = propertyPaths;
        }

        /// <summary>
        /// Initializes AttachmentShape instance with the specified parameters.
        /// </summary>
        /// <param name="propertyPaths">>Additional properties to include in the response.</param>
        /// <param name="includeMimeContent">True item blob content will be fetched; otherwise false.</param>
        public AttachmentShape(IList<PropertyPath> propertyPaths, bool includeMimeContent)
        {
            this.propertyPaths = propertyPaths;
            this.includeMimeContent = includeMimeContent;
        }

        /// <summary>
        /// Initializes AttachmentShape instance with the specified parameters.
        /// </summary>
        /// <param name="propertyPaths">>Additional properties to include in the response.</param>
        /// <param name="bodyType">Type of the content of the body of the item.</param>
        public AttachmentShape(IList<PropertyPath> propertyPaths, BodyType bodyType)
        {
            this.propertyPaths = propertyPaths;
            this.bodyType = bodyType;
        }

        /// <summary>
        /// Initializes AttachmentShape instance with the specified parameters.
        /// </summary>
        /// <param name="propertyPaths">>Additional properties to include in the response.</param>
        /// <param name="includeMimeContent">True item blob content will be fetched; otherwise false.</param>
        /// <param name="bodyType">Type of the content of the body of the item.</param>
        public AttachmentShape(IList<PropertyPath> propertyPaths, bool includeMimeContent, BodyType bodyType)
        {
            this.propertyPaths = propertyPaths;
            this.includeMimeContent = includeMimeContent;
            this.bodyType = bodyType;
        }

        /// <summary>
        /// Returns the XML representation for this object.
        /// </summary>
        /// <returns>The XML representation for this object.</returns>
        public override string ToString()
        {
            // The root element has no prefix while its children use t:, so this fragment relies on
            // the enclosing request to declare the t: prefix and give the default namespace.
            string xml = "<AttachmentShape>";

            // Only true values are written; false and None are left out, so the server default
            // applies.
            if (includeMimeContent)
            {
                xml += "<t:IncludeMimeContent>true</t:IncludeMimeContent>";
            }

            if (bodyType != BodyType.None)
            {
                xml += "<t:BodyType>" + EnumUtil.ParseBodyType(bodyType) + "</t:BodyType>";
            }

            if (filterHtmlContent)
            {
                xml += "<t:FilterHtmlContent>true</t:FilterHtmlContent>";
            }

            // The null check covers a null list passed to a constructor.
            if (propertyPaths != null && propertyPaths.Count > 0)
            {
                xml += "<t:AdditionalProperties>";

                for (int i = 0; i < propertyPaths.Count; i++)
                {
                    // Each path's ToString is expected to give its own XML element.
                    xml += propertyPaths[i].ToString();
                }

                xml += "</t:AdditionalProperties>";
            }

            xml += "</AttachmentShape>";

            return xml;
        }

        /// <summary>
        /// Gets or sets a value indicating whether item blob content will be fetches.
        /// </summary>
        public bool IncludeMimeContent
        {
            get { return includeMimeContent; }
            set { includeMimeContent = value; }
        }

        /// <summary>
        /// Gets or sets the type of the body.
        /// </summary>
        public BodyType BodyType
        {
            get { return bodyType; }
            set { bodyType = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether HTML mail will be cleaned up an return as text/html.
        /// </summary>
        public bool FilterHtmlContent
        {
            get { return filterHtmlContent; }
            set { filterHtmlContent = value; }
        }
    }
}
