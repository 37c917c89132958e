/*
 * Writes a named JSON property only when the name is not blank and the value is usable, so callers
 * can emit optional properties without checking first. The Object overload switches on the runtime
 * type and forwards to the typed overloads.
 */
using System;


namespace Newtonsoft.Json
{
	public static class JsonWriterExtensions
	{

		public static void WriteValue(this JsonWriter writer, String name, Object value)
		{
			if (value is String text) {
				// text is statically a String, so this binds to the String overload and does not
				// recurse.
				WriteValue(writer, name, text);
			}
			else if (value is DateTime dateTime) {
				// The cast selects the nullable DateTime overload.
				WriteValue(writer, name, (DateTime?)dateTime);
			}
			else if (value is Enum enumValue) {
				WriteValue(writer, name, enumValue);
			}
			else if (value is Version version) {
				WriteValue(writer, name, version);
			}
			else if (!name.IsNullOrWhiteSpace() && value != null) {
				writer.WritePropertyName(name);
				writer.WriteValue(value);
			}
		}

		public static void WriteValue(this JsonWriter writer, String name, String value)
		{
			// Null, empty and whitespace strings are skipped entirely, so no property is written.
			if (!name.IsNullOrWhiteSpace() && !value.IsNullOrWhiteSpace()) {
				writer.WritePropertyName(name);
				writer.WriteValue(value);
			}
		}

		public static void WriteValue(this JsonWriter writer, String name, DateTime? value)
		{
			if (!name.IsNullOrWhiteSpace() && value.HasValue) {
				writer.WritePropertyName(name);
				writer.WriteValue(value.Value);
			}
		}

		public static void WriteValue(this JsonWriter writer, String name, Enum value)
		{
			// The enum is written as its serialised text, so the string rules apply and blank text
			// writes nothing.
			var text = value.Serialise(false);
			WriteValue(writer, name, text);
		}

		public static void WriteValue(this JsonWriter writer, String name, Version value)
		{
			if (!name.IsNullOrWhiteSpace() && value != null) {
				writer.WritePropertyName(name);
				writer.WriteValue(value.ToString());
			}
		}

	}

}
