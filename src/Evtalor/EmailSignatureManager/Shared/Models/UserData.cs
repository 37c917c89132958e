using Evtalor.Common;
using Evtalor.DataAccessShared;
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using Evtalor.EmailSignatureManager.Shared.Exceptions;
using Evtalor.EmailSignatureManager.Shared.Operations;
using Evtalor.EmailSignatureManager.Shared.Parsing;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.ActiveDirectory;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;

namespace Evtalor.EmailSignatureManager.Shared.Models
{
    /// <summary>
    /// Encapsulates user data which is used to populate signature fields.
    /// </summary>
    /// <remarks>
    /// This class is used to retrieve, manage, and organize the data associated with a user, 
    /// including their name, contact details, and Exchange properties. 
    /// The class also provides methods to customize user properties and populate field value mappings.
    /// </remarks>
    public class UserData : IFieldValueResolver
    {
        private readonly ADUser _user;
        private readonly Dictionary<string, string> _customPropertyLookups = new Dictionary<string, string>();

        /// <summary>
        /// Obtains user data from Active Directory properties.
        /// </summary>
        /// <param name="user">The user to use</param>
        public UserData(ADUser user)
        {
            Guard.NotNull(nameof(user), user);

            _user = user;

            // Clear fields
            FirstName = null;
            LastName = null;
            FullName = null;
            Initials = null;
            Title = null;
            Office = null;
            Department = null;
            Company = null;
            PrimaryNumber = null;
            HomeNumber = null;
            PagerNumber = null;
            MobileNumber = null;
            FaxNumber = null;
            IPNumber = null;
            Street = null;
            POBox = null;
            City = null;
            StateProvince = null;
            ZipPostalCode = null;
            CountryRegion = null;
            CountryRegionCode = null;
            EmailAddress = null;
            HomePage = null;
            Manager = null;
            MailNickName = null;
            ExchHomeMDB = null;
            ExchHomeServerName = null;
            ExchEmailAddress = null;
            ExchRecipientTypeDetails = 0;
            ExchVersion = 0;
            LegacyExchangeDN = null;
            // The array has exactly 15 slots, one for each extension attribute. Everything that
            // reads it uses indexes 0 to 14.
            ExtensionAttribute = new string[15];
            UserAccountName = null;
            UserDomainName = null;
            UserDomainDNSName = null;

            // Populate fields
            Populate();

            // This label is replaced with the quoted source name only when a data source loads
            // without error.
            SourceName = "Active Directory";

        }

        /// <summary>
        /// Obtains user data from Active Directory.
        /// </summary>
        /// <param name="user">The user to use.</param>
        /// <param name="dataSourceId">The ID for a data source to use or 0 for Active Directory.</param>
        /// <param name="store">The store for accessing data sources.</param>
        public UserData(ADUser user, int dataSourceId, Store store)
            : this(user)
        {
            // Zero means the directory only. A negative ID is rejected before any audit block
            // opens, and by then the base constructor has already loaded the directory values.
            Guard.GreaterThanOrEqual(nameof(dataSourceId), dataSourceId, 0);

            using (AuditedBlock operation = new AuditedBlock(new SignSharedOperation(nameof(UserData) + "::ctor"), true, true, false))
            {
                operation.WriteLine("Loading default user data from Active Directoy properties for '{0}' ({1})...", _user.DisplayOrCommonName, _user.DistinguishedName);

                if (dataSourceId > 0)
                {
                    // Retrieve the data source
                    DataSource source = store.LoadDataSource(dataSourceId);

                    if (source == null)
                    {
                        // A source ID that no longer exists in the store is reported as its own
                        // failure reason, so callers can tell it apart from a failure to connect.
                        throw new CustomDataLoadException(CustomDataLoadExceptionReason.DataSourceNotInStore, string.Format("Failed to load data source {0} from the store", dataSourceId));
                    }

                    // Update fields from the data source
                    operation.WriteLine("Updating user data from data source '{0}'...", source.Name);
                    // The external source replaces the general fields and clears the Exchange
                    // fields, so the Exchange fields have to be reloaded from the directory
                    // afterwards. Swapping these two steps would leave the Exchange fields empty.
                    Populate(source, operation.ConvertedOperation);

                    // Refresh Exchange fields
                    operation.WriteLine("Re-populating Exchange properties...");
                    // Only the Exchange group is re-read. Names, phones, extension attributes and
                    // the account and domain tokens keep their values from the data source or the
                    // first load.
                    Populate(exchangePropertiesOnly: true);
                }
            }
        }

