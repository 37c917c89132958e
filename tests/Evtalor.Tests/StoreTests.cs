using System;
using System.Data;
using System.IO;
using System.Linq;
using Evtalor.DataAccessShared;
using Evtalor.EmailSignatureManager.Shared;
using Evtalor.EmailSignatureManager.Shared.ClientServer;
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using Evtalor.EmailSignatureManager.Shared.ImportExport;
using Evtalor.EmailSignatureManager.Shared.Models;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.Enumerations;
using Xunit;

namespace Evtalor.Tests
{
    /// <summary>
    /// The Store on the VistaDB connection type (the stand-in over SQLite), from a database made from nothing.
    /// </summary>
    public class StoreTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "evtalor-store-" + Guid.NewGuid().ToString("N"));

        public StoreTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            try { Directory.Delete(_folder, true); } catch { }
        }

        private DatabaseSettings Settings(string fileName = "store.vdb") =>
            new DatabaseSettings { Type = ConnectionType.VistaDB, DatabaseName = Path.Combine(_folder, fileName) };

        /// <summary>A connected store on a new database brought up to date by Upgrade.</summary>
        private Store NewStore(string fileName = "store.vdb")
        {
            var store = new Store(Settings(fileName));
            Assert.Equal(OpenConnectionResultFlag.Success, store.OpenConnection(null));
            Assert.True(store.CreateNewDatabase());
            Assert.True(store.Upgrade(store.LoadApplicationSettings()));
            return store;
        }

        [Fact]
        public void NewDatabaseIsCreatedFromTheOldestVersionAndUpgraded()
        {
            using (var store = new Store(Settings()))
            {
                Assert.Equal(OpenConnectionResultFlag.Success, store.OpenConnection(null));
                Assert.True(store.CreateNewDatabase());

                ApplicationSettings oldest = store.LoadApplicationSettings();
                Assert.Equal(new Version(4, 0, 0), oldest.SettingsVersion);
                Assert.True(oldest.IsUpgradeRequired);

                Assert.True(store.Upgrade(oldest));
                Assert.Equal(TripleState.True, store.VerifyAllTablesPresent());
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
                Assert.NotEqual(0, template.Id);

                Template loaded = store.LoadTemplate(template.Id);
                Assert.Equal("Standard", loaded.Name);
                Assert.Equal("<p>{FIRSTNAME}</p>", loaded.HTML);

                Assert.Equal(DeleteObjectResult.Success, store.DeleteTemplate(loaded));
                Assert.Null(store.LoadTemplate(template.Id));
            }
        }

        [Fact]
        public void UserRuleBasedGroupItsUserGroupAndExclusionAreSavedLoadedAndDeleted()
        {
            using (var store = NewStore())
            {
                RuleBasedGroup rules = RuleBasedGroup.Create("Sales");
                Assert.True(store.SaveRuleBasedGroup(rules));
                Assert.True(store.SaveUserGroup(UserGroup.BuildUserGroup(rules)));
                var exclusion = new DeploymentExclusion { Id = Guid.NewGuid().ConvertGuidToId(), Type = DeploymentExclusionType.User, Name = "Bob Baker", DistinguishedName = "CN=Bob Baker,DC=evtalor,DC=test" };
                Assert.True(store.SaveExclusion(exclusion));
                var user = new User { Id = Guid.NewGuid().ConvertGuidToId(), Name = "Alice Archer", DistinguishedName = "CN=Alice Archer,DC=evtalor,DC=test" };
                Assert.True(store.SaveUser(user));

                Assert.Equal("Sales", store.LoadRuleBasedGroup(rules.Id).Name);
                UserGroup group = store.LoadUserGroups(store.LoadRuleBasedGroups()).Single();
                Assert.Equal("Sales", group.Name);
                DeploymentExclusion loaded = store.LoadExclusions().Single();
                Assert.Equal("CN=Bob Baker,DC=evtalor,DC=test", loaded.DistinguishedName);

                User loadedUser = store.LoadUsers().Single();
                Assert.Equal("Alice Archer", loadedUser.Name);

                Assert.Equal(DeleteObjectResult.Success, store.DeleteUser(loadedUser));
                Assert.Equal(DeleteObjectResult.Success, store.DeleteUserGroup(group));
                Assert.Equal(DeleteObjectResult.Success, store.DeleteRuleBasedGroup(rules));
                Assert.Equal(DeleteObjectResult.Success, store.DeleteExclusion(loaded));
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
                store.CreateDefaultRules();

                SignatureInjectionRuleCollection rules = store.LoadSignatureInjectionRules();
                Assert.Contains(rules, r => r.IsDefaultRule);

                SignatureInjectionRule rule = rules.First(r => !r.IsDefaultRule);
                Assert.Equal(DeleteObjectResult.Success, store.DeleteSignatureInjectionRule(rule));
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
                Assert.True(store.SaveApplicationSettings(settings, SaveApplicationSettingsScope.All));

                ApplicationSettings loaded = store.LoadApplicationSettings();
                Assert.Equal(120, loaded.ServiceInterval);
                Assert.True(loaded.IncludeNestedGroups);
                Assert.Equal("<License />", loaded.LicenseXml);
                Assert.False(loaded.IsChanged);
            }
        }

        [Fact]
        public void ConfigurationRequestFromTheClientReturnsTheDatabaseSettings()
        {
            using (var store = NewStore())
            {
                var clientRequest = new GetConfigurationRequest(RequestSource.TransportAgent, "agent.exe", new Version(11, 0)) { ReturnDatabaseSettings = true };
                GetConfigurationRequest received = GetConfigurationRequest.Deserialise(clientRequest.Serialise());
                Assert.True(received.ReturnDatabaseSettings);

                string response = store.HandleGetConfigurationRequest(received);
                Assert.Contains("<DatabaseSettings>", response);
                Assert.Contains(Settings().DatabaseName, response);
            }
        }

        [Fact]
        public void TestingADatabaseInAMissingFolderGivesDatabaseNotFound()
        {
            var settings = new DatabaseSettings { Type = ConnectionType.VistaDB, DatabaseName = Path.Combine(_folder, "missing", "store.vdb") };

            DataSourceWorkResult result = Database.TestDatabase(new TestDatabaseSettings(settings, false));

            Assert.Equal(OpenConnectionResultFlag.DatabaseNotFound, result.Flag);
        }

        [Fact]
        public void AnotherStoreIsImportedInPlaceOfTheTargetsData()
        {
            using (var source = NewStore("source.vdb"))
            {
                Assert.True(source.SaveTemplate(new Signature { Name = "Imported", HTML = "<p>i</p>", Text = "i" }, false));
                source.CreateDefaultRules();
            }

            using (var target = NewStore())
            {
                Assert.True(target.SaveTemplate(new Signature { Name = "Replaced", HTML = "<p>r</p>", Text = "r" }, false));

                var settings = new ImportStoreSettings(Settings("source.vdb"), ImportDataTypes.Templates | ImportDataTypes.InjectionRules);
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

                Assert.NotEmpty(store.HandleSubmitDeploymentLogRequest(SubmitDeploymentLogRequest.Deserialise(xml)));

                DeploymentStatus status = store.LoadDeployment("EVTALOR\\aarcher");
                Assert.Equal("Alice Archer", status.Name);
                Assert.Equal("Signatures deployed", status.AgentResult.Text);
                Assert.Equal(DeploymentStatusResult.OK, status.OverallResult);
                Assert.Single(store.LoadDeployments());
            }
        }

        [Fact]
        public void MobileSignatureOfAnOlderReleaseIsMigratedAndGotByEmailAddress()
        {
            using (var store = new Store(Settings()))
            {
                Assert.Equal(OpenConnectionResultFlag.Success, store.OpenConnection(null));
                Assert.True(store.CreateNewDatabase());

                // The transport agent tables an older release left: a pre-generated signature and the address lookup.
                string id = Guid.NewGuid().ConvertGuidToId();
                using (IDbConnection legacy = Database.OpenConnectionDirect(Settings(), false, null))
                {
                    legacy.ExecuteQuery("CREATE TABLE Transport_Agent_Signatures (ID nvarchar(50) NOT NULL PRIMARY KEY, TemplateID int NULL, TemplateName nvarchar(255) NULL, SignatureHtml nvarchar(max) NULL, SignatureText nvarchar(max) NULL, SignatureRtf nvarchar(max) NULL, Active bit NOT NULL)");
                    legacy.ExecuteQuery("CREATE TABLE User_Lookup (ID nvarchar(50) NOT NULL, EmailLowered nvarchar(320) NOT NULL PRIMARY KEY, Active bit NOT NULL, Data nvarchar(max) NULL)");
                    legacy.ExecuteQuery("INSERT INTO Transport_Agent_Signatures (ID, TemplateName, SignatureHtml, SignatureText, Active) VALUES (@p1, @p2, @p3, @p4, @p5)", id, "Mobile", "<p>Alice</p>", "Alice", true);
                    legacy.ExecuteQuery("INSERT INTO User_Lookup (ID, EmailLowered, Active) VALUES (@p1, @p2, @p3)", id, "alice.archer@evtalor.test", true);
                }

                Assert.True(store.Upgrade(store.LoadApplicationSettings()));

                var request = new GetSignaturesRequest(RequestSource.TransportAgent, "Alice.Archer@evtalor.test");
                string response = store.HandleGetSignatureRequest(GetSignaturesRequest.Deserialise(request.Serialise()));

                Assert.Contains("<Result>Success</Result>", response);
                Assert.Contains("<HTML>&lt;p&gt;Alice&lt;/p&gt;</HTML>", response);
            }
        }
    }
}
