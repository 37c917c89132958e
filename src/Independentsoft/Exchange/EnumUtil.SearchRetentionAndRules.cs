/*
 * Converts enum values used for search, retention, inbox rules, mailboxes and response handling to
 * and from their exact text spellings, and converts between a 32-bit message-flag mask and a list
 * of MessageFlag values. Most conversions come as overload pairs: one takes the text and returns
 * the enum, the other does the reverse, and the two are meant to give back the starting value.
 * Text is compared with C# string equality, which is ordinal and case-sensitive, so a null, empty,
 * differently cased or unknown string falls through to that method's default value. The methods
 * keep no state and call nothing but each other's shared enums, so they can be called in any order
 * and from any thread.
 */
using System.Collections.Generic;

namespace Independentsoft.Exchange
{
    public partial class EnumUtil
    {
        /// <summary>
        /// Writes the text form of a ContainmentComparison by checking each named member in turn;
        /// there is no string-to-enum overload here, so the text only goes one way.
        /// </summary>
        internal static string ParseContainmentComparison(ContainmentComparison comparison)
        {
            if (comparison == ContainmentComparison.Exact)
            {
                return "Exact";
            }
            else if (comparison == ContainmentComparison.IgnoreCase)
            {
                return "IgnoreCase";
            }
            else if (comparison == ContainmentComparison.IgnoreCaseAndNonSpacingCharacters)
            {
                return "IgnoreCaseAndNonSpacingCharacters";
            }
            else if (comparison == ContainmentComparison.IgnoreNonSpacingCharacters)
            {
                return "IgnoreNonSpacingCharacters";
            }
            else if (comparison == ContainmentComparison.Loose)
            {
                return "Loose";
            }
            else if (comparison == ContainmentComparison.LooseAndIgnoreCase)
            {
                return "LooseAndIgnoreCase";
            }
            else if (comparison == ContainmentComparison.LooseAndIgnoreCaseAndIgnoreNonSpace)
            {
                return "LooseAndIgnoreCaseAndIgnoreNonSpace";
            }
            else if (comparison == ContainmentComparison.LooseAndIgnoreNonSpace)
            {
                return "LooseAndIgnoreNonSpace";
            }

            // Reached for ContainmentComparison.None and for any value not listed above, including
            // a number cast to the enum that names no member.
            return "None";
        }

        /// <summary>
        /// Reads a search item kind from text; the branches list eleven spellings and every other
        /// input, null included, becomes RssFeeds rather than an error or a None value.
        /// </summary>
        internal static SearchItemKind ParseSearchItemKind(string kind)
        {
            if (kind == "Email")
            {
                return SearchItemKind.Email;
            }
            else if (kind == "Meetings")
            {
                return SearchItemKind.Meetings;
            }
            else if (kind == "Tasks")
            {
                return SearchItemKind.Tasks;
            }
            else if (kind == "Notes")
            {
                return SearchItemKind.Notes;
            }
            else if (kind == "Docs")
            {
                return SearchItemKind.Docs;
            }
            else if (kind == "Journals")
            {
                return SearchItemKind.Journals;
            }
            else if (kind == "Contacts")
            {
                return SearchItemKind.Contacts;
            }
            else if (kind == "Im")
            {
                // The text spelling is "Im" while the member is IM, so "IM" in capitals does not
                // match here and ends up as RssFeeds through the final branch.
                return SearchItemKind.IM;
            }
            else if (kind == "Voicemail")
            {
                // Likewise the text is "Voicemail" with a lower-case m for the member VoiceMail;
                // the reverse overload writes the same spelling back.
                return SearchItemKind.VoiceMail;
            }
            else if (kind == "Faxes")
            {
                return SearchItemKind.Faxes;
            }
            else if (kind == "Posts")
            {
                return SearchItemKind.Posts;
            }
            else
            {
                // The default branch is also the only way to get RssFeeds, so the "Rssfeeds" text
                // written by the reverse overload lands here and still round-trips.
                return SearchItemKind.RssFeeds;
            }
        }

