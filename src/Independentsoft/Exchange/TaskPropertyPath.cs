/*
 * Defines the property paths that name task fields in service requests, and keeps one static list
 * of every path a task supports. Named task fields use unindexed string paths. Other fields are
 * addressed as extended properties, by a numeric id inside a standard property set plus a MAPI
 * value type, and priority uses a MAPI tag. The static constructor builds the list once, starting
 * from the inherited item paths, and AllPropertyPaths hands each caller a fresh copy.
 */
using System;
using System.Collections.Generic;

namespace Independentsoft.Exchange
{
    public class TaskPropertyPath : ItemPropertyPath
    {
        /// <summary>
        /// Each value carries the "task:" prefix, which sets these paths apart from the generic
        /// item paths inherited from ItemPropertyPath.
        /// </summary>
        public static readonly UnindexedPropertyPath ActualWork = new UnindexedPropertyPath("task:ActualWork");
        public static readonly UnindexedPropertyPath AssignedTime = new UnindexedPropertyPath("task:AssignedTime");
        public static readonly UnindexedPropertyPath BillingInformation = new UnindexedPropertyPath("task:BillingInformation");
        public static readonly UnindexedPropertyPath ChangeCount = new UnindexedPropertyPath("task:ChangeCount");
        public static readonly UnindexedPropertyPath Companies = new UnindexedPropertyPath("task:Companies");
        public static readonly UnindexedPropertyPath CompleteDate = new UnindexedPropertyPath("task:CompleteDate");
        public static readonly UnindexedPropertyPath Contacts = new UnindexedPropertyPath("task:Contacts");
        public static readonly UnindexedPropertyPath DelegationState = new UnindexedPropertyPath("task:DelegationState");
        public static readonly UnindexedPropertyPath Delegator = new UnindexedPropertyPath("task:Delegator");
        public static readonly UnindexedPropertyPath DueDate = new UnindexedPropertyPath("task:DueDate");
        public static readonly UnindexedPropertyPath IsAssignmentEditable = new UnindexedPropertyPath("task:IsAssignmentEditable");
        public static readonly UnindexedPropertyPath Mileage = new UnindexedPropertyPath("task:Mileage");
        public static readonly UnindexedPropertyPath PercentComplete = new UnindexedPropertyPath("task:PercentComplete");
        public static readonly UnindexedPropertyPath Recurrence = new UnindexedPropertyPath("task:Recurrence");
        public static readonly UnindexedPropertyPath StartDate = new UnindexedPropertyPath("task:StartDate");
        public static readonly UnindexedPropertyPath Status = new UnindexedPropertyPath("task:Status");
        public static readonly UnindexedPropertyPath StatusDescription = new UnindexedPropertyPath("task:StatusDescription");
        public static readonly UnindexedPropertyPath TotalWork = new UnindexedPropertyPath("task:TotalWork");
        /// <summary>
        /// Each is addressed by a numeric id inside the Common property set, together with the MAPI
        /// type its value is read and written as.
        /// </summary>
        public static readonly PropertyId IsPrivate = new PropertyId(34054, StandardPropertySet.Common, MapiPropertyType.Boolean);
        public static readonly PropertyId CommonStartDate = new PropertyId(34070, StandardPropertySet.Common, MapiPropertyType.SystemTime);
        public static readonly PropertyId CommonEndDate = new PropertyId(34071, StandardPropertySet.Common, MapiPropertyType.SystemTime);

        public static readonly PropertyId ReminderOverrideDefault = new PropertyId(34076, StandardPropertySet.Common, MapiPropertyType.Boolean);
        public static readonly PropertyId ReminderPlaySound = new PropertyId(34078, StandardPropertySet.Common, MapiPropertyType.Boolean);
        public static readonly PropertyId ReminderSoundFile = new PropertyId(34079, StandardPropertySet.Common, MapiPropertyType.String);
        public static readonly PropertyId ReminderTime = new PropertyId(34050, StandardPropertySet.Common, MapiPropertyType.SystemTime);
       
