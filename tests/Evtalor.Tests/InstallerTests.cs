/*
 * Runs installer custom actions with a Session that records properties, messages and log lines.
 * Each test checks the returned ActionResult and the real side effects in the registry, service
 * control, event log sources, files and agents.config. Each test creates its own temporary
 * folders, registry keys or service executables, and most remove what they add in finally blocks.
 * Service tests use executables built at run time by WriteServiceExe, which block forever so a
 * started service stays running until it is stopped. The second class creates and deletes the
 * client access service connection point through the directory fixture.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Threading;
using System.Xml.Linq;
using Evtalor.Common;
using Evtalor.EmailSignatureManager.Shared;
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using Evtalor.ExchangeWebServices;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.ActiveDirectory;
using Evtalor.RuntimeSupport.CustomActions;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Win32;
using Xunit;
using EsmActions = Evtalor.EmailSignatureManager.Installer.CustomActions;
using S365AgentActions = Evtalor.Signature365.ExchangeAgent.Installer.CustomActions;
using EsmAgentActions = Evtalor.EmailSignatureManager.TransportAgent.Installer.CustomActions;
using ConnectorActions = DatabaseConnector.Installer.CustomActions;
using ServiceState = Evtalor.RuntimeSupport.CustomActions.ServiceState;

namespace Evtalor.Tests
{
    /// <summary>Installer custom actions (001-005, 015, 023) run with the Windows Installer stand-in's Session.</summary>
    public class InstallerTests
    {
        /// <summary>
        /// The Mono.Runtime type exists only on Mono; this decides the expected result of
        /// ProcessDataFolder.
        /// </summary>
        private static readonly bool IsMono = Type.GetType("Mono.Runtime") != null;

        private static string NewFolder()
        {
            // A new GUID folder per call keeps tests from touching each other's files.
            string folder = Path.Combine(Path.GetTempPath(), "Evtalor.InstallerTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>Writes a service executable (runs until stopped) with the given file version.</summary>
        private static void WriteServiceExe(string path, string version)
        {
            // The same string becomes the assembly version here and the file version below, which
            // is what upgrade detection reads back.
            var name = new AssemblyName(Path.GetFileNameWithoutExtension(path)) { Version = new Version(version) };
            var assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(name, AssemblyBuilderAccess.Save, Path.GetDirectoryName(path));
            assembly.SetCustomAttribute(new CustomAttributeBuilder(typeof(AssemblyFileVersionAttribute).GetConstructor(new[] { typeof(string) }), new object[] { version }));
            // Builds the Win32 version resource from the assembly attributes, so tools that read
            // file versions see it.
            assembly.DefineVersionInfoResource();
            // The module file name matches the name passed to Save, so everything is written to
            // one executable.
            var type = assembly.DefineDynamicModule(name.Name, Path.GetFileName(path)).DefineType("Service", TypeAttributes.Public);
            var main = type.DefineMethod("Main", MethodAttributes.Public | MethodAttributes.Static, typeof(void), Type.EmptyTypes);
            var il = main.GetILGenerator();
            // Pushes -1 for Thread.Sleep, an infinite wait, so the process runs until it is
            // stopped.
            il.Emit(OpCodes.Ldc_I4_M1);
            il.Emit(OpCodes.Call, typeof(Thread).GetMethod("Sleep", new[] { typeof(int) }));
            il.Emit(OpCodes.Ret);
            type.CreateType();
            assembly.SetEntryPoint(main);
            assembly.Save(Path.GetFileName(path));
        }

        [Fact]
        public void NetCheck_fails_with_a_message_until_the_framework_release_is_in_the_registry()
        {
            const string key = @"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full";
            // The false argument makes the delete quiet when the key is missing, so the test
            // starts with no framework release recorded.
            Registry.LocalMachine.DeleteSubKeyTree(key, false);
            try
            {
                var session = new Session();
                Assert.Equal(ActionResult.Failure, NetCheck.CustomActions.VerifyInstallStateStandalone(session));
                Assert.Equal(ActionResult.Failure, NetCheck.CustomActions.VerifyInstallState(session));
                // Each of the two actions adds its own error naming the framework version, which
                // gives two.
                Assert.Equal(2, session.Messages.Count(m => m.Type == InstallMessage.Error && m.Text.Contains(".NET Framework v4.7.2")));

                using (var full = Registry.LocalMachine.CreateSubKey(key))
                {
                    // Release is written as a DWORD, the value kind the check reads.
                    full.SetValue("Release", 461808, RegistryValueKind.DWord);
                }

                // A new session is used so the empty-messages check sees only this run.
                session = new Session();
                Assert.Equal(ActionResult.Success, NetCheck.CustomActions.VerifyInstallStateStandalone(session));
                Assert.Equal(ActionResult.Success, NetCheck.CustomActions.VerifyInstallState(session));
                Assert.Empty(session.Messages);
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(key, false);
            }
        }

        /// <summary>Makes the ESM database named by the settings (if new) and stores the EWS environment in it.</summary>
        private static void SaveEnvironment(ConfigurationSettings settings, EWSEnvironment environment)
        {
            // The database file is created only on the first call; later calls reuse it and only
            // overwrite the environment.
            if (!File.Exists(settings.DatabaseName))
                DataAccessTests.CreateVistaDBFile(settings.DatabaseName);
            using (var store = new Store(settings))
            {
                // The order matters: open the connection, create the schema, load and upgrade the
                // settings, then save only the EWS environment scope.
                Assert.Equal(OpenConnectionResultFlag.Success, store.OpenConnection(OpenConnectionOptions.Default, null));
                Assert.True(store.CreateNewDatabase());
                var applicationSettings = store.LoadApplicationSettings();
                Assert.True(store.Upgrade(applicationSettings));
                applicationSettings.EWSEnvironment = environment.Serialise(true);
                Assert.True(store.SaveApplicationSettings(applicationSettings, SaveApplicationSettingsScope.EWSEnvironment));
            }
        }

        [Fact]
        public void CheckEnvironmentConfiguration_blocks_the_upgrade_only_for_an_Office_365_setup_and_fails_without_its_database()
        {
            FileInfo settingsFile = ConfigurationSettings.GetDefaultConfigurationFile();
            // Deleting the default file first guarantees the first case finds no configuration.
            settingsFile.Delete();
            try
            {
                var none = new Session();
                Assert.Equal(ActionResult.Success, EsmActions.CheckEnvironmentConfiguration(none));
                Assert.Contains(none.LogLines, l => l.EndsWith("Configuration settings not found; nothing to do"));

                // The database path is in a new empty folder, so opening the connection fails
                // until SaveEnvironment creates the file.
                var settings = new ConfigurationSettings { Type = ConnectionType.VistaDB, DatabaseName = Path.Combine(NewFolder(), "Evtalor.EmailSignatureManager.Database.vdb5") };
                Assert.True(settings.Save());
                var missing = new Session();
                Assert.Equal(ActionResult.Failure, EsmActions.CheckEnvironmentConfiguration(missing));
                Assert.Contains(missing.Messages, m => m.Type == InstallMessage.Error && m.Text.Contains("Failed to open the connection to the ESM database: "));

                SaveEnvironment(settings, new EWSEnvironment { OnPremisesSettings = new OnPremisesSettings() });
                var onPremises = new Session();
                Assert.Equal(ActionResult.Success, EsmActions.CheckEnvironmentConfiguration(onPremises));
                Assert.Empty(onPremises.Messages);

                // The only difference from the case above is that Office 365 settings are added,
                // and that alone turns success into failure.
                SaveEnvironment(settings, new EWSEnvironment { OnPremisesSettings = new OnPremisesSettings(), Office365Settings = Office365Settings.BuildForModernAuthentication() });
                var office365 = new Session();
                Assert.Equal(ActionResult.Failure, EsmActions.CheckEnvironmentConfiguration(office365));
                Assert.Contains(office365.Messages, m => m.Type == InstallMessage.Error && m.Text.Contains("Office 365 and Exchange Online"));
                Assert.Contains(office365.LogLines, l => l.StartsWith("ERROR: ") && l.EndsWith("Office 365 or hosted Exchange detected; installation not permitted"));
            }
            finally
            {
                settingsFile.Delete();
            }
        }

        [Fact]
        public void CreateEventSource_creates_both_service_sources()
        {
            string previous = Environment.GetEnvironmentVariable("MONO_EVENTLOG_TYPE");
            // Under Mono this variable stores event log data as files in the given folder; the old
            // value is restored afterwards.
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + NewFolder());
            try
            {
                Assert.Equal(ActionResult.Success, EsmActions.CreateEventSource(new Session()));

                Assert.True(EventLog.SourceExists("Evtalor Email Signature Manager Service"));
                Assert.True(EventLog.SourceExists("Evtalor Email Signature Manager Client Access Service"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", previous);
            }
        }

        [Fact]
        public void Service_actions_register_start_detect_stop_and_unregister_the_ESM_services()
        {
            string appDir = NewFolder();
            WriteServiceExe(Path.Combine(appDir, "Evtalor.EmailSignatureManager.Service.exe"), "7.2.0.1");
            WriteServiceExe(Path.Combine(appDir, "Evtalor.EmailSignatureManager.ClientAccessService.exe"), "7.2.0.1");
            try
            {
                // Fresh install: nothing registered, then both services registered and started.
                var install = new Session { ["APPDIR"] = appDir };
                Assert.Equal(ActionResult.Success, EsmActions.DetectServiceInstalled(install));
                // The property holds bool.FalseString or bool.TrueString, not a blank or a number.
                Assert.Equal(bool.FalseString, install["SERVICE_WAS_INSTALLED"]);
                // Without REMOVE set, registration installs both services and starts them.
                Assert.Equal(ActionResult.Success, EsmActions.UpdateServiceRegistration(install));
                Assert.Equal(ServiceState.Running, ServiceHelper.GetServiceStatus("EVTALORESMS"));
                Assert.Equal(ServiceState.Running, ServiceHelper.GetServiceStatus("EVTALORESMCAS"));

                // Upgrade: the v7 service is detected and only stopped, not uninstalled.
                var upgrade = new Session { ["APPDIR"] = appDir };
                Assert.Equal(ActionResult.Success, EsmActions.DetectServiceInstalled(upgrade));
                Assert.Equal(bool.TrueString, upgrade["SERVICE_WAS_INSTALLED"]);
                // Detection records the installed path and version, which let the next action
                // choose stopping over uninstalling.
                Assert.Equal(Path.Combine(appDir, "Evtalor.EmailSignatureManager.Service.exe"), upgrade["ORIGINAL_SERVICE_PATH"]);
                Assert.Equal("7.2.0.1", upgrade["ORIGINAL_SERVICE_VERSION"]);
                Assert.Equal(ActionResult.Success, EsmActions.StopOrUninstallServices(upgrade));
                // Because a v7 service was detected, the services are only stopped and
                // SERVICE_UNINSTALLED stays false.
                Assert.Equal(bool.FalseString, upgrade["SERVICE_UNINSTALLED"]);
                Assert.Equal(ServiceState.Stopped, ServiceHelper.GetServiceStatus("EVTALORESMS"));
                Assert.Equal(ServiceState.Stopped, ServiceHelper.GetServiceStatus("EVTALORESMCAS"));

                // Removal: both services are unregistered.
                var removal = new Session { ["APPDIR"] = appDir, ["REMOVE"] = "ALL" };
                // REMOVE=ALL makes the same registration action unregister instead of install.
                Assert.Equal(ActionResult.Success, EsmActions.UpdateServiceRegistration(removal));
                Assert.False(ServiceHelper.IsServiceInstalled("EVTALORESMS"));
                Assert.False(ServiceHelper.IsServiceInstalled("EVTALORESMCAS"));
            }
            finally
            {
                // These run even if an assert fails partway, so no service is left registered.
                ServiceHelper.Uninstall("EVTALORESMS");
                ServiceHelper.Uninstall("EVTALORESMCAS");
            }
        }

        [Fact]
        public void Database_connector_actions_register_start_and_stop_its_service()
        {
            string appDir = NewFolder();
            WriteServiceExe(Path.Combine(appDir, "Evtalor.Signature365.DatabaseConnector.Service.exe"), "1.0.0.0");
            try
            {
                var session = new Session { ["APPDIR"] = appDir };
                // Called before anything is registered, this still succeeds.
                Assert.Equal(ActionResult.Success, ConnectorActions.CheckServiceRunning(session));
                Assert.Equal(ActionResult.Success, ConnectorActions.UpdateServiceRegistration(session));
                Assert.Equal(ActionResult.Success, ConnectorActions.StartService(session));
                Assert.Equal(ServiceState.Running, ServiceHelper.GetServiceStatus("SIGNATURE365DCS"));

                // With the service running, the check stops it and records that in
                // SERVICE_WAS_STOPPED.
                Assert.Equal(ActionResult.Success, ConnectorActions.CheckServiceRunning(session));
                Assert.Equal(bool.TrueString, session["SERVICE_WAS_STOPPED"]);
                Assert.Equal(ServiceState.Stopped, ServiceHelper.GetServiceStatus("SIGNATURE365DCS"));
            }
            finally
            {
                ServiceHelper.Uninstall("SIGNATURE365DCS");
            }
        }

        [Fact]
        public void Data_folder_is_prepared_and_the_deployment_folder_backed_up()
        {
            string appDir = NewFolder();
            // The backup folder already holds an old subfolder, so the test can check that the old
            // backup is replaced rather than merged.
            Directory.CreateDirectory(Path.Combine(appDir, "DeploymentBackup", "old"));
            Directory.CreateDirectory(Path.Combine(appDir, "Deployment"));
            File.WriteAllText(Path.Combine(appDir, "Deployment", "signature.htm"), "current");
            var session = new Session { ["APPDIR"] = appDir };

            // Deployment's contents become the new DeploymentBackup and the earlier backup content
            // is gone.
            Assert.Equal(ActionResult.Success, EsmActions.RenameDeploymentFolder(session));
            Assert.False(Directory.Exists(Path.Combine(appDir, "Deployment")));
            Assert.True(File.Exists(Path.Combine(appDir, "DeploymentBackup", "signature.htm")));
            Assert.False(Directory.Exists(Path.Combine(appDir, "DeploymentBackup", "old")));

            // The folder is created; Mono has no file ACLs, so setting its permissions fails there.
            ActionResult result = EsmActions.ProcessDataFolder(session);
            // The folder is checked before the result, so creation is confirmed even where the
            // permission step fails.
            Assert.True(Directory.Exists(WorkingFolder.StandardDataFolder.FullName));
            Assert.Equal(IsMono ? ActionResult.Failure : ActionResult.Success, result);
        }

        [Fact]
        public void Transport_agent_is_installed_enabled_kept_and_re_registered_through_the_Exchange_shell()
        {
            string exchange = NewFolder(), appDir = NewFolder(), movedDir = NewFolder();
            File.WriteAllText(Path.Combine(appDir, "s365ea.dll"), "agent");
            File.WriteAllText(Path.Combine(movedDir, "s365ea.dll"), "agent");
            string agentsConfig = Path.Combine(exchange, "TransportRoles", "Shared", "agents.config");
            // The XML is loaded again on every call, so each check sees the file as the last
            // action left it.
            Func<XElement[]> agents = () => XDocument.Load(agentsConfig).Descendants("agent").ToArray();

            // The Exchange install path in the registry tells the action where to find
            // agents.config.
            using (var setup = Registry.LocalMachine.CreateSubKey(@"Software\Microsoft\ExchangeServer\v15\Setup"))
            {
                setup.SetValue("MsiInstallPath", exchange);
            }
            try
            {
                // The first run adds one enabled agent pointing at the DLL in APPDIR.
                Assert.Equal(ActionResult.Success, S365AgentActions.UpdateTransportAgentRegistration(new Session { ["APPDIR"] = appDir }));
                var agent = Assert.Single(agents());
                Assert.Equal("Evtalor Signature 365 Exchange Agent", (string)agent.Attribute("name"));
                Assert.Equal(Path.Combine(appDir, "s365ea.dll"), (string)agent.Attribute("assemblyPath"));
                Assert.Equal("true", (string)agent.Attribute("enabled"));

                // A correct registration is left as it is.
                var repair = new Session { ["APPDIR"] = appDir };
                Assert.Equal(ActionResult.Success, S365AgentActions.UpdateTransportAgentRegistration(repair));
                // The log line shows the second run found the registration correct and left it
                // alone.
                Assert.Contains("The registration status of the Transport Agent is CorrectlyRegistered", repair.LogLines);

                // Installed elsewhere: removed and registered again with the new path.
                Assert.Equal(ActionResult.Success, S365AgentActions.UpdateTransportAgentRegistration(new Session { ["APPDIR"] = movedDir }));
                // A single entry with the new path shows the old registration was removed, not
                // duplicated.
                Assert.Equal(Path.Combine(movedDir, "s365ea.dll"), (string)Assert.Single(agents()).Attribute("assemblyPath"));

                // Uninstall removes it.
                Assert.Equal(ActionResult.Success, S365AgentActions.UpdateTransportAgentRegistration(new Session { ["APPDIR"] = movedDir, ["AI_INSTALL_MODE"] = "Remove" }));
                Assert.Empty(agents());
            }
            finally
            {
                // Deletes the whole ExchangeServer tree, not just the Setup key this test created.
                Registry.LocalMachine.DeleteSubKeyTree(@"Software\Microsoft\ExchangeServer", false);
            }
        }

        [Fact]
        public void Exchange_transport_service_is_stopped_and_started_again()
        {
            string appDir = NewFolder();
            WriteServiceExe(Path.Combine(appDir, "MSExchangeTransport.exe"), "15.0.0.0");
            try
            {
                // Registered as an auto-start service through the Session helper, then started, so
                // the stop action has a running service to act on.
                Assert.Equal(UpdateServiceRegistrationResult.Registered, new Session { ["APPDIR"] = appDir }.UpdateServiceRegistration("MSExchangeTransport", "MSExchangeTransport.exe", "Microsoft Exchange Transport", "", ServiceBootFlag.AutoStart));
                Assert.True(ServiceHelper.StartService("MSExchangeTransport"));

                // Stopping uses the ESM agent's action and starting uses the Signature 365 agent's
                // action, so both sets are shown to work on the same service.
                Assert.Equal(ActionResult.Success, EsmAgentActions.StopMSExchangeTransportService(new Session()));
                Assert.Equal(ServiceState.Stopped, ServiceHelper.GetServiceStatus("MSExchangeTransport"));

                Assert.Equal(ActionResult.Success, S365AgentActions.StartMSExchangeTransportService(new Session()));
                Assert.Equal(ServiceState.Running, ServiceHelper.GetServiceStatus("MSExchangeTransport"));
            }
            finally
            {
                ServiceHelper.Uninstall("MSExchangeTransport");
            }
        }

        [Fact]
        public void Exchange_transport_service_actions_fail_without_a_message_when_it_is_not_installed()
        {
            // Each set's action is used once, and neither finds the service.
            var stop = new Session();
            Assert.Equal(ActionResult.Failure, S365AgentActions.StopMSExchangeTransportService(stop));
            var start = new Session();
            Assert.Equal(ActionResult.Failure, EsmAgentActions.StartMSExchangeTransportService(start));

            foreach (var session in new[] { stop, start })
            {
                Assert.Contains(session.LogLines, l => l.Contains("Service MSExchangeTransport was not found"));
                // The missing service is only logged; no message reaches the installer UI.
                Assert.Empty(session.Messages);
            }
        }

        [Fact]
        public void Transport_agent_DLL_check_passes_without_asking_when_IIS_holds_no_lock()
        {
            string appDir = NewFolder();
            File.WriteAllText(Path.Combine(appDir, "s365ea.dll"), "agent");
            // Any prompt would be answered No; success with no messages shows no prompt was
            // needed.
            var session = new Session { ["APPDIR"] = appDir, UserInterface = m => MessageResult.No };

            Assert.Equal(ActionResult.Success, S365AgentActions.CheckAndReleaseTransportAgentDLL(session));

            Assert.Contains("There were no locks found in the Transport Agent DLL", session.LogLines);
            Assert.Empty(session.Messages);
        }
    }

    /// <summary>001's service connection point actions against the directory stand-in: the SCP under this machine's computer account.</summary>
    public class ServiceConnectionPointTests : IClassFixture<DirectoryServerFixture>
    {
        /// <summary>
        /// Only ImagePath is written here, and the SCP actions read the client access service's
        /// location from it.
        /// </summary>
        private const string CasService = @"SYSTEM\CurrentControlSet\Services\EVTALORESMCAS";

        /// <summary>
        /// Taking the fixture ensures the directory is running before these tests.
        /// </summary>
        public ServiceConnectionPointTests(DirectoryServerFixture directory)
        {
        }

        [Fact]
        public void Client_access_service_connection_point_is_created_under_this_computer_updated_and_deleted()
        {
            // Lists the bindings published in the domain under the client access SCP GUID.
            List<string> Bindings() => ActiveDirectoryUtilities.GetGenericServiceConnectionPointsInDomain("evtalor.test", ApplicationConstants.EmailSignatureManager.CLIENT_ACCESS_SERVICE_SCP_GUID);
            using (RegistryKey service = Registry.LocalMachine.CreateSubKey(CasService))
                service.SetValue("ImagePath", "/opt/esm/Evtalor.EmailSignatureManager.ClientAccessService.exe");
            try
            {
                Assert.Equal(ActionResult.Success, EsmActions.CreateServiceConnectionPoint(new Session()));
                // A second create leaves a single binding, built from the lower-cased machine name
                // and the domain.
                Assert.Equal(ActionResult.Success, EsmActions.CreateServiceConnectionPoint(new Session()));
                Assert.Equal(new[] { "cas://" + Environment.MachineName.ToLowerInvariant() + ".evtalor.test" }, Bindings());

                // Deleting removes the SCP, so no bindings remain.
                Assert.Equal(ActionResult.Success, EsmActions.DeleteServiceConnectionPoint(new Session()));
                Assert.Empty(Bindings());
            }
            finally
            {
                // Removes the service key that the test created for the SCP actions.
                Registry.LocalMachine.DeleteSubKeyTree(CasService, false);
            }
        }
    }
}
