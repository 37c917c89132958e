/*
 * Reads and writes the current user's Outlook mail settings in the registry. The Outlook version
 * is either given or read from the Outlook executable's file version. Its major number picks the
 * Office key "Software\Microsoft\Office\<major>.0", and every path is built from it. The profiles
 * are listed from a key that depends on the version. The compose format and the picture option
 * live under Outlook\Options\Mail, and the fonts and theme choice under Common\MailSettings.
 * Setting a property to its "no preference" value (OutlookDefault, null, Undefined) deletes the
 * registry value.
 */
using System;
using System.Diagnostics;
using System.IO;
using Evtalor.Outlook.Enumerations;
using Evtalor.Outlook.Operations;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.Enumerations;
using Microsoft.Win32;

namespace Evtalor.Outlook
{
    /// <summary>
    /// The current user's Outlook settings, read from and written to HKEY_CURRENT_USER under the installed
    /// Outlook version: the mail profiles, the compose format, the compose/reply/plain-text fonts and the
    /// picture-sending option.
    /// </summary>
    public class OutlookSettings
    {
        /// <summary>
        /// EditorPreference keeps the editor in the bits of mask 0x70000: 1, 2 or 3 in that field
        /// means plain text, HTML or rich text.
        /// </summary>
        private const int EDITOR_PLAIN_TEXT = 0x10000;
        private const int EDITOR_HTML = 0x20000;
        private const int EDITOR_RICH_TEXT = 0x30000;
        private const int THEME_FONT_ALWAYS_USE_MY_FONTS = 2;

        /// <param name="outlookVersion">The Outlook version; when null it is read from the installed Outlook executable.</param>
        public OutlookSettings(Version outlookVersion = null)
        {
            // Without a given version, the four parts of the executable's file version are used.
            // With no executable found, Version stays null.
            if (outlookVersion == null)
            {
                FileInfo executable = OutlookHelpers.GetOutlookExecutable();
                if (executable != null)
                {
                    FileVersionInfo info = FileVersionInfo.GetVersionInfo(executable.FullName);
                    outlookVersion = new Version(info.FileMajorPart, info.FileMinorPart, info.FileBuildPart, info.FilePrivatePart);
                }
            }

            Version = outlookVersion;
            if (Version != null)
            {
                // Only the major part is used; for example 16.0.4266.1001 gives "16.0".
                VersionKeyName = $"{Version.Major}.0";
            }
        }

        /// <summary>The Outlook version, or null when no Outlook was found.</summary>
        public Version Version { get; }

        /// <summary>The version part of the Office registry paths, such as "16.0".</summary>
        private string VersionKeyName { get; }

        /// <summary>
        /// Major 11 and later counts as Outlook 2003 or newer. SetFont passes this to choose the
        /// byte form of the font.
        /// </summary>
        public bool IsOutlook2003OrBetter => (Version != null) && (Version.Major >= 11);

        private string OfficeKeyName => $@"Software\Microsoft\Office\{VersionKeyName}";

        private string MailSettingsKeyName => OfficeKeyName + @"\Common\MailSettings";

        private string MailOptionsKeyName => OfficeKeyName + @"\Outlook\Options\Mail";

        /// <summary>
        /// Lists the mail profiles: from Outlook 2013 on they are kept under the Office key, before that under the Windows
        /// Messaging Subsystem.
        /// </summary>
        public OutlookProfileCollection GetProfiles()
        {
            var profiles = new OutlookProfileCollection();
            using (var block = new AuditedBlock(new OutlookSettingsOperation("OutlookSettings.GetProfiles")))
            {
                // From major 15 (Outlook 2013) on, the profiles are kept under the Office key, for
                // example Software\Microsoft\Office\16.0\Outlook\Profiles. Older versions, and an
                // unknown version, use the Windows Messaging Subsystem key.
                string profilesKeyName = (Version != null && Version.Major >= 15)
                    ? OfficeKeyName + @"\Outlook\Profiles"
                    : @"Software\Microsoft\Windows NT\CurrentVersion\Windows Messaging Subsystem\Profiles";

                using (RegistryKeyEx key = RegistryKeyEx.OpenKey(RegistryHive.CurrentUser, profilesKeyName))
                {
                    // A missing key gives an empty collection. Otherwise each subkey name becomes
                    // one profile, which keeps its full key path.
                    if (key != null)
                    {
                        foreach (string name in key.EnumerateSubKeys())
                        {
                            profiles.Add(new OutlookProfile(this, name, RegistryKeyEx.Combine(profilesKeyName, name)));
                        }
                    }
                }

                block.SetMethodResult("Found {0} profile(s)", profiles.Count);
            }

            return profiles;
        }

