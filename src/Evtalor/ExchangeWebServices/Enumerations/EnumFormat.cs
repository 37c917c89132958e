/*
 * Turns enumeration values from this application and from the Independentsoft Exchange library
 * into display text, through overloads of the ToEnglishName extension method. Overloads that take
 * a friendlyNames flag return hand-written, spaced labels when it is true. Otherwise they return
 * the member identifier through nameof, or pass the value to one of the library's EnumUtil parse
 * helpers and return its text as is. Types without the flag always take the identifier or library
 * path. AccessRights is treated as a set of flags and built up name by name through the private
 * AddRightIfSet helper, and nothing is cached, so each call depends only on its arguments.
 */
using System;
using System.Linq;
using System.Text;
using Independentsoft.Exchange.Autodiscover;
using Evtalor.Common;
using ContainerClass = Evtalor.ExchangeWebServices.Enumerations.ContainerClass;

namespace Evtalor.ExchangeWebServices.Enumerations
{
    /// <summary>
    /// Provides formatting methods for enumerated values
    /// </summary>
    public static class EnumFormat
    {
        #region Methods

        /// <summary>
        /// Converts the specified EWSCallResult value to its English word name equivalent
        /// </summary>
        /// <param name="value">The enumeration value.</param>
        /// <param name="friendlyNames">Whether to return human-readable names</param>
        /// <returns>The English name of the <paramref name="value"/> item.</returns>
        public static string ToEnglishName(this EWSCallResult value, bool friendlyNames = false)
        {
            // friendlyNames selects one of two separate switches. A member added to only one of
            // them falls to that switch's default and shows as unknown in the other mode.
            if (friendlyNames)
            {
                switch (value)
                {
                    case EWSCallResult.Cancelled:
                        return "Cancelled";
                    case EWSCallResult.ExceptionThrown:
                        return "Unexpected errror";
                    case EWSCallResult.Failure:
                        return "Failure";
                    case EWSCallResult.ImpersonationError:
                        return "Impersonation error";
                    case EWSCallResult.NoEWSServersFound:
                        return "No available EWS servers";
                    case EWSCallResult.Success:
                        return "Success";
                    // Unlike most friendly switches in this class, the friendly fallback here
                    // keeps the angle-bracketed "<Unknown>", so both modes return the same text
                    // for an undefined value.
                    default:
                        return "<Unknown>";
                }
            }
            else
            {
                // nameof is resolved at compile time, so renaming an EWSCallResult member changes
                // the returned text. Anything that stores or compares these strings will then see
                // the new name.
                switch (value)
                {
                    case EWSCallResult.Cancelled:
                        return nameof(EWSCallResult.Cancelled);
                    case EWSCallResult.ExceptionThrown:
                        return nameof(EWSCallResult.ExceptionThrown);
                    case EWSCallResult.Failure:
                        return nameof(EWSCallResult.Failure);
                    case EWSCallResult.ImpersonationError:
                        return nameof(EWSCallResult.ImpersonationError);
                    case EWSCallResult.NoEWSServersFound:
                        return nameof(EWSCallResult.NoEWSServersFound);
                    case EWSCallResult.Success:
                        return nameof(EWSCallResult.Success);
                    default:
                        return "<Unknown>";
                }
            }
        }

        /// <summary>
        /// Converts the specified EWSSettingsType value to its English word name equivalent
        /// </summary>
        /// <param name="value">The enumeration value.</param>
        /// <returns>The English name of the <paramref name="value"/> item.</returns>
        public static string ToEnglishName(this EWSSettingsType value)
        {
            string result;

            // EWSSettingsType has no friendly mode: the result is always the identifier, or
            // "<Unknown>" for any value outside the four members listed.
            switch (value)
            {
                case EWSSettingsType.Generic:
                    result = nameof(EWSSettingsType.Generic);
                    break;
                case EWSSettingsType.Hosted:
                    result = nameof(EWSSettingsType.Hosted);
                    break;
                case EWSSettingsType.Office365:
                    result = nameof(EWSSettingsType.Office365);
                    break;
                case EWSSettingsType.OnPremises:
                    result = nameof(EWSSettingsType.OnPremises);
                    break;
                default:
                    result = "<Unknown>";
                    break;
            }

            // result is assigned on every branch, including the default, so this method never
            // returns null.
            return result;
        }