        /// <summary>
        /// The first name of the user.
        /// </summary>
        public string FirstName { get; set; }

        /// <summary>
        /// The last name of the user.
        /// </summary>
        public string LastName { get; set; }

        /// <summary>
        /// The full name of the user.
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// The middle initials of the user.
        /// </summary>
        public string Initials { get; set; }

        /// <summary>
        /// The job title of the user.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// The location of the user's office.
        /// </summary>
        public string Office { get; set; }

        /// <summary>
        /// The department the user works for.
        /// </summary>
        public string Department { get; set; }

        /// <summary>
        /// The company the user works for.
        /// </summary>
        public string Company { get; set; }

        /// <summary>
        /// A description about the user.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// The primary (business) telephone number of the user.
        /// </summary>
        public string PrimaryNumber { get; set; }

        /// <summary>
        /// The home telephone number of the user.
        /// </summary>
        public string HomeNumber { get; set; }

        /// <summary>
        /// The pager number of the user.
        /// </summary>
        public string PagerNumber { get; set; }

        /// <summary>
        /// The mobile telephone number of the user.
        /// </summary>
        public string MobileNumber { get; set; }

        /// <summary>
        /// The fax telephone number of the user.
        /// </summary>
        public string FaxNumber { get; set; }

        /// <summary>
        /// The IP telephone number of the user.
        /// </summary>
        public string IPNumber { get; set; }

        /// <summary>
        /// The street address of the user.
        /// </summary>
        public string Street { get; set; }

        /// <summary>
        /// The PO Box of the user.
        /// </summary>
        public string POBox { get; set; }

        /// <summary>
        /// The city of the user.
        /// </summary>
        public string City { get; set; }

        /// <summary>
        /// The state or province of the user.
        /// </summary>
        public string StateProvince { get; set; }

        /// <summary>
        /// The postal or ZIP code of the user.
        /// </summary>
        public string ZipPostalCode { get; set; }

        /// <summary>
        /// The country or region of the user.
        /// </summary>
        public string CountryRegion { get; set; }

        /// <summary>
        /// The country code of the user (where set and different from <see cref="CountryRegion"/>.
        /// </summary>
        public string CountryRegionCode { get; set; }

        /// <summary>
        /// The primary email address of the user.
        /// </summary>
        public string EmailAddress { get; set; }

        /// <summary>
        /// The web page URL of the user.
        /// </summary>
        public string HomePage { get; set; }

        /// <summary>
        /// The name of the user's manager.
        /// </summary>
        public string Manager { get; set; }

        /// <summary>
        /// The mail nickname of the user.
        /// </summary>
        public string MailNickName { get; set; }

        /// <summary>
        /// The home mailbox store of the user.
        /// </summary>
        public string ExchHomeMDB { get; set; }

        /// <summary>
        /// The home server of the user.
        /// </summary>
        public string ExchHomeServerName { get; set; }

        /// <summary>
        /// The primary email address of the user.
        /// </summary>
        public string ExchEmailAddress { get; set; }

        /// <summary>
        /// The recipient types of the user.
        /// </summary>
        public long ExchRecipientTypeDetails { get; set; }

        /// <summary>
        /// The version of Exchange using.
        /// </summary>
        public long ExchVersion { get; set; }

        /// <summary>
        /// The Exchange legacy DN of the user.
        /// </summary>
        public string LegacyExchangeDN { get; set; }

        /// <summary>
        /// The extension attributes (extATTRIB1-15/extattrib0-14).
        /// </summary>
        public string[] ExtensionAttribute { get; private set; }

        /// <summary>
        /// The name of the data source from which the properties where loaded.
        /// </summary>
        internal string SourceName { get; private set; }

        /// <summary>
        /// The NETBIOS name of the user's logon account.
        /// </summary>
        /// <remarks>
        /// This is used for the %USERNAME% token.
        /// </remarks>
        private string UserAccountName { get; set; }

        /// <summary>
        /// The NETBIOS name of the user's domain.
        /// </summary>
        /// <remarks>
        /// This is used for the %USERDOMAIN% token.
        /// </remarks>
        private string UserDomainName { get; set; }

