using System;
using System.Text;
using Evtalor.RuntimeSupport;

namespace Evtalor.Outlook.ProfileSections
{
	/// <summary>
	/// The profile section of an Exchange account. MAPI properties are stored as values named by the
	/// hex property tag, type first ("001e6612" = PT_STRING8 0x6612); Unicode (001f) and ANSI (001e)
	/// forms are both read.
	/// </summary>
	public class ExchangeAccountProfileSection : ProfileSectionBase
	{
		// PR_PROFILE_HOME_SERVER_DN, PR_PROFILE_USER, PR_PROFILE_USER_SMTP_EMAIL_ADDRESS, PR_PROFILE_SERVER_FULL_VERSION
		private const string PROP_HOME_SERVER_DN = "6612";
		private const string PROP_USER = "6603";
		private const string PROP_USER_SMTP_EMAIL_ADDRESS = "6641";
		private const string PROP_SERVER_FULL_VERSION = "0102663b";

		/// <param name="parent">The parent Outlook account object.</param>
		/// <param name="key">The registry key of this section.</param>
		/// <param name="count">The 00036601 value, whose presence marks the section as Exchange.</param>
		internal ExchangeAccountProfileSection(OutlookAccount parent, RegistryKeyEx key, byte[] count) : base(parent, key)
		{
			ServerLegacyDN = ReadString(key, PROP_HOME_SERVER_DN);
			MailboxLegacyDN = ReadString(key, PROP_USER);
			EmailAddress = OutlookHelpers.DecodeStringValue(key.GetValue("001f" + PROP_USER_SMTP_EMAIL_ADDRESS), Encoding.Unicode);
			EmailAddress2 = OutlookHelpers.DecodeStringValue(key.GetValue("001e" + PROP_USER_SMTP_EMAIL_ADDRESS), Encoding.ASCII);

			// The full version is four little-endian 16-bit numbers: major, minor, build, revision.
			byte[] version = key.GetValue<byte[]>(PROP_SERVER_FULL_VERSION, null);
			if (version != null && version.Length >= 8)
			{
				ExchangeVersion = new Version(BitConverter.ToUInt16(version, 0), BitConverter.ToUInt16(version, 2),
					BitConverter.ToUInt16(version, 4), BitConverter.ToUInt16(version, 6));
			}
		}

		private static string ReadString(RegistryKeyEx key, string propertyId)
		{
			return OutlookHelpers.DecodeStringValue(key.GetValue("001f" + propertyId), Encoding.Unicode)
				?? OutlookHelpers.DecodeStringValue(key.GetValue("001e" + propertyId), Encoding.ASCII);
		}

		/// <summary>The address of the account: the Unicode SMTP address, else the ANSI one; null if neither.</summary>
		public string GetEmailAddress()
		{
			return EmailAddress ?? EmailAddress2;
		}

		public string ServerLegacyDN { get; }

		public string MailboxLegacyDN { get; }

		public Version ExchangeVersion { get; }

		public string EmailAddress { get; }

		public string EmailAddress2 { get; }
	}
}