        /// <summary>
        /// Converts the specified ResponseClass value to its English word name equivalent
        /// </summary>
        /// <param name="value">The enumeration value.</param>
        /// <returns>The English name of the <paramref name="value"/> item.</returns>
        public static string ToEnglishName(this Independentsoft.Exchange.ResponseClass value)
        {
            // The library's ParseResponseClass supplies the whole result, so both the wording and
            // the handling of undefined values come from the library, not from this class.
            return Independentsoft.Exchange.EnumUtil.ParseResponseClass(value);
        }

        /// <summary>
        /// Converts the specified ResponseCode value to its English word name equivalent
        /// </summary>
        /// <param name="value">The enumeration value.</param>
        /// <returns>The English name of the <paramref name="value"/> item.</returns>
        public static string ToEnglishName(this Independentsoft.Exchange.ResponseCode value)
        {
            // ResponseCode text likewise comes directly from the library's ParseResponseCode, with
            // no local mapping or fallback.
            return Independentsoft.Exchange.EnumUtil.ParseResponseCode(value);
        }

        /// <summary>
        /// Converts the specified ErrorCode value to its English word name equivalent
        /// </summary>
        /// <param name="value">The enumeration value.</param>
        /// <returns>The English name of the <paramref name="value"/> item.</returns>
        public static string ToEnglishName(this Independentsoft.Exchange.Autodiscover.ErrorCode value)
        {
            // The fully qualified name selects the Autodiscover ErrorCode type; the conversion is
            // again entirely the library's.
            return Independentsoft.Exchange.EnumUtil.ParseErrorCode(value);
        }

        /// <summary>
        /// Converts the specified OutOfOfficeState value to its English word name equivalent
        /// </summary>
        /// <param name="value">The enumeration value.</param>
        /// <returns>The English name of the <paramref name="value"/> item.</returns>
        public static string ToEnglishName(this Independentsoft.Exchange.OutOfOfficeState value)
        {
            // OutOfOfficeState has no local switch and no friendly option; ParseOutOfOfficeState
            // decides the text.
            return Independentsoft.Exchange.EnumUtil.ParseOutOfOfficeState(value);
        }

        /// <summary>
        /// Converts the specified ExternalAudience value to its English word name equivalent
        /// </summary>
        /// <param name="value">The enumeration value.</param>
        /// <returns>The English name of the <paramref name="value"/> item.</returns>
        public static string ToEnglishName(this Independentsoft.Exchange.ExternalAudience value)
        {
            // ExternalAudience follows the same pattern, with the text taken unchanged from the
            // library's parse helper.
            return Independentsoft.Exchange.EnumUtil.ParseExternalAudience(value);
        }

        /// <summary>
        /// Converts the specified PermissionsUpdateMode value to its English word name equivalent
        /// </summary>
        /// <param name="value">The enumeration value.</param>
        /// <param name="friendlyNames">Whether to return human-readable names</param>
        /// <returns>The English name of the <paramref name="value"/> item.</returns>
        public static string ToEnglishName(this PermissionsUpdateMode value, bool friendlyNames = false)
        {
            // Of the five modes, only OverwriteNoDelete has a friendly label that differs from its
            // identifier; it becomes "Overwrite, No Delete".
            if (friendlyNames)
            {
                switch (value)
                {
                    case PermissionsUpdateMode.Append:
                        return "Append";
                    case PermissionsUpdateMode.Delete:
                        return "Delete";
                    case PermissionsUpdateMode.Overwrite:
                        return "Overwrite";
                    case PermissionsUpdateMode.OverwriteNoDelete:
                        return "Overwrite, No Delete";
                    case PermissionsUpdateMode.Update:
                        return "Update";
                    // The friendly fallback is "Unknown" without brackets, while the identifier
                    // branch below uses "<Unknown>". Code that compares against a fallback must
                    // use the text for the mode it asked for.
                    default:
                        return "Unknown";
                }
            }
            else
            {
                // The identifier branch returns the nameof text for the same five members.
                switch (value)
                {
                    case PermissionsUpdateMode.Append:
                        return nameof(PermissionsUpdateMode.Append);
                    case PermissionsUpdateMode.Delete:
                        return nameof(PermissionsUpdateMode.Delete);
                    case PermissionsUpdateMode.Overwrite:
                        return nameof(PermissionsUpdateMode.Overwrite);
                    case PermissionsUpdateMode.OverwriteNoDelete:
                        return nameof(PermissionsUpdateMode.OverwriteNoDelete);
                    case PermissionsUpdateMode.Update:
                        return nameof(PermissionsUpdateMode.Update);
                    default:
                        return "<Unknown>";
                }
            }
        }

