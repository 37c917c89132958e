using System.Collections.Generic;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Specifies a property of a distribution list as an object.
    /// </summary>
    public class DistributionListPropertyPath : ItemPropertyPath
    {
        //common
        /// <summary>
        /// Represents the display name of a contact as it appears in the Contacts folder.
        /// </summary>
        public static readonly UnindexedPropertyPath FileAs = new UnindexedPropertyPath("contacts:FileAs");
        /// <summary>
        /// Represents the automatic contact source category.
        /// </summary>
        public static readonly UnindexedPropertyPath ContactSource = new UnindexedPropertyPath("contacts:ContactSource");

        //DistributionList
        /// <summary>
        /// Represents a collection of distribution list members.
        /// </summary>
        public static readonly UnindexedPropertyPath Members = new UnindexedPropertyPath("distributionlist:Members");
        
        /// <summary>
        /// Filled once by the static constructor and copied on every read, so callers cannot change
        /// it.
        /// </summary>
        private static IList<PropertyPath> propertyPathsList;

        static DistributionListPropertyPath()
        {
            propertyPathsList = new List<PropertyPath>();

            // Copies the item paths first, then adds FileAs and Members. This makes the list the
            // item paths in their order, followed by those two.
            for (int i = 0; i < ItemPropertyPath.AllPropertyPaths.Count; i++)
            {
                propertyPathsList.Add(ItemPropertyPath.AllPropertyPaths[i]);
            }

            propertyPathsList.Add(FileAs);
            propertyPathsList.Add(Members);
        }

        internal DistributionListPropertyPath()
        {
        }

        /// <summary>
        /// Gets a collection of all fixed distribution list property path. This property is read-only.
        /// </summary>
        public static IList<PropertyPath> AllPropertyPaths
        {
            // Returns a new list on each call; changes to it do not affect later calls.
            get
            {
                IList<PropertyPath> retVal = new List<PropertyPath>();

                for (int i = 0; i < propertyPathsList.Count; i++)
                {
                    retVal.Add(propertyPathsList[i]);
                }

                return retVal;
            }
        }
    }
}