        /// <summary>
        /// Writes a SearchItemKind as text using the same spellings the string overload reads, so
        /// Email goes to "Email" and back to Email.
        /// </summary>
        internal static string ParseSearchItemKind(SearchItemKind kind)
        {
            if (kind == SearchItemKind.Email)
            {
                return "Email";
            }
            else if (kind == SearchItemKind.Meetings)
            {
                return "Meetings";
            }
            else if (kind == SearchItemKind.Tasks)
            {
                return "Tasks";
            }
            else if (kind == SearchItemKind.Notes)
            {
                return "Notes";
            }
            else if (kind == SearchItemKind.Docs)
            {
                return "Docs";
            }
            else if (kind == SearchItemKind.Journals)
            {
                return "Journals";
            }
            else if (kind == SearchItemKind.Contacts)
            {
                return "Contacts";
            }
            else if (kind == SearchItemKind.IM)
            {
                return "Im";
            }
            else if (kind == SearchItemKind.VoiceMail)
            {
                return "Voicemail";
            }
            else if (kind == SearchItemKind.Faxes)
            {
                return "Faxes";
            }
            else if (kind == SearchItemKind.Posts)
            {
                return "Posts";
            }

            // Returned for RssFeeds and for any member not tested above; reading "Rssfeeds" back
            // through the string overload reaches its else branch and gives RssFeeds again.
            return "Rssfeeds";
        }

        /// <summary>
        /// Reads a containment mode from text; the five spellings map one-to-one onto members, and
        /// anything else, including "None" itself, yields ContainmentMode.None.
        /// </summary>
        internal static ContainmentMode ParseContainmentMode(string mode)
        {
            if (mode == "ExactPhrase")
            {
                return ContainmentMode.ExactPhrase;
            }
            else if (mode == "FullString")
            {
                return ContainmentMode.FullString;
            }
            else if (mode == "Prefixed")
            {
                return ContainmentMode.Prefixed;
            }
            else if (mode == "PrefixOnWords")
            {
                return ContainmentMode.PrefixOnWords;
            }
            else if (mode == "Substring")
            {
                return ContainmentMode.Substring;
            }
            else
            {
                // Null or unknown text lands here as well, so callers cannot tell an absent value
                // from an explicit "None".
                return ContainmentMode.None;
            }
        }

        /// <summary>
        /// Writes a ContainmentMode with the spellings the string overload accepts;
        /// ContainmentMode.None and any unlisted value both become "None", which reads back as
        /// None.
        /// </summary>
        internal static string ParseContainmentMode(ContainmentMode mode)
        {
            if (mode == ContainmentMode.ExactPhrase)
            {
                return "ExactPhrase";
            }
            else if (mode == ContainmentMode.FullString)
            {
                return "FullString";
            }
            else if (mode == ContainmentMode.Prefixed)
            {
                return "Prefixed";
            }
            else if (mode == ContainmentMode.PrefixOnWords)
            {
                return "PrefixOnWords";
            }
            else if (mode == ContainmentMode.Substring)
            {
                return "Substring";
            }
            else
            {
                return "None";
            }
        }

        /// <summary>
        /// Reads a priority given as signed-number text: "-1" is Low, "0" is Normal and "1" is
        /// High. The match is on the exact text, so "+1", " 1" or "01" are not recognised; for
        /// example "2" gives Priority.None.
        /// </summary>
        internal static Priority ParsePriority(string priority)
        {
            if (priority == "-1")
            {
                return Priority.Low;
            }
            else if (priority == "1")
            {
                return Priority.High;
            }
            else if (priority == "0")
            {
                return Priority.Normal;
            }

            // Any text other than the three numbers gives Priority.None, the only way this method
            // returns None.
            return Priority.None;
        }

        /// <summary>
        /// Writes a priority as number text. Only Low and High have their own branches, so Normal,
        /// None and any other value all become "0".
        /// </summary>
        internal static string ParsePriority(Priority priority)
        {
            if (priority == Priority.Low)
            {
                return "-1";
            }
            else if (priority == Priority.High)
            {
                return "1";
            }
            else
            {
                // Because None is written as "0", reading it back through the string overload
                // gives Normal, not None; a None priority does not survive the round trip.
                return "0";
            }
        }

        /// <summary>
        /// Reads a keyboard shortcut from number text, where "1" to "11" stand for Ctrl+F2 to
        /// Ctrl+F12; each number is one less than the function key, so "5" gives CtrlF6 and "11"
        /// gives CtrlF12.
        /// </summary>
        internal static KeyboardShortcut ParseKeyboardShortcut(string shortcut)
        {
            if (shortcut == "1")
            {
                return KeyboardShortcut.CtrlF2;
            }
            else if (shortcut == "2")
            {
                return KeyboardShortcut.CtrlF3;
            }
            else if (shortcut == "3")
            {
                return KeyboardShortcut.CtrlF4;
            }
            else if (shortcut == "4")
            {
                return KeyboardShortcut.CtrlF5;
            }
            else if (shortcut == "5")
            {
                return KeyboardShortcut.CtrlF6;
            }
            else if (shortcut == "6")
            {
                return KeyboardShortcut.CtrlF7;
            }
            else if (shortcut == "7")
            {
                return KeyboardShortcut.CtrlF8;
            }
            else if (shortcut == "8")
            {
                return KeyboardShortcut.CtrlF9;
            }
            else if (shortcut == "9")
            {
                return KeyboardShortcut.CtrlF10;
            }
            else if (shortcut == "10")
            {
                return KeyboardShortcut.CtrlF11;
            }
            else if (shortcut == "11")
            {
                return KeyboardShortcut.CtrlF12;
            }

            // Text such as "0", "12", an empty string or null matches no branch and gives
            // KeyboardShortcut.None.
            return KeyboardShortcut.None;
        }

