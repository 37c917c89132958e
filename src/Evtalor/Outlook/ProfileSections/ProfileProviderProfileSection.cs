using Evtalor.Outlook.Enumerations;
using Evtalor.Outlook.Exceptions;
using Evtalor.RuntimeSupport;

namespace Evtalor.Outlook.ProfileSections
{
	/// <summary>
	/// Represents the Profile provider profile section.
	/// </summary>
	public class ProfileProviderProfileSection : ProfileSectionBase
	{
		#region Constructors
		/// <summary>
		/// Initializes a new instance of the ProfileProviderProfileSection class.
		/// </summary>
		/// <param name="parent">The parent Outlook account object.</param>
		/// <param name="key">The registry key of this section.</param>
		internal ProfileProviderProfileSection(OutlookAccount parent, RegistryKeyEx key) : base(parent, key)
		{
		}
		#endregion
	}
}
