using System;
using Evtalor.EmailSignatureManager.Shared.Enumerations;

namespace Evtalor.EmailSignatureManager.Shared.Models
{
    public partial class LookupRecord
    {
        internal const String UserPrincipalNameTableName = "UPN_Lookup";
        internal const String EmailAddressTableName = "Email_Address_Lookup";
        internal const String SourceFieldNameUserPrincipalName = "UPNLowered";
        internal const String SourceFieldNameEmailAddress = "EmailLowered";

        /// <summary>
        /// Reads the primary SMTP address and the e-mail usage from the packed Data column.
        /// </summary>
        private void UnpackData()
        {
            SettingCollection settings = SettingCollection.Unpack(Data);
            if (settings != null)
            {
                string primary = settings.GetValueFromSetting<String>(SETTING_NAME_PRIMARY_SMTP_ADDRESS, null);
                // An e-mail lookup keeps its own (lowered) address as the key; a UPN lookup takes the primary address.
                if (String.IsNullOrEmpty(EmailAddress) && !String.IsNullOrEmpty(primary))
                {
                    EmailAddress = primary;
                }

                Usage = settings.GetValueFromSetting<String>(SETTING_NAME_EMAIL_USAGE, null).Deserialise(EmailAddressUsage.Unknown);
            }
        }
    }
}