        /// <summary>
        /// Writes a shortcut as the number text the string overload reads, using the same offset of
        /// one: CtrlF10 becomes "9", which reads back as CtrlF10.
        /// </summary>
        internal static string ParseKeyboardShortcut(KeyboardShortcut shortcut)
        {
            if (shortcut == KeyboardShortcut.CtrlF2)
            {
                return "1";
            }
            else if (shortcut == KeyboardShortcut.CtrlF3)
            {
                return "2";
            }
            else if (shortcut == KeyboardShortcut.CtrlF4)
            {
                return "3";
            }
            else if (shortcut == KeyboardShortcut.CtrlF5)
            {
                return "4";
            }
            else if (shortcut == KeyboardShortcut.CtrlF6)
            {
                return "5";
            }
            else if (shortcut == KeyboardShortcut.CtrlF7)
            {
                return "6";
            }
            else if (shortcut == KeyboardShortcut.CtrlF8)
            {
                return "7";
            }
            else if (shortcut == KeyboardShortcut.CtrlF9)
            {
                return "8";
            }
            else if (shortcut == KeyboardShortcut.CtrlF10)
            {
                return "9";
            }
            else if (shortcut == KeyboardShortcut.CtrlF11)
            {
                return "10";
            }
            else if (shortcut == KeyboardShortcut.CtrlF12)
            {
                return "11";
            }

            // KeyboardShortcut.None and any unlisted value are written as "0", which the string
            // overload maps back to None, so None round-trips.
            return "0";
        }

        /// <summary>
        /// Reads a delete type from its exact member-name spelling; the three known names map to
        /// their members and anything else gives DeleteType.None.
        /// </summary>
        internal static DeleteType ParseDeleteType(string type)
        {
            if (type == "SoftDelete")
            {
                return DeleteType.SoftDelete;
            }
            else if (type == "MoveToDeletedItems")
            {
                return DeleteType.MoveToDeletedItems;
            }
            else if (type == "HardDelete")
            {
                return DeleteType.HardDelete;
            }

            return DeleteType.None;
        }

        /// <summary>
        /// Writes a DeleteType with the same three spellings; None and unlisted values give "None",
        /// which the string overload also turns into DeleteType.None.
        /// </summary>
        internal static string ParseDeleteType(DeleteType type)
        {
            if (type == DeleteType.SoftDelete)
            {
                return "SoftDelete";
            }
            else if (type == DeleteType.MoveToDeletedItems)
            {
                return "MoveToDeletedItems";
            }
            else if (type == DeleteType.HardDelete)
            {
                return "HardDelete";
            }

            return "None";
        }

        /// <summary>
        /// Reads a retention action by exact name, for example "MoveToArchive" gives MoveToArchive;
        /// a null or unknown name gives RetentionAction.None.
        /// </summary>
        internal static RetentionAction ParseRetentionAction(string action)
        {
            if (action == "MoveToDeletedItems")
            {
                return RetentionAction.MoveToDeletedItems;
            }
            else if (action == "MoveToFolder")
            {
                return RetentionAction.MoveToFolder;
            }
            else if (action == "DeleteAndAllowRecovery")
            {
                return RetentionAction.DeleteAndAllowRecovery;
            }
            else if (action == "PermanentlyDelete")
            {
                return RetentionAction.PermanentlyDelete;
            }
            else if (action == "MarkAsPastRetentionLimit")
            {
                return RetentionAction.MarkAsPastRetentionLimit;
            }
            else if (action == "MoveToArchive")
            {
                return RetentionAction.MoveToArchive;
            }

            // "None" text is not tested on its own; it simply falls through to this default along
            // with every other unmatched string.
            return RetentionAction.None;
        }

