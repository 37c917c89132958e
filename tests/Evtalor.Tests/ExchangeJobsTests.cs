/*
 * Tests the Exchange Web Services jobs against a local EWS server that the constructor fills with
 * three mailboxes and a "Sales" public folder. xUnit builds a new class instance for each test, so
 * every test starts from that state and Dispose shuts the server down afterwards. Settings() turns
 * off every discovery route except the fixed URL, so server lookup can only resolve to
 * `_exchange.Url`. Mailbox jobs wrap a user found through the shared directory fixture in an
 * EWSMailbox, and public folder jobs go through PublicFolderAccess keyed by SMTP address. The
 * permission helpers read a folder's full entry list, read or change only the Default entry, and
 * send the whole list back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Evtalor.ExchangeWebServices;
using Evtalor.ExchangeWebServices.Delegates;
using Evtalor.ExchangeWebServices.Enumerations;
using Evtalor.ExchangeWebServices.Exceptions;
using Evtalor.ExchangeWebServices.Folders;
using Evtalor.ExchangeWebServices.OutOfOffice;
using Evtalor.RuntimeSupport.ActiveDirectory;
using Evtalor.Stubs.Exchange;
using Independentsoft.Exchange;
using LumenWorks.Framework.IO.Csv;
using Xunit;

namespace Evtalor.Tests
{
    // Part 016's jobs against the EWS stand-in (stubs/Exchange), reached only through the
    // on-premises fixed EWS URL setting. Mailbox jobs load the user from the directory stand-in
    // (DirectoryServerFixture, ActiveDirectoryTests.cs; users from stubs/ActiveDirectory/directory.ldif).
    public class ExchangeJobsTests : IClassFixture<DirectoryServerFixture>, IDisposable
    {
        private const string Alice = "alice.archer@evtalor.test";
        private const string Bob = "bob.baker@evtalor.test";
        private const string Carol = "carol.cole@evtalor.test";

        /// <summary>
        /// One server per test instance; its Url is the only address the settings let discovery
        /// use.
        /// </summary>
        private readonly EwsServer _exchange = new EwsServer();
        /// <summary>
        /// Shared by every test in the class through IClassFixture; only its Search is used, to
        /// resolve directory users.
        /// </summary>
        private readonly DirectoryServerFixture _directory;

        /// <summary>
        /// Mailboxes and the public folder are registered before any test body runs, so every
        /// lookup by these addresses finds them.
        /// </summary>
        public ExchangeJobsTests(DirectoryServerFixture directory)
        {
            _directory = directory;
            _exchange.AddMailbox(Alice);
            _exchange.AddMailbox(Bob);
            _exchange.AddMailbox(Carol);
            _exchange.AddPublicFolder("Sales");
        }

        /// <summary>
        /// xUnit calls this after each test, so no server outlives the test that created it.
        /// </summary>
        public void Dispose() => _exchange.Dispose();

        [Fact]
        public void Finds_the_EWS_server_of_a_mailbox_from_the_settings()
        {
            // SCP, redirect, autodiscover, root-domain and SRV lookups are all off, so the fixed
            // URL is the only source and exactly one on-premises server is expected.
            EWSServerCollection servers = EWSUtilities.GetExchangeWebServicesServers(Alice, Settings());

            EWSServer server = Assert.Single(servers);
            Assert.Equal(_exchange.Url, server.ResolvedUrl);
            Assert.Equal(EWSSettingsType.OnPremises, server.SourceType);
        }

        [Fact]
        public void Reads_and_applies_delegates_with_their_folder_permission_levels()
        {
            // The user is looked up by user principal name, which is not the same string as the
            // SMTP constants used for the mailboxes.
            var alice = new EWSMailbox(DirectoryUser("aarcher@evtalor.test"), Environment());
            var settings = new DelegateSettings();
            settings.Delegates.Add(new DelegateUser(new UserId(Bob)) { CalendarFolderPermissionLevel = DelegateFolderPermissionLevel.Editor, InboxFolderPermissionLevel = DelegateFolderPermissionLevel.Author, ReceiveCopiesOfMeetingMessages = true });
            settings.Delegates.Add(new DelegateUser(new UserId(Carol)) { TasksFolderPermissionLevel = DelegateFolderPermissionLevel.Author });
            // Append adds without removing anything; the mailbox starts with no delegates, so both
            // entries count as adds.
            ApplyDelegatesResult added = alice.ApplyDelegates(settings, DelegatesUpdateMode.Append);
            Assert.Equal(EWSCallResult.Success, added.Result);
            Assert.Equal(2, added.Changes.AddCount);

            // Overwrite: Bob is updated (calendar Editor -> Author), Carol is removed.
            settings.Delegates.RemoveAt(1);
            settings.Delegates[0].CalendarFolderPermissionLevel = DelegateFolderPermissionLevel.Author;
            // Overwrite makes the server list match the settings: Bob is on both sides with a
            // changed calendar level (one update), and Carol is only on the server (one delete).
            ApplyDelegatesResult changed = alice.ApplyDelegates(settings, DelegatesUpdateMode.Overwrite);
            Assert.Equal(EWSCallResult.Success, changed.Result);
            Assert.Equal(1, changed.Changes.UpdateCount);
            Assert.Equal(1, changed.Changes.DeleteCount);

            GetDelegatesResult now = alice.GetDelegates();
            Assert.Equal(EWSCallResult.Success, now.Result);
            DelegateUser bob = Assert.Single(now.Delegates);
            // Compared ignoring case, so a difference in the capitalisation of the returned
            // address does not fail the check.
            Assert.Equal(Bob, bob.UserId.PrimarySmtpAddress, StringComparer.OrdinalIgnoreCase);
            Assert.Equal(DelegateFolderPermissionLevel.Author, bob.CalendarFolderPermissionLevel);
            // The inbox level and the meeting-copy flag from the first call survive because the
            // same DelegateUser object is sent again with those values.
            Assert.Equal(DelegateFolderPermissionLevel.Author, bob.InboxFolderPermissionLevel);
            Assert.True(bob.ReceiveCopiesOfMeetingMessages);
        }

        [Fact]
        public void Applies_folder_permissions_to_a_mailbox_folder_and_a_public_folder()
        {
            // Bob was given Reviewer by its name (as Outlook gives it); the job sends his entry back with the rights read.
            EWSUtilities.GetExchangeWebServicesServers(Alice, Settings()).First().GetServiceAndMailbox(false, out Service service, out Mailbox mailbox);
            // This goes straight through the library's Service rather than the job classes, so
            // Bob's entry is stored by level name only.
            Folder given = service.GetFolder(new StandardFolderId(StandardFolder.Inbox, mailbox), new FolderShape(ShapeType.AllProperties));
            given.PermissionSet.Permissions.Add(new Permission { UserId = new UserId(Bob), Level = PermissionLevel.Reviewer });
            // The PermissionSet property is replaced as a whole, so the list must already hold
            // every entry that should stay.
            service.UpdateFolder(new List<FolderChange> { new FolderChange(given.FolderId, new Property(FolderPropertyPath.PermissionSet, given.PermissionSet)) });

            var alice = new EWSMailbox(DirectoryUser("aarcher@evtalor.test"), Environment());
            Folder inbox = alice.GetFolders().Folders.First(f => f.DisplayName == "Inbox");
            // SetDefaultLevel reads Bob's entry along with the rest and writes it back, so the
            // next line can check that it survived with Reviewer.
            Assert.Equal(EWSCallResult.Success, SetDefaultLevel(alice, inbox, DefaultFolder.Inbox, false, CalendarPermissionLevel.Reviewer).Result);
            Assert.Equal(CalendarPermissionLevel.Reviewer, DefaultLevelOf(alice, inbox));
            Assert.Equal(CalendarPermissionLevel.Reviewer, alice.GetFolderWithPermissions(inbox).GetExistingPermissions().FindByUserId(new UserId(Bob))?.Level);

            var publicFolders = new PublicFolderAccess(Alice, Settings());
            Folder sales = publicFolders.GetPublicFolders().Folders.First(f => f.DisplayName == "Sales");
            // Sales is not a standard mailbox folder, so it is passed as DefaultFolder.None with
            // the public-folder flag set.
            Assert.Equal(EWSCallResult.Success, SetDefaultLevel(publicFolders, sales, DefaultFolder.None, true, CalendarPermissionLevel.Author).Result);
            Assert.Equal(CalendarPermissionLevel.Author, DefaultLevelOf(publicFolders, sales));
        }

        [Fact]
        public void Sets_and_gets_out_of_office_with_an_html_reply()
        {
            EWSServer server = EWSUtilities.GetExchangeWebServicesServers(Alice, Settings()).First();
            // Gets the raw service and mailbox for the single resolved server, so out-of-office is
            // set and read by address.
            server.GetServiceAndMailbox(false, out Service service, out Mailbox mailbox);
            // Only the internal reply is set; the external audience is limited to known senders.
            var oof = new OutOfOfficeExtendedSettings
            {
                State = OutOfOfficeState.Enabled,
                ExternalAudience = ExternalAudience.Known,
                InternalReply = new OutOfOfficeHtmlReply(OutOfOfficeHtmlReplyType.Internal) { Message = "<html><body><p>Away until <b>Monday</b></p></body></html>" },
            };

            // The extended settings are converted with ToOutOfOffice to send them, and the reply
            // is converted back with ToExtendedSettings to compare.
            service.SetOutOfOfficeWithRetry(mailbox.EmailAddress, oof.ToOutOfOffice());
            OutOfOfficeExtendedSettings read = service.GetOutOfOfficeWithRetry(mailbox.EmailAddress).OutOfOffice.ToExtendedSettings();

            Assert.Equal(OutOfOfficeState.Enabled, read.State);
            Assert.Equal(ExternalAudience.Known, read.ExternalAudience);
            // Only the HTML fragment is checked, not the whole document that comes back.
            Assert.Contains("Away until <b>Monday</b>", read.InternalReply.Message);
        }

        [Fact]
        public void Exports_a_mailboxs_permissions_and_delegates_to_CSV_imports_them_back_and_rejects_a_row_missing_a_field()
        {
            var alice = new EWSMailbox(DirectoryUser("aarcher@evtalor.test"), Environment());
            Folder inbox = alice.GetFolders().Folders.First(f => f.DisplayName == "Inbox");
            // This Default level and Bob's calendar delegate are the state the export has to
            // capture.
            SetDefaultLevel(alice, inbox, DefaultFolder.Inbox, false, CalendarPermissionLevel.Reviewer);
            var delegates = new DelegateSettings();
            delegates.Delegates.Add(new DelegateUser(new UserId(Bob)) { CalendarFolderPermissionLevel = DelegateFolderPermissionLevel.Editor });
            alice.ApplyDelegates(delegates, DelegatesUpdateMode.Overwrite);
            // A new GUID gives each run its own file. The broken copy swaps only the extension,
            // e.g. esm-export-ab12.csv becomes esm-export-ab12.broken.csv.
            string csv = Path.Combine(Path.GetTempPath(), "esm-export-" + Guid.NewGuid().ToString("N") + ".csv");
            string broken = Path.ChangeExtension(csv, ".broken.csv");
            try
            {
                var export = new ExportManager(alice, "Alice", false);
                export.Initialise(alice, Environment(), null, false);
                Assert.True(export.ExportToCsv(csv, 0, false));

                // Both settings are cleared after the export, so the asserts that follow can only
                // pass if the import restores them.
                SetDefaultLevel(alice, inbox, DefaultFolder.Inbox, false, CalendarPermissionLevel.None);
                alice.ApplyDelegates(new DelegateSettings(), DelegatesUpdateMode.Overwrite);
                ImportManager import = Importer(csv);
                // Results are checked only after CompleteImport, which follows RunImport.
                Assert.True(import.RunImport(0, -1, -1, false));
                import.CompleteImport();
                Assert.All(import.Results, r => Assert.True(r.Success));
                Assert.Equal(CalendarPermissionLevel.Reviewer, DefaultLevelOf(alice, inbox));
                Assert.Equal(DelegateFolderPermissionLevel.Editor, Assert.Single(alice.GetDelegates().Delegates).CalendarFolderPermissionLevel);

                // The CSV header is "Can Create Items", but the error names the field as
                // PermissionCanCreateItems.
                File.WriteAllLines(broken, BlankField(csv, "Can Create Items"));
                var error = Assert.Throws<MissingCsvFieldException>(() => Importer(broken).RunImport(0, -1, -1, false));
                Assert.Contains("PermissionCanCreateItems", error.Message);
            }
            finally
            {
                // File.Delete does not throw for a missing file, so cleanup also works when the
                // broken copy was never written.
                File.Delete(csv);
                File.Delete(broken);
            }
        }

        [Fact]
        public void A_CSV_export_cancelled_while_reading_a_mailboxs_folders_reports_the_mailbox_as_cancelled()
        {
            var alice = new EWSMailbox(DirectoryUser("aarcher@evtalor.test"), Environment());
            string csv = Path.Combine(Path.GetTempPath(), "esm-export-" + Guid.NewGuid().ToString("N") + ".csv");
            try
            {
                var export = new ExportManager(alice, "Alice", false);
                export.Initialise(alice, Environment(), null, false);
                // The handler cancels at the first point the export asks, so it stops before any
                // folders of the mailbox are written.
                export.ShouldCancel += (sender, e) => e.Cancel = true;
                // A cancelled export returns false and still records one result for the mailbox,
                // marked Cancelled.
                Assert.False(export.ExportToCsv(csv, 0, false));
                Assert.Equal(EWSCallResult.Cancelled, Assert.Single(export.Results).Result);
            }
            finally
            {
                File.Delete(csv);
            }
        }

        [Fact]
        public void A_mailbox_the_server_does_not_know_finds_no_server_and_gives_the_no_servers_error()
        {
            const string nobody = "nobody@evtalor.test";
            // The fixed URL alone does not yield a server for an address the server does not know.
            Assert.False(EWSUtilities.GetExchangeWebServicesServers(nobody, Settings()).HasServers);

            // The no-server case comes back as a result code with the exception collected, not
            // thrown.
            GetFoldersResult result = new PublicFolderAccess(nobody, Settings()).GetPublicFolders();
            Assert.Equal(EWSCallResult.NoEWSServersFound, result.Result);
            Assert.IsType<NoEWSServersException>(Assert.Single(result.Exceptions));
        }

        // On-premises settings that reach the stand-in only through the fixed EWS URL setting.
        private OnPremisesSettings Settings()
        {
            // Each call builds a new settings object, so tests do not share or alter one instance.
            var settings = new OnPremisesSettings
            {
                FixedEwsUrl = _exchange.Url,
                NoScpLookup = true,
                NoHttpRedirect = true,
                NoHttpsAutoDiscoverDomain = true,
                NoHttpsRootDomain = true,
                NoSrvLookup = true,
            };
            settings.SetCredentials(new NetworkCredential("esmservice", "Passw0rd!", "EVTALOR"));
            return settings;
        }

        /// <summary>
        /// The environment carries only on-premises settings, so no Office 365 route is tried.
        /// </summary>
        private EWSEnvironment Environment() => new EWSEnvironment { OnPremisesSettings = Settings() };

        private ImportManager Importer(string file)
        {
            // Overwrite mode makes the imported rows replace the current permissions instead of
            // adding to them.
            var import = new ImportManager(file, PermissionsUpdateMode.Overwrite, false, false);
            // Public folders in the import are reached as the Alice mailbox, given by its address.
            var access = new PublicFolderAccessConfiguration { Option = PublicFolderAccessOption.SpecifiedEmailAddress, UserIdentifier = Alice };
            import.Initialise(Environment(), access, null, null);
            return import;
        }

        // Sets the level of the folder's Default entry, keeping its other entries (the change sends the whole set).
        private static SetFolderPermissionsResult SetDefaultLevel(IEWSObject owner, Folder folder, DefaultFolder type, bool isPublicFolder, CalendarPermissionLevel level)
        {
            // FindByUserId's result is used without a null check, so the folder must already have
            // a Default entry.
            IList<CalendarPermission> permissions = owner.GetFolderWithPermissions(folder).GetExistingPermissions();
            permissions.FindByUserId(new UserId(StandardUser.Default)).SetToLevel(level);
            return new FolderWithNewPermissions(folder, permissions, type, isPublicFolder).SetPermissions(new SetFolderPermissionsSettings(owner));
        }

        /// <summary>
        /// Returns null when the folder has no Default entry.
        /// </summary>
        private static CalendarPermissionLevel? DefaultLevelOf(IEWSObject owner, Folder folder)
            => owner.GetFolderWithPermissions(folder).GetExistingPermissions().FindByUserId(new UserId(StandardUser.Default))?.Level;

        // The CSV again, with the column under the given header emptied in every data row.
        private static List<string> BlankField(string file, string header)
        {
            // The header line is copied unchanged from the file; only data rows are rebuilt.
            var lines = new List<string> { File.ReadLines(file).First() };
            // The true argument treats the first record as headers, so GetFieldIndex can find a
            // column by name.
            using (var reader = new CsvReader(new StreamReader(file), true))
            {
                // The assert below expects -1 when no column has this header, which stops a wrong
                // header from giving a false pass.
                int blank = reader.GetFieldIndex(header);
                Assert.NotEqual(-1, blank);
                while (reader.ReadNextRecord())
                {
                    // Every field is quoted with inner quotes doubled, and the chosen column is
                    // left empty. For example, fields a, b"c, x with blank 2 give "a","b""c",
                    lines.Add(string.Join(",", Enumerable.Range(0, reader.FieldCount).Select(i => i == blank ? "" : "\"" + (reader[i] ?? "").Replace("\"", "\"\"") + "\"")));
                }
            }
            return lines;
        }

        /// <summary>
        /// Throwing here makes a missing directory user fail clearly, instead of passing null into
        /// EWSMailbox.
        /// </summary>
        private ADUser DirectoryUser(string userPrincipalName) => ADUser.GetUserFromName(userPrincipalName, _directory.Search) ?? throw new InvalidOperationException("No directory user " + userPrincipalName);
    }
}
