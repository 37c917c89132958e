/*
 * Holds one name, which TokenLookupManager reads by reflection from token constants as their
 * Signature 365 field name.
 */
using System;

namespace Evtalor.EmailSignatureManager.Shared.Parsing
{
	internal class Signature365MappingAttribute : Attribute
	{
		// fields...
		private readonly string _mappedName;

		// constructors...
		public Signature365MappingAttribute (string mappedName)
		{
			_mappedName = mappedName;
		}

		// properties...
		public string MappedName
		{
			get	{ return _mappedName; }
		}
	}
}