        /// <summary>
        /// Writes a RetentionAction with the spellings the string overload reads, so all six named
        /// actions and None round-trip to themselves.
        /// </summary>
        internal static string ParseRetentionAction(RetentionAction action)
        {
            if (action == RetentionAction.MoveToDeletedItems)
            {
                return "MoveToDeletedItems";
            }
            else if (action == RetentionAction.MoveToFolder)
            {
                return "MoveToFolder";
            }
            else if (action == RetentionAction.DeleteAndAllowRecovery)
            {
                return "DeleteAndAllowRecovery";
            }
            else if (action == RetentionAction.PermanentlyDelete)
            {
                return "PermanentlyDelete";
            }
            else if (action == RetentionAction.MarkAsPastRetentionLimit)
            {
                return "MarkAsPastRetentionLimit";
            }
            else if (action == RetentionAction.MoveToArchive)
            {
                return "MoveToArchive";
            }

            return "None";
        }

        /// <summary>
        /// Writes a managed-folder type as text. Eighteen members have their own spelling; the
        /// remaining case, chiefly ElcFolderType.All, becomes "All".
        /// </summary>
        internal static string ParseElcFolderType(ElcFolderType type)
        {
            if (type == ElcFolderType.Calendar)
            {
                return "Calendar";
            }
            else if (type == ElcFolderType.Contacts)
            {
                return "Contacts";
            }
            else if (type == ElcFolderType.ConversationHistory)
            {
                return "ConversationHistory";
            }
            else if (type == ElcFolderType.DeletedItems)
            {
                return "DeletedItems";
            }
            else if (type == ElcFolderType.Drafts)
            {
                return "Drafts";
            }
            else if (type == ElcFolderType.Inbox)
            {
                return "Inbox";
            }
            else if (type == ElcFolderType.Journal)
            {
                return "Journal";
            }
            else if (type == ElcFolderType.JunkEmail)
            {
                return "JunkEmail";
            }
            else if (type == ElcFolderType.ManagedCustomFolder)
            {
                return "ManagedCustomFolder";
            }
            else if (type == ElcFolderType.NonIpmRoot)
            {
                return "NonIpmRoot";
            }
            else if (type == ElcFolderType.Notes)
            {
                return "Notes";
            }
            else if (type == ElcFolderType.Outbox)
            {
                return "Outbox";
            }
            else if (type == ElcFolderType.Personal)
            {
                return "Personal";
            }
            else if (type == ElcFolderType.RecoverableItems)
            {
                return "RecoverableItems";
            }
            else if (type == ElcFolderType.RssSubscriptions)
            {
                return "RssSubscriptions";
            }
            else if (type == ElcFolderType.SentItems)
            {
                return "SentItems";
            }
            else if (type == ElcFolderType.SyncIssues)
            {
                return "SyncIssues";
            }
            else if (type == ElcFolderType.Tasks)
            {
                return "Tasks";
            }

            // "All" is the default for any member not tested above, so an unlisted or out-of-range
            // value is also written as "All".
            return "All";
        }

        /// <summary>
        /// Reads a managed-folder type using the same eighteen spellings as the reverse overload;
        /// "All" and any other text become ElcFolderType.All, so the pair round-trips for every
        /// listed member.
        /// </summary>
        internal static ElcFolderType ParseElcFolderType(string type)
        {
            if (type == "Calendar")
            {
                return ElcFolderType.Calendar;
            }
            else if (type == "Contacts")
            {
                return ElcFolderType.Contacts;
            }
            else if (type == "ConversationHistory")
            {
                return ElcFolderType.ConversationHistory;
            }
            else if (type == "DeletedItems")
            {
                return ElcFolderType.DeletedItems;
            }
            else if (type == "Drafts")
            {
                return ElcFolderType.Drafts;
            }
            else if (type == "Inbox")
            {
                return ElcFolderType.Inbox;
            }
            else if (type == "Journal")
            {
                return ElcFolderType.Journal;
            }
            else if (type == "JunkEmail")
            {
                return ElcFolderType.JunkEmail;
            }
            else if (type == "ManagedCustomFolder")
            {
                return ElcFolderType.ManagedCustomFolder;
            }
            else if (type == "NonIpmRoot")
            {
                return ElcFolderType.NonIpmRoot;
            }
            else if (type == "Notes")
            {
                return ElcFolderType.Notes;
            }
            else if (type == "Outbox")
            {
                return ElcFolderType.Outbox;
            }
            else if (type == "Personal")
            {
                return ElcFolderType.Personal;
            }
            else if (type == "RecoverableItems")
            {
                return ElcFolderType.RecoverableItems;
            }
            else if (type == "RssSubscriptions")
            {
                return ElcFolderType.RssSubscriptions;
            }
            else if (type == "SentItems")
            {
                return ElcFolderType.SentItems;
            }
            else if (type == "SyncIssues")
            {
                return ElcFolderType.SyncIssues;
            }
            else if (type == "Tasks")
            {
                return ElcFolderType.Tasks;
            }

            return ElcFolderType.All;
        }

