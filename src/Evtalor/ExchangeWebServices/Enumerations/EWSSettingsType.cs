/*
 * Kinds of Exchange deployment, plus Unknown and None; each serialises under a key equal to its
 * own name.
 */
using SmartAssembly.Attributes;
using Evtalor.Common;


namespace Evtalor.ExchangeWebServices.Enumerations
{
	[DoNotPruneType]
	public enum EWSSettingsType
	{
		[SerialisableEnum("OnPremises")]
		OnPremises,

		[SerialisableEnum("Hosted")]
		Hosted,

		[SerialisableEnum("Office365")]
		Office365,

		[SerialisableEnum("Generic")]
		Generic,

		[SerialisableEnum("Unknown")]
		Unknown,

		[SerialisableEnum("None")]
		None
	}
}
