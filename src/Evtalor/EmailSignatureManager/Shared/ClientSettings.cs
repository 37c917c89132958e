/*
 * Holds the Outlook client options for outgoing mail format and three fonts, each with a flag
 * saying whether it is applied, and converts them to and from a packed string of fields in the
 * form <NAME=value>. The string constructor reads fields split by SignUtilities.SplitDataString,
 * and Pack writes the same field names, so a value only travels through the packed form when its
 * flag is set.
 */
using System;
using System.Linq;
using System.Text;
using Evtalor.Outlook.Enumerations;

namespace Evtalor.EmailSignatureManager.Shared
{
    public class ClientSettings
    {
        const string FIELD_FORMAT_FOR_OUTGOING_MAIL = "FORMAT_FOR_OUTGOING_MAIL";
        const string FIELD_COMPOSING_FONT = "COMPOSING_FONT";
        const string FIELD_REPLYING_FORWARDING_FONT = "REPLYING_FORWARDING_FONT";
        const string FIELD_PLAIN_TEXT_FONT = "PLAIN_TEXT_FONT";

        public ClientSettings()
        {
            SetFormatForOutgoingMail = false;
            ComposeInThisMessageFormat = OutlookComposeInFormat.OutlookDefault;

            UseComposingFont = false;
            ComposingFont = null;

            UseReplyingForwardingFont = false;
            ReplyingForwardingFont = null;

            UsePlainTextFont = false;
            PlainTextFont = null;
        }

        /// <summary>
        /// Starts from the defaults and turns on the flag for each field found; unknown names and
        /// fields without '=' are ignored, and a null split result leaves every default in place.
        /// </summary>
        public ClientSettings(string packedSettings) : this()
        {
            string[] fields = SignUtilities.SplitDataString(packedSettings);
            if (fields != null)
            {
                foreach (string field in fields)
                {
                    // The field is split at its first '=', so for example "COMPOSING_FONT=a=b"
                    // sets ComposingFont to "a=b".
                    int index = field.IndexOf("=");
                    if (index != -1)
                    {
                        string setting = field.Substring(0, index);
                        string value = field.Substring(index + 1);

                        switch (setting)
                        {
                            case FIELD_FORMAT_FOR_OUTGOING_MAIL:
                                // A value that does not parse as a number falls back to
                                // OutlookDefault, but the flag is still set.
                                ComposeInThisMessageFormat = GetComposeInFormat(value);
                                SetFormatForOutgoingMail = true;
                                break;

                            case FIELD_COMPOSING_FONT:
                                ComposingFont = value;
                                UseComposingFont = true;
                                break;

                            case FIELD_REPLYING_FORWARDING_FONT:
                                ReplyingForwardingFont = value;
                                UseReplyingForwardingFont = true;
                                break;

                            case FIELD_PLAIN_TEXT_FONT:
                                PlainTextFont = value;
                                UsePlainTextFont = true;
                                break;
                        }
                    }
                }
            }
        }

        public bool SetFormatForOutgoingMail { get; set; }
        public OutlookComposeInFormat ComposeInThisMessageFormat { get; set; }

        public bool UseComposingFont { get; set; }
        public string ComposingFont { get; set; }

        public bool UseReplyingForwardingFont { get; set; }
        public string ReplyingForwardingFont { get; set; }

        public bool UsePlainTextFont { get; set; }
        public string PlainTextFont { get; set; }

        /// <summary>
        /// The format is written whenever its flag is set; a font is written only when its flag is
        /// set and the name is not blank. For example, UseComposingFont with "Arial" gives
        /// "&lt;COMPOSING_FONT=Arial&gt;". Null is returned when nothing was written.
        /// </summary>
        public string Pack()
        {
            StringBuilder sb = new StringBuilder();

            if (SetFormatForOutgoingMail)
                AddSetting(sb, FIELD_FORMAT_FOR_OUTGOING_MAIL, ComposeInThisMessageFormat);

            if (UseComposingFont && !string.IsNullOrWhiteSpace(ComposingFont))
                AddSetting(sb, FIELD_COMPOSING_FONT, ComposingFont);

            if (UseReplyingForwardingFont && !string.IsNullOrWhiteSpace(ReplyingForwardingFont))
                AddSetting(sb, FIELD_REPLYING_FORWARDING_FONT, ReplyingForwardingFont);

            if (UsePlainTextFont && !string.IsNullOrWhiteSpace(PlainTextFont))
                AddSetting(sb, FIELD_PLAIN_TEXT_FONT, PlainTextFont);

            if (sb.Length > 0)
                return sb.ToString();

            return null;
        }

        private static void AddSetting(StringBuilder sb, string settingName, string settingValue)
        {
            sb.Append("<");
            sb.Append(settingName);
            sb.Append("=");
            sb.Append(settingValue);
            sb.Append(">");
        }

        private static void AddSetting(StringBuilder sb, string settingName, int settingValue)
        {
            string value = Convert.ToString(settingValue);
            AddSetting(sb, settingName, value);
        }

        private static void AddSetting(StringBuilder sb, string settingName, bool settingValue)
        {
            string value = settingValue ? "1" : "0";
            AddSetting(sb, settingName, value);
        }

        /// <summary>
        /// The format is stored as its integer value, which GetComposeInFormat reads back.
        /// </summary>
        private static void AddSetting(StringBuilder sb, string settingName, OutlookComposeInFormat format)
        {
            int value = Convert.ToInt32(format);
            AddSetting(sb, settingName, value);
        }

        private static OutlookComposeInFormat GetComposeInFormat(string setting)
        {
            int value;
            // Any integer is cast, even one that matches no named member of the enum.
            if (Int32.TryParse(setting, out value))
                return (OutlookComposeInFormat)value;

            return OutlookComposeInFormat.OutlookDefault;
        }
    }
}