        /// <summary>
        /// Writes a mailbox type as text. The two distribution-list members use the short spellings
        /// "PrivateDL" and "PublicDL" rather than their member names.
        /// </summary>
        internal static string ParseMailboxType(MailboxType type)
        {
            if (type == MailboxType.Contact)
            {
                return "Contact";
            }
            else if (type == MailboxType.Mailbox)
            {
                return "Mailbox";
            }
            else if (type == MailboxType.PrivateDistributionList)
            {
                return "PrivateDL";
            }
            else if (type == MailboxType.PublicDistributionList)
            {
                return "PublicDL";
            }
            else if (type == MailboxType.PublicFolder)
            {
                return "PublicFolder";
            }
            else if (type == MailboxType.OneOff)
            {
                return "OneOff";
            }

            // MailboxType.None and any unlisted value become "Unknown", but the string overload
            // has no "Unknown" branch and turns it into MailboxType.None, so None still
            // round-trips.
            return "Unknown";
        }

        /// <summary>
        /// Reads a mailbox type from text; "PrivateDL" and "PublicDL" must be given in that short
        /// form, and the long member names such as "PrivateDistributionList" are not recognised.
        /// </summary>
        internal static MailboxType ParseMailboxType(string type)
        {
            if (type == "Contact")
            {
                return MailboxType.Contact;
            }
            else if (type == "Mailbox")
            {
                return MailboxType.Mailbox;
            }
            else if (type == "PrivateDL")
            {
                return MailboxType.PrivateDistributionList;
            }
            else if (type == "PublicDL")
            {
                return MailboxType.PublicDistributionList;
            }
            else if (type == "PublicFolder")
            {
                return MailboxType.PublicFolder;
            }
            else if (type == "OneOff")
            {
                return MailboxType.OneOff;
            }

            // Unmatched text, including "Unknown" and null, gives MailboxType.None.
            return MailboxType.None;
        }

        /// <summary>
        /// Splits a 32-bit flag mask into a list, testing thirteen fixed bits one by one and adding
        /// the matching MessageFlag for each bit that is set. Bits outside those thirteen are
        /// ignored, and a mask of zero gives an empty list.
        /// </summary>
        internal static IList<MessageFlag> ParseMessageFlag(uint flags)
        {
            // A new list is made on every call, so the caller owns it and may change it freely.
            IList<MessageFlag> flagCollection = new List<MessageFlag>();

            // Each test masks out one bit and compares with that bit, so the result does not
            // depend on the other bits. The list follows this test order, not bit order: a mask of
            // 0x2011 gives HasAttachment, OriginInternet, Read.
            if ((flags & 0x00000040) == 0x00000040)
            {
                flagCollection.Add(MessageFlag.Associated);
            }

            if ((flags & 0x00000020) == 0x00000020)
            {
                flagCollection.Add(MessageFlag.FromMe);
            }

            if ((flags & 0x00000010) == 0x00000010)
            {
                flagCollection.Add(MessageFlag.HasAttachment);
            }

            if ((flags & 0x00000200) == 0x00000200)
            {
                flagCollection.Add(MessageFlag.NonReadReportPending);
            }

            if ((flags & 0x00002000) == 0x00002000)
            {
                flagCollection.Add(MessageFlag.OriginInternet);
            }

            if ((flags & 0x00008000) == 0x00008000)
            {
                flagCollection.Add(MessageFlag.OriginMiscExternal);
            }

            if ((flags & 0x00001000) == 0x00001000)
            {
                flagCollection.Add(MessageFlag.OriginX400);
            }

            // Read is tested eighth although it is the lowest bit, so a mask of 0x41 lists
            // Associated before Read.
            if ((flags & 0x00000001) == 0x00000001)
            {
                flagCollection.Add(MessageFlag.Read);
            }

            if ((flags & 0x00000080) == 0x00000080)
            {
                flagCollection.Add(MessageFlag.Resend);
            }

            if ((flags & 0x00000100) == 0x00000100)
            {
                flagCollection.Add(MessageFlag.ReadReportPending);
            }

            if ((flags & 0x00000004) == 0x00000004)
            {
                flagCollection.Add(MessageFlag.Submit);
            }

            if ((flags & 0x00000002) == 0x00000002)
            {
                flagCollection.Add(MessageFlag.Unmodified);
            }

            if ((flags & 0x00000008) == 0x00000008)
            {
                flagCollection.Add(MessageFlag.Unsent);
            }

            // Every flag appears at most once, because each bit is tested exactly once.
            return flagCollection;
        }