        /// <summary>The format new messages are composed in; OutlookDefault when Outlook has no preference stored.</summary>
        public OutlookComposeInFormat ComposeInFormat
        {
            get
            {
                // Only the editor bits count. For example, 0x20001 & 0x70000 = 0x20000 gives HTML.
                // A missing value reads as 0, and any other field value such as 0x40000 falls to
                // OutlookDefault.
                switch (OutlookHelpers.GetRegistrySetting(MailOptionsKeyName, "EditorPreference", 0) & 0x70000)
                {
                    case EDITOR_PLAIN_TEXT: return OutlookComposeInFormat.PlainText;
                    case EDITOR_HTML: return OutlookComposeInFormat.HTML;
                    case EDITOR_RICH_TEXT: return OutlookComposeInFormat.RichText;
                    default: return OutlookComposeInFormat.OutlookDefault;
                }
            }
            set
            {
                switch (value)
                {
                    case OutlookComposeInFormat.PlainText:
                        OutlookHelpers.SetRegistrySetting(MailOptionsKeyName, "EditorPreference", EDITOR_PLAIN_TEXT);
                        break;
                    case OutlookComposeInFormat.HTML:
                        OutlookHelpers.SetRegistrySetting(MailOptionsKeyName, "EditorPreference", EDITOR_HTML);
                        break;
                    case OutlookComposeInFormat.RichText:
                        OutlookHelpers.SetRegistrySetting(MailOptionsKeyName, "EditorPreference", EDITOR_RICH_TEXT);
                        break;
                    // OutlookDefault deletes the value so that Outlook's own choice applies.
                    // NotSpecified, or an undefined number, matches no case and leaves the
                    // registry as it was.
                    case OutlookComposeInFormat.OutlookDefault:
                        OutlookHelpers.DeleteRegistrySetting(MailOptionsKeyName, "EditorPreference");
                        break;
                }
            }
        }

        public OutlookFontData ComposeFont
        {
            get => GetFont("ComposeFontSimple");
            set => SetFont("ComposeFontSimple", value);
        }

        public OutlookFontData ReplyFont
        {
            get => GetFont("ReplyFontSimple");
            set => SetFont("ReplyFontSimple", value);
        }

        public OutlookFontData PlainTextFont
        {
            get => GetFont("TextFontSimple");
            set => SetFont("TextFontSimple", value);
        }

        private OutlookFontData GetFont(string valueName)
        {
            byte[] data = OutlookHelpers.GetRegistrySetting<byte[]>(MailSettingsKeyName, valueName, null);
            // Only a 60-byte value is taken as a font. A missing value, or one of any other
            // length, reads as null.
            return (data != null && data.Length == 60) ? new OutlookFontData(data) : null;
        }

        private void SetFont(string valueName, OutlookFontData font)
        {
            // A null font deletes the value, which the getter then reads back as null.
            if (font == null)
            {
                OutlookHelpers.DeleteRegistrySetting(MailSettingsKeyName, valueName);
            }
            else
            {
                OutlookHelpers.SetRegistrySetting(MailSettingsKeyName, valueName, font.ToByteArray(IsOutlook2003OrBetter));
            }
        }

        /// <summary>Makes Outlook use the fonts set here rather than those of a theme or stationery.</summary>
        public void SetAlwaysUseMyFonts()
        {
            // Writes 2 to ThemeFont, the value for always using the user's own fonts.
            OutlookHelpers.SetRegistrySetting(MailSettingsKeyName, "ThemeFont", THEME_FONT_ALWAYS_USE_MY_FONTS);
        }

        /// <summary>Whether pictures from the Internet are sent with messages; Undefined removes the setting.</summary>
        public TripleState SendPicturesWithDocument
        {
            get
            {
                // The default -1 marks a missing value. Any other nonzero number counts as True,
                // so 2 reads as True; the setter writes only 1 or 0.
                int value = OutlookHelpers.GetRegistrySetting(MailOptionsKeyName, "Send Pictures With Document", -1);
                return (value == -1) ? TripleState.Undefined : (value != 0 ? TripleState.True : TripleState.False);
            }
            set
            {
                if (value == TripleState.Undefined)
                {
                    OutlookHelpers.DeleteRegistrySetting(MailOptionsKeyName, "Send Pictures With Document");
                }
                else
                {
                    OutlookHelpers.SetRegistrySetting(MailOptionsKeyName, "Send Pictures With Document", value == TripleState.True ? 1 : 0);
                }
            }
        }
    }
}