        /// <summary>
        /// Converts the specified DelegateFolderPermissionLevel value to its English word name equivalent
        /// </summary>
        /// <param name="value">The enumeration value.</param>
        /// <returns>The English name of the <paramref name="value"/> item.</returns>
        public static string ToEnglishName(this Independentsoft.Exchange.DelegateFolderPermissionLevel value)
        {
            return Independentsoft.Exchange.EnumUtil.ParseDelegateFolderPermissionLevel(value);
        }

        /// <summary>
        /// Converts the specified DelegatesUpdateMode value to its English word name equivalent
        /// </summary>
        /// <param name="value">The enumeration value.</param>
        /// <returns>The English name of the <paramref name="value"/> item.</returns>
        public static string ToEnglishName(this DelegatesUpdateMode value)
        {
            string result;

            // There is no friendlyNames parameter here, so a PermissionsUpdateMode converted
            // through ToDelegatesUpdateMode can no longer be shown as "Overwrite, No Delete".
            switch (value)
            {
                case DelegatesUpdateMode.Append:
                    result = nameof(DelegatesUpdateMode.Append);
                    break;
                case DelegatesUpdateMode.Delete:
                    result = nameof(DelegatesUpdateMode.Delete);
                    break;
                case DelegatesUpdateMode.Overwrite:
                    result = nameof(DelegatesUpdateMode.Overwrite);
                    break;
                case DelegatesUpdateMode.OverwriteNoDelete:
                    result = nameof(DelegatesUpdateMode.OverwriteNoDelete);
                    break;
                case DelegatesUpdateMode.Update:
                    result = nameof(DelegatesUpdateMode.Update);
                    break;
                default:
                    result = "<Unknown>";
                    break;
            }

            // Always non-null, because the default branch assigns "<Unknown>".
            return result;
        }

        /// <summary>
        /// Converts the specified PermissionLevel value to its English word name equivalent
        /// </summary>
        /// <param name="value">The enumeration value.</param>
        /// <param name="friendlyNames">Whether to return human-readable names</param>
        /// <returns>The English name of the <paramref name="value"/> item.</returns>
        public static string ToEnglishName(this Independentsoft.Exchange.PermissionLevel value, bool friendlyNames = false)
        {
            // Only the friendly path is written out here. When friendlyNames is false, control
            // skips the switch and reaches the library call at the end of the method.
            if (friendlyNames)
            {
                switch (value)
                {
                    case Independentsoft.Exchange.PermissionLevel.Author:
                        return "Author";
                    case Independentsoft.Exchange.PermissionLevel.Contributor:
                        return "Contributor";
                    case Independentsoft.Exchange.PermissionLevel.Custom:
                        return "Custom";
                    case Independentsoft.Exchange.PermissionLevel.Editor:
                        return "Editor";
                    case Independentsoft.Exchange.PermissionLevel.None:
                        return "None";
                    // Multi-word levels get spaces in the friendly text; for example,
                    // NoneditingAuthor becomes "Nonediting Author".
                    case Independentsoft.Exchange.PermissionLevel.NoneditingAuthor:
                        return "Nonediting Author";
                    case Independentsoft.Exchange.PermissionLevel.Owner:
                        return "Owner";
                    case Independentsoft.Exchange.PermissionLevel.PublishingAuthor:
                        return "Publishing Author";
                    case Independentsoft.Exchange.PermissionLevel.PublishingEditor:
                        return "Publishing Editor";
                    case Independentsoft.Exchange.PermissionLevel.Reviewer:
                        return "Reviewer";
                    default:
                        return "Unknown";
                }
            }
            // Reached only when friendlyNames is false, because every friendly case, including the
            // default, returns inside the switch.
            return Independentsoft.Exchange.EnumUtil.ParsePermissionLevel(value);
        }

