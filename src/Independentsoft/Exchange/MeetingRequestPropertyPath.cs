namespace Independentsoft.Exchange
{
    /// <summary>
    /// Named fields for meeting requests, extending the meeting message fields. The string-based
    /// UnindexedPropertyPath fields are sent by their string. The C# member name can differ from
    /// that string: InstanceType maps to "calendar:CalendarItemType" and ReplyTime maps to
    /// "calendar:AppointmentReplyTime". Renaming a member is harmless, but editing a string changes
    /// what the server is asked for. PropertyId fields name extended properties by a number within
    /// a property set, plus a value type. The id, the set and the MapiPropertyType must agree for
    /// reads and filters to match. Use the id, the set and the type together.
    /// </summary>
    public class MeetingRequestPropertyPath : MeetingMessagePropertyPath
    {
        /// <summary>
        /// Shared backing list, filled only by the static constructor. It is never handed out
        /// directly; AllPropertyPaths returns copies of it.
        /// </summary>
        private static System.Collections.Generic.IList<PropertyPath> propertyPathsList;

        /// <summary>
        /// Internal so code outside this assembly cannot create instances. The class is used
        /// through its static members.
        /// </summary>
        internal MeetingRequestPropertyPath() : base()
        {
            
        }

        /// <summary>
        /// Runs once, before the first use of any static member of this class. The static readonly
        /// fields below are initialized before this body runs, even though they are declared later
        /// in the file, so none of the Add calls sees null. Moving those fields into this body
        /// after the loop would keep that true; turning them into lazily built properties would
        /// not.
        /// </summary>
        static MeetingRequestPropertyPath()
        {
            // Filled here rather than in the field initializer because the contents depend on the
            // base class list and on fields declared below.
            propertyPathsList = new System.Collections.Generic.List<PropertyPath>();

            // Reading MeetingMessagePropertyPath.AllPropertyPaths forces the base type's static
            // setup first. The inherited paths come first, so the result lists base-class fields,
            // then the ones below, in Add order.
            for (int i = 0; i < MeetingMessagePropertyPath.AllPropertyPaths.Count; i++)
            {
                // List.Add does not check for duplicates. A path that the base list already holds
                // and that is added again below would appear twice in AllPropertyPaths.
                propertyPathsList.Add(MeetingMessagePropertyPath.AllPropertyPaths[i]);
            }

            // Order of the Add calls is the order callers see. Reordering changes enumeration and
            // index positions but not which fields are included.
            propertyPathsList.Add(IntendedFreeBusyStatus);
            propertyPathsList.Add(MeetingRequestType);
            propertyPathsList.Add(ChangeHighlights);
            // These three reminder paths belong to ItemPropertyPath but are included here, so they
            // are reported as meeting request fields.
            propertyPathsList.Add(ItemPropertyPath.ReminderDueBy);
            propertyPathsList.Add(ItemPropertyPath.ReminderIsSet);
            propertyPathsList.Add(ItemPropertyPath.ReminderMinutesBeforeStart);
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
            // IsResponseRequested comes from MessagePropertyPath, not from this class or the
            // calendar fields.
            propertyPathsList.Add(MessagePropertyPath.IsResponseRequested);            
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

            // Priority is a PropertyTag, not a path or PropertyId. The list is typed as
            // PropertyPath, so PropertyTag, PropertyId and UnindexedPropertyPath must all be
            // assignable to it.
            propertyPathsList.Add(Priority);
        }

        /// <summary>
        /// Gets the list of all supported MeetingRequestPropertyPath members.
        /// </summary>
        public static System.Collections.Generic.IList<PropertyPath> AllPropertyPaths
        {
            // Builds a new list on every call. A caller may add or remove entries without changing
            // what later callers get. Each call costs one pass over the shared list, so cache the
            // result when reading it in a loop.
            get
            {
                // Copies references only. The PropertyPath objects themselves are the shared
                // static instances.
                System.Collections.Generic.IList<PropertyPath> allPropertyPaths = new System.Collections.Generic.List<PropertyPath>();

                for (int i = 0; i < propertyPathsList.Count; i++)
                {
                    allPropertyPaths.Add(propertyPathsList[i]);
                }

                // Never null and never shorter than the base class list. Type initialization
                // always fills propertyPathsList before this getter can run.
                return allPropertyPaths;
            }
        }


        /// <summary>
        /// Represents a PropertyPath type and its value for IntendedFreeBusyStatus property of the MeetingRequest.
        /// </summary>
        public static readonly UnindexedPropertyPath IntendedFreeBusyStatus = new UnindexedPropertyPath("meetingRequest:IntendedFreeBusyStatus");

        /// <summary>
        /// Represents a PropertyPath type and its value for MeetingRequestType property of the MeetingRequest.
        /// </summary>
        public static readonly UnindexedPropertyPath MeetingRequestType = new UnindexedPropertyPath("meetingRequest:MeetingRequestType");

        /// <summary>
        /// Represents a PropertyPath type and its value for ChangeHighlights property of the MeetingRequest.
        /// </summary>
        public static readonly UnindexedPropertyPath ChangeHighlights = new UnindexedPropertyPath("meetingRequest:ChangeHighlights");

        /// <summary>
        /// Represents a PropertyPath type and its value for ReminderNextTime property of the MeetingRequest.
        /// </summary>
        public static readonly UnindexedPropertyPath ReminderNextTime = new UnindexedPropertyPath("item:ReminderNextTime");

        /// <summary>
        /// Represents a PropertyPath type and its value for StartWallClock property of the MeetingRequest.
        /// </summary>
        public static readonly UnindexedPropertyPath StartWallClock = new UnindexedPropertyPath("calendar:StartWallClock");

        /// <summary>
        /// Represents a PropertyPath type and its value for EndWallClock property of the MeetingRequest.
        /// </summary>
        public static readonly UnindexedPropertyPath EndWallClock = new UnindexedPropertyPath("calendar:EndWallClock");

        /// <summary>
        /// Represents a PropertyPath type and its value for StartTime property of the MeetingRequest.
        /// </summary>
        public static readonly UnindexedPropertyPath StartTime = new UnindexedPropertyPath("calendar:Start");

        /// <summary>
        /// Represents a PropertyPath type and its value for EndTime property of the MeetingRequest.
        /// </summary>
        public static readonly UnindexedPropertyPath EndTime = new UnindexedPropertyPath("calendar:End");

        /// <summary>
        /// Represents a PropertyPath type and its value for OriginalStartTime property of the MeetingRequest.
        /// </summary>
        public static readonly UnindexedPropertyPath OriginalStartTime = new UnindexedPropertyPath("calendar:OriginalStart");

        /// <summary>
        /// Represents a PropertyPath type and its value for IsAllDayEvent property of the MeetingRequest.
        /// </summary>
        public static readonly UnindexedPropertyPath IsAllDayEvent = new UnindexedPropertyPath("calendar:IsAllDayEvent");

        /// <summary>
        /// Represents a PropertyPath type and its value for LegacyFreeBusyStatus property of the MeetingRequest.
        /// </summary>
        public static readonly UnindexedPropertyPath LegacyFreeBusyStatus = new UnindexedPropertyPath("calendar:LegacyFreeBusyStatus");

        /// <summary>
        /// Represents a PropertyPath type and its value for Location property of the MeetingRequest.
        /// </summary>
        public static readonly UnindexedPropertyPath Location = new UnindexedPropertyPath("calendar:Location");

        /// <summary>
        /// Represents a PropertyPath type and its value for When property of the MeetingRequest.
        /// </summary>
        public static readonly UnindexedPropertyPath When = new UnindexedPropertyPath("calendar:When");

        /// <summary>
        /// Represents a PropertyPath type and its value for IsMeeting property of the MeetingRequest.
        /// </summary>
        public static readonly UnindexedPropertyPath IsMeeting = new UnindexedPropertyPath("calendar:IsMeeting");

        /// <summary>
        /// Represents a PropertyPath type and its value for IsCancelled property of the MeetingRequest.
        /// </summary>
        public static readonly UnindexedPropertyPath IsCancelled = new UnindexedPropertyPath("calendar:IsCancelled");

        /// <summary>
        /// Represents a PropertyPath type and its value for IsRecurring property of the MeetingRequest.
        /// </summary>
        public static readonly UnindexedPropertyPath IsRecurring = new UnindexedPropertyPath("calendar:IsRecurring");

        /// <summary>
        /// Represents a PropertyPath type and its value for MeetingRequestWasSent property of the MeetingRequest.
        /// </summary>
        public static readonly UnindexedPropertyPath MeetingRequestWasSent = new UnindexedPropertyPath("calendar:MeetingRequestWasSent");

        /// <summary>
        /// Represents a PropertyPath type and its value for InstanceType property of the MeetingRequest.
        /// </summary>
        public static readonly UnindexedPropertyPath InstanceType = new UnindexedPropertyPath("calendar:CalendarItemType");

        /// <summary>
        /// Represents a PropertyPath type and its value for MyResponse property of the MeetingRequest.
        /// </summary>
        public static readonly UnindexedPropertyPath MyResponse = new UnindexedPropertyPath("calendar:MyResponseType");

        /// <summary>
        /// Represents a PropertyPath type and its value for Organizer property of the MeetingRequest.
        /// </summary>
        public static readonly UnindexedPropertyPath Organizer = new UnindexedPropertyPath("calendar:Organizer");

        /// <summary>
        /// Represents a PropertyPath type and its value for RequiredAttendees property of the MeetingRequest.
        /// </summary>
        public static readonly UnindexedPropertyPath RequiredAttendees = new UnindexedPropertyPath("calendar:RequiredAttendees");

        /// <summary>
        /// Represents a PropertyPath type and its value for OptionalAttendees property of the MeetingRequest.
        /// </summary>
        public static readonly UnindexedPropertyPath OptionalAttendees = new UnindexedPropertyPath("calendar:OptionalAttendees");

        /// <summary>
        /// Represents a PropertyPath type and its value for Resources property of the MeetingRequest.
        /// </summary>
        public static readonly UnindexedPropertyPath Resources = new UnindexedPropertyPath("calendar:Resources");

        /// <summary>
        /// Represents a PropertyPath type and its value for ConflictingMeetingCount property of the MeetingRequest.
        /// </summary>
        public static readonly UnindexedPropertyPath ConflictingMeetingCount = new UnindexedPropertyPath("calendar:ConflictingMeetingCount");

        /// <summary>
        /// Represents a PropertyPath type and its value for AdjacentMeetingCount property of the MeetingRequest.
        /// </summary>
        public static readonly UnindexedPropertyPath AdjacentMeetingCount = new UnindexedPropertyPath("calendar:AdjacentMeetingCount");

        /// <summary>
        /// Represents a PropertyPath type and its value for ConflictingMeetings property of the MeetingRequest.
        /// </summary>
        public static readonly UnindexedPropertyPath ConflictingMeetings = new UnindexedPropertyPath("calendar:ConflictingMeetings");

        /// <summary>
        /// Represents a PropertyPath type and its value for AdjacentMeetings property of the MeetingRequest.
        /// </summary>
        public static readonly UnindexedPropertyPath AdjacentMeetings = new UnindexedPropertyPath("calendar:AdjacentMeetings");

        /// <summary>
        /// Represents a PropertyPath type and its value for Duration property of the MeetingRequest.
        /// </summary>
        public static readonly UnindexedPropertyPath Duration = new UnindexedPropertyPath("calendar:Duration");

        /// <summary>
        /// Represents a PropertyPath type and its value for TimeZone property of the MeetingRequest.
        /// </summary>
        public static readonly UnindexedPropertyPath TimeZone = new UnindexedPropertyPath("calendar:TimeZone");

        /// <summary>
        /// Represents a PropertyPath type and its value for ReplyTime property of the MeetingRequest.
        /// </summary>
        public static readonly UnindexedPropertyPath ReplyTime = new UnindexedPropertyPath("calendar:AppointmentReplyTime");

        /// <summary>
        /// Represents a PropertyPath type and its value for SequenceNumber property of the MeetingRequest.
        /// </summary>
        public static readonly UnindexedPropertyPath SequenceNumber = new UnindexedPropertyPath("calendar:AppointmentSequenceNumber");

        /// <summary>
        /// Represents a PropertyPath type and its value for State property of the MeetingRequest.
        /// </summary>
        public static readonly UnindexedPropertyPath State = new UnindexedPropertyPath("calendar:AppointmentState");

        /// <summary>
        /// Represents a PropertyPath type and its value for Recurrence property of the MeetingRequest.
        /// </summary>
        public static readonly UnindexedPropertyPath Recurrence = new UnindexedPropertyPath("calendar:Recurrence");

        /// <summary>
        /// Represents a PropertyPath type and its value for FirstOccurrence property of the MeetingRequest.
        /// </summary>
        public static readonly UnindexedPropertyPath FirstOccurrence = new UnindexedPropertyPath("calendar:FirstOccurrence");

        /// <summary>
        /// Represents a PropertyPath type and its value for LastOccurrence property of the MeetingRequest.
        /// </summary>
        public static readonly UnindexedPropertyPath LastOccurrence = new UnindexedPropertyPath("calendar:LastOccurrence");

        /// <summary>
        /// Represents a PropertyPath type and its value for ModifiedOccurrences property of the MeetingRequest.
        /// </summary>
        public static readonly UnindexedPropertyPath ModifiedOccurrences = new UnindexedPropertyPath("calendar:ModifiedOccurrences");

        /// <summary>
        /// Represents a PropertyPath type and its value for DeletedOccurrences property of the MeetingRequest.
        /// </summary>
        public static readonly UnindexedPropertyPath DeletedOccurrences = new UnindexedPropertyPath("calendar:DeletedOccurrences");

        /// <summary>
        /// Represents a PropertyPath type and its value for MeetingTimeZone property of the MeetingRequest.
        /// </summary>
        public static readonly UnindexedPropertyPath MeetingTimeZone = new UnindexedPropertyPath("calendar:MeetingTimeZone");

        /// <summary>
        /// Represents a PropertyPath type and its value for StartTimeZone property of the MeetingRequest.
        /// </summary>
        public static readonly UnindexedPropertyPath StartTimeZone = new UnindexedPropertyPath("calendar:StartTimeZone");

        /// <summary>
        /// Represents a PropertyPath type and its value for EndTimeZone property of the MeetingRequest.
        /// </summary>
        public static readonly UnindexedPropertyPath EndTimeZone = new UnindexedPropertyPath("calendar:EndTimeZone");

        /// <summary>
        /// Represents a PropertyPath type and its value for ConferenceType property of the MeetingRequest.
        /// </summary>
        public static readonly UnindexedPropertyPath ConferenceType = new UnindexedPropertyPath("calendar:ConferenceType");

        /// <summary>
        /// Represents a PropertyPath type and its value for AllowNewTimeProposal property of the MeetingRequest.
        /// </summary>
        public static readonly UnindexedPropertyPath AllowNewTimeProposal = new UnindexedPropertyPath("calendar:AllowNewTimeProposal");

        /// <summary>
        /// Represents a PropertyPath type and its value for IsOnlineMeeting property of the MeetingRequest.
        /// </summary>
        public static readonly UnindexedPropertyPath IsOnlineMeeting = new UnindexedPropertyPath("calendar:IsOnlineMeeting");

        /// <summary>
        /// Represents a PropertyPath type and its value for MeetingWorkspaceUrl property of the MeetingRequest.
        /// </summary>
        public static readonly UnindexedPropertyPath MeetingWorkspaceUrl = new UnindexedPropertyPath("calendar:MeetingWorkspaceUrl");

        /// <summary>
        /// Represents a PropertyPath type and its value for NetShowUrl property of the MeetingRequest.
        /// </summary>
        public static readonly UnindexedPropertyPath NetShowUrl = new UnindexedPropertyPath("calendar:NetShowUrl");

        /// <summary>
        /// Represents a PropertyPath type and its value for EnhancedLocation property of the MeetingRequest.
        /// </summary>
        public static readonly UnindexedPropertyPath EnhancedLocation = new UnindexedPropertyPath("calendar:EnhancedLocation");

        /// <summary>
        /// Represents a PropertyPath type and its value for JoinOnlineMeetingUrl property of the MeetingRequest.
        /// </summary>
        public static readonly UnindexedPropertyPath JoinOnlineMeetingUrl = new UnindexedPropertyPath("calendar:JoinOnlineMeetingUrl");

        /// <summary>
        /// Represents a PropertyPath type and its value for OnlineMeetingSettings property of the MeetingRequest.
        /// </summary>
        public static readonly UnindexedPropertyPath OnlineMeetingSettings = new UnindexedPropertyPath("calendar:OnlineMeetingSettings");




        /// <summary>
        /// Represents a PropertyPath type and its value for IsPrivate property of the MeetingRequest.
        /// </summary>
        public static readonly PropertyId IsPrivate = new PropertyId(34054, StandardPropertySet.Common, MapiPropertyType.Boolean);

        /// <summary>
        /// Represents a PropertyPath type and its value for BusyStatus property of the MeetingRequest.
        /// </summary>
        public static readonly PropertyId BusyStatus = new PropertyId(33285, StandardPropertySet.Appointment, MapiPropertyType.Integer);

        /// <summary>
        /// Represents a PropertyPath type and its value for MeetingStatus property of the MeetingRequest.
        /// </summary>
        public static readonly PropertyId MeetingStatus = new PropertyId(33303, StandardPropertySet.Appointment, MapiPropertyType.Integer);

        /// <summary>
        /// Represents a PropertyPath type and its value for ResponseStatus property of the MeetingRequest.
        /// </summary>
        public static readonly PropertyId ResponseStatus = new PropertyId(33304, StandardPropertySet.Appointment, MapiPropertyType.Integer);

        /// <summary>
        /// Represents a PropertyPath type and its value for CommonStartTime property of the MeetingRequest.
        /// </summary>
        public static readonly PropertyId CommonStartTime = new PropertyId(34070, StandardPropertySet.Common, MapiPropertyType.SystemTime);

        /// <summary>
        /// Represents a PropertyPath type and its value for CommonEndTime property of the MeetingRequest.
        /// </summary>
        public static readonly PropertyId CommonEndTime = new PropertyId(34071, StandardPropertySet.Common, MapiPropertyType.SystemTime);

        /// <summary>
        /// Represents a PropertyPath type and its value for ReminderOverrideDefault property of the MeetingRequest.
        /// </summary>
        public static readonly PropertyId ReminderOverrideDefault = new PropertyId(34076, StandardPropertySet.Common, MapiPropertyType.Boolean);

        /// <summary>
        /// Represents a PropertyPath type and its value for ReminderPlaySound property of the MeetingRequest.
        /// </summary>
        public static readonly PropertyId ReminderPlaySound = new PropertyId(34078, StandardPropertySet.Common, MapiPropertyType.Boolean);

        /// <summary>
        /// Represents a PropertyPath type and its value for ReminderSoundFile property of the MeetingRequest.
        /// </summary>
        public static readonly PropertyId ReminderSoundFile = new PropertyId(34079, StandardPropertySet.Common, MapiPropertyType.String);

        /// <summary>
        /// Represents a PropertyPath type and its value for Label property of the MeetingRequest.
        /// </summary>
        public static readonly PropertyId Label = new PropertyId(33300, StandardPropertySet.Appointment, MapiPropertyType.Integer);

        /// <summary>
        /// Represents a PropertyPath type and its value for RecurrencePattern property of the MeetingRequest.
        /// </summary>
        public static readonly PropertyId RecurrencePattern = new PropertyId(33330, StandardPropertySet.Appointment, MapiPropertyType.String);

        /// <summary>
        /// Represents a PropertyPath type and its value for RecurrenceStart property of the MeetingRequest.
        /// </summary>
        public static readonly PropertyId RecurrenceStart = new PropertyId(33333, StandardPropertySet.Appointment, MapiPropertyType.SystemTime);

        /// <summary>
        /// Represents a PropertyPath type and its value for RecurrenceEnd property of the MeetingRequest.
        /// </summary>
        public static readonly PropertyId RecurrenceEnd = new PropertyId(33334, StandardPropertySet.Appointment, MapiPropertyType.SystemTime);

        /// <summary>
        /// Represents a PropertyPath type and its value for Priority property of the MeetingRequest.
        /// </summary>
        public static readonly PropertyTag Priority = MapiPropertyTag.PR_PRIORITY;
    }
}
