/*
 * Converts enum values to fixed string forms and those strings back to enum values, usually with
 * one method per direction sharing a name and differing only in parameter type. Each method is a
 * chain of equality tests ending in an unconditional else, so input that matches no branch gets
 * the else value instead of throwing. That includes a null string and an integer cast to an enum
 * that names no member. String tests use C#'s == on strings, which is ordinal and case-sensitive.
 * The methods hold no state and can be called in any order.
 */
using System;

namespace Independentsoft.Exchange
{
	/// <summary>
	/// Represents a EnumUtil.
	/// </summary>
	public partial class EnumUtil
	{	
		/// <summary>
		/// Maps each MapiPropertyType member to its string name. The spellings equal the member
		/// names except for the two CLSID members, which are written in capitals. SystemTimeArray
		/// has no test of its own; the final else produces it, and also produces it for any value
		/// that names no member.
		/// </summary>
		internal static string ParseMapiPropertyType(MapiPropertyType type)
		{
			// Each branch tests one distinct member, so the order of the tests does not change the
			// result, only how many comparisons run before a match.
			if(type == MapiPropertyType.ApplicationTime)
			{
				// Example: ApplicationTime returns "ApplicationTime" on the first test, and the
				// string overload below turns that text back into ApplicationTime on its own first
				// test, so the pair round-trips.
				return "ApplicationTime";
			}
			else if(type == MapiPropertyType.ApplicationTimeArray)
			{
				return "ApplicationTimeArray";
			}
			else if(type == MapiPropertyType.Binary)
			{
				return "Binary";
			}
			else if(type == MapiPropertyType.BinaryArray)
			{
				return "BinaryArray";
			}
			else if(type == MapiPropertyType.Boolean)
			{
				return "Boolean";
			}
			else if(type == MapiPropertyType.Clsid)
			{
				// Clsid is written as "CLSID", not "Clsid". The string overload expects the same
				// casing, so a change here must be mirrored there to keep the round trip.
				return "CLSID";
			}
			else if(type == MapiPropertyType.ClsidArray)
			{
				return "CLSIDArray";
			}
			else if(type == MapiPropertyType.Currency)
			{
				return "Currency";
			}
			else if(type == MapiPropertyType.CurrencyArray)
			{
				return "CurrencyArray";
			}
			else if(type == MapiPropertyType.Double)
			{
				return "Double";
			}
			else if(type == MapiPropertyType.DoubleArray)
			{
				return "DoubleArray";
			}
			else if(type == MapiPropertyType.Error)
			{
				return "Error";
			}
			else if(type == MapiPropertyType.Float)
			{
				return "Float";
			}
			else if(type == MapiPropertyType.FloatArray)
			{
				return "FloatArray";
			}
			else if(type == MapiPropertyType.Integer)
			{
				return "Integer";
			}
			else if(type == MapiPropertyType.IntegerArray)
			{
				return "IntegerArray";
			}
			else if(type == MapiPropertyType.Long)
			{
				return "Long";
			}
			else if(type == MapiPropertyType.LongArray)
			{
				return "LongArray";
			}
			else if(type == MapiPropertyType.Null)
			{
				return "Null";
			}
			else if(type == MapiPropertyType.Object)
			{
				return "Object";
			}
			else if(type == MapiPropertyType.ObjectArray)
			{
				return "ObjectArray";
			}
			else if(type == MapiPropertyType.Short)
			{
				return "Short";
			}
			else if(type == MapiPropertyType.ShortArray)
			{
				return "ShortArray";
			}
			else if(type == MapiPropertyType.String)
			{
				return "String";
			}
			else if(type == MapiPropertyType.StringArray)
			{
				return "StringArray";
			}
			else if(type == MapiPropertyType.SystemTime)
			{
				return "SystemTime";
			}
			else
			{
				// SystemTimeArray and any unmatched value reach this line, so an out-of-range
				// value is written as "SystemTimeArray" and reads back as that member.
				return "SystemTimeArray";
			}
		}

		/// <summary>
		/// Reverse of the overload above. MapiPropertyType has no None-like member here, so an
		/// unknown, misspelled, empty or null string becomes SystemTimeArray. For example, "Clsid"
		/// fails the "CLSID" test because of its casing and falls through to that result.
		/// </summary>
		internal static MapiPropertyType ParseMapiPropertyType(string type)
		{
			// String == against a literal is false, not an exception, when type is null, so null
			// simply walks every test and reaches the else.
			if(type == "ApplicationTime")
			{
				return MapiPropertyType.ApplicationTime;
			}
			else if(type == "ApplicationTimeArray")
			{
				return MapiPropertyType.ApplicationTimeArray;
			}
			else if(type == "Binary")
			{
				return MapiPropertyType.Binary;
			}
			else if(type == "BinaryArray")
			{
				return MapiPropertyType.BinaryArray;
			}
			else if(type == "Boolean")
			{
				return MapiPropertyType.Boolean;
			}
			else if(type == "CLSID")
			{
				// Matches only the capitalised "CLSID" written by the enum overload.
				return MapiPropertyType.Clsid;
			}
			else if(type == "CLSIDArray")
			{
				return MapiPropertyType.ClsidArray;
			}
			else if(type == "Currency")
			{
				return MapiPropertyType.Currency;
			}
			else if(type == "CurrencyArray")
			{
				return MapiPropertyType.CurrencyArray;
			}
			else if(type == "Double")
			{
				return MapiPropertyType.Double;
			}
			else if(type == "DoubleArray")
			{
				return MapiPropertyType.DoubleArray;
			}
			else if(type == "Error")
			{
				return MapiPropertyType.Error;
			}
			else if(type == "Float")
			{
				return MapiPropertyType.Float;
			}
			else if(type == "FloatArray")
			{
				return MapiPropertyType.FloatArray;
			}
			else if(type == "Integer")
			{
				return MapiPropertyType.Integer;
			}
			else if(type == "IntegerArray")
			{
				return MapiPropertyType.IntegerArray;
			}
			else if(type == "Long")
			{
				return MapiPropertyType.Long;
			}
			else if(type == "LongArray")
			{
				return MapiPropertyType.LongArray;
			}
			else if(type == "Null")
			{
				return MapiPropertyType.Null;
			}
			else if(type == "Object")
			{
				return MapiPropertyType.Object;
			}
			else if(type == "ObjectArray")
			{
				return MapiPropertyType.ObjectArray;
			}
			else if(type == "Short")
			{
				return MapiPropertyType.Short;
			}
			else if(type == "ShortArray")
			{
				return MapiPropertyType.ShortArray;
			}
			else if(type == "String")
			{
				return MapiPropertyType.String;
			}
			else if(type == "StringArray")
			{
				return MapiPropertyType.StringArray;
			}
			else if(type == "SystemTime")
			{
				return MapiPropertyType.SystemTime;
			}
			else
			{
				// Catches "SystemTimeArray" itself as well as every string not listed above.
				return MapiPropertyType.SystemTimeArray;
			}
		}

