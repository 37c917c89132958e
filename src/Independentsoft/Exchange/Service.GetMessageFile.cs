using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using NodaTime;


#if NET || CORE

using System.Net.Http;

#endif

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents an Exchange Web Services that provides access to items and folders in an Exchange mailbox.
    /// </summary>
    public partial class Service
    {
        private Msg.Message GetMessageFileImplementation(ItemId itemId, IList<ExtendedPropertyPath> customPropertyPaths)
        {
            PropertyId outlookVersion = new PropertyId(0x8554, StandardPropertySet.Common, MapiPropertyType.String);
            PropertyId outlookInternalVersion = new PropertyId(0x8552, StandardPropertySet.Common, MapiPropertyType.Integer);
            PropertyId commonStart = new PropertyId(0x8516, StandardPropertySet.Common, MapiPropertyType.SystemTime);

            PropertyId commonEnd = new PropertyId(0x8517, StandardPropertySet.Common, MapiPropertyType.SystemTime);
            PropertyId flagDueBy = new PropertyId(0x8560, StandardPropertySet.Common, MapiPropertyType.SystemTime);
            PropertyId isRecurring = new PropertyId(0x8223, StandardPropertySet.Appointment, MapiPropertyType.Boolean);
            PropertyId reminderTime = new PropertyId(0x8502, StandardPropertySet.Common, MapiPropertyType.SystemTime);
            PropertyId reminderMinutesBeforeStart = new PropertyId(0x8501, StandardPropertySet.Common, MapiPropertyType.Integer);
            PropertyId companies = new PropertyId(0x8539, StandardPropertySet.Common, MapiPropertyType.StringArray);

            UnindexedPropertyPath categories = new UnindexedPropertyPath("item:Categories");

            PropertyId billingInformation = new PropertyId(0x8535, StandardPropertySet.Common, MapiPropertyType.String);
            PropertyId mileage = new PropertyId(0x8534, StandardPropertySet.Common, MapiPropertyType.String);
            PropertyId reminderSoundFile = new PropertyId(0x851F, StandardPropertySet.Common, MapiPropertyType.String);
            PropertyId isPrivate = new PropertyId(0x8506, StandardPropertySet.Common, MapiPropertyType.Boolean);

            PropertyId isReminderSet = new PropertyId(0x8503, StandardPropertySet.Common, MapiPropertyType.Boolean);
            PropertyId reminderOverrideDefault = new PropertyId(0x851C, StandardPropertySet.Common, MapiPropertyType.Boolean);
            PropertyId reminderPlaySound = new PropertyId(0x851E, StandardPropertySet.Common, MapiPropertyType.Boolean);
            PropertyId appointmentStartTime = new PropertyId(0x820D, StandardPropertySet.Appointment, MapiPropertyType.SystemTime);

            PropertyId appointmentEndTime = new PropertyId(0x820E, StandardPropertySet.Appointment, MapiPropertyType.SystemTime);
            PropertyId isAllDayEvent = new PropertyId(0x8215, StandardPropertySet.Appointment, MapiPropertyType.Boolean);
            PropertyId location = new PropertyId(0x8208, StandardPropertySet.Appointment, MapiPropertyType.String);
            PropertyId busyStatus = new PropertyId(0x8205, StandardPropertySet.Appointment, MapiPropertyType.Integer);

            PropertyId meetingStatus = new PropertyId(0x8217, StandardPropertySet.Appointment, MapiPropertyType.Integer);
            PropertyId responseStatus = new PropertyId(0x8218, StandardPropertySet.Appointment, MapiPropertyType.Integer);
            PropertyId recurrenceType = new PropertyId(0x8231, StandardPropertySet.Appointment, MapiPropertyType.Integer);

            CustomPropertyId appointmentMessageClass = new CustomPropertyId(0x0024, "6ed8da90-450b-101b-98da-00aa003f1305", MapiPropertyType.String);

            PropertyId timeZone = new PropertyId(0x8234, StandardPropertySet.Appointment, MapiPropertyType.String);
            PropertyId recurrencePatternDescription = new PropertyId(0x8232, StandardPropertySet.Appointment, MapiPropertyType.String);
            CustomPropertyId guid = new CustomPropertyId(0x0003, "6ed8da90-450b-101b-98da-00aa003f1305", MapiPropertyType.Binary);

            PropertyId label = new PropertyId(0x8214, StandardPropertySet.Appointment, MapiPropertyType.Integer);
            PropertyId duration = new PropertyId(0x8213, StandardPropertySet.Appointment, MapiPropertyType.Integer);

            PropertyId taskStartDate = new PropertyId(0x8104, StandardPropertySet.Task, MapiPropertyType.SystemTime);
            PropertyId taskDueDate = new PropertyId(0x8105, StandardPropertySet.Task, MapiPropertyType.SystemTime);
            PropertyId owner = new PropertyId(0x811F, StandardPropertySet.Task, MapiPropertyType.String);
            PropertyId delegator = new PropertyId(0x8121, StandardPropertySet.Task, MapiPropertyType.String);
            PropertyId percentComplete = new PropertyId(0x8102, StandardPropertySet.Task, MapiPropertyType.Double);
            PropertyId actualWork = new PropertyId(0x8110, StandardPropertySet.Task, MapiPropertyType.Integer);
            PropertyId totalWork = new PropertyId(0x8111, StandardPropertySet.Task, MapiPropertyType.Integer);
            PropertyId isTeamTask = new PropertyId(0x8103, StandardPropertySet.Task, MapiPropertyType.Boolean);
            PropertyId isComplete = new PropertyId(0x811C, StandardPropertySet.Task, MapiPropertyType.Boolean);
            PropertyId dateCompleted = new PropertyId(0x810F, StandardPropertySet.Task, MapiPropertyType.SystemTime);
            PropertyId taskStatus = new PropertyId(0x8101, StandardPropertySet.Task, MapiPropertyType.Integer);
            PropertyId taskOwnership = new PropertyId(0x8129, StandardPropertySet.Task, MapiPropertyType.Integer);
            PropertyId taskDelegationState = new PropertyId(0x812A, StandardPropertySet.Task, MapiPropertyType.Integer);

            CustomPropertyId noteWidth = new CustomPropertyId(0x8B02, "0006200e-0000-0000-c000-000000000046", MapiPropertyType.Integer);

            CustomPropertyId noteHeight = new CustomPropertyId(0x8B03, "0006200e-0000-0000-c000-000000000046", MapiPropertyType.Integer);
            CustomPropertyId noteLeft = new CustomPropertyId(0x8B04, "0006200e-0000-0000-c000-000000000046", MapiPropertyType.Integer);
            CustomPropertyId noteTop = new CustomPropertyId(0x8B05, "0006200e-0000-0000-c000-000000000046", MapiPropertyType.Integer);
            CustomPropertyId noteColor = new CustomPropertyId(0x8B00, "0006200e-0000-0000-c000-000000000046", MapiPropertyType.Integer);

            CustomPropertyId journalStartTime = new CustomPropertyId(0x8706, "0006200a-0000-0000-c000-000000000046", MapiPropertyType.SystemTime);
            CustomPropertyId journalEndTime = new CustomPropertyId(0x8708, "0006200a-0000-0000-c000-000000000046", MapiPropertyType.SystemTime);
            CustomPropertyId journalType = new CustomPropertyId(0x8700, "0006200a-0000-0000-c000-000000000046", MapiPropertyType.String);
            CustomPropertyId journalTypeDescription = new CustomPropertyId(0x8712, "0006200a-0000-0000-c000-000000000046", MapiPropertyType.String);
            CustomPropertyId journalDuration = new CustomPropertyId(0x8707, "0006200a-0000-0000-c000-000000000046", MapiPropertyType.Integer);

            PropertyId selectedMailingAddress = new PropertyId(0x8022, StandardPropertySet.Address, MapiPropertyType.Integer);
            PropertyId hasPicture = new PropertyId(0x8015, StandardPropertySet.Address, MapiPropertyType.Boolean);
            PropertyId fileAs = new PropertyId(0x8005, StandardPropertySet.Address, MapiPropertyType.String);
            PropertyId instantMessengerAddress = new PropertyId(0x8062, StandardPropertySet.Address, MapiPropertyType.String);
            PropertyId internetFreeBusyAddress = new PropertyId(0x80D8, StandardPropertySet.Address, MapiPropertyType.String);

            PropertyId addressBookWorkAddress = new PropertyId(0x801B, StandardPropertySet.Address, MapiPropertyType.String);
            PropertyId addressBookHomeAddress = new PropertyId(0x801A, StandardPropertySet.Address, MapiPropertyType.String);
            PropertyId addressBookOtherAddress = new PropertyId(0x801C, StandardPropertySet.Address, MapiPropertyType.String);

            PropertyId email1 = new PropertyId(0x8083, StandardPropertySet.Address, MapiPropertyType.String);
            PropertyId email2 = new PropertyId(0x8093, StandardPropertySet.Address, MapiPropertyType.String);
            PropertyId email3 = new PropertyId(0x80A3, StandardPropertySet.Address, MapiPropertyType.String);

            PropertyId email1DisplayName = new PropertyId(0x8084, StandardPropertySet.Address, MapiPropertyType.String);
            PropertyId email2DisplayName = new PropertyId(0x8094, StandardPropertySet.Address, MapiPropertyType.String);
            PropertyId email3DisplayName = new PropertyId(0x80A4, StandardPropertySet.Address, MapiPropertyType.String);

            PropertyId email1DisplayAs = new PropertyId(0x8080, StandardPropertySet.Address, MapiPropertyType.String);
            PropertyId email2DisplayAs = new PropertyId(0x8090, StandardPropertySet.Address, MapiPropertyType.String);
            PropertyId email3DisplayAs = new PropertyId(0x80A0, StandardPropertySet.Address, MapiPropertyType.String);

            PropertyId email1Type = new PropertyId(0x8082, StandardPropertySet.Address, MapiPropertyType.String);
            PropertyId email2Type = new PropertyId(0x8092, StandardPropertySet.Address, MapiPropertyType.String);
            PropertyId email3Type = new PropertyId(0x80A2, StandardPropertySet.Address, MapiPropertyType.String);

            PropertyId email1EntryId = new PropertyId(0x8085, StandardPropertySet.Address, MapiPropertyType.Binary);
            PropertyId email2EntryId = new PropertyId(0x8095, StandardPropertySet.Address, MapiPropertyType.Binary);
            PropertyId email3EntryId = new PropertyId(0x80A5, StandardPropertySet.Address, MapiPropertyType.Binary);

            IList<PropertyPath> requestedModifiers = new List<PropertyPath>();
            requestedModifiers.Add(MapiPropertyTag.PR_MESSAGE_CLASS);
            requestedModifiers.Add(MapiPropertyTag.PR_SUBJECT);
            requestedModifiers.Add(MapiPropertyTag.PR_SUBJECT_PREFIX);
            requestedModifiers.Add(MapiPropertyTag.PR_CONVERSATION_TOPIC);
            requestedModifiers.Add(MapiPropertyTag.PR_DISPLAY_BCC);
            requestedModifiers.Add(MapiPropertyTag.PR_DISPLAY_CC);
            requestedModifiers.Add(MapiPropertyTag.PR_DISPLAY_TO);
            requestedModifiers.Add(MapiPropertyTag.PR_REPLY_RECIPIENT_NAMES);
            requestedModifiers.Add(MapiPropertyTag.PR_NORMALIZED_SUBJECT);
            requestedModifiers.Add(MapiPropertyTag.PR_BODY);
            requestedModifiers.Add(MapiPropertyTag.PR_RTF_COMPRESSED);
            requestedModifiers.Add(MapiPropertyTag.PR_SEARCH_KEY);
            requestedModifiers.Add(MapiPropertyTag.PR_ENTRYID);
            requestedModifiers.Add(MapiPropertyTag.PR_CREATION_TIME);
            requestedModifiers.Add(MapiPropertyTag.PR_LAST_MODIFICATION_TIME);
            requestedModifiers.Add(MapiPropertyTag.PR_MESSAGE_DELIVERY_TIME);
            requestedModifiers.Add(MapiPropertyTag.PR_CLIENT_SUBMIT_TIME);
            requestedModifiers.Add(MapiPropertyTag.PR_CREATOR_NAME);
            requestedModifiers.Add(MapiPropertyTag.PR_LAST_MODIFIER_NAME);
            requestedModifiers.Add(MapiPropertyTag.PR_INTERNET_MESSAGE_ID);
            requestedModifiers.Add(MapiPropertyTag.PR_CONVERSATION_INDEX);
            requestedModifiers.Add(MapiPropertyTag.PR_ATTR_HIDDEN);
            requestedModifiers.Add(MapiPropertyTag.PR_ATTR_READONLY);
            requestedModifiers.Add(MapiPropertyTag.PR_ATTR_SYSTEM);
            requestedModifiers.Add(MapiPropertyTag.PR_HASATTACH);
            requestedModifiers.Add(MapiPropertyTag.PR_RTF_IN_SYNC);
            requestedModifiers.Add(MapiPropertyTag.PR_READ_RECEIPT_REQUESTED);
            requestedModifiers.Add(MapiPropertyTag.PR_ORIGINATOR_DELIVERY_REPORT_REQUESTED);
            requestedModifiers.Add(MapiPropertyTag.PR_HTML);
            requestedModifiers.Add(MapiPropertyTag.PR_SENSITIVITY);
            requestedModifiers.Add(MapiPropertyTag.PR_IMPORTANCE);
            requestedModifiers.Add(MapiPropertyTag.PR_PRIORITY);
            requestedModifiers.Add(MapiPropertyTag.PR_FLAG_ICON);
            requestedModifiers.Add(MapiPropertyTag.PR_FLAG_STATUS);
            requestedModifiers.Add(MapiPropertyTag.PR_RCVD_REPRESENTING_ADDRTYPE);
            requestedModifiers.Add(MapiPropertyTag.PR_RCVD_REPRESENTING_EMAIL_ADDRESS);
            requestedModifiers.Add(MapiPropertyTag.PR_RCVD_REPRESENTING_ENTRYID);
            requestedModifiers.Add(MapiPropertyTag.PR_RCVD_REPRESENTING_NAME);
            requestedModifiers.Add(MapiPropertyTag.PR_RCVD_REPRESENTING_SEARCH_KEY);
            requestedModifiers.Add(MapiPropertyTag.PR_RECEIVED_BY_ADDRTYPE);
            requestedModifiers.Add(MapiPropertyTag.PR_RECEIVED_BY_EMAIL_ADDRESS);
            requestedModifiers.Add(MapiPropertyTag.PR_RECEIVED_BY_ENTRYID);
            requestedModifiers.Add(MapiPropertyTag.PR_RECEIVED_BY_NAME);
            requestedModifiers.Add(MapiPropertyTag.PR_RECEIVED_BY_SEARCH_KEY);
            requestedModifiers.Add(MapiPropertyTag.PR_SENDER_ADDRTYPE);
            requestedModifiers.Add(MapiPropertyTag.PR_SENDER_EMAIL_ADDRESS);
            requestedModifiers.Add(MapiPropertyTag.PR_SENDER_ENTRYID);
            requestedModifiers.Add(MapiPropertyTag.PR_SENDER_NAME);
            requestedModifiers.Add(MapiPropertyTag.PR_SENDER_SEARCH_KEY);
            requestedModifiers.Add(MapiPropertyTag.PR_SENT_REPRESENTING_ADDRTYPE);
            requestedModifiers.Add(MapiPropertyTag.PR_SENT_REPRESENTING_EMAIL_ADDRESS);
            requestedModifiers.Add(MapiPropertyTag.PR_SENT_REPRESENTING_ENTRYID);
            requestedModifiers.Add(MapiPropertyTag.PR_SENT_REPRESENTING_NAME);
            requestedModifiers.Add(MapiPropertyTag.PR_SENT_REPRESENTING_SEARCH_KEY);

            requestedModifiers.Add(MapiPropertyTag.PR_TRANSPORT_MESSAGE_HEADERS);
            requestedModifiers.Add(MapiPropertyTag.PR_LAST_VERB_EXECUTED);
            requestedModifiers.Add(MapiPropertyTag.PR_LAST_VERB_EXECUTION_TIME);
            requestedModifiers.Add(MapiPropertyTag.PR_MESSAGE_FLAGS);
            requestedModifiers.Add(MapiPropertyTag.PR_MESSAGE_CODEPAGE);
            requestedModifiers.Add(MapiPropertyTag.PR_INTERNET_CPID);
            requestedModifiers.Add(outlookVersion);
            requestedModifiers.Add(outlookInternalVersion);
            requestedModifiers.Add(commonStart);
            requestedModifiers.Add(commonEnd);
            requestedModifiers.Add(flagDueBy);
            requestedModifiers.Add(isRecurring);
            requestedModifiers.Add(reminderTime);
            requestedModifiers.Add(reminderMinutesBeforeStart);
            requestedModifiers.Add(companies);
            requestedModifiers.Add(categories);
            requestedModifiers.Add(billingInformation);
            requestedModifiers.Add(mileage);
            requestedModifiers.Add(reminderSoundFile);
            requestedModifiers.Add(isPrivate);
            requestedModifiers.Add(isReminderSet);
            requestedModifiers.Add(reminderOverrideDefault);
            requestedModifiers.Add(reminderPlaySound);
            requestedModifiers.Add(appointmentStartTime);
            requestedModifiers.Add(appointmentEndTime);
            requestedModifiers.Add(isAllDayEvent);
            requestedModifiers.Add(location);
            requestedModifiers.Add(busyStatus);
            requestedModifiers.Add(meetingStatus);
            requestedModifiers.Add(responseStatus);
            requestedModifiers.Add(recurrenceType);
            requestedModifiers.Add(appointmentMessageClass);
            requestedModifiers.Add(timeZone);
            requestedModifiers.Add(recurrencePatternDescription);
            requestedModifiers.Add(guid);
            requestedModifiers.Add(label);
            requestedModifiers.Add(duration);
            requestedModifiers.Add(taskStartDate);
            requestedModifiers.Add(taskDueDate);
            requestedModifiers.Add(owner);
            requestedModifiers.Add(delegator);
            requestedModifiers.Add(percentComplete);
            requestedModifiers.Add(actualWork);
            requestedModifiers.Add(totalWork);
            requestedModifiers.Add(isTeamTask);
            requestedModifiers.Add(isComplete);
            requestedModifiers.Add(dateCompleted);
            requestedModifiers.Add(taskStatus);
            requestedModifiers.Add(taskOwnership);
            requestedModifiers.Add(taskDelegationState);
            requestedModifiers.Add(noteWidth);
            requestedModifiers.Add(noteHeight);
            requestedModifiers.Add(noteLeft);
            requestedModifiers.Add(noteTop);
            requestedModifiers.Add(noteColor);
            requestedModifiers.Add(journalStartTime);
            requestedModifiers.Add(journalEndTime);
            requestedModifiers.Add(journalType);
            requestedModifiers.Add(journalTypeDescription);
            requestedModifiers.Add(journalDuration);
            requestedModifiers.Add(MapiPropertyTag.PR_BIRTHDAY);
            requestedModifiers.Add(MapiPropertyTag.PR_CHILDRENS_NAMES);
            requestedModifiers.Add(MapiPropertyTag.PR_ASSISTANT);
            requestedModifiers.Add(MapiPropertyTag.PR_ASSISTANT_TELEPHONE_NUMBER);
            requestedModifiers.Add(MapiPropertyTag.PR_BUSINESS_TELEPHONE_NUMBER);
            requestedModifiers.Add(MapiPropertyTag.PR_BUSINESS2_TELEPHONE_NUMBER);
            requestedModifiers.Add(MapiPropertyTag.PR_BUSINESS_FAX_NUMBER);
            requestedModifiers.Add(MapiPropertyTag.PR_BUSINESS_HOME_PAGE);
            requestedModifiers.Add(MapiPropertyTag.PR_CALLBACK_TELEPHONE_NUMBER);
            requestedModifiers.Add(MapiPropertyTag.PR_CAR_TELEPHONE_NUMBER);
            requestedModifiers.Add(MapiPropertyTag.PR_CELLULAR_TELEPHONE_NUMBER);
            requestedModifiers.Add(MapiPropertyTag.PR_COMPANY_MAIN_PHONE_NUMBER);
            requestedModifiers.Add(MapiPropertyTag.PR_COMPUTER_NETWORK_NAME);
            requestedModifiers.Add(MapiPropertyTag.PR_CUSTOMER_ID);
            requestedModifiers.Add(MapiPropertyTag.PR_DEPARTMENT_NAME);
            requestedModifiers.Add(MapiPropertyTag.PR_DISPLAY_NAME);
            requestedModifiers.Add(MapiPropertyTag.PR_DISPLAY_NAME_PREFIX);
            requestedModifiers.Add(MapiPropertyTag.PR_FTP_SITE);
            requestedModifiers.Add(MapiPropertyTag.PR_GENERATION);
            requestedModifiers.Add(MapiPropertyTag.PR_GIVEN_NAME);
            requestedModifiers.Add(MapiPropertyTag.PR_GOVERNMENT_ID_NUMBER);
            requestedModifiers.Add(MapiPropertyTag.PR_HOBBIES);
            requestedModifiers.Add(MapiPropertyTag.PR_HOME2_TELEPHONE_NUMBER);
            requestedModifiers.Add(MapiPropertyTag.PR_HOME_ADDRESS_CITY);
            requestedModifiers.Add(MapiPropertyTag.PR_HOME_ADDRESS_COUNTRY);
            requestedModifiers.Add(MapiPropertyTag.PR_HOME_ADDRESS_POSTAL_CODE);
            requestedModifiers.Add(MapiPropertyTag.PR_HOME_ADDRESS_POST_OFFICE_BOX);
            requestedModifiers.Add(MapiPropertyTag.PR_HOME_ADDRESS_STATE_OR_PROVINCE);
            requestedModifiers.Add(MapiPropertyTag.PR_HOME_ADDRESS_STREET);
            requestedModifiers.Add(MapiPropertyTag.PR_HOME_FAX_NUMBER);
            requestedModifiers.Add(MapiPropertyTag.PR_HOME_TELEPHONE_NUMBER);
            requestedModifiers.Add(MapiPropertyTag.PR_INITIALS);
            requestedModifiers.Add(MapiPropertyTag.PR_ISDN_NUMBER);
            requestedModifiers.Add(MapiPropertyTag.PR_MANAGER_NAME);
            requestedModifiers.Add(MapiPropertyTag.PR_MIDDLE_NAME);
            requestedModifiers.Add(MapiPropertyTag.PR_NICKNAME);
            requestedModifiers.Add(MapiPropertyTag.PR_OFFICE_LOCATION);
            requestedModifiers.Add(MapiPropertyTag.PR_OTHER_ADDRESS_CITY);
            requestedModifiers.Add(MapiPropertyTag.PR_OTHER_ADDRESS_COUNTRY);
            requestedModifiers.Add(MapiPropertyTag.PR_OTHER_ADDRESS_POSTAL_CODE);
            requestedModifiers.Add(MapiPropertyTag.PR_OTHER_ADDRESS_STATE_OR_PROVINCE);
            requestedModifiers.Add(MapiPropertyTag.PR_OTHER_ADDRESS_STREET);
            requestedModifiers.Add(MapiPropertyTag.PR_OTHER_TELEPHONE_NUMBER);
            requestedModifiers.Add(MapiPropertyTag.PR_PAGER_TELEPHONE_NUMBER);
            requestedModifiers.Add(MapiPropertyTag.PR_POSTAL_ADDRESS);
            requestedModifiers.Add(MapiPropertyTag.PR_BUSINESS_ADDRESS_COUNTRY);
            requestedModifiers.Add(MapiPropertyTag.PR_BUSINESS_ADDRESS_CITY);
            requestedModifiers.Add(MapiPropertyTag.PR_BUSINESS_ADDRESS_POSTAL_CODE);
            requestedModifiers.Add(MapiPropertyTag.PR_BUSINESS_ADDRESS_POST_OFFICE_BOX);
            requestedModifiers.Add(MapiPropertyTag.PR_BUSINESS_ADDRESS_STATE_OR_PROVINCE);
            requestedModifiers.Add(MapiPropertyTag.PR_BUSINESS_ADDRESS_STREET);
            requestedModifiers.Add(MapiPropertyTag.PR_PRIMARY_FAX_NUMBER);
            requestedModifiers.Add(MapiPropertyTag.PR_PRIMARY_TELEPHONE_NUMBER);
            requestedModifiers.Add(MapiPropertyTag.PR_PROFESSION);
            requestedModifiers.Add(MapiPropertyTag.PR_RADIO_TELEPHONE_NUMBER);
            requestedModifiers.Add(MapiPropertyTag.PR_SPOUSE_NAME);
            requestedModifiers.Add(MapiPropertyTag.PR_SURNAME);
            requestedModifiers.Add(MapiPropertyTag.PR_TELEX_NUMBER);
            requestedModifiers.Add(MapiPropertyTag.PR_TITLE);
            requestedModifiers.Add(MapiPropertyTag.PR_TTYTDD_PHONE_NUMBER);
            requestedModifiers.Add(MapiPropertyTag.PR_WEDDING_ANNIVERSARY);
            requestedModifiers.Add(selectedMailingAddress);
            requestedModifiers.Add(hasPicture);
            requestedModifiers.Add(fileAs);
            requestedModifiers.Add(instantMessengerAddress);
            requestedModifiers.Add(internetFreeBusyAddress);
            requestedModifiers.Add(addressBookWorkAddress);
            requestedModifiers.Add(addressBookHomeAddress);
            requestedModifiers.Add(addressBookOtherAddress);
            requestedModifiers.Add(email1);
            requestedModifiers.Add(email2);
            requestedModifiers.Add(email3);
            requestedModifiers.Add(email1DisplayName);
            requestedModifiers.Add(email2DisplayName);
            requestedModifiers.Add(email3DisplayName);
            requestedModifiers.Add(email1DisplayAs);
            requestedModifiers.Add(email2DisplayAs);
            requestedModifiers.Add(email3DisplayAs);
            requestedModifiers.Add(email1Type);
            requestedModifiers.Add(email2Type);
            requestedModifiers.Add(email3Type);
            requestedModifiers.Add(email1EntryId);
            requestedModifiers.Add(email2EntryId);
            requestedModifiers.Add(email3EntryId);
            requestedModifiers.Add(ItemPropertyPath.Attachments);
            requestedModifiers.Add(ItemPropertyPath.HasAttachments);

            for (int i = 0; i < customPropertyPaths.Count; i++)
            {
                requestedModifiers.Add(customPropertyPaths[i]);
            }

            ItemShape itemShape = new ItemShape(requestedModifiers);
            Item item = GetItem(itemId, itemShape);

            Msg.Message msgMessage = new Msg.Message();

            if (item.ExtendedProperties[MapiPropertyTag.PR_MESSAGE_CLASS] != null)
            {
                msgMessage.MessageClass = item.ExtendedProperties[MapiPropertyTag.PR_MESSAGE_CLASS].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_SUBJECT] != null)
            {
                msgMessage.Subject = item.ExtendedProperties[MapiPropertyTag.PR_SUBJECT].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_SUBJECT_PREFIX] != null)
            {
                msgMessage.SubjectPrefix = item.ExtendedProperties[MapiPropertyTag.PR_SUBJECT_PREFIX].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_CONVERSATION_TOPIC] != null)
            {
                msgMessage.ConversationTopic = item.ExtendedProperties[MapiPropertyTag.PR_CONVERSATION_TOPIC].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_DISPLAY_BCC] != null)
            {
                msgMessage.DisplayBcc = item.ExtendedProperties[MapiPropertyTag.PR_DISPLAY_BCC].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_DISPLAY_CC] != null)
            {
                msgMessage.DisplayCc = item.ExtendedProperties[MapiPropertyTag.PR_DISPLAY_CC].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_DISPLAY_TO] != null)
            {
                msgMessage.DisplayTo = item.ExtendedProperties[MapiPropertyTag.PR_DISPLAY_TO].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_REPLY_RECIPIENT_NAMES] != null)
            {
                msgMessage.ReplyTo = item.ExtendedProperties[MapiPropertyTag.PR_REPLY_RECIPIENT_NAMES].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_NORMALIZED_SUBJECT] != null)
            {
                msgMessage.NormalizedSubject = item.ExtendedProperties[MapiPropertyTag.PR_NORMALIZED_SUBJECT].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_BODY] != null)
            {
                msgMessage.Body = item.ExtendedProperties[MapiPropertyTag.PR_BODY].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_RTF_COMPRESSED] != null && item.ExtendedProperties[MapiPropertyTag.PR_RTF_COMPRESSED].Value != null && item.ExtendedProperties[MapiPropertyTag.PR_RTF_COMPRESSED].Value.Length > 0)
            {
                msgMessage.RtfCompressed = Convert.FromBase64String(item.ExtendedProperties[MapiPropertyTag.PR_RTF_COMPRESSED].Value);
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_SEARCH_KEY] != null && item.ExtendedProperties[MapiPropertyTag.PR_SEARCH_KEY].Value != null && item.ExtendedProperties[MapiPropertyTag.PR_SEARCH_KEY].Value.Length > 0)
            {
                msgMessage.SearchKey = Convert.FromBase64String(item.ExtendedProperties[MapiPropertyTag.PR_SEARCH_KEY].Value);
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_ENTRYID] != null && item.ExtendedProperties[MapiPropertyTag.PR_ENTRYID].Value != null && item.ExtendedProperties[MapiPropertyTag.PR_ENTRYID].Value.Length > 0)
            {
                msgMessage.EntryId = Convert.FromBase64String(item.ExtendedProperties[MapiPropertyTag.PR_ENTRYID].Value);
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_CREATION_TIME] != null && item.ExtendedProperties[MapiPropertyTag.PR_CREATION_TIME].Value != null)
            {
                msgMessage.CreationTime = Util.ParseDateTime(item.ExtendedProperties[MapiPropertyTag.PR_CREATION_TIME].Value);
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_LAST_MODIFICATION_TIME] != null && item.ExtendedProperties[MapiPropertyTag.PR_LAST_MODIFICATION_TIME].Value != null)
            {
                msgMessage.LastModificationTime = Util.ParseDateTime(item.ExtendedProperties[MapiPropertyTag.PR_LAST_MODIFICATION_TIME].Value);
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_MESSAGE_DELIVERY_TIME] != null && item.ExtendedProperties[MapiPropertyTag.PR_MESSAGE_DELIVERY_TIME].Value != null)
            {
                msgMessage.MessageDeliveryTime = Util.ParseDateTime(item.ExtendedProperties[MapiPropertyTag.PR_MESSAGE_DELIVERY_TIME].Value);
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_CLIENT_SUBMIT_TIME] != null && item.ExtendedProperties[MapiPropertyTag.PR_CLIENT_SUBMIT_TIME].Value != null)
            {
                msgMessage.ClientSubmitTime = Util.ParseDateTime(item.ExtendedProperties[MapiPropertyTag.PR_CLIENT_SUBMIT_TIME].Value);
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_CREATOR_NAME] != null)
            {
                msgMessage.CreatorName = item.ExtendedProperties[MapiPropertyTag.PR_CREATOR_NAME].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_LAST_MODIFIER_NAME] != null)
            {
                msgMessage.LastModifierName = item.ExtendedProperties[MapiPropertyTag.PR_LAST_MODIFIER_NAME].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_INTERNET_MESSAGE_ID] != null)
            {
                msgMessage.InternetMessageId = item.ExtendedProperties[MapiPropertyTag.PR_INTERNET_MESSAGE_ID].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_CONVERSATION_INDEX] != null && item.ExtendedProperties[MapiPropertyTag.PR_CONVERSATION_INDEX].Value != null && item.ExtendedProperties[MapiPropertyTag.PR_CONVERSATION_INDEX].Value.Length > 0)
            {
                msgMessage.ConversationIndex = Convert.FromBase64String(item.ExtendedProperties[MapiPropertyTag.PR_CONVERSATION_INDEX].Value);
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_ATTR_HIDDEN] != null)
            {
                msgMessage.IsHidden = Boolean.Parse(item.ExtendedProperties[MapiPropertyTag.PR_ATTR_HIDDEN].Value);
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_ATTR_READONLY] != null)
            {
                msgMessage.IsReadOnly = Boolean.Parse(item.ExtendedProperties[MapiPropertyTag.PR_ATTR_READONLY].Value);
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_ATTR_SYSTEM] != null)
            {
                msgMessage.IsSystem = Boolean.Parse(item.ExtendedProperties[MapiPropertyTag.PR_ATTR_SYSTEM].Value);
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_RTF_IN_SYNC] != null)
            {
                msgMessage.RtfInSync = Boolean.Parse(item.ExtendedProperties[MapiPropertyTag.PR_RTF_IN_SYNC].Value);
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_READ_RECEIPT_REQUESTED] != null)
            {
                msgMessage.ReadReceiptRequested = Boolean.Parse(item.ExtendedProperties[MapiPropertyTag.PR_READ_RECEIPT_REQUESTED].Value);
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_ORIGINATOR_DELIVERY_REPORT_REQUESTED] != null)
            {
                msgMessage.DeliveryReportRequested = Boolean.Parse(item.ExtendedProperties[MapiPropertyTag.PR_ORIGINATOR_DELIVERY_REPORT_REQUESTED].Value);
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_HTML] != null && item.ExtendedProperties[MapiPropertyTag.PR_HTML].Value != null && item.ExtendedProperties[MapiPropertyTag.PR_HTML].Value.Length > 0)
            {
                msgMessage.BodyHtml = Convert.FromBase64String(item.ExtendedProperties[MapiPropertyTag.PR_HTML].Value);
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_SENSITIVITY] != null)
            {
                if (item.ExtendedProperties[MapiPropertyTag.PR_SENSITIVITY].Value == "1")
                {
                    msgMessage.Sensitivity = Msg.Sensitivity.Personal;
                }
                else if (item.ExtendedProperties[MapiPropertyTag.PR_SENSITIVITY].Value == "2")
                {
                    msgMessage.Sensitivity = Msg.Sensitivity.Private;
                }
                else if (item.ExtendedProperties[MapiPropertyTag.PR_SENSITIVITY].Value == "3")
                {
                    msgMessage.Sensitivity = Msg.Sensitivity.Confidential;
                }
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_IMPORTANCE] != null)
            {
                if (item.ExtendedProperties[MapiPropertyTag.PR_IMPORTANCE].Value == "0")
                {
                    msgMessage.Importance = Msg.Importance.Low;
                }
                else if (item.ExtendedProperties[MapiPropertyTag.PR_IMPORTANCE].Value == "1")
                {
                    msgMessage.Importance = Msg.Importance.Normal;
                }
                else if (item.ExtendedProperties[MapiPropertyTag.PR_IMPORTANCE].Value == "2")
                {
                    msgMessage.Importance = Msg.Importance.High;
                }
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_PRIORITY] != null)
            {
                if (item.ExtendedProperties[MapiPropertyTag.PR_PRIORITY].Value == "-1")
                {
                    msgMessage.Priority = Msg.Priority.Low;
                }
                else if (item.ExtendedProperties[MapiPropertyTag.PR_PRIORITY].Value == "0")
                {
                    msgMessage.Priority = Msg.Priority.Normal;

                }
                else if (item.ExtendedProperties[MapiPropertyTag.PR_PRIORITY].Value == "1")
                {
                    msgMessage.Priority = Msg.Priority.High;
                }
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_FLAG_ICON] != null)
            {
                if (item.ExtendedProperties[MapiPropertyTag.PR_FLAG_ICON].Value == "1")
                {
                    msgMessage.FlagIcon = Msg.FlagIcon.Purple;
                }
                else if (item.ExtendedProperties[MapiPropertyTag.PR_FLAG_ICON].Value == "2")
                {
                    msgMessage.FlagIcon = Msg.FlagIcon.Orange;
                }
                else if (item.ExtendedProperties[MapiPropertyTag.PR_FLAG_ICON].Value == "3")
                {
                    msgMessage.FlagIcon = Msg.FlagIcon.Green;
                }
                else if (item.ExtendedProperties[MapiPropertyTag.PR_FLAG_ICON].Value == "4")
                {
                    msgMessage.FlagIcon = Msg.FlagIcon.Yellow;
                }
                else if (item.ExtendedProperties[MapiPropertyTag.PR_FLAG_ICON].Value == "5")
                {
                    msgMessage.FlagIcon = Msg.FlagIcon.Blue;
                }
                else if (item.ExtendedProperties[MapiPropertyTag.PR_FLAG_ICON].Value == "6")
                {
                    msgMessage.FlagIcon = Msg.FlagIcon.Red;
                }
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_FLAG_STATUS] != null)
            {
                if (item.ExtendedProperties[MapiPropertyTag.PR_FLAG_STATUS].Value == "1")
                {
                    msgMessage.FlagStatus = Msg.FlagStatus.Complete;
                }
                else if (item.ExtendedProperties[MapiPropertyTag.PR_FLAG_STATUS].Value == "2")
                {
                    msgMessage.FlagStatus = Msg.FlagStatus.Marked;
                }
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_RCVD_REPRESENTING_ADDRTYPE] != null)
            {
                msgMessage.ReceivedRepresentingAddressType = item.ExtendedProperties[MapiPropertyTag.PR_RCVD_REPRESENTING_ADDRTYPE].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_RCVD_REPRESENTING_EMAIL_ADDRESS] != null)
            {
                msgMessage.ReceivedRepresentingEmailAddress = item.ExtendedProperties[MapiPropertyTag.PR_RCVD_REPRESENTING_EMAIL_ADDRESS].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_RCVD_REPRESENTING_ENTRYID] != null && item.ExtendedProperties[MapiPropertyTag.PR_RCVD_REPRESENTING_ENTRYID].Value != null && item.ExtendedProperties[MapiPropertyTag.PR_RCVD_REPRESENTING_ENTRYID].Value.Length > 0)
            {
                msgMessage.ReceivedRepresentingEntryId = Convert.FromBase64String(item.ExtendedProperties[MapiPropertyTag.PR_RCVD_REPRESENTING_ENTRYID].Value);
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_RCVD_REPRESENTING_NAME] != null)
            {
                msgMessage.ReceivedRepresentingName = item.ExtendedProperties[MapiPropertyTag.PR_RCVD_REPRESENTING_NAME].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_RCVD_REPRESENTING_SEARCH_KEY] != null && item.ExtendedProperties[MapiPropertyTag.PR_RCVD_REPRESENTING_SEARCH_KEY].Value != null && item.ExtendedProperties[MapiPropertyTag.PR_RCVD_REPRESENTING_SEARCH_KEY].Value.Length > 0)
            {
                msgMessage.ReceivedRepresentingSearchKey = Convert.FromBase64String(item.ExtendedProperties[MapiPropertyTag.PR_RCVD_REPRESENTING_SEARCH_KEY].Value);
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_RECEIVED_BY_ADDRTYPE] != null)
            {
                msgMessage.ReceivedByAddressType = item.ExtendedProperties[MapiPropertyTag.PR_RECEIVED_BY_ADDRTYPE].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_RECEIVED_BY_EMAIL_ADDRESS] != null)
            {
                msgMessage.ReceivedByEmailAddress = item.ExtendedProperties[MapiPropertyTag.PR_RECEIVED_BY_EMAIL_ADDRESS].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_RECEIVED_BY_ENTRYID] != null && item.ExtendedProperties[MapiPropertyTag.PR_RECEIVED_BY_ENTRYID].Value != null && item.ExtendedProperties[MapiPropertyTag.PR_RECEIVED_BY_ENTRYID].Value.Length > 0)
            {
                msgMessage.ReceivedByEntryId = Convert.FromBase64String(item.ExtendedProperties[MapiPropertyTag.PR_RECEIVED_BY_ENTRYID].Value);
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_RECEIVED_BY_NAME] != null)
            {
                msgMessage.ReceivedByName = item.ExtendedProperties[MapiPropertyTag.PR_RECEIVED_BY_NAME].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_RECEIVED_BY_SEARCH_KEY] != null && item.ExtendedProperties[MapiPropertyTag.PR_RECEIVED_BY_SEARCH_KEY].Value != null && item.ExtendedProperties[MapiPropertyTag.PR_RECEIVED_BY_SEARCH_KEY].Value.Length > 0)
            {
                msgMessage.ReceivedBySearchKey = Convert.FromBase64String(item.ExtendedProperties[MapiPropertyTag.PR_RECEIVED_BY_SEARCH_KEY].Value);
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_SENDER_ADDRTYPE] != null)
            {
                msgMessage.SenderAddressType = item.ExtendedProperties[MapiPropertyTag.PR_SENDER_ADDRTYPE].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_SENDER_EMAIL_ADDRESS] != null)
            {
                msgMessage.SenderEmailAddress = item.ExtendedProperties[MapiPropertyTag.PR_SENDER_EMAIL_ADDRESS].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_SENDER_ENTRYID] != null && item.ExtendedProperties[MapiPropertyTag.PR_SENDER_ENTRYID].Value != null && item.ExtendedProperties[MapiPropertyTag.PR_SENDER_ENTRYID].Value.Length > 0)
            {
                msgMessage.SenderEntryId = Convert.FromBase64String(item.ExtendedProperties[MapiPropertyTag.PR_SENDER_ENTRYID].Value);
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_SENDER_NAME] != null)
            {
                msgMessage.SenderName = item.ExtendedProperties[MapiPropertyTag.PR_SENDER_NAME].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_SENDER_SEARCH_KEY] != null && item.ExtendedProperties[MapiPropertyTag.PR_SENDER_SEARCH_KEY].Value != null && item.ExtendedProperties[MapiPropertyTag.PR_SENDER_SEARCH_KEY].Value.Length > 0)
            {
                msgMessage.SenderSearchKey = Convert.FromBase64String(item.ExtendedProperties[MapiPropertyTag.PR_SENDER_SEARCH_KEY].Value);
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_SENT_REPRESENTING_ADDRTYPE] != null)
            {
                msgMessage.SentRepresentingAddressType = item.ExtendedProperties[MapiPropertyTag.PR_SENT_REPRESENTING_ADDRTYPE].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_SENT_REPRESENTING_EMAIL_ADDRESS] != null)
            {
                msgMessage.SentRepresentingEmailAddress = item.ExtendedProperties[MapiPropertyTag.PR_SENT_REPRESENTING_EMAIL_ADDRESS].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_SENT_REPRESENTING_ENTRYID] != null && item.ExtendedProperties[MapiPropertyTag.PR_SENT_REPRESENTING_ENTRYID].Value != null && item.ExtendedProperties[MapiPropertyTag.PR_SENT_REPRESENTING_ENTRYID].Value.Length > 0)
            {
                msgMessage.SentRepresentingEntryId = Convert.FromBase64String(item.ExtendedProperties[MapiPropertyTag.PR_SENT_REPRESENTING_ENTRYID].Value);
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_SENT_REPRESENTING_NAME] != null)
            {
                msgMessage.SentRepresentingName = item.ExtendedProperties[MapiPropertyTag.PR_SENT_REPRESENTING_NAME].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_SENT_REPRESENTING_SEARCH_KEY] != null && item.ExtendedProperties[MapiPropertyTag.PR_SENT_REPRESENTING_SEARCH_KEY].Value != null && item.ExtendedProperties[MapiPropertyTag.PR_SENT_REPRESENTING_SEARCH_KEY].Value.Length > 0)
            {
                msgMessage.SentRepresentingSearchKey = Convert.FromBase64String(item.ExtendedProperties[MapiPropertyTag.PR_SENT_REPRESENTING_SEARCH_KEY].Value);
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_TRANSPORT_MESSAGE_HEADERS] != null)
            {
                msgMessage.TransportMessageHeaders = item.ExtendedProperties[MapiPropertyTag.PR_TRANSPORT_MESSAGE_HEADERS].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_LAST_VERB_EXECUTED] != null)
            {
                if (item.ExtendedProperties[MapiPropertyTag.PR_LAST_VERB_EXECUTED].Value == "102")
                {
                    msgMessage.LastVerbExecuted = Msg.LastVerbExecuted.ReplyToSender;
                }
                else if (item.ExtendedProperties[MapiPropertyTag.PR_LAST_VERB_EXECUTED].Value == "103")
                {
                    msgMessage.LastVerbExecuted = Msg.LastVerbExecuted.ReplyToAll;
                }
                else if (item.ExtendedProperties[MapiPropertyTag.PR_LAST_VERB_EXECUTED].Value == "104")
                {
                    msgMessage.LastVerbExecuted = Msg.LastVerbExecuted.Forward;
                }
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_LAST_VERB_EXECUTION_TIME] != null && item.ExtendedProperties[MapiPropertyTag.PR_LAST_VERB_EXECUTION_TIME].Value != null)
            {
                msgMessage.LastVerbExecutionTime = Util.ParseDateTime(item.ExtendedProperties[MapiPropertyTag.PR_LAST_VERB_EXECUTION_TIME].Value);
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_MESSAGE_CODEPAGE] != null && item.ExtendedProperties[MapiPropertyTag.PR_MESSAGE_CODEPAGE].Value != null)
            {
                msgMessage.MessageCodePage = Int64.Parse(item.ExtendedProperties[MapiPropertyTag.PR_MESSAGE_CODEPAGE].Value);
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_INTERNET_CPID] != null && item.ExtendedProperties[MapiPropertyTag.PR_INTERNET_CPID].Value != null)
            {
                msgMessage.InternetCodePage = Int64.Parse(item.ExtendedProperties[MapiPropertyTag.PR_INTERNET_CPID].Value);
            }

            if (item.ExtendedProperties[outlookVersion] != null)
            {
                msgMessage.OutlookVersion = item.ExtendedProperties[outlookVersion].Value;
            }

            if (item.ExtendedProperties[outlookInternalVersion] != null && item.ExtendedProperties[outlookInternalVersion].Value != null)
            {
                msgMessage.OutlookInternalVersion = Int64.Parse(item.ExtendedProperties[outlookInternalVersion].Value);
            }

            if (item.ExtendedProperties[commonStart] != null && item.ExtendedProperties[commonStart].Value != null)
            {
                msgMessage.CommonStartTime = Util.ParseDateTime(item.ExtendedProperties[commonStart].Value);
            }

            if (item.ExtendedProperties[commonEnd] != null && item.ExtendedProperties[commonEnd].Value != null)
            {
                msgMessage.CommonEndTime = Util.ParseDateTime(item.ExtendedProperties[commonEnd].Value);
            }

            if (item.ExtendedProperties[flagDueBy] != null && item.ExtendedProperties[flagDueBy].Value != null)
            {
                msgMessage.FlagDueBy = Util.ParseDateTime(item.ExtendedProperties[flagDueBy].Value);
            }

            if (item.ExtendedProperties[isRecurring] != null)
            {
                msgMessage.IsRecurring = Boolean.Parse(item.ExtendedProperties[isRecurring].Value);
            }

            if (item.ExtendedProperties[reminderTime] != null && item.ExtendedProperties[reminderTime].Value != null)
            {
                msgMessage.ReminderTime = Util.ParseDateTime(item.ExtendedProperties[reminderTime].Value);
            }

            if (item.ExtendedProperties[reminderMinutesBeforeStart] != null && item.ExtendedProperties[reminderMinutesBeforeStart].Value != null)
            {
                msgMessage.ReminderMinutesBeforeStart = Int64.Parse(item.ExtendedProperties[reminderMinutesBeforeStart].Value);
            }

            if (item.ExtendedProperties[companies] != null && item.ExtendedProperties[companies].Values != null)
            {
                foreach (string company in item.ExtendedProperties[companies].Values)
                {
                    msgMessage.Companies.Add(company);
                }
            }

            if (item.Categories != null)
            {
                foreach (string category in item.Categories)
                {
                    msgMessage.Categories.Add(category);
                }
            }

            if (item.ExtendedProperties[billingInformation] != null)
            {
                msgMessage.BillingInformation = item.ExtendedProperties[billingInformation].Value;
            }

            if (item.ExtendedProperties[mileage] != null)
            {
                msgMessage.Mileage = item.ExtendedProperties[mileage].Value;
            }

            if (item.ExtendedProperties[reminderSoundFile] != null)
            {
                msgMessage.ReminderSoundFile = item.ExtendedProperties[reminderSoundFile].Value;
            }

            if (item.ExtendedProperties[isPrivate] != null)
            {
                msgMessage.IsPrivate = Boolean.Parse(item.ExtendedProperties[isPrivate].Value);
            }

            if (item.ExtendedProperties[isReminderSet] != null)
            {
                msgMessage.IsReminderSet = Boolean.Parse(item.ExtendedProperties[isReminderSet].Value);
            }

            if (item.ExtendedProperties[reminderOverrideDefault] != null)
            {
                msgMessage.ReminderOverrideDefault = Boolean.Parse(item.ExtendedProperties[reminderOverrideDefault].Value);
            }

            if (item.ExtendedProperties[reminderPlaySound] != null)
            {
                msgMessage.ReminderPlaySound = Boolean.Parse(item.ExtendedProperties[reminderPlaySound].Value);
            }

            if (item.ExtendedProperties[appointmentStartTime] != null && item.ExtendedProperties[appointmentStartTime].Value != null)
            {
                msgMessage.AppointmentStartTime = Util.ParseDateTime(item.ExtendedProperties[appointmentStartTime].Value);
            }

            if (item.ExtendedProperties[appointmentEndTime] != null && item.ExtendedProperties[appointmentEndTime].Value != null)
            {
                msgMessage.AppointmentEndTime = Util.ParseDateTime(item.ExtendedProperties[appointmentEndTime].Value);
            }

            if (item.ExtendedProperties[isAllDayEvent] != null)
            {
                msgMessage.IsAllDayEvent = Boolean.Parse(item.ExtendedProperties[isAllDayEvent].Value);
            }

            if (item.ExtendedProperties[location] != null)
            {
                msgMessage.Location = item.ExtendedProperties[location].Value;
            }

            if (item.ExtendedProperties[busyStatus] != null)
            {
                if (item.ExtendedProperties[busyStatus].Value == "0")
                {
                    msgMessage.BusyStatus = Msg.BusyStatus.Free;
                }
                else if (item.ExtendedProperties[busyStatus].Value == "1")
                {
                    msgMessage.BusyStatus = Msg.BusyStatus.Tentative;
                }
                else if (item.ExtendedProperties[busyStatus].Value == "2")
                {
                    msgMessage.BusyStatus = Msg.BusyStatus.Busy;
                }
                else if (item.ExtendedProperties[busyStatus].Value == "3")
                {
                    msgMessage.BusyStatus = Msg.BusyStatus.OutOfOffice;

                }
            }

            if (item.ExtendedProperties[meetingStatus] != null)
            {
                if (item.ExtendedProperties[meetingStatus].Value == "0")
                {
                    msgMessage.MeetingStatus = Msg.MeetingStatus.NonMeeting;
                }
                else if (item.ExtendedProperties[meetingStatus].Value == "1")
                {
                    msgMessage.MeetingStatus = Msg.MeetingStatus.Meeting;
                }
                else if (item.ExtendedProperties[meetingStatus].Value == "3")
                {
                    msgMessage.MeetingStatus = Msg.MeetingStatus.Received;
                }
                else if (item.ExtendedProperties[meetingStatus].Value == "4")
                {
                    msgMessage.MeetingStatus = Msg.MeetingStatus.CanceledOrganizer;
                }
                else if (item.ExtendedProperties[meetingStatus].Value == "5")
                {
                    msgMessage.MeetingStatus = Msg.MeetingStatus.Canceled;
                }
            }

            if (item.ExtendedProperties[responseStatus] != null)
            {
                if (item.ExtendedProperties[responseStatus].Value == "1")
                {
                    msgMessage.ResponseStatus = Msg.ResponseStatus.Organized;
                }
                else if (item.ExtendedProperties[responseStatus].Value == "2")
                {
                    msgMessage.ResponseStatus = Msg.ResponseStatus.Tentative;
                }
                else if (item.ExtendedProperties[responseStatus].Value == "3")
                {
                    msgMessage.ResponseStatus = Msg.ResponseStatus.Accepted;
                }
                else if (item.ExtendedProperties[responseStatus].Value == "4")
                {
                    msgMessage.ResponseStatus = Msg.ResponseStatus.Declined;
                }
                else if (item.ExtendedProperties[responseStatus].Value == "5")
                {
                    msgMessage.ResponseStatus = Msg.ResponseStatus.NotResponded;
                }
            }

            if (item.ExtendedProperties[recurrenceType] != null)
            {
                if (item.ExtendedProperties[recurrenceType].Value == "1")
                {
                    msgMessage.RecurrenceType = Msg.RecurrenceType.Daily;
                }
                else if (item.ExtendedProperties[recurrenceType].Value == "2")
                {
                    msgMessage.RecurrenceType = Msg.RecurrenceType.Weekly;
                }
                else if (item.ExtendedProperties[recurrenceType].Value == "3")
                {
                    msgMessage.RecurrenceType = Msg.RecurrenceType.Monthly;
                }
                else if (item.ExtendedProperties[recurrenceType].Value == "5")
                {
                    msgMessage.RecurrenceType = Msg.RecurrenceType.MonthNth;
                }
                else if (item.ExtendedProperties[recurrenceType].Value == "6")
                {
                    msgMessage.RecurrenceType = Msg.RecurrenceType.Yearly;
                }
                else if (item.ExtendedProperties[recurrenceType].Value == "7")
                {
                    msgMessage.RecurrenceType = Msg.RecurrenceType.YearNth;
                }
            }

            if (item.ExtendedProperties[appointmentMessageClass] != null)
            {
                msgMessage.AppointmentMessageClass = item.ExtendedProperties[appointmentMessageClass].Value;
            }

            if (item.ExtendedProperties[timeZone] != null)
            {
                msgMessage.TimeZone = item.ExtendedProperties[timeZone].Value;
            }

            if (item.ExtendedProperties[recurrencePatternDescription] != null)
            {
                msgMessage.RecurrencePatternDescription = item.ExtendedProperties[recurrencePatternDescription].Value;
            }

            if (item.ExtendedProperties[guid] != null && item.ExtendedProperties[guid].Value != null && item.ExtendedProperties[guid].Value.Length > 0)
            {
                msgMessage.Guid = Convert.FromBase64String(item.ExtendedProperties[guid].Value);
            }

            if (item.ExtendedProperties[label] != null && item.ExtendedProperties[label].Value != null)
            {
                msgMessage.Label = Int64.Parse(item.ExtendedProperties[label].Value);
            }

            if (item.ExtendedProperties[duration] != null && item.ExtendedProperties[duration].Value != null)
            {
                msgMessage.Duration = Int64.Parse(item.ExtendedProperties[duration].Value);
            }

            if (item.ExtendedProperties[taskStartDate] != null && item.ExtendedProperties[taskStartDate].Value != null)
            {
                msgMessage.TaskStartDate = Util.ParseDateTime(item.ExtendedProperties[taskStartDate].Value);
            }

            if (item.ExtendedProperties[taskDueDate] != null && item.ExtendedProperties[taskDueDate].Value != null)
            {
                msgMessage.TaskDueDate = Util.ParseDateTime(item.ExtendedProperties[taskDueDate].Value);
            }

            if (item.ExtendedProperties[owner] != null)
            {
                msgMessage.Owner = item.ExtendedProperties[owner].Value;
            }

            if (item.ExtendedProperties[delegator] != null)
            {
                msgMessage.Delegator = item.ExtendedProperties[delegator].Value;
            }

            if (item.ExtendedProperties[percentComplete] != null && item.ExtendedProperties[percentComplete].Value != null)
            {
                msgMessage.PercentComplete = double.Parse(item.ExtendedProperties[percentComplete].Value, CultureInfo.InvariantCulture) * 100;
            }

            if (item.ExtendedProperties[actualWork] != null && item.ExtendedProperties[actualWork].Value != null)
            {
                msgMessage.ActualWork = Int64.Parse(item.ExtendedProperties[actualWork].Value);
            }

            if (item.ExtendedProperties[totalWork] != null && item.ExtendedProperties[totalWork].Value != null)
            {
                msgMessage.TotalWork = Int64.Parse(item.ExtendedProperties[totalWork].Value);
            }

            if (item.ExtendedProperties[isTeamTask] != null)
            {
                msgMessage.IsTeamTask = Boolean.Parse(item.ExtendedProperties[isTeamTask].Value);
            }

            if (item.ExtendedProperties[isComplete] != null)
            {
                msgMessage.IsComplete = Boolean.Parse(item.ExtendedProperties[isComplete].Value);
            }

            if (item.ExtendedProperties[dateCompleted] != null && item.ExtendedProperties[dateCompleted].Value != null)
            {
                msgMessage.DateCompleted = Util.ParseDateTime(item.ExtendedProperties[dateCompleted].Value);
            }

            if (item.ExtendedProperties[taskStatus] != null)
            {
                if (item.ExtendedProperties[taskStatus].Value == "0")
                {
                    msgMessage.TaskStatus = Msg.TaskStatus.NotStarted;
                }
                else if (item.ExtendedProperties[taskStatus].Value == "1")
                {
                    msgMessage.TaskStatus = Msg.TaskStatus.InProgress;
                }
                else if (item.ExtendedProperties[taskStatus].Value == "2")
                {
                    msgMessage.TaskStatus = Msg.TaskStatus.Completed;
                }
                else if (item.ExtendedProperties[taskStatus].Value == "3")
                {
                    msgMessage.TaskStatus = Msg.TaskStatus.WaitingOnOthers;
                }
                else if (item.ExtendedProperties[taskStatus].Value == "4")
                {
                    msgMessage.TaskStatus = Msg.TaskStatus.Deferred;
                }
            }

            if (item.ExtendedProperties[taskOwnership] != null)
            {
                if (item.ExtendedProperties[taskOwnership].Value == "0")
                {
                    msgMessage.TaskOwnership = Msg.TaskOwnership.New;
                }
                else if (item.ExtendedProperties[taskOwnership].Value == "1")
                {
                    msgMessage.TaskOwnership = Msg.TaskOwnership.Delegated;
                }
                else if (item.ExtendedProperties[taskOwnership].Value == "2")
                {
                    msgMessage.TaskOwnership = Msg.TaskOwnership.Own;
                }
            }

            if (item.ExtendedProperties[taskDelegationState] != null)
            {
                if (item.ExtendedProperties[taskDelegationState].Value == "0")
                {
                    msgMessage.TaskDelegationState = Msg.TaskDelegationState.Owned;
                }
                else if (item.ExtendedProperties[taskDelegationState].Value == "1")
                {
                    msgMessage.TaskDelegationState = Msg.TaskDelegationState.OwnNew;
                }
                else if (item.ExtendedProperties[taskDelegationState].Value == "2")
                {
                    msgMessage.TaskDelegationState = Msg.TaskDelegationState.Accepted;
                }
                else if (item.ExtendedProperties[taskDelegationState].Value == "3")
                {
                    msgMessage.TaskDelegationState = Msg.TaskDelegationState.Declined;
                }
                else if (item.ExtendedProperties[taskDelegationState].Value == "4")
                {
                    msgMessage.TaskDelegationState = Msg.TaskDelegationState.NoMatch;
                }
            }

            if (item.ExtendedProperties[noteWidth] != null && item.ExtendedProperties[noteWidth].Value != null)
            {
                msgMessage.NoteWidth = Int64.Parse(item.ExtendedProperties[noteWidth].Value);
            }

            if (item.ExtendedProperties[noteHeight] != null && item.ExtendedProperties[noteHeight].Value != null)
            {
                msgMessage.NoteHeight = Int64.Parse(item.ExtendedProperties[noteHeight].Value);
            }

            if (item.ExtendedProperties[noteLeft] != null && item.ExtendedProperties[noteLeft].Value != null)
            {
                msgMessage.NoteLeft = Int64.Parse(item.ExtendedProperties[noteLeft].Value);
            }

            if (item.ExtendedProperties[noteTop] != null && item.ExtendedProperties[noteTop].Value != null)
            {
                msgMessage.NoteTop = Int64.Parse(item.ExtendedProperties[noteTop].Value);
            }

            if (item.ExtendedProperties[noteColor] != null)
            {
                if (item.ExtendedProperties[noteColor].Value == "0")
                {
                    msgMessage.NoteColor = Msg.NoteColor.Blue;
                }
                else if (item.ExtendedProperties[noteColor].Value == "1")
                {
                    msgMessage.NoteColor = Msg.NoteColor.Green;
                }
                else if (item.ExtendedProperties[noteColor].Value == "2")
                {
                    msgMessage.NoteColor = Msg.NoteColor.Pink;
                }
                else if (item.ExtendedProperties[noteColor].Value == "3")
                {
                    msgMessage.NoteColor = Msg.NoteColor.Yellow;
                }
                else if (item.ExtendedProperties[noteColor].Value == "4")
                {
                    msgMessage.NoteColor = Msg.NoteColor.White;
                }
            }

            if (item.ExtendedProperties[journalStartTime] != null && item.ExtendedProperties[journalStartTime].Value != null)
            {
                msgMessage.JournalStartTime = Util.ParseDateTime(item.ExtendedProperties[journalStartTime].Value);
            }

            if (item.ExtendedProperties[journalEndTime] != null && item.ExtendedProperties[journalEndTime].Value != null)
            {
                msgMessage.JournalEndTime = Util.ParseDateTime(item.ExtendedProperties[journalEndTime].Value);
            }

            if (item.ExtendedProperties[journalType] != null)
            {
                msgMessage.JournalType = item.ExtendedProperties[journalType].Value;
            }

            if (item.ExtendedProperties[journalTypeDescription] != null)
            {
                msgMessage.JournalTypeDescription = item.ExtendedProperties[journalTypeDescription].Value;
            }

            if (item.ExtendedProperties[journalDuration] != null && item.ExtendedProperties[journalDuration].Value != null)
            {
                msgMessage.JournalDuration = Int64.Parse(item.ExtendedProperties[journalDuration].Value);
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_BIRTHDAY] != null && item.ExtendedProperties[MapiPropertyTag.PR_BIRTHDAY].Value != null)
            {
                msgMessage.Birthday = Util.ParseDateTime(item.ExtendedProperties[MapiPropertyTag.PR_BIRTHDAY].Value);
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_CHILDRENS_NAMES] != null)
            {
                foreach (string name in item.ExtendedProperties[MapiPropertyTag.PR_CHILDRENS_NAMES].Values)
                {
                    msgMessage.ChildrenNames.Add(name);
                }
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_ASSISTANT] != null)
            {
                msgMessage.AssistentName = item.ExtendedProperties[MapiPropertyTag.PR_ASSISTANT].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_ASSISTANT_TELEPHONE_NUMBER] != null)
            {
                msgMessage.AssistentPhone = item.ExtendedProperties[MapiPropertyTag.PR_ASSISTANT_TELEPHONE_NUMBER].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_BUSINESS_TELEPHONE_NUMBER] != null)
            {
                msgMessage.BusinessPhone = item.ExtendedProperties[MapiPropertyTag.PR_BUSINESS_TELEPHONE_NUMBER].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_BUSINESS2_TELEPHONE_NUMBER] != null)
            {
                msgMessage.BusinessPhone2 = item.ExtendedProperties[MapiPropertyTag.PR_BUSINESS2_TELEPHONE_NUMBER].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_BUSINESS_FAX_NUMBER] != null)
            {
                msgMessage.BusinessFax = item.ExtendedProperties[MapiPropertyTag.PR_BUSINESS_FAX_NUMBER].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_BUSINESS_HOME_PAGE] != null)
            {
                msgMessage.BusinessHomePage = item.ExtendedProperties[MapiPropertyTag.PR_BUSINESS_HOME_PAGE].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_CALLBACK_TELEPHONE_NUMBER] != null)
            {
                msgMessage.CallbackPhone = item.ExtendedProperties[MapiPropertyTag.PR_CALLBACK_TELEPHONE_NUMBER].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_CAR_TELEPHONE_NUMBER] != null)
            {
                msgMessage.CarPhone = item.ExtendedProperties[MapiPropertyTag.PR_CAR_TELEPHONE_NUMBER].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_CELLULAR_TELEPHONE_NUMBER] != null)
            {
                msgMessage.CellularPhone = item.ExtendedProperties[MapiPropertyTag.PR_CELLULAR_TELEPHONE_NUMBER].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_COMPANY_MAIN_PHONE_NUMBER] != null)
            {
                msgMessage.CompanyMainPhone = item.ExtendedProperties[MapiPropertyTag.PR_COMPANY_MAIN_PHONE_NUMBER].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_COMPUTER_NETWORK_NAME] != null)
            {
                msgMessage.ComputerNetworkName = item.ExtendedProperties[MapiPropertyTag.PR_COMPUTER_NETWORK_NAME].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_CUSTOMER_ID] != null)
            {
                msgMessage.CustomerId = item.ExtendedProperties[MapiPropertyTag.PR_CUSTOMER_ID].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_DEPARTMENT_NAME] != null)
            {
                msgMessage.DepartmentName = item.ExtendedProperties[MapiPropertyTag.PR_DEPARTMENT_NAME].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_DISPLAY_NAME] != null)
            {
                msgMessage.DisplayName = item.ExtendedProperties[MapiPropertyTag.PR_DISPLAY_NAME].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_DISPLAY_NAME_PREFIX] != null)
            {
                msgMessage.DisplayNamePrefix = item.ExtendedProperties[MapiPropertyTag.PR_DISPLAY_NAME_PREFIX].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_FTP_SITE] != null)
            {
                msgMessage.FtpSite = item.ExtendedProperties[MapiPropertyTag.PR_FTP_SITE].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_GENERATION] != null)
            {
                msgMessage.Generation = item.ExtendedProperties[MapiPropertyTag.PR_GENERATION].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_GIVEN_NAME] != null)
            {
                msgMessage.GivenName = item.ExtendedProperties[MapiPropertyTag.PR_GIVEN_NAME].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_GOVERNMENT_ID_NUMBER] != null)
            {
                msgMessage.GovernmentId = item.ExtendedProperties[MapiPropertyTag.PR_GOVERNMENT_ID_NUMBER].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_HOBBIES] != null)
            {
                msgMessage.Hobbies = item.ExtendedProperties[MapiPropertyTag.PR_HOBBIES].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_HOME2_TELEPHONE_NUMBER] != null)
            {
                msgMessage.HomePhone2 = item.ExtendedProperties[MapiPropertyTag.PR_HOME2_TELEPHONE_NUMBER].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_HOME_ADDRESS_CITY] != null)
            {
                msgMessage.HomeAddressCity = item.ExtendedProperties[MapiPropertyTag.PR_HOME_ADDRESS_CITY].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_HOME_ADDRESS_COUNTRY] != null)
            {
                msgMessage.HomeAddressCountry = item.ExtendedProperties[MapiPropertyTag.PR_HOME_ADDRESS_COUNTRY].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_HOME_ADDRESS_POSTAL_CODE] != null)
            {
                msgMessage.HomeAddressPostalCode = item.ExtendedProperties[MapiPropertyTag.PR_HOME_ADDRESS_POSTAL_CODE].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_HOME_ADDRESS_POST_OFFICE_BOX] != null)
            {
                msgMessage.HomeAddressPostOfficeBox = item.ExtendedProperties[MapiPropertyTag.PR_HOME_ADDRESS_POST_OFFICE_BOX].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_HOME_ADDRESS_STATE_OR_PROVINCE] != null)
            {
                msgMessage.HomeAddressState = item.ExtendedProperties[MapiPropertyTag.PR_HOME_ADDRESS_STATE_OR_PROVINCE].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_HOME_ADDRESS_STREET] != null)
            {
                msgMessage.HomeAddressStreet = item.ExtendedProperties[MapiPropertyTag.PR_HOME_ADDRESS_STREET].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_HOME_FAX_NUMBER] != null)
            {
                msgMessage.HomeFax = item.ExtendedProperties[MapiPropertyTag.PR_HOME_FAX_NUMBER].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_HOME_TELEPHONE_NUMBER] != null)
            {
                msgMessage.HomePhone = item.ExtendedProperties[MapiPropertyTag.PR_HOME_TELEPHONE_NUMBER].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_INITIALS] != null)
            {
                msgMessage.Initials = item.ExtendedProperties[MapiPropertyTag.PR_INITIALS].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_ISDN_NUMBER] != null)
            {
                msgMessage.Isdn = item.ExtendedProperties[MapiPropertyTag.PR_ISDN_NUMBER].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_MANAGER_NAME] != null)
            {
                msgMessage.ManagerName = item.ExtendedProperties[MapiPropertyTag.PR_MANAGER_NAME].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_MIDDLE_NAME] != null)
            {
                msgMessage.MiddleName = item.ExtendedProperties[MapiPropertyTag.PR_MIDDLE_NAME].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_NICKNAME] != null)
            {
                msgMessage.Nickname = item.ExtendedProperties[MapiPropertyTag.PR_NICKNAME].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_OFFICE_LOCATION] != null)
            {
                msgMessage.OfficeLocation = item.ExtendedProperties[MapiPropertyTag.PR_OFFICE_LOCATION].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_OTHER_ADDRESS_CITY] != null)
            {
                msgMessage.OtherAddressCity = item.ExtendedProperties[MapiPropertyTag.PR_OTHER_ADDRESS_CITY].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_OTHER_ADDRESS_COUNTRY] != null)
            {
                msgMessage.OtherAddressCountry = item.ExtendedProperties[MapiPropertyTag.PR_OTHER_ADDRESS_COUNTRY].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_OTHER_ADDRESS_POSTAL_CODE] != null)
            {
                msgMessage.OtherAddressPostalCode = item.ExtendedProperties[MapiPropertyTag.PR_OTHER_ADDRESS_POSTAL_CODE].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_OTHER_ADDRESS_STATE_OR_PROVINCE] != null)
            {
                msgMessage.OtherAddressState = item.ExtendedProperties[MapiPropertyTag.PR_OTHER_ADDRESS_STATE_OR_PROVINCE].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_OTHER_ADDRESS_STREET] != null)
            {
                msgMessage.OtherAddressStreet = item.ExtendedProperties[MapiPropertyTag.PR_OTHER_ADDRESS_STREET].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_OTHER_TELEPHONE_NUMBER] != null)
            {
                msgMessage.OtherPhone = item.ExtendedProperties[MapiPropertyTag.PR_OTHER_TELEPHONE_NUMBER].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_PAGER_TELEPHONE_NUMBER] != null)
            {
                msgMessage.Pager = item.ExtendedProperties[MapiPropertyTag.PR_PAGER_TELEPHONE_NUMBER].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_POSTAL_ADDRESS] != null)
            {
                msgMessage.PostalAddress = item.ExtendedProperties[MapiPropertyTag.PR_POSTAL_ADDRESS].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_BUSINESS_ADDRESS_COUNTRY] != null)
            {
                msgMessage.BusinessAddressCountry = item.ExtendedProperties[MapiPropertyTag.PR_BUSINESS_ADDRESS_COUNTRY].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_BUSINESS_ADDRESS_CITY] != null)
            {
                msgMessage.BusinessAddressCity = item.ExtendedProperties[MapiPropertyTag.PR_BUSINESS_ADDRESS_CITY].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_BUSINESS_ADDRESS_POSTAL_CODE] != null)
            {
                msgMessage.BusinessAddressPostalCode = item.ExtendedProperties[MapiPropertyTag.PR_BUSINESS_ADDRESS_POSTAL_CODE].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_BUSINESS_ADDRESS_POST_OFFICE_BOX] != null)
            {
                msgMessage.BusinessAddressPostOfficeBox = item.ExtendedProperties[MapiPropertyTag.PR_BUSINESS_ADDRESS_POST_OFFICE_BOX].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_BUSINESS_ADDRESS_STATE_OR_PROVINCE] != null)
            {
                msgMessage.BusinessAddressState = item.ExtendedProperties[MapiPropertyTag.PR_BUSINESS_ADDRESS_STATE_OR_PROVINCE].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_BUSINESS_ADDRESS_STREET] != null)
            {
                msgMessage.BusinessAddressStreet = item.ExtendedProperties[MapiPropertyTag.PR_BUSINESS_ADDRESS_STREET].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_PRIMARY_FAX_NUMBER] != null)
            {
                msgMessage.PrimaryFax = item.ExtendedProperties[MapiPropertyTag.PR_PRIMARY_FAX_NUMBER].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_PRIMARY_TELEPHONE_NUMBER] != null)
            {
                msgMessage.PrimaryPhone = item.ExtendedProperties[MapiPropertyTag.PR_PRIMARY_TELEPHONE_NUMBER].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_PROFESSION] != null)
            {
                msgMessage.Profession = item.ExtendedProperties[MapiPropertyTag.PR_PROFESSION].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_RADIO_TELEPHONE_NUMBER] != null)
            {
                msgMessage.RadioPhone = item.ExtendedProperties[MapiPropertyTag.PR_RADIO_TELEPHONE_NUMBER].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_SPOUSE_NAME] != null)
            {
                msgMessage.SpouseName = item.ExtendedProperties[MapiPropertyTag.PR_SPOUSE_NAME].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_SURNAME] != null)
            {
                msgMessage.Surname = item.ExtendedProperties[MapiPropertyTag.PR_SURNAME].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_TELEX_NUMBER] != null)
            {
                msgMessage.Telex = item.ExtendedProperties[MapiPropertyTag.PR_TELEX_NUMBER].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_TITLE] != null)
            {
                msgMessage.Title = item.ExtendedProperties[MapiPropertyTag.PR_TITLE].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_TTYTDD_PHONE_NUMBER] != null)
            {
                msgMessage.TtyTddPhone = item.ExtendedProperties[MapiPropertyTag.PR_TTYTDD_PHONE_NUMBER].Value;
            }

            if (item.ExtendedProperties[MapiPropertyTag.PR_WEDDING_ANNIVERSARY] != null)
            {
                msgMessage.WeddingAnniversary = Util.ParseDateTime(item.ExtendedProperties[MapiPropertyTag.PR_WEDDING_ANNIVERSARY].Value);
            }

            if (item.ExtendedProperties[selectedMailingAddress] != null)
            {
                if (item.ExtendedProperties[selectedMailingAddress].Value == "1")
                {
                    msgMessage.SelectedMailingAddress = Msg.SelectedMailingAddress.Home;
                }
                else if (item.ExtendedProperties[selectedMailingAddress].Value == "2")
                {
                    msgMessage.SelectedMailingAddress = Msg.SelectedMailingAddress.Business;
                }
                else if (item.ExtendedProperties[selectedMailingAddress].Value == "3")
                {
                    msgMessage.SelectedMailingAddress = Msg.SelectedMailingAddress.Other;
                }
            }

            if (item.ExtendedProperties[hasPicture] != null)
            {
                msgMessage.ContactHasPicture = Boolean.Parse(item.ExtendedProperties[hasPicture].Value);
            }

            if (item.ExtendedProperties[fileAs] != null)
            {
                msgMessage.FileAs = item.ExtendedProperties[fileAs].Value;
            }

            if (item.ExtendedProperties[instantMessengerAddress] != null)
            {
                msgMessage.InstantMessengerAddress = item.ExtendedProperties[instantMessengerAddress].Value;
            }

            if (item.ExtendedProperties[internetFreeBusyAddress] != null)
            {
                msgMessage.InternetFreeBusyAddress = item.ExtendedProperties[internetFreeBusyAddress].Value;
            }

            if (item.ExtendedProperties[addressBookWorkAddress] != null)
            {
                msgMessage.BusinessAddress = item.ExtendedProperties[addressBookWorkAddress].Value;
            }

            if (item.ExtendedProperties[addressBookHomeAddress] != null)
            {
                msgMessage.HomeAddress = item.ExtendedProperties[addressBookHomeAddress].Value;
            }

            if (item.ExtendedProperties[addressBookOtherAddress] != null)
            {
                msgMessage.OtherAddress = item.ExtendedProperties[addressBookOtherAddress].Value;
            }

            if (item.ExtendedProperties[email1] != null)
            {
                msgMessage.Email1Address = item.ExtendedProperties[email1].Value;
            }

            if (item.ExtendedProperties[email2] != null)
            {
                msgMessage.Email2Address = item.ExtendedProperties[email2].Value;
            }

            if (item.ExtendedProperties[email3] != null)
            {
                msgMessage.Email3Address = item.ExtendedProperties[email3].Value;
            }

            if (item.ExtendedProperties[email1DisplayName] != null)
            {
                msgMessage.Email1DisplayName = item.ExtendedProperties[email1DisplayName].Value;
            }

            if (item.ExtendedProperties[email2DisplayName] != null)
            {
                msgMessage.Email2DisplayName = item.ExtendedProperties[email2DisplayName].Value;
            }

            if (item.ExtendedProperties[email3DisplayName] != null)
            {
                msgMessage.Email3DisplayName = item.ExtendedProperties[email3DisplayName].Value;
            }

            if (item.ExtendedProperties[email1DisplayAs] != null)
            {
                msgMessage.Email1DisplayAs = item.ExtendedProperties[email1DisplayAs].Value;
            }

            if (item.ExtendedProperties[email2DisplayAs] != null)
            {
                msgMessage.Email2DisplayAs = item.ExtendedProperties[email2DisplayAs].Value;
            }

            if (item.ExtendedProperties[email3DisplayAs] != null)
            {
                msgMessage.Email3DisplayAs = item.ExtendedProperties[email3DisplayAs].Value;
            }

            if (item.ExtendedProperties[email1Type] != null)
            {
                msgMessage.Email1Type = item.ExtendedProperties[email1Type].Value;
            }

            if (item.ExtendedProperties[email2Type] != null)
            {
                msgMessage.Email2Type = item.ExtendedProperties[email2Type].Value;
            }

            if (item.ExtendedProperties[email3Type] != null)
            {
                msgMessage.Email3Type = item.ExtendedProperties[email3Type].Value;
            }

            if (item.ExtendedProperties[email1EntryId] != null && item.ExtendedProperties[email1EntryId].Value != null && item.ExtendedProperties[email1EntryId].Value.Length > 0)
            {
                msgMessage.Email1EntryId = Convert.FromBase64String(item.ExtendedProperties[email1EntryId].Value);
            }

            if (item.ExtendedProperties[email2EntryId] != null && item.ExtendedProperties[email2EntryId].Value != null && item.ExtendedProperties[email2EntryId].Value.Length > 0)
            {
                msgMessage.Email2EntryId = Convert.FromBase64String(item.ExtendedProperties[email2EntryId].Value);
            }

            if (item.ExtendedProperties[email3EntryId] != null && item.ExtendedProperties[email3EntryId].Value != null && item.ExtendedProperties[email3EntryId].Value.Length > 0)
            {
                msgMessage.Email3EntryId = Convert.FromBase64String(item.ExtendedProperties[email3EntryId].Value);
            }


            for (int i = 0; i < customPropertyPaths.Count; i++)
            {
                if (item.ExtendedProperties[customPropertyPaths[i]] != null && item.ExtendedProperties[customPropertyPaths[i]].Value != null)
                {
                    if (customPropertyPaths[i] is PropertyId)
                    {
                        PropertyId propertyId = (PropertyId)customPropertyPaths[i];
                        Msg.ExtendedPropertyId extendedPropertyId = new Msg.ExtendedPropertyId();
                        extendedPropertyId.Id = propertyId.Id;
                        extendedPropertyId.Guid = Util.ConvertStandardPropertySetToByteArray(propertyId.Set);
                        extendedPropertyId.Type = Util.ConvertMapiPropertyTypeToMsgPropertyType(propertyId.Type);

                        if (propertyId.Type == MapiPropertyType.Boolean)
                        {
                            bool propertyValue = Convert.ToBoolean(item.ExtendedProperties[customPropertyPaths[i]].Value);
                            Msg.ExtendedProperty msgExtendedProperty = new Msg.ExtendedProperty(extendedPropertyId, propertyValue);
                            msgMessage.ExtendedProperties.Add(msgExtendedProperty);
                        }
                        else if (propertyId.Type == MapiPropertyType.Short)
                        {
                            Int16 propertyValue = Convert.ToInt16(item.ExtendedProperties[customPropertyPaths[i]].Value);
                            Msg.ExtendedProperty msgExtendedProperty = new Msg.ExtendedProperty(extendedPropertyId, propertyValue);
                            msgMessage.ExtendedProperties.Add(msgExtendedProperty);
                        }
                        else if (propertyId.Type == MapiPropertyType.Integer)
                        {
                            Int32 propertyValue = Convert.ToInt32(item.ExtendedProperties[customPropertyPaths[i]].Value);
                            Msg.ExtendedProperty msgExtendedProperty = new Msg.ExtendedProperty(extendedPropertyId, propertyValue);
                            msgMessage.ExtendedProperties.Add(msgExtendedProperty);
                        }
                        else if (propertyId.Type == MapiPropertyType.Long)
                        {
                            Int64 propertyValue = Convert.ToInt64(item.ExtendedProperties[customPropertyPaths[i]].Value);
                            Msg.ExtendedProperty msgExtendedProperty = new Msg.ExtendedProperty(extendedPropertyId, propertyValue);
                            msgMessage.ExtendedProperties.Add(msgExtendedProperty);
                        }
                        else if (propertyId.Type == MapiPropertyType.Float || propertyId.Type == MapiPropertyType.Double)
                        {
                            Double propertyValue = Convert.ToDouble(item.ExtendedProperties[customPropertyPaths[i]].Value);
                            Msg.ExtendedProperty msgExtendedProperty = new Msg.ExtendedProperty(extendedPropertyId, propertyValue);
                            msgMessage.ExtendedProperties.Add(msgExtendedProperty);
                        }
                        else if (propertyId.Type == MapiPropertyType.SystemTime || propertyId.Type == MapiPropertyType.Null)
                        {
                            DateTime propertyValue = Convert.ToDateTime(item.ExtendedProperties[customPropertyPaths[i]].Value);
                            Msg.ExtendedProperty msgExtendedProperty = new Msg.ExtendedProperty(extendedPropertyId, propertyValue);
                            msgMessage.ExtendedProperties.Add(msgExtendedProperty);
                        }
                        else
                        {
                            String propertyValue = item.ExtendedProperties[customPropertyPaths[i]].Value;
                            Msg.ExtendedProperty msgExtendedProperty = new Msg.ExtendedProperty(extendedPropertyId, propertyValue);
                            msgMessage.ExtendedProperties.Add(msgExtendedProperty);
                        }
                    }
                    else if (customPropertyPaths[i] is CustomPropertyId)
                    {
                        CustomPropertyId propertyId = (CustomPropertyId)customPropertyPaths[i];
                        Msg.ExtendedPropertyId extendedPropertyId = new Msg.ExtendedPropertyId();
                        extendedPropertyId.Id = propertyId.Id;
                        extendedPropertyId.Guid = new Guid(propertyId.Set).ToByteArray();
                        extendedPropertyId.Type = Util.ConvertMapiPropertyTypeToMsgPropertyType(propertyId.Type);

                        if (propertyId.Type == MapiPropertyType.Boolean)
                        {
                            bool propertyValue = Convert.ToBoolean(item.ExtendedProperties[customPropertyPaths[i]].Value);
                            Msg.ExtendedProperty msgExtendedProperty = new Msg.ExtendedProperty(extendedPropertyId, propertyValue);
                            msgMessage.ExtendedProperties.Add(msgExtendedProperty);
                        }
                        else if (propertyId.Type == MapiPropertyType.Short)
                        {
                            Int16 propertyValue = Convert.ToInt16(item.ExtendedProperties[customPropertyPaths[i]].Value);
                            Msg.ExtendedProperty msgExtendedProperty = new Msg.ExtendedProperty(extendedPropertyId, propertyValue);
                            msgMessage.ExtendedProperties.Add(msgExtendedProperty);
                        }
                        else if (propertyId.Type == MapiPropertyType.Integer)
                        {
                            Int32 propertyValue = Convert.ToInt32(item.ExtendedProperties[customPropertyPaths[i]].Value);
                            Msg.ExtendedProperty msgExtendedProperty = new Msg.ExtendedProperty(extendedPropertyId, propertyValue);
                            msgMessage.ExtendedProperties.Add(msgExtendedProperty);
                        }
                        else if (propertyId.Type == MapiPropertyType.Long)
                        {
                            Int64 propertyValue = Convert.ToInt64(item.ExtendedProperties[customPropertyPaths[i]].Value);
                            Msg.ExtendedProperty msgExtendedProperty = new Msg.ExtendedProperty(extendedPropertyId, propertyValue);
                            msgMessage.ExtendedProperties.Add(msgExtendedProperty);
                        }
                        else if (propertyId.Type == MapiPropertyType.Float || propertyId.Type == MapiPropertyType.Double)
                        {
                            Double propertyValue = Convert.ToDouble(item.ExtendedProperties[customPropertyPaths[i]].Value);
                            Msg.ExtendedProperty msgExtendedProperty = new Msg.ExtendedProperty(extendedPropertyId, propertyValue);
                            msgMessage.ExtendedProperties.Add(msgExtendedProperty);
                        }
                        else if (propertyId.Type == MapiPropertyType.SystemTime || propertyId.Type == MapiPropertyType.Null)
                        {
                            DateTime propertyValue = Convert.ToDateTime(item.ExtendedProperties[customPropertyPaths[i]].Value);
                            Msg.ExtendedProperty msgExtendedProperty = new Msg.ExtendedProperty(extendedPropertyId, propertyValue);
                            msgMessage.ExtendedProperties.Add(msgExtendedProperty);
                        }
                        else
                        {
                            String propertyValue = item.ExtendedProperties[customPropertyPaths[i]].Value;
                            Msg.ExtendedProperty msgExtendedProperty = new Msg.ExtendedProperty(extendedPropertyId, propertyValue);
                            msgMessage.ExtendedProperties.Add(msgExtendedProperty);
                        }
                    }
                    else if (customPropertyPaths[i] is PropertyName)
                    {
                        PropertyName propertyName = (PropertyName)customPropertyPaths[i];
                        Msg.ExtendedPropertyName extendedPropertyName = new Msg.ExtendedPropertyName();
                        extendedPropertyName.Name = propertyName.Name;
                        extendedPropertyName.Guid = Util.ConvertStandardPropertySetToByteArray(propertyName.Set);
                        extendedPropertyName.Type = Util.ConvertMapiPropertyTypeToMsgPropertyType(propertyName.Type);

                        if (propertyName.Type == MapiPropertyType.Boolean)
                        {
                            bool propertyValue = Convert.ToBoolean(item.ExtendedProperties[customPropertyPaths[i]].Value);
                            Msg.ExtendedProperty msgExtendedProperty = new Msg.ExtendedProperty(extendedPropertyName, propertyValue);
                            msgMessage.ExtendedProperties.Add(msgExtendedProperty);
                        }
                        else if (propertyName.Type == MapiPropertyType.Short)
                        {
                            Int16 propertyValue = Convert.ToInt16(item.ExtendedProperties[customPropertyPaths[i]].Value);
                            Msg.ExtendedProperty msgExtendedProperty = new Msg.ExtendedProperty(extendedPropertyName, propertyValue);
                            msgMessage.ExtendedProperties.Add(msgExtendedProperty);
                        }
                        else if (propertyName.Type == MapiPropertyType.Integer)
                        {
                            Int32 propertyValue = Convert.ToInt32(item.ExtendedProperties[customPropertyPaths[i]].Value);
                            Msg.ExtendedProperty msgExtendedProperty = new Msg.ExtendedProperty(extendedPropertyName, propertyValue);
                            msgMessage.ExtendedProperties.Add(msgExtendedProperty);
                        }
                        else if (propertyName.Type == MapiPropertyType.Long)
                        {
                            Int64 propertyValue = Convert.ToInt64(item.ExtendedProperties[customPropertyPaths[i]].Value);
                            Msg.ExtendedProperty msgExtendedProperty = new Msg.ExtendedProperty(extendedPropertyName, propertyValue);
                            msgMessage.ExtendedProperties.Add(msgExtendedProperty);
                        }
                        else if (propertyName.Type == MapiPropertyType.Float || propertyName.Type == MapiPropertyType.Double)
                        {
                            Double propertyValue = Convert.ToDouble(item.ExtendedProperties[customPropertyPaths[i]].Value);
                            Msg.ExtendedProperty msgExtendedProperty = new Msg.ExtendedProperty(extendedPropertyName, propertyValue);
                            msgMessage.ExtendedProperties.Add(msgExtendedProperty);
                        }
                        else if (propertyName.Type == MapiPropertyType.SystemTime || propertyName.Type == MapiPropertyType.Null)
                        {
                            DateTime propertyValue = Convert.ToDateTime(item.ExtendedProperties[customPropertyPaths[i]].Value);
                            Msg.ExtendedProperty msgExtendedProperty = new Msg.ExtendedProperty(extendedPropertyName, propertyValue);
                            msgMessage.ExtendedProperties.Add(msgExtendedProperty);
                        }
                        else
                        {
                            String propertyValue = item.ExtendedProperties[customPropertyPaths[i]].Value;
                            Msg.ExtendedProperty msgExtendedProperty = new Msg.ExtendedProperty(extendedPropertyName, propertyValue);
                            msgMessage.ExtendedProperties.Add(msgExtendedProperty);
                        }
                    }
                    else if (customPropertyPaths[i] is CustomPropertyName)
                    {
                        CustomPropertyName propertyName = (CustomPropertyName)customPropertyPaths[i];

                        Msg.ExtendedPropertyName extendedPropertyName = new Msg.ExtendedPropertyName();
                        extendedPropertyName.Name = propertyName.Name;
                        extendedPropertyName.Guid = new Guid(propertyName.Set).ToByteArray();
                        extendedPropertyName.Type = Util.ConvertMapiPropertyTypeToMsgPropertyType(propertyName.Type);

                        if (propertyName.Type == MapiPropertyType.Boolean)
                        {
                            bool propertyValue = Convert.ToBoolean(item.ExtendedProperties[customPropertyPaths[i]].Value);
                            Msg.ExtendedProperty msgExtendedProperty = new Msg.ExtendedProperty(extendedPropertyName, propertyValue);
                            msgMessage.ExtendedProperties.Add(msgExtendedProperty);
                        }
                        else if (propertyName.Type == MapiPropertyType.Short)
                        {
                            Int16 propertyValue = Convert.ToInt16(item.ExtendedProperties[customPropertyPaths[i]].Value);
                            Msg.ExtendedProperty msgExtendedProperty = new Msg.ExtendedProperty(extendedPropertyName, propertyValue);
                            msgMessage.ExtendedProperties.Add(msgExtendedProperty);
                        }
                        else if (propertyName.Type == MapiPropertyType.Integer)
                        {
                            Int32 propertyValue = Convert.ToInt32(item.ExtendedProperties[customPropertyPaths[i]].Value);
                            Msg.ExtendedProperty msgExtendedProperty = new Msg.ExtendedProperty(extendedPropertyName, propertyValue);
                            msgMessage.ExtendedProperties.Add(msgExtendedProperty);
                        }
                        else if (propertyName.Type == MapiPropertyType.Long)
                        {
                            Int64 propertyValue = Convert.ToInt64(item.ExtendedProperties[customPropertyPaths[i]].Value);
                            Msg.ExtendedProperty msgExtendedProperty = new Msg.ExtendedProperty(extendedPropertyName, propertyValue);
                            msgMessage.ExtendedProperties.Add(msgExtendedProperty);
                        }
                        else if (propertyName.Type == MapiPropertyType.Float || propertyName.Type == MapiPropertyType.Double)
                        {
                            Double propertyValue = Convert.ToDouble(item.ExtendedProperties[customPropertyPaths[i]].Value);
                            Msg.ExtendedProperty msgExtendedProperty = new Msg.ExtendedProperty(extendedPropertyName, propertyValue);
                            msgMessage.ExtendedProperties.Add(msgExtendedProperty);
                        }
                        else if (propertyName.Type == MapiPropertyType.SystemTime || propertyName.Type == MapiPropertyType.Null)
                        {
                            DateTime propertyValue = Convert.ToDateTime(item.ExtendedProperties[customPropertyPaths[i]].Value);
                            Msg.ExtendedProperty msgExtendedProperty = new Msg.ExtendedProperty(extendedPropertyName, propertyValue);
                            msgMessage.ExtendedProperties.Add(msgExtendedProperty);
                        }
                        else
                        {
                            String propertyValue = item.ExtendedProperties[customPropertyPaths[i]].Value;
                            Msg.ExtendedProperty msgExtendedProperty = new Msg.ExtendedProperty(extendedPropertyName, propertyValue);
                            msgMessage.ExtendedProperties.Add(msgExtendedProperty);
                        }
                    }
                }
            }


            if (msgMessage.MessageClass != "IPM.Activity" && msgMessage.MessageClass != "IPM.StickyNote" && item is Message)
            {
                Message message = GetMessage(item.ItemId);

                for (int i = 0; i < message.ToRecipients.Count; i++)
                {
                    Mailbox mailbox = message.ToRecipients[i];
                    Msg.Recipient recipient = new Msg.Recipient();

                    recipient.DisplayName = mailbox.Name;
                    recipient.AddressType = "SMTP";
                    recipient.RecipientType = Msg.RecipientType.To;
                    recipient.EmailAddress = mailbox.EmailAddress;
                    recipient.EntryId = Util.CreateRecipientEntryId(mailbox.EmailAddress);

                    msgMessage.Recipients.Add(recipient);
                }

                for (int i = 0; i < message.CcRecipients.Count; i++)
                {
                    Mailbox mailbox = message.CcRecipients[i];
                    Msg.Recipient recipient = new Msg.Recipient();

                    recipient.DisplayName = mailbox.Name;
                    recipient.AddressType = "SMTP";
                    recipient.RecipientType = Msg.RecipientType.Cc;
                    recipient.EmailAddress = mailbox.EmailAddress;
                    recipient.EntryId = Util.CreateRecipientEntryId(mailbox.EmailAddress);

                    msgMessage.Recipients.Add(recipient);
                }

                for (int i = 0; i < message.BccRecipients.Count; i++)
                {
                    Mailbox mailbox = message.BccRecipients[i];
                    Msg.Recipient recipient = new Msg.Recipient();

                    recipient.DisplayName = mailbox.Name;
                    recipient.AddressType = "SMTP";
                    recipient.RecipientType = Msg.RecipientType.Bcc;
                    recipient.EmailAddress = mailbox.EmailAddress;
                    recipient.EntryId = Util.CreateRecipientEntryId(mailbox.EmailAddress);

                    msgMessage.Recipients.Add(recipient);
                }

            }
            else if (item is Appointment)
            {
                Appointment appointment = GetAppointment(item.ItemId);

                for (int i = 0; i < appointment.RequiredAttendees.Count; i++)
                {
                    Attendee attendee = appointment.RequiredAttendees[i];

                    if (attendee != null && attendee.Mailbox != null)
                    {
                        Msg.Recipient recipient = new Msg.Recipient();

                        recipient.DisplayName = attendee.Mailbox.Name;
                        recipient.AddressType = "SMTP";
                        recipient.RecipientType = Msg.RecipientType.To;
                        recipient.EmailAddress = attendee.Mailbox.EmailAddress;
                        recipient.EntryId = Util.CreateRecipientEntryId(attendee.Mailbox.EmailAddress);

                        msgMessage.Recipients.Add(recipient);
                    }
                }

                for (int i = 0; i < appointment.OptionalAttendees.Count; i++)
                {
                    Attendee attendee = appointment.OptionalAttendees[i];

                    if (attendee != null && attendee.Mailbox != null)
                    {
                        Msg.Recipient recipient = new Msg.Recipient();

                        recipient.DisplayName = attendee.Mailbox.Name;
                        recipient.AddressType = "SMTP";
                        recipient.RecipientType = Msg.RecipientType.Cc;
                        recipient.EmailAddress = attendee.Mailbox.EmailAddress;
                        recipient.EntryId = Util.CreateRecipientEntryId(attendee.Mailbox.EmailAddress);

                        msgMessage.Recipients.Add(recipient);
                    }
                }

                for (int i = 0; i < appointment.Resources.Count; i++)
                {
                    Attendee attendee = appointment.Resources[i];

                    if (attendee != null && attendee.Mailbox != null)
                    {
                        Msg.Recipient recipient = new Msg.Recipient();

                        recipient.DisplayName = attendee.Mailbox.Name;
                        recipient.AddressType = "SMTP";
                        recipient.RecipientType = Msg.RecipientType.Bcc;
                        recipient.EmailAddress = attendee.Mailbox.EmailAddress;
                        recipient.EntryId = Util.CreateRecipientEntryId(attendee.Mailbox.EmailAddress);

                        msgMessage.Recipients.Add(recipient);
                    }
                }
            }

            if (item.Attachments != null && item.Attachments.Count > 0)
            {
                msgMessage.HasAttachment = true;

                IList<AttachmentInfo> attachmentInfos = item.Attachments;

                AttachmentShape attachmentShape = new AttachmentShape(true);
                IList<Attachment> attachments = GetAttachments(attachmentInfos, attachmentShape);

                for (int i = 0; i < attachments.Count; i++)
                {
                    if (attachments[i] is FileAttachment)
                    {
                        FileAttachment fileAttachment = (FileAttachment)attachments[i];

                        Msg.Attachment msgAttachment = new Msg.Attachment();
                        msgAttachment.Data = fileAttachment.Content;
                        msgAttachment.DisplayName = fileAttachment.Name;
                        msgAttachment.FileName = fileAttachment.Name;
                        msgAttachment.LongFileName = fileAttachment.Name;
                        msgAttachment.ContentId = fileAttachment.ContentId;
                        msgAttachment.ContentLocation = fileAttachment.ContentLocation;
                        msgAttachment.MimeTag = fileAttachment.ContentType;
                        msgMessage.Attachments.Add(msgAttachment);
                    }
                    else
                    {
                        ItemAttachment itemAttachment = (ItemAttachment)attachments[i];

                        if (itemAttachment != null && itemAttachment.Item != null && itemAttachment.Item.MimeContent != null)
                        {
                            Encoding controlEncoding = Encoding.UTF8;

                            if (itemAttachment.Item.MimeContent.CharacterSet != null)
                            {
                                controlEncoding = Encoding.GetEncoding(itemAttachment.Item.MimeContent.CharacterSet);
                            }

                            byte[] content = null;

                            if (itemAttachment.Item.MimeContent.Text != null)
                            {
                                content = controlEncoding.GetBytes(itemAttachment.Item.MimeContent.Text);
                            }

                            if (content != null)
                            {
                                string fileName = itemAttachment.Name + ".eml";

                                fileName = fileName.Replace("/", " ");

                                Msg.Attachment msgAttachment = new Msg.Attachment();
                                msgAttachment.Data = content;
                                msgAttachment.DisplayName = itemAttachment.Name;
                                msgAttachment.FileName = fileName;
                                msgAttachment.LongFileName = fileName;
                                msgAttachment.ContentId = itemAttachment.ContentId;
                                msgAttachment.ContentLocation = itemAttachment.ContentLocation;
                                msgAttachment.MimeTag = itemAttachment.ContentType;

                                msgMessage.Attachments.Add(msgAttachment);
                            }
                        }
                    }
                }
            }

            return msgMessage;
        }
    }
}
