using System;
using System.Collections.Generic;
using SmartAssembly.Attributes;
using Evtalor.Common;

namespace Evtalor.EmailSignatureManager.Shared.Parsing
{
	/// <summary>
	///	Provides the constant tokens used within ESM's fields parsing engines.
	/// </summary>
	public static class Tokens
	{
		/// <summary>
		/// Built once by the static constructor and used by every lookup after that.
		/// </summary>
		private static readonly TokenLookupManager LookupManager;

		#region /// **** CONSTRUCTORS ******************************************

		// since a static constructor is called implicitly, we can also use this to build the token lookup table...
		static Tokens ()
		{
			// Order matters: keys in the second type overwrite matching keys from the first.
			LookupManager = new TokenLookupManager(typeof(EmailSignatureManager)).AddTokensFrom(typeof(Signature365Mappings));
		}

		#endregion

    #region /// **** PUBLIC STATIC METHODS *********************************

		/// <summary>
		/// Converts a classic Email Signature Manager field name to the equivalent value within Signature 365.
		/// </summary>
		/// <param name="classicName">The name of the field to be converted.</param>
		/// <returns>The value, or field name, in Signature 365 that represents this field, or <c>null</c> if
		/// Signature 365 does not reference this field.</returns>
		public static string ConvertFieldNameToSignature365(string classicName)
		{
			// Returns null when nothing matches, not even a prefix.
			return LookupManager.LookupToken(classicName, convertIndexer: true);
		}

		/// <summary>
		/// Converts a classic Email Signature Manager field modifier to the equivalent value within Signature 365.
		/// </summary>
		/// <param name="modifier">The modifier to be converted.</param>
		/// <param name="modifierIsHtml">Specifies whether or not the modifier is HTML content.</param>
		/// <returns>The value, or modifier name, in Signature 365 that represents this field, or <c>null</c> if
		/// Signature 365 does not supported this modifier.</returns>
		public static string ConvertModifierToSignature365 (string modifier, bool modifierIsHtml)
		{
			Guard.NotNull("modifier", modifier);

			// The single-letter modifiers ignore case and must match in full.
			if (modifier.Equals("U", StringComparison.OrdinalIgnoreCase))
			{
				return "string.upcase";
			}
			else if (modifier.Equals("L", StringComparison.OrdinalIgnoreCase))
			{
				return "string.downcase";
			}
			else if (modifier.Equals("T", StringComparison.OrdinalIgnoreCase))
			{
				return "string.capitalizewords";
			}
			else if (modifier.Equals("N", StringComparison.OrdinalIgnoreCase))
			{
				return "raw";
			}
			else if (modifier.StartsWith("R(", StringComparison.OrdinalIgnoreCase) && (modifier.EndsWith(")")))
			{
				// Takes the text between "R(" and ")"; the flags given to ConvertToSignature365
				// differ across the R, RC, RL and RLC forms.
				return ReplacementFunctionValue.BuildList(modifier.Substring(2, modifier.Length - 3), modifierIsHtml).ConvertToSignature365(true, false);
			}
			else if (modifier.StartsWith("RC(", StringComparison.OrdinalIgnoreCase) && (modifier.EndsWith(")")))
			{
				return ReplacementFunctionValue.BuildList(modifier.Substring(3, modifier.Length - 4), modifierIsHtml).ConvertToSignature365(true, true);
			}
			else if (modifier.StartsWith("RL(", StringComparison.OrdinalIgnoreCase) && (modifier.EndsWith(")")))
			{
				return ReplacementFunctionValue.BuildList(modifier.Substring(3, modifier.Length - 4), modifierIsHtml).ConvertToSignature365(false, false);
			}
			else if (modifier.StartsWith("RLC(", StringComparison.OrdinalIgnoreCase) && (modifier.EndsWith(")")))
			{
				return ReplacementFunctionValue.BuildList(modifier.Substring(4, modifier.Length - 5), modifierIsHtml).ConvertToSignature365(false, true);
			}

			// if no match found, modifier is not understood by Signature 365...
			return null;
		}

    /// <summary>
    /// Determines whether or not the provided classic name is a key for the target user.
    /// </summary>
    /// <param name="name">The classic name for the field to be tested.</param>
    /// <returns>
    /// <c>true</c> if the field name represents a <i>key name</i> (ie. the user's name); 
    /// otherwise, <c>false</c>.
    /// </returns>
    public static bool IsNameField(string name)
    {
      // Uses the same table as the name conversion, so directory names are recognised as well.
      return LookupManager.IsNameField(name);
    }

		#endregion