		/// <summary>
		/// Maps a StandardPropertySet member to its name. UnifiedMessaging is not tested directly;
		/// it comes from the final else, as does any value outside the listed members.
		/// </summary>
		internal static string ParseStandardPropertySet(StandardPropertySet set)
		{
			if(set == StandardPropertySet.Address)
			{
				return "Address";
			}
			else if(set == StandardPropertySet.Appointment)
			{
				return "Appointment";
			}
			else if(set == StandardPropertySet.CalendarAssistant)
			{
				return "CalendarAssistant";
			}
			else if(set == StandardPropertySet.Common)
			{
				return "Common";
			}
			else if(set == StandardPropertySet.InternetHeaders)
			{
				return "InternetHeaders";
			}
			else if(set == StandardPropertySet.Meeting)
			{
				return "Meeting";
			}
			else if(set == StandardPropertySet.PublicStrings)
			{
				return "PublicStrings";
			}
			else if(set == StandardPropertySet.Task)
			{
				return "Task";
			}
			else if(set == StandardPropertySet.Sharing)
			{
				return "Sharing";
			}
			else
			{
				return "UnifiedMessaging";
			}
		}

		/// <summary>
		/// Inverse of the method above. Matching is exact and case-sensitive, so a string such as
		/// "task", an empty string or null gives UnifiedMessaging.
		/// </summary>
		internal static StandardPropertySet ParseStandardPropertySet(string set)
		{
			if(set == "Address")
			{
				return StandardPropertySet.Address;
			}
			else if(set == "Appointment")
			{
				return StandardPropertySet.Appointment;
			}
			else if(set == "CalendarAssistant")
			{
				return StandardPropertySet.CalendarAssistant;
			}
			else if(set == "Common")
			{
				return StandardPropertySet.Common;
			}
			else if(set == "InternetHeaders")
			{
				return StandardPropertySet.InternetHeaders;
			}
			else if(set == "Meeting")
			{
				return StandardPropertySet.Meeting;
			}
			else if(set == "PublicStrings")
			{
				return StandardPropertySet.PublicStrings;
			}
			else if(set == "Task")
			{
				return StandardPropertySet.Task;
			}
			else if(set == "Sharing")
			{
				return StandardPropertySet.Sharing;
			}
			else
			{
				// Reached by "UnifiedMessaging" and by every unmatched string alike.
				return StandardPropertySet.UnifiedMessaging;
			}
		}

		/// <summary>
		/// Maps an IndexedPropertyPathUri member to a colon-separated path string with a
		/// "contacts:" or "item:" prefix. The text is not the member name: Country becomes
		/// "contacts:PhysicalAddress:CountryOrRegion" and InstantMessengerAddress becomes
		/// "contacts:ImAddress".
		/// </summary>
		internal static string ParseIndexedPropertyPathUri(IndexedPropertyPathUri uri)
		{
			if(uri == IndexedPropertyPathUri.City)
			{
				return "contacts:PhysicalAddress:City";
			}
			else if(uri == IndexedPropertyPathUri.Country)
			{
				// The member is Country but the path segment is "CountryOrRegion"; the string
				// overload tests the same text.
				return "contacts:PhysicalAddress:CountryOrRegion";
			}
			else if(uri == IndexedPropertyPathUri.EmailAddress)
			{
				return "contacts:EmailAddress";
			}
			else if(uri == IndexedPropertyPathUri.InstantMessengerAddress)
			{
				return "contacts:ImAddress";
			}
			else if(uri == IndexedPropertyPathUri.InternetMessageHeader)
			{
				// This is the only entry here with the "item:" prefix; every other path starts
				// with "contacts:".
				return "item:InternetMessageHeader";
			}
			else if(uri == IndexedPropertyPathUri.PhoneNumber)
			{
				return "contacts:PhoneNumber";
			}
			else if(uri == IndexedPropertyPathUri.PostalCode)
			{
				return "contacts:PhysicalAddress:PostalCode";
			}
			else if(uri == IndexedPropertyPathUri.State)
			{
				return "contacts:PhysicalAddress:State";
			}
			else
			{
				// Street and any unmatched value both produce the Street path.
				return "contacts:PhysicalAddress:Street";
			}
		}

