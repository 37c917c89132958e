// Stand-in for the Independentsoft.Msg library (MSG file object model; proprietary, not available).
// Part 006 keeps fragments of it (enums in Msg.cs, the collections) and fills a Message from an EWS
// item in Service.GetMessageFile; only the members those callers use are here, holding the values
// they set. Nothing in the product saves the message as a .msg file, so there is no writer.
using System;
using System.Collections.Generic;

namespace Independentsoft.Msg
{
    /// <summary>MAPI property types with their MS-OXCDATA numbers.</summary>
    public enum PropertyType
    {
        Integer16 = 0x0002,
        Integer32 = 0x0003,
        Floating32 = 0x0004,
        Floating64 = 0x0005,
        Currency = 0x0006,
        Boolean = 0x000B,
        Integer64 = 0x0014,
        String = 0x001F,
        Time = 0x0040,
        Guid = 0x0048,
        Binary = 0x0102
    }

    /// <summary>Names a named property: its property set GUID and type.</summary>
    public abstract class ExtendedPropertyTag
    {
        public byte[] Guid { get; set; }
        public PropertyType Type { get; set; }
    }

    /// <summary>A named property given by number.</summary>
    public class ExtendedPropertyId : ExtendedPropertyTag
    {
        public int Id { get; set; }
    }

    /// <summary>A named property given by name.</summary>
    public class ExtendedPropertyName : ExtendedPropertyTag
    {
        public string Name { get; set; }
    }

    /// <summary>A named property and its value.</summary>
    public class ExtendedProperty
    {
        public ExtendedProperty(ExtendedPropertyTag tag, object value)
        {
            Tag = tag;
            Value = value;
        }

        public ExtendedPropertyTag Tag { get; private set; }
        public object Value { get; private set; }
    }

    public class Recipient
    {
        public string DisplayName { get; set; }
        public string AddressType { get; set; }
        public RecipientType RecipientType { get; set; }
        public string EmailAddress { get; set; }
        public byte[] EntryId { get; set; }
    }

    public class Attachment
    {
        public byte[] Data { get; set; }
        public string DisplayName { get; set; }
        public string FileName { get; set; }
        public string LongFileName { get; set; }
        public string ContentId { get; set; }
        public string ContentLocation { get; set; }
        public string MimeTag { get; set; }
    }

    public class Message
    {
        public IList<Recipient> Recipients { get; } = new List<Recipient>();
        public AttachmentCollection Attachments { get; } = new AttachmentCollection();
        public ExtendedPropertyList ExtendedProperties { get; } = new ExtendedPropertyList();
        public IList<string> Categories { get; } = new List<string>();
        public IList<string> ChildrenNames { get; } = new List<string>();
        public IList<string> Companies { get; } = new List<string>();