        /// <summary>
        /// Converts the specified CalendarPermissionLevel value to its English word name equivalent
        /// </summary>
        /// <param name="value">The enumeration value.</param>
        /// <param name="friendlyNames">Whether to return human-readable names</param>
        /// <returns>The English name of the <paramref name="value"/> item.</returns>
        public static string ToEnglishName(this Independentsoft.Exchange.CalendarPermissionLevel value, bool friendlyNames = false)
        {
            // Same structure as the PermissionLevel overload, with two extra calendar-only levels
            // for free/busy visibility.
            if (friendlyNames)
            {
                switch (value)
                {
                    case Independentsoft.Exchange.CalendarPermissionLevel.Author:
                        return "Author";
                    case Independentsoft.Exchange.CalendarPermissionLevel.Contributor:
                        return "Contributor";
                    case Independentsoft.Exchange.CalendarPermissionLevel.Custom:
                        return "Custom";
                    case Independentsoft.Exchange.CalendarPermissionLevel.Editor:
                        return "Editor";
                    // This label is "Free/Busy Time, Subject, Location", so friendly labels can
                    // contain slashes and commas and must not be split on those characters.
                    case Independentsoft.Exchange.CalendarPermissionLevel.FreeBusyTimeSubjectLocation:
                        return "Free/Busy Time, Subject, Location";
                    case Independentsoft.Exchange.CalendarPermissionLevel.FreeBusyTime:
                        return "Free/Busy Time";
                    case Independentsoft.Exchange.CalendarPermissionLevel.None:
                        return "None";
                    case Independentsoft.Exchange.CalendarPermissionLevel.NoneditingAuthor:
                        return "Nonediting Author";
                    case Independentsoft.Exchange.CalendarPermissionLevel.Owner:
                        return "Owner";
                    case Independentsoft.Exchange.CalendarPermissionLevel.PublishingAuthor:
                        return "Publishing Author";
                    case Independentsoft.Exchange.CalendarPermissionLevel.PublishingEditor:
                        return "Publishing Editor";
                    case Independentsoft.Exchange.CalendarPermissionLevel.Reviewer:
                        return "Reviewer";
                    default:
                        return "Unknown";
                }
            }
            // Identifier-style output for calendar levels comes from the library's
            // ParseCalendarPermissionLevel.
            return Independentsoft.Exchange.EnumUtil.ParseCalendarPermissionLevel(value);
        }