		/// <summary>
		/// Parses a full path string back to its member. Only the complete text matches, so "City"
		/// alone, a differently cased path or null falls through to Street.
		/// </summary>
		internal static IndexedPropertyPathUri ParseIndexedPropertyPathUri(string uri)
		{
			if(uri == "contacts:PhysicalAddress:City")
			{
				return IndexedPropertyPathUri.City;
			}
			else if(uri == "contacts:PhysicalAddress:CountryOrRegion")
			{
				return IndexedPropertyPathUri.Country;
			}
			else if(uri == "contacts:EmailAddress")
			{
				return IndexedPropertyPathUri.EmailAddress;
			}
			else if(uri == "contacts:ImAddress")
			{
				return IndexedPropertyPathUri.InstantMessengerAddress;
			}
			else if(uri == "item:InternetMessageHeader")
			{
				return IndexedPropertyPathUri.InternetMessageHeader;
			}
			else if(uri == "contacts:PhoneNumber")
			{
				return IndexedPropertyPathUri.PhoneNumber;
			}
			else if(uri == "contacts:PhysicalAddress:PostalCode")
			{
				return IndexedPropertyPathUri.PostalCode;
			}
			else if(uri == "contacts:PhysicalAddress:State")
			{
				return IndexedPropertyPathUri.State;
			}
			else
			{
				// Both "contacts:PhysicalAddress:Street" and any unrecognised path end here.
				return IndexedPropertyPathUri.Street;
			}
		}

		/// <summary>
		/// Writes a ConversationNodeSortOrder as its name. None is not tested directly; it reaches
		/// the final else and becomes "None", so None and unknown values share one string form.
		/// </summary>
		internal static string ParseConversationNodeSortOrder(ConversationNodeSortOrder order)
		{
			if(order == ConversationNodeSortOrder.DateOrderAscending)
			{
				return "DateOrderAscending";
			}
			else if(order == ConversationNodeSortOrder.DateOrderDescending)
			{
				return "DateOrderDescending";
			}
			else if(order == ConversationNodeSortOrder.TreeOrderAscending)
			{
				return "TreeOrderAscending";
			}
			else if(order == ConversationNodeSortOrder.TreeOrderDescending)
			{
				return "TreeOrderDescending";
			}
			else
			{
				return "None";
			}
		}

		/// <summary>
		/// Reads a ConversationNodeSortOrder from its name. "None", an empty string and null all
		/// give None, so None round-trips through the method above.
		/// </summary>
		internal static ConversationNodeSortOrder ParseConversationNodeSortOrder(string order)
		{
			if(order == "DateOrderAscending")
			{
				return ConversationNodeSortOrder.DateOrderAscending;
			}
			else if(order == "DateOrderDescending")
			{
				return ConversationNodeSortOrder.DateOrderDescending;
			}
			else if(order == "TreeOrderAscending")
			{
				return ConversationNodeSortOrder.TreeOrderAscending;
			}
			else if(order == "TreeOrderDescending")
			{
				return ConversationNodeSortOrder.TreeOrderDescending;
			}
			else
			{
				// Also the result for any casing variant such as "dateorderascending", since the
				// tests are case-sensitive.
				return ConversationNodeSortOrder.None;
			}
		}

		/// <summary>
		/// Writes a MailboxSearchLocation as its name. The final else turns None and any unlisted
		/// value into "None".
		/// </summary>
		internal static string ParseMailboxSearchLocation(MailboxSearchLocation location)
		{
			if(location == MailboxSearchLocation.PrimaryOnly)
			{
				return "PrimaryOnly";
			}
			else if(location == MailboxSearchLocation.ArchiveOnly)
			{
				return "ArchiveOnly";
			}
			else if(location == MailboxSearchLocation.All)
			{
				return "All";
			}
			else
			{
				return "None";
			}
		}

		/// <summary>
		/// Inverse of the method above. Any string other than the three listed names gives None;
		/// for example "primaryonly" gives None because the comparison is case-sensitive.
		/// </summary>
		internal static MailboxSearchLocation ParseMailboxSearchLocation(string location)
		{
			if(location == "PrimaryOnly")
			{
				return MailboxSearchLocation.PrimaryOnly;
			}
			else if(location == "ArchiveOnly")
			{
				return MailboxSearchLocation.ArchiveOnly;
			}
			else if(location == "All")
			{
				return MailboxSearchLocation.All;
			}
			else
			{
				return MailboxSearchLocation.None;
			}
		}

		/// <summary>
		/// Writes a PredictedMessageAction as its name. None and any unlisted value come from the
		/// final else as "None".
		/// </summary>
		internal static string ParsePredictedMessageAction(PredictedMessageAction action)
		{
			if(action == PredictedMessageAction.Response)
			{
				return "Response";
			}
			else if(action == PredictedMessageAction.FollowUp)
			{
				return "FollowUp";
			}
			else if(action == PredictedMessageAction.MoveToFolder)
			{
				return "MoveToFolder";
			}
			else if(action == PredictedMessageAction.Delete)
			{
				return "Delete";
			}
			else if(action == PredictedMessageAction.Read)
			{
				return "Read";
			}
			else if(action == PredictedMessageAction.Ignore)
			{
				return "Ignore";
			}
			else
			{
				return "None";
			}
		}

