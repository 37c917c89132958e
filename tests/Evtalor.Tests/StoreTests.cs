/*
 * Tests the Store's persistence against a throwaway database file in a temporary folder made for
 * each test instance. StoreTests creates the file, opens a Store on it, writes the oldest schema
 * and upgrades it. Each test then saves, loads, deletes or imports records and checks the result
 * through the Store and, where the Store hides a column, through direct SQL on a second
 * connection. DeployedUserStoreTests borrows a StoreTests instance for its folder and its store
 * factory, and finds users in a directory fixture. It reaches non-public Store, runtime and model
 * members through the Internals reflection helper to write the records a deployment cycle would
 * leave. xUnit builds a new class instance for every test, so no two tests share a database file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using Evtalor.DataAccessShared;
using Evtalor.EmailSignatureManager.Shared;
using Evtalor.EmailSignatureManager.Shared.ClientServer;
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using Evtalor.EmailSignatureManager.Shared.ImportExport;
using Evtalor.EmailSignatureManager.Shared.Models;
using Evtalor.ExchangeWebServices;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.ActiveDirectory;
using Evtalor.RuntimeSupport.Enumerations;
using Xunit;

namespace Evtalor.Tests
{
    /// <summary>
    /// The Store on the VistaDB connection type (the stand-in over SQLite), from a database made from nothing.
    /// </summary>
    public class StoreTests : IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits with no dashes, so the folder name is unique for each
        /// instance and tests running in parallel never open the same file.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "evtalor-store-" + Guid.NewGuid().ToString("N"));

        public StoreTests()
        {
            // Created up front so database files can be written straight into it. The "missing"
            // subfolder used by the connection-test case is never created, on purpose.
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            // Teardown swallows every exception, so a folder that is still locked by an open file
            // or already gone does not fail an otherwise passing test.
            try { Directory.Delete(_folder, true); } catch { }
        }

        /// <summary>
        /// Returns a new object on each call, so a caller that changes it (the wrong-password case
        /// sets Password) does not affect later calls. The file name lets the import test keep two
        /// databases in one folder.
        /// </summary>
        internal DatabaseSettings Settings(string fileName = "store.vdb") =>
            new DatabaseSettings { Type = ConnectionType.VistaDB, DatabaseName = Path.Combine(_folder, fileName) };

        /// <summary>A connected store on a new database brought up to date by Upgrade.</summary>
        internal Store NewStore(string fileName = "store.vdb")
        {
            // The order is required: the file must exist before the Store opens it, the connection
            // must open before the schema is written, and Upgrade gets the settings that were just
            // loaded because it starts from their stored version.
            DataAccessTests.CreateVistaDBFile(Settings(fileName).DatabaseName);
            var store = new Store(Settings(fileName));
            Assert.Equal(OpenConnectionResultFlag.Success, store.OpenConnection(null));
            Assert.True(store.CreateNewDatabase());
            Assert.True(store.Upgrade(store.LoadApplicationSettings()));
            return store;
        }

        [Fact]
        public void NewDatabaseIsCreatedFromTheOldestVersionAndUpgraded()
        {
            // Same steps as NewStore, but it stops before Upgrade so the pre-upgrade state can be
            // checked.
            DataAccessTests.CreateVistaDBFile(Settings().DatabaseName);
            using (var store = new Store(Settings()))
            {
                Assert.Equal(OpenConnectionResultFlag.Success, store.OpenConnection(null));
                Assert.True(store.CreateNewDatabase());

                ApplicationSettings oldest = store.LoadApplicationSettings();
                // A freshly created database reports version 4.0.0, and that is where the upgrade
                // path starts.
                Assert.Equal(new Version(4, 0, 0), oldest.SettingsVersion);
                Assert.True(oldest.IsUpgradeRequired);

                Assert.True(store.Upgrade(oldest));
                // True is required rather than just not False, so every expected table must be
                // confirmed present after the upgrade.
                Assert.Equal(TripleState.True, store.VerifyAllTablesPresent());
                // After the upgrade, the stored version must match the one a default settings
                // object carries.
                Assert.Equal(ApplicationSettings.BuildDefault().SettingsVersion, store.LoadApplicationSettings().SettingsVersion);
            }
        }

        [Fact]
        public void TemplateIsSavedLoadedAndDeleted()
        {
            using (var store = NewStore())
            {
                var template = new Signature { Name = "Standard", HTML = "<p>{FIRSTNAME}</p>", Text = "{FIRSTNAME}" };
                Assert.True(store.SaveTemplate(template, false));
                // SaveTemplate writes the new key back onto the object passed in, and the rest of
                // the test relies on that Id to find the row.
                Assert.NotEqual(0, template.Id);

                Template loaded = store.LoadTemplate(template.Id);
                Assert.Equal("Standard", loaded.Name);
                Assert.Equal("<p>{FIRSTNAME}</p>", loaded.HTML);

                Assert.Equal(DeleteObjectResult.Success, store.DeleteTemplate(loaded));
                // Once deleted, a template loads as null rather than throwing.
                Assert.Null(store.LoadTemplate(template.Id));
            }
        }

        [Fact]
        public void EditOfATemplateLoadedWithoutItsDefinitionsIsSaved()
        {
            using (var store = NewStore())
            {
                Assert.True(store.SaveTemplate(new Signature { Name = "Standard", HTML = "<p>old</p>", Text = "old" }, false));

                // The template is taken from the list load, not from LoadTemplate. The check below
                // shows that editing and saving such an instance still writes its HTML.
                Template template = store.LoadTemplates(true).Single();
                template.HTML = "<p>new</p>";
                Assert.True(store.SaveTemplate(template, false));

                Assert.Equal("<p>new</p>", store.LoadTemplate(template.Id).HTML);
            }
        }

        [Fact]
        public void DataSourceKeepsItsStoredSettingsWhenLoadedAndSavedAgain()
        {
            using (var store = NewStore())
            {
                // A query-based source whose Data column is later filled in by hand, so the test
                // can see whether the Store's own load and save keep that column.
                var source = new DataSource { Name = "HR", Type = ConnectionType.VistaDB, Query = "SELECT * FROM Staff" };
                Assert.True(store.SaveDataSource(source));
                using (IDbConnection connection = Database.OpenConnectionDirect(Settings(), false, null))
                    connection.ExecuteQuery("UPDATE Data_Sources SET Data = @p1 WHERE ID = @p2", "<Timeout=30>", source.Id);

                DataSource loaded = store.LoadDataSource(source.Id);
                // Only Comments changes. The assertion below then shows that the save writes back
                // the Data value it read, unchanged.
                loaded.Comments = "Staff records";
                Assert.True(store.SaveDataSource(loaded));

                using (IDbConnection connection = Database.OpenConnectionDirect(Settings(), false, null))
                    Assert.Equal("<Timeout=30>", connection.ExecuteQueryScalar<string>("SELECT Data FROM Data_Sources WHERE ID = @p1", source.Id));
            }
        }

        [Fact]
        public void UserRuleBasedGroupItsUserGroupAndExclusionAreSavedLoadedAndDeleted()
        {
            using (var store = NewStore())
            {
                // The rule-based group is saved first because the user group is built from it at
                // the next step.
                RuleBasedGroup rules = RuleBasedGroup.Create("Sales");
                Assert.True(store.SaveRuleBasedGroup(rules));
                Assert.True(store.SaveUserGroup(UserGroup.BuildUserGroup(rules)));
                // The test gives the exclusion and the user their own Ids, each a new GUID passed
                // through ConvertGuidToId.
                var exclusion = new DeploymentExclusion { Id = Guid.NewGuid().ConvertGuidToId(), Type = DeploymentExclusionType.User, Name = "Bob Baker", DistinguishedName = "CN=Bob Baker,DC=evtalor,DC=test" };
                Assert.True(store.SaveExclusion(exclusion));
                var user = new User { Id = Guid.NewGuid().ConvertGuidToId(), Name = "Alice Archer", DistinguishedName = "CN=Alice Archer,DC=evtalor,DC=test" };
                Assert.True(store.SaveUser(user));

                Assert.Equal("Sales", store.LoadRuleBasedGroup(rules.Id).Name);
                // Loading user groups takes the loaded rule-based groups. Later, the parameterless
                // overload is used to check that the table is empty.
                UserGroup group = store.LoadUserGroups(store.LoadRuleBasedGroups()).Single();
                Assert.Equal("Sales", group.Name);
                DeploymentExclusion loaded = store.LoadExclusions().Single();
                Assert.Equal("CN=Bob Baker,DC=evtalor,DC=test", loaded.DistinguishedName);

                User loadedUser = store.LoadUsers().Single();
                Assert.Equal("Alice Archer", loadedUser.Name);

                // Each delete must report Success. The order runs from the user, through the user
                // group, to the rule-based group and the exclusion.
                Assert.Equal(DeleteObjectResult.Success, store.DeleteUser(loadedUser));
                Assert.Equal(DeleteObjectResult.Success, store.DeleteUserGroup(group));
                Assert.Equal(DeleteObjectResult.Success, store.DeleteRuleBasedGroup(rules));
                Assert.Equal(DeleteObjectResult.Success, store.DeleteExclusion(loaded));
                // All four tables must be empty afterwards, so no delete left a row behind.
                Assert.Empty(store.LoadUserGroups());
                Assert.Empty(store.LoadRuleBasedGroups());
                Assert.Empty(store.LoadExclusions());
                Assert.Empty(store.LoadUsers());
            }
        }

        [Fact]
        public void DefaultInjectionRulesAreCreatedAndLoaded()
        {
            using (var store = NewStore())
            {
                // After this call there must be at least one default rule and at least one other
                // rule. First would throw if no non-default rule existed.
                store.CreateDefaultRules();

                SignatureInjectionRuleCollection rules = store.LoadSignatureInjectionRules();
                Assert.Contains(rules, r => r.IsDefaultRule);

                SignatureInjectionRule rule = rules.First(r => !r.IsDefaultRule);
                Assert.Equal(DeleteObjectResult.Success, store.DeleteSignatureInjectionRule(rule));
                // Only the deleted rule's Id must be gone; the other rules may stay.
                Assert.DoesNotContain(store.LoadSignatureInjectionRules(), r => r.Id == rule.Id);
            }
        }

        [Fact]
        public void ApplicationSettingsKeepTheirValuesAndLicenceXml()
        {
            using (var store = NewStore())
            {
                ApplicationSettings settings = store.LoadApplicationSettings();
                settings.ServiceInterval = 120;
                settings.IncludeNestedGroups = true;
                settings.LicenseXml = "<License />";
                // The All scope is used, so ServiceInterval, IncludeNestedGroups and LicenseXml
                // are all written in one save.
                Assert.True(store.SaveApplicationSettings(settings, SaveApplicationSettingsScope.All));

                ApplicationSettings loaded = store.LoadApplicationSettings();
                Assert.Equal(120, loaded.ServiceInterval);
                Assert.True(loaded.IncludeNestedGroups);
                Assert.Equal("<License />", loaded.LicenseXml);
                // A freshly loaded settings object must report no changes, even though its
                // properties were just filled from the database.
                Assert.False(loaded.IsChanged);
            }
        }

        [Fact]
        public void ConfigurationRequestFromTheClientReturnsTheDatabaseSettings()
        {
            using (var store = NewStore())
            {
                // The request is serialised and read back as it would be on the way from a client,
                // so the flag must survive that round trip before the Store sees it.
                var clientRequest = new GetConfigurationRequest(RequestSource.TransportAgent, "agent.exe", new Version(11, 0)) { ReturnDatabaseSettings = true };
                GetConfigurationRequest received = GetConfigurationRequest.Deserialise(clientRequest.Serialise());
                Assert.True(received.ReturnDatabaseSettings);

                // The reply is an XML string. It must contain a DatabaseSettings element and this
                // test's database path.
                string response = store.HandleGetConfigurationRequest(received);
                Assert.Contains("<DatabaseSettings>", response);
                Assert.Contains(Settings().DatabaseName, response);
            }
        }

        [Fact]
        public void TestingADatabaseInAMissingFolderOrWithAWrongPasswordGivesItsFlagAndMessage()
        {
            // The parent folder does not exist, so the file cannot be found.
            var settings = new DatabaseSettings { Type = ConnectionType.VistaDB, DatabaseName = Path.Combine(_folder, "missing", "store.vdb") };

            DataSourceWorkResult result = Database.TestDatabase(new TestDatabaseSettings(settings, false));

            Assert.Equal(OpenConnectionResultFlag.DatabaseNotFound, result.Flag);
            // The exact message text is checked, including the full path in quotes.
            Assert.Equal("Database file '" + settings.DatabaseName + "' not found", result.ErrorMessage);

            settings = Settings();
            // The file is created with a password, then opened with a different one, so the result
            // is an authentication error and not file-not-found.
            DataAccessTests.CreateVistaDBFile(settings.DatabaseName, "Passw0rd!");
            settings.Password = "wrong";
            result = Database.TestDatabase(new TestDatabaseSettings(settings, false));

            Assert.Equal(OpenConnectionResultFlag.AuthenticationError, result.Flag);
            Assert.Equal("Password not valid for database '" + settings.DatabaseName + "'", result.ErrorMessage);
        }

        [Fact]
        public void AnotherStoreIsImportedInPlaceOfTheTargetsData()
        {
            // The source store is disposed at the end of this block, so its file is closed before
            // the import opens it.
            using (var source = NewStore("source.vdb"))
            {
                Assert.True(source.SaveTemplate(new Signature { Name = "Imported", HTML = "<p>i</p>", Text = "i" }, false));
                source.CreateDefaultRules();
            }

            using (var target = NewStore())
            {
                // This template exists only in the target. It must be gone after the import.
                Assert.True(target.SaveTemplate(new Signature { Name = "Replaced", HTML = "<p>r</p>", Text = "r" }, false));

                var settings = new ImportStoreSettings(Settings("source.vdb"), ImportDataTypes.Templates | ImportDataTypes.InjectionRules);
                // Only templates and injection rules are requested. The result afterwards holds
                // only the source's template, so the import replaces the target's templates
                // instead of merging them.
                ImportStoreResult result = new ImportStoreEngine(target, settings).Import(null);

                Assert.Equal(ImportStoreResultCode.Success, result.ResultCode);
                Assert.Equal(new[] { "Imported" }, target.LoadTemplates(true).Cast<Template>().Select(t => t.Name));
                Assert.Contains(target.LoadSignatureInjectionRules(), r => r.IsDefaultRule);
            }
        }

        [Fact]
        public void DeploymentLogFromTheAgentIsKeptInTheUsersStatus()
        {
            using (var store = NewStore())
            {
                // The agent sends back the deployment information the service handed it, with its log.
                string xml = new SubmitDeploymentLogRequest(RequestSource.DeploymentAgent, TemplatesWorkResult.Success, null, "alice.archer@evtalor.test", "Signatures deployed").Serialise()
                    .Replace("<Identifier>", "<DeploymentInformation><StatusId>EVTALOR\\aarcher</StatusId><StatusName>Alice Archer</StatusName></DeploymentInformation><Identifier>");

                // The Replace puts a DeploymentInformation element just before Identifier,
                // carrying the status id and name. The Store keys the status by that id, which is
                // why LoadDeployment finds it under the account-style id below.
                Assert.NotEmpty(store.HandleSubmitDeploymentLogRequest(SubmitDeploymentLogRequest.Deserialise(xml)));

                DeploymentStatus status = store.LoadDeployment("EVTALOR\\aarcher");
                Assert.Equal("Alice Archer", status.Name);
                Assert.Equal("Signatures deployed", status.AgentResult.Text);
                Assert.Equal(DeploymentStatusResult.OK, status.OverallResult);
                // Exactly one status exists, so the submission did not add a second record
                // alongside the first.
                Assert.Single(store.LoadDeployments());
            }
        }

        [Fact]
        public void MobileSignatureOfAnOlderReleaseIsMigratedAndGotByEmailAddress()
        {
            // The schema is created but not upgraded yet, so the older tables can be added before
            // the upgrade runs.
            DataAccessTests.CreateVistaDBFile(Settings().DatabaseName);
            using (var store = new Store(Settings()))
            {
                Assert.Equal(OpenConnectionResultFlag.Success, store.OpenConnection(null));
                Assert.True(store.CreateNewDatabase());

                // The transport agent tables an older release left: a pre-generated signature and the address lookup.
                string id = Guid.NewGuid().ConvertGuidToId();
                using (IDbConnection legacy = Database.OpenConnectionDirect(Settings(), false, null))
                {
                    // Both tables share one generated id. The lookup row points at the signature
                    // row through it, and it is keyed by the lower-case address.
                    legacy.ExecuteQuery("CREATE TABLE Transport_Agent_Signatures (ID nvarchar(50) NOT NULL PRIMARY KEY, TemplateID int NULL, TemplateName nvarchar(255) NULL, SignatureHtml nvarchar(max) NULL, SignatureText nvarchar(max) NULL, SignatureRtf nvarchar(max) NULL, Active bit NOT NULL)");
                    legacy.ExecuteQuery("CREATE TABLE User_Lookup (ID nvarchar(50) NOT NULL, EmailLowered nvarchar(320) NOT NULL PRIMARY KEY, Active bit NOT NULL, Data nvarchar(max) NULL)");
                    legacy.ExecuteQuery("INSERT INTO Transport_Agent_Signatures (ID, TemplateName, SignatureHtml, SignatureText, Active) VALUES (@p1, @p2, @p3, @p4, @p5)", id, "Mobile", "<p>Alice</p>", "Alice", true);
                    legacy.ExecuteQuery("INSERT INTO User_Lookup (ID, EmailLowered, Active) VALUES (@p1, @p2, @p3)", id, "alice.archer@evtalor.test", true);
                }

                // The upgrade must run after the older rows exist, because this is the step
                // expected to move them into the current tables.
                Assert.True(store.Upgrade(store.LoadApplicationSettings()));

                // The address is sent in mixed case while the stored key is lower case, so a match
                // shows the lookup ignores case.
                var request = new GetSignaturesRequest(RequestSource.TransportAgent, "Alice.Archer@evtalor.test");
                string response = store.HandleGetSignatureRequest(GetSignaturesRequest.Deserialise(request.Serialise()));

                Assert.Contains("<Result>Success</Result>", response);
                // The signature HTML comes back escaped inside the XML reply.
                Assert.Contains("<HTML>&lt;p&gt;Alice&lt;/p&gt;</HTML>", response);
            }
        }
    }

    /// <summary>
    /// The per-user records of the Store (statuses, deployment records, lookups, pre-generated signatures) for users of
    /// the directory stand-in, as the service's cycle and the Client Access Service call them.
    /// </summary>
    public class DeployedUserStoreTests : IClassFixture<DirectoryServerFixture>, IDisposable
    {
        /// <summary>
        /// The directory fixture is shared by every test in the class, so users are looked up, not
        /// created, per test.
        /// </summary>
        private readonly DirectoryServerFixture _directory;
        private readonly StoreTests _stores = new StoreTests();   // its folder and new stores

        public DeployedUserStoreTests(DirectoryServerFixture directory)
        {
            _directory = directory;
        }

        /// <summary>
        /// Deleting the borrowed StoreTests folder removes every database this class made.
        /// </summary>
        public void Dispose() => _stores.Dispose();

        /// <summary>
        /// Searches the directory by address with a limit of one result. Single throws if the user
        /// is not found.
        /// </summary>
        private ADUser User(string mail) => ActiveDirectoryUtilities.SearchForUsers(_directory.Search, mail, null, null, 1, false).Single();

        /// <summary>
        /// Calls non-public Store members by name through reflection. The result comes back as
        /// object, so callers cast it.
        /// </summary>
        private static object Call(Store store, string name, params object[] args) => Internals.Call(typeof(Store), store, name, args);

        /// <summary>
        /// The records the cycle's per-user step leaves (SignRuntime.DeployAndGenerateUserSignatures): the deployment record
        /// with its information and, when given, the signature settings as written in direct database mode, then the lookups.
        /// </summary>
        private static void Deploy(Store store, ADUser user, DeploymentData data = null, Signature signature = null)
        {
            // The deployment record is built through Internals.New with the user, by type name,
            // and not with a constructor call.
            var deployment = (UserDeployment)Internals.New("Evtalor.EmailSignatureManager.Shared.Models.UserDeployment", user);
            var information = new UserDeployment.DeploymentInformation(user, data ?? new DeploymentData());
            // Information is set to the string from the non-public Serialise(bool) overload,
            // called with true.
            typeof(UserDeployment).GetProperty("Information").SetValue(deployment, typeof(UserDeployment.DeploymentInformation)
                .GetMethod("Serialise", BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(bool) }, null).Invoke(information, new object[] { true }));
            // The record is marked active before it is saved.
            typeof(UserDeployment).GetProperty("Active").SetValue(deployment, true);
            // When a signature is given, data must be given too: data.Templates is read below, and
            // a null data would throw there.
            if (signature != null)
            {
                ApplicationSettings settings = ApplicationSettings.BuildDefault();
                // Direct database mode is turned on only in this throwaway default settings
                // object, which is passed to the mailbox writer.
                settings.DirectDatabaseMode = true;
                var ewsUser = new EWSUser(user, new EWSEnvironment(), null, DateTime.MinValue);
                // The result is checked by its string form, because the method and its return type
                // are reached only through reflection.
                Assert.Equal("Success", Internals.Call(typeof(EWSUserExtensions), null, "WriteSignatureSettingsToMailbox",
                    ewsUser, deployment, data, true, settings, data.Templates, new List<TopLevelTemplate> { signature }, new List<GenerationFailedTemplate>()).ToString());
            }
            // The deployment record is saved first, then the lookup records are created from the
            // user. The inactive-user tests check both sets of records.
            Assert.True(store.SaveUserDeployment(deployment));
            Assert.Equal("Success", Internals.Call(typeof(SignRuntime), null, "CreateUserLookupRecordsFromExchange", store, user).ToString());
        }

        [Fact]
        public void StartingAndFinishedDeploymentStatusesAreWrittenAndLoaded()
        {
            ADUser alice = User(ProgramStartFixture.Alice);
            using (Store store = _stores.NewStore())
            {
                // The returned manager is kept and passed back when the finished status is
                // written, so these two calls go together as a pair.
                object manager = Call(store, "WriteStartingDeploymentStatus", alice, true);
                Assert.Equal("First time deployment for this user is in progress.", store.LoadDeployment(alice).ServiceResult.Text);

                // A result must be set on the manager before the finished status is written.
                // Success here leads to the OK overall result checked below.
                Internals.Call(manager.GetType(), manager, "SetThisResult", TemplatesWorkResult.Success);
                Assert.True((bool)Call(store, "WriteFinishedDeploymentStatus", manager, "Installed 'Standard' to Outlook.", true));

                DeploymentStatus status = store.LoadDeployments().Single();
                Assert.Equal(Store.MakeDeploymentId(alice), status.Id);
                // EndsWith is used because the stored text carries more in front of the message
                // that was passed in.
                Assert.EndsWith("Installed 'Standard' to Outlook.", status.ServiceResult.Text);
                Assert.Equal(DeploymentStatusResult.OK, status.OverallResult);
                Assert.True(status.Active);
            }
        }

        [Fact]
        public void DeploymentIsFoundByEmailAddressAndUpnWithTheGivenPrecedence()
        {
            ADUser alice = User(ProgramStartFixture.Alice);
            ADUser bob = User("bob.baker@evtalor.test");
            using (Store store = _stores.NewStore())
            {
                Deploy(store, alice);
                Deploy(store, bob);

                // Only an address is given, in mixed case, and it still finds the first user.
                Assert.Equal(alice.Identifier, store.GetDeploymentInformation("Alice.Archer@evtalor.test", null, TripleState.Unknown).AccountIdentifier);
                // Only an upper-cased UPN is given, so UPN matching ignores case as well.
                Assert.Equal(bob.Identifier, store.GetDeploymentInformation(null, bob.UserPrincipalName.ToUpperInvariant(), TripleState.Unknown).AccountIdentifier);
                // Both keys are given and point at different users. True lets the address win,
                // False lets the UPN win, and an unknown address with no UPN gives null.
                Assert.Equal(alice.Identifier, store.GetDeploymentInformation(ProgramStartFixture.Alice, bob.UserPrincipalName, TripleState.True).AccountIdentifier);
                Assert.Equal(bob.Identifier, store.GetDeploymentInformation(ProgramStartFixture.Alice, bob.UserPrincipalName, TripleState.False).AccountIdentifier);
                Assert.Null(store.GetDeploymentInformation("nobody@evtalor.test", null, TripleState.Unknown));
            }
        }

        [Fact]
        public void InactiveUserIsMarkedAndItsRecordsDeleted()
        {
            ADUser alice = User(ProgramStartFixture.Alice);
            ADUser bob = User("bob.baker@evtalor.test");
            using (Store store = _stores.NewStore())
            {
                // Both users get a starting status and full deployment records, so that afterwards
                // only the second user's records differ.
                foreach (ADUser user in new[] { alice, bob })
                {
                    Call(store, "WriteStartingDeploymentStatus", user, true);
                    Deploy(store, user);
                }

                // Marking the second user inactive removes his lookups, turns off his deployment
                // record and leaves one inactive lookup holding his converted id.
                Assert.True((bool)Call(store, "MarkUserInactive", bob));
                Assert.Empty(store.GetUserLookups(bob));
                Assert.False(store.LoadUserDeployment(bob).Active);
                Assert.Equal(bob.Identifier.ConvertGuidToId(), ((List<LookupRecord>)Call(store, "GetInactiveUserLookups")).Single().Identifier);

                // Deleting inactive users removes the second user's deployment status and the
                // inactive lookups. The first user's status and lookups remain.
                Assert.True((bool)Call(store, "DeleteInactiveUsers"));
                Assert.Equal(Store.MakeDeploymentId(alice), store.LoadDeployments().Single().Id);
                Assert.Empty((List<LookupRecord>)Call(store, "GetInactiveUserLookups"));
                Assert.NotEmpty(store.GetUserLookups(alice));
            }
        }

        [Fact]
        public void CleanupDeletesAnInactiveLookupWhoseDeploymentRecordIsGone()
        {
            ADUser bob = User("bob.baker@evtalor.test");
            using (Store store = _stores.NewStore())
            {
                Deploy(store, bob);
                Assert.True((bool)Call(store, "MarkUserInactive", bob));
                // The deployment record is deleted on its own, so the inactive lookup is left with
                // no record behind it.
                Assert.Equal(DeleteObjectResult.Success, (DeleteObjectResult)Call(store, "DeleteUserDeployment", store.LoadUserDeployment(bob)));

                // The cleanup manager is built with the store and current settings. The other
                // three constructor arguments are null.
                object cleanup = Internals.New("Evtalor.EmailSignatureManager.Shared.CleanupInactiveUsersManager", store, store.LoadApplicationSettings(), null, null, null);
                // Run gets a ushort zero. The cleanup must succeed and remove the orphaned
                // inactive lookup.
                Assert.True((bool)Internals.Call(cleanup.GetType(), cleanup, "Run", (ushort)0));

                Assert.Empty((List<LookupRecord>)Call(store, "GetInactiveUserLookups"));
            }
        }

        [Fact]
        public void MobileSignatureIsSavedAndGotByEmailAddress()
        {
            ADUser alice = User(ProgramStartFixture.Alice);
            using (Store store = _stores.NewStore())
            {
                Deploy(store, alice);
                // The generated signature has Id 1 and the name the lookup result is expected to
                // return.
                Signature generated = TemplateHelper.BuildSignature(1, "Mobile", "<p>Alice Archer</p>", "Alice Archer", null);

                // The save returns a result object whose Success property is read through
                // reflection.
                object saved = Call(store, "SaveMobileDeviceSignature", alice, generated);
                Assert.True(Internals.Get<bool>(saved, "Success"));

                // A mixed-case address finds the saved signature, together with the active flag
                // and the deployment's account identifier.
                LookupMobileDeviceSignatureResult found = store.GetMobileDeviceSignature("Alice.Archer@evtalor.test");
                Assert.Equal("Mobile", found.Signature.Name);
                Assert.Equal("<p>Alice Archer</p>", found.Signature.Html);
                Assert.True(found.Active);
                Assert.Equal(alice.Identifier, found.Info.AccountIdentifier);

                // Saved again unchanged, it keeps the hashes last e-mailed.
                // Nothing in the tree e-mails the mobile signature: the hashes are the ones its sender records.
                const string sent = "0123456789abcdef0123456789abcdef01234567";
                using (IDbConnection connection = Database.OpenConnectionDirect(_stores.Settings(), false, null))
                {
                    // The UPDATE has no WHERE clause. It sets both columns on every row, and only
                    // this user's row exists at this point.
                    connection.ExecuteQuery("UPDATE Mobile_Device_Signatures SET LastEmailedHtmlSha1 = @p1, LastEmailedTextSha1 = @p1", sent);
                    Assert.True(Internals.Get<bool>(Call(store, "SaveMobileDeviceSignature", alice, generated), "Success"));
                    // The row is keyed by the user's GUID passed through ConvertGuidToId. The hash
                    // must still equal the value written by hand after the second save.
                    Assert.Equal(sent, connection.ExecuteQueryScalar<string>("SELECT LastEmailedHtmlSha1 FROM Mobile_Device_Signatures WHERE ID = @p1", alice.Identifier.ConvertGuidToId()));
                }
            }
        }

        [Fact]
        public void OwaSignatureIsReadFromItsRow()
        {
            ADUser alice = User(ProgramStartFixture.Alice);
            using (Store store = _stores.NewStore())
            {
                Deploy(store, alice);
                // Nothing in the tree writes OWA_Signatures: the row has the columns of the Store's own table script.
                using (IDbConnection connection = Database.OpenConnectionDirect(_stores.Settings(), false, null))
                    connection.ExecuteQuery("INSERT INTO OWA_Signatures (ID, TemplateID, TemplateName, SignatureHtml, SignatureText, Active, WhenGeneratedUtc, LastInstallResult, LastInstalledHtmlSha1) VALUES (@p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9)",
                        alice.Identifier.ConvertGuidToId(), 1, "Standard", "<p>Alice</p>", "Alice", true, DateTime.UtcNow, true, "0123456789abcdef0123456789abcdef01234567");

                // The lookup takes the directory user and true. It must return the HTML, the last
                // install result and the stored hash from that row.
                var found = (LookupOWASignatureResult)Call(store, "GetOWASignature", alice, true);

                Assert.Equal("<p>Alice</p>", found.Signature.Html);
                Assert.True(found.LastInstallResult);
                Assert.Equal("0123456789abcdef0123456789abcdef01234567", found.LastInstalledHtmlSha1);
                Assert.Equal(alice.Identifier, found.Info.AccountIdentifier);
            }
        }

        [Fact]
        public void SignatureRequestFromTheDeploymentAgentGetsTheDeployedUsersSettings()
        {
            ADUser alice = User(ProgramStartFixture.Alice);
            using (Store store = _stores.NewStore())
            {
                Signature generated = TemplateHelper.BuildSignature(1, "Standard", "<p>Alice Archer</p>", "Alice Archer", null);
                // DefaultSignature is 1, the Id given to the generated signature, so the default
                // points at the only template.
                var data = new DeploymentData { DefaultSignature = 1 };
                data.SetTemplates(new Template[] { generated });
                // Passing both data and the signature makes Deploy write the signature settings as
                // well as the deployment record.
                Deploy(store, alice, data, generated);

                // The request carries both an address and a UPN, with the address taking
                // precedence, and it is routed as coming from the deployment agent.
                var request = new GetSignaturesRequest(RequestSource.DeploymentAgent, ProgramStartFixture.Alice) { UserPrincipalName = alice.UserPrincipalName, EmailAddressTakesPrecedence = TripleState.True };
                string response = store.HandleGetSignatureRequest(GetSignaturesRequest.Deserialise(request.Serialise()));

                // The reply is read back the way a client would read it. It must hold the single
                // deployed template and the default of 1.
                GetSignaturesResponse received = GetSignaturesResponse.Deserialise(response, null, false);
                Assert.Equal(TemplatesWorkResult.Success, received.Result);
                Assert.Equal("<p>Alice Archer</p>", received.Data.Templates.Cast<Template>().Single().HTML);
                Assert.Equal(1, received.Data.DefaultSignature);
            }
        }
    }
}
