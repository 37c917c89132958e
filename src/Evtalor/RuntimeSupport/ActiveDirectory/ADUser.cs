using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.DirectoryServices;
using System.Runtime.InteropServices;
using System.Security.Principal;
using Evtalor.Common;
using Evtalor.RuntimeSupport.ActiveDirectory.Attributes;
using Evtalor.RuntimeSupport.ActiveDirectory.Constants;
using Evtalor.RuntimeSupport.ActiveDirectory.Enumerations;
using Evtalor.RuntimeSupport.Enumerations;
using Evtalor.RuntimeSupport.Operations;

namespace Evtalor.RuntimeSupport.ActiveDirectory
{
    /// <summary>
    /// Encapsulates an Active Directory user.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("ADUser: {FullDescription}")]
    public sealed class ADUser : ADDomainObjectBase
    {

        #region Constants

#pragma warning disable IDE1006 // Naming Styles

        /// <summary>
        /// Indicates that the specified property is/was not set on an entry in during a search.
        /// </summary>
        /// <remarks>
        /// COM exception 0x8007200A - The specified directory service attribute or value does not exist.
        /// </remarks>
        private const int DS_NO_ATTRIBUTE_OR_VALUE = unchecked((int)0x8007200A);

        /// <summary>
        /// The 'ADS_UF_ACCOUNTDISABLE' flag of the UserAccountControl attribute.
        /// </summary>
        private const int ADS_UF_ACCOUNTDISABLE = 0x0002;

        // Exchange 2007
        private const long EXCHANGE_VERSION_2007 = 4535486012416;

        // Exchange 2010
        private const long EXCHANGE_VERSION_2010 = 44220983382016;

        // Exchange 2013 / 2016 / 2019
        private const long EXCHANGE_VERSION_2013_2016_2019 = 88218628259840;

#pragma warning restore IDE1006 // Naming Styles

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Creates a new <see cref="ADUser"/> object from an already existing DirectoryEntry.
        /// </summary>
        internal ADUser(DirectoryEntry entry) : base(entry)
        {
            // Constructing a user always registers it in the caches when caching is enabled.
            // Constructing it again for the same DN or GUID replaces the earlier instance.
            IsFullyPopulated = true;
            AddToCache(this);
        }

        /// <summary>
        /// Creates a new <see cref="ADUser"/> object from an already existing search result.
        /// </summary>
        internal ADUser(SearchResult result, bool fullyPopulated, string[] loadedProperties) : base(result, loadedProperties)
        {
            // A partially populated user is cached too, and later cache hits return it as is.
            // Callers can check IsFullyPopulated to see which kind they got.
            IsFullyPopulated = fullyPopulated;
            AddToCache(this);
        }

        #endregion

        #region Properties

        #region Identity / Personal

        /// <summary>
        /// Gets the first name / given name of the user.
        /// </summary>
        [ActiveDirectoryField("givenName", "Given-Name",
            ActiveDirectoryFieldFlags.AutoPopulate | ActiveDirectoryFieldFlags.NonEssential)]
        [TokenReplacement("FirstName", 2)]
        public string FirstName { get; private set; }

        /// <summary>
        /// Gets the last name/surname of the user.
        /// </summary>
        [ActiveDirectoryField("sn", "Surname",
            ActiveDirectoryFieldFlags.AutoPopulate | ActiveDirectoryFieldFlags.NonEssential)]
        [TokenReplacement("LastName", 4)]
        public string LastName { get; private set; }

        /// <summary>
        /// Gets the full name of the user.
        /// </summary>
        [TokenReplacement("FullName", 1)]
        private string FullName => DisplayName;

        /// <summary>
        /// Gets the user's middle name or middle initial.
        /// </summary>
        [ActiveDirectoryField("initials", "Initials",
            ActiveDirectoryFieldFlags.AutoPopulate | ActiveDirectoryFieldFlags.NonEssential)]
        [TokenReplacement("Initials", 3)]
        public string Initials { get; private set; }

        /// <summary>
        /// Gets the user's company.
        /// </summary>
        [ActiveDirectoryField("company", "Company",
            ActiveDirectoryFieldFlags.AutoPopulate | ActiveDirectoryFieldFlags.NonEssential)]
        [TokenReplacement("Company", 6)]
        public string Company { get; private set; }

        /// <summary>
        /// Gets the user's job title.
        /// </summary>
        [ActiveDirectoryField("title", "Title",
            ActiveDirectoryFieldFlags.AutoPopulate | ActiveDirectoryFieldFlags.NonEssential)]
        [TokenReplacement("Title", 7)]
        public string JobTitle { get; private set; }

        /// <summary>
        /// Gets the office where the user works.
        /// </summary>
        [ActiveDirectoryField("physicalDeliveryOfficeName", "Physical-Delivery-Office-Name",
            ActiveDirectoryFieldFlags.AutoPopulate | ActiveDirectoryFieldFlags.NonEssential)]
        [TokenReplacement("Office", 8)]
        public string Office { get; private set; }

        /// <summary>
        /// Gets the department where the user works.
        /// </summary>
        [ActiveDirectoryField("department", "Department",
            ActiveDirectoryFieldFlags.AutoPopulate | ActiveDirectoryFieldFlags.NonEssential)]
        [TokenReplacement("Department", 9)]
        public string Department { get; private set; }

        #endregion

        #region Phone Numbers

        /// <summary>
        /// Gets the user's phone number.
        /// </summary>
        [ActiveDirectoryField("telephoneNumber", "Telephone-Number",
            ActiveDirectoryFieldFlags.AutoPopulate | ActiveDirectoryFieldFlags.NonEssential)]
        [TokenReplacement("Phone", 10)]
        public string PrimaryNumber { get; private set; }

        /// <summary>
        /// Gets the user's home number.
        /// </summary>
        [ActiveDirectoryField("homePhone", "Phone-Home-Primary",
            ActiveDirectoryFieldFlags.AutoPopulate | ActiveDirectoryFieldFlags.NonEssential)]
        [TokenReplacement("HomePhone", 11)]
        public string HomeNumber { get; private set; }

        /// <summary>
        /// Gets the user's mobile / cell number.
        /// </summary>
        [ActiveDirectoryField("mobile", "Phone-Mobile-Primary",
            ActiveDirectoryFieldFlags.AutoPopulate | ActiveDirectoryFieldFlags.NonEssential)]
        [TokenReplacement("Mobile", 12)]
        public string MobileNumber { get; private set; }

        /// <summary>
        /// Gets the user's pager number.
        /// </summary>
        [ActiveDirectoryField("pager", "Phone-Pager-Primary",
            ActiveDirectoryFieldFlags.AutoPopulate | ActiveDirectoryFieldFlags.NonEssential)]
        [TokenReplacement("Pager", 13)]
        public string PagerNumber { get; private set; }

        /// <summary>
        /// Gets the user's fax number.
        /// </summary>
        [ActiveDirectoryField("facsimileTelephoneNumber", "Facsimile-Telephone-Number",
            ActiveDirectoryFieldFlags.AutoPopulate | ActiveDirectoryFieldFlags.NonEssential)]
        [TokenReplacement("Fax", 14)]
        public string FaxNumber { get; private set; }

        /// <summary>
        /// Gets the user's IP number.
        /// </summary>
        [ActiveDirectoryField("ipPhone", "Phone-Ip-Primary",
            ActiveDirectoryFieldFlags.AutoPopulate | ActiveDirectoryFieldFlags.NonEssential)]
        [TokenReplacement("IPPhone", 15)]
        public string IPNumber { get; private set; }

        #endregion

        #region Addresses

        /// <summary>
        /// Gets the 'Street' portion of the address.
        /// </summary>
        [ActiveDirectoryField("streetAddress", "Address",
            ActiveDirectoryFieldFlags.AutoPopulate | ActiveDirectoryFieldFlags.NonEssential)]
        [TokenReplacement("Street", 16)]
        public string Street { get; private set; }

        /// <summary>
        /// Gets the 'PO Box' portion of the address.
        /// </summary>
        [ActiveDirectoryField("postOfficeBox", "Post-Office-Box",
            ActiveDirectoryFieldFlags.AutoPopulate | ActiveDirectoryFieldFlags.NonEssential)]
        [TokenReplacement("POBox", 17)]
        public string POBox { get; private set; }

        /// <summary>
        /// Gets the 'City' portion of the address.
        /// </summary>
        [ActiveDirectoryField("l", "Locality-Name", 
            ActiveDirectoryFieldFlags.AutoPopulate | ActiveDirectoryFieldFlags.NonEssential)]
        [TokenReplacement("City", 18)]
        public string City { get; private set; }

        /// <summary>
        /// Gets the 'State/Province' portion of the address.
        /// </summary>
        [ActiveDirectoryField("st", "State-Or-Province-Name",
            ActiveDirectoryFieldFlags.AutoPopulate | ActiveDirectoryFieldFlags.NonEssential)]
        [TokenReplacement("State", 19)]
        [TokenReplacement("Province", 20)]
        public string StateProvince { get; private set; }

        /// <summary>
        /// Gets the 'ZIP/Postal Code' portion of the address.
        /// </summary>
        [ActiveDirectoryField("postalCode", "Postal-Code", 
            ActiveDirectoryFieldFlags.AutoPopulate | ActiveDirectoryFieldFlags.NonEssential)]
        [TokenReplacement("ZipCode", 21)]
        [TokenReplacement("PostalCode", 22)]
        public string ZipPostalCode { get; private set; }

        /// <summary>
        /// Gets the 'Country/Region' portion of the address (as a two-character code - see CountryRegionCode).
        /// </summary>
        [ActiveDirectoryField("co", "Text-Country", 
            ActiveDirectoryFieldFlags.AutoPopulate | ActiveDirectoryFieldFlags.NonEssential)]
        [TokenReplacement("Country", 23)]
        public string CountryRegion { get; private set; }

        /// <summary>
        /// Gets the 'Country/Region' portion of the address (as a two-character code).
        /// </summary>
        [ActiveDirectoryField("c", "Country-Name", 
            ActiveDirectoryFieldFlags.AutoPopulate | ActiveDirectoryFieldFlags.NonEssential)]
        [TokenReplacement("CountryCode", 24)]
        public string CountryRegionCode { get; private set; }

        #endregion

        #region Exchange Specific Properties

        /// <summary>
        /// Gets the 'Name' of the home server (just the name, not the distinguished name).
        /// </summary>
        /// <remarks>
        /// To get an object representing the home server for this mailbox, call the GetHomeServer() method.
        /// </remarks>
        [ActiveDirectoryField("msExchHomeServerName", "ms-Exch-Home-Server-Name",
            ActiveDirectoryFieldFlags.AutoPopulate | ActiveDirectoryFieldFlags.ExchangeSpecific)]
        public string ExchangeHomeServerName { get; private set; }

        /// <summary>
        /// Gets the distinguished name of the user's home mailbox database.
        /// </summary>
        [ActiveDirectoryField("homeMDB", "ms-Exch-Home-MDB",
            ActiveDirectoryFieldFlags.AutoPopulate | ActiveDirectoryFieldFlags.ExchangeSpecific | ActiveDirectoryFieldFlags.DistinguishedName)]
        public string ExchangeHomeMDB { get; private set; }