		/// <summary>
		/// Inverse of the method above: an exact, case-sensitive match on six names, with anything
		/// else, null included, giving None.
		/// </summary>
		internal static PredictedMessageAction ParsePredictedMessageAction(string action)
		{
			if(action == "Response")
			{
				return PredictedMessageAction.Response;
			}
			else if(action == "FollowUp")
			{
				return PredictedMessageAction.FollowUp;
			}
			else if(action == "MoveToFolder")
			{
				return PredictedMessageAction.MoveToFolder;
			}
			else if(action == "Delete")
			{
				return PredictedMessageAction.Delete;
			}
			else if(action == "Read")
			{
				return PredictedMessageAction.Read;
			}
			else if(action == "Ignore")
			{
				return PredictedMessageAction.Ignore;
			}
			else
			{
				// This branch also handles the "None" string written above, which no earlier test
				// matches.
				return PredictedMessageAction.None;

			}
		}

		/// <summary>
		/// Maps an IconIndex member to its name. The fallback string is lowercase "none", unlike
		/// the "None" returned by several other methods here.
		/// </summary>
		internal static string ParseIconIndex(IconIndex icon)
		{
			if(icon == IconIndex.AppointmentItem)
			{
				return "AppointmentItem";
			}
			else if(icon == IconIndex.AppointmentMeet)
			{
				return "AppointmentMeet";
			}
			else if(icon == IconIndex.AppointmentMeetCancel)
			{
				return "AppointmentMeetCancel";
			}
			else if(icon == IconIndex.AppointmentMeetInfo)
			{
				return "AppointmentMeetInfo";
			}
			else if(icon == IconIndex.AppointmentMeetMaybe)
			{
				return "AppointmentMeetMaybe";
			}
			else if(icon == IconIndex.AppointmentMeetNo)
			{
				return "AppointmentMeetNo";
			}
			else if(icon == IconIndex.AppointmentMeetNY)
			{
				return "AppointmentMeetNY";
			}
			else if(icon == IconIndex.AppointmentMeetRecur)
			{
				return "AppointmentMeetRecur";
			}
			else if(icon == IconIndex.AppointmentMeetYes)
			{
				return "AppointmentMeetYes";
			}
			else if(icon == IconIndex.AppointmentRecur)
			{
				return "AppointmentRecur";
			}
			else if(icon == IconIndex.Default)
			{
				return "Default";
			}
			else if(icon == IconIndex.MailEncrypted)
			{
				return "MailEncrypted";
			}
			else if(icon == IconIndex.MailEncryptedForwarded)
			{
				return "MailEncryptedForwarded";
			}
			else if(icon == IconIndex.MailEncryptedRead)
			{
				return "MailEncryptedRead";
			}
			else if(icon == IconIndex.MailEncryptedReplied)
			{
				return "MailEncryptedReplied";
			}
			else if(icon == IconIndex.MailForwarded)
			{
				return "MailForwarded";
			}
			else if(icon == IconIndex.MailIrm)
			{
				return "MailIrm";
			}
			else if(icon == IconIndex.MailIrmForwarded)
			{
				return "MailIrmForwarded";
			}
			else if(icon == IconIndex.MailIrmReplied)
			{
				return "MailIrmReplied";
			}
			else if(icon == IconIndex.MailRead)
			{
				return "MailRead";
			}
			else if(icon == IconIndex.MailReplied)
			{
				return "MailReplied";
			}
			else if(icon == IconIndex.MailSmimeSigned)
			{
				return "MailSmimeSigned";
			}
			else if(icon == IconIndex.MailSmimeSignedForwarded)
			{
				return "MailSmimeSignedForwarded";
			}
			else if(icon == IconIndex.MailSmimeSignedRead)
			{
				return "MailSmimeSignedRead";
			}
			else if(icon == IconIndex.MailSmimeSignedReplied)
			{
				return "MailSmimeSignedReplied";
			}
			else if(icon == IconIndex.MailUnread)
			{
				return "MailUnread";
			}
			else if(icon == IconIndex.OutlookDefaultForContacts)
			{
				return "OutlookDefaultForContacts";
			}
			else if(icon == IconIndex.PostItem)
			{
				return "PostItem";
			}
			else if(icon == IconIndex.SmsDelivered)
			{
				return "SmsDelivered";
			}
			else if(icon == IconIndex.SmsRoutedToDeliveryPoint)
			{
				return "SmsRoutedToDeliveryPoint";
			}
			else if(icon == IconIndex.SmsRoutedToExternalMessagingSystem)
			{
				return "SmsRoutedToExternalMessagingSystem";
			}
			else if(icon == IconIndex.SmsSubmitted)
			{
				return "SmsSubmitted";
			}
			else if(icon == IconIndex.TaskDelegated)
			{
				return "TaskDelegated";
			}
			else if(icon == IconIndex.TaskItem)
			{
				return "TaskItem";
			}
			else if(icon == IconIndex.TaskOwned)
			{
				return "TaskOwned";
			}
			else if(icon == IconIndex.TaskRecur)
			{
				return "TaskRecur";
			}
			else
			{
				// None and any unmatched value end here. The string overload has no branch for
				// "none", yet its own else still returns IconIndex.None, so None round-trips.
				return "none";
			}
		}