        /// <summary>
        /// Converts the specified DefaultFolder value to its English word name equivalent
        /// </summary>
        /// <param name="value">The enumeration value.</param>
        /// <param name="friendlyNames">Whether to return human-readable names</param>
        /// <returns>The English name of the <paramref name="value"/> item.</returns>
        public static string ToEnglishName(this DefaultFolder value, bool friendlyNames = false)
        {
            // Friendly folder labels are spaced display names. ArchiveDeletedItems and
            // DeletedItems both produce "Deleted Items", so a friendly label cannot be mapped back
            // to a single folder.
            if (friendlyNames)
            {
                switch (value)
                {
                    case DefaultFolder.ArchiveDeletedItems:
                        return "Deleted Items";
                    case DefaultFolder.ArchiveMailboxRoot:
                        return "Archive Mailbox";
                    case DefaultFolder.Calendar:
                        return "Calendar";
                    case DefaultFolder.Conflicts:
                        return "Conflicts";
                    case DefaultFolder.Contacts:
                        return "Contacts";
                    case DefaultFolder.ConversationActionSettings:
                        return "Conversation Action Settings";
                    case DefaultFolder.DeletedItems:
                        return "Deleted Items";
                    case DefaultFolder.Drafts:
                        return "Drafts";
                    case DefaultFolder.Inbox:
                        return "Inbox";
                    case DefaultFolder.Journal:
                        return "Journal";
                    case DefaultFolder.JunkEmail:
                        return "Junk E-mail";
                    case DefaultFolder.LocalFailures:
                        return "Local Failures";
                    case DefaultFolder.MailboxRoot:
                        return "Mailbox Root";
                    case DefaultFolder.ManagedEmail:
                        return "Managed E-mail";
                    // None gets its own label even though ToDefaultFolder returns None for any
                    // StandardFolder without an equivalent, so "None" can also mean that no
                    // matching folder was found.
                    case DefaultFolder.None:
                        return "None";
                    case DefaultFolder.Notes:
                        return "Notes";
                    case DefaultFolder.Outbox:
                        return "Outbox";
                    // All 24 DefaultFolder members are listed, including RSSFeeds and others that
                    // ToDefaultFolder never produces, so any member has a label.
                    case DefaultFolder.RSSFeeds:
                        return "RSS Feeds";
                    case DefaultFolder.SentItems:
                        return "Sent Items";
                    case DefaultFolder.ServerFailures:
                        return "Server Failures";
                    case DefaultFolder.SuggestedContacts:
                        return "Suggested Contacts";
                    case DefaultFolder.SyncIssues:
                        return "Sync Issues";
                    case DefaultFolder.Tasks:
                        return "Tasks";
                    case DefaultFolder.ToDoSearch:
                        return "To-Do Search";
                    default:
                        return "Unknown";
                }
            }
            else
            {
                // The identifier branch lists the same 24 members as the friendly one and falls
                // back to "<Unknown>" instead of "Unknown".
                switch (value)
                {
                    case DefaultFolder.ArchiveDeletedItems:
                        return nameof(DefaultFolder.ArchiveDeletedItems);
                    case DefaultFolder.ArchiveMailboxRoot:
                        return nameof(DefaultFolder.ArchiveMailboxRoot);
                    case DefaultFolder.Calendar:
                        return nameof(DefaultFolder.Calendar);
                    case DefaultFolder.Conflicts:
                        return nameof(DefaultFolder.Conflicts);
                    case DefaultFolder.Contacts:
                        return nameof(DefaultFolder.Contacts);
                    case DefaultFolder.ConversationActionSettings:
                        return nameof(DefaultFolder.ConversationActionSettings);
                    case DefaultFolder.DeletedItems:
                        return nameof(DefaultFolder.DeletedItems);
                    case DefaultFolder.Drafts:
                        return nameof(DefaultFolder.Drafts);
                    case DefaultFolder.Inbox:
                        return nameof(DefaultFolder.Inbox);
                    case DefaultFolder.Journal:
                        return nameof(DefaultFolder.Journal);
                    case DefaultFolder.JunkEmail:
                        return nameof(DefaultFolder.JunkEmail);
                    case DefaultFolder.LocalFailures:
                        return nameof(DefaultFolder.LocalFailures);
                    case DefaultFolder.MailboxRoot:
                        return nameof(DefaultFolder.MailboxRoot);
                    case DefaultFolder.ManagedEmail:
                        return nameof(DefaultFolder.ManagedEmail);
                    case DefaultFolder.None:
                        return nameof(DefaultFolder.None);
                    case DefaultFolder.Notes:
                        return nameof(DefaultFolder.Notes);
                    case DefaultFolder.Outbox:
                        return nameof(DefaultFolder.Outbox);
                    case DefaultFolder.RSSFeeds:
                        return nameof(DefaultFolder.RSSFeeds);
                    case DefaultFolder.SentItems:
                        return nameof(DefaultFolder.SentItems);
                    case DefaultFolder.ServerFailures:
                        return nameof(DefaultFolder.ServerFailures);
                    case DefaultFolder.SuggestedContacts:
                        return "Suggested Contacts";
                    case DefaultFolder.SyncIssues:
                        return nameof(DefaultFolder.SyncIssues);
                    case DefaultFolder.Tasks:
                        return nameof(DefaultFolder.Tasks);
                    case DefaultFolder.ToDoSearch:
                        return nameof(DefaultFolder.ToDoSearch);
                    default:
                        return "<Unknown>";
                }
            }
        }

