/*
 * Modes for applying permission changes, with the same members and serialised keys as
 * DelegatesUpdateMode.
 */
using SmartAssembly.Attributes;


using Evtalor.Common;


namespace Evtalor.ExchangeWebServices.Enumerations
{
	[DoNotPruneType]
	public enum PermissionsUpdateMode
	{
		[SerialisableEnum("Append")]	    Append,
		[SerialisableEnum("Overwrite")]	    Overwrite,
		[SerialisableEnum("OverwriteNoDelete")] OverwriteNoDelete,
		[SerialisableEnum("Update")]		Update,
		[SerialisableEnum("Delete")]		Delete
	}
}
