using Evtalor.RuntimeSupport;

namespace Evtalor.Outlook.ProfileSections
{
	/// <summary>
	/// Represents the message store provider profile section.
	/// </summary>
	public class StoreProviderProfileSection : ProfileSectionBase
	{
		/// <param name="parent">The parent Outlook account object.</param>
		/// <param name="key">The registry key of this section.</param>
		internal StoreProviderProfileSection(OutlookAccount parent, RegistryKeyEx key) : base(parent, key)
		{
		}
	}
}
