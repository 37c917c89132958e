/*
 * Type extension checks: whether one type can be assigned to another (any type, not only
 * interfaces), and whether FlagsAttribute is declared on the type itself, ignoring base types.
 */
using System;

namespace System
{
	public static partial class TypeExtensions
	{
		public static bool ImplementsInterface(this System.Type type, Type interfaceType)
		{
			return interfaceType.IsAssignableFrom(type);
		}

		internal static bool HasFlagsAttribute(this Type type)
		{
			var attributes = type.GetCustomAttributes(typeof(FlagsAttribute), false);
			return attributes.Length != 0;
		}
	}
}
