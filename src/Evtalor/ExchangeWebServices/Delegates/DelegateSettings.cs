/*
 * Holds a proposed set of delegates and a meeting-request delivery mode for a mailbox, compares
 * them with the delegates read back from the mailbox and produces the lists of delegates to add,
 * update, delete or skip. CalculateChanges logs the existing delegates, the calculated changes and
 * the delivery mode through one audited block. The nested DelegateChanges carries those lists to
 * the caller and also decides whether calendar permissions must be read or rewritten around the
 * change. Serialise and Deserialise move the same settings to and from XML using the element names
 * in Constants, with folder levels and the delivery mode converted through EnumUtil.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Independentsoft.Exchange;
using Evtalor.Common;
using Evtalor.ExchangeWebServices.Enumerations;
using Evtalor.ExchangeWebServices.Folders;
using Evtalor.ExchangeWebServices.Operations;
using Evtalor.RuntimeSupport;

namespace Evtalor.ExchangeWebServices.Delegates;

/// <summary>Simplifies the use and reporting of delegate settings.</summary>
public class DelegateSettings
{
  /// <summary>Initialises a new instance of the <see cref="DelegateSettings"/> class.</summary>
  public DelegateSettings()
  {
    // A new instance starts with an empty delegate list and DelegatesAndMe, and Deserialise keeps
    // these values when the XML lacks the matching elements.
    Delegates = new List<DelegateUser>();
    DeliverMeetingRequests = DeliverMeetingRequests.DelegatesAndMe;
  }

  /// <summary>Initialises a new instance of the <see cref="DelegateSettings"/> class.</summary>
  /// <param name="result">The result.</param>
  internal DelegateSettings(GetDelegatesResult result)
  {
    // The list is copied, so adding to or removing from Delegates does not change the collection
    // held by the result, although the DelegateUser objects are shared.
    Delegates = new List<DelegateUser>(result.Delegates);
    DeliverMeetingRequests = result.DeliverMeetingRequests;
  }

  /// <summary>Gets the delegates.</summary>
  /// <value>The delegates.</value>
  public List<DelegateUser> Delegates { get; }

  /// <summary>Gets or sets the delegate meeting request delivery mode.</summary>
  /// <value>The delegate meeting request delivery mode.</value>
  public DeliverMeetingRequests DeliverMeetingRequests { get; set; }

  /// <summary>Calculates the changes required to change the actual delegates of a mailbox to the proposed delegates.</summary>
  /// <param name="mailbox">The mailbox.</param>
  /// <param name="responses">The responses, containing the actual delegates.</param>
  /// <param name="mode">The mode of delegate update.</param>
  /// <param name="emailAddresses">The email addresses.</param>
  /// <returns>The changes.</returns>
  public DelegateChanges CalculateChanges(Mailbox mailbox, IList<DelegateUserResponse> responses, DelegatesUpdateMode mode, List<string> emailAddresses)
  {
    // The change set records its own copy of the original delegates from the same responses before
    // any comparison is made.
    DelegateChanges changes = new DelegateChanges(responses);
    using AuditedBlock block = new AuditedBlock(new EWSOperation(nameof(DelegateSettings) + '.' + nameof(CalculateChanges), true), false, false, false);
    // The display name is used only for the log line, as "Name (EmailAddress)" when a name exists
    // or the bare address otherwise.
    string mailboxDisplayName = null;
    if (mailbox.Name != null)
    {
      mailboxDisplayName = $"{mailbox.Name} ({mailbox.EmailAddress})";
    }
    else
    {
      mailboxDisplayName = mailbox.EmailAddress;
    }
    string englishName = mode.ToEnglishName();
    block.WriteLine("Calculating delegate changes for mailbox '{0}'; mode = {1}", mailboxDisplayName, englishName);
    // Only responses that carry a DelegateUser take part in the comparison; a response without one
    // is logged as a warning and otherwise ignored, so it is never updated or deleted.
    List<DelegateUser> actualDelegates = new List<DelegateUser>(responses.Count);
    if (responses.Count is > 0)
    {
      block.WriteLine("Existing delegates on the mailbox:");
    }
    else
    {
      block.WriteLine("There are currently no existing delegates on the mailbox");
    }
    foreach (DelegateUserResponse response in responses)
    {
      if (response.DelegateUser != null)
      {
        actualDelegates.Add(response.DelegateUser);
        response.DelegateUser.ReportTo(block, 2);
      }
      else
      {
        block.WriteLine("WARNING: An invalid delegate was found on the mailbox:");
        response.Report(block);
      }
    }
    // First pass over the delegates already on the mailbox, each matched to a proposed delegate by
    // UserId alone and handled according to the mode.
    foreach (DelegateUser actualDelegate in actualDelegates)
    {
      DelegateUser proposed = Delegates.FindByUserId(actualDelegate.UserId);
      if (proposed != null)
      {
        switch (mode)
        {
          // Append never touches a delegate that already exists, even when its proposed settings
          // differ.
          case DelegatesUpdateMode.Append:
            break;
          // In these modes every matched delegate is queued with its proposed settings, whether or
          // not they differ from the existing ones.
          case DelegatesUpdateMode.Overwrite:
          case DelegatesUpdateMode.OverwriteNoDelete:
          case DelegatesUpdateMode.Update:
            changes.DelegatesToUpdate.Add(proposed);
            break;
          // In Delete mode the proposed list names the delegates to remove, so a match causes
          // deletion rather than update.
          case DelegatesUpdateMode.Delete:
            changes.DelegatesToDelete.Add(actualDelegate.UserId);
            break;
        }
        // Skips the handling below, which applies only to existing delegates that are absent from
        // the proposed list.
        continue;
      }
      // Only Overwrite removes existing delegates that are absent from the proposed list;
      // OverwriteNoDelete and the other modes keep them. For example, with A and B on the mailbox
      // and B and C proposed, Overwrite gives update B, delete A, add C; OverwriteNoDelete gives
      // update B, add C; Append gives add C; Update gives update B; Delete gives delete B.
      switch (mode)
      {
        case DelegatesUpdateMode.Overwrite:
          changes.DelegatesToDelete.Add(actualDelegate.UserId);
          break;
        case DelegatesUpdateMode.Append:
        case DelegatesUpdateMode.OverwriteNoDelete:
        case DelegatesUpdateMode.Update:
        case DelegatesUpdateMode.Delete:
          break;
      }
    }
    // Second pass over the proposed delegates; those already on the mailbox were settled in the
    // first pass and need nothing here.
    foreach (DelegateUser proposed in Delegates)
    {
      DelegateUser actualDelegate = actualDelegates.FindByUserId(proposed.UserId);
      if (actualDelegate == null)
      {
        // A proposed address that equals one of the mailbox's own addresses, compared without
        // regard to case, is skipped before the mode is consulted, so it is listed as skipped even
        // in Update or Delete mode. A null address list or a blank address turns this check off.
        if (emailAddresses != null && !string.IsNullOrWhiteSpace(proposed.UserId.PrimarySmtpAddress)
            && emailAddresses.Any(emailAddress => string.Equals(emailAddress, proposed.UserId.PrimarySmtpAddress, StringComparison.OrdinalIgnoreCase)))
        {
          block.WriteLine("Delegate email address '{0}' matches a known email address of the mailbox; as the mailbox owner cannot be added as a delegate, this delegate will be skipped", proposed.UserId.PrimarySmtpAddress);
          changes.DelegatesSkipped.Add(proposed);
          continue;
        }
        switch (mode)
        {
          // Update and Delete never add a delegate that is missing from the mailbox.
          case DelegatesUpdateMode.Update:
          case DelegatesUpdateMode.Delete:
            break;
          // Append, Overwrite and OverwriteNoDelete all add missing delegates.
          case DelegatesUpdateMode.Append:
            changes.DelegatesToAdd.Add(proposed);
            break;
          case DelegatesUpdateMode.Overwrite:
          case DelegatesUpdateMode.OverwriteNoDelete:
            changes.DelegatesToAdd.Add(proposed);
            break;
        }
        continue;
      }
      // no change required
    }
    // Logs the results only; the lists themselves are already complete in the change set that is
    // returned.
    block.WriteLine("Calculated changes:");
    changes.DelegatesToAdd.ReportTo(block, "added");
    changes.DelegatesToUpdate.ReportTo(block, "updated");
    changes.DelegatesToDelete.ReportTo(block, "deleted");
    changes.DelegatesSkipped.ReportTo(block, "skipped", false);
    // The delivery mode is logged but not stored in the change set, so callers read it from
    // DeliverMeetingRequests.
    string result = SerialiseDeliverMeetingRequests(DeliverMeetingRequests);
    block.WriteLine("Deliver Meeting Requests: {0}", result);
    return changes;
  }

    /// <summary>Serialises the specified XmlWriter.</summary>
    /// <param name="writer">The XmlWriter.</param>
    /// <param name="name">The name.</param>
    public void Serialise(XmlWriter writer, string name)
  {
    // The delivery mode is written first, followed by one Delegate element for each delegate, all
    // wrapped in an element with the caller's name.
    if (Delegates != null)
    {
      writer.WriteStartElement(name);
      writer.WriteElementString(Constants.XML_ELEMENT_NAME_REQUESTS, SerialiseDeliverMeetingRequests(DeliverMeetingRequests));
      foreach (DelegateUser child in Delegates)
      {
        writer.WriteStartElement(Constants.XML_ELEMENT_NAME_DELEGATE);
        // The StandardUser attribute is written only for Anonymous or Default; any other value
        // writes none, which DeserialiseDelegate reads back as Notset.
        if (child.UserId.StandardUser is StandardUser.Anonymous)
        {
          writer.WriteAttributeString("StandardUser", "Anonymous");
        }
        else if (child.UserId.StandardUser is StandardUser.Default)
        {
          writer.WriteAttributeString("StandardUser", "Default");
        }
        writer.WriteElementString("DisplayName", child.UserId.DisplayName, true);
        writer.WriteElementString("PrimarySmtpAddress", child.UserId.PrimarySmtpAddress, true);
        writer.WriteElementString("Sid", child.UserId.Sid, true);
        // Folder levels pass through SerialiseFolderLevel so that DeserialiseFolderLevel can read
        // them back.
        writer.WriteElementString(Constants.XML_ELEMENT_NAME_CALENDAR_LEVEL, SerialiseFolderLevel(child.CalendarFolderPermissionLevel));
        writer.WriteElementString(Constants.XML_ELEMENT_NAME_CONTACTS_LEVEL, SerialiseFolderLevel(child.ContactsFolderPermissionLevel));
        writer.WriteElementString(Constants.XML_ELEMENT_NAME_INBOX_LEVEL, SerialiseFolderLevel(child.InboxFolderPermissionLevel));
        writer.WriteElementString(Constants.XML_ELEMENT_NAME_JOURNAL_LEVEL, SerialiseFolderLevel(child.JournalFolderPermissionLevel));
        writer.WriteElementString(Constants.XML_ELEMENT_NAME_NOTES_LEVEL, SerialiseFolderLevel(child.NotesFolderPermissionLevel));
        writer.WriteElementString(Constants.XML_ELEMENT_NAME_TASKS_LEVEL, SerialiseFolderLevel(child.TasksFolderPermissionLevel));
        writer.WriteElementString(Constants.XML_ELEMENT_NAME_VIEW_PRIVATE_ITEMS, child.ViewPrivateItems);
        writer.WriteElementString(Constants.XML_ELEMENT_NAME_RECEIVE_COPIES, child.ReceiveCopiesOfMeetingMessages);
        writer.WriteEndElement();
      }
      writer.WriteEndElement();
    }
  }

    /// <summary>Deserialises from the specified reader.</summary>
    /// <param name="reader">The reader.</param>
    /// <returns>The settings.</returns>
    public static DelegateSettings Deserialise(XmlReader reader)
  {
    // Starting from the defaults means absent elements leave DelegatesAndMe and an empty delegate
    // list.
    DelegateSettings settings = new DelegateSettings();
    // The reader is expected to sit on the container element; the first Read moves to its first
    // child, and the loop keeps going while the reader stays at that child depth or deeper, so it
    // stops at the container's end tag.
    bool start = reader.Read();
    int depth = reader.Depth;
    while (start && reader.Depth >= depth)
    {
      // ReadElementContentAsString and DeserialiseDelegate already move the reader past the
      // element they handle, so Read is called only for nodes that were not consumed; calling it
      // in every case would skip the node that follows each handled element.
      bool read = false;
      if (reader.NodeType is XmlNodeType.Element)
      {
        read = true;
        switch (reader.Name)
        {
          case Constants.XML_ELEMENT_NAME_REQUESTS:
            string deliverMeetingRequests = reader.ReadElementContentAsString();
            // Numeric text is cast straight to the enum's underlying value, while any other text
            // goes through DeserialiseDeliverMeetingRequests.
            if (!int.TryParse(deliverMeetingRequests, out int deliverMeetingRequestsValue))
            {
              settings.DeliverMeetingRequests = DeserialiseDeliverMeetingRequests(deliverMeetingRequests);
            }
            else
            {
              settings.DeliverMeetingRequests = (DeliverMeetingRequests)deliverMeetingRequestsValue;
            }
            break;
          case Constants.XML_ELEMENT_NAME_DELEGATE:
            // Returns with the reader on the Delegate end tag, which is not an element, so the
            // next loop pass moves past it with a plain Read.
            settings.DeserialiseDelegate(reader);
            break;
          default:
            read = false;
            break;
        }
      }
      if (!read)
      {
        start = reader.Read();
      }
    }
    return settings;
  }

  /// <summary>Deserialises the delegate from the specified reader.</summary>
  /// <param name="reader">The reader.</param>
  private void DeserialiseDelegate(XmlReader reader)
  {
    // StandardUser starts as Notset and changes only when the attribute names one of the two
    // recognised users.
    DelegateUser delegateUser = new DelegateUser();
    delegateUser.UserId = new UserId
    {
      StandardUser = StandardUser.Notset
    };
    // The attribute must be read here, while the reader is still on the Delegate start tag; a
    // missing attribute yields null and an unrecognised value is ignored, as the comparison is
    // exact and case-sensitive.
    string standardUser = reader.GetAttribute("StandardUser");
    if (standardUser == "Anonymous")
    {
      delegateUser.UserId.StandardUser = StandardUser.Anonymous;
    }
    else if (standardUser == "Default")
    {
      delegateUser.UserId.StandardUser = StandardUser.Default;
    }
    // Uses the same depth-bounded scan as Deserialise, here over the children of one Delegate
    // element; unrecognised child elements, text and whitespace are passed over.
    bool start = reader.Read();
    int depth = reader.Depth;
    while (start && reader.Depth >= depth)
    {
      bool read = false;
      if (reader.NodeType is XmlNodeType.Element)
      {
        read = true;
        switch (reader.Name)
        {
          case "DisplayName":
            delegateUser.UserId.DisplayName = reader.ReadElementContentAsString();
            break;
          case "PrimarySmtpAddress":
            delegateUser.UserId.PrimarySmtpAddress = reader.ReadElementContentAsString();
            break;
          case "Sid":
            delegateUser.UserId.Sid = reader.ReadElementContentAsString();
            break;
          case Constants.XML_ELEMENT_NAME_CALENDAR_LEVEL:
            string calendarDelegateLevel = reader.ReadElementContentAsString();
            delegateUser.CalendarFolderPermissionLevel = DeserialiseFolderLevel(calendarDelegateLevel);
            break;
          case Constants.XML_ELEMENT_NAME_CONTACTS_LEVEL:
            string contactsDelegateLevel = reader.ReadElementContentAsString();
            delegateUser.ContactsFolderPermissionLevel = DeserialiseFolderLevel(contactsDelegateLevel);
            break;
          case Constants.XML_ELEMENT_NAME_INBOX_LEVEL:
            string inboxDelegateLevel = reader.ReadElementContentAsString();
            delegateUser.InboxFolderPermissionLevel = DeserialiseFolderLevel(inboxDelegateLevel);
            break;
          case Constants.XML_ELEMENT_NAME_JOURNAL_LEVEL:
            string journalDelegateLevel = reader.ReadElementContentAsString();
            delegateUser.JournalFolderPermissionLevel = DeserialiseFolderLevel(journalDelegateLevel);
            break;
          case Constants.XML_ELEMENT_NAME_NOTES_LEVEL:
            string notesDelegateLevel = reader.ReadElementContentAsString();
            delegateUser.NotesFolderPermissionLevel = DeserialiseFolderLevel(notesDelegateLevel);
            break;
          case Constants.XML_ELEMENT_NAME_TASKS_LEVEL:
            string tasksDelegateLevel = reader.ReadElementContentAsString();
            delegateUser.TasksFolderPermissionLevel = DeserialiseFolderLevel(tasksDelegateLevel);
            break;
          case Constants.XML_ELEMENT_NAME_VIEW_PRIVATE_ITEMS:
            string viewPrivateItems = reader.ReadElementContentAsString();
            // Booleans written by Serialise are read back through DeserialiseToBoolean.
            delegateUser.ViewPrivateItems = viewPrivateItems.DeserialiseToBoolean();
            break;
          case Constants.XML_ELEMENT_NAME_RECEIVE_COPIES:
            string receiveCopies = reader.ReadElementContentAsString();
            delegateUser.ReceiveCopiesOfMeetingMessages = receiveCopies.DeserialiseToBoolean();
            break;
          default:
            read = false;
            break;
        }
      }
      if (!read)
      {
        start = reader.Read();
      }
    }
    // The delegate is added even when no child elements were found, leaving its properties at
    // their defaults.
    Delegates.Add(delegateUser);
  }

    /// <summary>Serialises the folder level.</summary>
    /// <param name="level">The level.</param>
    /// <returns>The result.</returns>
    internal static string SerialiseFolderLevel(DelegateFolderPermissionLevel level)
  {
    // The same EnumUtil method name turns a level into text here and text into a level in
    // DeserialiseFolderLevel, so the XML format for levels lives in one place.
    return EnumUtil.ParseDelegateFolderPermissionLevel(level);
  }

    /// <summary>Deserialises the folder level.</summary>
    /// <param name="value">The value.</param>
    /// <returns>The result.</returns>
    internal static DelegateFolderPermissionLevel DeserialiseFolderLevel(string value)
  {
    return EnumUtil.ParseDelegateFolderPermissionLevel(value);
  }

    /// <summary>Serialises the value of the deliver meeting requests.</summary>
    /// <param name="value">The value.</param>
    /// <returns>The result.</returns>
    internal static string SerialiseDeliverMeetingRequests(DeliverMeetingRequests value)
  {
    // Used both for the XML element and for the delivery mode line logged by CalculateChanges.
    return EnumUtil.ParseDeliverMeetingRequests(value);
  }

    /// <summary>Deserialises the delegate meeting request delivery mode from the specified value.</summary>
    /// <param name="value">The value.</param>
    /// <returns>The result.</returns>
    internal static DeliverMeetingRequests DeserialiseDeliverMeetingRequests(string value)
  {
    return EnumUtil.ParseDeliverMeetingRequests(value);
  }

  /// <summary>Describes changes to be applied.</summary>
  public class DelegateChanges
  {
    /// <summary>Initialises a new instance of the <see cref="DelegateChanges"/> class.</summary>
    /// <param name="responses">The responses.</param>
    internal DelegateChanges(IList<DelegateUserResponse> responses)
    {
      // Uses the same filter as CalculateChanges, so OriginalDelegates matches the delegates that
      // the change lists were compared against, in the same order.
      OriginalDelegates = new List<DelegateUser>(responses.Count);
      foreach (DelegateUserResponse response in responses)
      {
        if (response.DelegateUser != null)
        {
          OriginalDelegates.Add(response.DelegateUser);
        }
      }
      DelegatesToAdd = new List<DelegateUser>();
      DelegatesToUpdate = new List<DelegateUser>();
      DelegatesToDelete = new List<UserId>();
      DelegatesSkipped = new List<DelegateUser>();
    }

    /// <summary>Gets the original delegates.</summary>
    /// <value>The original delegates.</value>
    public IList<DelegateUser> OriginalDelegates { get; }

    /// <summary>Gets the delegates to add.</summary>
    /// <value>The delegates to add.</value>
    public IList<DelegateUser> DelegatesToAdd { get; }

    /// <summary>Gets the add count.</summary>
    /// <value>The add count.</value>
    public int AddCount
    {
      get
      {
        // The constructor always assigns these lists, so in practice each count property equals
        // its list's Count.
        if (DelegatesToAdd == null)
        {
          return 0;
        }
        else
        {
          return DelegatesToAdd.Count;
        }
      }
    }

    /// <summary>Gets the delegates to update.</summary>
    /// <value>The delegates to update.</value>
    public IList<DelegateUser> DelegatesToUpdate { get; }

    /// <summary>Gets the update count.</summary>
    /// <value>The update count.</value>
    public int UpdateCount
    {
      get
      {
        if (DelegatesToUpdate == null)
        {
          return 0;
        }
        else
        {
          return DelegatesToUpdate.Count;
        }
      }
    }

    /// <summary>Gets the delegates to delete.</summary>
    /// <value>The delegates to delete.</value>
    public IList<UserId> DelegatesToDelete { get; }

    /// <summary>Gets the delete count.</summary>
    /// <value>The delete count.</value>
    public int DeleteCount
    {
      // ChangeCount adds the add, update and delete counts; skipped delegates are not counted as
      // changes.
      get
      {
        if (DelegatesToDelete == null)
        {
          return 0;
        }
        else
        {
          return DelegatesToDelete.Count;
        }
      }
    }

    /// <summary>Gets the change count.</summary>
    /// <value>The change count.</value>
    public int ChangeCount => AddCount + UpdateCount + DeleteCount;

    /// <summary>Gets the delegates skipped.</summary>
    /// <value>The delegates skipped.</value>
    public IList<DelegateUser> DelegatesSkipped { get; }

    /// <summary>Determines whether the original calendar permissions will be required.</summary>
    public bool RequiresOriginalCalendarPermissions() => DelegatesToUpdate.Any(d => d.CalendarFolderPermissionLevel is DelegateFolderPermissionLevel.Reviewer && d.ReceiveCopiesOfMeetingMessages);

    /// <summary>Determines whether the updated calendar permissions will be required.</summary>
    public bool RequiresUpdatedCalendarPermissions()
    {
      // Updated calendar permissions are needed whenever the originals are, that is when a
      // delegate is updated to Reviewer with meeting copies, and also when any added or updated
      // delegate gets the Editor calendar level.
      if (RequiresOriginalCalendarPermissions())
      {
        return true;
      }
      if (DelegatesToAdd.Any(d => d.CalendarFolderPermissionLevel is DelegateFolderPermissionLevel.Editor))
      {
        return true;
      }
      return DelegatesToUpdate.Any(d => d.CalendarFolderPermissionLevel is DelegateFolderPermissionLevel.Editor);
    }

    /// <summary>
    /// Walks the current calendar permissions and builds a list of the same length and order in
    /// which some entries are replaced: a Reviewer entry for a delegate being added or updated to
    /// Editor becomes AvailabilityOnly, and the entry for a delegate updated to Reviewer with
    /// meeting copies is replaced by that user's entry from the original permissions. Users missing
    /// from the current permissions are never added.
    /// </summary>
    public IList<CalendarPermission> CalculateFinalCalendarPermissions(IEnumerable<CalendarPermission> original, IEnumerable<CalendarPermission> current)
    {
      List<CalendarPermission> final = new List<CalendarPermission>();
      int changes = 0;
      if (current != null)
      {
        foreach (CalendarPermission existing in current)
        {
          int countBefore = final.Count;
          // When a user appears in both lists, the add entry wins because the update branch is
          // reached only when no add exists.
          DelegateUser proposedAdd = DelegatesToAdd.FirstOrDefault(c => c.UserId.IsEqualTo(existing.UserId));
          DelegateUser proposedUpdate = DelegatesToUpdate.FirstOrDefault(c => c.UserId.IsEqualTo(existing.UserId));
          if (proposedAdd is not null)
          {
            if (proposedAdd.CalendarFolderPermissionLevel is DelegateFolderPermissionLevel.Editor)
            {
              // Only an existing Reviewer entry is lowered; entries at any other level stay as
              // they are.
              if (existing.Level is CalendarPermissionLevel.Reviewer)
              {
                CalendarPermission newPermissionOnlyFolderVisible = new CalendarPermission
                {
                  UserId = existing.UserId
                };
                newPermissionOnlyFolderVisible.SetToLevel(CalendarPermissionLevel.AvailabilityOnly);
                final.Add(newPermissionOnlyFolderVisible);
              }
            }
          }
          else if (proposedUpdate is not null)
          {
            if (proposedUpdate.CalendarFolderPermissionLevel is DelegateFolderPermissionLevel.Editor)
            {
              if (existing.Level is CalendarPermissionLevel.Reviewer)
              {
                CalendarPermission newPermissionOnlyFolderVisible = new CalendarPermission
                {
                  UserId = existing.UserId
                };
                newPermissionOnlyFolderVisible.SetToLevel(CalendarPermissionLevel.AvailabilityOnly);
                final.Add(newPermissionOnlyFolderVisible);
              }
            }
            else if (proposedUpdate.CalendarFolderPermissionLevel is DelegateFolderPermissionLevel.Reviewer)
            {
              if (proposedUpdate.ReceiveCopiesOfMeetingMessages)
              {
                // A null original list, or no matching original entry, adds nothing, so the
                // existing entry is kept.
                CalendarPermission existingOriginal = original?.FirstOrDefault(c => c.UserId.IsEqualTo(proposedUpdate.UserId));
                if (existingOriginal is not null)
                {
                  final.Add(existingOriginal);
                }
              }
            }
          }
          // Each existing entry adds at most one replacement, so comparing counts shows whether
          // this entry was replaced. For example, with current entries X at Reviewer and Y at
          // another level, and X being added as Editor, the result is X at AvailabilityOnly
          // followed by Y unchanged, with a change count of 1.
          bool anyAdd = final.Count > countBefore;
          if (anyAdd)
          {
            changes++;
          }
          else
          {
            final.Add(existing);
          }
        }
      }
      // Null means nothing needs rewriting, which is also the result when current is null or
      // empty; callers must tell this apart from an empty list.
      if (changes > 0)
      {
        return final;
      }
      else
      {
        return null;
      }
    }
  }

  /// <summary>Holds the constants.</summary>
  private static class Constants
  {
    /// <summary>The requests.</summary>
    internal const string XML_ELEMENT_NAME_REQUESTS = "DeliverMeetingRequests";

    /// <summary>The delegate.</summary>
    internal const string XML_ELEMENT_NAME_DELEGATE = "Delegate";

    /// <summary>The calendar level.</summary>
    internal const string XML_ELEMENT_NAME_CALENDAR_LEVEL = "CalendarLevel";

    /// <summary>The contacts level.</summary>
    internal const string XML_ELEMENT_NAME_CONTACTS_LEVEL = "ContactsLevel";

    /// <summary>The inbox level.</summary>
    internal const string XML_ELEMENT_NAME_INBOX_LEVEL = "InboxLevel";

    /// <summary>The journal level.</summary>
    internal const string XML_ELEMENT_NAME_JOURNAL_LEVEL = "JournalLevel";

    /// <summary>The notes level.</summary>
    internal const string XML_ELEMENT_NAME_NOTES_LEVEL = "NotesLevel";

    /// <summary>The tasks level.</summary>
    internal const string XML_ELEMENT_NAME_TASKS_LEVEL = "TasksLevel";

    /// <summary>The view private items.</summary>
    internal const string XML_ELEMENT_NAME_VIEW_PRIVATE_ITEMS = "ViewPrivateItems";

    /// <summary>The receive copies.</summary>
    internal const string XML_ELEMENT_NAME_RECEIVE_COPIES = "ReceiveCopiesOfMeetingMessages";
  }
}
