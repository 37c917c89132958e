/*
 * Tests licence handling, pass-phrase protection and the MSAL token cache. TestApplication gives
 * each test its own set of HKCU registry keys and deletes them on Dispose. Reload re-initialises
 * the static ApplicationLicenseManager for that application and obtains a licence, optionally from
 * a supplied object through the CustomLicenseFetch event. The licence tests therefore follow one
 * pattern: Reload, inspect, change the registry or the licence, then Reload again. The certificate
 * test builds its certificate with BouncyCastle, and the token cache test hands MSAL a
 * hand-written cache and reads it back.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Microsoft.Win32;
using Evtalor.Cryptography;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.X509;
using Evtalor.Licensing;
using Evtalor.Licensing.Enumerations;
using Evtalor.MSAL;
using Evtalor.MSAL.Enumerations;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.ActiveDirectory;
using Evtalor.RuntimeSupport.Enumerations;
using Xunit;

namespace Evtalor.Tests
{
    /// <summary>Licence check (018), protected strings and certificates (010/011), MSAL token cache (019).</summary>
    public class LicensingTests
    {
        internal sealed class TestApplication : ILicensedApplication, IDisposable
        {
            /// <summary>
            /// A fresh GUID suffix for each instance keeps every test's licence and evaluation keys
            /// apart, so no test reads another's stored licence or evaluation record.
            /// </summary>
            public string Id = "EvtalorLicensingTest" + Guid.NewGuid().ToString("N");
            public Products Product => Products.EmailSignatureManager;
            public LicenceIssueBasis EvaluationLicenceIssueBasis => LicenceIssueBasis.PerUser;
            public int EvaluationLicenceNumberOfLicences => 5;
            public int EvaluationLicenceNumberOfMailboxes => 25;
            /// <summary>
            /// The evaluation record's uninstall subkey is named after Id, which makes it the same
            /// key as UninstallKeyName below; the evaluation test writes its hand-made record
            /// there.
            /// </summary>
            public string EvaluationLicenceUninstallRegistrySubKeyName => Id;
            public string EvaluationLicenceUnsinatllRegistryValueName => "Evaluation";
            public string RootRegistryKeyName => @"Software\Evtalor\" + Id;
            /// <summary>
            /// Version 11.0 is also the version at the start of the evaluation record written by
            /// the evaluation test.
            /// </summary>
            public Version ProductLicenceVersion => new Version(11, 0);
            public bool RequiresActiveDirectory => false;
            public bool IsBetaRelease => false;
            public ADUser CurrentUser => null;
            public ADComputer CurrentComputer => null;

            /// <summary>
            /// Full HKCU path of the evaluation record's key, used by the test that rewrites the
            /// record and by Dispose.
            /// </summary>
            public string UninstallKeyName => @"Software\Microsoft\Windows\CurrentVersion\Uninstall\" + Id;

            public void Dispose()
            {
                // With throwOnMissingSubKey set to false, Dispose succeeds even when a test never
                // caused these keys to be created.
                Registry.CurrentUser.DeleteSubKeyTree(RootRegistryKeyName, false);
                Registry.CurrentUser.DeleteSubKeyTree(UninstallKeyName, false);
            }
        }

        /// <summary>
        /// Re-initialises the licence manager for app and asks it for a licence. When fetched is
        /// given, the handler returns it and marks the fetch as handled, so that object is the
        /// licence under test. With issueEvaluation, the manager may issue the automatic evaluation
        /// licence.
        /// </summary>
        internal static void Reload(TestApplication app, License fetched = null, bool issueEvaluation = false)
        {
            CustomLicenseFetchEventHandler handler = (s, e) => { e.License = fetched; e.WasHandled = true; };
            ApplicationLicenseManager.Initialise(app);
            if (fetched != null) ApplicationLicenseManager.CustomLicenseFetch += handler;
            // The handler is removed in finally, so a later Reload without a licence, or after a
            // throwing call, doesn't find it still answering fetches.
            try { ApplicationLicenseManager.ObtainLicenseAndActivation(true, issueEvaluation, null); }
            finally { ApplicationLicenseManager.CustomLicenseFetch -= handler; }
        }

        [Fact]
        public void Licence_xml_is_checked_for_its_key_and_reports_status_and_limits()
        {
            using (var app = new TestApplication())
            {
                // Issues an evaluation licence (5 licences and 25 mailboxes, from
                // TestApplication); its XML is the known-good licence for the rest of the test.
                Reload(app, issueEvaluation: true);
                string xml = ApplicationLicenseManager.CurrentLicense.SerialiseToString();
                // Deleting the stored copy makes the next Reload depend on the fetched licence
                // alone.
                License.DeleteFromRegistry(app, StorageLocation.RegistryCurrentUser);

                Reload(app, License.DeserialiseFromString(xml));
                Assert.Equal(LicenceStatus.ValidLicence, ApplicationLicenseManager.LicenseStatus);
                Assert.Equal(25, ApplicationLicenseManager.CurrentLicense.NumberOfMailboxes);
                Assert.Equal(5, ApplicationLicenseManager.CurrentLicense.NumberOfLicenses);

                // Changing 25 to 2500 in the serialised XML leaves it well-formed but no longer
                // matching its key check, so the deserialised licence already reports No before
                // the manager sees it.
                var tampered = License.DeserialiseFromString(xml.Replace("<NM>25</NM>", "<NM>2500</NM>"));
                Assert.Equal(TripleState.No, tampered.ValidLicense);
                Reload(app, tampered);
                Assert.Equal(LicenceStatus.InvalidLicence, ApplicationLicenseManager.LicenseStatus);
                Assert.False(ApplicationLicenseManager.ValidLicense);

                // With no fetched licence, no evaluation and no stored copy, the manager finds
                // nothing and reports Unlicensed.
                Reload(app);
                Assert.Equal(LicenceStatus.Unlicensed, ApplicationLicenseManager.LicenseStatus);
            }
        }

        [Fact]
        public void Installed_licence_is_stored_and_loaded_back_from_the_registry()
        {
            using (var app = new TestApplication())
            {
                Reload(app, issueEvaluation: true);
                string xml = ApplicationLicenseManager.CurrentLicense.SerialiseToString();
                // The registry copy is deleted and the current licence released first, so
                // SetCurrentLicense is what puts the licence back into HKCU.
                License.DeleteFromRegistry(app, StorageLocation.RegistryCurrentUser);
                ApplicationLicenseManager.ReleaseCurrentLicenseAndActivation();

                Assert.True(ApplicationLicenseManager.SetCurrentLicense(License.DeserialiseFromString(xml)));

                // No fetch handler is installed here, so the valid licence can only have come from
                // the registry, as DeserialisationSource confirms.
                Reload(app);
                Assert.Equal(LicenceStatus.ValidLicence, ApplicationLicenseManager.LicenseStatus);
                Assert.Equal(DeserialisationSources.RegistryCurrentUser, ApplicationLicenseManager.CurrentLicense.DeserialisationSource);
            }
        }

        [Fact]
        public void Evaluation_is_issued_for_30_days_and_one_recorded_as_started_over_30_days_ago_is_expired()
        {
            using (var app = new TestApplication())
            {
                Reload(app, issueEvaluation: true);
                Assert.Equal(LicenceStatus.ValidLicence, ApplicationLicenseManager.LicenseStatus);
                Assert.True(ApplicationLicenseManager.IsAutomaticEvaluationLicense);
                // Today plus 30: for example, a licence issued on the 1st of a 31-day month is
                // valid to the 31st.
                Assert.Equal(DateTime.Today.AddDays(30), ApplicationLicenseManager.CurrentLicense.ValidTo);

                // The evaluation record (version, day, month, year of expiry) of one started 31 days ago.
                DateTime expiry = DateTime.Today.AddDays(-31).AddDays(30);
                // The expiry is today minus 31 plus 30, which is yesterday, so the record
                // describes an evaluation that ended one day ago.
                using (var key = RegistryKeyEx.OpenKey(RegistryHive.CurrentUser, app.UninstallKeyName, true))
                    key.SetValue("Evaluation", Encoding.ASCII.GetBytes($"11.0\t{expiry.Day}\t{expiry.Month}\t{expiry.Year}"));
                // Removing the stored licence sends the next Reload back to issuing an evaluation,
                // which then meets the earlier record instead of starting a new 30 days.
                License.DeleteFromRegistry(app, StorageLocation.RegistryCurrentUser);

                Reload(app, issueEvaluation: true);
                Assert.Equal(LicenceStatus.ExpiredLicence, ApplicationLicenseManager.LicenseStatus);
                // ValidTo comes from the record, not from today, so it equals yesterday's date.
                Assert.Equal(expiry, ApplicationLicenseManager.CurrentLicense.ValidTo);
                Assert.False(ApplicationLicenseManager.ValidLicense);
            }
        }

        [Fact]
        public void Pass_phrase_protected_string_and_certificate_are_read_back()
        {
            // The non-ASCII character checks that the text survives protection and unprotection
            // unchanged.
            string cipherText = CryptographicUtilities.Protect("s3cret pässword", "pass phrase");
            Assert.Equal("s3cret pässword", CryptographicUtilities.UnprotectToString(cipherText, "pass phrase"));
            // ThrowsAny accepts CryptographicException or any type derived from it, so the test
            // doesn't depend on which exception a wrong pass phrase raises.
            Assert.ThrowsAny<CryptographicException>(() => CryptographicUtilities.UnprotectToString(cipherText, "other phrase"));
            Assert.Equal("in memory", new ProtectedString("in memory").ToString());

            using (var certificate = CreateSelfSignedCertificate())
            {
                // Serialised and deserialised under the same pass phrase; the thumbprint checks
                // the certificate, and HasPrivateKey checks that the key came along with it.
                string stored = new CertificateInfo(certificate).Serialise(PassPhrases.Office365Settings);
                var restored = CertificateInfo.Deserialise(stored, PassPhrases.Office365Settings);
                Assert.Equal(certificate.Thumbprint, restored.Thumbprint);
                using (var rebuilt = restored.BuildCertificate())
                    Assert.True(rebuilt.HasPrivateKey);
            }
        }

        // Mono has no CertificateRequest: the test certificate is made with BouncyCastle. Mono's PKCS#12 import drops a private
        // key whose exponent or CRT parts are a byte short (a leading zero: about one key in 25), so the key has none.
        private static X509Certificate2 CreateSelfSignedCertificate()
        {
            var keyGenerator = new RsaKeyPairGenerator();
            keyGenerator.Init(new KeyGenerationParameters(new SecureRandom(), 2048));
            AsymmetricCipherKeyPair keys;
            RsaPrivateCrtKeyParameters key;
            // Keys are drawn until every private part has its full byte length. A 2048-bit
            // exponent needs more than 2040 bits to fill 256 bytes, and each 1024-bit part (P, Q,
            // DP, DQ, QInv) needs more than 1016 bits to fill 128 bytes. An exponent of 2040 bits
            // or fewer fits in 255 bytes, which is the short case described above.
            do
            {
                keys = keyGenerator.GenerateKeyPair();
                key = (RsaPrivateCrtKeyParameters)keys.Private;
            }
            while (key.Exponent.BitLength <= 2040 || new[] { key.P, key.Q, key.DP, key.DQ, key.QInv }.Any(part => part.BitLength <= 1016));
            var generator = new X509V3CertificateGenerator();
            // Issuer and subject are the same name, so the certificate is self-signed; serial
            // number 1 is enough for a single throw-away certificate.
            generator.SetSerialNumber(BigInteger.One);
            generator.SetIssuerDN(new X509Name("CN=Evtalor Test"));
            generator.SetSubjectDN(new X509Name("CN=Evtalor Test"));
            // Valid from one day before to one day after now, so the certificate is inside its
            // validity period while the test runs.
            generator.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            generator.SetNotAfter(DateTime.UtcNow.AddDays(1));
            generator.SetPublicKey(keys.Public);
            // Signed with the key pair's own private key.
            var certificate = generator.Generate(new Asn1SignatureFactory("SHA256WITHRSA", keys.Private));
            var store = new Pkcs12StoreBuilder().Build();
            // The private key and its certificate go into one PKCS#12 entry, so X509Certificate2
            // imports them together.
            store.SetKeyEntry("test", new AsymmetricKeyEntry(keys.Private), new[] { new X509CertificateEntry(certificate) });
            using (var stream = new MemoryStream())
            {
                // The store is written with the password "pfx", and X509Certificate2 needs the
                // same password to read it.
                store.Save(stream, "pfx".ToCharArray(), new SecureRandom());
                // Exportable lets the private key be exported again from the imported certificate.
                return new X509Certificate2(stream.ToArray(), "pfx", X509KeyStorageFlags.Exportable);
            }
        }

        [Fact]
        public void Token_cache_data_is_restored_into_MSAL_and_serialised_back()
        {
            // These ids only have to agree among the cache JSON keys, BuildCustom and the
            // AcquireToken call.
            const string appId = "11111111-2222-3333-4444-555555555555", tenant = "66666666-7777-8888-9999-000000000000";
            // homeId is the local account id "uid", a dot and the tenant id, the same form used as
            // home_account_id and in every cache key below.
            const string upn = "user@contoso.com", homeId = "uid." + tenant, env = "login.microsoftonline.com";
            // Unix seconds; the access token is cached now and expires 3600 seconds later, so it
            // is still unexpired when read silently.
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            // An access token, a refresh token and an account, each keyed by home account id,
            // environment and further ids joined with hyphens, in the layout of MSAL's serialised
            // token cache.
            string json = "{\"AccessToken\":{\"" + homeId + "-" + env + "-accesstoken-" + appId + "-" + tenant + "-ews.accessasuser.all\":{"
                + "\"home_account_id\":\"" + homeId + "\",\"environment\":\"" + env + "\",\"client_id\":\"" + appId + "\",\"secret\":\"cached-token\","
                + "\"credential_type\":\"AccessToken\",\"realm\":\"" + tenant + "\",\"target\":\"EWS.AccessAsUser.All\",\"cached_at\":\"" + now
                + "\",\"expires_on\":\"" + (now + 3600) + "\",\"extended_expires_on\":\"" + (now + 3600) + "\"}},"
                + "\"RefreshToken\":{\"" + homeId + "-" + env + "-refreshtoken-" + appId + "--\":{\"home_account_id\":\"" + homeId
                + "\",\"environment\":\"" + env + "\",\"client_id\":\"" + appId + "\",\"secret\":\"rt\",\"credential_type\":\"RefreshToken\"}},"
                + "\"Account\":{\"" + homeId + "-" + env + "-" + tenant + "\":{\"home_account_id\":\"" + homeId + "\",\"environment\":\"" + env
                + "\",\"realm\":\"" + tenant + "\",\"local_account_id\":\"uid\",\"username\":\"" + upn + "\",\"authority_type\":\"MSSTS\"}}}";
            // The cache data is the JSON's UTF-8 bytes in Base64, which IsLegacyTokenCache must
            // not take for the legacy format.
            string data = Convert.ToBase64String(Encoding.UTF8.GetBytes(json));
            Assert.False(Office365Application.IsLegacyTokenCache(data, appId));

            var app = Office365Application.BuildCustom(appId, "http://localhost", tenant);
            var cache = new MemoryTokenCache(data);
            // A silent acquire for the cached user and scope should return the cached secret; the
            // exception text, if any, becomes the failure message.
            var result = app.AcquireToken(AcquireTokenMethod.Silent, cache, upn, new[] { "EWS.AccessAsUser.All" }, new AcquireTokenOptions(), CustomApplicationSettings.Default, null);
            Assert.True(result.HasAccessToken, result.Exception?.ToString());
            Assert.Equal("cached-token", result.AccessToken);

            // A second application restored from the data the first cache gives back returns the
            // same token, so GetCacheData writes the tokens out again in a form that can be
            // restored.
            var again = Office365Application.BuildCustom(appId, "http://localhost", tenant)
                .AcquireToken(AcquireTokenMethod.Silent, new MemoryTokenCache(cache.GetCacheData()), upn, new[] { "EWS.AccessAsUser.All" }, new AcquireTokenOptions(), CustomApplicationSettings.Default, null);
            Assert.Equal("cached-token", again.AccessToken);
        }
    }
}