        /// <summary>
        /// The DNS name of the user's domain.
        /// </summary>
        /// <remarks>
        /// This is used for the %USERDNSDOMAIN% token.
        /// </remarks>
        private string UserDomainDNSName { get; set; }

        /// <summary>
        /// Retrieves the field value of a specific field by its name.
        /// </summary>
        /// <param name="name">The name of the field to retrieve the value for.</param>
        /// <returns>A <see cref="GetFieldValueResult"/> containing the name and value of the field.</returns>
        public GetFieldValueResult GetFieldValue(string name)
        {
            Guard.NotNull(nameof(name), name);

            string fieldName = name.Trim();

            // Handle whitespace field reference as a special case
            if (fieldName.Length == 0)
            {
                // A blank or whitespace-only name never reaches the switch and comes back under
                // the name "<Unknown>" rather than the empty string.
                return new GetFieldValueResult("<Unknown>");
            }
            else
            {
                // Names are matched in upper case using the invariant culture, so lookups ignore
                // case and don't depend on the machine's locale, while the trimmed name the caller
                // typed is what goes into the result.
                string nameUpper = fieldName.ToUpperInvariant();

                switch (nameUpper)
                {
                    case "FIRSTNAME":
                        return new GetFieldValueResult(fieldName, FirstName);
                    case "LASTNAME":
                        return new GetFieldValueResult(fieldName, LastName);
                    case "FULLNAME":
                        return new GetFieldValueResult(fieldName, FullName);
                    case "INITIALS":
                        return new GetFieldValueResult(fieldName, Initials);
                    case "TITLE":
                        return new GetFieldValueResult(fieldName, Title);
                    case "OFFICE":
                        return new GetFieldValueResult(fieldName, Office);
                    case "DEPARTMENT":
                        return new GetFieldValueResult(fieldName, Department);
                    case "COMPANY":
                        return new GetFieldValueResult(fieldName, Company);
                    case "DESCRIPTION":
                        return new GetFieldValueResult(fieldName, Description);
                    case "PHONE":
                        return new GetFieldValueResult(fieldName, PrimaryNumber);
                    case "HOMEPHONE":
                        return new GetFieldValueResult(fieldName, HomeNumber);
                    case "PAGER":
                        return new GetFieldValueResult(fieldName, PagerNumber);
                    case "MOBILE":
                        return new GetFieldValueResult(fieldName, MobileNumber);
                    case "FAX":
                        return new GetFieldValueResult(fieldName, FaxNumber);
                    case "IPPHONE":
                        return new GetFieldValueResult(fieldName, IPNumber);
                    case "STREET":
                        return new GetFieldValueResult(fieldName, Street);
                    case "POBOX":
                        return new GetFieldValueResult(fieldName, POBox);
                    case "CITY":
                        return new GetFieldValueResult(fieldName, City);
                    // These aliases all resolve to the same property. The data source mapping
                    // reads only "STATE" and "ZIPCODE", so a mapping entry that names "PROVINCE"
                    // or "POSTALCODE" fills nothing.
                    case "PROVINCE":
                    case "STATE":
                    case "COUNTY":
                        return new GetFieldValueResult(fieldName, StateProvince);
                    case "POSTALCODE":
                    case "ZIPCODE":
                        return new GetFieldValueResult(fieldName, ZipPostalCode);
                    case "COUNTRY":
                        return new GetFieldValueResult(fieldName, CountryRegion);
                    case "COUNTRYCODE":
                        return new GetFieldValueResult(fieldName, CountryRegionCode);
                    case "EMAIL":
                        return new GetFieldValueResult(fieldName, EmailAddress);
                    case "HOMEPAGE":
                        return new GetFieldValueResult(fieldName, HomePage);
                    case "MANAGER":
                        return new GetFieldValueResult(fieldName, Manager);
                    default:
                        {
                            // Check if field is an extension attribute, and if so, extract its number
                            if (nameUpper.StartsWith("EXTATTRIB") && int.TryParse((nameUpper.Substring("EXTATTRIB".Length)), out int extensionAttributeNumber) && (1 <= extensionAttributeNumber && extensionAttributeNumber <= 15))
                            {
                                string value = ExtensionAttribute[extensionAttributeNumber - 1];

                                return new GetFieldValueResult(fieldName, value);
                            }

                            // Check if the field is actually a reference to another Active Directory attribute
                            if (fieldName.Length >= 2 && fieldName[0] == '#' && fieldName[1] != ' ')
                            {
                                string formulaResult = GetCustomActiveDirectoryProperty(fieldName.Substring(1));
                                return new GetFieldValueResult(fieldName, formulaResult);
                            }

                            // Return the name of the field as-is, implicitly resulting in a "<Unknown>" field value being returned
                            return new GetFieldValueResult(fieldName);
                        }
                }
            }
        }