		/// <summary>
		/// Reads an IconIndex from its name, testing in the same order as the method above. Every
		/// unlisted string, the "none" from above and null land on IconIndex.None.
		/// </summary>
		internal static IconIndex ParseIconIndex(string icon)
		{
			if(icon == "AppointmentItem")
			{
				return IconIndex.AppointmentItem;
			}
			else if (icon == "AppointmentMeet")
			{
				return IconIndex.AppointmentMeet;
			}
			else if (icon == "AppointmentMeetCancel")
			{
				return IconIndex.AppointmentMeetCancel;
			}
			else if (icon == "AppointmentMeetInfo")
			{
				return IconIndex.AppointmentMeetInfo;
			}
			else if (icon == "AppointmentMeetMaybe")
			{
				return IconIndex.AppointmentMeetMaybe;
			}
			else if (icon == "AppointmentMeetNo")
			{
				return IconIndex.AppointmentMeetNo;
			}
			else if (icon == "AppointmentMeetNY")
			{
				return IconIndex.AppointmentMeetNY;
			}
			else if (icon == "AppointmentMeetRecur")
			{
				return IconIndex.AppointmentMeetRecur;
			}
			else if (icon == "AppointmentMeetYes")
			{
				return IconIndex.AppointmentMeetYes;
			}
			else if (icon == "AppointmentRecur")
			{
				return IconIndex.AppointmentRecur;
			}
			else if (icon == "Default")
			{
				return IconIndex.Default;
			}
			else if (icon == "MailEncrypted")
			{
				return IconIndex.MailEncrypted;
			}
			else if (icon == "MailEncryptedForwarded")
			{
				return IconIndex.MailEncryptedForwarded;
			}
			else if (icon == "MailEncryptedRead")
			{
				return IconIndex.MailEncryptedRead;
			}
			else if (icon == "MailEncryptedReplied")
			{
				return IconIndex.MailEncryptedReplied;
			}
			else if (icon == "MailForwarded")
			{
				return IconIndex.MailForwarded;
			}
			else if (icon == "MailIrm")
			{
				return IconIndex.MailIrm;
			}
			else if (icon == "MailIrmForwarded")
			{
				return IconIndex.MailIrmForwarded;
			}
			else if (icon == "MailIrmReplied")
			{
				return IconIndex.MailIrmReplied;
			}
			else if (icon == "MailRead")
			{
				return IconIndex.MailRead;
			}
			else if (icon == "MailReplied")
			{
				return IconIndex.MailReplied;
			}
			else if (icon == "MailSmimeSigned")
			{
				return IconIndex.MailSmimeSigned;
			}
			else if (icon == "MailSmimeSignedForwarded")
			{
				return IconIndex.MailSmimeSignedForwarded;
			}
			else if (icon == "MailSmimeSignedRead")
			{
				return IconIndex.MailSmimeSignedRead;
			}
			else if (icon == "MailSmimeSignedReplied")
			{
				return IconIndex.MailSmimeSignedReplied;
			}
			else if (icon == "MailUnread")
			{
				return IconIndex.MailUnread;
			}
			else if (icon == "OutlookDefaultForContacts")
			{
				return IconIndex.OutlookDefaultForContacts;
			}
			else if (icon == "PostItem")
			{
				return IconIndex.PostItem;
			}
			else if (icon == "SmsDelivered")
			{
				return IconIndex.SmsDelivered;
			}
			else if (icon == "SmsRoutedToDeliveryPoint")
			{
				return IconIndex.SmsRoutedToDeliveryPoint;
			}
			else if (icon == "SmsRoutedToExternalMessagingSystem")
			{
				return IconIndex.SmsRoutedToExternalMessagingSystem;
			}
			else if (icon == "SmsSubmitted")
			{
				return IconIndex.SmsSubmitted;
			}
			else if (icon == "TaskDelegated")
			{
				return IconIndex.TaskDelegated;
			}
			else if (icon == "TaskItem")
			{
				return IconIndex.TaskItem;
			}
			else if (icon == "TaskOwned")
			{
				return IconIndex.TaskOwned;
			}
			else if (icon == "TaskRecur")
			{
				return IconIndex.TaskRecur;
			}
			else
			{
				return IconIndex.None;
			}
		}

