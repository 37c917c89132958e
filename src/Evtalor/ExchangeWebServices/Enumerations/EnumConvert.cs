/*
 * Extension methods that convert between enumeration types: a library StandardFolder to the app's
 * DefaultFolder, a folder or item class string to ContainerClass, and PermissionsUpdateMode and
 * DelegatesUpdateMode to each other. Each method is a stateless switch that depends only on its
 * argument, so the calls need no particular order. Every method returns a fallback value for input
 * it does not list instead of throwing. Callers that must know whether a real match happened have
 * to check for that fallback: None, Unknown, Other or Append.
 */
using System;
using Independentsoft.Exchange;
using Independentsoft.Exchange.Autodiscover;
using StandardFolder = Independentsoft.Exchange.StandardFolder;
using ContainerClass = Evtalor.ExchangeWebServices.Enumerations.ContainerClass;

namespace Evtalor.ExchangeWebServices.Enumerations
{
    /// <summary>
    /// Provides general purpose routines that convert the enumeration values to other enumeration values, strings or numeric values
    /// </summary>
    public static class EnumConvert
    {
        #region To

        /// <summary>
        /// Converts the StandardFolder to the exact equivalent DefaultFolder
        /// </summary>
        /// <returns>The DefaultFolder</returns>
        public static DefaultFolder ToDefaultFolder(this StandardFolder value)
        {
            // Matches each of the 19 StandardFolder members listed below to the DefaultFolder
            // member of the same name. DefaultFolder members with no StandardFolder counterpart
            // here, such as RSSFeeds, SuggestedContacts, ManagedEmail or
            // ConversationActionSettings, are never produced by this method.
            switch (value)
            {
                case StandardFolder.ArchiveDeletedItems:
                    return DefaultFolder.ArchiveDeletedItems;
                case StandardFolder.ArchiveMailboxRoot:
                    return DefaultFolder.ArchiveMailboxRoot;
                case StandardFolder.Calendar:
                    return DefaultFolder.Calendar;
                case StandardFolder.Conflicts:
                    return DefaultFolder.Conflicts;
                case StandardFolder.Contacts:
                    return DefaultFolder.Contacts;
                case StandardFolder.DeletedItems:
                    return DefaultFolder.DeletedItems;
                case StandardFolder.Drafts:
                    return DefaultFolder.Drafts;
                case StandardFolder.Inbox:
                    return DefaultFolder.Inbox;
                case StandardFolder.Journal:
                    return DefaultFolder.Journal;
                case StandardFolder.JunkEmail:
                    return DefaultFolder.JunkEmail;
                case StandardFolder.LocalFailures:
                    return DefaultFolder.LocalFailures;
                case StandardFolder.MailboxRoot:
                    return DefaultFolder.MailboxRoot;
                case StandardFolder.Notes:
                    return DefaultFolder.Notes;
                case StandardFolder.Outbox:
                    return DefaultFolder.Outbox;
                case StandardFolder.SentItems:
                    return DefaultFolder.SentItems;
                case StandardFolder.ServerFailures:
                    return DefaultFolder.ServerFailures;
                case StandardFolder.SyncIssues:
                    return DefaultFolder.SyncIssues;
                case StandardFolder.Tasks:
                    return DefaultFolder.Tasks;
                case StandardFolder.ToDoSearch:
                    return DefaultFolder.ToDoSearch;
                // Any StandardFolder value not listed, including a number cast to the type,
                // becomes DefaultFolder.None rather than an exception, so None also stands for "no
                // equivalent folder".
                default:
                    return DefaultFolder.None;
            }
        }
        