        /// <summary>
        /// Retrieves the value of a custom Active Directory property.
        /// </summary>
        /// <param name="propertyName">The name of the custom Active Directory property to retrieve.</param>
        /// <returns>The value of the custom Active Directory property. Returns the method may return <c>null</c> if the property does not exist.</returns>
        private string GetCustomActiveDirectoryProperty(string propertyName)
        {
            string result = null;

            using (AuditedBlock operation = new AuditedBlock(new SignSharedOperation(nameof(UserData) + "." + nameof(GetCustomActiveDirectoryProperty)), true, false, false))
            {
                try
                {
                    propertyName = propertyName.Trim();

                    string lookupName = propertyName.ToUpperInvariant();

                    // The cache key is the whole trimmed name in upper case, index suffix
                    // included, so "mail(2)" and "mail" are separate entries. A null result is
                    // cached as well, and a missing property isn't queried again for this
                    // instance.
                    if (_customPropertyLookups.ContainsKey(lookupName))
                    {
                        result = _customPropertyLookups[lookupName];
                        operation.WriteLine("Property '{0}' was found in the cache with value '{1}'", propertyName, result);
                    }
                    else
                    {
                        operation.WriteLine("Property '{0}' was not found in the cache...", propertyName);

                        // An optional "(n)" suffix picks a value by its 1-based position, so
                        // "proxyAddresses(2)" queries index 1. Without a suffix, or with one that
                        // doesn't parse, index 0 is used.
                        int index = 0;
                        int indexIndex = propertyName.IndexOf("(");

                        if (indexIndex != -1)
                        {
                            int indexEnd = propertyName.IndexOf(")", indexIndex);

                            if (indexEnd != -1)
                            {
                                // The text between the brackets is parsed as an int. When parsing
                                // fails, TryParse sets index to 0, so it is decremented only on
                                // success. "(0)" becomes -1, and that is passed on unchanged.
                                if ((int.TryParse(propertyName.Substring(indexIndex + 1, indexEnd - indexIndex - 1), out index)))
                                {
                                    index--;
                                }
                            }

                            // Everything from the '(' onward is cut off even when no ')' follows,
                            // so "mail(2" queries "mail" at index 0.
                            propertyName = propertyName.Substring(0, indexIndex);
                        }

                        operation.WriteLine("Querying Active Directory for property '{0}[{1}]' for user '{2}'", propertyName, index, _user.DistinguishedName);
                        object resultObject = _user.GetPropertyValue(propertyName, index);
                        // Byte-array values are read as UTF-8 text. Any other non-null value goes
                        // through Convert.ToString, and a null value leaves the result null.
                        if (resultObject is byte[] propertyValueByteArray)
                        {
                            result = Encoding.UTF8.GetString(propertyValueByteArray);
                        }
                        else if (resultObject != null)
                        {
                            result = Convert.ToString(resultObject);
                        }

                        _customPropertyLookups.Add(lookupName, result);
                        operation.WriteLine("Obtained value '{0}'", result);
                    }
                }
                catch (Exception exception)
                {
                    // An exception raised here is passed to the operation and not rethrown by this
                    // code. In that case nothing is added to the cache and null is returned,
                    // unless a cached value was already read.
                    operation.HandleFrameworkException(exception);
                }
            }

            return result;
        }

