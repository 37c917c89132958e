using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// The ItemChange class represents the message to change.
    /// </summary>
    /// <example>
    /// This sample shows how to update an item.
    /// <code>
    /// Appointment appointment = new Appointment();
    /// appointment.Id = service.Create(null, appointment);
    ///
    /// System.Collections.Generic.IList&lt;Property&gt; propertiesToSet = new System.Collections.Generic.List&lt;Property&gt;(); 
    ///
    /// System.Collections.Generic.IList&lt;EmailAddress&gt; emailAddresses = new System.Collections.Generic.List&lt;EmailAddress&gt;(); 
    /// emailAddresses.Add(new EmailAddress("Attendee", "attendee@mail.example"));
    ///
    /// propertiesToSet.Add(new Property(new PropertyPath(PropertyTag.Subject), "Event subject"));
    /// propertiesToSet.Add(new Property(new PropertyPath(PropertyTag.Body), new Body("Event body")));
    /// propertiesToSet.Add(new Property(new PropertyPath(PropertyTag.Start), DateTime.Now));
    /// propertiesToSet.Add(new Property(new PropertyPath(PropertyTag.End), DateTime.Now));
    /// propertiesToSet.Add(new Property(new PropertyPath(PropertyTag.Location), new ExtendedAddress{Street = "Main Street 1", City = "Springfield", State = "Central Region", PostalCode = "12345", PostOfficeBox = "100", Country = "Country"}));
    /// propertiesToSet.Add(new Property(new PropertyPath(PropertyTag.Importance), Importance.High));
    /// propertiesToSet.Add(new Property(new PropertyPath(PropertyTag.Sensitivity), Sensitivity.Private));
    /// propertiesToSet.Add(new Property(new PropertyPath(PropertyTag.RequiredAttendees), emailAddresses));
    ///
    /// ItemChange itemChange = new ItemChange(appointment.Id, propertiesToSet);
    ///
    /// service.Update(itemChange);
    /// </code>
    /// <code lang="VB">
    /// Dim appointment As Appointment = New Appointment()
    /// appointment.Id = service.Create(Nothing, appointment)
    ///
    /// Dim propertiesToSet As System.Collections.Generic.IList(Of Property) = New System.Collections.Generic.List(Of Property)()
    ///
    /// Dim emailAddresses As System.Collections.Generic.IList(Of EmailAddress) = New System.Collections.Generic.List(Of EmailAddress)()
    /// emailAddresses.Add(New EmailAddress("Attendee", "attendee@mail.example"))
    ///
    /// propertiesToSet.Add(New Property(New PropertyPath(PropertyTag.Subject), "Event subject"))
    /// propertiesToSet.Add(New Property(New PropertyPath(PropertyTag.Body), New Body("Event body")))
    /// propertiesToSet.Add(New Property(New PropertyPath(PropertyTag.Start), DateTime.Now))
    /// propertiesToSet.Add(New Property(New PropertyPath(PropertyTag.End), DateTime.Now))
    ///
    /// Dim extendedAddress As ExtendedAddress = New ExtendedAddress() With {.Street = "Main Street 1", .City = "Springfield", .State = "Central Region", .PostalCode = "12345", .PostOfficeBox = "100", .Country = "Country"}
    /// propertiesToSet.Add(New Property(New PropertyPath(PropertyTag.Location), extendedAddress))
    /// propertiesToSet.Add(New Property(New PropertyPath(PropertyTag.Importance), Importance.High))
    /// propertiesToSet.Add(New Property(New PropertyPath(PropertyTag.Sensitivity), Sensitivity.Private))
    /// propertiesToSet.Add(New Property(New PropertyPath(PropertyTag.RequiredAttendees), emailAddresses))
    ///
    /// Dim itemChange As ItemChange = New ItemChange(appointment.Id, propertiesToSet)
    ///
    /// service.Update(itemChange)
    /// </code>
    /// </example>
    [Serializable]
    public class ItemChange
    {
        /// <summary>
        /// May remain null; ToString then writes the change with no item id.
        /// </summary>
        private ItemId itemId;
        /// <summary>
        /// Each list starts empty so the single-property constructors can add to it; the list
        /// constructors replace it with the caller's list, which may be null.
        /// </summary>
        private IList<Property> propertiesToSet = new List<Property>();
        private IList<PropertyPath> propertiesToDelete = new List<PropertyPath>();
        private IList<Property> propertiesToAppend = new List<Property>();

        /// <summary>
        /// Default constructor.
        /// </summary>
		public ItemChange()
        {

        }

        /// <summary>
        /// Constructs a new ItemChange instance.
        /// </summary>
        /// <param name="itemId">The unique identifier and change key for an Exchange item.</param>
        public ItemChange(ItemId itemId)
        {
            // Properties are added afterwards through the three list getters.
            this.itemId = itemId;
        }

        /// <summary>
        /// Constructs a new ItemChange instance.
        /// </summary>
        /// <param name="itemId">The unique identifier and change key for an Exchange item.</param>
        /// <param name="propertyToSet">The property to set.</param>
        public ItemChange(ItemId itemId, Property propertyToSet)
        {
            this.itemId = itemId;
            // A null property is stored as is and skipped when the XML is built.
            this.propertiesToSet.Add(propertyToSet);
        }

        /// <summary>
        /// Constructs a new ItemChange instance.
        /// </summary>
        /// <param name="itemId">The unique identifier and change key for an Exchange item.</param>
        /// <param name="propertyToDelete">The property to delete.</param>
        public ItemChange(ItemId itemId, PropertyPath propertyToDelete)
        {
			this.itemId = itemId;
            this.propertiesToDelete.Add(propertyToDelete);
        }

        /// <summary>
        /// Constructs a new ItemChange instance.
        /// </summary>
        /// <param name="itemId">The unique identifier and change key for an Exchange item.</param>
        /// <param name="propertyToSet">The property to set.</param>
        /// <param name="propertyToDelete">The property to delete.</param>
        public ItemChange(ItemId itemId, Property propertyToSet, PropertyPath propertyToDelete)
        {
			this.itemId = itemId;
			this.propertiesToSet.Add(propertyToSet);
            this.propertiesToDelete.Add(propertyToDelete);
        }
        
        /// <summary>
        /// Constructs a new ItemChange instance.
        /// </summary>
        /// <param name="itemId">The unique identifier and change key for an Exchange item.</param>
        /// <param name="propertyToSet">The property to set.</param>
        /// <param name="propertyToAppend">The property to append.</param>
        public ItemChange(ItemId itemId, Property propertyToSet, Property propertyToAppend)
        {
			this.itemId = itemId;
			this.propertiesToSet.Add(propertyToSet);
			this.propertiesToAppend.Add(propertyToAppend);
        }

        /// <summary>
        /// Constructs a new ItemChange instance.
        /// </summary>
        /// <param name="itemId">The unique identifier and change key for an Exchange item.</param>
        /// <param name="propertyToSet">The property to set.</param>
        /// <param name="propertyToDelete">The property to delete.</param>
        /// <param name="propertyToAppend">The property to append.</param>
        public ItemChange(ItemId itemId, Property propertyToSet, PropertyPath propertyToDelete, Property propertyToAppend)
        {
			this.itemId = itemId;
			this.propertiesToSet.Add(propertyToSet);
			this.propertiesToDelete.Add(propertyToDelete);
			this.propertiesToAppend.Add(propertyToAppend);
        }

        /// <summary>
        /// Constructs a new ItemChange instance.
        /// </summary>
        /// <param name="itemId">The unique identifier and change key for an Exchange item.</param>
        /// <param name="propertiesToSet">The list of properties to set.</param>
        public ItemChange(ItemId itemId, IList<Property> propertiesToSet)
        {
			this.itemId = itemId;
			// The caller's list is stored by reference, so later edits to it change what ToString
			// emits.
			this.propertiesToSet = propertiesToSet;
        }

        /// <summary>
        /// Constructs a new ItemChange instance.
        /// </summary>
        /// <param name="itemId">The unique identifier and change key for an Exchange item.</param>
        /// <param name="propertiesToDelete">The list of properties to delete.</param>
        public ItemChange(ItemId itemId, IList<PropertyPath> propertiesToDelete)
        {
			this.itemId = itemId;
			this.propertiesToDelete = propertiesToDelete;
        }

		/// <summary>
        /// Constructs a new ItemChange instance.
        /// </summary>
        /// <param name="itemId">The unique identifier and change key for an Exchange item.</param>
        /// <param name="propertiesToSet">The list of properties to update</param>
        /// <param name="propertiesToDelete">The list of properties to delete</param>
        public ItemChange(ItemId itemId, IList<Property> propertiesToSet, IList<PropertyPath> propertiesToDelete)
        {
			this.itemId = itemId;
			this.propertiesToSet = propertiesToSet;
			this.propertiesToDelete = propertiesToDelete;
        }

        /// <summary>
        /// Constructs a new ItemChange instance.
        /// </summary>
        /// <param name="itemId">The unique identifier and change key for an Exchange item.</param>
        /// <param name="propertiesToSet">The list of properties to set.</param>
        /// <param name="propertiesToAppend">The list of properties to append</param>
        public ItemChange(ItemId itemId, IList<Property> propertiesToSet, IList<Property> propertiesToAppend)
        {
			this.itemId = itemId;
			this.propertiesToSet = propertiesToSet;
			this.propertiesToAppend = propertiesToAppend;
        }

        /// <summary>
        /// Constructs a new ItemChange instance.
        /// </summary>
        /// <param name="itemId">The unique identifier and change key for an Exchange item.</param>
        /// <param name="propertiesToSet">The list of properties to set.</param>
        /// <param name="propertiesToDelete">The list of properties to delete.</param>
        /// <param name="propertiesToAppend">The list of properties to append.</param>
        public ItemChange(ItemId itemId, IList<Property> propertiesToSet, IList<PropertyPath> propertiesToDelete, IList<Property> propertiesToAppend)
        {
			this.itemId = itemId;
			this.propertiesToSet = propertiesToSet;
			this.propertiesToDelete = propertiesToDelete;
			this.propertiesToAppend = propertiesToAppend;
        }

        /// <summary>
        /// Returns a string that represents the ItemChange. 
        /// </summary>
        /// <returns>
        /// A string that represents the ItemChange. 
        /// </returns>
        public override string ToString()
        {
            // Builds the update fragment by concatenation; each entry lands in its own element
            // under Updates.
            string itemChangeXml = "<t:ItemChange>";

			if(itemId != null)
			{
                itemChangeXml += itemId.ToXml();
			}

            itemChangeXml += "<t:Updates>";

            // Appends are written before sets and sets before deletes, whatever order the caller
            // added them in.
            if (propertiesToAppend != null && propertiesToAppend.Count > 0)
            {
                for (int i = 0; i < propertiesToAppend.Count; i++)
                {
                    // Entries that are null or have no property path are dropped silently rather
                    // than failing the request.
                    if (propertiesToAppend[i] != null && propertiesToAppend[i].PropertyPath != null)
                    {
                        // A property counts as empty only when Value is null and Values has no
                        // entries; empty properties are skipped, so a change whose lists are all
                        // empty yields an Updates element with nothing inside.
                        if (propertiesToAppend[i].Value != null || propertiesToAppend[i].Values.Count > 0)
                        {
                            itemChangeXml += "<t:AppendToItemField>";
                            itemChangeXml += propertiesToAppend[i].ToUpdateItem();
                            itemChangeXml += "</t:AppendToItemField>";
                        }
                    }
                }
            }

            if (propertiesToSet != null && propertiesToSet.Count > 0)
            {
                for (int i = 0; i < propertiesToSet.Count; i++)
                {
                    if (propertiesToSet[i] != null && propertiesToSet[i].PropertyPath != null)
                    {
                        // Same emptiness rule as for appends: a null Value with no Values is not
                        // sent.
                        if (propertiesToSet[i].Value != null || propertiesToSet[i].Values.Count > 0)
                        {
                            itemChangeXml += "<t:SetItemField>";
                            itemChangeXml += propertiesToSet[i].ToUpdateItem();
                            itemChangeXml += "</t:SetItemField>";
                        }
                    }
                }
            }

            if (propertiesToDelete != null && propertiesToDelete.Count > 0)
            {
                for (int i = 0; i < propertiesToDelete.Count; i++)
                {
                    // Delete entries need only be non-null; the path's own ToString supplies the
                    // field reference.
                    if (propertiesToDelete[i] != null)
                    {
                        itemChangeXml += "<t:DeleteItemField>";
                        itemChangeXml += propertiesToDelete[i].ToString();
                        itemChangeXml += "</t:DeleteItemField>";
                    }
                }
            }

            itemChangeXml += "</t:Updates>";

            itemChangeXml += "</t:ItemChange>";

            return itemChangeXml;
        }

        /// <summary>
        /// The unique identifier and change key for an Exchange item.
        /// </summary>
        public ItemId ItemId
        {
            get
            {
                return itemId;
            }
            set
            {
                itemId = value;
            }
        }

        /// <summary>
        /// The list of properties to set.
        /// </summary>
        public IList<Property> PropertiesToSet
        {
            // Read-only reference to the live list; callers add to it rather than replace it, and
            // it is null if a constructor was given null.
            get
            {
                return propertiesToSet;
            }
        }

        /// <summary>
        /// The list of properties to delete.
        /// </summary>
        public IList<PropertyPath> PropertiesToDelete
        {
            get
            {
                return propertiesToDelete;
            }
        }

        /// <summary>
        /// The list of properties to append.
        /// </summary>
		public IList<Property> PropertiesToAppend
        {
            get
            {
                return propertiesToAppend;
            }
        }
    }
}
