/*
 * Turns Outlook enumeration values into English labels for log text, one overload per enumeration,
 * each a switch with a fallback label.
 */
using System;

namespace Evtalor.Outlook.Enumerations
{
    /// <summary>English names of the Outlook enumerations, for logs.</summary>
    public static class EnumFormat
    {
        public static string ToEnglishName(AccountClass value)
        {
            switch (value)
            {
                case AccountClass.AccountManager: return "Account Manager";
                case AccountClass.AddressBook: return "Address Book";
                case AccountClass.HotmailAccount: return "Hotmail Account";
                case AccountClass.ActiveSync: return "Exchange ActiveSync";
                case AccountClass.LDAPAccount: return "LDAP Account";
                // These member names already read as English, so the name itself is returned; for
                // example POP3 gives "POP3".
                case AccountClass.IMAP:
                case AccountClass.Mail:
                case AccountClass.MAPI:
                case AccountClass.POP3: return value.ToString();
                // Unknown, and any number that is not a defined member, gives "Unknown".
                default: return "Unknown";
            }
        }

        public static string ToEnglishName(OutlookComposeInFormat value)
        {
            switch (value)
            {
                case OutlookComposeInFormat.OutlookDefault: return "Outlook Default";
                case OutlookComposeInFormat.HTML: return "HTML";
                case OutlookComposeInFormat.RichText: return "Rich Text";
                case OutlookComposeInFormat.PlainText: return "Plain Text";
                // NotSpecified (-1), and any number that is not defined, gives "Not Specified".
                default: return "Not Specified";
            }
        }

        /// <summary>
        /// Only this overload is an extension method, so it can also be called as
        /// value.ToEnglishName().
        /// </summary>
        public static string ToEnglishName(this OutlookBitnessSetting value)
        {
            switch (value)
            {
                case OutlookBitnessSetting.OutlookIs32Bit: return "32-bit";
                case OutlookBitnessSetting.OutlookIs64Bit: return "64-bit";
                default: return "Unknown";
            }
        }
    }
}
