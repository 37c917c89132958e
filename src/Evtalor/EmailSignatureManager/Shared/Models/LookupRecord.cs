using System;
using System.Data;
using Evtalor.DataAccessShared;
using Evtalor.EmailSignatureManager.Shared.Enumerations;

namespace Evtalor.EmailSignatureManager.Shared.Models
{
    public partial class LookupRecord
    {
        internal const String SETTING_NAME_PRIMARY_SMTP_ADDRESS = "PRIMARY_SMTP_ADDRESS";
        internal const String SETTING_NAME_EMAIL_USAGE = "EMAIL_USAGE";

        // We intentionally don't have a constructor with a DataTable input to ensure that we use the right one based on the source
        protected LookupRecord(LookupSource source, String value)
        {
            Source = source;

            // A source other than these three leaves all three values null, and
            // ResolvedLookupValue then returns null.
            if (Source == LookupSource.UserPrincipalName)
            {
                UserPrincipalName = value;
            }
            else if (Source == LookupSource.EmailAddress)
            {
                EmailAddress = value;
            }
            else if (Source == LookupSource.Identifier)
            {
                Identifier = value;
            }

            Active = false;
            Data = null;

            Usage = EmailAddressUsage.Unknown;
        }


        // We intentionally don't have a constructor with a DataTable input to ensure that we use the right one based on the source
        protected LookupRecord(LookupRecord basis)
        {
            Source = basis.Source;

            UserPrincipalName = basis.UserPrincipalName;
            EmailAddress = basis.EmailAddress;
            Identifier = basis.Identifier;

            Active = basis.Active;
            Data = basis.Data;

            Usage = basis.Usage;
        }


        // We intentionally don't have a constructor with a DataTable input to ensure that we use the right one based on the upn/email/identifier source
        internal LookupRecord(LookupSource source, DataRow row)
        {
            Source = source;

            if (Source == LookupSource.UserPrincipalName)
            {
                UserPrincipalName = Convert.ToString(row["UPNLowered"]);
            }
            else if (Source == LookupSource.EmailAddress)
            {
                EmailAddress = Convert.ToString(row["EmailLowered"]);
            }

            // Identifier is read from the row for every source, unlike the UPN and email columns,
            // which are read only for their own source.
            Identifier = Convert.ToString(row["ID"]);

            // Convert.ToBoolean throws InvalidCastException on a DBNull value, so the Active
            // column must be non-null.
            Active = Convert.ToBoolean(row["Active"]);


            Usage = EmailAddressUsage.Unknown;

            // If our source was anything other than email/upn, we will inherit the Data field, so no need to process the Data
            // field here. It comes from the database row.
            if (Source != LookupSource.Identifier)
            {
                // Convert.ToString turns a DBNull value into an empty string, so UnpackData
                // receives an empty string rather than null.
                Data = Convert.ToString(row["Data"]);

                // Parse and populate the data
                UnpackData();
            }
        }


        // We intentionally don't have a constructor with a DataTable input to ensure that we use the right one based on the upn/email/identifier source
        internal LookupRecord(LookupSource source, IDataReader reader)
        {
            Source = source;

            if (Source == LookupSource.UserPrincipalName)
            {
                UserPrincipalName = reader.GetFieldValue<String>("UPNLowered");
            }
            else if (Source == LookupSource.EmailAddress)
            {
                EmailAddress = reader.GetFieldValue<String>("EmailLowered");
            }

            // Identifier is read for every source, just as in the DataRow constructor.
            Identifier = reader.GetFieldValue<String>("ID");

            Active = reader.GetFieldValue<Boolean>("Active");


            Usage = EmailAddressUsage.Unknown;

            // If our source was anything other than email/upn, we will inherit the Data field, so no need to process the Data
            // field here. It comes from the database row.
            if (Source != LookupSource.Identifier)
            {
                Data = reader.GetFieldValue<String>("Data");

                // Parse and populate the data
                UnpackData();
            }
        }


        public LookupSource Source { get; private set; }

        public String ResolvedLookupValue
        {
            get
            {
                if (Source == LookupSource.UserPrincipalName)
                {
                    return UserPrincipalName;
                }
                else if (Source == LookupSource.EmailAddress)
                {
                    return EmailAddress;
                }
                else if (Source == LookupSource.Identifier)
                {
                    return Identifier;
                }

                return null;
            }
        }

        public String UserPrincipalName { get; private set; }

        public String EmailAddress { get; protected set; }

        public EmailAddressUsage Usage { get; protected set; }

        public String Identifier { get; protected set; }

        public Boolean Active { get; protected set; }

        public String Data { get; private set; }
    }
}
