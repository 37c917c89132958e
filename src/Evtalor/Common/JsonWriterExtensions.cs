/*
 * Writes named JSON properties only when both the name and the value are present, so a missing
 * value produces no property at all rather than a JSON null. The object overload dispatches by
 * runtime type to the string, DateTime, Enum and Version overloads and writes any other type
 * directly.
 */
using System;
using Newtonsoft.Json;

namespace Evtalor.Common
{
	public static class JsonWriterExtensions
	{
		public static void WriteValue(this JsonWriter writer, string name, object value)
		{
			if (value is string stringValue)
			{
				WriteValue(writer, name, stringValue);
			}
			else if (value is DateTime dateTimeValue)
			{
				// A boxed DateTime is passed on to the nullable DateTime overload.
				WriteValue(writer, name, dateTimeValue);
			}
			else if (value is Enum enumValue)
			{
				WriteValue(writer, name, enumValue);
			}
			else if (value is Version versionValue)
			{
				WriteValue(writer, name, versionValue);
			}
			else
			{
				if (!string.IsNullOrWhiteSpace(name) && (value != null))
				{
					writer.WritePropertyName(name);
					writer.WriteValue(value);
				}
			}
		}

		public static void WriteValue(this JsonWriter writer, string name, string value)
		{
			// Whitespace-only strings are skipped too, so "  " writes nothing.
			if (!string.IsNullOrWhiteSpace(name) && !string.IsNullOrWhiteSpace(value))
			{
				writer.WritePropertyName(name);
				writer.WriteValue(value);
			}
		}

		public static void WriteValue(this JsonWriter writer, string name, DateTime? value)
		{
			if (!string.IsNullOrWhiteSpace(name) && value.HasValue)
			{
				writer.WritePropertyName(name);
				writer.WriteValue(value.Value);
			}
		}

		public static void WriteValue(this JsonWriter writer, string name, Enum value)
		{
			// An enum becomes its serialised string and then follows the string rule, so an empty
			// serialisation writes nothing.
			var valueString = value.Serialise();
			WriteValue(writer, name, valueString);
		}

		public static void WriteValue(this JsonWriter writer, string name, Version value)
		{
			if (!string.IsNullOrWhiteSpace(name) && (value != null))
			{
				writer.WritePropertyName(name);
				// A Version is written as its string form, for example "1.2.3", rather than as an
				// object.
				var serialisedForm = value.ToString();
				writer.WriteValue(serialisedForm);
			}
		}
	}
}