        /// <summary>
        /// Converts the specified ContainerClass value to its English word name equivalent
        /// </summary>
        /// <param name="value">The enumeration value.</param>
        /// <returns>The English name of the <paramref name="value"/> item.</returns>
        public static string ToEnglishName(this ContainerClass value)
        {
            string result;

            // ContainerClass.Unknown has no case, so it reaches the default and renders as
            // "<Unknown>". For example, ToContainerClass(null) gives Unknown and then "<Unknown>",
            // whereas "ipf.custom" gives Other and then "Other".
            switch (value)
            {
                case ContainerClass.Appointment:
                    result = nameof(ContainerClass.Appointment);
                    break;
                case ContainerClass.Configuration:
                    result = nameof(ContainerClass.Configuration);
                    break;
                case ContainerClass.Contact:
                    result = nameof(ContainerClass.Contact);
                    break;
                case ContainerClass.InfoPathForm:
                    result = nameof(ContainerClass.InfoPathForm);
                    break;
                case ContainerClass.Journal:
                    result = nameof(ContainerClass.Journal);
                    break;
                case ContainerClass.Note:
                    result = nameof(ContainerClass.Note);
                    break;
                case ContainerClass.NoteOutlookHomepage:
                    result = nameof(ContainerClass.NoteOutlookHomepage);
                    break;
                // Other is listed explicitly, so a class that is present but unrecognised reads as
                // "Other" rather than as the unknown marker.
                case ContainerClass.Other:
                    result = nameof(ContainerClass.Other);
                    break;
                case ContainerClass.StickyNote:
                    result = nameof(ContainerClass.StickyNote);
                    break;
                case ContainerClass.Task:
                    result = nameof(ContainerClass.Task);
                    break;
                default:
                    result = "<Unknown>";
                    break;
            }

            return result;
        }

        /// <summary>
        /// Converts the specified AccessRights value to its English word name equivalent
        /// </summary>
        /// <param name="value">The enumeration value.</param>
        /// <returns>The English name of the <paramref name="value"/> item.</returns>
        public static string ToEnglishName(this AccessRights value)
        {
            // AccessRights is handled as a bit set: one value may combine several rights, and each
            // named right found in it is reported separately.
            string result = null;

            // Zero has no bits set, so no right below could match; it gets its own label "None"
            // instead of falling through to "<Unknown>".
            if (value == 0)
            {
                result = "None";
            }
            else
            {
                // Built only for non-zero values, and collects the names of matched rights in the
                // order of the calls below.
                StringBuilder combinedName = new StringBuilder();

                // The twelve checks run in this fixed order, which is also the order of the names
                // in the result, whatever the flags' numeric values. For CreateItems combined with
                // ReadItems, the text lists CreateItems first and ReadItems last.
                AddRightIfSet(combinedName, value, AccessRights.CreateItems, nameof(AccessRights.CreateItems));
                AddRightIfSet(combinedName, value, AccessRights.CreateSubFolders, nameof(AccessRights.CreateSubFolders));
                AddRightIfSet(combinedName, value, AccessRights.DeleteAll, nameof(AccessRights.DeleteAll));
                AddRightIfSet(combinedName, value, AccessRights.DeleteOwn, nameof(AccessRights.DeleteOwn));
                AddRightIfSet(combinedName, value, AccessRights.EditAll, nameof(AccessRights.EditAll));
                AddRightIfSet(combinedName, value, AccessRights.EditOwn, nameof(AccessRights.EditOwn));
                AddRightIfSet(combinedName, value, AccessRights.FolderContact, nameof(AccessRights.FolderContact));
                AddRightIfSet(combinedName, value, AccessRights.FolderOwner, nameof(AccessRights.FolderOwner));
                AddRightIfSet(combinedName, value, AccessRights.FolderVisible, nameof(AccessRights.FolderVisible));
                AddRightIfSet(combinedName, value, AccessRights.FreeBusyDetailed, nameof(AccessRights.FreeBusyDetailed));
                AddRightIfSet(combinedName, value, AccessRights.FreeBusySimple, nameof(AccessRights.FreeBusySimple));
                AddRightIfSet(combinedName, value, AccessRights.ReadItems, nameof(AccessRights.ReadItems));

                // An empty builder means the value is non-zero but none of the twelve listed
                // rights matched, which is reported as "<Unknown>". Bits outside those rights are
                // left out of the text even when other rights did match.
                if (combinedName.Length == 0)
                {
                    result = "<Unknown>";
                }
                else
                {
                    result = combinedName.ToString();
                }
            }

            // Never null on return, because every path assigns "None", "<Unknown>" or the joined
            // names.
            return result;
        }

        /// <summary>
        /// Appends rightName when every bit of right is set in value, following Enum.HasFlag. It is
        /// declared as a StringBuilder extension but is called with ordinary static syntax above.
        /// </summary>
        private static void AddRightIfSet(this StringBuilder combinedName, AccessRights value, AccessRights right,
            string rightName)
        {
            if (value.HasFlag(right))
            {
                // AppendIfNotEmpty, a helper from Evtalor.Common, is passed the " | " separator
                // ahead of each name, and the chained Append then adds the name itself.
                combinedName.AppendIfNotEmpty(" | ", false).Append(rightName);
            }
        }

