/*
 * A typed collection of rule-based groups keyed by string, which can be filled from a data reader,
 * a typed sequence or an untyped sequence.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace Evtalor.EmailSignatureManager.Shared.Models
{
    public class RuleBasedGroupCollection : DataObjectCollectionBase<RuleBasedGroup, string>
    {
        internal RuleBasedGroupCollection()
            : base()
        {

        }

        /// <summary>
        /// Creates a <see cref="RuleBasedGroupCollection"></see> and sets its initial capacity.
        /// </summary>
        internal RuleBasedGroupCollection(int capacity)
            : base(capacity)
        {

        }

        internal RuleBasedGroupCollection(IDataReader reader)
            : this()
        {
            // Each row becomes one group through the reader constructor, so every group starts
            // unchanged.
            while (reader.Read())
            {
                var item = new RuleBasedGroup(reader);
                ProtectedAdd(item);
            }
        }

        public RuleBasedGroupCollection(IEnumerable<RuleBasedGroup> collection)
            : this()
        {
            ProtectedAddRange(collection);
        }

        public RuleBasedGroupCollection(IEnumerable collection)
            : this()
        {
            foreach (var item in collection)
            {
                // Items that are not RuleBasedGroup instances, including nulls, are skipped
                // without error.
                var asThisObject = item as RuleBasedGroup;

                if(asThisObject != null)
                {
                    ProtectedAdd(asThisObject);
                }
            }
        }
    }
}
