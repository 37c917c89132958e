#region ~ Class Description ~

// Represents a collection of deployment exclusions

#endregion

#region ~ Using ~

using System.Collections.Generic;
using System.Data;
using System.Linq;
using Evtalor.DataAccessShared;

#endregion

namespace Evtalor.EmailSignatureManager.Shared.Models
{
    /// <summary>
    /// Represents  collection of deployment exclusions
    /// </summary>
    public class DeploymentExclusionCollection : DataObjectCollectionBase<DeploymentExclusion, string>
    {
        #region ~ Constructors ~

        /// <summary>
        /// Initialises a new instance of the <see cref="DeploymentExclusionCollection" /> class
        /// </summary>
        internal DeploymentExclusionCollection() : base()
        {
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="DeploymentExclusionCollection" /> class
        /// </summary>
        /// <param name="capacity">The initial capacity of the collection</param>
        internal DeploymentExclusionCollection(int capacity) : base(capacity)
        {
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="DeploymentExclusionCollection" /> class
        /// </summary>
        /// <param name="reader">The <see cref="IDataReader" /> to initialise from</param>
        internal DeploymentExclusionCollection(IDataReader reader) : base()
        {
            // Each record read becomes one exclusion. The reader is left positioned after the last
            // row and is not closed here.
            while (reader.Read())
            {
                var signingFormat = new DeploymentExclusion(reader);

                ProtectedAdd(signingFormat);
            }
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="DeploymentExclusionCollection" /> class
        /// </summary>
        /// <param name="collection">The collection to initialise from</param>
        public DeploymentExclusionCollection(IEnumerable<DeploymentExclusion> collection)
        {
            // Items from the typed sequence are added as given. Nothing in this constructor
            // filters them.
            ProtectedAddRange(collection);
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="DeploymentExclusionCollection" /> class
        /// </summary>
        /// <param name="collection">The collection to initialise from</param>
        public DeploymentExclusionCollection(System.Collections.IEnumerable collection)
        {
            foreach (var exclusion in collection)
            {
                // Items of any other type in the untyped sequence are silently skipped. No
                // exception is thrown for them.
                if (exclusion is DeploymentExclusion typedExclusion)
                {
                    ProtectedAdd(typedExclusion);
                }
            }
        }

        #endregion
    }
}
