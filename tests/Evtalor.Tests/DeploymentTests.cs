using System;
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
using Evtalor.Outlook;
using Evtalor.RuntimeSupport.ActiveDirectory;
using Independentsoft.Exchange;
using Microsoft.Win32;
using Xunit;

namespace Evtalor.Tests
{
    /// <summary>Calls into the product's internal engine members (the service, agent and console call them in-process).</summary>
    internal static class Internals
    {
        private static readonly Assembly Product = typeof(SignRuntime).Assembly;

        internal static object Call(Type type, object target, string name, params object[] args)
        {
            MethodInfo method = type.GetMethods(BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Single(m => m.Name == name && m.GetParameters().Length == args.Length);
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        internal static object New(string typeName, params object[] args) =>
            Activator.CreateInstance(Product.GetType(typeName, true), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args, null);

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
            using (var bitmap = new Bitmap(width, height))
            using (var stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Png);
                _png = stream.ToArray();
            }

            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port + "/";
            _listener.Prefixes.Add(Url);
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        internal string Url { get; }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                try
                {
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
            try { _listener.Stop(); _listener.Close(); } catch (ObjectDisposedException) { }
        }
    }

    /// <summary>
    /// Issue 10's deployment jobs: generation for a user (directory stand-in), deployment of one user through the EWS
    /// stand-in and its read-back, the PC side for a seeded Outlook profile, and the per-user licence check.
    /// </summary>
    public class DeploymentTests : IClassFixture<ProgramStartFixture>
    {
        private readonly ProgramStartFixture _fixture;

        public DeploymentTests(ProgramStartFixture fixture)
        {
            _fixture = fixture;
        }

        private static TemplatesWorkResult DeployAsTheCycleDoes(Store store, ADUser user)
        {
            object result = Internals.Call(typeof(SignRuntime), null, "DeployAndGenerateUserSignatures",
                user, store, null, store.LoadTemplates(), store.LoadApplicationSettings(), false, 0, RoamingSignaturesUpdateFlags.RemoveNone);
            return Internals.Get<TemplatesWorkResult>(result, "Result");
        }

        [Fact]
        public void Content_is_generated_with_campaign_disclaimer_and_image_sizes()
        {
            using (var images = new ImageServer(40, 20))
            using (Store store = _fixture.OpenStore())
            {
                Signature signature = TemplateHelper.BuildSignature(101, "Sales", "<html><head></head><body><p>{FIRSTNAME} {LASTNAME}</p><img src=\"" + images.Url + "logo.png\"></body></html>", "{FIRSTNAME} {LASTNAME}", null);
                Template campaign = TemplateHelper.BuildNewTemplate(TemplateType.Campaign, "<p>Spring offer</p>");
                typeof(Template).GetProperty("Id").SetValue(campaign, 102);
                campaign.Name = "Spring";
                campaign.Text = "Spring offer";
                Template disclaimer = TemplateHelper.BuildNewTemplate(TemplateType.Disclaimer, "<p>Confidential to {FIRSTNAME}</p>");
                typeof(Template).GetProperty("Id").SetValue(disclaimer, 103);
                disclaimer.Name = "Legal";
                disclaimer.Text = "Confidential";
                var all = new DeploymentData();
                all.SetTemplates(new[] { signature, campaign, disclaimer });
                TemplateCollection templates = all.Templates;
                ADUser alice = _fixture.AliceUser();

                object content = Internals.Call(typeof(SignRuntime).Assembly.GetType("Evtalor.EmailSignatureManager.Shared.TemplateExtensions"), null, "GenerateContent",
                    signature, templates, ProcessTemplateOptions.None, alice, new UserData(alice), store.LoadApplicationSettings(), false);

                string html = Internals.Get<string>(content, "Html");
                Assert.Matches("Alice Archer</p>.*Spring offer.*Confidential to Alice", html.Replace("\r", "").Replace("\n", ""));
                Assert.Contains("width=\"40\"", html);
                Assert.Contains("height=\"20\"", html);
                Assert.Equal(1, Internals.Get<int>(content, "HttpImageCount"));
                Assert.StartsWith("Alice Archer", Internals.Get<string>(content, "PlainText"));
            }
        }

