using System;
using System.Collections.Generic;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents the appointment property path.
    /// </summary>
    public class AppointmentPropertyPath : ItemPropertyPath
    {
        /// <summary>
        /// Represents the appointment ReminderNextTime property.
        /// </summary>
        public static readonly UnindexedPropertyPath ReminderNextTime = new UnindexedPropertyPath("item:ReminderNextTime");

        /// <summary>
        /// Represents the appointment StartWallClock property.
        /// </summary>
        public static readonly UnindexedPropertyPath StartWallClock = new UnindexedPropertyPath("calendar:StartWallClock");

        /// <summary>
        /// Represents the appointment EndWallClock property.
        /// </summary>
        public static readonly UnindexedPropertyPath EndWallClock = new UnindexedPropertyPath("calendar:EndWallClock");

        /// <summary>
        /// Represents the appointment UID property.
        /// </summary>
        public static readonly UnindexedPropertyPath Uid = new UnindexedPropertyPath("calendar:UID");

        /// <summary>
        /// Represents the appointment RecurrenceId property.
        /// </summary>
        public static readonly UnindexedPropertyPath RecurrenceId = new UnindexedPropertyPath("calendar:RecurrenceId");

        /// <summary>
        /// Represents the appointment DateTimeStamp property.
        /// </summary>
        public static readonly UnindexedPropertyPath DateTimeStamp = new UnindexedPropertyPath("calendar:DateTimeStamp");

        /// <summary>
        /// Represents the appointment StartTime property.
        /// </summary>
        public static readonly UnindexedPropertyPath StartTime = new UnindexedPropertyPath("calendar:Start");

        /// <summary>
        /// Represents the appointment EndTime property.
        /// </summary>
        public static readonly UnindexedPropertyPath EndTime = new UnindexedPropertyPath("calendar:End");

        /// <summary>
        /// Represents the appointment OriginalStartTime property.
        /// </summary>
        public static readonly UnindexedPropertyPath OriginalStartTime = new UnindexedPropertyPath("calendar:OriginalStart");

        /// <summary>
        /// Represents the appointment IsAllDayEvent property.
        /// </summary>
        public static readonly UnindexedPropertyPath IsAllDayEvent = new UnindexedPropertyPath("calendar:IsAllDayEvent");

        /// <summary>
        /// Represents the appointment LegacyFreeBusyStatus property.
        /// </summary>
        public static readonly UnindexedPropertyPath LegacyFreeBusyStatus = new UnindexedPropertyPath("calendar:LegacyFreeBusyStatus");

        /// <summary>
        /// Represents the appointment Location property.
        /// </summary>
        public static readonly UnindexedPropertyPath Location = new UnindexedPropertyPath("calendar:Location");

        /// <summary>
        /// Represents the appointment When property.
        /// </summary>
        public static readonly UnindexedPropertyPath When = new UnindexedPropertyPath("calendar:When");

        /// <summary>
        /// Represents the appointment IsMeeting property.
        /// </summary>
        public static readonly UnindexedPropertyPath IsMeeting = new UnindexedPropertyPath("calendar:IsMeeting");

        /// <summary>
        /// Represents the appointment IsCancelled property.
        /// </summary>
        public static readonly UnindexedPropertyPath IsCancelled = new UnindexedPropertyPath("calendar:IsCancelled");

        /// <summary>
        /// Represents the appointment IsRecurring property.
        /// </summary>
        public static readonly UnindexedPropertyPath IsRecurring = new UnindexedPropertyPath("calendar:IsRecurring");

        /// <summary>
        /// Represents the appointment MeetingRequestWasSent property.
        /// </summary>
        public static readonly UnindexedPropertyPath MeetingRequestWasSent = new UnindexedPropertyPath("calendar:MeetingRequestWasSent");

        /// <summary>
        /// Represents the appointment IsResponseRequested property.
        /// </summary>
        public static readonly UnindexedPropertyPath IsResponseRequested = new UnindexedPropertyPath("calendar:IsResponseRequested");

        /// <summary>
        /// Represents the appointment InstanceType property.
        /// </summary>
        public static readonly UnindexedPropertyPath InstanceType = new UnindexedPropertyPath("calendar:CalendarItemType");

        /// <summary>
        /// Represents the appointment MyResponse property.
        /// </summary>
        public static readonly UnindexedPropertyPath MyResponse = new UnindexedPropertyPath("calendar:MyResponseType");

        /// <summary>
        /// Represents the appointment Organizer property.
        /// </summary>
        public static readonly UnindexedPropertyPath Organizer = new UnindexedPropertyPath("calendar:Organizer");

        /// <summary>
        /// Represents the appointment RequiredAttendees property.
        /// </summary>
        public static readonly UnindexedPropertyPath RequiredAttendees = new UnindexedPropertyPath("calendar:RequiredAttendees");

        /// <summary>
        /// Represents the appointment OptionalAttendees property.
        /// </summary>
        public static readonly UnindexedPropertyPath OptionalAttendees = new UnindexedPropertyPath("calendar:OptionalAttendees");

        /// <summary>
        /// Represents the appointment Resources property.
        /// </summary>
        public static readonly UnindexedPropertyPath Resources = new UnindexedPropertyPath("calendar:Resources");

        /// <summary>
        /// Represents the appointment ConflictingMeetingCount property.
        /// </summary>
        public static readonly UnindexedPropertyPath ConflictingMeetingCount = new UnindexedPropertyPath("calendar:ConflictingMeetingCount");

        /// <summary>
        /// Represents the appointment AdjacentMeetingCount property.
        /// </summary>
        public static readonly UnindexedPropertyPath AdjacentMeetingCount = new UnindexedPropertyPath("calendar:AdjacentMeetingCount");

        /// <summary>
        /// Represents the appointment ConflictingMeetings property.
        /// </summary>
        public static readonly UnindexedPropertyPath ConflictingMeetings = new UnindexedPropertyPath("calendar:ConflictingMeetings");

        /// <summary>
        /// Represents the appointment AdjacentMeetings property.
        /// </summary>
        public static readonly UnindexedPropertyPath AdjacentMeetings = new UnindexedPropertyPath("calendar:AdjacentMeetings");

        /// <summary>
        /// Represents the appointment Duration property.
        /// </summary>
        public static readonly UnindexedPropertyPath Duration = new UnindexedPropertyPath("calendar:Duration");

        /// <summary>
        /// Represents the appointment TimeZone property.
        /// </summary>
        public static readonly UnindexedPropertyPath TimeZone = new UnindexedPropertyPath("calendar:TimeZone");

        /// <summary>
        /// Represents the appointment ReplyTime property.
        /// </summary>
        public static readonly UnindexedPropertyPath ReplyTime = new UnindexedPropertyPath("calendar:AppointmentReplyTime");

        /// <summary>
        /// Represents the appointment SequenceNumber property.
        /// </summary>
        public static readonly UnindexedPropertyPath SequenceNumber = new UnindexedPropertyPath("calendar:AppointmentSequenceNumber");

        /// <summary>
        /// Represents the appointment State property.
        /// </summary>
        public static readonly UnindexedPropertyPath State = new UnindexedPropertyPath("calendar:AppointmentState");

        /// <summary>
        /// Represents the appointment Recurrence property.
        /// </summary>
        public static readonly UnindexedPropertyPath Recurrence = new UnindexedPropertyPath("calendar:Recurrence");

        /// <summary>
        /// Represents the appointment FirstOccurrence property.
        /// </summary>
        public static readonly UnindexedPropertyPath FirstOccurrence = new UnindexedPropertyPath("calendar:FirstOccurrence");

        /// <summary>
        /// Represents the appointment LastOccurrence property.
        /// </summary>
        public static readonly UnindexedPropertyPath LastOccurrence = new UnindexedPropertyPath("calendar:LastOccurrence");

        /// <summary>
        /// Represents the appointment ModifiedOccurrences property.
        /// </summary>
        public static readonly UnindexedPropertyPath ModifiedOccurrences = new UnindexedPropertyPath("calendar:ModifiedOccurrences");

        /// <summary>
        /// Represents the appointment DeletedOccurrences property.
        /// </summary>
        public static readonly UnindexedPropertyPath DeletedOccurrences = new UnindexedPropertyPath("calendar:DeletedOccurrences");

        /// <summary>
        /// Represents the appointment MeetingTimeZone property.
        /// </summary>
        public static readonly UnindexedPropertyPath MeetingTimeZone = new UnindexedPropertyPath("calendar:MeetingTimeZone");

        /// <summary>
        /// Represents the appointment StartTimeZone property.
        /// </summary>
        public static readonly UnindexedPropertyPath StartTimeZone = new UnindexedPropertyPath("calendar:StartTimeZone");

        /// <summary>
        /// Represents the appointment EndTimeZone property.
        /// </summary>
        public static readonly UnindexedPropertyPath EndTimeZone = new UnindexedPropertyPath("calendar:EndTimeZone");

        /// <summary>
        /// Represents the appointment ConferenceType property.
        /// </summary>
        public static readonly UnindexedPropertyPath ConferenceType = new UnindexedPropertyPath("calendar:ConferenceType");

        /// <summary>
        /// Represents the appointment AllowNewTimeProposal property.
        /// </summary>
        public static readonly UnindexedPropertyPath AllowNewTimeProposal = new UnindexedPropertyPath("calendar:AllowNewTimeProposal");

        /// <summary>
        /// Represents the appointment IsOnlineMeeting property.
        /// </summary>
        public static readonly UnindexedPropertyPath IsOnlineMeeting = new UnindexedPropertyPath("calendar:IsOnlineMeeting");

        /// <summary>
        /// Represents the appointment MeetingWorkspaceUrl property.
        /// </summary>
        public static readonly UnindexedPropertyPath MeetingWorkspaceUrl = new UnindexedPropertyPath("calendar:MeetingWorkspaceUrl");

        /// <summary>
        /// Represents the appointment NetShowUrl property.
        /// </summary>
        public static readonly UnindexedPropertyPath NetShowUrl = new UnindexedPropertyPath("calendar:NetShowUrl");

        /// <summary>
        /// Represents the appointment EnhancedLocation property.
        /// </summary>
        public static readonly UnindexedPropertyPath EnhancedLocation = new UnindexedPropertyPath("calendar:EnhancedLocation");

        /// <summary>
        /// Represents the appointment JoinOnlineMeetingUrl property.
        /// </summary>
        public static readonly UnindexedPropertyPath JoinOnlineMeetingUrl = new UnindexedPropertyPath("calendar:JoinOnlineMeetingUrl");

        /// <summary>
        /// Represents the appointment OnlineMeetingSettings property.
        /// </summary>
        public static readonly UnindexedPropertyPath OnlineMeetingSettings = new UnindexedPropertyPath("calendar:OnlineMeetingSettings");




        /// <summary>
        /// Represents the appointment IsPrivate extended property.
        /// </summary>
        public static readonly PropertyId IsPrivate = new PropertyId(34054, StandardPropertySet.Common, MapiPropertyType.Boolean);

        /// <summary>
        /// Represents the appointment BusyStatus extended property.
        /// </summary>
        public static readonly PropertyId BusyStatus = new PropertyId(33285, StandardPropertySet.Appointment, MapiPropertyType.Integer);

        /// <summary>
        /// Represents the appointment MeetingStatus extended property.
        /// </summary>
        public static readonly PropertyId MeetingStatus = new PropertyId(33303, StandardPropertySet.Appointment, MapiPropertyType.Integer);

        /// <summary>
        /// Represents the appointment ResponseStatus extended property.
        /// </summary>
        public static readonly PropertyId ResponseStatus = new PropertyId(33304, StandardPropertySet.Appointment, MapiPropertyType.Integer);

        /// <summary>
        /// Represents the appointment CommonStartTime extended property.
        /// </summary>
        public static readonly PropertyId CommonStartTime = new PropertyId(34070, StandardPropertySet.Common, MapiPropertyType.SystemTime);

        /// <summary>
        /// Represents the appointment CommonEndTime extended property.
        /// </summary>
        public static readonly PropertyId CommonEndTime = new PropertyId(34071, StandardPropertySet.Common, MapiPropertyType.SystemTime);

        /// <summary>
        /// Represents the appointment ReminderOverrideDefault extended property.
        /// </summary>
        public static readonly PropertyId ReminderOverrideDefault = new PropertyId(34076, StandardPropertySet.Common, MapiPropertyType.Boolean);

        /// <summary>
        /// Represents the appointment ReminderPlaySound extended property.
        /// </summary>
        public static readonly PropertyId ReminderPlaySound = new PropertyId(34078, StandardPropertySet.Common, MapiPropertyType.Boolean);

        /// <summary>
        /// Represents the appointment ReminderSoundFile extended property.
        /// </summary>
        public static readonly PropertyId ReminderSoundFile = new PropertyId(34079, StandardPropertySet.Common, MapiPropertyType.String);

        /// <summary>
        /// Represents the appointment Label extended property.
        /// </summary>
        public static readonly PropertyId Label = new PropertyId(33300, StandardPropertySet.Appointment, MapiPropertyType.Integer);

        /// <summary>
        /// Represents the appointment RecurrencePattern extended property.
        /// </summary>
        public static readonly PropertyId RecurrencePattern = new PropertyId(33330, StandardPropertySet.Appointment, MapiPropertyType.String);

        /// <summary>
        /// Represents the appointment RecurrenceStart extended property.
        /// </summary>
        public static readonly PropertyId RecurrenceStart = new PropertyId(33333, StandardPropertySet.Appointment, MapiPropertyType.SystemTime);

        /// <summary>
        /// Represents the appointment RecurrenceEnd extended property.
        /// </summary>
        public static readonly PropertyId RecurrenceEnd = new PropertyId(33334, StandardPropertySet.Appointment, MapiPropertyType.SystemTime);

        /// <summary>
        /// Represents the appointment Priority extended property.
        /// </summary>
        public static readonly PropertyTag Priority = MapiPropertyTag.PR_PRIORITY;

        /// <summary>
        /// Represents the appointment BodyRtf extended property.
        /// </summary>
        public static readonly PropertyTag BodyRtf = MapiPropertyTag.PR_RTF_COMPRESSED;




        /// <summary>
        /// Filled once by the static constructor and never changed afterwards, so readers need no
        /// lock.
        /// </summary>
        private static IList<PropertyPath> propertyPathsList;

        /// <summary>
        /// Represents a collection of all properties.
        /// </summary>
        public static IList<PropertyPath> AllPropertyPaths
        {
            // Each call builds a new list, so a caller changing the result does not change the
            // shared list.
            get
            {
                IList<PropertyPath> paths = new List<PropertyPath>();

                for (int i = 0; i < propertyPathsList.Count; i++)
                {
                    paths.Add(propertyPathsList[i]);
                }

                return paths;
            }
        }

        /// <summary>
        /// Runs once, before the first use of this class, and starts from the base item paths so
        /// the appointment list is a superset of them.
        /// </summary>
        static AppointmentPropertyPath()
        {
            propertyPathsList = new List<PropertyPath>();

            // The base getter is read twice on each pass; if it builds a new list per call, as
            // this class does, that costs one list per access.
            for (int i = 0; i < ItemPropertyPath.AllPropertyPaths.Count; i++)
            {
                propertyPathsList.Add(ItemPropertyPath.AllPropertyPaths[i]);
            }

            // These four base paths are added again here; if the base list already has them they
            // appear twice in AllPropertyPaths.
            propertyPathsList.Add(ItemPropertyPath.MimeContent);
            propertyPathsList.Add(ItemPropertyPath.ReminderDueBy);
            propertyPathsList.Add(ItemPropertyPath.ReminderIsSet);
            propertyPathsList.Add(ItemPropertyPath.ReminderMinutesBeforeStart);


            // ReminderNextTime, StartWallClock, EndWallClock, EnhancedLocation,
            // JoinOnlineMeetingUrl and OnlineMeetingSettings are declared above but not added, so
            // AllPropertyPaths leaves them out.
            propertyPathsList.Add(Uid);
            propertyPathsList.Add(RecurrenceId);
            propertyPathsList.Add(DateTimeStamp);
            propertyPathsList.Add(StartTime);
            propertyPathsList.Add(EndTime);
            propertyPathsList.Add(OriginalStartTime);
            propertyPathsList.Add(IsAllDayEvent);
            propertyPathsList.Add(LegacyFreeBusyStatus);
            propertyPathsList.Add(Location);
            propertyPathsList.Add(When);
            propertyPathsList.Add(IsMeeting);
            propertyPathsList.Add(IsCancelled);
            propertyPathsList.Add(IsRecurring);
            propertyPathsList.Add(MeetingRequestWasSent);
            propertyPathsList.Add(IsResponseRequested);
            propertyPathsList.Add(InstanceType);
            propertyPathsList.Add(MyResponse);
            propertyPathsList.Add(Organizer);
            propertyPathsList.Add(RequiredAttendees);
            propertyPathsList.Add(OptionalAttendees);
            propertyPathsList.Add(Resources);
            propertyPathsList.Add(ConflictingMeetingCount);
            propertyPathsList.Add(AdjacentMeetingCount);
            propertyPathsList.Add(ConflictingMeetings);
            propertyPathsList.Add(AdjacentMeetings);
            propertyPathsList.Add(Duration);
            propertyPathsList.Add(TimeZone);
            propertyPathsList.Add(ReplyTime);
            propertyPathsList.Add(SequenceNumber);
            propertyPathsList.Add(State);
            propertyPathsList.Add(Recurrence);
            propertyPathsList.Add(FirstOccurrence);
            propertyPathsList.Add(LastOccurrence);
            propertyPathsList.Add(ModifiedOccurrences);
            propertyPathsList.Add(DeletedOccurrences);
            propertyPathsList.Add(MeetingTimeZone);
            propertyPathsList.Add(StartTimeZone);
            propertyPathsList.Add(EndTimeZone);
            propertyPathsList.Add(ConferenceType);
            propertyPathsList.Add(AllowNewTimeProposal);
            propertyPathsList.Add(IsOnlineMeeting);
            propertyPathsList.Add(MeetingWorkspaceUrl);
            propertyPathsList.Add(NetShowUrl);

            // Extended properties and tags are stored alongside the unindexed paths, which
            // requires PropertyId and PropertyTag to derive from PropertyPath.
            propertyPathsList.Add(IsPrivate);
            propertyPathsList.Add(BusyStatus);
            propertyPathsList.Add(MeetingStatus);
            propertyPathsList.Add(ResponseStatus);
            propertyPathsList.Add(CommonStartTime);
            propertyPathsList.Add(CommonEndTime);
            propertyPathsList.Add(ReminderOverrideDefault);
            propertyPathsList.Add(ReminderPlaySound);
            propertyPathsList.Add(ReminderSoundFile);
            propertyPathsList.Add(Label);
            propertyPathsList.Add(RecurrencePattern);
            propertyPathsList.Add(RecurrenceStart);
            propertyPathsList.Add(RecurrenceEnd);
            propertyPathsList.Add(Priority);
            propertyPathsList.Add(BodyRtf);
        }

        /// <summary>
        /// Internal, so outside code uses only the static members.
        /// </summary>
        internal AppointmentPropertyPath()
        { 
        }
    }
}