        public long ActualWork { get; set; }
        public DateTime AppointmentEndTime { get; set; }
        public string AppointmentMessageClass { get; set; }
        public DateTime AppointmentStartTime { get; set; }
        public string AssistentName { get; set; }
        public string AssistentPhone { get; set; }
        public string BillingInformation { get; set; }
        public DateTime Birthday { get; set; }
        public string Body { get; set; }
        public byte[] BodyHtml { get; set; }
        public string BusinessAddress { get; set; }
        public string BusinessAddressCity { get; set; }
        public string BusinessAddressCountry { get; set; }
        public string BusinessAddressPostOfficeBox { get; set; }
        public string BusinessAddressPostalCode { get; set; }
        public string BusinessAddressState { get; set; }
        public string BusinessAddressStreet { get; set; }
        public string BusinessFax { get; set; }
        public string BusinessHomePage { get; set; }
        public string BusinessPhone { get; set; }
        public string BusinessPhone2 { get; set; }
        public BusyStatus BusyStatus { get; set; }
        public string CallbackPhone { get; set; }
        public string CarPhone { get; set; }
        public string CellularPhone { get; set; }
        public DateTime ClientSubmitTime { get; set; }
        public DateTime CommonEndTime { get; set; }
        public DateTime CommonStartTime { get; set; }
        public string CompanyMainPhone { get; set; }
        public string ComputerNetworkName { get; set; }
        public bool ContactHasPicture { get; set; }
        public byte[] ConversationIndex { get; set; }
        public string ConversationTopic { get; set; }
        public DateTime CreationTime { get; set; }
        public string CreatorName { get; set; }
        public string CustomerId { get; set; }
        public DateTime DateCompleted { get; set; }
        public string Delegator { get; set; }
        public bool DeliveryReportRequested { get; set; }
        public string DepartmentName { get; set; }
        public string DisplayBcc { get; set; }
        public string DisplayCc { get; set; }
        public string DisplayName { get; set; }
        public string DisplayNamePrefix { get; set; }
        public string DisplayTo { get; set; }
        public long Duration { get; set; }
        public string Email1Address { get; set; }
        public string Email1DisplayAs { get; set; }
        public string Email1DisplayName { get; set; }
        public byte[] Email1EntryId { get; set; }
        public string Email1Type { get; set; }
        public string Email2Address { get; set; }
        public string Email2DisplayAs { get; set; }
        public string Email2DisplayName { get; set; }
        public byte[] Email2EntryId { get; set; }
        public string Email2Type { get; set; }
        public string Email3Address { get; set; }
        public string Email3DisplayAs { get; set; }
        public string Email3DisplayName { get; set; }
        public byte[] Email3EntryId { get; set; }
        public string Email3Type { get; set; }
        public byte[] EntryId { get; set; }
        public string FileAs { get; set; }
        public DateTime FlagDueBy { get; set; }
        public FlagIcon FlagIcon { get; set; }
        public FlagStatus FlagStatus { get; set; }
        public string FtpSite { get; set; }
        public string Generation { get; set; }
        public string GivenName { get; set; }
        public string GovernmentId { get; set; }
        public byte[] Guid { get; set; }
        public bool HasAttachment { get; set; }
        public string Hobbies { get; set; }
        public string HomeAddress { get; set; }
        public string HomeAddressCity { get; set; }
        public string HomeAddressCountry { get; set; }
        public string HomeAddressPostOfficeBox { get; set; }
        public string HomeAddressPostalCode { get; set; }
        public string HomeAddressState { get; set; }
        public string HomeAddressStreet { get; set; }
        public string HomeFax { get; set; }
        public string HomePhone { get; set; }
        public string HomePhone2 { get; set; }
        public Importance Importance { get; set; }
        public string Initials { get; set; }
        public string InstantMessengerAddress { get; set; }
        public long InternetCodePage { get; set; }
        public string InternetFreeBusyAddress { get; set; }
        public string InternetMessageId { get; set; }
        public bool IsAllDayEvent { get; set; }
        public bool IsComplete { get; set; }
        public bool IsHidden { get; set; }
        public bool IsPrivate { get; set; }
        public bool IsReadOnly { get; set; }
        public bool IsRecurring { get; set; }
        public bool IsReminderSet { get; set; }
        public bool IsSystem { get; set; }
        public bool IsTeamTask { get; set; }
        public string Isdn { get; set; }
        public long JournalDuration { get; set; }
        public DateTime JournalEndTime { get; set; }
        public DateTime JournalStartTime { get; set; }
        public string JournalType { get; set; }
        public string JournalTypeDescription { get; set; }
        public long Label { get; set; }
        public DateTime LastModificationTime { get; set; }
        public string LastModifierName { get; set; }
        public LastVerbExecuted LastVerbExecuted { get; set; }
        public DateTime LastVerbExecutionTime { get; set; }
        public string Location { get; set; }
        public string ManagerName { get; set; }
        public MeetingStatus MeetingStatus { get; set; }
        public string MessageClass { get; set; }
        public long MessageCodePage { get; set; }
        public DateTime MessageDeliveryTime { get; set; }
        public string MiddleName { get; set; }
        public string Mileage { get; set; }
        public string Nickname { get; set; }
        public string NormalizedSubject { get; set; }
        public NoteColor NoteColor { get; set; }
        public long NoteHeight { get; set; }
        public long NoteLeft { get; set; }
        public long NoteTop { get; set; }
        public long NoteWidth { get; set; }
        public string OfficeLocation { get; set; }
        public string OtherAddress { get; set; }
        public string OtherAddressCity { get; set; }
        public string OtherAddressCountry { get; set; }
        public string OtherAddressPostalCode { get; set; }
        public string OtherAddressState { get; set; }
        public string OtherAddressStreet { get; set; }
        public string OtherPhone { get; set; }
        public long OutlookInternalVersion { get; set; }
        public string OutlookVersion { get; set; }
        public string Owner { get; set; }
        public string Pager { get; set; }
        public double PercentComplete { get; set; }
        public string PostalAddress { get; set; }
        public string PrimaryFax { get; set; }
        public string PrimaryPhone { get; set; }
        public Priority Priority { get; set; }
        public string Profession { get; set; }
        public string RadioPhone { get; set; }
        public bool ReadReceiptRequested { get; set; }
        public string ReceivedByAddressType { get; set; }
        public string ReceivedByEmailAddress { get; set; }
        public byte[] ReceivedByEntryId { get; set; }
        public string ReceivedByName { get; set; }
        public byte[] ReceivedBySearchKey { get; set; }
        public string ReceivedRepresentingAddressType { get; set; }
        public string ReceivedRepresentingEmailAddress { get; set; }
        public byte[] ReceivedRepresentingEntryId { get; set; }
        public string ReceivedRepresentingName { get; set; }
        public byte[] ReceivedRepresentingSearchKey { get; set; }
        public string RecurrencePatternDescription { get; set; }
        public RecurrenceType RecurrenceType { get; set; }
        public long ReminderMinutesBeforeStart { get; set; }
        public bool ReminderOverrideDefault { get; set; }
        public bool ReminderPlaySound { get; set; }
        public string ReminderSoundFile { get; set; }
        public DateTime ReminderTime { get; set; }
        public string ReplyTo { get; set; }
        public ResponseStatus ResponseStatus { get; set; }
        public byte[] RtfCompressed { get; set; }
        public bool RtfInSync { get; set; }
        public byte[] SearchKey { get; set; }
        public SelectedMailingAddress SelectedMailingAddress { get; set; }
        public string SenderAddressType { get; set; }
        public string SenderEmailAddress { get; set; }
        public byte[] SenderEntryId { get; set; }
        public string SenderName { get; set; }
        public byte[] SenderSearchKey { get; set; }
        public Sensitivity Sensitivity { get; set; }
        public string SentRepresentingAddressType { get; set; }
        public string SentRepresentingEmailAddress { get; set; }
        public byte[] SentRepresentingEntryId { get; set; }
        public string SentRepresentingName { get; set; }
        public byte[] SentRepresentingSearchKey { get; set; }
        public string SpouseName { get; set; }
        public string Subject { get; set; }
        public string SubjectPrefix { get; set; }
        public string Surname { get; set; }
        public TaskDelegationState TaskDelegationState { get; set; }
        public DateTime TaskDueDate { get; set; }
        public TaskOwnership TaskOwnership { get; set; }
        public DateTime TaskStartDate { get; set; }
        public TaskStatus TaskStatus { get; set; }
        public string Telex { get; set; }
        public string TimeZone { get; set; }
        public string Title { get; set; }
        public long TotalWork { get; set; }
        public string TransportMessageHeaders { get; set; }
        public string TtyTddPhone { get; set; }
        public DateTime WeddingAnniversary { get; set; }
    }
}