    // definition for Signature mappings as defined for Signature 365...
		/// <summary>   Constants for ESM fields. </summary>
		[DoNotObfuscateType]
		[DoNotPruneType]
		public static class EmailSignatureManager
		{
			// this attribute tells my automated code where to export a C# token to a Signature 365 sub-field...
			[Signature365Mapping("FirstName")]  // defines the ... field in Signature 365 refered to by FIRSTNAME
			[ActiveDirectoryMapping("givenName")]
      [IsNameField(true)]
			public const string FIRSTNAME = "FIRSTNAME";

			/// <summary>
			/// First, last and full name are the three name fields; they feed the count of name
			/// fields.
			/// </summary>
			[Signature365Mapping("LastName")]
			[ActiveDirectoryMapping("sn")]
      [IsNameField(true)]
			public const string LASTNAME = "LASTNAME";

			[Signature365Mapping("FullName")]
			[ActiveDirectoryMapping("displayName")]
      [IsNameField(true)]
			public const string FULLNAME = "FULLNAME";

			[Signature365Mapping("ExtensionInitials")]
			[ActiveDirectoryMapping("initials")]
			public const string INITIALS = "INITIALS";

			[Signature365Mapping("JobTitle")]
			[ActiveDirectoryMapping("title")]
			public const string TITLE = "TITLE";

			[Signature365Mapping("Office")]
			[ActiveDirectoryMapping("physicalDeliveryOfficeName")]
			public const string OFFICE = "OFFICE";

			[Signature365Mapping("Department")]
			[ActiveDirectoryMapping("department")]
			public const string DEPARTMENT = "DEPARTMENT";

			[Signature365Mapping("Company")]
			[ActiveDirectoryMapping("company")]
			public const string COMPANY = "COMPANY";

			[Signature365Mapping("ExtensionDescription")]
			[ActiveDirectoryMapping("description")]
			public const string DESCRIPTION = "DESCRIPTION";

			[Signature365Mapping("Phone")]
			[ActiveDirectoryMapping("telephoneNumber")]
			public const string PHONE = "PHONE";

			[Signature365Mapping("ExtensionHomePhone")]
			[ActiveDirectoryMapping("homePhone")]
			public const string HOMEPHONE = "HOMEPHONE";

			[Signature365Mapping("ExtensionPager")]
			[ActiveDirectoryMapping("pager")]
			public const string PAGER = "PAGER";

			[Signature365Mapping("Mobile")]
			[ActiveDirectoryMapping("mobile")]
			public const string MOBILE = "MOBILE";

			[Signature365Mapping("Fax")]
			[ActiveDirectoryMapping("facsimileTelephoneNumber")]
			public const string FAX = "FAX";

			[Signature365Mapping("ExtensionIpPhone")]
			[ActiveDirectoryMapping("ipPhone")]
			public const string IPPHONE = "IPPHONE";

			[Signature365Mapping("Street")]
			[ActiveDirectoryMapping("streetAddress")]
			public const string STREET = "STREET";

			[Signature365Mapping("ExtensionPostOfficeBox")]
			[ActiveDirectoryMapping("postOfficeBox")]
			public const string POBOX = "POBOX";

			[Signature365Mapping("City")]
			[ActiveDirectoryMapping("l")]
			public const string CITY = "CITY";

			[Signature365Mapping("State")]
			[ActiveDirectoryMapping("st")]
			public const string STATE = "STATE";

			/// <summary>
			/// STATE, PROVINCE and COUNTY map to the same field, both for Signature 365 and for the
			/// directory.
			/// </summary>
			[Signature365Mapping("State")]
			[ActiveDirectoryMapping("st")]
			public const string PROVINCE = "PROVINCE";

			[Signature365Mapping("State")]
			[ActiveDirectoryMapping("st")]
			public const string COUNTY = "COUNTY";

			[Signature365Mapping("PostalCode")]
			[ActiveDirectoryMapping("postalCode")]
			public const string ZIPCODE = "ZIPCODE";

			/// <summary>
			/// The same field as ZIPCODE, with the same mappings.
			/// </summary>
			[Signature365Mapping("PostalCode")]
			[ActiveDirectoryMapping("postalCode")]
			public const string POSTALCODE = "POSTALCODE";	// fake token for backward compat with Omni...

			[Signature365Mapping("Country")]
			[ActiveDirectoryMapping("co")]
			public const string COUNTRY = "COUNTRY";

			[Signature365Mapping("CountryCode")]
			[ActiveDirectoryMapping("c")]
			public const string COUNTRYCODE = "COUNTRYCODE";