        /// <summary>
        /// Packs a list of message flags back into a 32-bit mask using the same bit for each flag
        /// as the uint overload. An empty list gives 0; a null list throws when its Count is read.
        /// </summary>
        internal static uint ParseMessageFlag(IList<MessageFlag> flags)
        {
            // The mask starts at zero and each matching flag adds its bit value.
            uint flagsHex = 0x00000000;

            // The list is walked by index, so it must not change size while this runs.
            for (int i = 0; i < flags.Count; i++)
            {
                MessageFlag flag = flags[i];

                // Each flag adds a single bit value, so for a list with no repeats the sum is the
                // same as OR-ing the bits: Read and HasAttachment give 0x01 + 0x10 = 0x11.
                if (flag == MessageFlag.Associated)
                {
                    flagsHex += 0x00000040;
                }
                else if (flag == MessageFlag.FromMe)
                {
                    flagsHex += 0x00000020;
                }
                else if (flag == MessageFlag.HasAttachment)
                {
                    flagsHex += 0x00000010;
                }
                else if (flag == MessageFlag.NonReadReportPending)
                {
                    flagsHex += 0x00000200;
                }
                else if (flag == MessageFlag.OriginInternet)
                {
                    flagsHex += 0x00002000;
                }
                else if (flag == MessageFlag.OriginMiscExternal)
                {
                    flagsHex += 0x00008000;
                }
                else if (flag == MessageFlag.OriginX400)
                {
                    flagsHex += 0x00001000;
                }
                else if (flag == MessageFlag.Read)
                {
                    flagsHex += 0x00000001;
                }
                else if (flag == MessageFlag.Resend)
                {
                    flagsHex += 0x00000080;
                }
                else if (flag == MessageFlag.ReadReportPending)
                {
                    flagsHex += 0x00000100;
                }
                else if (flag == MessageFlag.Submit)
                {
                    flagsHex += 0x00000004;
                }
                else if (flag == MessageFlag.Unmodified)
                {
                    flagsHex += 0x00000002;
                }
                else if (flag == MessageFlag.Unsent)
                {
                    flagsHex += 0x00000008;
                }
            }

            // Feeding this result to the uint overload gives back the same flags as the input
            // list, though in that overload's fixed order.
            return flagsHex;
        }

        /// <summary>
        /// Writes a disable reason as text; the three named reasons keep their member names and
        /// every other value becomes "NoReason".
        /// </summary>
        internal static string ParseDisableReason(DisableReason reason)
        {
            if (reason == DisableReason.MobileClientPerformance)
            {
                return "MobileClientPerformance";
            }
            else if (reason == DisableReason.OutlookClientPerformance)
            {
                return "OutlookClientPerformance";
            }
            else if (reason == DisableReason.OWAClientPerformance)
            {
                return "OWAClientPerformance";
            }

            // DisableReason.None is among the values written as "NoReason"; the string overload
            // has no "NoReason" branch and maps it to None, so None round-trips.
            return "NoReason";
        }

        /// <summary>
        /// Reads a disable reason from text; the three known names map to their members and any
        /// other text, including "NoReason" and null, gives DisableReason.None.
        /// </summary>
        internal static DisableReason ParseDisableReason(string reason)
        {
            if (reason == "MobileClientPerformance")
            {
                return DisableReason.MobileClientPerformance;
            }
            else if (reason == "OutlookClientPerformance")
            {
                return DisableReason.OutlookClientPerformance;
            }
            else if (reason == "OWAClientPerformance")
            {
                return DisableReason.OWAClientPerformance;
            }

            return DisableReason.None;
        }

        /// <summary>
        /// Writes a contact shape type as text; the member named Id is spelled "IdOnly", while
        /// Default and AllProperties keep their names.
        /// </summary>
        internal static string ParseContactDataShapeType(ContactDataShapeType type)
        {
            if (type == ContactDataShapeType.Id)
            {
                return "IdOnly";
            }
            else if (type == ContactDataShapeType.Default)
            {
                return "Default";
            }
            else if (type == ContactDataShapeType.AllProperties)
            {
                return "AllProperties";
            }

            // ContactDataShapeType.None and unlisted values give "None"; the string overload turns
            // that back into None.
            return "None";
        }

        /// <summary>
        /// Reads a contact shape type; "IdOnly" is the spelling for the Id member, and text such as
        /// "Id" is not recognised and gives None.
        /// </summary>
        internal static ContactDataShapeType ParseContactDataShapeType(string type)
        {
            if (type == "IdOnly")
            {
                return ContactDataShapeType.Id;
            }
            else if (type == "Default")
            {
                return ContactDataShapeType.Default;
            }
            else if (type == "AllProperties")
            {
                return ContactDataShapeType.AllProperties;
            }

            return ContactDataShapeType.None;
        }

