using System.Collections.Generic;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents a property path that describes a property of a meeting response.
    /// </summary>
    public class MeetingResponsePropertyPath : MeetingMessagePropertyPath
    {
        /// <summary>
        /// Filled once by the static constructor and never changed afterwards; callers only ever
        /// see copies of it.
        /// </summary>
        private static IList<PropertyPath> propertyPathsList;

        static MeetingResponsePropertyPath()
        {
            propertyPathsList = new List<PropertyPath>();

            // Copies the base class paths because a meeting response adds no paths of its own
            // here.
            for (int i = 0; i < MeetingMessagePropertyPath.AllPropertyPaths.Count; i++)
            {
                propertyPathsList.Add(MeetingMessagePropertyPath.AllPropertyPaths[i]);
            }
        }

        internal MeetingResponsePropertyPath()
        {
        }

        /// <summary>
        /// List of all of the property paths of the Exchange object.
        /// </summary>
        public static IList<PropertyPath> AllPropertyPaths
        {
            get
            {
                // Returns a fresh list on each call, so a caller that adds or removes entries
                // cannot change the shared list.
                IList<PropertyPath> returnList = new List<PropertyPath>();

                for (int i = 0; i < propertyPathsList.Count; i++)
                {
                    returnList.Add(propertyPathsList[i]);
                }

                return returnList;
            }
        }
    }
}
