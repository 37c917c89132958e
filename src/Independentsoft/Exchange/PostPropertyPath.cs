using System.Collections.Generic;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents an absolute or a search property path. Since Exchange Server 2007. 
    /// </summary>
    public class PostPropertyPath : ItemPropertyPath
    {
        /// <summary>Indicates the conversation index.</summary>
        public static readonly UnindexedPropertyPath ConversationIndex = new UnindexedPropertyPath("message:ConversationIndex");

        /// <summary>Indicates the conversation topic.</summary>
        public static readonly UnindexedPropertyPath ConversationTopic = new UnindexedPropertyPath("message:ConversationTopic");

        /// <summary>Indicates the sender.</summary>
        public static readonly UnindexedPropertyPath From = new UnindexedPropertyPath("message:From");

        /// <summary>Indicates the Internet message identifier.</summary>
        public static readonly UnindexedPropertyPath InternetMessageId = new UnindexedPropertyPath("message:InternetMessageId");

        /// <summary>Indicates if the item has been read. Read items can have a status of either true or false.</summary>
        public static readonly UnindexedPropertyPath IsRead = new UnindexedPropertyPath("message:IsRead");

        /// <summary>Indicates the posted time.</summary>
        public static readonly UnindexedPropertyPath PostedTime = new UnindexedPropertyPath("postitem:PostedTime");

        /// <summary>Indicates the references.</summary>
        public static readonly UnindexedPropertyPath References = new UnindexedPropertyPath("message:References");

        /// <summary>Indicates the sender.</summary>
        public static readonly UnindexedPropertyPath Sender = new UnindexedPropertyPath("message:Sender");

        private static IList<PropertyPath> propertyPathsList;

        /// <summary>
        /// Runs once per AppDomain. It copies the base item paths first and then adds the
        /// post-specific ones, so the order is the base paths followed by these eight.
        /// </summary>
        static PostPropertyPath()
        {
            propertyPathsList = new List<PropertyPath>();

            // The base list is copied rather than shared, so adding post paths never changes
            // ItemPropertyPath.AllPropertyPaths.
            for (int i = 0; i < ItemPropertyPath.AllPropertyPaths.Count; i++)
            {
                propertyPathsList.Add(ItemPropertyPath.AllPropertyPaths[i]);
            }

            propertyPathsList.Add(ConversationIndex);
            propertyPathsList.Add(ConversationTopic);
            propertyPathsList.Add(From);
            propertyPathsList.Add(InternetMessageId);            
            propertyPathsList.Add(IsRead);
            propertyPathsList.Add(PostedTime);
            propertyPathsList.Add(References);
            propertyPathsList.Add(Sender);
        }

        internal PostPropertyPath()
        {
        }

        /// <summary>
        /// Lists all available property paths for PostPropertyPath class. 
        /// </summary>
        public static IList<PropertyPath> AllPropertyPaths
        {
            get
            {
                // Each call returns a new copy, so callers can change the list without affecting
                // the static set.
                IList<PropertyPath> list = new List<PropertyPath>();

                for (int i = 0; i < propertyPathsList.Count; i++)
                {
                    list.Add(propertyPathsList[i]);
                }

                return list;
            }
        }
    }
}