        /// <summary>
        /// This populates fields from the underlying ADS user.
        /// </summary>
        /// <param name="exchangePropertiesOnly">Populate only Exchange specific properties, not all fields.</param>
        private void Populate(bool exchangePropertiesOnly = false)
        {
            if (!exchangePropertiesOnly)
            {
                // The account and domain names feed the query tokens. They are set only on the
                // full load and never from a data source, so a source query can always be keyed on
                // the directory identity.
                UserAccountName = _user.AccountName;

                // When the domain name is blank, both domain token values stay null, and
                // UpdateQuery then replaces those tokens with empty text.
                if (!string.IsNullOrWhiteSpace(_user.DomainName))
                {
                    UserDomainName = ActiveDirectoryUtilities.GetNETBIOSDomainName(_user.DomainName, false);
                    UserDomainDNSName = ActiveDirectoryUtilities.GetResolvedDomainName(_user.DomainName, false);
                }

                FirstName = _user.FirstName;
                LastName = _user.LastName;
                FullName = _user.DisplayName;
                Initials = _user.Initials;
                Title = _user.JobTitle;
                Office = _user.Office;
                Department = _user.Department;
                Company = _user.Company;
                Description = _user.Description;
                PrimaryNumber = _user.PrimaryNumber;
                HomeNumber = _user.HomeNumber;
                PagerNumber = _user.PagerNumber;
                MobileNumber = _user.MobileNumber;
                FaxNumber = _user.FaxNumber;
                IPNumber = _user.IPNumber;
                Street = _user.Street;
                POBox = _user.POBox;
                City = _user.City;
                StateProvince = _user.StateProvince;
                ZipPostalCode = _user.ZipPostalCode;
                CountryRegion = _user.CountryRegion;
                CountryRegionCode = _user.CountryRegionCode;
                EmailAddress = _user.Mail;
                HomePage = _user.WebPage;
                Manager = _user.ManagerName;
            }

            // Exchange
            MailNickName = _user.MailNickname;
            ExchHomeMDB = _user.ExchangeHomeMDB;
            ExchHomeServerName = _user.ExchangeHomeServerName;
            // The directory load puts the mail attribute into both EmailAddress and
            // ExchEmailAddress.
            ExchEmailAddress = _user.Mail;
            ExchRecipientTypeDetails = _user.ExchangeRecipientTypeDetails;
            ExchVersion = _user.ExchangeVersion;
            LegacyExchangeDN = _user.LegacyExchangeDistinguishedName;

            if (!exchangePropertiesOnly)
            {
                // Extensions
                ExtensionAttribute[0] = _user.CustomAttribute1;
                ExtensionAttribute[1] = _user.CustomAttribute2;
                ExtensionAttribute[2] = _user.CustomAttribute3;
                ExtensionAttribute[3] = _user.CustomAttribute4;
                ExtensionAttribute[4] = _user.CustomAttribute5;
                ExtensionAttribute[5] = _user.CustomAttribute6;
                ExtensionAttribute[6] = _user.CustomAttribute7;
                ExtensionAttribute[7] = _user.CustomAttribute8;
                ExtensionAttribute[8] = _user.CustomAttribute9;
                ExtensionAttribute[9] = _user.CustomAttribute10;
                ExtensionAttribute[10] = _user.CustomAttribute11;
                ExtensionAttribute[11] = _user.CustomAttribute12;
                ExtensionAttribute[12] = _user.CustomAttribute13;
                ExtensionAttribute[13] = _user.CustomAttribute14;
                ExtensionAttribute[14] = _user.CustomAttribute15;
            }
        }