		/// <summary>
		/// Maps a StandardFolder member to a lowercase folder name. Most names are the member name
		/// in lowercase. The exceptions are MailboxRoot, which gives "msgfolderroot", and
		/// ArchiveMessageFolderRoot, which gives "archivemsgfolderroot".
		/// </summary>
		internal static string ParseStandardFolder(StandardFolder folder)
		{
			if(folder == StandardFolder.Calendar)
			{
				return "calendar";
			}
			else if(folder == StandardFolder.Contacts)
			{
				return "contacts";
			}
			else if(folder == StandardFolder.DeletedItems)
			{
				return "deleteditems";
			}
			else if(folder == StandardFolder.Drafts)
			{
				return "drafts";
			}
			else if(folder == StandardFolder.Inbox)
			{
				return "inbox";
			}
			else if(folder == StandardFolder.Journal)
			{
				return "journal";
			}
			else if(folder == StandardFolder.JunkEmail)
			{
				return "junkemail";
			}
			else if(folder == StandardFolder.MailboxRoot)
			{
				// This is not the lowercased member name; the string overload tests the same
				// "msgfolderroot" text.
				return "msgfolderroot";
			}
			else if(folder == StandardFolder.Notes)
			{
				return "notes";
			}
			else if(folder == StandardFolder.Outbox)
			{
				return "outbox";
			}
			else if(folder == StandardFolder.PublicFoldersRoot)
			{
				return "publicfoldersroot";
			}
			else if(folder == StandardFolder.Root)
			{
				return "root";
			}
			else if(folder == StandardFolder.SearchFolders)
			{
				return "searchfolders";
			}
			else if(folder == StandardFolder.SentItems)
			{
				return "sentitems";
			}
			else if(folder == StandardFolder.Tasks)
			{
				return "tasks";
			}
			else if(folder == StandardFolder.VoiceMail)
			{
				return "voicemail";
			}
			else if(folder == StandardFolder.ArchiveDeletedItems)
			{
				return "archivedeleteditems";
			}
			else if(folder == StandardFolder.ArchiveMessageFolderRoot)
			{
				// Shortened like "msgfolderroot" rather than spelling out the member name.
				return "archivemsgfolderroot";
			}
			else if(folder == StandardFolder.ArchiveRecoverableItemsDeletions)
			{
				return "archiverecoverableitemsdeletions";
			}
			else if(folder == StandardFolder.ArchiveRecoverableItemsPurges)
			{
				return "archiverecoverableitemspurges";
			}
			else if(folder == StandardFolder.ArchiveRecoverableItemsRoot)
			{
				return "archiverecoverableitemsroot";
			}
			else if(folder == StandardFolder.ArchiveRecoverableItemsVersions)
			{
				return "archiverecoverableitemsversions";
			}
			else if(folder == StandardFolder.ArchiveRoot)
			{
				return "archiveroot";
			}
			else if(folder == StandardFolder.RecoverableItemsDeletions)
			{
				return "recoverableitemsdeletions";
			}
			else if(folder == StandardFolder.RecoverableItemsPurges)
			{
				return "recoverableitemspurges";
			}
			else if(folder == StandardFolder.RecoverableItemsRoot)
			{
				return "recoverableitemsroot";
			}
			else if(folder == StandardFolder.RecoverableItemsVersions)
			{
				return "recoverableitemsversions";
			}
			else if (folder == StandardFolder.SyncIssues)
			{
				return "syncissues";
			}
			else if (folder == StandardFolder.Conflicts)
			{
				return "conflicts";
			}
			else if (folder == StandardFolder.LocalFailures)
			{
				return "localfailures";
			}
			else if (folder == StandardFolder.ServerFailures)
			{
				return "serverfailures";
			}
			else if (folder == StandardFolder.RecipientCache)
			{
				return "recipientcache";
			}
			else if (folder == StandardFolder.QuickContacts)
			{
				return "quickcontacts";
			}
			else if (folder == StandardFolder.ConversationHistory)
			{
				return "conversationhistory";
			}
			else if (folder == StandardFolder.AdminAuditLogs)
			{
				return "adminauditlogs";
			}
			else if (folder == StandardFolder.ToDoSearch)
			{
				return "todosearch";
			}
			else if (folder == StandardFolder.MyContacts)
			{
				return "mycontacts";
			}
			else if (folder == StandardFolder.Directory)
			{
				return "directory";
			}
			else if (folder == StandardFolder.IMContactList)
			{
				return "imcontactlist";
			}
			else if (folder == StandardFolder.PeopleConnect)
			{
				// PeopleConnect is the last tested member. A member added to StandardFolder needs
				// a branch before the else here and in the string overload, or it is written as
				// "none" and read back as None.
				return "peopleconnect";
			}			
			else
			{
				// None and any unlisted value yield lowercase "none".
				return "none";
			}
		}

		/// <summary>
		/// Inverse of the method above, using the same lowercase names. Matching is case-sensitive,
		/// so "Inbox" or "INBOX" finds no branch and returns None. The "none" written above also
		/// reaches the else and returns None.
		/// </summary>
		internal static StandardFolder ParseStandardFolder(string folder)
		{
			if(folder == "calendar")
			{
				return StandardFolder.Calendar;
			}
			else if(folder == "contacts")
			{
				return StandardFolder.Contacts;
			}
			else if(folder == "deleteditems")
			{
				return StandardFolder.DeletedItems;
			}
			else if(folder == "drafts")
			{
				return StandardFolder.Drafts;
			}
			else if(folder == "inbox")
			{
				return StandardFolder.Inbox;
			}
			else if(folder == "journal")
			{
				return StandardFolder.Journal;
			}
			else if(folder == "junkemail")
			{
				return StandardFolder.JunkEmail;
			}
			else if(folder == "msgfolderroot")
			{
				// Matches the "msgfolderroot" text written for MailboxRoot.
				return StandardFolder.MailboxRoot;
			}
			else if(folder == "notes")
			{
				return StandardFolder.Notes;
			}
			else if(folder == "outbox")
			{
				return StandardFolder.Outbox;
			}
			else if(folder == "publicfoldersroot")
			{
				return StandardFolder.PublicFoldersRoot;
			}
			else if(folder == "root")
			{
				return StandardFolder.Root;
			}
			else if(folder == "searchfolders")
			{
				return StandardFolder.SearchFolders;
			}
			else if(folder == "sentitems")
			{
				return StandardFolder.SentItems;
			}
			else if(folder == "tasks")
			{
				return StandardFolder.Tasks;
			}
			else if(folder == "voicemail")
			{
				return StandardFolder.VoiceMail;
			}
			else if(folder == "archivedeleteditems")
			{
				return StandardFolder.ArchiveDeletedItems;
			}
			else if(folder == "archivemsgfolderroot")
			{
				// Matches the shortened "archivemsgfolderroot" text written for
				// ArchiveMessageFolderRoot.
				return StandardFolder.ArchiveMessageFolderRoot;
			}
			else if(folder == "archiverecoverableitemsdeletions")
			{
				return StandardFolder.ArchiveRecoverableItemsDeletions;
			}
			else if(folder == "archiverecoverableitemspurges")
			{
				return StandardFolder.ArchiveRecoverableItemsPurges;
			}
			else if(folder == "archiverecoverableitemsroot")
			{
				return StandardFolder.ArchiveRecoverableItemsRoot;
			}
			else if(folder == "archiverecoverableitemsversions")
			{
				return StandardFolder.ArchiveRecoverableItemsVersions;
			}
			else if(folder == "archiveroot")
			{
				return StandardFolder.ArchiveRoot;
			}
			else if(folder == "recoverableitemsdeletions")
			{
				return StandardFolder.RecoverableItemsDeletions;
			}
			else if(folder == "recoverableitemspurges")
			{
				return StandardFolder.RecoverableItemsPurges;
			}
			else if(folder == "recoverableitemsroot")
			{
				return StandardFolder.RecoverableItemsRoot;
			}
			else if(folder == "recoverableitemsversions")
			{
				return StandardFolder.RecoverableItemsVersions;
			}
			else if (folder == "syncissues")
			{
				return StandardFolder.SyncIssues;
			}
			else if (folder == "conflicts")
			{
				return StandardFolder.Conflicts;
			}
			else if (folder == "localfailures")
			{
				return StandardFolder.LocalFailures;
			}
			else if (folder == "serverfailures")
			{
				return StandardFolder.ServerFailures;
			}
			else if (folder == "recipientcache")
			{
				return StandardFolder.RecipientCache;
			}
			else if (folder == "quickcontacts")
			{
				return StandardFolder.QuickContacts;
			}
			else if (folder == "conversationhistory")
			{
				return StandardFolder.ConversationHistory;
			}
			else if (folder == "adminauditlogs")
			{
				return StandardFolder.AdminAuditLogs;
			}
			else if (folder == "todosearch")
			{
				return StandardFolder.ToDoSearch;
			}
			else if (folder == "mycontacts")
			{
				return StandardFolder.MyContacts;
			}
			else if (folder == "directory")
			{
				return StandardFolder.Directory;
			}
			else if (folder == "imcontactlist")
			{
				return StandardFolder.IMContactList;
			}
			else if (folder == "peopleconnect")
			{
				return StandardFolder.PeopleConnect;
			}			
			else
			{
				return StandardFolder.None;
			}
		}