        /// <summary>
        /// Gets the Exchange version information for this user.
        /// </summary>
        [ActiveDirectoryField("msExchVersion", "ms-Exch-Version",
            ActiveDirectoryFieldFlags.AutoPopulate | ActiveDirectoryFieldFlags.UseCustomSetHandler | ActiveDirectoryFieldFlags.ExchangeSpecific)]
        public long ExchangeVersion { get; private set; }

        /// <summary>
        /// Gets a boolean value indicating if the version represents Exchange Server 2007.
        /// </summary>
        /// <remarks>
        /// The version will also need to be reported for Exchange 2007 SP1 (and possibly later
        /// versions depending on how the schema is changed).
        /// </remarks>
        public bool IsExchangeServer2007 => ExchangeVersion == EXCHANGE_VERSION_2007;

        /// <summary>
        /// Gets a boolean value indicating if the version represents Exchange Server 2010.
        /// </summary>
        public bool IsExchangeServer2010 => ExchangeVersion == EXCHANGE_VERSION_2010;

        /// <summary>
        /// Gets a boolean value indicating if the version represents Exchange Server 2007 or better.
        /// </summary>
        public bool IsExchangeServer2007OrBetter => ExchangeVersion != 0;

        /// <summary>
        /// Gets a boolean value indicating if the version represents Exchange Server 2010 or better.
        /// </summary>
        /// <remarks>
        /// This assumes that a future version of Exchange server will use a higher version flag that is not 2007.
        /// </remarks>
        public bool IsExchangeServer2010OrBetter => IsExchangeServer2007OrBetter && !IsExchangeServer2007; // assume 2010 or better

        /// <summary>
        /// Gets a boolean value indicating if the version represents Exchange Server 2013, 2016 or 2019.
        /// </summary>
        public bool IsExchangeServer2013OrHigher => ExchangeVersion == EXCHANGE_VERSION_2013_2016_2019;

        /// <summary>
        /// Gets a numeric value indicating the recipient type for the Exchange user.
        /// </summary>
        [ActiveDirectoryField("msExchRecipientTypeDetails", "ms-Exch-Recipient-Type-Details",
            ActiveDirectoryFieldFlags.AutoPopulate | ActiveDirectoryFieldFlags.ExchangeSpecific)]
        public long ExchangeRecipientTypeDetails { get; private set; }

        /// <summary>
        /// Gets a numeric value indicating the recipient display type for the Exchange user.
        /// </summary>
        /// <remarks>See the ADUserRecipientFlags enumeration for enumerated values.</remarks>
        [ActiveDirectoryField("msExchRecipientDisplayType", "ms-Exch-Recipient-Display-Type",
            ActiveDirectoryFieldFlags.AutoPopulate | ActiveDirectoryFieldFlags.ExchangeSpecific)]
        public long ExchangeRecipientDisplayType { get; private set; }

        /// <summary>
        /// Gets a numeric value indicating the remote recipient type for the Exchange user for hybrid mail flow.
        /// </summary>
        [ActiveDirectoryField("msExchRemoteRecipientType", "ms-Exch-Remote-Recipient-Type",
            ActiveDirectoryFieldFlags.AutoPopulate | ActiveDirectoryFieldFlags.ExchangeSpecific)]
        public long ExchangeRemoteRecipientType { get; private set; }

        /// <summary>
        /// Gets the Exchange culture property.
        /// </summary>
        [ActiveDirectoryField("msExchUserCulture", "ms-Exch-User-Culture",
            ActiveDirectoryFieldFlags.AutoPopulate | ActiveDirectoryFieldFlags.ExchangeSpecific | ActiveDirectoryFieldFlags.NonEssential)]
        public string ExchangeCulture { get; private set; }

        /// <summary>
        /// Gets the Legacy Distinguished Name.
        /// </summary>
        [ActiveDirectoryField("legacyExchangeDN", "Legacy-Exchange-DN",
            ActiveDirectoryFieldFlags.AutoPopulate | ActiveDirectoryFieldFlags.ExchangeSpecific | ActiveDirectoryFieldFlags.NonEssential)]
        public string LegacyExchangeDistinguishedName { get; private set; }

        /// <summary>
        /// Gets the 'Mail' property on the user object (X500/SMTP style identifier).
        /// </summary>
        [ActiveDirectoryField("mail", "E-mail-Addresses",
            ActiveDirectoryFieldFlags.AutoPopulate)]
        [TokenReplacement("Email", 5)]
        public string Mail { get; private set; }

        /// <summary>
        /// Gets the mail nickname for the mailbox.
        /// </summary>
        /// <remarks>
        /// This value is a component of the SMTP address for the user in the format
        /// part1.part2.part3@domain.
        /// </remarks>
        [ActiveDirectoryField("mailNickname", "ms-Exch-Mail-Nickname",
            ActiveDirectoryFieldFlags.AutoPopulate | ActiveDirectoryFieldFlags.ExchangeSpecific)]
        public string MailNickname { get; private set; }

