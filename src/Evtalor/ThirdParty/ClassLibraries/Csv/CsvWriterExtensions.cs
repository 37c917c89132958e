/*
 * Registers the export CSV columns on a writer in a fixed order, each with an internal field name
 * and a header, and some typed as bool, long or int. Two flags choose which groups appear. Mailbox
 * and delegate columns are skipped for public-folder exports, and the public folder source column
 * appears only for them. includeAllFields brings in every conditional group plus a set of raw
 * identifier columns at the end. The writer is returned so the call can be chained.
 */
using Independentsoft.Exchange;
using Evtalor.ThirdParty.ClassLibraries.Csv;

namespace Evtalor.ThirdParty.ClassLibraries.Csv
{
    static internal class CsvWriterExtensions
    {
        static internal CsvWriter AddExportFields(this CsvWriter writer, bool exportingPublicFolders, bool includeAllFields)
        {
            // Example: with exportingPublicFolders true and includeAllFields false this block is
            // skipped, so the file starts at the Folder Display Name column.
            if (includeAllFields || !exportingPublicFolders)
            {
                writer.AddField("MailboxDisplayName", "Mailbox");
                writer.AddField("MailboxDistinguishedName", "Mailbox Distinguished Name");
                writer.AddField("MailboxPrimarySMTPAddress", "Mailbox Primary SMTP Address");
                writer.AddField("MailboxAddress", "Mailbox Address");
                writer.AddField("HomeServer", "Mailbox Home Server");
            }

            // Add the folder information

            writer.AddField("FolderDisplayName", "Folder Display Name");
            writer.AddField("FolderId", "Folder Id");
            writer.AddField("FolderClass", "Folder Class");

            // This uses the same condition as the mailbox block and is placed here so the default
            // folder type column sits between Folder Class and Folder Path.
            if (includeAllFields || !exportingPublicFolders)
            {
                writer.AddField("FolderDefaultType", "Default Folder Type");
            }

            writer.AddField("FolderPath", "Folder Path");

            // This is the inverse condition, so only a mailbox export without includeAllFields
            // omits this column. With includeAllFields, both the mailbox and public-folder columns
            // are present.
            if (includeAllFields || exportingPublicFolders)
            {
                writer.AddField("PublicFolderSource", "Public Folder Source");
            }

            // Add the member information

            writer.AddField("MemberDisplayName", "Member Display Name");
            // These names must match the ones UserIdExtensions.Write passes to SetFieldValue.
            // Depending on the kind of user, it fills MemberDisplayName, MemberPrimarySMTPAddress,
            // MemberSID and ExternalIdentifier.
            writer.AddField("MemberPrimarySMTPAddress", "Member Primary SMTP Address");
            writer.AddField("MemberSID", "Member Security Identifier");
            writer.AddField("ExternalIdentifier", "External User Identifier");

            // Add the permission information

            writer.AddField("PermissionCanCreateItems", "Can Create Items", typeof(bool));
            writer.AddField("PermissionReadItems", "Read Items");
            writer.AddField("PermissionEditItems", "Edit Items");
            writer.AddField("PermissionDeleteItems", "Delete Items");
            writer.AddField("PermissionCanCreateSubFolders", "Can Create Sub-Folders", typeof(bool));
            writer.AddField("PermissionIsFolderContact", "Is Folder Contact", typeof(bool));
            writer.AddField("PermissionIsFolderOwner", "Is Folder Owner", typeof(bool));
            writer.AddField("PermissionIsFolderVisible", "Is Folder Visible", typeof(bool));
            writer.AddField("PermissionLevel", "Level");

            // Delegate columns follow the mailbox condition, so a public-folder export without
            // includeAllFields has none of them.
            if (includeAllFields || !exportingPublicFolders)
            {
                writer.AddField("DelegateCalendarFolderPermissionLevel", "Calendar Folder Permissions");
                writer.AddField("DelegateContactsFolderPermissionLevel", "Contacts Folder Permissions");
                writer.AddField("DelegateInboxFolderPermissionLevel", "Inbox Folder Permission");
                writer.AddField("DelegateJournalFolderPermissionLevel", "Journal Folder Permissions");
                writer.AddField("DelegateNotesFolderPermissionLevel", "Notes Folder Permissions");
                writer.AddField("DelegateTasksFolderPermissionLevel", "Tasks Folder Permissions");
                writer.AddField("DelegateViewPrivateItems", "View Private Items", typeof(bool));
                writer.AddField("DelegateReceiveCopiesOfMeetingMessages", "Receive Meeting Messages", typeof(bool));
                writer.AddField("DelegateDeliverMeetingRequests", "Deliver Meeting Requests");
            }

            // Raw identifier columns are added last so they trail every other column. They appear
            // only when includeAllFields is set, whatever the export kind.
            if (includeAllFields)
            {
                writer.AddField("FolderEntryId", "Folder Entry ID");
                writer.AddField("MemberName", "Member Name");
                writer.AddField("MemberId", "Member ID", typeof(long));
                writer.AddField("MemberEntryId", "Member Entry ID");
                writer.AddField("MemberAddress", "Member Address");
                writer.AddField("Rights", "Rights", typeof(int));
            }

            return writer;
        }
    }
}
