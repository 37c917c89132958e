/*
 * Checks the Outlook profile reader and font settings against registry data that the tests write
 * themselves under HKCU. SeedProfile writes a small profile in the layout the reader walks: an
 * account list and a store list, one key per account, and, for the Exchange account, a service key
 * whose value names the key of its profile section. Each profile test uses a randomly named
 * profile and deletes it in finally. The font test saves the current compose font first and writes
 * it back at the end.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Text;
using Evtalor.Outlook;
using Evtalor.Outlook.Enumerations;
using Evtalor.RuntimeSupport;
using Microsoft.Win32;
using Xunit;

namespace Evtalor.Tests
{
    public class OutlookTests
    {
        /// <summary>
        /// Profiles of Outlook 16.0 in HKCU; each test adds one profile key under it.
        /// </summary>
        private const string ProfilesKey = @"Software\Microsoft\Office\16.0\Outlook\Profiles";
        private const string AccountsKey = "9375CFF0413111d3B88A00104B2A6676";
        private const string ClsidMapi = "{ED475414-B0D6-11D2-8C3B-00104B2A6676}";
        private const string ClsidPop3 = "{ED475411-B0D6-11D2-8C3B-00104B2A6676}";

        /// <summary>
        /// UTF-16 little-endian with a terminating NUL; for example, "ab" becomes 61 00 62 00 00
        /// 00.
        /// </summary>
        private static byte[] Unicode(string text) => Encoding.Unicode.GetBytes(text + "\0");

        /// <summary>
        /// Two different 16-byte ids, 0xA0 to 0xAF and 0x10 to 0x1F, so the service and section
        /// keys named from them never coincide.
        /// </summary>
        private static readonly byte[] ServiceUid = Enumerable.Range(0xA0, 16).Select(b => (byte)b).ToArray();
        private static readonly byte[] SectionId = Enumerable.Range(0x10, 16).Select(b => (byte)b).ToArray();

        /// <summary>
        /// Two lower-case hex digits per byte; for example, { 0xA0, 0x0F } gives "a00f". This turns
        /// the ids above into key names.
        /// </summary>
        private static string Hex(byte[] bytes) => string.Concat(bytes.Select(b => b.ToString("x2")));

        /// <summary>
        /// Seeds a profile the way Outlook keeps it: the account list (4-byte little-endian ids) and store list under
        /// the 9375CFF0... key, one key per account, and for the Exchange account its service key pointing (01023d0d)
        /// at the Exchange profile section (00036601 marker, SMTP address 001f6641, DNs and server version).
        /// </summary>
        private static void SeedProfile(string profileKey)
        {
            using (var accounts = Registry.CurrentUser.CreateSubKey(profileKey + @"\" + AccountsKey))
            {
                // The account list names ids 1 and 2, which are the keys 00000001 and 00000002
                // created below.
                accounts.SetValue("{ED475418-B0D6-11D2-8C3B-00104B2A6676}", new byte[] { 1, 0, 0, 0, 2, 0, 0, 0 });
                // The store list holds a single id, which the test expects to read back as one
                // store.
                accounts.SetValue("{ED475420-B0D6-11D2-8C3B-00104B2A6676}", new byte[] { 3, 0, 0, 0 });
            }

            using (var exchange = Registry.CurrentUser.CreateSubKey(profileKey + @"\" + AccountsKey + @"\00000001"))
            {
                exchange.SetValue("Account Name", Unicode("Contoso Exchange"));
                exchange.SetValue("Service Name", Unicode("MSEMS"));
                // The MAPI clsid and the MSEMS service name go with the account the tests expect
                // to be the Exchange one.
                exchange.SetValue("clsid", ClsidMapi);
                // The service UID leads from the account to the key named Hex(ServiceUid).
                exchange.SetValue("Service UID", ServiceUid);
            }

            using (var pop = Registry.CurrentUser.CreateSubKey(profileKey + @"\" + AccountsKey + @"\00000002"))
            {
                pop.SetValue("Account Name", Unicode("Home POP3"));
                // This account has no service name or UID; the test expects its address to come
                // from the Email value.
                pop.SetValue("clsid", ClsidPop3);
                pop.SetValue("Email", Unicode("someone@example.test"));
            }

            using (var service = Registry.CurrentUser.CreateSubKey(profileKey + @"\" + Hex(ServiceUid)))
            {
                // The value under 01023d0d is the section id, so Hex(SectionId) is the next key
                // the reader opens.
                service.SetValue("01023d0d", SectionId);
            }

            using (var section = Registry.CurrentUser.CreateSubKey(profileKey + @"\" + Hex(SectionId)))
            {
                section.SetValue("00036601", new byte[] { 0x84, 0x19, 0, 0 });
                section.SetValue("001f6641", Unicode("User.One@contoso.test"));
                section.SetValue("001e6612", Encoding.ASCII.GetBytes("/o=Contoso/ou=Exchange/cn=Configuration/cn=Servers/cn=EXCH01\0"));
                section.SetValue("001e6603", Encoding.ASCII.GetBytes("/o=Contoso/ou=Exchange/cn=Recipients/cn=user.one\0"));
                // The test expects this last value to read back as Exchange version 15.1.2572.0.
                section.SetValue("0102663b", new byte[] { 15, 0, 1, 0, 0x0C, 0x0A, 0, 0 });
            }
        }

        [Fact]
        public void Profile_accounts_addresses_and_default_signatures_are_read_and_written_in_the_users_registry()
        {
            // Eight hex characters of a new GUID give each run its own profile name, so runs don't
            // read one another's accounts.
            string profileName = "evtalortest" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string profileKey = ProfilesKey + @"\" + profileName;
            SeedProfile(profileKey);
            try
            {
                // Settings for a build of Outlook 16, the major version whose Profiles key the
                // profile was seeded under.
                var settings = new OutlookSettings(new Version(16, 0, 4266, 1001));
                OutlookProfile profile = settings.GetProfiles().FindByName(profileName);

                OutlookAccountCollection accounts = profile.GetAccounts();
                // Two accounts come from the account list; the store list's single id is counted
                // as a store, not as an account.
                Assert.Equal(2, accounts.Count);
                Assert.Single(accounts.GetStores());
                // The Exchange account is expected both as the default send account and as the
                // collection's principal Exchange account.
                OutlookAccount exchange = profile.GetDefaultSendAccount();
                Assert.Equal("Contoso Exchange", exchange.Name);
                Assert.True(exchange.IsExchangeServer);
                Assert.Equal(exchange.Name, accounts.PrincipalExchangeAccount?.Name);
                // The version is read from the section reached through the service key, so this
                // assertion checks the whole chain of keys.
                Assert.Equal(new Version(15, 1, 2572, 0), exchange.ExchangeProfileSection.ExchangeVersion);
                Assert.Equal("User.One@contoso.test", exchange.GetEmailAddress());
                // The lookup address differs from the stored one only in case, so a match shows
                // that addresses are compared regardless of case.
                Assert.Equal("Contoso Exchange", profile.GetExchangeAccounts("user.one@CONTOSO.test").Single().Name);
                Assert.Empty(profile.GetExchangeAccounts("nobody@contoso.test"));

                OutlookAccount pop = accounts.FindByName("Home POP3");
                Assert.Equal(AccountClass.POP3, pop.Class);
                Assert.Equal("someone@example.test", pop.GetEmailAddress());

                // Setting a signature writes its name into the account's key; the reply signature
                // is then checked directly in the registry as a NUL-terminated UTF-16 value.
                pop.NewSignature = "Company (someone@example.test)";
                pop.ReplySignature = "Company Reply";
                Assert.Equal("Company (someone@example.test)", pop.NewSignature);
                using (var key = Registry.CurrentUser.OpenSubKey(profileKey + @"\" + AccountsKey + @"\00000002"))
                {
                    Assert.Equal(Unicode("Company Reply"), key.GetValue("Reply-Forward Signature"));
                }

                // Null removes the new-message signature and leaves the reply signature in place.
                pop.NewSignature = null;
                Assert.Null(pop.NewSignature);
                Assert.Equal("Company Reply", pop.ReplySignature);
            }
            finally
            {
                // The finally block removes the profile even when an assertion fails, so the next
                // run starts without it.
                using (var profiles = RegistryKeyEx.OpenKey(RegistryHive.CurrentUser, ProfilesKey, true))
                {
                    profiles.DeleteSubKey(profileName, true);
                }
            }
        }

        [Fact]
        public void Profile_accounts_are_read_when_the_profile_has_no_store_list()
        {
            string profileName = "evtalortest" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string profileKey = ProfilesKey + @"\" + profileName;
            SeedProfile(profileKey);
            try
            {
                using (var accounts = Registry.CurrentUser.OpenSubKey(profileKey + @"\" + AccountsKey, true))
                {
                    // Deleting the store-list value leaves a profile that has accounts but no
                    // stores.
                    accounts.DeleteValue("{ED475420-B0D6-11D2-8C3B-00104B2A6676}");
                }

                var settings = new OutlookSettings(new Version(16, 0, 4266, 1001));
                OutlookAccountCollection found = settings.GetProfiles().FindByName(profileName).GetAccounts();
                Assert.Equal(2, found.Count);
                Assert.Empty(found.GetStores());
                // The default send account is still found without a store list.
                Assert.Equal("Contoso Exchange", found.DefaultSendAccount.Name);
            }
            finally
            {
                using (var profiles = RegistryKeyEx.OpenKey(RegistryHive.CurrentUser, ProfilesKey, true))
                {
                    profiles.DeleteSubKey(profileName, true);
                }
            }
        }

        [Fact]
        public void Font_data_converts_between_registry_blob_packed_string_and_Font()
        {
            var settings = new OutlookSettings(new Version(16, 0));
            // ComposeFont is the current user's own setting, so it is read first and written back
            // in finally.
            OutlookFontData original = settings.ComposeFont;
            try
            {
                // The test expects this packed form to read as red, 11.5-point text that is bold,
                // italic and struck out.
                OutlookFontData font = OutlookFontData.UnpackFromString("Calibri;11.5;700;1;0;1;1;2;32;0000FF");
                Assert.True(font.IsBold);
                // ToArgb compares only the colour value; Color equality would also compare whether
                // the colour is a named one.
                Assert.Equal(Color.Red.ToArgb(), font.Colour.ToArgb());

                settings.ComposeFont = font;
                OutlookFontData reread = settings.ComposeFont;
                // Writing the font and reading it back must reproduce the packed string exactly,
                // field for field.
                Assert.Equal("Calibri;11.5;700;1;0;1;1;2;32;0000FF", reread.ToPackedString());

                // Font holds a GDI+ handle, so it is disposed.
                using (Font drawingFont = reread.ToFont())
                {
                    Assert.Equal(FontStyle.Bold | FontStyle.Italic | FontStyle.Strikeout, drawingFont.Style);
                    Assert.Equal(11.5f, drawingFont.SizeInPoints);
                    OutlookFontData fromFont = OutlookFontData.FromFontAndColour(drawingFont, Color.Green);
                    Assert.True(fromFont.IsItalic);
                    // ToWin32 compares only red, green and blue, so a named Green and an unnamed
                    // colour of the same value count as equal.
                    Assert.Equal(ColorTranslator.ToWin32(Color.Green), ColorTranslator.ToWin32(fromFont.Colour));
                }
            }
            finally
            {
                settings.ComposeFont = original;
            }
        }
    }
}
