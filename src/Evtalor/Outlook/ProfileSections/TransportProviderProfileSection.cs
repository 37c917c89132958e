using Evtalor.Outlook.Enumerations;
using Evtalor.Outlook.Exceptions;
using Evtalor.RuntimeSupport;

namespace Evtalor.Outlook.ProfileSections
{
	/// <summary>
	/// Represents the Transport provider profile section.
	/// </summary>
	public class TransportProviderProfileSection : ProfileSectionBase
	{
		#region Constructors
		/// <summary>
		/// Initializes a new instance of the TransportProviderProfileSection class.
		/// </summary>
		/// <param name="parent">The parent Outlook account object.</param>
		/// <param name="key">The registry key of this section.</param>
		internal TransportProviderProfileSection(OutlookAccount parent, RegistryKeyEx key) : base(parent, key)
		{
		}
		#endregion
	}
}