        /// <summary>
        /// Converts the specified CalendarPermissionReadAccess value to its English word name equivalent
        /// </summary>
        /// <param name="value">The enumeration value.</param>
        /// <param name="friendlyNames">Whether to return human-readable names</param>
        /// <returns>The English name of the <paramref name="value"/> item.</returns>
        public static string ToEnglishName(this Independentsoft.Exchange.CalendarPermissionReadAccess value, bool friendlyNames = false)
        {
            // Friendly labels describe how much calendar detail can be read. The identifier form
            // comes from the library call after the switch, which is reached only when
            // friendlyNames is false.
            if (friendlyNames)
            {
                switch (value)
                {
                    case Independentsoft.Exchange.CalendarPermissionReadAccess.FullDetails:
                        return "Full Details";
                    case Independentsoft.Exchange.CalendarPermissionReadAccess.None:
                        return "None";
                    case Independentsoft.Exchange.CalendarPermissionReadAccess.TimeSubjectAndLocation:
                        return "Time, Subject and Location";
                    case Independentsoft.Exchange.CalendarPermissionReadAccess.TimeOnly:
                        return "Time only";
                    default:
                        return "Unknown";
                }
            }
            // The library's ParseCalendarPermissionReadAccess produces the non-friendly text and
            // handles any undefined value.
            return Independentsoft.Exchange.EnumUtil.ParseCalendarPermissionReadAccess(value);
        }

        /// <summary>
        /// Converts the specified PermissionAction value to its English word name equivalent
        /// </summary>
        /// <param name="value">The enumeration value.</param>
        /// <param name="friendlyNames">Whether to return human-readable names</param>
        /// <returns>The English name of the <paramref name="value"/> item.</returns>
        public static string ToEnglishName(this Independentsoft.Exchange.PermissionAction value, bool friendlyNames = false)
        {
            // The friendly labels are the same as the member names All, None and Owned, so setting
            // friendlyNames here changes only which code produces the text and gives the fallback
            // "Unknown".
            if (friendlyNames)
            {
                switch (value)
                {
                    case Independentsoft.Exchange.PermissionAction.All:
                        return "All";
                    case Independentsoft.Exchange.PermissionAction.None:
                        return "None";
                    case Independentsoft.Exchange.PermissionAction.Owned:
                        return "Owned";
                    default:
                        return "Unknown";
                }
            }
            // Non-friendly text comes from the library's ParsePermissionAction.
            return Independentsoft.Exchange.EnumUtil.ParsePermissionAction(value);
        }

        /// <summary>
        /// Converts the specified EWSCancellableOperation value to its English word name equivalent
        /// </summary>
        /// <param name="value">The enumeration value.</param>
        /// <param name="friendlyNames">Whether to return human-readable names</param>
        /// <returns>The English name of the <paramref name="value"/> item.</returns>
        public static string ToEnglishName(this EWSCancellableOperation value, bool friendlyNames = false)
        {
            // Autodiscover returns its identifier in both modes; only CoolDownPeriod and
            // FindFolders get spaced friendly labels.
            if (friendlyNames)
            {
                switch (value)
                {
                    case EWSCancellableOperation.Autodiscover:
                        return nameof(EWSCancellableOperation.Autodiscover);
                    case EWSCancellableOperation.CoolDownPeriod:
                        return "Cool-Down Period";
                    case EWSCancellableOperation.FindFolders:
                        return "Find Folders";
                    default:
                        return "Unknown";
                }
            }
            else
            {
                // The identifier branch returns nameof text for the three operations and
                // "<Unknown>" for anything else.
                switch (value)
                {
                    case EWSCancellableOperation.Autodiscover:
                        return nameof(EWSCancellableOperation.Autodiscover);
                    case EWSCancellableOperation.CoolDownPeriod:
                        return nameof(EWSCancellableOperation.CoolDownPeriod);
                    case EWSCancellableOperation.FindFolders:
                        return nameof(EWSCancellableOperation.FindFolders);
                    default:
                        return "<Unknown>";
                }
            }
        }

        #endregion
    }
}
