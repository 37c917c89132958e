/*
 * Chooses how public folders are reached: as the current user, as a specified user or email
 * address, or not at all. Each option serialises under its own name.
 */
using SmartAssembly.Attributes;
using Evtalor.Common;


namespace Evtalor.ExchangeWebServices.Enumerations
{
	#region PublicFolderAccessOption Enumeration

	[DoNotPruneType]
	public enum PublicFolderAccessOption
	{
		[SerialisableEnum("CurrentUser")]
		CurrentUser,

		[SerialisableEnum("SpecifiedUser")]
		SpecifiedUser,

		[SerialisableEnum("SpecifiedEmailAddress")]
		SpecifiedEmailAddress,

		[SerialisableEnum("Disabled")]
		Disabled
	}
	#endregion
}