        /// <summary>
        /// Writes a ShapeType as text; Id becomes "IdOnly", Default keeps its name and everything
        /// else becomes "AllProperties".
        /// </summary>
        internal static string ParseShapeType(ShapeType type)
        {
            if (type == ShapeType.Id)
            {
                return "IdOnly";
            }
            else if (type == ShapeType.Default)
            {
                return "Default";
            }

            // AllProperties has no branch of its own; it and any unlisted value are written
            // through this default.
            return "AllProperties";
        }

        /// <summary>
        /// Reads a ShapeType; unlike the contact shape parser there is no None result, and
        /// unmatched or null text gives AllProperties.
        /// </summary>
        internal static ShapeType ParseShapeType(string type)
        {
            if (type == "IdOnly")
            {
                return ShapeType.Id;
            }
            else if (type == "Default")
            {
                return ShapeType.Default;
            }

            // So an empty or misspelled value asks for the widest shape, AllProperties, rather
            // than failing.
            return ShapeType.AllProperties;
        }

        /// <summary>
        /// Reads a sort direction; only the exact text "Ascending" gives Ascending, and any other
        /// text, null included, gives Descending.
        /// </summary>
        internal static SortDirection ParseSortDirection(string direction)
        {
            if (direction == "Ascending")
            {
                return SortDirection.Ascending;
            }

            return SortDirection.Descending;
        }

        /// <summary>
        /// Writes a sort direction; anything other than Ascending, including values outside the
        /// enum, is written as "Descending".
        /// </summary>
        internal static string ParseSortDirection(SortDirection direction)
        {
            if (direction == SortDirection.Ascending)
            {
                return "Ascending";
            }

            return "Descending";
        }

        /// <summary>
        /// Unlike its neighbours this pair is public. Reads a response class: "Success" and
        /// "Warning" match exactly, and every other string, null or misspelled, is treated as
        /// Error.
        /// </summary>
        public static ResponseClass ParseResponseClass(string response)
        {
            if (response == "Success")
            {
                return ResponseClass.Success;
            }
            else if (response == "Warning")
            {
                return ResponseClass.Warning;
            }

            // Treating any unmatched text as Error means a response class this code does not know
            // is never mistaken for success.
            return ResponseClass.Error;
        }

        /// <summary>
        /// Writes a response class as text; Success and Warning have their own branches and every
        /// other value becomes "Error", which reads back as Error.
        /// </summary>
        public static string ParseResponseClass(ResponseClass response)
        {
            if (response == ResponseClass.Success)
            {
                return "Success";
            }
            else if (response == ResponseClass.Warning)
            {
                return "Warning";
            }

            return "Error";
        }

        /// <summary>
        /// Writes a rule validation error code as text by testing twenty-three members in turn;
        /// each keeps its member name as its spelling.
        /// </summary>
        internal static string ParseRuleValidationErrorCode(RuleValidationErrorCode code)
        {
            if (code == RuleValidationErrorCode.ADOperationFailure)
            {
                return "ADOperationFailure";
            }
            else if (code == RuleValidationErrorCode.ConnectedAccountNotFound)
            {
                return "ConnectedAccountNotFound";
            }
            else if (code == RuleValidationErrorCode.CreateWithRuleId)
            {
                return "CreateWithRuleId";
            }
            else if (code == RuleValidationErrorCode.EmptyValueFound)
            {
                return "EmptyValueFound";
            }
            else if (code == RuleValidationErrorCode.DuplicatedPriority)
            {
                return "DuplicatedPriority";
            }
            else if (code == RuleValidationErrorCode.DuplicatedOperationOnTheSameRule)
            {
                return "DuplicatedOperationOnTheSameRule";
            }
            else if (code == RuleValidationErrorCode.FolderDoesNotExist)
            {
                return "FolderDoesNotExist";
            }
            else if (code == RuleValidationErrorCode.InvalidAddress)
            {
                return "InvalidAddress";
            }
            else if (code == RuleValidationErrorCode.InvalidDateRange)
            {
                return "InvalidDateRange";
            }
            else if (code == RuleValidationErrorCode.InvalidFolderId)
            {
                return "InvalidFolderId";
            }
            else if (code == RuleValidationErrorCode.InvalidSizeRange)
            {
                return "InvalidSizeRange";
            }
            else if (code == RuleValidationErrorCode.InvalidValue)
            {
                return "InvalidValue";
            }
            else if (code == RuleValidationErrorCode.MessageClassificationNotFound)
            {
                return "MessageClassificationNotFound";
            }
            else if (code == RuleValidationErrorCode.MissingAction)
            {
                return "MissingAction";
            }
            else if (code == RuleValidationErrorCode.MissingParameter)
            {
                return "MissingParameter";
            }
            else if (code == RuleValidationErrorCode.MissingRangeValue)
            {
                return "MissingRangeValue";
            }
            else if (code == RuleValidationErrorCode.NotSettable)
            {
                return "NotSettable";
            }
            else if (code == RuleValidationErrorCode.RecipientDoesNotExist)
            {
                return "RecipientDoesNotExist";
            }
            else if (code == RuleValidationErrorCode.RuleNotFound)
            {
                return "RuleNotFound";
            }
            else if (code == RuleValidationErrorCode.SizeLessThanZero)
            {
                return "SizeLessThanZero";
            }
            else if (code == RuleValidationErrorCode.StringValueTooBig)
            {
                return "StringValueTooBig";
            }
            else if (code == RuleValidationErrorCode.UnsupportedAddress)
            {
                return "UnsupportedAddress";
            }
            else if (code == RuleValidationErrorCode.UnexpectedError)
            {
                return "UnexpectedError";
            }

            // UnsupportedRule has no branch of its own and is written through this default, along
            // with any value not listed above.
            return "UnsupportedRule";
        }