        /// <summary>
        /// This populates fields from the underlying data source.
        /// </summary>
        /// <param name="source">The data source to use.</param>
        private void Populate(DataSource source, OperationBase parentOperation)
        {
            // Load user data from the data source
            using (IDbConnection connection = Database.OpenConnectionDirect(new DatabaseSettings(source), true, parentOperation))
            {
                if (connection == null)
                {
                    string message = $"Failed to connect to data source '{source.Name}' ({source.Id}) to load user data";

                    throw new CustomDataLoadException(CustomDataLoadExceptionReason.ConnectToDataSourceFailed, message);
                }
                // Update the SQL query
                string query = UpdateQuery(source.Query);

                // Execute the query to get user data
                using (IDataReader reader = connection.OpenQueryRead(query))
                {
                    // A null reader is treated as a query failure, while a query that returns no
                    // rows fails with its own reason.
                    if (reader == null)
                    {
                        string message = $"No reader was returned for user '{UserAccountName}' from source '{source.Name}'; please check the query for the data source";
                        throw new CustomDataLoadException(CustomDataLoadExceptionReason.QueryFailedToExecute, message);
                    }

                    // Read the user data from the data reader
                    if (!reader.Read())
                    {
                        string message = $"No data was returned for user '{UserAccountName}' from source '{source.Name}'; please ensure a record exists for the user";
                        throw new CustomDataLoadException(CustomDataLoadExceptionReason.NoRecordForUser, message);
                    }

                    // Retrieve the mapping
                    string[] mappings = source.Mapping.Split(StringSplitConstants.SemiColon);

                    FirstName = GetFieldValue(reader, "FIRSTNAME", mappings);
                    LastName = GetFieldValue(reader, "LASTNAME", mappings);
                    FullName = GetFieldValue(reader, "FULLNAME", mappings);
                    Initials = GetFieldValue(reader, "INITIALS", mappings);
                    Title = GetFieldValue(reader, "TITLE", mappings);

                    Office = GetFieldValue(reader, "OFFICE", mappings);
                    Department = GetFieldValue(reader, "DEPARTMENT", mappings);
                    Company = GetFieldValue(reader, "COMPANY", mappings);
                    Description = GetFieldValue(reader, "DESCRIPTION", mappings);

                    PrimaryNumber = GetFieldValue(reader, "PHONE", mappings);
                    HomeNumber = GetFieldValue(reader, "HOMEPHONE", mappings);
                    PagerNumber = GetFieldValue(reader, "PAGER", mappings);
                    MobileNumber = GetFieldValue(reader, "MOBILE", mappings);
                    FaxNumber = GetFieldValue(reader, "FAX", mappings);
                    IPNumber = GetFieldValue(reader, "IPPHONE", mappings);

                    Street = GetFieldValue(reader, "STREET", mappings);
                    POBox = GetFieldValue(reader, "POBOX", mappings);
                    City = GetFieldValue(reader, "CITY", mappings);
                    StateProvince = GetFieldValue(reader, "STATE", mappings);
                    ZipPostalCode = GetFieldValue(reader, "ZIPCODE", mappings);
                    CountryRegion = GetFieldValue(reader, "COUNTRY", mappings);
                    CountryRegionCode = GetFieldValue(reader, "COUNTRYCODE", mappings);

                    EmailAddress = GetFieldValue(reader, "EMAIL", mappings);
                    HomePage = GetFieldValue(reader, "HOMEPAGE", mappings);
                    Manager = GetFieldValue(reader, "MANAGER", mappings);

                    // The source supplies no Exchange values, so these are cleared here and then
                    // reloaded from the directory by the constructor.
                    MailNickName = null;
                    ExchHomeMDB = null;
                    ExchHomeServerName = null;
                    ExchEmailAddress = null;
                    ExchRecipientTypeDetails = 0;
                    ExchVersion = 0;
                    LegacyExchangeDN = null;

                    // Extension fields are mapped by the names EXTATTRIB1 to EXTATTRIB15, which go
                    // to indexes 0 to 14.
                    for (int extensionIndex = 0; extensionIndex <= 14; extensionIndex++)
                    {
                        string extensionName = ("EXTATTRIB" + Convert.ToString(extensionIndex + 1));
                        ExtensionAttribute[extensionIndex] = GetFieldValue(reader, extensionName, mappings);
                    }

                    // Check if more records were returned
                    if (reader.Read())
                    {
                        string message = $"Multiple records were returned for user '{UserAccountName}' from source '{source.Name}'; please verify that the query returns one record per user";
                        throw new CustomDataLoadException(CustomDataLoadExceptionReason.MultipleRecordsForUser, message);
                    }
                }
            } // Database connection automatically closed

            // The label changes only after a single row has been read without error.
            SourceName = $"'{source.Name}'";
        }

        /// <summary>
        /// Updates the template tokens in a SQL query with user data.
        /// </summary>
        /// <param name="query">The SQL query to update.</param>
        /// <returns>The updated SQL query with template tokens replaced by user data.</returns>
        public string UpdateQuery(string query)
        {
            Guard.NotNull(nameof(query), query);

            // Each token is matched regardless of case and is replaced everywhere it appears. A
            // null value becomes empty text.
            query = ReplaceQueryToken(query, "%USEREMAIL%", EmailAddress, false);
            query = ReplaceQueryToken(query, "%USERNAME%", UserAccountName, false);
            query = ReplaceQueryToken(query, "%USERDOMAIN%", UserDomainName, false);
            query = ReplaceQueryToken(query, "%USERDNSDOMAIN%", UserDomainDNSName, false);

            return query;
        }

