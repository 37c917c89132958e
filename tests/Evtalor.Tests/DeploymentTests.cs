/*
 * Tests the signature deployment engine end to end. It covers the per-user licence check on a new
 * VistaDB store, and writing signature settings to a mailbox on the stubs' EWS server and reading
 * them back. It also covers generating a user's content from templates with downloaded images, and
 * installing signatures into a registry-seeded Outlook profile. Internals reaches non-public
 * engine members by reflection, and ImageServer serves a PNG over HTTP. SeededOutlookProfile
 * builds and removes the registry keys and folders an Outlook profile needs. The directory-backed
 * classes share the LDAP server fixture to look up the user each test works for.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;
using Evtalor.EmailSignatureManager.Shared;
using Evtalor.EmailSignatureManager.Shared.ClientServer;
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using Evtalor.EmailSignatureManager.Shared.Models;
using Evtalor.ExchangeWebServices;
using Evtalor.Outlook;
using Evtalor.RuntimeSupport.ActiveDirectory;
using Evtalor.RuntimeSupport.Enumerations;
using Evtalor.Stubs.Exchange;
using Independentsoft.Exchange;
using Microsoft.Win32;
using Xunit;

namespace Evtalor.Tests
{
    /// <summary>Calls into the product's internal engine members (the service, agent and console call them in-process).</summary>
    internal static class Internals
    {
        /// <summary>
        /// Types named by string in New are resolved in this assembly, the one that holds
        /// SignRuntime.
        /// </summary>
        private static readonly Assembly Product = typeof(SignRuntime).Assembly;

        internal static object Call(Type type, object target, string name, params object[] args)
        {
            // Methods are matched by name and argument count only, static or instance, public or
            // not; Single throws if no method, or more than one, has that name and count.
            MethodInfo method = type.GetMethods(BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Single(m => m.Name == name && m.GetParameters().Length == args.Length);
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                // Rethrows the invoked method's own exception with its original stack trace, so
                // tests see it and not TargetInvocationException. The throw statement after it is
                // never reached.
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        /// <summary>
        /// The true argument makes GetType throw for an unknown name instead of returning null;
        /// non-public constructors are allowed.
        /// </summary>
        internal static object New(string typeName, params object[] args) =>
            Activator.CreateInstance(Product.GetType(typeName, true), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args, null);

        /// <summary>
        /// Reads a property, public or not, and casts it to T; a wrong T throws
        /// InvalidCastException.
        /// </summary>
        internal static T Get<T>(object target, string property) =>
            (T)target.GetType().GetProperty(property, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);
    }

    /// <summary>A PNG of a given size on 127.0.0.1 (any path), for the image steps that download images.</summary>
    internal sealed class ImageServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly byte[] _png;

        internal ImageServer(int width, int height)
        {
            // A new Bitmap of this size is encoded as PNG once, and every request gets these same
            // bytes.
            using (var bitmap = new Bitmap(width, height))
            using (var stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Png);
                _png = stream.ToArray();
            }

            // Port 0 lets the OS pick a free port, and the probe is then released so HttpListener
            // can take it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port + "/";
            // HttpListener prefixes must end with a slash; this one matches any path on the port.
            _listener.Prefixes.Add(Url);
            _listener.Start();
            // A background thread, so a server left running does not keep the test process alive.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        internal string Url { get; }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                try
                {
                    // GetContext blocks until a request arrives. Once the listener is stopped it
                    // throws, and the catch ends the loop and the thread.
                    HttpListenerContext context = _listener.GetContext();
                    context.Response.ContentType = "image/png";
                    context.Response.ContentLength64 = _png.Length;
                    context.Response.OutputStream.Write(_png, 0, _png.Length);
                    context.Response.Close();
                }
                catch (Exception)
                {
                    return;
                }
            }
        }

        public void Dispose()
        {
            // Stop then Close; an ObjectDisposedException from a listener already closed is
            // ignored.
            try { _listener.Stop(); _listener.Close(); } catch (ObjectDisposedException) { }
        }
    }

    /// <summary>
    /// The per-user licence check as the deployment cycle makes it (DeploymentStatusManager), on a new store.
    /// </summary>
    public class DeploymentTests : IClassFixture<DirectoryServerFixture>, IDisposable
    {
        private readonly DirectoryServerFixture _directory;
        /// <summary>
        /// Unique folder per test instance for the store file; Dispose deletes it and ignores any
        /// failure.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "evtalor-licence-" + Guid.NewGuid().ToString("N"));

        public DeploymentTests(DirectoryServerFixture directory)
        {
            _directory = directory;
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            try { Directory.Delete(_folder, true); } catch { }
        }

        /// <summary>
        /// Single throws unless exactly one user matches the address.
        /// </summary>
        private ADUser User(string mail) => ActiveDirectoryUtilities.SearchForUsers(_directory.Search, mail, null, null, 1, false).Single();

        [Fact]
        public void Licence_check_refuses_a_new_user_past_the_limit_and_keeps_a_licensed_one()
        {
            ADUser alice = User(ProgramStartFixture.Alice);
            ADUser bob = User("bob.baker@evtalor.test");
            // The file must exist before Store can open it, so an empty one is created first.
            DataAccessTests.CreateVistaDBFile(Path.Combine(_folder, "store.vdb"));
            using (var store = new Store(new DatabaseSettings { Type = ConnectionType.VistaDB, DatabaseName = Path.Combine(_folder, "store.vdb") }))
            {
                // Opening, creating the schema and upgrading run in that order; the upgrade takes
                // the settings just loaded from the new store.
                Assert.Equal(OpenConnectionResultFlag.Success, store.OpenConnection(null));
                Assert.True(store.CreateNewDatabase());
                Assert.True(store.Upgrade(store.LoadApplicationSettings()));

                // Alice's deployment starts (as the cycle records it), so she holds a licence slot.
                Internals.Call(typeof(Store), store, "WriteStartingDeploymentStatus", alice, true);
                // The first user's deployment is recorded twice, first with true and then with
                // false; the return value of the second call is the status manager whose
                // IsLicensed is tested.
                object forAlice = Internals.Call(typeof(Store), store, "WriteStartingDeploymentStatus", alice, false);
                // The second user gets a manager built directly, with a new status object and no
                // record in the store.
                object forBob = Internals.New("Evtalor.EmailSignatureManager.Shared.DeploymentStatusManager",
                    bob, Internals.New("Evtalor.EmailSignatureManager.Shared.Models.DeploymentStatus", bob), true);

                // With a limit of 1, the slot held by the first user leaves none for the second; a
                // limit of 2 leaves one. The first user is licensed at limit 1 through the slot it
                // holds, but not at -1.
                Assert.False((bool)Internals.Call(forBob.GetType(), forBob, "IsLicensed", store, 1));
                Assert.True((bool)Internals.Call(forBob.GetType(), forBob, "IsLicensed", store, 2));
                Assert.True((bool)Internals.Call(forAlice.GetType(), forAlice, "IsLicensed", store, 1));
                Assert.False((bool)Internals.Call(forAlice.GetType(), forAlice, "IsLicensed", store, -1));
            }
        }
    }

    /// <summary>Deployment to one user's mailbox through the EWS stand-in: the hidden settings item (OWA: the cycle's test).</summary>
    public class MailboxDeploymentTests : IClassFixture<DirectoryServerFixture>
    {
        private readonly DirectoryServerFixture _directory;

        public MailboxDeploymentTests(DirectoryServerFixture directory)
        {
            _directory = directory;
        }

        [Fact]
        public void Signature_settings_go_to_the_mailbox_and_are_read_back_by_the_PC()
        {
            using (var exchange = new EwsServer())
            {
                // One mailbox on the EWS server for the test address; its items are checked after
                // the writes.
                EwsMailbox mailbox = exchange.AddMailbox(ProgramStartFixture.Alice);
                ADUser alice = ActiveDirectoryUtilities.SearchForUsers(_directory.Search, ProgramStartFixture.Alice, null, null, 1, false).Single();
                ApplicationSettings settings = ApplicationSettings.BuildDefault();
                // The LDAP search configuration goes into the settings in its serialised form.
                settings.ADSearchConfiguration = _directory.Search.Serialise(true);
                // A fixed EWS URL with every discovery step switched off sends the client straight
                // to the test server.
                var onPremises = new OnPremisesSettings { FixedEwsUrl = exchange.Url, NoScpLookup = true, NoHttpRedirect = true, NoHttpsAutoDiscoverDomain = true, NoHttpsRootDomain = true, NoSrvLookup = true };
                onPremises.SetCredentials(new NetworkCredential("esmservice", "Passw0rd!", "EVTALOR"));
                var user = new EWSUser(alice, new EWSEnvironment { OnPremisesSettings = onPremises }, null, DateTime.MinValue);

                // Template id 1 is the id that both DefaultSignature and OWADefaultSignature refer
                // to.
                Signature generated = TemplateHelper.BuildSignature(1, "Standard", "<p>Alice Archer</p>", "Alice Archer", null);
                var data = new DeploymentData { DefaultSignature = 1, OWADefaultSignature = 1 };
                data.SetTemplates(new Template[] { generated });

                // Written twice: the second write replaces the hidden item rather than adding another.
                var deployment = (UserDeployment)Internals.New("Evtalor.EmailSignatureManager.Shared.Models.UserDeployment", alice);
                for (int i = 0; i < 2; i++)
                {
                    // WriteSignatureSettingsToMailbox is reached through Internals, and the text
                    // of its result must be "Success" on both passes.
                    object written = Internals.Call(typeof(EWSUserExtensions), null, "WriteSignatureSettingsToMailbox",
                        user, deployment, data, true, settings, data.Templates, new List<TopLevelTemplate> { generated }, new List<GenerationFailedTemplate>());
                    Assert.Equal("Success", written.ToString());
                }
                Assert.Single(mailbox.Items, item => item.Subject == "EmailSignatureManager.Signatures.Settings");
                // The deployment record keeps the data written to the mailbox, and that data
                // includes the signature text.
                Assert.Contains("Alice Archer", deployment.MailboxData);

                var service = new Service(exchange.Url, new NetworkCredential("esmservice", "Passw0rd!", "EVTALOR"));
                // The PC-side reader finds the hidden item by the user principal name; the
                // response identifier is that name prefixed with "UPN:".
                GetSignaturesResponse response = service.ReadSignatureResponseFromMailbox(ProgramStartFixture.Alice, alice.UserPrincipalName);
                Assert.True(response.LoadedFromMailbox);
                Assert.Equal("UPN:" + alice.UserPrincipalName, response.Identifier);
                Assert.Equal("<p>Alice Archer</p>", response.Data.Templates.Cast<Template>().Single().HTML);
                Assert.Equal(1, response.Data.DefaultSignature);

                // A user without settings in the mailbox is told to remove the installed signatures.
                GetSignaturesResponse missing = service.ReadSignatureResponseFromMailbox(ProgramStartFixture.Alice, "nobody@evtalor.test");
                // An address with no settings item gets the default response, which removes
                // signatures, flagged as missing from the mailbox.
                Assert.True(missing.IsDefaultResponseToRemoveSignatures && missing.SettingsWereMissingFromMailbox);
            }
        }
    }

    /// <summary>Generation of a user's content (the directory stand-in supplies the user and groups).</summary>
    public class GenerationTests : IClassFixture<DirectoryServerFixture>
    {
        private readonly DirectoryServerFixture _directory;

        public GenerationTests(DirectoryServerFixture directory)
        {
            _directory = directory;
        }

        [Fact]
        public void Content_is_generated_with_campaign_disclaimer_and_image_sizes()
        {
            // Image of 40 by 20. The signature's img tag points at this server, so generation
            // downloads the image and writes those sizes into the tag.
            using (var images = new ImageServer(40, 20))
            {
                Signature signature = TemplateHelper.BuildSignature(101, "Sales", "<html><head></head><body><p>{FIRSTNAME} {LASTNAME}</p><img src=\"" + images.Url + "logo.png\"></body></html>", "{FIRSTNAME} {LASTNAME}", null);
                Template campaign = TemplateHelper.BuildNewTemplate(TemplateType.Campaign, "<p>Spring offer</p>");
                // Id is set through reflection, which gives the campaign and the disclaimer ids
                // distinct from the signature's.
                typeof(Template).GetProperty("Id").SetValue(campaign, 102);
                campaign.Name = "Spring";
                campaign.Text = "Spring offer";
                Template disclaimer = TemplateHelper.BuildNewTemplate(TemplateType.Disclaimer, "<p>Confidential to {FIRSTNAME}</p>");
                typeof(Template).GetProperty("Id").SetValue(disclaimer, 103);
                disclaimer.Name = "Legal";
                disclaimer.Text = "Confidential";
                var all = new DeploymentData();
                foreach (Template template in new[] { signature, campaign, disclaimer })
                    typeof(Template).GetProperty("DefinitionsAvailable").SetValue(template, true);   // as when loaded from the store
                all.SetTemplates(new[] { signature, campaign, disclaimer });
                TemplateCollection templates = all.Templates;
                ADUser alice = ActiveDirectoryUtilities.SearchForUsers(_directory.Search, ProgramStartFixture.Alice, null, null, 1, false).Single();
                ApplicationSettings settings = ApplicationSettings.BuildDefault();
                settings.ADSearchConfiguration = _directory.Search.Serialise(true);

                // GenerateContent is on a class found by name in the product assembly and is
                // called through Internals.
                object content = Internals.Call(typeof(SignRuntime).Assembly.GetType("Evtalor.EmailSignatureManager.Shared.TemplateExtensions"), null, "GenerateContent",
                    signature, templates, ProcessTemplateOptions.None, alice, new UserData(alice), settings, false);

                string html = Internals.Get<string>(content, "Html");
                // Line breaks are removed first because the regex dot does not match a newline.
                // The pattern then requires signature, campaign and disclaimer in that order, with
                // the disclaimer's placeholder filled.
                Assert.Matches("Alice Archer</p>.*Spring offer.*Confidential to Alice", html.Replace("\r", "").Replace("\n", ""));
                Assert.Contains("width=\"40\"", html);
                Assert.Contains("height=\"20\"", html);
                // Exactly one image was fetched over HTTP.
                Assert.Equal(1, Internals.Get<int>(content, "HttpImageCount"));
                // The plain text starts with the name filled into the signature's text version.
                Assert.StartsWith("Alice Archer", Internals.Get<string>(content, "PlainText"));
            }
        }
    }

    /// <summary>
    /// A user's PC as Outlook leaves it: an Outlook 16 profile seeded in Mono's registry as the default profile, with one POP
    /// account for the user's address, and the user's Signatures and Stationery folders.
    /// </summary>
    internal sealed class SeededOutlookProfile : IDisposable
    {
        /// <summary>
        /// Registry path for Outlook 16 under the current user; the profile and the DefaultProfile
        /// value both live beneath it.
        /// </summary>
        private const string OfficeKey = @"Software\Microsoft\Office\16.0\Outlook";
        /// <summary>
        /// The profile name takes eight characters of a fresh GUID, so runs do not reuse a profile.
        /// </summary>
        private readonly string _name = "evtalordeploy" + Guid.NewGuid().ToString("N").Substring(0, 8);
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "evtalor-pc-" + Guid.NewGuid().ToString("N"));
        private readonly string _emailAddress;

        internal SeededOutlookProfile(string emailAddress)
        {
            _emailAddress = emailAddress;
            Signatures = new DirectoryInfo(Path.Combine(_folder, "Signatures"));
            Stationery = new DirectoryInfo(Path.Combine(_folder, "Stationery"));
            // Creates the profile's account-settings key with the given byte-array values and the
            // First-Run value that deployment is checked to remove.
            using (RegistryKey accounts = Registry.CurrentUser.CreateSubKey(ProfileKey))
            {
                accounts.SetValue("{ED475418-B0D6-11D2-8C3B-00104B2A6676}", new byte[] { 1, 0, 0, 0 });
                accounts.SetValue("{ED475420-B0D6-11D2-8C3B-00104B2A6676}", new byte[] { 3, 0, 0, 0 });
                accounts.SetValue("First-Run", new byte[] { 1 });
            }
            using (RegistryKey pop = Registry.CurrentUser.CreateSubKey(ProfileKey + @"\00000001"))
            {
                // Account name and address are stored as UTF-16 bytes ending in a null character.
                pop.SetValue("Account Name", Encoding.Unicode.GetBytes("Mail\0"));
                pop.SetValue("clsid", "{ED475411-B0D6-11D2-8C3B-00104B2A6676}");
                pop.SetValue("Email", Encoding.Unicode.GetBytes(emailAddress + "\0"));
            }
            using (RegistryKey outlook = Registry.CurrentUser.CreateSubKey(OfficeKey))
            {
                // Makes this profile the default, so lookups of the default profile find it.
                outlook.SetValue("DefaultProfile", _name);
            }
        }

        /// <summary>
        /// Full key of the profile's account settings; the single account sits in subkey 00000001
        /// beneath it.
        /// </summary>
        internal string ProfileKey => OfficeKey + @"\Profiles\" + _name + @"\9375CFF0413111d3B88A00104B2A6676";

        internal OutlookSettings Outlook { get; } = new OutlookSettings(new Version(16, 0));

        internal DirectoryInfo Signatures { get; }

        internal DirectoryInfo Stationery { get; }

        /// <summary>
        /// Reads the seeded profile back through OutlookSettings and requires exactly one account.
        /// </summary>
        internal OutlookAccount Account => Outlook.GetProfiles().FindByName(_name).GetAccounts().Single();

        internal string Signature(string fileName) => Path.Combine(Signatures.FullName, fileName);

        /// <summary>The deployment agent's call for the user of this PC.</summary>
        internal DeployTemplatesToCurrentUserResult Deploy(GetSignaturesResponse response, ConnectionType source) =>
            SignRuntime.DeployTemplatesToCurrentUser(response, source, Outlook, Signatures, Stationery, _emailAddress);

        public void Dispose()
        {
            // Passing false means no exception if the tree is already gone. The Outlook key is
            // opened with CreateSubKey so that DeleteValue always has a key to work on, and folder
            // deletion ignores failures.
            Registry.CurrentUser.DeleteSubKeyTree(OfficeKey + @"\Profiles\" + _name, false);
            using (RegistryKey outlook = Registry.CurrentUser.CreateSubKey(OfficeKey))
            {
                outlook.DeleteValue("DefaultProfile", false);
            }
            try { Directory.Delete(_folder, true); } catch { }
        }
    }

    /// <summary>The PC side: installing into the Outlook folders and profile of the current user.</summary>
    public class OutlookDeploymentTests
    {
        [Fact]
        public void PC_side_writes_the_signature_files_and_the_Outlook_defaults_for_a_seeded_profile()
        {
            using (var pc = new SeededOutlookProfile(ProgramStartFixture.Alice))
            {
                ApplicationSettings settings = ApplicationSettings.BuildDefault();
                settings.ForceDefaultSignatures = true;

                // A signature recorded by an earlier run and no longer deployed.
                pc.Signatures.Create();
                // A signature file recorded as deployed by an earlier run; the new data does not
                // hold it.
                File.WriteAllText(pc.Signature("Old.htm"), "<p>old</p>");
                var earlier = new InstalledTemplatesManager(pc.Signatures, pc.Stationery);
                earlier.AddDeployedTemplate(TemplateHelper.BuildSignature(7, "Old", "<p>old</p>", "", null), true, false);
                earlier.Save(ConnectionType.VistaDB, DateTime.UtcNow);

                Signature signature = TemplateHelper.BuildSignature(1, "Standard", "<html><head><meta http-equiv=Content-Type content=\"text/html; charset=Unicode\"></head><body><p>Alice Archer</p></body></html>", "Alice Archer", null);
                var data = new DeploymentData { DefaultSignature = 1, ReplyForwardSignature = 1 };
                data.SetTemplates(new Template[] { signature });

                // The agent call returns Success for the response built from this data.
                Assert.Equal(TemplatesWorkResult.Success, pc.Deploy(GetSignaturesResponse.Build(data, settings), ConnectionType.VistaDB).Result);

                // The generated HTML declares a Unicode charset, but the file is written in code
                // page 1252 with the declaration rewritten to match. The text version is written
                // as UTF-16.
                Assert.Contains("charset=Windows-1252", File.ReadAllText(pc.Signature("Standard.htm"), Encoding.GetEncoding(1252)));
                Assert.Equal("Alice Archer", File.ReadAllText(pc.Signature("Standard.txt"), Encoding.Unicode));
                // The earlier run's signature is removed because the new data no longer holds it.
                Assert.False(File.Exists(pc.Signature("Old.htm")));

                OutlookAccount account = pc.Account;
                // Both defaults name the deployed signature, since DefaultSignature and
                // ReplyForwardSignature both give id 1.
                Assert.Equal("Standard", account.NewSignature);
                Assert.Equal("Standard", account.ReplySignature);
                using (RegistryKey accounts = Registry.CurrentUser.OpenSubKey(pc.ProfileKey))
                {
                    // After deployment the profile no longer has its First-Run value.
                    Assert.Null(accounts.GetValue("First-Run"));
                }
            }
        }
    }
}