			[Signature365Mapping("Email")]
			[ActiveDirectoryMapping("mail")]
			public const string EMAIL = "EMAIL";

			[Signature365Mapping("ExtensionWWWHomePage")]
			[ActiveDirectoryMapping("wWWHomePage")]
			public const string HOMEPAGE = "HOMEPAGE";

			[Signature365Mapping("ExtensionManager")]
			[ActiveDirectoryMapping("manager")]
			public const string MANAGER = "MANAGER";

			/// <summary>
			/// "extattrib" and "extensionattribute" match only as prefixes, so any suffix such as
			/// "11" is carried over.
			/// </summary>
			[Signature365Mapping("CustomAttribute")]
			[ActiveDirectoryMapping("extensionAttribute")]		// prefix-only match for whole collection, backward compatibility only!
			public const string EXTATTRIB_PREFIX = "EXTATTRIB";
		}
	
		// definition for custom Signature 365 mappings as defined by ESM2...
		[DoNotObfuscateType]
		[DoNotPruneType]
		internal static class Signature365Mappings
		{
			// this attribute tells my automated code where to export a C# token to a Signature 365 sub-field...
			[Signature365Mapping("ExtensionAdminDescription")]
			public const string ADMIN_DESCRIPTION = @"#adminDescription";

			/// <summary>
			/// Constants start with '#', so the keys here cannot clash with the plain classic
			/// names.
			/// </summary>
			[Signature365Mapping("ExtensionAdminDisplayName")]
			public const string ADMIN_DISPLAY_NAME = @"#adminDisplayName";
		
			[Signature365Mapping("ExtensionComment")]
			public const string COMMENT = @"#comment";

			[Signature365Mapping("ExtensionDepartmentNumber")]
			public const string DEPARTMENT_NUMBER = @"#departmentNumber";

			[Signature365Mapping("ExtensionDisplayNamePrintable")]
			public const string DISPLAY_NAME_PRINTABLE = @"#displayNamePrintable";

			[Signature365Mapping("ExtensionDistinguishedName")]
			public const string DISTINGUISHED_NAME = @"#distinguishedName";

			[Signature365Mapping("ExtensionDivision")]
			public const string DIVISION = @"#division";

			[Signature365Mapping("ExtensionEmployeeID")]
			public const string EMPLOYEE_ID = @"#employeeID";

			[Signature365Mapping("ExtensionEmployeeNumber")]
			public const string EMPLOYEE_NUMBER = @"#employeeNumber";

			[Signature365Mapping("ExtensionEmployeeType")]
			public const string EMPLOYEE_TYPE = @"#employeeType";

			[Signature365Mapping("ExtensionMailNickname")]
			public const string MAIL_NICKNAME = @"#mailNickname";

			[Signature365Mapping("ExtensionName")]
			public const string NAME = @"#name";

			[Signature365Mapping("ExtensionObjectClass")]
			public const string OBJECT_CLASS = @"#objectClass";

			[Signature365Mapping("ExtensionOtherFacsimileTelephoneNumber")]
			public const string OTHER_FACSIMILE_TELEPHONE_NUMBER = @"#otherFacsimileTelephoneNumber";

			[Signature365Mapping("ExtensionOtherHomePhone")]
			public const string OTHER_HOME_PHONE = @"#otherHomePhone";

			[Signature365Mapping("ExtensionOtherIpPhone")]
			public const string OTHER_IP_PHONE = @"#otherIpPhone";

			[Signature365Mapping("ExtensionOtherMobile")]
			public const string OTHER_MOBILE = @"#otherMobile";

			[Signature365Mapping("ExtensionOtherPager")]
			public const string OTHER_PAGER = @"#otherPager";

			[Signature365Mapping("ExtensionOtherTelephone")]
			public const string OTHER_TELEPHONE = @"#otherTelephone";

			[Signature365Mapping("ExtensionProxyAddresses")]
			public const string PROXY_ADDRESSES = @"#proxyAddresses";
			
			[Signature365Mapping("ExtensionSAMAccountName")]
			public const string SAM_ACCOUNT_NAME = @"#sAMAccountName";

			[Signature365Mapping("ExtensionUrl")]
			public const string URL = @"#url";
			
			[Signature365Mapping("UserPrincipalName")]
			public const string USER_PRINCIPAL_NAME = @"#userPrincipalName";
			
			[Signature365Mapping("ExtensionWhenChanged")]
			public const string WHEN_CHANGED = @"#whenChanged";

			[Signature365Mapping("ExtensionWhenCreated")]
			public const string WHEN_CREATED = @"#whenCreated";
		}
	}
}