        [Fact]
        public void One_user_is_deployed_to_the_mailbox_and_the_PC_reads_the_settings_back()
        {
            ADUser alice = _fixture.AliceUser();
            using (Store store = _fixture.OpenStore())
            {
                Assert.Equal(TemplatesWorkResult.Success, DeployAsTheCycleDoes(store, alice));
                Assert.Equal(TemplatesWorkResult.Success, DeployAsTheCycleDoes(store, alice));
            }

            // Deploying again replaces the hidden item rather than adding another.
            Assert.Single(_fixture.AliceMailbox.Items, i => i.Subject == "EmailSignatureManager.Signatures.Settings");

            var service = new Service(_fixture.Exchange.Url, new NetworkCredential("esmservice", "Passw0rd!", "EVTALOR"));
            GetSignaturesResponse response = service.ReadSignatureResponseFromMailbox(ProgramStartFixture.Alice, alice.UserPrincipalName);

            Assert.True(response.LoadedFromMailbox);
            Assert.Equal("UPN:" + alice.UserPrincipalName, response.Identifier);
            Template installed = response.Data.Templates.Cast<Template>().Single();
            Assert.Equal("Standard", installed.Name);
            Assert.Contains("Alice Archer", installed.HTML);

            // A user without settings in the mailbox is told to remove the installed signatures.
            GetSignaturesResponse missing = service.ReadSignatureResponseFromMailbox(ProgramStartFixture.Alice, "nobody@evtalor.test");
            Assert.True(missing.IsDefaultResponseToRemoveSignatures);
            Assert.True(missing.SettingsWereMissingFromMailbox);
        }

        [Fact]
        public void Licence_check_refuses_a_new_user_past_the_limit_and_keeps_a_licensed_one()
        {
            ADUser alice = _fixture.AliceUser();
            ADUser bob = ActiveDirectoryUtilities.SearchForUsers(_fixture.Ldap.Search, "bob.baker@evtalor.test", null, null, 1, false).Single();
            using (Store store = _fixture.OpenStore())
            {
                Assert.Equal(TemplatesWorkResult.Success, DeployAsTheCycleDoes(store, alice));

                const string manager = "Evtalor.EmailSignatureManager.Shared.DeploymentStatusManager";
                object forBob = Internals.New(manager, bob, Internals.New("Evtalor.EmailSignatureManager.Shared.Models.DeploymentStatus", bob), true);
                object forAlice = Internals.New(manager, alice, store.LoadDeployment(alice), false);

                Assert.False((bool)Internals.Call(forBob.GetType(), forBob, "IsLicensed", store, 1));
                Assert.True((bool)Internals.Call(forBob.GetType(), forBob, "IsLicensed", store, 2));
                Assert.True((bool)Internals.Call(forAlice.GetType(), forAlice, "IsLicensed", store, 1));
                Assert.False((bool)Internals.Call(forAlice.GetType(), forAlice, "IsLicensed", store, -1));
            }
        }

