/*
 * Adds typed reads with fallbacks over a Newtonsoft.Json JsonReader. Each method advances the
 * reader by one token and returns the supplied default, or null, when the token yields no value.
 */
using System;
using Newtonsoft.Json;

namespace Evtalor.Common
{
	public static class JsonReaderExtensions
	{
		public static bool ReadAsBoolean(this JsonReader reader, bool defaultValue)
		{
			var value = reader.ReadAsBoolean();
			if (value != null)
				return (value.Value);

			return (defaultValue);
		}

		public static short ReadAsInt16(this JsonReader reader, short defaultValue)
		{
			// The value is read as an Int32 and then narrowed, so Convert.ToInt16 throws
			// OverflowException outside -32768..32767, for example on 40000.
			var value = reader.ReadAsInt32();
			if (value != null)
				return (Convert.ToInt16(value.Value));

			return (defaultValue);
		}

		public static int ReadAsInt32(this JsonReader reader, int defaultValue)
		{
			var value = reader.ReadAsInt32();
			if (value != null)
				return (value.Value);

			return (defaultValue);
		}

		public static DateTime ReadAsDateTime(this JsonReader reader, DateTime defaultValue)
		{
			var value = reader.ReadAsDateTime();
			if (value != null)
				return (value.Value);

			return (defaultValue);
		}

		public static Guid? ReadAsGuid(this JsonReader reader)
		{
			var guidString = reader.ReadAsString();
			// A null or unparseable string gives null instead of throwing.
			if (Guid.TryParse(guidString, out var value))
				return (value);

			return (null);
		}

		public static TEnumType ReadAsEnum<TEnumType>(this JsonReader reader) where TEnumType: Enum
		{
			// The token is read as a string and handed to Deserialise, and the overload below
			// passes its default along with it.
			var value = reader.ReadAsString();
			return (value.Deserialise<TEnumType>());
		}

		public static TEnumType ReadAsEnum<TEnumType>(this JsonReader reader, TEnumType defaultValue) where TEnumType: Enum
		{
			var value = reader.ReadAsString();
			return (value.Deserialise<TEnumType>(defaultValue));
		}
	}
}
