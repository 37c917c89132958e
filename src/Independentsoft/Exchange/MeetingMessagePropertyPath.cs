using System.Collections.Generic;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Defines meeting message Exchange specific property paths.
    /// </summary>
    public class MeetingMessagePropertyPath : MessagePropertyPath
    {
        /// <summary>
        /// Defines initiator meeting message item id property path.
        /// </summary>
        public static readonly UnindexedPropertyPath AppointmentId = new UnindexedPropertyPath("meeting:AssociatedCalendarItemId");

        /// <summary>
        /// Defines meeting message delegated property path.
        /// </summary>
        public static readonly UnindexedPropertyPath IsDelegated = new UnindexedPropertyPath("meeting:IsDelegated");

        /// <summary>
        /// Defines meeting message out of date property path.
        /// </summary>
        public static readonly UnindexedPropertyPath IsOutOfDate = new UnindexedPropertyPath("meeting:IsOutOfDate");

        /// <summary>
        /// Defines meeting message has been processed property path.
        /// </summary>
        public static readonly UnindexedPropertyPath HasBeenProcessed = new UnindexedPropertyPath("meeting:HasBeenProcessed");

        /// <summary>
        /// Defines meeting message response type property path.
        /// </summary>
        public static readonly UnindexedPropertyPath ResponseType = new UnindexedPropertyPath("meeting:ResponseType");

        /// <summary>
        /// Defines calendar UID property path.
        /// </summary>
        public static readonly UnindexedPropertyPath Uid = new UnindexedPropertyPath("calendar:UID");
      
        /// <summary>
        /// Defines calendar item recurrence ID property path.
        /// </summary>
        public static readonly UnindexedPropertyPath RecurrenceId = new UnindexedPropertyPath("calendar:RecurrenceId");

        /// <summary>
        /// Defines calendar item DateTimeStamp property path.
        /// </summary>
        public static readonly UnindexedPropertyPath DateTimeStamp = new UnindexedPropertyPath("calendar:DateTimeStamp");

        /// <summary>
        /// Holds the inherited message paths followed by the eight meeting paths; it is filled once
        /// and never handed out directly.
        /// </summary>
        private static IList<PropertyPath> propertyPathsList;

        /// <summary>
        /// The base paths are copied first so the combined list keeps their order, with the meeting
        /// paths appended after them.
        /// </summary>
        static MeetingMessagePropertyPath()
        {
            propertyPathsList = new List<PropertyPath>();

            // Reads the base getter once per index; if that getter builds a new list on each call,
            // this loop pays for a full copy on every pass.
            for (int i = 0; i < MessagePropertyPath.AllPropertyPaths.Count; i++)
            {
                propertyPathsList.Add(MessagePropertyPath.AllPropertyPaths[i]);
            }

            // These fields are initialized before the static constructor body runs, so none of the
            // added entries is null.
            propertyPathsList.Add(AppointmentId);
            propertyPathsList.Add(IsDelegated);
            propertyPathsList.Add(IsOutOfDate);
            propertyPathsList.Add(HasBeenProcessed);
            propertyPathsList.Add(ResponseType);
            propertyPathsList.Add(Uid);
            propertyPathsList.Add(RecurrenceId);
            propertyPathsList.Add(DateTimeStamp);
        }

        /// <summary>
        /// Internal so callers cannot create instances; the class only groups the static paths.
        /// </summary>
        internal MeetingMessagePropertyPath() { }

        /// <summary>
        /// Gets all property paths.
        /// </summary>
        public static IList<PropertyPath> AllPropertyPaths
        {
            // Each call builds a fresh list, so a caller that adds or removes entries never
            // changes the shared list or what later callers get.
            get
            {
                IList<PropertyPath> newList = new List<PropertyPath>();

                for (int i = 0; i < propertyPathsList.Count; i++)
                {
                    newList.Add(propertyPathsList[i]);
                }

                return newList;
            }
        }
    }
}
