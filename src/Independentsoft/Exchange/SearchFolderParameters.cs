/*
 * Holds the criteria of a search folder, namely the folders to search, an optional restriction and
 * how deep to traverse, and renders them as a SearchParameters element through ToString.
 * SearchFolder.ToCreateXml inserts that string directly, so ToString here is the serialization,
 * not a description.
 */
using System;
using System.Collections;
using System.Collections.Generic;


namespace Independentsoft.Exchange
{
    public class SearchFolderParameters
    {
        private Restriction restriction;        
        private SearchFolderTraversal traversal;
        /// <summary>
        /// Starts as an empty list, but the constructors replace it with the caller's list
        /// reference, which may be null.
        /// </summary>
        private IList<FolderId> folderIds = new List<FolderId>();

        public SearchFolderParameters()
        {
            
        }

        /// <summary>
        /// Initializes a new instance of the SearchFolderParameters class.
        /// </summary>
        /// <param name="folderIds">A folder identifieres to search.</param>
        public SearchFolderParameters(IList<FolderId> folderIds)
        {
            // Stores the caller's list itself, so later changes by the caller change the output.
            this.folderIds = folderIds;
        }

        /// <summary>
        /// Initializes a new instance of the SearchFolderParameters class.
        /// </summary>
        /// <param name="folderIds">A folder identifieres to search.</param>
        /// <param name="restriction">The search restriction for the search folder.</param>
        public SearchFolderParameters(IList<FolderId> folderIds, Restriction restriction)
        {
            this.folderIds = folderIds;
            this.restriction = restriction;
        }

        /// <summary>
        /// Initializes a new instance of the SearchFolderParameters class.
        /// </summary>
        /// <param name="folderIds">A folder identifieres to search.</param>
        /// <param name="restriction">The search restriction for the search folder.</param>
        /// <param name="traversal">Enum value specifies the depth to traverse during a search for criteria.</param>
        public SearchFolderParameters(IList<FolderId> folderIds, Restriction restriction, SearchFolderTraversal traversal)
        {
            this.folderIds = folderIds;
            this.restriction = restriction;
            this.traversal = traversal;
        }

        public override string ToString()
        {
            // The Traversal attribute is always written, using EnumUtil's string for the current
            // value; an unset traversal writes the string for the enum's default value.
            string value = "<t:SearchParameters Traversal=\"" + EnumUtil.ParseSearchFolderTraversal(traversal) + "\" >";
            
            if (restriction != null)
            {
                // Restriction.ToString supplies the inner markup, which is inserted without
                // escaping.
                value += "<t:Restriction>" + restriction.ToString() + "</t:Restriction>";
            }

            // A null or empty folder list omits BaseFolderIds entirely; two ids give one
            // BaseFolderIds element with two children.
            if (folderIds != null && folderIds.Count > 0)
            {                
                value += "<t:BaseFolderIds>";

                for (int i = 0; i < folderIds.Count; i++)
                {
                    value += folderIds[i].ToXml();
                }
                
                value += "</t:BaseFolderIds>";
            }

            value += "</t:SearchParameters>";

            return value;
        }

        public IList<FolderId> FolderIds
        {
            // No setter, so the list can only be replaced through a constructor or edited in
            // place.
            get { return folderIds; }
            
        }

        public Restriction Restriction
        {
            get { return restriction; }
            set { restriction = value; }
        }

        public SearchFolderTraversal Traversal
        {
            get { return traversal; }
            set { traversal = value; }
        }
    }
}