        /// <summary>
        /// Converts the specified string to the appropriate ContainerClass enumeration value
        /// </summary>
        /// <param name="value">The string to convert</param>
        /// <returns>The ContainerClass obtained by parsing the string</returns>
        public static ContainerClass ToContainerClass(this string value)
        {
            // Unknown survives only when the input is null or empty. Any non-empty input ends as a
            // named class or Other, so callers can tell a missing class from an unrecognised one.
            ContainerClass result = ContainerClass.Unknown;

            // Whitespace is not treated as empty: "  " passes this check, matches no case and ends
            // as Other.
            if (!string.IsNullOrEmpty(value))
            {
                // Matching is on the whole string after a culture-invariant lower-casing, so case
                // is ignored but suffixes are not. For example, "IPF.Note" gives Note, while
                // "IPF.Note.Custom" gives Other because only the exact strings listed match.
                switch (value.ToLowerInvariant())
                {
                    // Each class accepts both the ipf. and the ipm. prefix, so a folder class and
                    // an item class of the same kind map to one value.
                    case "ipf.appointment":
                    case "ipm.appointment":
                        result = ContainerClass.Appointment;
                        break;
                    case "ipf.configuration":
                    case "ipm.configuration":
                        result = ContainerClass.Configuration;
                        break;
                    case "ipf.contact":
                    case "ipm.contact":
                        result = ContainerClass.Contact;
                        break;
                    // The longer note variants are their own exact cases and are not caught by the
                    // shorter ipf.note case, because there is no prefix test.
                    case "ipf.note.infopathform":
                    case "ipm.note.infopathform":
                        result = ContainerClass.InfoPathForm;
                        break;
                    case "ipf.journal":
                    case "ipm.journal":
                        result = ContainerClass.Journal;
                        break;
                    case "ipf.note":
                    case "ipm.note":
                        result = ContainerClass.Note;
                        break;
                    case "ipf.note.outlookhomepage":
                    case "ipm.note.outlookhomepage":
                        result = ContainerClass.NoteOutlookHomepage;
                        break;
                    case "ipf.stickynote":
                    case "ipm.stickynote":
                        result = ContainerClass.StickyNote;
                        break;
                    case "ipf.task":
                    case "ipm.task":
                        result = ContainerClass.Task;
                        break;
                    default:
                        result = ContainerClass.Other;
                        break;
                }
            }

            return result;
        }

        /// <summary>
        /// Converts the PermissionsUpdateMode to the exact equivalent DelegatesUpdateMode instance
        /// </summary>
        /// <param name="permissionsMode">The permissions update mode to convert</param>
        /// <returns>The equivalent DelegatesUpdateMode</returns>
        public static DelegatesUpdateMode ToDelegatesUpdateMode(this PermissionsUpdateMode permissionsMode)
        {
            // Maps each of the five update modes to the member of the same name. Together with
            // ToPermissionsUpdateMode below, it round-trips those five values unchanged.
            switch (permissionsMode)
            {
                case PermissionsUpdateMode.Append:
                    return DelegatesUpdateMode.Append;
                case PermissionsUpdateMode.Delete:
                    return DelegatesUpdateMode.Delete;
                case PermissionsUpdateMode.Overwrite:
                    return DelegatesUpdateMode.Overwrite;
                case PermissionsUpdateMode.OverwriteNoDelete:
                    return DelegatesUpdateMode.OverwriteNoDelete;
                case PermissionsUpdateMode.Update:
                    return DelegatesUpdateMode.Update;
                // An undefined value falls back to Append instead of throwing, so after conversion
                // it cannot be told apart from a real Append.
                default:
                    return DelegatesUpdateMode.Append;
            }
        }

        /// <summary>
        /// Converts the DelegatesUpdateMode to the exact equivalent PermissionsUpdateMode instance
        /// </summary>
        /// <param name="delegatesMode">The delegates update mode to convert</param>
        /// <returns>The equivalent PermissionsUpdateMode</returns>
        public static PermissionsUpdateMode ToPermissionsUpdateMode(this DelegatesUpdateMode delegatesMode)
        {
            // The reverse of ToDelegatesUpdateMode, using the same five pairs.
            switch (delegatesMode)
            {
                case DelegatesUpdateMode.Append:
                    return PermissionsUpdateMode.Append;
                case DelegatesUpdateMode.Delete:
                    return PermissionsUpdateMode.Delete;
                case DelegatesUpdateMode.Overwrite:
                    return PermissionsUpdateMode.Overwrite;
                case DelegatesUpdateMode.OverwriteNoDelete:
                    return PermissionsUpdateMode.OverwriteNoDelete;
                case DelegatesUpdateMode.Update:
                    return PermissionsUpdateMode.Update;
                // Undefined input again becomes Append, the same fallback as the opposite
                // conversion uses.
                default:
                    return PermissionsUpdateMode.Append;
            }
        }

        #endregion
    }
}
