using System;
using System.IO;
using System.Linq;
using Evtalor.EmailSignatureManager.Shared;
using Evtalor.EmailSignatureManager.Shared.ClientServer;
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using Evtalor.EmailSignatureManager.Shared.Models;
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
        private Store NewStore()
        {
            var store = new Store(Settings());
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
                Assert.Equal(new Version(8, 0, 0), oldest.SettingsVersion);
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
    }
}
