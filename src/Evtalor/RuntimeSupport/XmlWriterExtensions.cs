using System;
using System.Linq;
using System.Xml;
using Evtalor.Common;
using Evtalor.RuntimeSupport.Enumerations;

namespace Evtalor.RuntimeSupport
{
    /// <summary>
    /// Element and attribute writers for the serialised forms of settings, messages and operations. Values are
    /// written in their serialised text form (booleans by <see cref="BooleanSerialisationMode"/>, enumerations by their
    /// serialisable names, dates by <c>DateTime.Serialise</c>).
    /// </summary>
    public static partial class XmlWriterExtensions
    {
        /// <summary>
        /// Writes the element with the text (null as empty). Nothing is written for a null or empty value when
        /// <paramref name="omitIfNullOrEmpty"/>; <paramref name="cleanseString"/> drops characters XML cannot hold.
        /// </summary>
        public static void WriteElementString(this XmlWriter writer, string localName, string value, bool omitIfNullOrEmpty = false, bool cleanseString = false)
        {
            if (omitIfNullOrEmpty && string.IsNullOrEmpty(value))
            {
                return;
            }

            if (cleanseString && value != null)
            {
                value = new string(value.Where(XmlConvert.IsXmlChar).ToArray());
            }

            writer.WriteElementString(localName, value ?? string.Empty);
        }

        public static void WriteElementString(this XmlWriter writer, string localName, bool value,
            BooleanSerialisationMode mode = BooleanSerialisationMode.Default, OnlyWriteBooleanWhen onlyWhen = OnlyWriteBooleanWhen.AnyValue)
        {
            if (onlyWhen == OnlyWriteBooleanWhen.AnyValue || (onlyWhen == OnlyWriteBooleanWhen.ValueIsTrue) == value)
            {
                writer.WriteElementString(localName, SerialisationUtilities.SerialiseBoolean(value, mode));
            }
        }

        /// <summary>Writes the number; nothing for zero when <paramref name="omitIfZero"/>.</summary>
        public static void WriteElementString(this XmlWriter writer, string localName, long value, bool omitIfZero = false)
        {
            if (!omitIfZero || value != 0)
            {
                writer.WriteElementString(localName, XmlConvert.ToString(value));
            }
        }

        /// <summary>Writes the date; nothing for <see cref="DateTime.MinValue"/> when <paramref name="omitIfMinValue"/>.</summary>
        public static void WriteElementString(this XmlWriter writer, string localName, DateTime value, bool omitIfMinValue = false)
        {
            if (!omitIfMinValue || value != DateTime.MinValue)
            {
                writer.WriteElementString(localName, value.Serialise());
            }
        }

        /// <summary>Writes the date; a null date is written as an empty element, or not at all when <paramref name="omitIfNull"/>.</summary>
        public static void WriteElementString(this XmlWriter writer, string localName, DateTime? value, bool omitIfNull)
        {
            if (value.HasValue)
            {
                writer.WriteElementString(localName, value.Value.Serialise());
            }
            else if (!omitIfNull)
            {
                writer.WriteElementString(localName, string.Empty);
            }
        }

        /// <summary>Writes the version; nothing for a null version.</summary>
        public static void WriteElementString(this XmlWriter writer, string localName, Version value)
        {
            if (value != null)
            {
                writer.WriteElementString(localName, value.ToString());
            }
        }

        public static void WriteElementString(this XmlWriter writer, string localName, Guid value)
        {
            writer.WriteElementString(localName, value.ToString("D"));
        }

        /// <summary>Writes the enumeration value by its serialisable name; nothing when it equals <paramref name="defaultValue"/>.</summary>
        public static void WriteElementString(this XmlWriter writer, string localName, Enum value, Enum defaultValue = null)
        {
            if (value != null && !value.Equals(defaultValue))
            {
                writer.WriteElementString(localName, value.Serialise());
            }
        }

        public static void WriteAttributeString(this XmlWriter writer, string localName, Enum value)
        {
            writer.WriteAttributeString(localName, value.Serialise());
        }

        public static void WriteAttributeString(this XmlWriter writer, string localName, bool value, BooleanSerialisationMode mode = BooleanSerialisationMode.Default)
        {
            writer.WriteAttributeString(localName, SerialisationUtilities.SerialiseBoolean(value, mode));
        }

        /// <summary>Writes the version; nothing for a null version.</summary>
        public static void WriteAttributeString(this XmlWriter writer, string localName, Version value)
        {
            if (value != null)
            {
                writer.WriteAttributeString(localName, value.ToString());
            }
        }
    }
}
