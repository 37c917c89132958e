using Evtalor.RuntimeSupport;

namespace Evtalor.Outlook.ProfileSections
{
	/// <summary>
	/// Base of the MAPI profile sections of an account; a section is a key under the profile named by the hex section id.
	/// </summary>
	public abstract class ProfileSectionBase
	{
		/// <param name="parent">The parent Outlook account object.</param>
		/// <param name="key">The registry key of this section (only read while constructing).</param>
		protected ProfileSectionBase(OutlookAccount parent, RegistryKeyEx key)
		{
			Parent = parent;
			KeyName = key.Name;
		}

		/// <summary>The account the section belongs to.</summary>
		public OutlookAccount Parent { get; }

		/// <summary>The path of the section's key, relative to HKEY_CURRENT_USER.</summary>
		internal string KeyName { get; }
	}
}
