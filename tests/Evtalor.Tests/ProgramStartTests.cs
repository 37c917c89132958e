/*
 * Starts the service and the Client Access Service, in-process and as separate processes, against
 * a shared environment, and checks what they answer and deploy. ProgramStartFixture, created once
 * for the test class by xUnit, builds that environment: a directory server, an EWS server with two
 * mailboxes, a database with a settings file naming it, application settings pointing at both
 * servers, one template and a deployment record for each user. Before starting a program, each
 * test writes a free port into the program's HKLM key and then talks to it over TCP on 127.0.0.1.
 * Deployment cycles run through DeployUnderEvaluation, which keeps an evaluation licence in force
 * only for the length of the call.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Evtalor.EmailSignatureManager.ClientAccessService;
using Evtalor.EmailSignatureManager.Service;
using Evtalor.EmailSignatureManager.Shared;
using Evtalor.EmailSignatureManager.Shared.ClientServer;
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using Evtalor.EmailSignatureManager.Shared.Models;
using Evtalor.EmailSignatureManager.Shared.Service;
using Evtalor.ExchangeWebServices;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.ActiveDirectory;
using Evtalor.Licensing;
using Evtalor.Stubs.Exchange;
using Independentsoft.Exchange;
using Microsoft.Win32;
using Xunit;

namespace Evtalor.Tests
{
    /// <summary>
    /// What both programs start from: a VistaDB-type store (the SQLite stand-in) whose settings point at the directory
    /// stand-in and the EWS stand-in, a settings file naming the store, and the ports in the services' registry keys.
    /// </summary>
    public sealed class ProgramStartFixture : IDisposable
    {
        /// <summary>
        /// HKLM keys where the programs find their address and port; the log test also puts the
        /// Client Access Service's logging settings there. Dispose deletes both keys.
        /// </summary>
        internal const string ServiceKey = @"SOFTWARE\Evtalor\Email Signature Manager Service";
        internal const string CasKey = @"SOFTWARE\Evtalor\Email Signature Manager Client Access Service";
        /// <summary>
        /// Mail addresses of the two directory users who get mailboxes and deployment records.
        /// </summary>
        internal const string Alice = "alice.archer@evtalor.test";
        internal const string Bob = "bob.baker@evtalor.test";

        /// <summary>
        /// A unique temp folder for each fixture, holding the database and the settings file;
        /// Dispose removes it.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "evtalor-starts-" + Guid.NewGuid().ToString("N"));

        public ProgramStartFixture()
        {
            System.IO.Directory.CreateDirectory(_folder);
            Ldap = new DirectoryServerFixture();
            Exchange = new EwsServer();
            AliceMailbox = Exchange.AddMailbox(Alice);
            Exchange.AddMailbox(Bob);

            // The settings file holds only the serialised database settings; every program, and
            // OpenStore, finds the store through it.
            var database = new DatabaseSettings { Type = ConnectionType.VistaDB, DatabaseName = Path.Combine(_folder, "store.vdb") };
            SettingsFile = Path.Combine(_folder, "Evtalor.EmailSignatureManager.Settings.xml");
            File.WriteAllText(SettingsFile, database.Serialise());
            // The database file is created first, and the store then builds its tables in it.
            DataAccessTests.CreateVistaDBFile(database.DatabaseName);

            using (Store store = OpenStore())
            {
                // CreateNewDatabase has to succeed before LoadApplicationSettings has anything to
                // read; Upgrade is then given those freshly loaded settings.
                Assert.True(store.CreateNewDatabase());
                Assert.True(store.Upgrade(store.LoadApplicationSettings()));

                ApplicationSettings settings = store.LoadApplicationSettings();
                // The directory search configuration comes from the directory fixture, so FindUser
                // and the programs search the same server.
                settings.ADSearchConfiguration = Ldap.Search.Serialise(true);
                // A fixed EWS URL with every discovery lookup turned off sends each EWS call
                // straight to the fixture's server.
                var onPremises = new OnPremisesSettings { FixedEwsUrl = Exchange.Url, NoScpLookup = true, NoHttpRedirect = true, NoHttpsAutoDiscoverDomain = true, NoHttpsRootDomain = true, NoSrvLookup = true };
                settings.EWSEnvironment = new EWSEnvironment { OnPremisesSettings = onPremises }.Serialise(true);
                Assert.True(store.SaveApplicationSettings(settings, SaveApplicationSettingsScope.All));

                // Alice's and Bob's own deployment records: one signature as default, OWA and mobile signature.
                var signature = new Signature { Name = "Standard", HTML = "<p>{FIRSTNAME} {LASTNAME}</p>", Text = "{FIRSTNAME} {LASTNAME}" };
                // Saved first; the records below refer to it by signature.Id.
                Assert.True(store.SaveTemplate(signature, false));
                ADUser[] people = { AliceUser(), FindUser(Bob) };
                foreach (ADUser person in people)
                {
                    User user = User.BuildUser(person);
                    // The default, reply-forward, OWA and mobile signatures all refer to the one
                    // template.
                    var data = new DeploymentData { DefaultSignature = signature.Id, ReplyForwardSignature = signature.Id, OWADefaultSignature = signature.Id, MobileSignature = signature.Id };
                    data.SetTemplates(new Template[] { signature });
                    user.SetDeploymentData(data);
                    // One user record is saved for each of the two users; any other directory user
                    // has none.
                    Assert.True(store.SaveUser(user));
                }
            }
        }

        public DirectoryServerFixture Ldap { get; }

        public EwsServer Exchange { get; }

        public EwsMailbox AliceMailbox { get; }

        public string SettingsFile { get; }

        /// <summary>
        /// Opens a new store from the settings file on each call; the caller owns and disposes it,
        /// and a failed connection fails the test here.
        /// </summary>
        public Store OpenStore()
        {
            var store = new Store(DatabaseSettings.Deserialise(File.ReadAllText(SettingsFile)));
            Assert.Equal(OpenConnectionResultFlag.Success, store.OpenConnection(null));
            return store;
        }

        public ADUser AliceUser() => FindUser(Alice);

        /// <summary>
        /// Looks the user up by mail through the fixture's directory search; Single throws if the
        /// search finds no user or more than one.
        /// </summary>
        public ADUser FindUser(string mail) => ActiveDirectoryUtilities.SearchForUsers(Ldap.Search, mail, null, null, 1, false).Single();

        /// <summary>Points a program's registry key at 127.0.0.1 and a free port, and returns the port.</summary>
        public static int UseFreePort(string key)
        {
            // Listening on port 0 lets the system choose a free port; the listener is stopped
            // straight away so the program can bind that port itself.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            // Written before the program starts, so the program finds this address and DWord port
            // in its key.
            using (RegistryKey values = Registry.LocalMachine.CreateSubKey(key))
            {
                values.SetValue("IP Address", "127.0.0.1");
                values.SetValue("Port", port, RegistryValueKind.DWord);
            }

            return port;
        }

        public void Dispose()
        {
            Registry.LocalMachine.DeleteSubKeyTree(ServiceKey, false);
            Registry.LocalMachine.DeleteSubKeyTree(CasKey, false);
            Exchange.Dispose();
            Ldap.Dispose();
            // Errors while deleting the folder are ignored so that they can't fail the run.
            try { System.IO.Directory.Delete(_folder, true); } catch { }
        }
    }

    public class ProgramStartTests : IClassFixture<ProgramStartFixture>
    {
        /// <summary>
        /// Upper bound for every wait in these tests: on an event, a socket reply or a log line.
        /// </summary>
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(30);
        /// <summary>
        /// Passed to the loaded settings before each deployment cycle, and used for the tests' own
        /// EWS mailbox calls.
        /// </summary>
        private static readonly NetworkCredential EwsAccount = new NetworkCredential("esmservice", "Passw0rd!", "EVTALOR");
        private readonly ProgramStartFixture _fixture;

        public ProgramStartTests(ProgramStartFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public void Service_answers_its_status_to_ServiceConnection()
        {
            ProgramStartFixture.UseFreePort(ProgramStartFixture.ServiceKey);
            using (var service = new EmailSignatureManagerService(_fixture.SettingsFile))
            using (var connection = new ServiceConnection(false, isServiceInstalled: true))
            {
                Assert.True(service.Start());

                ServiceStatus status = null;
                var received = new ManualResetEvent(false);
                // The handler stores the status and sets the event the test thread waits on. It is
                // subscribed before connection.Start, so the first status can't arrive before
                // anyone is listening.
                connection.ServiceStatusChanged += (s, e) => { status = e.Status; received.Set(); };
                connection.Start();

                // WaitOne returns false if no status arrives within Timeout, and the test fails
                // with the given message.
                Assert.True(received.WaitOne(Timeout), "no status from the service");
                Assert.Equal(ServiceState.Idle, status.State);
                Assert.True(status.IsRunning);
            }
        }

        [Fact]
        public void Unlicensed_service_refuses_to_deploy_and_deploys_nothing()
        {
            int port = ProgramStartFixture.UseFreePort(ProgramStartFixture.ServiceKey);
            // The request count is taken before the service starts; an unchanged count afterwards
            // shows the service sent nothing to Exchange.
            int requestsBefore = _fixture.Exchange.Requests.Count;
            using (var service = new EmailSignatureManagerService(_fixture.SettingsFile))
            {
                // No evaluation licence is put in force here, so the started service is
                // unlicensed.
                Assert.True(service.Start());
                Assert.False(service.IsLicensed);

                ServiceCommandResponse single = Send(port, ServiceCommandRequest.Build(ServiceCommand.UpdateSingleUser, ProgramStartFixture.Alice));
                Assert.Equal(ServiceCommandResult.OtherError, single.Result);
                // The single-user refusal names the user by the display name read from the
                // directory.
                Assert.Equal("User 'Alice Archer' is not licensed.", single.Message);

                ServiceCommandResponse all = Send(port, ServiceCommandRequest.Build(ServiceCommand.DeployGenerateAllUsers));
                Assert.Equal(ServiceCommandResult.OtherError, all.Result);
                Assert.Equal("The service is not licensed.", all.Message);
            }

            Assert.Equal(requestsBefore, _fixture.Exchange.Requests.Count);
        }

        [Fact]
        public void Deployment_cycle_deploys_all_users_and_one_user_to_mailbox_OWA_mobile_and_status()
        {
            ADUser alice = _fixture.AliceUser();
            using (Store store = _fixture.OpenStore())
            {
                // Deploys all users in one cycle. Deployments are listed as domain\account:result
                // and sorted before the comparison.
                Assert.Equal(TemplatesWorkResult.Success, DeployUnderEvaluation(store, settings => SignRuntime.DeployAndGenerateSignatures(store, settings, 0)));
                // A third directory user has no record saved by the fixture and is expected as
                // Skipped.
                Assert.Equal(new[] { @"EVTALOR\aarcher:OK", @"EVTALOR\bbaker:OK", @"EVTALOR\ccole:Skipped" }, store.LoadDeployments().Select(d => d.Id + ":" + d.OverallResult).OrderBy(d => d));
                Assert.Equal(TemplatesWorkResult.Success, DeployUser(store, alice));

                // The signature settings went to the mailbox as its hidden item, the signature to OWA.
                Assert.Contains(_fixture.Exchange.Requests, r => r.Contains("EmailSignatureManager.Signatures.Settings"));
                // OWA's options are kept as a user configuration whose key ends in OWA.UserOptions
                // and whose value holds the signature HTML with the user's name filled in.
                Assert.Contains(_fixture.AliceMailbox.UserConfigurations, c => c.Key.EndsWith("/OWA.UserOptions") && c.Value.ToString().Contains("signaturehtml") && c.Value.ToString().Contains("Alice Archer"));

                // Deployed again, OWA's options are updated under the name read back from Exchange.
                Assert.Equal(TemplatesWorkResult.Success, DeployUser(store, alice));
                // The second deployment has to update the OWA configuration that the first one
                // created.
                Assert.Contains(_fixture.Exchange.Requests, r => r.Contains("UpdateUserConfiguration") && r.Contains("Name=\"OWA.UserOptions\""));

                // The mobile signature is in the store for the transport agent; the status records the deployment.
                Assert.Contains("Alice Archer", store.HandleGetSignatureRequest(new GetSignaturesRequest(RequestSource.TransportAgent, ProgramStartFixture.Alice)));
                // LoadDeployment reads back the overall result the cycle recorded for Alice.
                Assert.Equal(DeploymentStatusResult.OK, store.LoadDeployment(alice).OverallResult);
            }
        }

        [Fact]
        public void Deployment_cycle_records_OWA_signatures_leaves_unchanged_ones_alone_when_asked_and_stores_the_log_the_agent_left_in_the_mailbox()
        {
            ADUser[] users = { _fixture.AliceUser(), _fixture.FindUser(ProgramStartFixture.Bob) };
            // Calls the store's non-public GetOWASignature through reflection to read what was
            // recorded for a user's OWA signature.
            LookupOWASignatureResult Recorded(Store store, ADUser user) => (LookupOWASignatureResult)Internals.Call(typeof(Store), store, "GetOWASignature", user, false);
            // Counts the requests that update OWA options, which measures how many OWA writes the
            // cycles made.
            int OwaUpdates() => _fixture.Exchange.Requests.Count(r => r.Contains("UpdateUserConfiguration") && r.Contains("Name=\"OWA.UserOptions\""));
            TemplatesWorkResult DeployModifiedOnly(Store store) => DeployUnderEvaluation(store, settings =>
            {
                // With OnlyWriteModifiedTemplates set, the test expects OWA writes only after the
                // template has changed.
                settings.OnlyWriteModifiedTemplates = true;
                return SignRuntime.DeployAndGenerateSignatures(store, settings, 0);
            });

            // Twice Bob's PC could not reach the Client Access Service, so its agent left its log in his mailbox, the later in place of the earlier.
            foreach (string text in new[] { "Failed.", "Installed 'Standard' to Bob's Outlook." })
            {
                var log = new SubmitDeploymentLogRequest(RequestSource.DeploymentAgent, TemplatesWorkResult.Success,
                    new UserDeployment.DeploymentInformation(users[1], new DeploymentData()), "UPN:" + users[1].UserPrincipalName, text);
                // Written into the mailbox directly through EWS, the way an agent does when it
                // can't reach the Client Access Service.
                Assert.True(new Service(_fixture.Exchange.Url, EwsAccount).WriteSubmitLogRequestToMailbox(ProgramStartFixture.Bob, log));
            }

            using (Store store = _fixture.OpenStore())
            {
                // A full cycle records both users' OWA signatures and reads the log from Bob's
                // mailbox.
                Assert.Equal(TemplatesWorkResult.Success, DeployUnderEvaluation(store, settings => SignRuntime.DeployAndGenerateSignatures(store, settings, 0)));
                Assert.All(users, user => Assert.True(Recorded(store, user).LastInstallResult));
                Assert.Contains("Bob Baker", Recorded(store, users[1]).Signature.Html);
                // The cycle takes the later log from the mailbox and stores its text as the
                // deployment's agent result.
                Assert.Contains("Installed 'Standard' to Bob's Outlook.", store.LoadDeployment(users[1]).AgentResult.Text);

                // Only modified signatures to OWA: both are left alone until the template changes.
                int updates = OwaUpdates();
                Assert.Equal(TemplatesWorkResult.Success, DeployModifiedOnly(store));
                // No template changed, so the number of OWA updates stays the same.
                Assert.Equal(updates, OwaUpdates());

                Template standard = store.LoadTemplates().Single(t => t.Name == "Standard");
                string html = standard.HTML;
                // Appending a paragraph changes the template that both users' OWA signatures come
                // from.
                standard.HTML += "<p>Sales</p>";
                Assert.True(store.SaveTemplate(standard, false));
                try
                {
                    Assert.Equal(TemplatesWorkResult.Success, DeployModifiedOnly(store));
                    // One update per user: two users, two more requests.
                    Assert.Equal(updates + 2, OwaUpdates());
                    Assert.All(users, user => Assert.Contains("Sales", Recorded(store, user).Signature.Html));
                }
                finally
                {
                    // The fixture is shared, so the template's HTML is put back for the other
                    // tests even when an assertion fails.
                    standard.HTML = html;
                    store.SaveTemplate(standard, false);
                }
            }
        }

        [Fact]
        public void Client_access_service_answers_signatures_log_and_configuration()
        {
            int port = ProgramStartFixture.UseFreePort(ProgramStartFixture.CasKey);
            ADUser alice = _fixture.AliceUser();
            using (Store store = _fixture.OpenStore())
            {
                // Alice is deployed first, so the Client Access Service has signatures to return
                // for her.
                Assert.Equal(TemplatesWorkResult.Success, DeployUser(store, alice));
            }

            using (var cas = new ClientAccessService(_fixture.SettingsFile))
            {
                Assert.True(cas.Start());

                // The signature request carries the user's UPN as well as the mail address.
                var signatures = new GetSignaturesRequest(RequestSource.DeploymentAgent, ProgramStartFixture.Alice) { UserPrincipalName = alice.UserPrincipalName };
                Assert.Contains("Alice Archer", CommsHelper.SendAndReceiveWithServer("127.0.0.1", port, Timeout, signatures.Serialise()));

                var info = new UserDeployment.DeploymentInformation(alice, new DeploymentData());
                var log = new SubmitDeploymentLogRequest(RequestSource.DeploymentAgent, TemplatesWorkResult.Success, info, null, "Installed 'Standard' to Outlook.");
                // Any non-empty reply is accepted here; the stored log is checked after the
                // service has stopped.
                Assert.False(string.IsNullOrEmpty(CommsHelper.SendAndReceiveWithServer("127.0.0.1", port, Timeout, log.Serialise())));

                // ReturnDatabaseSettings asks for the database settings to be included in the
                // configuration reply.
                var configuration = new GetConfigurationRequest(RequestSource.DeploymentAgent, "agent.exe", new Version(5, 0)) { ReturnDatabaseSettings = true };
                Assert.Contains("<DatabaseSettings>", CommsHelper.SendAndReceiveWithServer("127.0.0.1", port, Timeout, configuration.Serialise()));
            }

            using (Store store = _fixture.OpenStore())
            {
                // A freshly opened store shows the log that the Client Access Service stored.
                Assert.Contains("Installed 'Standard' to Outlook.", store.LoadDeployment(alice).AgentResult.Text);
            }
        }

        [Fact]
        public void Client_access_service_tells_an_unknown_user_to_remove_signatures()
        {
            int port = ProgramStartFixture.UseFreePort(ProgramStartFixture.CasKey);
            using (var cas = new ClientAccessService(_fixture.SettingsFile))
            {
                Assert.True(cas.Start());

                // An address that has no deployment record.
                var request = new GetSignaturesRequest(RequestSource.DeploymentAgent, "nobody@evtalor.test");
                string reply = CommsHelper.SendAndReceiveWithServer("127.0.0.1", port, Timeout, request.Serialise());

                Assert.Contains("DefaultResponseRemoveSignatures", reply);
            }
        }

        [Fact]
        public void Service_finds_no_user_for_a_blank_name()
        {
            int port = ProgramStartFixture.UseFreePort(ProgramStartFixture.ServiceKey);
            using (var service = new EmailSignatureManagerService(_fixture.SettingsFile))
            {
                Assert.True(service.Start());
                // An empty name is answered as not found, with the name shown empty between the
                // quotes.
                Assert.Equal("User '' was not found.", Send(port, ServiceCommandRequest.Build(ServiceCommand.UpdateSingleUser, "")).Message);
            }
        }

        [Fact]
        public void Programs_write_debug_lines_to_the_log_file_of_their_command_line_or_registry_key()
        {
            // The log files go into the fixture's folder, next to the settings file.
            string folder = Path.GetDirectoryName(_fixture.SettingsFile);

            string serviceLog = Path.Combine(folder, "service.log");
            ProgramStartFixture.UseFreePort(ProgramStartFixture.ServiceKey);
            // The service gets verbose logging and its log file from the command line; the quotes
            // keep a path containing spaces as one argument.
            AssertDebugLinesWritten(typeof(EmailSignatureManagerService), serviceLog, "/verbose", "\"/LogFile=" + serviceLog + "\"");

            string casLog = Path.Combine(folder, "cas.log");
            ProgramStartFixture.UseFreePort(ProgramStartFixture.CasKey);
            // The Client Access Service gets the same two settings from its registry key instead
            // of the command line.
            using (RegistryKey values = Registry.LocalMachine.CreateSubKey(ProgramStartFixture.CasKey))
            {
                values.SetValue("Verbose Logging", 1, RegistryValueKind.DWord);
                values.SetValue("Log File", casLog);
            }
            AssertDebugLinesWritten(typeof(ClientAccessService), casLog);
        }

        /// <summary>Runs a program's exe as its users do (mono, /settings=…) and waits for a debug line in the log file.</summary>
        private void AssertDebugLinesWritten(Type program, string logFile, params string[] args)
        {
            // Runs the program's own assembly under mono, with the settings file and the extra
            // arguments.
            var start = new ProcessStartInfo("mono", "\"" + program.Assembly.Location + "\" \"/settings=" + _fixture.SettingsFile + "\" " + string.Join(" ", args))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            using (Process process = Process.Start(start))
            {
                // Reading standard output asynchronously keeps the pipe drained, so the program
                // doesn't block while writing to it.
                process.BeginOutputReadLine();
                try
                {
                    DateTime end = DateTime.Now + Timeout;
                    // Polls every 200 ms until a debug line appears, Timeout passes or the process
                    // exits; the assertion that follows decides the result.
                    while (!ReadShared(logFile).Contains("[DBG]") && DateTime.Now < end && !process.HasExited)
                        Thread.Sleep(200);
                    Assert.Contains("[DBG]", ReadShared(logFile));
                }
                finally
                {
                    // The finally block kills a program that is still running, so no process
                    // outlives the test.
                    if (!process.HasExited)
                        process.Kill();
                }
            }
        }

        [Fact]
        public void Client_access_service_signatures_are_deployed_into_each_users_Outlook()
        {
            int port = ProgramStartFixture.UseFreePort(ProgramStartFixture.CasKey);
            ADUser alice = _fixture.AliceUser();
            ADUser bob = _fixture.FindUser(ProgramStartFixture.Bob);
            // older is read from Alice's mailbox between her two deployments, so it predates what
            // the second deployment writes.
            GetSignaturesResponse older;
            using (Store store = _fixture.OpenStore())
            {
                Assert.Equal(TemplatesWorkResult.Success, DeployUser(store, alice));
                // What Alice's PC would read from her mailbox before the next cycle.
                older = new Service(_fixture.Exchange.Url, EwsAccount).ReadSignatureResponseFromMailbox(ProgramStartFixture.Alice, alice.UserPrincipalName);
                Assert.Equal(TemplatesWorkResult.Success, DeployUser(store, alice));
                Assert.Equal(TemplatesWorkResult.Success, DeployUser(store, bob));
            }

            using (var cas = new ClientAccessService(_fixture.SettingsFile))
            {
                Assert.True(cas.Start());
                // Sends a signature request for a mail address and UPN to the Client Access
                // Service and deserialises the reply.
                GetSignaturesResponse Ask(string mail, string upn) => GetSignaturesResponse.Deserialise(CommsHelper.SendAndReceiveWithServer("127.0.0.1", port, Timeout,
                    new GetSignaturesRequest(RequestSource.DeploymentAgent, mail) { UserPrincipalName = upn }.Serialise()), null, false);

                using (var pc = new SeededOutlookProfile(ProgramStartFixture.Bob))
                {
                    Assert.Equal(TemplatesWorkResult.Success, pc.Deploy(Ask(ProgramStartFixture.Bob, bob.UserPrincipalName), ConnectionType.ClientAccessService).Result);
                    // The HTML signature is read as Windows-1252 and the text signature as UTF-16,
                    // the encodings the test expects the files to be written in.
                    Assert.Contains("Bob Baker", File.ReadAllText(pc.Signature("Standard.htm"), Encoding.GetEncoding(1252)));
                    Assert.Equal("Standard", pc.Account.NewSignature);
                }

                using (var pc = new SeededOutlookProfile(ProgramStartFixture.Alice))
                {
                    Assert.Equal(TemplatesWorkResult.Success, pc.Deploy(Ask(ProgramStartFixture.Alice, alice.UserPrincipalName), ConnectionType.ClientAccessService).Result);
                    Assert.StartsWith("Alice Archer", File.ReadAllText(pc.Signature("Standard.txt"), Encoding.Unicode));
                    Assert.Equal("Standard", pc.Account.NewSignature);

                    // The mailbox's older settings are refused and change nothing.
                    DateTime written = File.GetLastWriteTimeUtc(pc.Signature("Standard.htm"));
                    DeployTemplatesToCurrentUserResult refused = pc.Deploy(older, ConnectionType.ExchangeWebServices);
                    // The older mailbox response is refused as out of date, and the unchanged
                    // write time shows that no signature file was touched.
                    Assert.Equal(PreventDeployTemplatesReason.SignaturesOutOfDate, refused.Reason);
                    Assert.Equal(written, File.GetLastWriteTimeUtc(pc.Signature("Standard.htm")));

                    // The Client Access Service tells a user it has no deployment for to remove the signatures.
                    Assert.Equal(TemplatesWorkResult.Success, pc.Deploy(Ask("nobody@evtalor.test", null), ConnectionType.ClientAccessService).Result);
                    // The reply for an unknown user removed the signature files and cleared the
                    // account's new-message signature.
                    Assert.Empty(pc.Signatures.GetFiles("Standard.*"));
                    Assert.True(string.IsNullOrEmpty(pc.Account.NewSignature));
                }
            }
        }

        private static string ReadShared(string file)
        {
            // A missing file reads as empty, so polling simply continues until the program creates
            // the file.
            if (!File.Exists(file))
                return "";
            // FileShare.ReadWrite allows the file to be read while the program still has it open
            // for writing.
            using (var reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                return reader.ReadToEnd();
        }

        private static ServiceCommandResponse Send(int port, ServiceCommandRequest request) =>
            ServiceCommandResponse.Deserialise(CommsHelper.SendAndReceiveWithServer("127.0.0.1", port, Timeout, request.Serialise()));

        /// <summary>The deployment cycle for one user, as DeployUnderEvaluation runs it.</summary>
        private static TemplatesWorkResult DeployUser(Store store, ADUser user) =>
            DeployUnderEvaluation(store, settings => SignRuntime.DeployAndGenerateSignatures(store, settings, user));

        /// <summary>
        /// The deployment cycle's entry, with the evaluation licence the code issues itself in force and the EWS account given to
        /// the loaded settings (its password can't be stored here, as 010's encryption key is the tree's placeholder: README).
        /// </summary>
        private static TemplatesWorkResult DeployUnderEvaluation(Store store, Func<ApplicationSettings, TemplatesWorkResult> deploy)
        {
            // The settings are loaded fresh for each cycle.
            ApplicationSettings settings = store.LoadApplicationSettings();
            // Credentials are set only on this loaded copy, which is not saved back to the store.
            settings.GetEWSEnvironment().OnPremisesSettings.SetCredentials(EwsAccount);
            // A fresh TestApplication for each cycle; its registry keys are removed when it is
            // disposed.
            using (var application = new LicensingTests.TestApplication())
            {
                // Issues the evaluation licence, so the cycle runs licensed.
                LicensingTests.Reload(application, issueEvaluation: true);
                try
                {
                    return deploy(settings);
                }
                finally
                {
                    // Released in finally, so the licence is no longer in force once the cycle
                    // returns or throws.
                    ApplicationLicenseManager.ReleaseCurrentLicenseAndActivation();
                }
            }
        }
    }
}
