using Evtalor.Outlook.Enumerations;
using Evtalor.Outlook.Exceptions;
using Evtalor.RuntimeSupport;

namespace Evtalor.Outlook.ProfileSections
{
	/// <summary>
	/// Represents the Address Book profile section.
	/// </summary>
	public class AddressBookProfileSection : ProfileSectionBase
	{
		#region Constructors
		/// <summary>
		/// Initializes a new instance of the AddressBookProfileSection class.
		/// </summary>
		/// <param name="parent">The parent Outlook account object.</param>
		/// <param name="key">The registry key of this section.</param>
		internal AddressBookProfileSection(OutlookAccount parent, RegistryKeyEx key) : base(parent, key)
		{
		}
		#endregion
	}
}