        /// <summary>
        /// Reads a rule validation error code using the same twenty-three spellings as the reverse
        /// overload, so each listed code round-trips to itself.
        /// </summary>
        internal static RuleValidationErrorCode ParseRuleValidationErrorCode(string code)
        {
            if (code == "ADOperationFailure")
            {
                return RuleValidationErrorCode.ADOperationFailure;
            }
            else if (code == "ConnectedAccountNotFound")
            {
                return RuleValidationErrorCode.ConnectedAccountNotFound;
            }
            else if (code == "CreateWithRuleId")
            {
                return RuleValidationErrorCode.CreateWithRuleId;
            }
            else if (code == "EmptyValueFound")
            {
                return RuleValidationErrorCode.EmptyValueFound;
            }
            else if (code == "DuplicatedPriority")
            {
                return RuleValidationErrorCode.DuplicatedPriority;
            }
            else if (code == "DuplicatedOperationOnTheSameRule")
            {
                return RuleValidationErrorCode.DuplicatedOperationOnTheSameRule;
            }
            else if (code == "FolderDoesNotExist")
            {
                return RuleValidationErrorCode.FolderDoesNotExist;
            }
            else if (code == "InvalidAddress")
            {
                return RuleValidationErrorCode.InvalidAddress;
            }
            else if (code == "InvalidDateRange")
            {
                return RuleValidationErrorCode.InvalidDateRange;
            }
            else if (code == "InvalidFolderId")
            {
                return RuleValidationErrorCode.InvalidFolderId;
            }
            else if (code == "InvalidSizeRange")
            {
                return RuleValidationErrorCode.InvalidSizeRange;
            }
            else if (code == "InvalidValue")
            {
                return RuleValidationErrorCode.InvalidValue;
            }
            else if (code == "MessageClassificationNotFound")
            {
                return RuleValidationErrorCode.MessageClassificationNotFound;
            }
            else if (code == "MissingAction")
            {
                return RuleValidationErrorCode.MissingAction;
            }
            else if (code == "MissingParameter")
            {
                return RuleValidationErrorCode.MissingParameter;
            }
            else if (code == "MissingRangeValue")
            {
                return RuleValidationErrorCode.MissingRangeValue;
            }
            else if (code == "NotSettable")
            {
                return RuleValidationErrorCode.NotSettable;
            }
            else if (code == "RecipientDoesNotExist")
            {
                return RuleValidationErrorCode.RecipientDoesNotExist;
            }
            else if (code == "RuleNotFound")
            {
                return RuleValidationErrorCode.RuleNotFound;
            }
            else if (code == "SizeLessThanZero")
            {
                return RuleValidationErrorCode.SizeLessThanZero;
            }
            else if (code == "StringValueTooBig")
            {
                return RuleValidationErrorCode.StringValueTooBig;
            }
            else if (code == "UnsupportedAddress")
            {
                return RuleValidationErrorCode.UnsupportedAddress;
            }
            else if (code == "UnexpectedError")
            {
                return RuleValidationErrorCode.UnexpectedError;
            }

            // Any other text, including "UnsupportedRule", an empty string or null, gives
            // UnsupportedRule, so an unknown code is still returned as a valid member.
            return RuleValidationErrorCode.UnsupportedRule;
        }
    }
}
