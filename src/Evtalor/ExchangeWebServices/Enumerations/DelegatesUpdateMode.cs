/*
 * Modes for applying delegate changes to a mailbox; each serialises under a key equal to its own
 * name.
 */
using SmartAssembly.Attributes;
using Evtalor.Common;


namespace Evtalor.ExchangeWebServices.Enumerations
{
	[DoNotPruneType]
	public enum DelegatesUpdateMode
	{
		[SerialisableEnum("Append")]
		Append,

		[SerialisableEnum("Overwrite")]
		Overwrite,

		[SerialisableEnum("OverwriteNoDelete")]
		OverwriteNoDelete,

		[SerialisableEnum("Update")]
		Update,

		[SerialisableEnum("Delete")]
		Delete
	}
}
