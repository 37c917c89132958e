using Evtalor.Outlook.Enumerations;
using Evtalor.Outlook.Exceptions;
using Evtalor.RuntimeSupport;

namespace Evtalor.Outlook.ProfileSections
{
	/// <summary>
	/// Represents the MAPI subsystem profile section.
	/// </summary>
	public class SubsystemProfileSection : ProfileSectionBase
	{
		#region Constructors
		/// <summary>
		/// Initializes a new instance of the SubsystemProfileSection class.
		/// </summary>
		/// <param name="parent">The parent Outlook account object.</param>
		/// <param name="key">The registry key of this section.</param>
		internal SubsystemProfileSection(OutlookAccount parent, RegistryKeyEx key) : base(parent, key)
		{
		}
		#endregion
	}
}