        [Fact]
        public void PC_side_writes_the_signature_files_and_the_Outlook_defaults_for_a_seeded_profile()
        {
            const string officeKey = @"Software\Microsoft\Office\16.0\Outlook";
            string profileName = "evtalordeploy" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string profileKey = officeKey + @"\Profiles\" + profileName + @"\9375CFF0413111d3B88A00104B2A6676";
            string folder = Path.Combine(Path.GetTempPath(), "evtalor-pc-" + Guid.NewGuid().ToString("N"));
            var signatures = new DirectoryInfo(Path.Combine(folder, "Signatures"));
            var stationery = new DirectoryInfo(Path.Combine(folder, "Stationery"));

            using (RegistryKey accounts = Registry.CurrentUser.CreateSubKey(profileKey))
            {
                accounts.SetValue("{ED475418-B0D6-11D2-8C3B-00104B2A6676}", new byte[] { 1, 0, 0, 0 });
                accounts.SetValue("{ED475420-B0D6-11D2-8C3B-00104B2A6676}", new byte[] { 3, 0, 0, 0 });
                accounts.SetValue("First-Run", new byte[] { 1 });
            }
            using (RegistryKey pop = Registry.CurrentUser.CreateSubKey(profileKey + @"\00000001"))
            {
                pop.SetValue("Account Name", Encoding.Unicode.GetBytes("Alice\0"));
                pop.SetValue("clsid", "{ED475411-B0D6-11D2-8C3B-00104B2A6676}");
                pop.SetValue("Email", Encoding.Unicode.GetBytes(ProgramStartFixture.Alice + "\0"));
            }
            using (RegistryKey outlook = Registry.CurrentUser.CreateSubKey(officeKey))
            {
                outlook.SetValue("DefaultProfile", profileName);
            }

            try
            {
                var outlookSettings = new OutlookSettings(new Version(16, 0));
                ApplicationSettings settings = ApplicationSettings.BuildDefault();
                settings.ForceDefaultSignatures = true;

                // A signature recorded by an earlier run and no longer deployed.
                signatures.Create();
                File.WriteAllText(Path.Combine(signatures.FullName, "Old.htm"), "<p>old</p>");
                var earlier = new InstalledTemplatesManager(signatures, stationery);
                earlier.AddDeployedTemplate(TemplateHelper.BuildSignature(7, "Old", "<p>old</p>", "", null), true, false);
                earlier.Save(ConnectionType.VistaDB, DateTime.UtcNow);

                Signature signature = TemplateHelper.BuildSignature(1, "Standard", "<html><head><meta http-equiv=Content-Type content=\"text/html; charset=Unicode\"></head><body><p>Alice Archer</p></body></html>", "Alice Archer", null);
                var data = new DeploymentData { DefaultSignature = 1, ReplyForwardSignature = 1 };
                data.SetTemplates(new Template[] { signature });

                var manager = new InstalledTemplatesManager(signatures, stationery);
                var installer = new TemplateInstaller(outlookSettings, outlookSettings.GetProfiles(), settings, manager, data);
                Assert.Equal(InstallSignatureToOutlookResult.Success, Internals.Call(typeof(TemplateInstaller), installer, "InstallTemplate", signature, ProgramStartFixture.Alice));
                Internals.Call(typeof(TemplateInstaller), installer, "CompleteDeployment", ProgramStartFixture.Alice);

                Assert.Contains("charset=Windows-1252", File.ReadAllText(Path.Combine(signatures.FullName, "Standard.htm"), Encoding.GetEncoding(1252)));
                Assert.Equal("Alice Archer", File.ReadAllText(Path.Combine(signatures.FullName, "Standard.txt"), Encoding.Unicode));
                Assert.False(File.Exists(Path.Combine(signatures.FullName, "Old.htm")));

                OutlookAccount account = outlookSettings.GetProfiles().FindByName(profileName).GetAccounts().Single();
                Assert.Equal("Standard", account.NewSignature);
                Assert.Equal("Standard", account.ReplySignature);
                using (RegistryKey accounts = Registry.CurrentUser.OpenSubKey(profileKey))
                {
                    Assert.Null(accounts.GetValue("First-Run"));
                }
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(officeKey + @"\Profiles\" + profileName, false);
                using (RegistryKey outlook = Registry.CurrentUser.CreateSubKey(officeKey))
                {
                    outlook.DeleteValue("DefaultProfile", false);
                }
                try { Directory.Delete(folder, true); } catch { }
            }
        }
    }
}