        /// <summary>
        /// Replaces a specified query token with a specified value.
        /// </summary>
        /// <param name="query">The query to update.</param>
        /// <param name="token">The token to replace.</param>
        /// <param name="value">The value of the replacement.</param>
        /// <param name="isEnvironmentVariable">Whether the value is the name of an environment variable.</param>
        /// <returns>An updated query token.</returns>
        private static string ReplaceQueryToken(string query, string token, string value, bool isEnvironmentVariable)
        {
            // Resolve the value where it's an environment variable
            if (isEnvironmentVariable)
            {
                value = Environment.GetEnvironmentVariable(value);
            }

            // Escape the value by doubling each ' character (to ensure re-insertion in a SQL query does not break the insertion)
            if (value != null)
            {
                // Single quotes are doubled, so O'Brien becomes O''Brien. This keeps the value
                // intact inside a quoted SQL string literal, and covers only values placed inside
                // such quotes.
                value = value.Replace("'", "''");
            }
            else
            {
                value = string.Empty;
            }

            // The token is escaped before it becomes a pattern, so its characters match literally.
            // The replacement value is returned from an evaluator, so its characters are inserted
            // literally.
            Regex rx = new Regex(Regex.Escape(token), RegexOptions.IgnoreCase);
            query = rx.Replace(query, match => value);

            return query;
        }

        /// <summary>
        /// Retrieves the field value of a specific field from a data reader.
        /// </summary>
        /// <param name="reader">The data reader to read the field value from.</param>
        /// <param name="fieldName">The name of the field to retrieve the value for.</param>
        /// <param name="mappings">The mappings between field names and column names.</param>
        /// <returns>The field value as a string.</returns>
        private static string GetFieldValue(IDataReader reader, string fieldName, string[] mappings)
        {
            string result = null;

            string columnName = null;

            // Is the specified field mapped to a column?
            foreach (string mapping in mappings)
            {
                // Only the first '=' splits a pair, so the column name can't contain '='. Entries
                // without '=' are skipped, and the first entry that matches the field wins.
                int index = mapping.IndexOf("=");

                if (index != -1)
                {
                    string mappedColumnName = mapping.Substring(0, index);
                    string mappedFieldName = mapping.Substring(index + 1);

                    // Field names are compared ordinally and without regard to case.
                    if (fieldName.Equals(mappedFieldName, StringComparison.OrdinalIgnoreCase))
                    {
                        columnName = mappedColumnName;
                        break;
                    }
                }
            }

            // Obtain the matching column in the query result
            if (!string.IsNullOrEmpty(columnName))
            {
                // The reader's indexer is used directly, so a mapped column that is missing from
                // the result makes the reader fail.
                object value = reader[columnName];

                // A database NULL comes back as DBNull, and Convert.ToString turns that into empty
                // text rather than null.
                if (value != null)
                {
                    result = Convert.ToString(value);
                }
            }

            return result;
        }

        #region "IFieldValueResolver Implementation"

        IResolvedFieldValue IFieldValueResolver.ResolveField(string name, bool resolvingForHtml, bool withinExpression, OperationBase parentOperation)
        {
            // Every resolution goes straight to GetFieldValue by name. The HTML, expression and
            // operation arguments play no part in the result.
            return GetFieldValue(name);
        }

        ResolvedFieldCollection IFieldValueResolver.GetResolvedFields()
        {
            // This will not be called since this class is not passed as the 'resolver' to a SignatureParser
            return null;
        }

        IReadOnlyCollection<string> IFieldValueResolver.GetErrors()
        {
            // This will not be called since this class is not passed as the 'resolver' to a SignatureParser
            return null;
        }

        bool IFieldValueResolver.NormaliseWhitespace
        {
            get
            {
                // This is unused by this resolver, but we'd reasonably expect the field values to already be normalised
                return false;
            }
        }

        bool IFieldValueResolver.TrimFieldValues
        {
            get
            {
                // This is unused by this resolver, but we'd reasonably expect the field values to already be trimmed
                return false;
            }
        }

        #endregion
    }
}
