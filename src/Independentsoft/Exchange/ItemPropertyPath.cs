/*
 * Defines the property paths that name the fields every item has ("item:" in the EWS schema), and
 * keeps one static list of them. The item kinds derive from this class, start their own lists
 * from AllPropertyPaths and add their fields; message and task add the reminder and MIME paths
 * themselves, so those are kept out of this list.
 */
using System.Collections.Generic;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Holds no instance state. Everything it offers is the static path fields and the list behind
    /// AllPropertyPaths, all built once when the type is first used.
    /// </summary>
    public class ItemPropertyPath
    {
        /// <summary>
        /// Each field is one shared instance built from its "item:" string. The static constructor
        /// adds these same objects to the list, so an entry in AllPropertyPaths and the matching
        /// field are the same reference.
        /// </summary>
        public static readonly UnindexedPropertyPath ArchiveTag = new UnindexedPropertyPath("item:ArchiveTag");
        public static readonly UnindexedPropertyPath Attachments = new UnindexedPropertyPath("item:Attachments");
        public static readonly UnindexedPropertyPath BlockStatus = new UnindexedPropertyPath("item:BlockStatus");
        public static readonly UnindexedPropertyPath Body = new UnindexedPropertyPath("item:Body");
        public static readonly UnindexedPropertyPath ConversationId = new UnindexedPropertyPath("item:ConversationId");
        public static readonly UnindexedPropertyPath EffectiveRights = new UnindexedPropertyPath("item:EffectiveRights");
        public static readonly UnindexedPropertyPath Flag = new UnindexedPropertyPath("item:Flag");
        public static readonly UnindexedPropertyPath GroupingAction = new UnindexedPropertyPath("item:GroupingAction");
        public static readonly UnindexedPropertyPath HasAttachments = new UnindexedPropertyPath("item:HasAttachments");
        public static readonly UnindexedPropertyPath HasBlockedImages = new UnindexedPropertyPath("item:HasBlockedImages");
        public static readonly UnindexedPropertyPath IconIndex = new UnindexedPropertyPath("item:IconIndex");
        public static readonly UnindexedPropertyPath InstanceKey = new UnindexedPropertyPath("item:InstanceKey");
        public static readonly UnindexedPropertyPath IsAssociated = new UnindexedPropertyPath("item:IsAssociated");
        /// <summary>
        /// MimeContent is declared here but never added to the list, so AllPropertyPaths does not
        /// request it. A shape that needs it must add this field itself.
        /// </summary>
        public static readonly UnindexedPropertyPath MimeContent = new UnindexedPropertyPath("item:MimeContent");
        public static readonly UnindexedPropertyPath NextPredictedAction = new UnindexedPropertyPath("item:NextPredictedAction");
        public static readonly UnindexedPropertyPath Preview = new UnindexedPropertyPath("item:Preview");
        /// <summary>
        /// The three reminder paths are also left out of the list. They reach a request only when a
        /// caller adds them.
        /// </summary>
        public static readonly UnindexedPropertyPath ReminderDueBy = new UnindexedPropertyPath("item:ReminderDueBy");
        public static readonly UnindexedPropertyPath ReminderIsSet = new UnindexedPropertyPath("item:ReminderIsSet");
        public static readonly UnindexedPropertyPath ReminderMinutesBeforeStart = new UnindexedPropertyPath("item:ReminderMinutesBeforeStart");
        public static readonly UnindexedPropertyPath RetentionDate = new UnindexedPropertyPath("item:RetentionDate");
        /// <summary>
        /// The field name and the path differ: this requests "item:PolicyTag", and Message.Parse
        /// reads the PolicyTag element into its retention tag.
        /// </summary>
        public static readonly UnindexedPropertyPath RetentionTag = new UnindexedPropertyPath("item:PolicyTag");
        public static readonly UnindexedPropertyPath StoreEntryId = new UnindexedPropertyPath("item:StoreEntryId");
        public static readonly UnindexedPropertyPath TextBody = new UnindexedPropertyPath("item:TextBody");
        public static readonly UnindexedPropertyPath UniqueBody = new UnindexedPropertyPath("item:UniqueBody");
        public static readonly UnindexedPropertyPath WebClientEditFormQueryString = new UnindexedPropertyPath("item:WebClientEditFormQueryString");
        public static readonly UnindexedPropertyPath WebClientReadFormQueryString = new UnindexedPropertyPath("item:WebClientReadFormQueryString");
        /// <summary>
        /// Callers name it in folder restrictions, where the display name is the folder's.
        /// </summary>
        public static readonly UnindexedPropertyPath DisplayName = new UnindexedPropertyPath("folder:DisplayName");

        /// <summary>
        /// Filled only by the static constructor and never handed out. AllPropertyPaths copies it,
        /// so callers cannot change its contents.
        /// </summary>
        private static IList<PropertyPath> propertyPathsList = new List<PropertyPath>();

        /// <summary>
        /// C# runs all static field initializers, in text order, before this body, so every path
        /// field is already set when it is added. Adding them from an initializer placed above the
        /// fields would put nulls in the list.
        /// </summary>
        static ItemPropertyPath()
        {
            // These first twelve paths have no public field, so AllPropertyPaths is the only way
            // to reach them. With the twenty-two fields added below, the list holds thirty-four
            // entries. DisplayName, with its folder: prefix, is not among them.
            propertyPathsList.Add(new UnindexedPropertyPath("item:ItemId"));
            propertyPathsList.Add(new UnindexedPropertyPath("item:ParentFolderId"));
            propertyPathsList.Add(new UnindexedPropertyPath("item:ItemClass"));
            propertyPathsList.Add(new UnindexedPropertyPath("item:Subject"));
            propertyPathsList.Add(new UnindexedPropertyPath("item:Sensitivity"));
            propertyPathsList.Add(new UnindexedPropertyPath("item:Categories"));
            propertyPathsList.Add(new UnindexedPropertyPath("item:Importance"));
            propertyPathsList.Add(new UnindexedPropertyPath("item:Size"));
            propertyPathsList.Add(new UnindexedPropertyPath("item:DateTimeCreated"));
            propertyPathsList.Add(new UnindexedPropertyPath("item:LastModifiedName"));
            propertyPathsList.Add(new UnindexedPropertyPath("item:LastModifiedTime"));
            propertyPathsList.Add(new UnindexedPropertyPath("item:Culture"));
            propertyPathsList.Add(ArchiveTag);
            propertyPathsList.Add(Attachments);
            propertyPathsList.Add(BlockStatus);
            propertyPathsList.Add(Body);
            propertyPathsList.Add(ConversationId);
            propertyPathsList.Add(EffectiveRights);
            propertyPathsList.Add(Flag);
            propertyPathsList.Add(GroupingAction);
            propertyPathsList.Add(HasAttachments);
            propertyPathsList.Add(HasBlockedImages);
            propertyPathsList.Add(IconIndex);
            propertyPathsList.Add(InstanceKey);
            propertyPathsList.Add(IsAssociated);
            propertyPathsList.Add(NextPredictedAction);
            propertyPathsList.Add(Preview);
            propertyPathsList.Add(RetentionDate);
            propertyPathsList.Add(RetentionTag);
            propertyPathsList.Add(StoreEntryId);
            propertyPathsList.Add(TextBody);
            propertyPathsList.Add(UniqueBody);
            propertyPathsList.Add(WebClientEditFormQueryString);
            propertyPathsList.Add(WebClientReadFormQueryString);
        }

        /// <summary>
        /// Only code in this assembly can create instances. Everything callers need is static.
        /// </summary>
        internal ItemPropertyPath()
        {
        }

        /// <summary>
        /// Builds a new list on every call, so a caller can change its copy.
        /// </summary>
        public static IList<PropertyPath> AllPropertyPaths
        {
            // Each read builds a fresh list, so two reads return different list objects that hold
            // the same path instances.
            get
            {
                IList<PropertyPath> allPropertyPaths = new List<PropertyPath>();

                // The copy is shallow. Adding or removing entries changes only the caller's list,
                // but the PropertyPath objects in it are the shared static ones.
                for (int i = 0; i < propertyPathsList.Count; i++)
                {
                    allPropertyPaths.Add(propertyPathsList[i]);
                }

                // The order is the order of the Add calls: the inline paths first, then the
                // fields.
                return allPropertyPaths;
            }
        }
    }
}
