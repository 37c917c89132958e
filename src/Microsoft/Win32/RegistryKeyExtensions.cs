/*
 * Registry helpers that read a value with type conversion and a fallback, and write values so that
 * a null or blank input deletes the value rather than storing it.
 */
using System;
using System.Linq;
using Evtalor.Common;


namespace Microsoft.Win32
{
	public static class RegistryKeyExtensions
	{

		public static TValueType GetValueEx<TValueType>(this RegistryKey key, String name, TValueType valueIfMissing = default)
		{
			var value = key.GetValue(name);
			// GetValue yields null for a missing name, and conversion and fallback are left to
			// RegistryUtilities.ConvertValue.
			return RegistryUtilities.ConvertValue<TValueType>(value, valueIfMissing);
		}

		public static Boolean DoesValueExist(this RegistryKey key, String name)
		{
			var names = key.GetValueNames();
			// Compares ignoring case, as registry value names do.
			return names.Any(n => n.Equals(name, StringComparison.OrdinalIgnoreCase));
		}

		public static void SetValueEx(this RegistryKey key, String name, String value, RegistryValueKind kind = RegistryValueKind.String)
		{
			if (!value.IsNullOrWhiteSpace()) {
				key.SetValue(name, value, kind);
			}
			else {
				// Passing false means deleting a value that is already absent does not throw.
				key.DeleteValue(name, false);
			}
		}

		public static void SetValueEx(this RegistryKey key, String name, Byte[] value)
		{
			if (value != null) {
				key.SetValue(name, value, RegistryValueKind.Binary);
			}
			else {
				key.DeleteValue(name, false);
			}
		}

		public static void SetValueEx(this RegistryKey key, String name, Enum value)
		{
			// Enums are stored as their serialised text in a string value.
			var text = value.Serialise(false);
			key.SetValue(name, text, RegistryValueKind.String);
		}

	}

}
