/*
 * Each method advances the reader by one token and returns that token's value. The Boolean, Int16,
 * Int32 and DateTime reads return the caller's default when the token yields null. Guid and enum
 * values are read as strings and then parsed.
 */
using System;


namespace Newtonsoft.Json
{
	public static class JsonReaderExtensions
	{

		public static Boolean ReadAsBoolean(this JsonReader reader, Boolean defaultValue)
		{
			var value = reader.ReadAsBoolean();
			if (value.HasValue) {
				return value.Value;
			}
			else {
				return defaultValue;
			}
		}

		public static Int16 ReadAsInt16(this JsonReader reader, Int16 defaultValue)
		{
			// The token is read as Int32 and then narrowed, so a value outside the Int16 range,
			// such as 40000, makes Convert.ToInt16 throw OverflowException.
			var value = reader.ReadAsInt32();
			if (value.HasValue) {
				return Convert.ToInt16(value.Value);
			}
			else {
				return defaultValue;
			}
		}

		public static Int32 ReadAsInt32(this JsonReader reader, Int32 defaultValue)
		{
			var value = reader.ReadAsInt32();
			if (value.HasValue) {
				return value.Value;
			}
			else {
				return defaultValue;
			}
		}

		public static DateTime ReadAsDateTime(this JsonReader reader, DateTime defaultValue)
		{
			var value = reader.ReadAsDateTime();
			if (value.HasValue) {
				return value.Value;
			}
			else {
				return defaultValue;
			}
		}

		public static Guid? ReadAsGuid(this JsonReader reader)
		{
			var text = reader.ReadAsString();
			// Null or unparseable text gives null rather than throwing.
			if (Guid.TryParse(text, out var value)) {
				return value;
			}
			else {
				return null;
			}
		}

		public static TEnumType ReadAsEnum<TEnumType>(this JsonReader reader) where TEnumType : Enum
		{
			var text = reader.ReadAsString();
			// Parsing is left to Deserialise; the overload below passes a fallback value to it.
			return text.Deserialise<TEnumType>();
		}

		public static TEnumType ReadAsEnum<TEnumType>(this JsonReader reader, TEnumType defaultValue) where TEnumType : Enum
		{
			var text = reader.ReadAsString();
			return text.Deserialise<TEnumType>(defaultValue);
		}

	}

}