        /// <summary>
        /// Gets the forwarding address for the recipient.
        /// </summary>
        [ActiveDirectoryField("targetAddress", "Target-Address",
            ActiveDirectoryFieldFlags.AutoPopulate | ActiveDirectoryFieldFlags.NonEssential)]
        public string TargetAddress { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this user is 'hosted off premises'.
        /// </summary>
        /// <remarks>
        /// For this object to be flagged as hosted oof premises, the 'Target-Address' property must be populated to
        /// specify where the true storage for the item can be located.
        /// </remarks>
        public bool IsHostedOffPremises
        {
            get
            {
                bool result = false;

                // A value made only of whitespace counts as absent, so the user is not treated as
                // hosted off premises.
                if (!string.IsNullOrWhiteSpace(TargetAddress))
                {
                    result = true;
                }

                return result;
            }
        }

        /// <summary>
        /// Gets the 'WWW-Home-Page' property on the user object.
        /// </summary>
        [ActiveDirectoryField("wWWHomePage", "WWW-Home-Page", ActiveDirectoryFieldFlags.AutoPopulate | ActiveDirectoryFieldFlags.NonEssential)]
        [TokenReplacement("Homepage", 25)]
        public string WebPage { get; private set; }

        /// <summary>
        /// Gets a value indicating whether or not the user is hidden from Outlook's address book.
        /// </summary>
        /// <remarks>
        /// Network accounts that (for example) have normal or service accounts typically set as this account type.
        /// </remarks>
        /// <value><c>true</c> if hide from address book; otherwise, <c>false</c>.</value>
        [ActiveDirectoryField("msExchHideFromAddressLists", "ms-Exch-Hide-From-Address-Lists",
            ActiveDirectoryFieldFlags.AutoPopulate | ActiveDirectoryFieldFlags.UseCustomSetHandler | ActiveDirectoryFieldFlags.ExchangeSpecific)]
        public bool HideFromAddressLists { get; private set; }

        /// <summary>
        /// Gets the user principal name associated with the account (user@upn.suffix.com).
        /// </summary>
        /// <remarks>
        /// The MSDN description of this property states that the DNS domain name is no more
        /// than 20 characters. This is wrong and a datatype mismatch.
        /// </remarks>
        [ActiveDirectoryField("userPrincipalName", "User-Principal-Name",
            ActiveDirectoryFieldFlags.AutoPopulate)]
        public string UserPrincipalName { get; private set; }

        /// <summary>
        /// Gets the distinguished name of the user's manager.
        /// </summary>
        [ActiveDirectoryField("manager", "Manager",
            ActiveDirectoryFieldFlags.AutoPopulate | ActiveDirectoryFieldFlags.DistinguishedName | ActiveDirectoryFieldFlags.NonEssential)]
        public string Manager { get; private set; }

        /// <summary>
        /// Gets the primary group ID associated with the account.
        /// </summary>
        [ActiveDirectoryField("primaryGroupId", "Primary-Group-ID",
            ActiveDirectoryFieldFlags.AutoPopulate | ActiveDirectoryFieldFlags.UseCustomSetHandler | ActiveDirectoryFieldFlags.NonEssential)]
        public uint PrimaryGroupId { get; private set; }

        /// <summary>
        /// Gets the manager's name of the user as a template replacement.
        /// </summary>
        [TokenReplacement("Manager", 26)]
        public string ManagerName
        {
            get
            {
                string Result = null;

                // This can trigger a directory lookup the first time the property is read, for
                // example during token replacement.
                ADUser Manager = GetManager();
                if (Manager != null)
                {
                    Result = Manager.FullName;
                }

                return Result;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets a string describing the user.
        /// </summary>
        /// <remarks>
        /// This value will be either the 'Display Name', 'Common Name' or the 'Name'. The first non-null value
        /// will be the one returned from the property.
        /// </remarks>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public string FullDescription
        {
            get
            {
                string Result = null;

                // The order is DisplayName, then Name, then CommonName. Each empty value falls
                // through to the next one, and "<Unknown>" is the last resort.
                if (!string.IsNullOrEmpty(DisplayName))
                {
                    Result = DisplayName;
                }
                else if (!string.IsNullOrEmpty(Name))
                {
                    Result = Name;
                }
                else if (!string.IsNullOrEmpty(CommonName))
                {
                    Result = CommonName;
                }

                if (string.IsNullOrEmpty(Result))
                {
                    Result = "<Unknown>";
                }

                return Result;
            }
        }

        /// <summary>
        /// Gets a boolean value indicating if the user has a mailbox.
        /// </summary>
        /// <remarks>
        /// This property uses the presence of a 'homeMDB' property as an indication that a
        /// mailbox is located and is being maintained. If the property is missing then this
        /// value will be false.
        /// </remarks>
        public bool IsMailboxEnabled
        {
            get
            {
                bool Result = false;

                // Both checks are needed. A mail nickname alone, or a database without a nickname,
                // does not count as a mailbox.
                if (!string.IsNullOrWhiteSpace(MailNickname))
                {
                    if (!string.IsNullOrWhiteSpace(ExchangeHomeMDB))
                    {
                        Result = true;
                    }
                    else if (!string.IsNullOrWhiteSpace(ExchangeHomeServerName))
                    {
                        Result = true;
                    }
                }

                return Result;
            }
        }

        /// <summary>
        /// Gets a boolean value indicating if the user is disabled.
        /// </summary>
        /// <remarks>
        /// The 'ADS_USER_FLAG_ENUM' enumeration includes a 'ADS_UF_ACCOUNTDISABLE' value that is used to check the
        /// UserAccountControl attribute to determine whether or not an account is enabled.
        /// </remarks>
        public bool IsDisabled => ((int)UserAccountControl & ADS_UF_ACCOUNTDISABLE) == ADS_UF_ACCOUNTDISABLE;

        /// <summary>
        /// Gets whether or not this user object has been fully loaded from the directory.
        /// </summary>
        public bool IsFullyPopulated { get; }

        #region Custom Attributes

        /// <summary>
        /// Gets the value of the custom attribute 1 on this mailbox (if the underlying attribute 
        /// msExchExtensionCustomAttribute1 is populated).
        /// </summary>
        /// <remarks>
        /// The template replacement implementation uses the current value of the property
        /// at the time the script executes unless the value is cached.
        /// </remarks>
        [ActiveDirectoryField("extensionattribute1", "http://schemas.microsoft.com/exchange/extensionattribute1",
            ActiveDirectoryFieldFlags.AutoPopulate | ActiveDirectoryFieldFlags.ExchangeSpecific | ActiveDirectoryFieldFlags.NonEssential)]
        [TokenReplacement("EXTATTRIB1", 50)]
        [TokenReplacement("CustomAttribute1")]
        public string CustomAttribute1 { get; private set; }


        /// <summary>
        /// Gets the value of the custom attribute 2 on this mailbox (if the underlying attribute 
        /// msExchExtensionCustomAttribute2 is populated).
        /// </summary>
        /// <remarks>
        /// The template replacement implementation uses the current value of the property
        /// at the time the script executes unless the value is cached.
        /// </remarks>
        [ActiveDirectoryField("extensionattribute2", "http://schemas.microsoft.com/exchange/extensionattribute2",
            ActiveDirectoryFieldFlags.AutoPopulate | ActiveDirectoryFieldFlags.ExchangeSpecific | ActiveDirectoryFieldFlags.NonEssential)]
        [TokenReplacement("EXTATTRIB2", 51)]
        [TokenReplacement("CustomAttribute2")]
        public string CustomAttribute2 { get; private set; }

        /// <summary>
        /// Gets the value of the custom attribute 3 on this mailbox (if the underlying attribute
        /// msExchExtensionCustomAttribute3 is populated).
        /// </summary>
        /// <remarks>
        /// The template replacement implementation uses the current value of the property
        /// at the time the script executes unless the value is cached.
        /// </remarks>
        [ActiveDirectoryField("extensionattribute3", "http://schemas.microsoft.com/exchange/extensionattribute3",
            ActiveDirectoryFieldFlags.AutoPopulate | ActiveDirectoryFieldFlags.ExchangeSpecific | ActiveDirectoryFieldFlags.NonEssential)]
        [TokenReplacement("EXTATTRIB3", 52)]
        [TokenReplacement("CustomAttribute3")]
        public string CustomAttribute3 { get; private set; }

        /// <summary>
        /// Gets the value of the custom attribute 4 on this mailbox (if the underlying attribute
        /// msExchExtensionCustomAttribute4 is populated).
        /// </summary>
        /// <remarks>
        /// The template replacement implementation uses the current value of the property
        /// at the time the script executes unless the value is cached.
        /// </remarks>
        [ActiveDirectoryField("extensionattribute4", "http://schemas.microsoft.com/exchange/extensionattribute4",
            ActiveDirectoryFieldFlags.AutoPopulate | ActiveDirectoryFieldFlags.ExchangeSpecific | ActiveDirectoryFieldFlags.NonEssential)]
        [TokenReplacement("EXTATTRIB4", 53)]
        [TokenReplacement("CustomAttribute4")]
        public string CustomAttribute4 { get; private set; }

        /// <summary>
        /// Gets the value of the custom attribute 5 on this mailbox (if the underlying attribute 
        /// msExchExtensionCustomAttribute5 is populated).
        /// </summary>
        /// <remarks>
        /// The template replacement implementation uses the current value of the property
        /// at the time the script executes unless the value is cached.
        /// </remarks>
        [ActiveDirectoryField("extensionattribute5", "http://schemas.microsoft.com/exchange/extensionattribute5",
            ActiveDirectoryFieldFlags.AutoPopulate | ActiveDirectoryFieldFlags.ExchangeSpecific | ActiveDirectoryFieldFlags.NonEssential)]
        [TokenReplacement("EXTATTRIB5", 54)]
        [TokenReplacement("CustomAttribute5")]
        public string CustomAttribute5 { get; private set; }

       /// <summary>
        /// Gets the value of the custom attribute 6 on this mailbox (if the underlying attribute 
        /// msExchExtensionCustomAttribute6 is populated).
        /// </summary>
        /// <remarks>
        /// The template replacement implementation uses the current value of the property
        /// at the time the script executes unless the value is cached.
        /// </remarks>
        [ActiveDirectoryField("extensionattribute6", "http://schemas.microsoft.com/exchange/extensionattribute6",
            ActiveDirectoryFieldFlags.AutoPopulate | ActiveDirectoryFieldFlags.ExchangeSpecific | ActiveDirectoryFieldFlags.NonEssential)]
        [TokenReplacement("EXTATTRIB6", 55)]
        [TokenReplacement("CustomAttribute6")]
        public string CustomAttribute6 { get; private set; }

        /// <summary>
        /// Gets the value of the custom attribute 7 on this mailbox (if the underlying attribute 
        /// msExchExtensionCustomAttribute7 is populated).
        /// </summary>
        /// <remarks>
        /// The template replacement implementation uses the current value of the property
        /// at the time the script executes unless the value is cached.
        /// </remarks>
        [ActiveDirectoryField("extensionattribute7", "http://schemas.microsoft.com/exchange/extensionattribute7",
            ActiveDirectoryFieldFlags.AutoPopulate | ActiveDirectoryFieldFlags.ExchangeSpecific | ActiveDirectoryFieldFlags.NonEssential)]
        [TokenReplacement("EXTATTRIB7", 56)]
        [TokenReplacement("CustomAttribute7")]
        public string CustomAttribute7 { get; private set; }

        /// <summary>
        /// Gets the value of the custom attribute 8 on this mailbox (if the underlying attribute 
        /// msExchExtensionCustomAttribute8 is populated).
        /// </summary>
        /// <remarks>
        /// The template replacement implementation uses the current value of the property
        /// at the time the script executes unless the value is cached.
        /// </remarks>
        [ActiveDirectoryField("extensionattribute8", "http://schemas.microsoft.com/exchange/extensionattribute8",
            ActiveDirectoryFieldFlags.AutoPopulate | ActiveDirectoryFieldFlags.ExchangeSpecific | ActiveDirectoryFieldFlags.NonEssential)]
        [TokenReplacement("EXTATTRIB8", 57)]
        [TokenReplacement("CustomAttribute8")]
        public string CustomAttribute8 { get; private set; }

        /// <summary>
        /// Gets the value of the custom attribute 9 on this mailbox (if the underlying attribute
        /// msExchExtensionCustomAttribute9 is populated).
        /// </summary>
        /// <remarks>
        /// The template replacement implementation uses the current value of the property
        /// at the time the script executes unless the value is cached.
        /// </remarks>
        [ActiveDirectoryField("extensionattribute9", "http://schemas.microsoft.com/exchange/extensionattribute9",
            ActiveDirectoryFieldFlags.AutoPopulate | ActiveDirectoryFieldFlags.ExchangeSpecific | ActiveDirectoryFieldFlags.NonEssential)]
        [TokenReplacement("EXTATTRIB9", 58)]
        [TokenReplacement("CustomAttribute9")]
        public string CustomAttribute9 { get; private set; }

        /// <summary>
        /// Gets the value of the custom attribute 10 on this mailbox (if the underlying attribute 
        /// msExchExtensionCustomAttribute10 is populated).
        /// </summary>
        /// <remarks>
        /// The template replacement implementation uses the current value of the property
        /// at the time the script executes unless the value is cached.
        /// </remarks>
        [ActiveDirectoryField("extensionattribute10", "http://schemas.microsoft.com/exchange/extensionattribute10",
            ActiveDirectoryFieldFlags.AutoPopulate | ActiveDirectoryFieldFlags.ExchangeSpecific | ActiveDirectoryFieldFlags.NonEssential)]
        [TokenReplacement("EXTATTRIB10", 59)]
        [TokenReplacement("CustomAttribute10")]
        public string CustomAttribute10 { get; private set; }

        /// <summary>
        /// Gets the value of the custom attribute 11 on this mailbox (if the underlying attribute 
        /// msExchExtensionCustomAttribute11 is populated).
        /// </summary>
        /// <remarks>
        /// The template replacement implementation uses the current value of the property
        /// at the time the script executes unless the value is cached.
        /// </remarks>
        [ActiveDirectoryField("extensionattribute11", "http://schemas.microsoft.com/exchange/extensionattribute11",
            ActiveDirectoryFieldFlags.AutoPopulate | ActiveDirectoryFieldFlags.ExchangeSpecific | ActiveDirectoryFieldFlags.NonEssential)]
        [TokenReplacement("EXTATTRIB11", 60)]
        [TokenReplacement("CustomAttribute11")]
        public string CustomAttribute11 { get; private set; }

        /// <summary>
        /// Gets the value of the custom attribute 12 on this mailbox (if the underlying attribute 
        /// msExchExtensionCustomAttribute12 is populated).
        /// </summary>
        /// <remarks>
        /// The template replacement implementation uses the current value of the property
        /// at the time the script executes unless the value is cached.
        /// </remarks>
        [ActiveDirectoryField("extensionattribute12", "http://schemas.microsoft.com/exchange/extensionattribute12",
            ActiveDirectoryFieldFlags.AutoPopulate | ActiveDirectoryFieldFlags.ExchangeSpecific | ActiveDirectoryFieldFlags.NonEssential)]
        [TokenReplacement("EXTATTRIB12", 61)]
        [TokenReplacement("CustomAttribute12")]
        public string CustomAttribute12 { get; private set; }

        /// <summary>
        /// Gets the value of the custom attribute 13 on this mailbox (if the underlying attribute 
        /// msExchExtensionCustomAttribute13 is populated).
        /// </summary>
        /// <remarks>
        /// The template replacement implementation uses the current value of the property
        /// at the time the script executes unless the value is cached.
        /// </remarks>
        [ActiveDirectoryField("extensionattribute13", "http://schemas.microsoft.com/exchange/extensionattribute13",
            ActiveDirectoryFieldFlags.AutoPopulate | ActiveDirectoryFieldFlags.ExchangeSpecific | ActiveDirectoryFieldFlags.NonEssential)]
        [TokenReplacement("EXTATTRIB13", 62)]
        [TokenReplacement("CustomAttribute13")]
        public string CustomAttribute13 { get; private set; }

        /// <summary>
        /// Gets the value of the custom attribute 14 on this mailbox (if the underlying attribute 
        /// msExchExtensionCustomAttribute14 is populated).
        /// </summary>
        /// <remarks>
        /// The template replacement implementation uses the current value of the property
        /// at the time the script executes unless the value is cached.
        /// </remarks>
        [ActiveDirectoryField("extensionattribute14", "http://schemas.microsoft.com/exchange/extensionattribute14",
            ActiveDirectoryFieldFlags.AutoPopulate | ActiveDirectoryFieldFlags.ExchangeSpecific | ActiveDirectoryFieldFlags.NonEssential)]
        [TokenReplacement("EXTATTRIB14", 63)]
        [TokenReplacement("CustomAttribute14")]
        public string CustomAttribute14 { get; private set; }

        /// <summary>
        /// Gets the value of the custom attribute 15 on this mailbox (if the underlying attribute 
        /// msExchExtensionCustomAttribute15 is populated).
        /// </summary>
        /// <remarks>
        /// The template replacement implementation uses the current value of the property
        /// at the time the script executes unless the value is cached.
        /// </remarks>
        [ActiveDirectoryField("extensionattribute15", "http://schemas.microsoft.com/exchange/extensionattribute15",
            ActiveDirectoryFieldFlags.AutoPopulate | ActiveDirectoryFieldFlags.ExchangeSpecific | ActiveDirectoryFieldFlags.NonEssential)]
        [TokenReplacement("EXTATTRIB15", 64)]
        [TokenReplacement("CustomAttribute15")]
        public string CustomAttribute15 { get; private set; }

        #endregion
        #endregion
        #endregion

        #region Methods

        #region Overrides

        protected override bool SetPropertyValue(ActiveDirectoryFieldAttribute field, object value)
        {
            bool Result = base.SetPropertyValue(field, value);

            if (Result == false && field != null)
            {
                // The custom handlers run only when the base class did not set the value. They are
                // matched on the field's name, compared without regard to case.
                if (field.DisplayName.Equals("msExchHideFromAddressLists", StringComparison.OrdinalIgnoreCase))
                {
                    if (value != null)
                    {
                        // This uses Convert.ToBoolean, so a null value is mapped to false below
                        // rather than being converted.
                        HideFromAddressLists = System.Convert.ToBoolean(value);
                    }
                    else
                    {
                        HideFromAddressLists = false;
                    }

                    Result = true;
                }
                else if (field.DisplayName.Equals("msExchVersion", StringComparison.OrdinalIgnoreCase))
                {
                    // msExchVersion is a large integer, so it needs the Integer8 conversion rather
                    // than a plain cast.
                    ExchangeVersion = ActiveDirectoryUtilities.ConvertInteger8Value(value, false);
                    Result = true;
                }
                else if (field.DisplayName.Equals("primaryGroupId", StringComparison.OrdinalIgnoreCase))
                {
                    // Convert.ToUInt32 throws on a negative or out-of-range value, and that
                    // exception propagates out of population.
                    PrimaryGroupId = System.Convert.ToUInt32(value);
                    Result = true;
                }
            }

            return Result;
        }

        #endregion

        #region Validate User Principal Name

        /// <summary>
        /// Validates that the UPN for a user is populated and well formed.
        /// </summary>
        /// <returns>True if user principal name can be determined to be valid.</returns>
        public bool IsValidUPN()
        {
            return ValidateUserPrincipalName(UserPrincipalName);
        }

        /// <summary>
        /// Validates that that the specified UPN is populated and well formed.
        /// </summary>
        /// <returns>True if user principal name can be determined to be valid.</returns>
        public static bool ValidateUserPrincipalName(string candidate)
        {
            bool Result = false;

            if (!string.IsNullOrWhiteSpace(candidate))
            {
                // The check runs on the trimmed text, so surrounding spaces neither count toward
                // the length nor move the '@' index.
                string CandidateTrimmed = candidate.Trim();

                // Fewer than five trimmed characters cannot hold one character, an '@' and three
                // more, so the index check is skipped.
                if (CandidateTrimmed.Length >= 5)
                {
                    int Index = CandidateTrimmed.IndexOf("@");
                    int Minimum = 1;
                    int Maximum = CandidateTrimmed.Length - 4;
                    if (Index >= Minimum && Index <= Maximum)
                    {
                        Result = true;
                    }
                }
            }

            return Result;
        }

        #endregion

        #region Get Home Server

        /// <summary>
        /// Gets the home server for this user object (no mailbox object returned).
        /// </summary>
        public string GetHomeServer()
        {
            ExchangeServer HomeServer;
            return GetHomeServer(out HomeServer);
        }
        /// <summary>
        /// Gets the home server for this user object.
        /// </summary>
        public string GetHomeServer(out ExchangeServer homeServer)
        {
            string Result = null;

            // The out parameter is set to null first, so it is null whenever the database route
            // does not produce a server.
            homeServer = null;

            ActiveDirectoryOperation Operation = new ActiveDirectoryOperation("ADUser.GetHomeServer", true, false);
            using (AuditedBlock Block = new AuditedBlock(Operation, false, false, false))
            {
                // If the server cannot be found via the mailbox database, fall back to the home server name

                // #1) Use MDB & database owning server
                if (System.StringExtensions.IsNullOrWhiteSpace(Result) && !System.StringExtensions.IsNullOrWhiteSpace(ExchangeHomeMDB))
                {
                    // Try and find the mailbox database (that will indirectly identify the server object)
                    try
                    {
                        MailboxDatabase Database = MailboxDatabase.GetUserMailboxDatabase(this);
                        if (Database != null)
                        {
                            if (!System.StringExtensions.IsNullOrWhiteSpace(Database.OwningServer))
                            {
                                homeServer = ExchangeServer.GetExchangeServerFromDistinguishedName(Database.OwningServer);
                                if (homeServer != null)
                                {
                                    // The TCP/IP address is preferred, and the common name is used
                                    // only when no address is set.
                                    Result = System.StringExtensions.OrIfNullOrWhiteSpace(homeServer.TcpIpAddress, homeServer.CommonName);
                                }
                            }
                            else
                            {
                                Block.WriteLine("WARNING: The 'OwningServer' property on the database was not defined");
                            }
                        }
                        else
                        {
                            Block.WriteLine("WARNING: Failed to load the mailbox database");
                        }
                    }
                    catch (Exception Exception)
                    {
                        // Failures here are logged verbosely and then fall through to the
                        // home-server-name route below.
                        ApplicationLog.WriteFrameworkException(Exception, Operation, ExceptionLogLevel.Verbose);
                    }
                }

                // #2) Use HomeServerName property (deprecated)
                if (System.StringExtensions.IsNullOrWhiteSpace(Result) && !System.StringExtensions.IsNullOrWhiteSpace(ExchangeHomeServerName))
                {
                    // Now try looking for auto generated name / IP address
                    string Marker = "/CN=";
                    // The text after the last "/CN=" is taken, matched without regard to case. For
                    // ".../cn=Servers/cn=MAIL01" the result is "MAIL01". Without the marker,
                    // Result stays null.
                    int Index = ExchangeHomeServerName.LastIndexOf(Marker, StringComparison.OrdinalIgnoreCase);
                    if (Index >= 0)
                    {
                        Index += Marker.Length;
                        Result = ExchangeHomeServerName.Substring(Index);
                    }
                }

                // This warning also appears when the server name came from the fallback route,
                // because that route never loads a server object.
                if (homeServer == null)
                {
                    Block.WriteLine("WARNING: Failed to the load the server object from the domain");
                }

                Block.SetReturnValue(Result);
            }

            return Result;
        }
        #endregion

        #region Get Manager

        /// <summary>
        /// Gets a user object representing the manager for this user.
        /// </summary>
        /// <returns>
        /// This method returns a User object representing the manager for this user.
        /// Null is returned if the distinguished name is not defined of the manager object
        /// cannot be found (the call will fail silently).
        /// </returns>
        public ADUser GetManager()
        {
            // The manager is loaded at most once per instance. A null result is not remembered, so
            // a failed or missing manager is looked up again on every call.
            if (mManager == null && !System.StringExtensions.IsNullOrWhiteSpace(Manager))
            {
                using (AuditedBlock Block = new AuditedBlock(new ActiveDirectoryOperation("ADUser.GetManager", true, false)))
                {
                    try
                    {
                        mManager = GetUserFromDistinguishedName(Manager);
                    }
                    catch (Exception Exception)
                    {
                        // The block handles the exception, so GetManager returns null instead of
                        // throwing. The ManagerName token then resolves to null.
                        Block.HandleFrameworkException(Exception);
                    }
                }
            }

            return mManager;
        }
        #endregion

        #region Get Primary Group

        /// <summary>
        /// Gets the primary group for the current user.
        /// </summary>
        /// <param name="corePropertiesOnly">True if only core properties should be loaded for the GROUP.</param>
        /// <returns>An AD GROUP object if the primary group was found; null otherwise.</returns>
        public ADGroup GetPrimaryGroup(bool corePropertiesOnly)
        {
            ADGroup Result = null;

            ActiveDirectoryOperation Operation = new ActiveDirectoryOperation("ADUser.GetPrimaryGroup", true, false);
            using (AuditedBlock Block = new AuditedBlock(Operation))
            {
                // Get the primary group RID for the user
                uint PrimaryGroupRID = GetPrimaryGroupId();
                // A RID of 0 means the id could not be found on the object or by a fresh search.
                // In that case null is returned and no exception is thrown.
                if (PrimaryGroupRID > 0)
                {
                    // Building the SID needs the domain SID. Without it, the method throws instead
                    // of returning null, so callers can tell a missing domain SID apart from a
                    // user with no primary group.
                    if (this.mDomainSID == null)
                    {
                        throw new NullReferenceException("The 'DomainSid' property on this object has not been set");
                    }

                    try
                    {
                        // Get the SID for the group from the domain SID and group ID
                        string DomainGroupSid = string.Format("{0}-{1}", mDomainSID, PrimaryGroupRID);

                        // MSDN suggests conversion is possible. Disregard the return value
                        new SecurityIdentifier(DomainGroupSid);

                        // Build a path to the group object in the domain directly
                        string CleanedDomainName = string.Empty;
                        if (!System.StringExtensions.IsNullOrWhiteSpace(this.DomainName))
                        {
                            // Ensure there's a trailing slash on the domain name 
                            CleanedDomainName = this.DomainName.EnsureEndsWith("/");
                        }
                        // Binding by SID reaches the group without a search and without knowing
                        // its distinguished name.
                        string Path = "LDAP://" + CleanedDomainName + "<SID=" + DomainGroupSid + ">";

                        Block.WriteLine("Loading primary group for user '{0}' ({1}) from path '{2}'...", this.FullDescription, this.DistinguishedName, Path);

                        // The entry is disposed as soon as the group object has been built from
                        // it.
                        using (DirectoryEntry Entry = ActiveDirectoryUtilities.BuildEntry(Path))
                        {
                            Result = ADGroup.GetGroupFromDirectoryEntry(Entry, true, corePropertiesOnly);
                        }

                        Block.WriteLine("The primary group for the user '{0}' ({1})", Result.FullDescription, Result.DistinguishedName);
                    }
                    catch (COMException Exception)
                    {
                        // If the ID represents the Domain Users group, permissions may prevent the process from loading
                        // the object to get the properties. In this circumstance we'll simulate the group!
                        if (Exception.ErrorCode == ADUser.DS_NO_ATTRIBUTE_OR_VALUE)
                        {
                            WellKnownAccountType RIDAccount = ADDomainObjectBase.GetWellKnownAccountType(PrimaryGroupRID);
                            // The simulated group is built only for the well-known domain users
                            // RID. Any other RID with this error still throws.
                            if (RIDAccount == WellKnownAccountType.DomainUsers)
                            {
                                Block.WriteLine("WARNING: Permissions have prevented the 'Domain Users' group from being loaded; creating a simulated instance...");
                                Result = ADGroup.BuildSimulatedDomainUsers(DomainName, this.mDomainSID);
                            }
                        }

                        // Reaching this point with no group means the COM error could not be
                        // recovered. It is rethrown with the RID so the failing group can be
                        // identified.
                        if (Result == null)
                        {
                            throw new ApplicationException(string.Format("Failed to load the primary group for the user (RID = {0})", PrimaryGroupRID), Exception);
                        }
                    }
                    catch (Exception Exception)
                    {
                        throw new ApplicationException(string.Format("Failed to load the primary group for the user (RID = {0})", PrimaryGroupRID), Exception);
                    }
                }
                else
                {
                    Block.WriteLine("ERROR: The primary group ID for this user is not available => unable to load the primary group");
                }
            }

            return Result;
        }

        private uint GetPrimaryGroupId()
        {
            uint Result = this.PrimaryGroupId;
            // Zero means the attribute was not loaded into this instance, for example for
            // core-properties-only objects. A base search on the user's own entry fetches it
            // directly.
            if (Result == 0)
            {
                using (AuditedBlock Block = new AuditedBlock(new ActiveDirectoryOperation("ADUser.GetPrimaryGroupId", true, false)))
                {
                    if (!System.StringExtensions.IsNullOrWhiteSpace(this.DistinguishedName))
                    {
                        Block.WriteLine("Looking up Primary Group Id for user '{0}' ({1})", this.FullDescription, this.DistinguishedName);
                        using (DirectoryEntry Entry = ActiveDirectoryUtilities.BuildEntryFromDistinguishedName(this.DistinguishedName))
                        {
                            // Only primaryGroupId is requested, so the search stays small. The
                            // cached PrimaryGroupId property is not updated from this result.
                            string[] PropertiesToLoad = { "primaryGroupId" };

                            using (DirectorySearcher Searcher = new DirectorySearcher(Entry, null, PropertiesToLoad, SearchScope.Base))
                            {
                                SearchResult Match = Searcher.FindOneWithRetry();
                                if (Match != null)
                                {
                                    // PropertiesToLoad[0] is reused as the attribute name, so the
                                    // request and the read cannot drift apart.
                                    Result = Match.GetPropertyValue<uint>(PropertiesToLoad[0]);
                                }
                                else
                                {
                                    Block.WriteLine("ERROR: The search did not return a result for the user");
                                }
                            }
                        }
                    }
                    else
                    {
                        Block.WriteLine("ERROR: The Distinguished Name for this user is not defined");
                    }

                    Block.SetReturnValue(Result);
                }
            }

            return Result;
        }
        #endregion

        #region Is DDL Member

        /// <summary>
        /// Gets a boolean value indicating if the user is a member of the specified dynamic distribution list.
        /// </summary>
        /// <param name="list">The dynamic distribution list to check for membership.</param>
        /// <returns>
        /// A tri-state indicating if the user is a member and also that the determination was successfully made.
        /// </returns>
        public TripleState IsMemberOfDDL(ADGroup list)
        {
            TripleState Result = TripleState.Error;

            using (AuditedBlock Block = new AuditedBlock(new ActiveDirectoryOperation("ADUser.IsMemberOfDDL", true, false)))
            {
                // A list counts as a dynamic distribution list only when both the base DN and the
                // filter are set. Otherwise the result stays Error and is not False, so "not a
                // member" is never reported without a real search.
                if (!string.IsNullOrWhiteSpace(list.DDLBaseDN) && !string.IsNullOrWhiteSpace(list.DDLFilter))
                {
                    // The base DN and filter are logged before the search, so a failing query can
                    // be reproduced from the log.
                    Block.WriteLine("Determining if user '{0}' ({1}) is a member of dynamic distribution list '{2}' ({3})", this.FullDescription, this.DistinguishedName, list.FullDescription, list.DistinguishedName);
                    Block.WriteLine("DDL base DN: {0}", list.DDLBaseDN);
                    Block.WriteLine("DDL filter: {0}", list.DDLFilter);

                    // Perform the search from the specified base DN
                    using (DirectoryEntry Entry = ActiveDirectoryUtilities.BuildEntryFromDistinguishedName(list.DDLBaseDN))
                    {
                        string FilterTerm = ActiveDirectoryUtilities.EscapeLdapFilterTerm(this.DistinguishedName);

                        // Join the two filters so that only objects that match both will be returned
                        string Filter = "(&" + list.DDLFilter + "(distinguishedName=" + FilterTerm + "))";

                        // The search is rooted at the list's base DN, so a user outside that
                        // subtree is reported as False even when the filter alone would match.
                        using (DirectorySearcher Searcher = new DirectorySearcher(Entry, Filter))
                        {
                            SearchResult Match = Searcher.FindOneWithRetry();

                            // If a match was found then the user is a member of the DDL; otherwise,
                            // if the query completed successfully and no error message were returned
                            // the user is not a member of the given DDL...
                            Result = (Match != null) ? TripleState.True : TripleState.False;
                        }
                    }
                }
                else
                {
                    Block.WriteLine("The group '{0}' ({1}) is not a dynamic distribution list", list.Name, list.DistinguishedName);
                }

                Block.SetReturnValue(Result);
            }

            return Result;
        }
        #endregion

        #region Is Member of Query-based Dynamic Group

        /// <summary>
        /// Gets a boolean value indicating if the user is a member of the specified rules-based group.
        /// </summary>
        /// <param name="group">The rules-based (query) group to check for membership.</param>
        /// <returns>
        /// A tri-state indicating if the user is a member and also that the determination was successfully made.
        /// </returns>
        public TripleState IsMemberOfQBG(QueryBasedGroup group)
        {
            TripleState Result = TripleState.Error;

            using (AuditedBlock Block = new AuditedBlock(new ActiveDirectoryOperation("ADUser.IsMemberOfQBG", true, false)))
            {
                // Without a query there is nothing to evaluate, so the result stays Error rather
                // than False.
                if (!string.IsNullOrWhiteSpace(group.Query))
                {
                    Block.WriteLine("Determining if user '{0}' ({1}) is a member of rules-based group '{2}' ({3})", this.FullDescription, this.DistinguishedName, group.FullDescription, group.DistinguishedName);
                    Block.WriteLine("Group query: {0}", group.Query);

                    string FilterTerm = ActiveDirectoryUtilities.EscapeLdapFilterTerm(this.DistinguishedName);

                    // Join the two filters so that only objects that match both will be returned
                    string Filter = "(&" + group.Query + "(distinguishedName=" + FilterTerm + "))";

                    // The group's own search configuration decides where the query runs, so
                    // membership is judged in the same scope the group itself uses.
                    ADUserCollection UsersInQbg = ActiveDirectoryUtilities.GetUsersFromFilter(group.GetSearchConfiguration(), Filter, null, null, 0, true);
                    // A null collection is treated as a failed lookup and leaves the result as
                    // Error. Only a returned collection can yield True or False.
                    if (UsersInQbg != null)
                    {
                        if (UsersInQbg.Count > 0)
                        {
                            Result = TripleState.True;
                        }
                        else
                        {
                            Result = TripleState.False;
                        }
                    }
                }
                else
                {
                    Block.WriteLine("The group '{0}' ({1}) does not have a query defined", group.Name, group.DistinguishedName);
                }

                Block.SetReturnValue(Result);
            }

            return Result;
        }

        #endregion

        #region Get Groups

        /// <summary>
        /// Gets a collection of the groups for which this user is an immediate member.
        /// </summary>
        /// <param name="includeNested">
        /// True if nested group memberships are to be evaluated. If true then the groups collection will include
        /// any groups of which the specified group is a member that are not returned from the primary search.
        /// </param>
        /// <param name="corePropertiesOnly">True if only core properties should be loaded.</param>
        /// <returns>
        /// An AD GROUP COLLECTION containing the groups for which this user is an immediate member. If the user is not a member
        /// of any groups, the collection will be empty.
        /// </returns>
        public ADGroupCollection GetGroups(ADSearchConfiguration config, bool includeNested, bool corePropertiesOnly)
        {
            ADGroupCollection GroupsList = null;

            ActiveDirectoryOperation Operation = new ActiveDirectoryOperation("ADUser.GetGroups", true, false);
            using (AuditedBlock Block = new AuditedBlock(Operation))
            {
                // Determine if there's an existing member of list from the cache
                GroupsList = GetMembershipFromCache(this, includeNested);
                if (GroupsList != null)
                {
                    Block.WriteLine("The user is a member of {0} group(s) (resolved via the cache)", GroupsList.Count);
                }
                else
                {
                    Block.WriteLine("Loading the top-level groups of which user '{0}' is a member...", this.DisplayOrCommonName);

                    // Build the filter to locate the immediate groups for which this user
                    // object is a member of.
                    string FilterTerm = ActiveDirectoryUtilities.EscapeLdapFilterTerm(this.DistinguishedName);
                    // Only objects of class group are matched. The distinguished name is escaped
                    // so that characters such as parentheses in it cannot end the filter early.
                    string Filter = "(&(member=" + FilterTerm + ")(objectClass=group))";

                    GroupsList = ActiveDirectoryUtilities.GetGroupsFromFilter(config, Filter, this.DomainName, null, 0, corePropertiesOnly);

                    Block.WriteLine("Loading the primary group for user '{0}'...", this.DisplayOrCommonName);
                    ADGroup PrimaryGroup = GetPrimaryGroup(corePropertiesOnly);

                    // Add the primary group to the collection
                    GroupsList.Add(PrimaryGroup);

                    // Now perform nested searching to find groups that contain groups that the
                    // user is a member of
                    if (includeNested == true)
                    {
                        Block.WriteLine("Resolving the nested group membership for user '{0}'...", this.DisplayOrCommonName);

                        // Now add any nested group memberships to the collection
                        GroupsList.AddNestedGroups(config, corePropertiesOnly);
                    }
                    else
                    {
                        // We have to check for cancellation here since the nested search may never be performed; however
                        // the potential for a long time to resolve the set of root groups is there and so must be cancelled!
                        if (ActiveDirectoryUtilities.ShouldCancelQuery(ActiveDirectoryCancellableQuery.PopulatingObjectCollection))
                        {
                            if (Block != null)
                            {
                                Block.WriteLine("WARNING: Determining the user's groups has been cancelled; the collection will be cleared and the 'CancelledDuringPopulate' property set to true");
                            }

                            // Since we want to return a consistent view of the data during cancellation, we'll get rid of
                            // the groups that we've found and mark the list as having failed to be populated
                            GroupsList.Clear();

                            // Since the error count is set to -1, the CancelledDuringPopulate property will be set to true as well
                            GroupsList.SetPopulateErrorCount(-1);
                        }
                    }

                    // Add the root groups to the cache (if the query completed without cancellation)
                    AddMembershipToCache(this, GroupsList, includeNested);

                    // After a cancellation the count is always 0, so it is not reported as a real
                    // membership count.
                    if (GroupsList.CancelledDuringPopulate == false)
                    {
                        Block.WriteLine("The user is a member of {0} group(s)", GroupsList.Count);
                    }
                }
            }

            return GroupsList;
        }
        #endregion

        #region GetIdentities

        /// <summary>
        /// Gets a list of the unique identities that can be used in a GetUserFromName() search to locate this user object.
        /// </summary>
        /// <param name="includeUserPrincipalName">
        /// If true, the 'User-Principal-Name' attribute is included.
        /// </param>
        /// <param name="includeEmailAddresses">
        /// If true, the 'Mail' attribute and the primary and secondary SMTP addresses are included.
        /// </param>
        /// <returns>
        /// A list of unique user identities.
        /// </returns>
        public List<UserIdentity> GetIdentities(bool includeUserPrincipalName, bool includeEmailAddresses)
        {
            // The single email flag drives the primary SMTP, secondary SMTP and Mail choices
            // together.
            return GetIdentities(includeUserPrincipalName, includeEmailAddresses, includeEmailAddresses, includeEmailAddresses, null);
        }

        /// <summary>
        /// Gets a list of the unique identities that can be used in a GetUserFromName() search to locate this user object.
        /// </summary>
        /// <param name="includeUserPrincipalName">
        /// If true, the 'User-Principal-Name' attribute is included.
        /// </param>
        /// <param name="includePrimarySMTPAddress">
        /// If true, the primary SMTP address from the 'ProxyAddresses' attribute is included.
        /// </param>
        /// <param name="includeSecondarySMTPAddresses">
        /// If true, all secondary SMTP addresses from the 'ProxyAddresses' attribute are included.
        /// </param>
        /// <param name="includeMailProperty">
        /// If true, and if the 'Mail' attribute is populated, it will be returned in the results.
        /// </param>
        /// <returns>
        /// A list of unique user identities.
        /// </returns>
        public List<UserIdentity> GetIdentities(bool includeUserPrincipalName, bool includePrimarySMTPAddress, bool includeSecondarySMTPAddresses, bool includeMailProperty)
        {
            return GetIdentities(includeUserPrincipalName, includePrimarySMTPAddress, includeSecondarySMTPAddresses, includeMailProperty, null);
        }

        /// <summary>
        /// Gets a list of the unique identities that can be used in a GetUserFromName() search to locate this user object.
        /// </summary>
        /// <param name="includeUserPrincipalName">
        /// If true, the 'User-Principal-Name' attribute is included.
        /// </param>
        /// <param name="includePrimarySMTPAddress">
        /// If true, the primary SMTP address from the 'ProxyAddresses' attribute is included.
        /// </param>
        /// <param name="includeSecondarySMTPAddresses">
        /// If true, all secondary SMTP addresses from the 'ProxyAddresses' attribute are included.
        /// </param>
        /// <param name="includeMailProperty">
        /// If true, and if the 'Mail' attribute is populated, it will be returned in the results.
        /// </param>
        /// <param name="auditedBlock">
        /// If not null, decision factors are reported into the block. If this value is null (a typical
        /// use case) then no audit logging is performed.
        /// </param>
        /// <returns>
        /// A list of unique user identities.
        /// </returns>
        public List<UserIdentity> GetIdentities(bool includeUserPrincipalName, bool includePrimarySMTPAddress, bool includeSecondarySMTPAddresses, bool includeMailProperty, AuditedBlock auditedBlock)
        {
            List<UserIdentity> IncludedIdentities = new List<UserIdentity>();
            List<UserIdentity> ExcludedIdentities = new List<UserIdentity>();

            // Identities are added in the order Mail, UPN, then proxy addresses. The same address
            // can appear more than once under different types, such as Mail and primary SMTP.
            if (!string.IsNullOrWhiteSpace(this.Mail))
            {
                UserIdentity Identity = new UserIdentity(IdentityType.MailProperty, this.Mail);
                if (includeMailProperty)
                {
                    IncludedIdentities.Add(Identity);
                }
                else
                {
                    ExcludedIdentities.Add(Identity);
                }
            }

            if (!string.IsNullOrWhiteSpace(this.UserPrincipalName))
            {
                UserIdentity Identity = new UserIdentity(IdentityType.UserPrincipalName, this.UserPrincipalName);
                if (includeUserPrincipalName)
                {
                    IncludedIdentities.Add(Identity);
                }
                else
                {
                    ExcludedIdentities.Add(Identity);
                }
            }

            // Obtain additional identities via the proxy addresses (SMTP only)
            if (this.ProxyAddresses != null)
            {
                foreach (string ProxyAddressEntry in this.ProxyAddresses)
                {
                    // The comparison is ordinal and case-sensitive. An upper-case "SMTP:" prefix
                    // marks the primary address and lower-case "smtp:" marks secondary ones. Other
                    // address types, such as X500 entries, are skipped.
                    if (ProxyAddressEntry.StartsWith("SMTP:", StringComparison.Ordinal))
                    {
                        string Identity = ProxyAddressEntry.Substring("SMTP:".Length);
                        UserIdentity PrimarySMTP = new UserIdentity(IdentityType.PrimarySMTPAddress, Identity);

                        if (includePrimarySMTPAddress)
                        {
                            IncludedIdentities.Add(PrimarySMTP);
                        }
                        else
                        {
                            ExcludedIdentities.Add(PrimarySMTP);
                        }
                    }
                    else if (ProxyAddressEntry.StartsWith("smtp:", StringComparison.Ordinal))
                    {
                        string Identity = ProxyAddressEntry.Substring("smtp:".Length);
                        UserIdentity AlternateSMTP = new UserIdentity(IdentityType.SecondarySMTPAddress, Identity);

                        if (includeSecondarySMTPAddresses)
                        {
                            IncludedIdentities.Add(AlternateSMTP);
                        }
                        else
                        {
                            ExcludedIdentities.Add(AlternateSMTP);
                        }
                    }
                }
            }

            // If an auditing block has been passed, dump the decision factors to the log
            if (auditedBlock != null)
            {
                // The excluded list exists only for this log output. Excluded identities never
                // reach the returned list.
                if (IncludedIdentities.Count == 0)
                {
                    auditedBlock.WriteLine("WARNING: No identities found for user '{0}'", this.DisplayOrCommonName);
                }
                else
                {
                    if (IncludedIdentities.Count == 1)
                    {
                        auditedBlock.WriteLine("Found 1 identity:");
                    }
                    else
                    {
                        auditedBlock.WriteLine("Found {0} identities:", IncludedIdentities.Count);
                    }

                    foreach (UserIdentity Identity in IncludedIdentities)
                    {
                        string IdentityType = Identity.Type.ToEnglishName();
                        auditedBlock.WriteLine("  '{0}' ({1})", Identity.Identity, IdentityType);
                    }
                }

                if (ExcludedIdentities.Count != 0)
                {
                    if (ExcludedIdentities.Count == 1)
                    {
                        auditedBlock.WriteLine("Excluded 1 identity:");
                    }
                    else
                    {
                        auditedBlock.WriteLine("Excluded {0} identities:", ExcludedIdentities.Count);
                    }

                    foreach (UserIdentity Identity in ExcludedIdentities)
                    {
                        string IdentityType = Identity.Type.ToEnglishName();
                        auditedBlock.WriteLine("  '{0}' ({1})", Identity.Identity, IdentityType);
                    }
                }
            }

            return IncludedIdentities;
        }

        /// <summary>
        /// Gets the primary SMTP address for the user, resolved from the 'Mail' property or the base class implementation.
        /// </summary>
        /// <returns>
        /// The primary SMTP address for this user. Null is returned if the user object does not
        /// have a primary SMTP address.
        /// </returns>
        /// <remarks>
        /// If MAIL is populated, use this property.
        /// If it is not populated, use the base class implementation to determine if one can be resolved.
        /// </remarks>
        public override string GetPrimarySMTPAddress()
        {
            // Mail is preferred even when it differs from the "SMTP:" proxy address. The base
            // lookup is used only when Mail is empty or whitespace.
            string Result = this.Mail;
            if (System.StringExtensions.IsNullOrWhiteSpace(Result))
            {
                Result = base.GetPrimarySMTPAddress();
            }

            return Result;
        }

        #endregion

        #region Intern Strings

        protected override void InternCommonStringProperties()
        {
            base.InternCommonStringProperties();

            if (!System.StringExtensions.IsNullOrWhiteSpace(ObjectCategory))
            {
                // Interning makes repeated values such as company or database names share one
                // instance. Interned strings stay alive for the life of the process.
                ObjectCategory = string.Intern(ObjectCategory);
            }

            // These are typically repeated a lot
            if (!System.StringExtensions.IsNullOrWhiteSpace(Company))
            {
                Company = string.Intern(Company);
            }
            if (!System.StringExtensions.IsNullOrWhiteSpace(ExchangeHomeMDB))
            {
                ExchangeHomeMDB = string.Intern(ExchangeHomeMDB);
            }
            if (!System.StringExtensions.IsNullOrWhiteSpace(ExchangeHomeServerName))
            {
                ExchangeHomeServerName = string.Intern(ExchangeHomeServerName);
            }
        }

        #endregion

        #region Static Methods

        #region Support Routines

        private string BuildMembershipCacheKey(bool includedNested)
        {
            // The nested flag is part of the key so that direct-only and nested results for the
            // same user are cached separately and never returned for each other.
            return DistinguishedName + ":" + includedNested.Serialise();
        }

        #endregion

        #region Get Current User

        /// <summary>
        /// Gets the AD user that represents the account under which the current process is running.
        /// </summary>
        /// <returns>An ADUser object representing the current user; null is returned if no match is found.</returns>
        public static ADUser GetCurrentUser()
        {
            using (AuditedBlock Block = new AuditedBlock(new ActiveDirectoryOperation("ADUser.GetCurrentUser", true, false)))
            {
                // Environment.UserName carries no domain part. The domain is supplied separately
                // from the current user's domain name.
                string CurrentUserFilter = ActiveDirectoryUtilities.BuildFilterFromName(Environment.UserName, DomainObjectDetails.ObjectType.User);
                string CurrentUserDomain = ActiveDirectoryUtilities.CurrentUserDomainName;
                ADSearchConfiguration Config = ADSearchConfiguration.LDAP;

                // Locate the object using the filter built from the user name
                return ActiveDirectoryUtilities.GetObjectFromFilter<ADUser>(CurrentUserFilter, Config, CurrentUserDomain);
            }
        }
        #endregion

        #region Get User from Name

        /// <summary>
        /// Gets an existing user with use of the search pattern given configuration.
        /// </summary>
        public static ADUser GetUserFromName(string name, ADSearchConfiguration config = null)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                // An empty or whitespace name is treated like a missing one and throws before any
                // search.
                throw new ArgumentNullException(nameof(name));
            }

            ADUser Result = null;

            using (AuditedBlock Block = new AuditedBlock(new ActiveDirectoryOperation("ADUser.GetUserFromName", true, false)))
            {
                string ConfigDescription = "<not set>";

                if (config != null)
                {
                    ConfigDescription = config.Mode.ToEnglishName();
                }

                Block.WriteLine("Locate user '{0}'; config = {1}", name, ConfigDescription);

                // Complex rules apply where the name can be a UPN, email, SID, GUID, etc.
                DomainObjectDetails Details = DomainObjectDetails.GetObjectDetails(name, DomainObjectDetails.ObjectType.Any);
                // A name that cannot be classified yields null without querying the directory.
                if (Details != null)
                {
                    string Filter = Details.BuildFilterFromName();
                    Result = ActiveDirectoryUtilities.GetObjectFromFilter<ADUser>(Filter, config, Details.DomainName);
                }
            }

            return Result;
        }
        #endregion

        #region Get User from Mailbox Guid

        /// <summary>
        /// Gets a user object representing the user with the specified mailbox identifier.
        /// </summary>
        public static ADUser GetUserFromMailboxGuid(Guid mailboxGuid, ADSearchConfiguration config = null, string domainName = null)
        {
            if (mailboxGuid == Guid.Empty)
            {
                // An empty GUID is rejected before any filter is built, because it cannot name a
                // mailbox.
                throw new ArgumentNullException(nameof(mailboxGuid));
            }

            using (AuditedBlock Block = new AuditedBlock(new ActiveDirectoryOperation("ADUser.GetUserFromMailboxGuid", true, false)))
            {
                // Build the filter in the correct format
                string MailboxGuidHex = mailboxGuid.ToOctetString();
                string Filter = "(&(msExchMailboxGuid=" + MailboxGuidHex + "))";

                // Perform the search
                ADUser Result = ActiveDirectoryUtilities.GetObjectFromFilter<ADUser>(Filter, config, domainName);

                return Result;
            }
        }
        #endregion

        #region Get User from Distinguished Name

        /// <summary>
        /// Gets an ADUser object from its distinguished name (with caching).
        /// </summary>
        /// <param name="distinguishedName">The distinguished name of the user to find.</param>
        /// <returns>
        /// A fully loaded and populated AD USER object if the search succeeds; null otherwise.
        /// </returns>
        public static ADUser GetUserFromDistinguishedName(string distinguishedName)
        {
            return GetUserFromDistinguishedName(distinguishedName, true);
        }

        /// <summary>
        /// Gets an AD USER object from its distinguished name.
        /// </summary>
        /// <param name="distinguishedName">The distinguished name of the user to look up.</param>
        /// <param name="recordEntryExit">True if entry and exit of the operation are to be recorded.</param>
        /// <returns>An AD USER object represening the match; null if the object could not be loaded.</returns>
        private static ADUser GetUserFromDistinguishedName(string distinguishedName, bool recordEntryExit)
        {
            ADUser Result = null;

            using (AuditedBlock Block = new AuditedBlock(new ActiveDirectoryOperation("ADUser.GetUserFromDistinguishedName", recordEntryExit, false)))
            {
                if (!System.StringExtensions.IsNullOrWhiteSpace(distinguishedName))
                {
                    Block.WriteLine("Loading user from DN '{0}'...", distinguishedName);

                    // Check for the user being in the cache
                    Result = GetFromCache(distinguishedName, Block);

                    // If the object is not in the cache, build it from the domain
                    if (Result == null)
                    {
                        using (DirectoryEntry Entry = ActiveDirectoryUtilities.BuildEntryFromDistinguishedName(distinguishedName))
                        {
                            // The cache was checked just above, so the directory-entry path is
                            // told not to check it again.
                            Result = ADUser.GetUserFromDirectoryEntry(Entry, false);
                        }

                        if (Result != null)
                        {
                            Block.WriteLine("Found user '{0}'", Result.FullDescription);
                        }
                        else
                        {
                            Block.WriteLine("Failed to locate the user");
                        }
                    }
                }
            }

            return Result;

        }
        #endregion

        #region Get Object from Object Guid

        /// <summary>
        /// Gets a user object representing the user with the specified ObjectGUID.
        /// </summary>
        /// <param name="objectGuid">The identifier for the object.</param>
        /// <param name="config">
        /// Options for how the object is to be loaded; if null, the default configuration is used.
        /// </param>
        /// <param name="domainName">The name of the domain to load the user from.</param>
        /// <returns>
        /// An AD USER object representing the match; null if the object could not be loaded.
        /// </returns>
        public static ADUser GetUserFromObjectId(Guid objectGuid, ADSearchConfiguration config = null, string domainName = null)
        {
            // Guid.Empty is rejected up front because it cannot identify an object and would never
            // match the cache or the directory.
            if (objectGuid == Guid.Empty)
            {
                throw new ArgumentNullException(nameof(objectGuid));
            }

            ADUser Result = null;

            bool UserCheck = true;

            ActiveDirectoryOperation Operation = new ActiveDirectoryOperation("ADUser.GetUserFromObjectId", true, false);
            using (AuditedBlock Block = new AuditedBlock(Operation))
            {
                Block.WriteLine("Loading user from identifier '{0}'...", objectGuid);
                if (config != null)
                {
                    string ModeDescription = config.Mode.ToEnglishName();
                    Block.WriteLine("  => Search Configuration Mode: {0}", ModeDescription);
                }

                if (!System.StringExtensions.IsNullOrWhiteSpace(domainName))
                {
                    Block.WriteLine("  => Domain Name: {0}", domainName);
                }

                // Check to see if the result is in the cache already
                Result = GetFromCache(objectGuid, Block);

                // If there's no cached value, load the user from the domain
                if (Result == null)
                {
                    // Recalculate the search configuration using the passed values
                    ADSearchConfiguration UsedConfig = config;

                    // If a configuration was not passed, assume the default...
                    if (UsedConfig == null)
                    {
                        UsedConfig = ADSearchConfiguration.LDAP;
                    }

                    // A special case is when all known forests are to be queried for the object...
                    if (UsedConfig.Mode == ADSearchConfiguration.QueryMode.QueryAllKnownDomains)
                    {
                        Block.WriteLine("Querying all known domains...");

                        // Get a list of all known domains...
                        ReadOnlyCollection<string> Domains = ActiveDirectoryUtilities.GetKnownDomains(false, false, false, false);
                        if (Domains != null)
                        {
                            // for each domain, try and find the user by GUID in it, and if successful
                            // exit the enumeration and return the result...
                            foreach (string UsedDomainName in Domains)
                            {
                                try
                                {
                                    // The nested call passes a null config, which defaults to LDAP
                                    // mode. It therefore queries one domain and cannot recurse
                                    // into the all-domains branch again.
                                    Result = ADUser.GetUserFromObjectId(objectGuid, null, UsedDomainName);
                                    if (Result != null)
                                    {
                                        // The first domain that returns a user wins, and the
                                        // remaining domains are not queried.
                                        break;
                                    }
                                }
                                catch (DirectoryServicesCOMException exception)
                                {
                                    // Look specifically for the "The object does not exist" exception
                                    // as this shouldn't be noted in the log since we're searching for
                                    // something that probably does not exist in multiple forests...
                                    if (exception.ErrorCode == -2147016656)
                                    {
                                        Block.WriteLine("No object with the specified GUID is on the server");
                                    }
                                    else
                                    {
                                        ApplicationLog.WriteFrameworkException(exception, Operation, ExceptionLogLevel.Verbose);
                                    }
                                }
                                catch (Exception Exception)
                                {
                                    ApplicationLog.WriteFrameworkException(Exception, Operation, ExceptionLogLevel.Verbose);
                                }
                            }
                        }

                        // In this special case, we don't perform a member check and instead rely on the AD lookup...
                        UserCheck = false;
                    }
                    else if (UsedConfig.Mode == ADSearchConfiguration.QueryMode.GlobalCatalog)
                    {
                        Block.WriteLine("Querying Global Catalog for the group with ObjectGUID '{0}'...", objectGuid.ToString("B").ToUpperInvariant());
                        string RootName = UsedConfig.GetRootPath(domainName, ADSearchConfiguration.ConvertDomainNameMode.Resolve, Block);
                        RootName = RootName.EnsureEndsWith("/");

                        // Now search using the raw object guid and fetch the 'DistinguishedName' property only...
                        string ObjectGuidString = objectGuid.ToString("D").ToUpperInvariant();
                        string TestPath= RootName + "<GUID=" + ObjectGuidString + ">";
                        string DistinguishedName = null;
                        using (DirectoryEntry Entry = ActiveDirectoryUtilities.BuildEntry(TestPath))
                        {
                            // Only the distinguished name is read through the global catalog path.
                            // The full object is then loaded by DN, which checks the cache first.
                            DistinguishedName = Entry.GetPropertyValue<string>(Names.DistinguishedName);
                        }

                        if (!System.StringExtensions.IsNullOrWhiteSpace(DistinguishedName))
                        {
                            // False suppresses the entry and exit records of the nested operation,
                            // because this block already records them.
                            Result = ADUser.GetUserFromDistinguishedName(DistinguishedName, false);
                        }
                        else
                        {
                            Block.WriteLine("No user was found matching the GUID");
                        }
                    }
                    else
                    {
                        // If NetBIOS names are used to specify the domain, this method will resolve it
                        string RootName = UsedConfig.GetRootPath(domainName, ADSearchConfiguration.ConvertDomainNameMode.Resolve, Block);
                        RootName = RootName.EnsureEndsWith("/");

                        // Now load the object directly using the raw object guid...
                        string ObjectGuidString = objectGuid.ToString("D").ToUpperInvariant();
                        string TestPath = RootName + "<GUID=" + ObjectGuidString + ">";
                        
                        Block.WriteLine("Loading object using path '{0}'...", TestPath);
                        using (DirectoryEntry Entry = ActiveDirectoryUtilities.BuildEntry(TestPath))
                        {
                            Result = ADUser.GetUserFromDirectoryEntry(Entry, false);
                        }

                        Block.WriteLine("Found user '{0}' ({1})", Result.FullDescription, Result.DistinguishedName);
                    }

                    // If an object was created, sanity check that it represents a user
                    if (Result != null)
                    {
                        // This check is skipped when all known domains were queried
                        if (UserCheck == true)
                        {
                            // If there is no 'user' class in the multi-valued 'objectClass' property value
                            // the 'user' object type is invalid
                            bool ImplementsUser = Result.ImplementsClass("user");
                            // Computer accounts also carry the 'user' class, so they are excluded
                            // explicitly. A GUID that names a computer returns null.
                            bool IsComputer = Result.ImplementsClass("computer");
                            if (!ImplementsUser || IsComputer)
                            {
                                Block.WriteLine("ERROR: The matched account was not a user; returning null...");
                                Result = null;
                            }
                        }
                    }

                    // If there was a failure to get the user object, make that clear in the log...
                    if (Result == null)
                    {
                        Block.WriteLine("WARNING: Failed to locate the user");
                    }
                }

            }

            return Result;
        }

        #endregion

        #region Get User from Directory Entry

        /// <summary>
        /// Gets a AD USER object from a directory entry.
        /// </summary>
        /// <param name="entry">The entry from which the object is to be built.</param>
        /// <param name="checkInCache">If true, the cache is checked for the object.</param>
        /// <returns>An AD USER object reflecting the entry.</returns>
        private static ADUser GetUserFromDirectoryEntry(DirectoryEntry entry, bool checkInCache = false)
        {
            ADUser Result = null;

            // If the entry is to be looked up from the cache and the object guid is available, build
            // a GUID based key and check for an object in the cache...
            if (Result == null)
            {
                // Callers that already checked the cache pass false here, which avoids a second
                // pair of lookups and the property loads they force.
                if (checkInCache == true)
                {
                    // Force the property to load from the domain if needed
                    byte[] rawGuid = entry.GetPropertyValue<byte[]>(Names.ObjectGuid);
                    // An empty or missing GUID skips the GUID lookup and falls through to the DN
                    // lookup.
                    if (!rawGuid.IsNullOrEmpty())
                    {
                        Result = GetFromCache(new Guid(rawGuid), null);
                    }
                }
            }

            // If the entry is to be looked up from the cache and the distinguished name is
            // available, check for an object in the cache...
            if (Result == null)
            {
                if (checkInCache == true)
                {
                    string distinguishedName = entry.GetPropertyValue<string>(Names.DistinguishedName);
                    if (distinguishedName != null)
                    {
                        Result = GetFromCache(distinguishedName, null);
                    }
                }
            }

            // Cache lookups failed; build the object from a base search on the entry if a result
            // is returned, or from the entry itself if not...
            if (Result == null)
            {
                string[] propertiesToLoad = GetPropertiesToLoad(false);
                // A base-scope search returns only this object, with the full property list, in
                // one round trip.
                using (DirectorySearcher searcher = new DirectorySearcher(entry, null, propertiesToLoad, SearchScope.Base))
                {
                    SearchResult match = searcher.FindOneWithRetry();
                    if (match != null)
                    {
                        // Build the object from the search result
                        Result = new ADUser(match, true, propertiesToLoad);
                    }
                    else
                    {
                        // Build the object from the entry since the search returned no result
                        Result = new ADUser(entry);
                    }
                }
            }

            return Result;
        }
        #endregion

        #region Get User From Search Result

        /// <summary>
        /// Gets an AD user object from a search result.
        /// </summary>
        /// <param name="result">The search result representing the user.</param>
        /// <param name="fullyPopulated">True if the properties from the result are to be loaded into the user object.</param>
        /// <param name="loadedProperties">The properties loaded from the result.</param>
        /// <param name="checkInCache">Whether the query should use the cache for the search.</param>
        /// <returns>An AD user object reflecting the search result.</returns>
        internal static ADUser GetUserFromSearchResult(SearchResult result, bool fullyPopulated, string[] loadedProperties, bool checkInCache)
        {
            ADUser Result = null;

            if (Result == null)
            {
                // If the object is to be checked in the cache, build a key from the object GUID and check for it
                if (checkInCache == true)
                {
                    byte[] rawGuid = result.GetPropertyValue<byte[]>(Names.ObjectGuid);
                    if (!rawGuid.IsNullOrEmpty())
                    {
                        Result = GetFromCache(new Guid(rawGuid), null);
                    }
                }
            }

            if (Result == null)
            {
                // If the object is to be checked in the cache, build a key from the object distinguished name and check for it
                if (checkInCache == true)
                {
                    string distinguishedName = result.GetPropertyValue<string>(Names.DistinguishedName);
                    if (distinguishedName != null)
                    {
                        Result = GetFromCache(distinguishedName, null);
                    }
                }
            }

            if (Result == null)
            {
                // Build the object from the raw search result
                Result = new ADUser(result, fullyPopulated, loadedProperties);
            }

            return Result;
        }
        #endregion

        #region Get Users

        /// <summary>
        /// Gets a collection of users from the forest / domain tree to which the current user / process belongs.
        /// </summary>
        public static ADUserCollection GetUsers(bool corePropertiesOnly)
        {
            // The parameterless form always searches with the LDAP configuration, with no filter
            // and no limit.
            return GetUsers(ADSearchConfiguration.LDAP, null, null, 0, corePropertiesOnly);
        }

        /// <summary>
        /// Gets a collection of users using the specified filters to restrict the search.
        /// </summary>
        public static ADUserCollection GetUsers(ADSearchConfiguration searchConfiguration, string filter, ADFilteringConfiguration filterConfiguration, int limit = 0, bool corePropertiesOnly = false)
        {
            // If a raw filter was specified, use it to narrow the search...
            if (!System.StringExtensions.IsNullOrWhiteSpace(filter))
            {
                // A raw filter takes precedence, and the object-details search is not used.
                return ActiveDirectoryUtilities.GetUsersFromFilter(searchConfiguration, filter, null, filterConfiguration, limit, corePropertiesOnly);
            }

            // No filter was specified, so use the object details search to get users from the 
            // desired scope with optional restrictions hinted at by the search configuration
            return ActiveDirectoryUtilities.SearchForUsers (searchConfiguration, null, null, filterConfiguration, limit, corePropertiesOnly);
        }

        #endregion

        #region Are Equal

        /// <summary>
        /// Returns a boolean value indicating whether or not two objects constitute the same one.
        /// </summary>
        /// <param name="one">One object in the test.</param>
        /// <param name="two">The other object in the test.</param>
        /// <returns>Returns true if both objects constitute the same; false otherwise.</returns>
        public static bool AreEqual(ADUser one, ADUser two)
        {
            const StringComparison Comparison = StringComparison.OrdinalIgnoreCase;

            // A null on either side returns false, and so does null on both sides.
            if (one == null || two == null)
            {
                return false;
            }

            if (object.ReferenceEquals(one, two))
            {
                return true;
            }

            // Identifiers decide the result when both are set. The DN is compared only when one
            // identifier is empty, and the UPN only when neither check applies.
            if (one.Identifier != Guid.Empty && two.Identifier != Guid.Empty)
            {
                return one.Identifier.Equals(two.Identifier);
            }
            else if (one.DistinguishedName != null && two.DistinguishedName != null)
            {
                return string.Equals(one.DistinguishedName, two.DistinguishedName, Comparison);
            }

            return (one.UserPrincipalName != null && two.UserPrincipalName != null
                && string.Equals(one.UserPrincipalName, two.UserPrincipalName, Comparison));
        }

        #endregion
        #endregion

        #region Internal Methods

        #region Get Properties to Load

        /// <summary>
        /// Gets the names of the properties that should be loaded for this object type.
        /// </summary>
        internal static string[] GetPropertiesToLoad(bool corePropertiesOnly)
        {
            Type objType = typeof(ADUser);

            // Return a list of the core properties for this object type (if requested).
            if (corePropertiesOnly == true)
            {
                // Core-property requests return a shorter list, so objects built from them may
                // lack attributes such as primaryGroupId.
                return objType.GetCorePropertiesToLoad();
            }

            string[] userProperties = objType.GetPropertiesToLoad();

            return userProperties;
        }
        #endregion

        #region Caching Member Of Lookups

        /// <summary>
        /// Enables various kinds of caching to speed up processing.
        /// </summary>
        internal static void EnableCaching()
        {
            // Each dictionary is created only if missing, so calling this again keeps the existing
            // cached entries.
            lock (sCacheLock)
            {
                if (sUserLookupByDistinguishedName == null)
                {
                    sUserLookupByDistinguishedName = new Dictionary<string, ADUser>();
                }
                if (sUserLookupByIdentifier == null)
                {
                    sUserLookupByIdentifier = new Dictionary<Guid, ADUser>();
                }
                if (sMemberOfLookup == null)
                {
                    sMemberOfLookup = new Dictionary<string, ADGroupCollection>();
                }
            }
        }

        /// <summary>
        /// Disables various forms of caching to this type.
        /// </summary>
        internal static void DisableCaching()
        {
            // The dictionaries are cleared and then set to null. From then on adds do nothing and
            // every lookup misses until caching is enabled again.
            lock (sCacheLock)
            {
                if (sUserLookupByDistinguishedName != null)
                {
                    sUserLookupByDistinguishedName.Clear();
                    sUserLookupByDistinguishedName = null;
                }
                if (sUserLookupByIdentifier != null)
                {
                    sUserLookupByIdentifier.Clear();
                    sUserLookupByIdentifier = null;
                }
                if (sMemberOfLookup != null)
                {
                    sMemberOfLookup.Clear();
                    sMemberOfLookup = null;
                }
            }
        }

        /// <summary>
        /// Associates the specified user with the specified distinguished name in the cache.
        /// </summary>
        internal static void AddToCache(ADUser user)
        {
            lock (sCacheLock)
            {
                if (sUserLookupByDistinguishedName != null)
                {
                    // Writing by index replaces any existing entry. When caching is disabled both
                    // dictionaries are null and nothing is stored.
                    sUserLookupByDistinguishedName[user.DistinguishedName] = user;
                }
                if (sUserLookupByIdentifier != null)
                {
                    sUserLookupByIdentifier[user.Identifier] = user;
                }
            }
        }

        /// <summary>
        /// Checks for a user in the cache / store.
        /// </summary>
        internal static ADUser GetFromCache(string distinguishedName, AuditedBlock reportTo=null)
        {
            ADUser Result = null;

            lock (sCacheLock)
            {
                if (sUserLookupByDistinguishedName != null && sUserLookupByDistinguishedName.TryGetValue(distinguishedName, out ADUser cachedUser))
                {
                    Result = cachedUser;
                    if (reportTo != null)
                    {
                        reportTo.WriteLine("Found user '{0}' in the cache", Result.FullDescription);
                    }
                }
            }

            return Result;
        }

        /// <summary>
        /// Checks for a user in the cache / store.
        /// </summary>
        internal static ADUser GetFromCache(Guid identifier, AuditedBlock reportTo = null)
        {
            ADUser Result = null;

            lock (sCacheLock)
            {
                if (sUserLookupByIdentifier!=null && sUserLookupByIdentifier.TryGetValue(identifier, out ADUser cachedUser))
                {
                    Result = cachedUser;
                    if (reportTo != null)
                    {
                        reportTo.WriteLine("Found user '{0}' in the cache", Result.FullDescription);
                    }
                }
            }

            return Result;
        }

        /// <summary>
        /// Associates the specified user with the specified list of member-of groups in the cache.
        /// </summary>
        private static void AddMembershipToCache(ADUser user, ADGroupCollection memberOf, bool includesNested)
        {
            // Cancelled, partial collections are never cached, so the next GetGroups call queries
            // the directory again instead of returning the cleared list.
            if (memberOf.CancelledDuringPopulate == false)
            {
                lock (sCacheLock)
                {
                    if (sMemberOfLookup != null)
                    {
                        // The key comes from the user's distinguished name. A user whose name
                        // changes is looked up under a new key and does not see the old entry.
                        string cacheKey = user.BuildMembershipCacheKey(includesNested);
                        sMemberOfLookup[cacheKey] = memberOf;
                    }
                }
            }
        }

        /// <summary>
        /// Checks for a member-of list in the cache / store.
        /// </summary>
        private static ADGroupCollection GetMembershipFromCache(ADUser user, bool includedNested)
        {
            ADGroupCollection Result = null;

            lock (sCacheLock)
            {
                if (sMemberOfLookup != null)
                {
                    string cacheKey = user.BuildMembershipCacheKey(includedNested);
                    sMemberOfLookup.TryGetValue(cacheKey, out Result);
                }
            }

            return Result;
        }
        #endregion

        #endregion

        #endregion

        #region Fields

        /// <summary>
        /// This one lock guards all three dictionaries, so enabling, disabling, adding and reading
        /// cannot interleave across threads.
        /// </summary>
        private static object sCacheLock = new object();

        private static Dictionary<string, ADUser> sUserLookupByDistinguishedName = null;
        private static Dictionary<Guid, ADUser> sUserLookupByIdentifier = null;
        private static Dictionary<string, ADGroupCollection> sMemberOfLookup = null;
        /// <summary>
        /// This holds the loaded manager for this instance only, and it is filled by the first
        /// successful GetManager call.
        /// </summary>
        private ADUser mManager;

        #endregion
    }
}
