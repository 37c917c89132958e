using System.Collections.Generic;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents a request to make updates to the properties of a folder.
    /// </summary>
    public class FolderChange
    {
        private FolderId folderId;
        /// <summary>
        /// Starts empty, but the list-taking constructors replace it with the caller's list, which
        /// may be null; ToString tolerates null.
        /// </summary>
        private IList<Property> propertiesToSet = new List<Property>();
        private IList<PropertyPath> propertiesToDelete = new List<PropertyPath>();
        /// <summary>
        /// Written by ToString as append operations in the change XML.
        /// </summary>
        private IList<Property> propertiesToAppend = new List<Property>();

        /// <summary>
        /// Initializes a new instance of the FolderChange class.
        /// </summary>
        public FolderChange()
        {

        }

        /// <summary>
        /// Initializes a new instance of the FolderChange class with the folder's unique identifier and a property to set.
        /// </summary>
        /// <param name="folderId">Folder's unique identifier.</param>
        /// <param name="propertyToSet">Property to set.</param>
        public FolderChange(FolderId folderId, Property propertyToSet)
        {
            this.folderId = folderId;
            // A null argument is still added; ToString skips null entries.
            this.propertiesToSet.Add(propertyToSet);
        }

        /// <summary>
        /// Initializes a new instance of the FolderChange class with the folder's unique identifier and a property to delete.
        /// </summary>
        /// <param name="folderId">Folder's unique identifier.</param>
        /// <param name="propertyToDelete">Property to delete.</param>
        public FolderChange(FolderId folderId, PropertyPath propertyToDelete)
        {
            this.folderId = folderId;
            this.propertiesToDelete.Add(propertyToDelete);
        }

        /// <summary>
        /// Initializes a new instance of the FolderChange class with the folder's unique identifier, a property to delete and a property to set.
        /// </summary>
        /// <param name="folderId">Folder's unique identifier.</param>
        /// <param name="propertyToSet">Property to set.</param>
        /// <param name="propertyToDelete">Property to delete.</param>
        public FolderChange(FolderId folderId, Property propertyToSet, PropertyPath propertyToDelete)
        {
            this.folderId = folderId;
            this.propertiesToSet.Add(propertyToSet);
            this.propertiesToDelete.Add(propertyToDelete);
        }

        /// <summary>
        /// Initializes a new instance of the FolderChange class with the standard folder and a property to set.
        /// </summary>
        /// <param name="standardFolder">The standard folder.</param>
        /// <param name="propertyToSet">Property to set.</param>
        public FolderChange(StandardFolder standardFolder, Property propertyToSet)
        {
            // Uses the standard folder without a mailbox, so it refers to the folder in the
            // caller's own mailbox.
            this.folderId = new StandardFolderId(standardFolder);
            this.propertiesToSet.Add(propertyToSet);
        }

        /// <summary>
        /// Initializes a new instance of the FolderChange class with the standard folder and a property to delete.
        /// </summary>
        /// <param name="standardFolder">The standard folder.</param>
        /// <param name="propertyToDelete">Property to delete.</param>
        public FolderChange(StandardFolder standardFolder, PropertyPath propertyToDelete)
        {
            this.folderId = new StandardFolderId(standardFolder);
            this.propertiesToDelete.Add(propertyToDelete);
        }

        /// <summary>
        /// Initializes a new instance of the FolderChange class with the standard folder, a property to delete and a property to set.
        /// </summary>
        /// <param name="standardFolder">The standard folder.</param>
        /// <param name="propertyToSet">Property to set.</param>
        /// <param name="propertyToDelete">Property to delete.</param>
        public FolderChange(StandardFolder standardFolder, Property propertyToSet, PropertyPath propertyToDelete)
        {
            this.folderId = new StandardFolderId(standardFolder);
            this.propertiesToSet.Add(propertyToSet);
            this.propertiesToDelete.Add(propertyToDelete);
        }

        /// <summary>
        /// Initializes a new instance of the FolderChange class with the folder's unique identifier and a property set.
        /// </summary>
        /// <param name="folderId">Folder's unique identifier.</param>
        /// <param name="propertiesToSet">Property set to set.</param>
        public FolderChange(FolderId folderId, IList<Property> propertiesToSet)
        {
            this.folderId = folderId;
            // The caller's list is stored as is, not copied, so later changes to it appear in this
            // change and in PropertiesToSet.
            this.propertiesToSet = propertiesToSet;
        }

        /// <summary>
        /// Initializes a new instance of the FolderChange class with the folder's unique identifier and a property set.
        /// </summary>
        /// <param name="folderId">Folder's unique identifier.</param>
        /// <param name="propertiesToDelete">Property set to delete.</param>
        public FolderChange(FolderId folderId, IList<PropertyPath> propertiesToDelete)
        {
            this.folderId = folderId;
            this.propertiesToDelete = propertiesToDelete;
        }

        /// <summary>
        /// Initializes a new instance of the FolderChange class with the folder's unique identifier and a property set.
        /// </summary>
        /// <param name="folderId">Folder's unique identifier.</param>
        /// <param name="propertiesToSet">Property set to set.</param>
        /// <param name="propertiesToDelete">Property set to delete.</param>
        public FolderChange(FolderId folderId, IList<Property> propertiesToSet, IList<PropertyPath> propertiesToDelete)
        {
            this.folderId = folderId;
            this.propertiesToSet = propertiesToSet;
            this.propertiesToDelete = propertiesToDelete;
        }

        /// <summary>
        /// Initializes a new instance of the FolderChange class with the standard folder and property set.
        /// </summary>
        /// <param name="standardFolder">The standard folder.</param>
        /// <param name="propertiesToSet">Property set to set.</param>
        public FolderChange(StandardFolder standardFolder, IList<Property> propertiesToSet)
        {
            this.folderId = new StandardFolderId(standardFolder);
            this.propertiesToSet = propertiesToSet;
        }

        /// <summary>
        /// Initializes a new instance of the FolderChange class with the standard folder and property set.
        /// </summary>
        /// <param name="standardFolder">The standard folder.</param>
        /// <param name="propertiesToDelete">Property set to delete.</param>
        public FolderChange(StandardFolder standardFolder, IList<PropertyPath> propertiesToDelete)
        {
            this.folderId = new StandardFolderId(standardFolder);
            this.propertiesToDelete = propertiesToDelete;
        }

        /// <summary>
        /// Initializes a new instance of the FolderChange class with the standard folder and property set.
        /// </summary>
        /// <param name="standardFolder">The standard folder.</param>
        /// <param name="propertiesToSet">Property set to set.</param>
        /// <param name="propertiesToDelete">Property set to delete.</param>
        public FolderChange(StandardFolder standardFolder, IList<Property> propertiesToSet, IList<PropertyPath> propertiesToDelete)
        {
            this.folderId = new StandardFolderId(standardFolder);
            this.propertiesToSet = propertiesToSet;
            this.propertiesToDelete = propertiesToDelete;
        }

        /// <summary>
        /// Returns an XML string that represents the current object.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            // Output order is fixed: folder id, then all set operations, then all delete
            // operations, then all append operations.
            string xml = "<t:FolderChange>";

            // With no folder id the element is still produced, without an id.
            if (this.folderId != null)
            {
				xml += this.folderId.ToXml();
            }

            // An Updates element is always written, even when it ends up empty because nothing
            // qualified.
            xml += "<t:Updates>";

            if (this.propertiesToSet != null && this.propertiesToSet.Count > 0)
            {
                for (int i = 0; i < this.propertiesToSet.Count; i++)
                {
                    // Entries that are null or have no property path are dropped silently.
                    if (propertiesToSet[i] != null && propertiesToSet[i].PropertyPath != null)
                    {
                        // A property with neither a single value nor any multiple values is
                        // dropped, so setting a field to empty cannot be done here; use a delete
                        // instead.
                        if (propertiesToSet[i].Value != null || propertiesToSet[i].Values.Count > 0)
                        {
                            xml += "<t:SetFolderField>";
                            xml += propertiesToSet[i].ToUpdateFolder();
                            xml += "</t:SetFolderField>";
                        }
                    }
                }
            }

            // Every non-null path becomes its own DeleteFolderField, and duplicates are sent as
            // they are.
            if (this.propertiesToDelete != null && this.propertiesToDelete.Count > 0)
            {
                for (int i = 0; i < this.propertiesToDelete.Count; i++)
                {
                    if (propertiesToDelete[i] != null)
                    {
                        xml += "<t:DeleteFolderField>";
                        xml += propertiesToDelete[i].ToString();
                        xml += "</t:DeleteFolderField>";
                    }
                }
            }

            if (this.propertiesToAppend != null && this.propertiesToAppend.Count > 0)
            {
                for (int i = 0; i < this.propertiesToAppend.Count; i++)
                {
                    if (propertiesToAppend[i] != null && propertiesToAppend[i].PropertyPath != null)
                    {
                        if (propertiesToAppend[i].Value != null || propertiesToAppend[i].Values.Count > 0)
                        {
                            xml += "<t:AppendToFolderField>";
                            xml += propertiesToAppend[i].ToUpdateFolder();
                            xml += "</t:AppendToFolderField>";
                        }
                    }
                }
            }

            xml += "</t:Updates>";

            xml += "</t:FolderChange>";

            return xml;
        }

        /// <summary>
        /// Gets or sets folder's unique identifier.
        /// </summary>
        public FolderId FolderId
        {
            get { return this.folderId; }
            set { this.folderId = value; }
        }
        
        /// <summary>
        /// Gets properties to set.
        /// </summary>
        public IList<Property> PropertiesToSet
        {
            get { return this.propertiesToSet; }
        }
        
        /// <summary>
        /// Gets properties to delete.
        /// </summary>
        public IList<PropertyPath> PropertiesToDelete
        {
            get { return this.propertiesToDelete; }
        }

        /// <summary>
        /// Gets properties to append.
        /// </summary>
        public IList<Property> PropertiesToAppend
        {
            get { return this.propertiesToAppend; }
        }
    }
}