        /// <summary>
        /// These four belong to the Task property set rather than Common. A named property id only
        /// has meaning inside its set, so the set cannot be swapped.
        /// </summary>
        public static readonly PropertyId Owner = new PropertyId(33055, StandardPropertySet.Task, MapiPropertyType.String);
        public static readonly PropertyId IsTeamTask = new PropertyId(33027, StandardPropertySet.Task, MapiPropertyType.Boolean);
        public static readonly PropertyId IsComplete = new PropertyId(33052, StandardPropertySet.Task, MapiPropertyType.Boolean);
        public static readonly PropertyId IsRecurring = new PropertyId(33062, StandardPropertySet.Task, MapiPropertyType.Boolean);

        /// <summary>
        /// Reuses the shared MAPI tag instead of defining a separate path.
        /// </summary>
        public static readonly PropertyTag Priority = MapiPropertyTag.PR_PRIORITY;

        /// <summary>
        /// Field initializers run in textual order before the static constructor body, so this list
        /// and every path above already exist when the constructor fills it. It is private, so
        /// outside code only ever gets copies.
        /// </summary>
        private static IList<PropertyPath> propertyPathsList = new List<PropertyPath>();

        /// <summary>
        /// Runs once before the type is first used. The resulting order is: inherited item paths,
        /// then the two reminder paths, then the task fields in the order declared above.
        /// </summary>
        static TaskPropertyPath()
        {
            // The ItemPropertyPath qualifier is required here. An unqualified AllPropertyPaths
            // would resolve to this class's own property and read the list while it is still being
            // built.
            for (int i = 0; i < ItemPropertyPath.AllPropertyPaths.Count; i++)
            {
                propertyPathsList.Add(ItemPropertyPath.AllPropertyPaths[i]);
            }

            propertyPathsList.Add(ItemPropertyPath.ReminderDueBy);
            propertyPathsList.Add(ItemPropertyPath.ReminderIsSet);

            propertyPathsList.Add(ActualWork);
            propertyPathsList.Add(AssignedTime);
            propertyPathsList.Add(BillingInformation);
            propertyPathsList.Add(ChangeCount);
            propertyPathsList.Add(Companies);
            propertyPathsList.Add(CompleteDate);
            propertyPathsList.Add(Contacts);
            propertyPathsList.Add(DelegationState);
            propertyPathsList.Add(Delegator);
            propertyPathsList.Add(DueDate);
            propertyPathsList.Add(IsAssignmentEditable);
            propertyPathsList.Add(Mileage);
            propertyPathsList.Add(PercentComplete);
            propertyPathsList.Add(Recurrence);
            propertyPathsList.Add(StartDate);
            propertyPathsList.Add(Status);
            propertyPathsList.Add(StatusDescription);
            propertyPathsList.Add(TotalWork);
            propertyPathsList.Add(IsPrivate);
            propertyPathsList.Add(CommonStartDate);
            propertyPathsList.Add(CommonEndDate);
            propertyPathsList.Add(ReminderOverrideDefault);
            propertyPathsList.Add(ReminderPlaySound);
            propertyPathsList.Add(ReminderSoundFile);
            propertyPathsList.Add(ReminderTime);
            propertyPathsList.Add(Owner);
            propertyPathsList.Add(IsTeamTask);
            propertyPathsList.Add(IsComplete);
            propertyPathsList.Add(IsRecurring);
            propertyPathsList.Add(Priority);
            
        }
        
       
        /// <summary>
        /// Only code in this assembly can create instances. Everything callers need is static.
        /// </summary>
        internal TaskPropertyPath()
        {
        }
        
        /// <summary>
        /// Hides the inherited list with the task list. It builds a new list on every call, so a
        /// caller may add or remove entries without changing the shared list, although the
        /// PropertyPath objects themselves are shared.
        /// </summary>
        public new static IList<PropertyPath> AllPropertyPaths
        {
            get
            {
                IList<PropertyPath> allPropertyPaths = new List<PropertyPath>();

                for (int i = 0; i < propertyPathsList.Count; i++)
                {
                    allPropertyPaths.Add(propertyPathsList[i]);
                }

                return allPropertyPaths;
            }
        }
    }
}
