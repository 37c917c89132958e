using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Evtalor.RuntimeSupport;
using Evtalor.DataAccessShared;

namespace Evtalor.EmailSignatureManager.Shared.Models
{
    /// <summary>
    /// 	Represents a strongly-typed collection of <see cref="UserGroup"/> objects
    /// </summary>
    public class UserGroupCollection : DataObjectCollectionBase<UserGroup, string>
    {
        /// <summary>
        /// True when the last SortByOrdinal assigned ordinals instead of sorting by them.
        /// </summary>
        private bool _appliedDefaultSortOrder;

        #region Constructor

        internal UserGroupCollection()
        {
        }

        /// <summary>
        /// Initialises a new instance of the UserGroupCollection class as a wrapper for the specified array items
        /// </summary>
        /// <param name="capacity">
        /// 	The number of items the collection can initially hold
        /// </param>
        internal UserGroupCollection(int capacity)
            : base(capacity)
        {
        }

        internal UserGroupCollection(IDataReader reader, RuleBasedGroupCollection ruleBasedGroups)
            : this()
        {
            while (reader.Read())
            {
                UserGroup group = new UserGroup(reader, ruleBasedGroups);
                this.ProtectedAdd(group);
            }
        }

        /// <summary>
        /// Initialises a new instance of the UserGroupCollection class based on the specified items
        /// </summary>
        /// <param name="collection">
        /// 	A collection containing the initial set of the collection
        /// </param>
        public UserGroupCollection(IEnumerable<UserGroup> collection)
            : this()
        {
            this.ProtectedAddRange(collection);
        }

        /// <summary>
        /// Initialises a new instance of the UserGroupCollection class based on the specified items
        /// </summary>
        /// <param name="collection">
        /// 	A collection containing the initial set of the collection
        /// </param>
        public UserGroupCollection(IEnumerable collection)
            : this()
        {
            // Items that are not UserGroup instances, including null, are skipped silently.
            foreach (object item in collection)
            {
                UserGroup castItem = item as UserGroup;
                if (castItem != null)
                    this.ProtectedAdd(castItem);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Sorts the collection by the 'ordinal' value of the groups in it, where available
        /// </summary>
        public void SortByOrdinal()
        {
            // If even one group has no ordinal (0), the stored order is treated as unreliable, and
            // every group is renumbered from 1 in its current order instead of being sorted.
            bool noOrdinals = this.Any(c => c.Ordinal == 0);

            if (noOrdinals)
            {
                int count = this.mItems.Count;
                for (int i = 0; i < count; i++)
                {
                    UserGroup item = this.mItems[i];
                    item.Ordinal = (i + 1);
                    // Renumbering is not treated as a user edit, so the groups are not flagged for
                    // saving by it. For example, three groups become ordinals 1, 2 and 3 and stay
                    // unchanged.
                    item.MarkUnchanged();
                }

                this._appliedDefaultSortOrder = true;
            }
            else
            {
                // List.Sort is not stable, so groups with equal ordinals may end up in any
                // relative order.
                this.mItems.Sort(
                    delegate(UserGroup x, UserGroup y)
                    {
                        return x.Ordinal.CompareTo(y.Ordinal);
                    });

                this._appliedDefaultSortOrder = false;
            }
        }

        /// <summary>
        /// Rewrites each group's settings and template lists against the given templates before
        /// base.Import saves them. Groups are changed in place, even when the import fails.
        /// </summary>
        internal bool Import(DataChangeManager manager, TemplateCollection templates)
        {
            foreach (UserGroup group in this)
            {
                group.Settings = DeploymentData.UpdateSettings(group.Settings, templates);
                group.Templates = DeploymentData.UpdateTemplateLists(group.Templates, templates);
            }

            return base.Import(manager);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets a value indicating whether the default sort order was applied by the last sort
        /// </summary>
        public bool AppliedDefaultSortOrder
        {
            get { return this._appliedDefaultSortOrder; }
        }

        #endregion
    }
}