		/// <summary>
		/// Reads a ConversationActionType from its name. SetReadState has no test of its own: it is
		/// returned for "SetReadState" and for every other unmatched string, null included. A
		/// misspelled or differently cased action such as "delete" therefore becomes SetReadState.
		/// </summary>
		internal static ConversationActionType ParseConversationActionType(string action)
		{
			if(action == "AlwaysCategorize")
			{
				return ConversationActionType.AlwaysCategorize;
			}
			else if(action == "AlwaysDelete")
			{
				return ConversationActionType.AlwaysDelete;
			}
			else if(action == "AlwaysMove")
			{
				return ConversationActionType.AlwaysMove;
			}
			else if (action == "Delete")
			{
				return ConversationActionType.Delete;
			}
			else if (action == "Move")
			{
				return ConversationActionType.Move;
			}
			else if (action == "Copy")
			{
				return ConversationActionType.Copy;
			}
			else
			{
				// The default here is a real action, not an empty value, because this enum is
				// handled without a None-like fallback.
				return ConversationActionType.SetReadState;
			}
		}

		/// <summary>
		/// Writes a ConversationActionType as its name. SetReadState and any value outside the six
		/// listed members produce "SetReadState".
		/// </summary>
		internal static string ParseConversationActionType(ConversationActionType action)
		{
			if(action == ConversationActionType.AlwaysCategorize)
			{
				return "AlwaysCategorize";
			}
			else if(action == ConversationActionType.AlwaysDelete)
			{
				return "AlwaysDelete";
			}
			else if(action == ConversationActionType.AlwaysMove)
			{
				return "AlwaysMove";
			}
			else if (action == ConversationActionType.Delete)
			{
				return "Delete";
			}
			else if (action == ConversationActionType.Move)
			{
				return "Move";
			}
			else if (action == ConversationActionType.Copy)
			{
				return "Copy";
			}
			else
			{
				return "SetReadState";
			}
		}

		/// <summary>
		/// Reads a FlaggedForAction from its name. Eleven names are matched exactly, with "FYI" in
		/// capitals, and anything else gives None.
		/// </summary>
		internal static FlaggedForAction ParseFlaggedForAction(string action)
		{
			if(action == "Any")
			{
				return FlaggedForAction.Any;
			}
			else if (action == "Call")
			{
				return FlaggedForAction.Call;
			}
			else if (action == "DoNotForward")
			{
				return FlaggedForAction.DoNotForward;
			}
			else if (action == "FollowUp")
			{
				return FlaggedForAction.FollowUp;
			}
			else if (action == "FYI")
			{
				// Only the all-capitals spelling matches; "Fyi" falls through to None.
				return FlaggedForAction.FYI;
			}
			else if (action == "Forward")
			{
				return FlaggedForAction.Forward;
			}
			else if (action == "NoResponseNecessary")
			{
				return FlaggedForAction.NoResponseNecessary;
			}
			else if (action == "Read")
			{
				return FlaggedForAction.Read;
			}
			else if (action == "Reply")
			{
				return FlaggedForAction.Reply;
			}
			else if (action == "ReplyToAll")
			{
				return FlaggedForAction.ReplyToAll;
			}
			else if (action == "Review")
			{
				return FlaggedForAction.Review;
			}			
			else
			{
				// Also the result for "None", empty and null input.
				return FlaggedForAction.None;
			}
		}

		/// <summary>
		/// Writes a FlaggedForAction as its name, the inverse of the method above. None and
		/// unlisted values yield "None".
		/// </summary>
		internal static string ParseFlaggedForAction(FlaggedForAction action)
		{
			if(action == FlaggedForAction.Any)
			{
				return "Any";
			}
			else if (action == FlaggedForAction.Call)
			{
				return "Call";
			}
			else if (action == FlaggedForAction.DoNotForward)
			{
				return "DoNotForward";
			}
			else if (action == FlaggedForAction.FollowUp)
			{
				return "FollowUp";
			}
			else if (action == FlaggedForAction.FYI)
			{
				return "FYI";
			}
			else if (action == FlaggedForAction.Forward)
			{
				return "Forward";
			}
			else if (action == FlaggedForAction.NoResponseNecessary)
			{
				return "NoResponseNecessary";
			}
			else if (action == FlaggedForAction.Read)
			{
				return "Read";
			}
			else if (action == FlaggedForAction.Reply)
			{
				return "Reply";
			}
			else if (action == FlaggedForAction.ReplyToAll)
			{
				return "ReplyToAll";
			}
			else if (action == FlaggedForAction.Review)
			{
				return "Review";
			}			
			else
			{
				return "None";
			}
		}

		/// <summary>
		/// Writes a Presenters value as its name. None and unlisted values share the final else and
		/// yield "None".
		/// </summary>
		internal static string ParsePresenters(Presenters presenters)
		{
			if(presenters == Presenters.Disabled)
			{
				return "Disabled";
			}
			else if(presenters == Presenters.Internal)
			{
				return "Internal";
			}
			else if(presenters == Presenters.Everyone)
			{
				return "Everyone";
			}
			else
			{
				return "None";
			}
		}

		/// <summary>
		/// Exact, case-sensitive inverse of the method above. Unmatched, empty or null strings give
		/// None.
		/// </summary>
		internal static Presenters ParsePresenters(string presenters)
		{
			if(presenters == "Disabled")
			{
				return Presenters.Disabled;
			}
			else if(presenters == "Internal")
			{
				return Presenters.Internal;
			}
			else if(presenters == "Everyone")
			{
				return Presenters.Everyone;
			}
			else
			{
				return Presenters.None;
			}
		}

		/// <summary>
		/// Writes an OnlineMeetingAccessLevel as its name. None and any value outside the four
		/// listed members give "None".
		/// </summary>
		internal static string ParseOnlineMeetingAccessLevel(OnlineMeetingAccessLevel level)
		{
			if(level == OnlineMeetingAccessLevel.Everyone)
			{
				return "Everyone";
			}
			else if(level == OnlineMeetingAccessLevel.Internal)
			{
				return "Internal";
			}
			else if(level == OnlineMeetingAccessLevel.Invited)
			{
				return "Invited";
			}
			else if(level == OnlineMeetingAccessLevel.Locked)
			{
				return "Locked";
			}
			else
			{
				return "None";
			}
		}

		/// <summary>
		/// Inverse of the method above. A string such as "invited" fails the case-sensitive test
		/// and gives None, as does null.
		/// </summary>
		internal static OnlineMeetingAccessLevel ParseOnlineMeetingAccessLevel(string level)
		{
			if(level == "Everyone")
			{
				return OnlineMeetingAccessLevel.Everyone;
			}
			else if(level == "Internal")
			{
				return OnlineMeetingAccessLevel.Internal;
			}
			else if(level == "Invited")
			{
				return OnlineMeetingAccessLevel.Invited;
			}
			else if(level == "Locked")
			{
				return OnlineMeetingAccessLevel.Locked;
			}
			else
			{
				return OnlineMeetingAccessLevel.None;
			}
		}

		/// <summary>
		/// Writes a LobbyBypass as its name. Only two members are tested, so None and any other
		/// value give "None".
		/// </summary>
		internal static string ParseLobbyBypass(LobbyBypass bypass)
		{
			if(bypass == LobbyBypass.Disabled)
			{
				return "Disabled";
			}
			else if(bypass == LobbyBypass.EnabledForGatewayParticipants)
			{
				return "EnabledForGatewayParticipants";
			}
			else
			{
				return "None";
			}
		}

		/// <summary>
		/// Inverse of the method above. Anything other than the two exact names yields None.
		/// </summary>
		internal static LobbyBypass ParseLobbyBypass(string bypass)
		{
			if(bypass == "Disabled")
			{
				return LobbyBypass.Disabled;
			}
			else if(bypass == "EnabledForGatewayParticipants")
			{
				return LobbyBypass.EnabledForGatewayParticipants;
			}
			else
			{
				return LobbyBypass.None;
			}
		}

		/// <summary>
		/// Writes a LocationSource as its name. The five listed members map to their own names, and
		/// the final else gives "None" for None or any other value.
		/// </summary>
		internal static string ParseLocationSource(LocationSource source)
		{
			if(source == LocationSource.Contact)
			{
				return "Contact";
			}
			else if(source == LocationSource.Device)
			{
				return "Device";
			}
			else if(source == LocationSource.LocationServices)
			{
				return "LocationServices";
			}
			else if(source == LocationSource.PhonebookServices)
			{
				return "PhonebookServices";
			}
			else if(source == LocationSource.Resource)
			{
				return "Resource";
			}
			else
			{
				return "None";
			}
		}

	}
}
