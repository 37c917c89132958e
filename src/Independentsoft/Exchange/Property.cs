/*
 * Holds one property value together with the path that names it, and renders both as the XML
 * fragments that item and folder update requests use. Each constructor reduces its argument to
 * text once: numbers, booleans and dates become invariant or lower-case strings, byte arrays
 * become base64, enums go through EnumUtil, and time zones, distribution list members and flags go
 * through their own ToXml. hasObjectValue records whether that text came from an object and must
 * be inserted as is rather than escaped. ToString gives the path plus a Value or Values element.
 * ToUpdateItem and ToUpdateFolder put item or folder wrappers around the value according to the
 * kind of path, so the constructor used decides the markup produced later.
 */
using System;
using System.Globalization;
using System.IO;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// A class representing a property that contains data for a specified elements.
    /// </summary>
    public class Property
    {
        /// <summary>
        /// Names the property. Its runtime type (unindexed, indexed or extended) picks the branch
        /// taken by ToUpdateItem and ToUpdateFolder.
        /// </summary>
        internal PropertyPath propertyPath;
		/// <summary>
		/// A single value already in its text form for the wire. When it is non-null it takes
		/// precedence over values in every serializer.
		/// </summary>
		internal string value;
        /// <summary>
        /// True when value was built from a byte array or from a non-null, non-enum object. Such
        /// text is emitted without escaping in the unindexed update branches, while plain strings
        /// go through Util.EncodeEscapeCharacters there.
        /// </summary>
        internal bool hasObjectValue;
        /// <summary>
        /// Strings for a multi-valued property. The list starts empty rather than null, so the
        /// Count check in ToUpdateItem sees zero. It is used only while value is null.
        /// </summary>
        internal System.Collections.Generic.IList<string> values = new System.Collections.Generic.List<string>();

        /// <summary>
        /// Initializes a new instance of the Property class.
        /// </summary>
        public Property()
        {
        }

        /// <summary>
        /// Initializes a new instance of the Property class with the specified parameters.
        /// </summary>
        /// <param name="propertyPath">The property path (i.e., what kind of property it is).</param>
        public Property(PropertyPath propertyPath)
        {
            // With no value set, ToString later yields the path markup followed by an empty
            // <t:Values></t:Values> pair. ToUpdateItem emits nothing for unindexed or indexed
            // paths in that state.
            this.propertyPath = propertyPath;
        }

        /// <summary>
        /// Initializes a new instance of the Property class with the specified parameters.
        /// </summary>
        /// <param name="propertyPath">The property path (i.e., what kind of property it is).</param>
        /// <param name="value">The string value.</param>
        public Property(PropertyPath propertyPath, string value)
        {
            this.propertyPath = propertyPath;
            // The string is stored verbatim and hasObjectValue stays false, so escaping happens at
            // serialization time.
            this.value = value;
        }

        /// <summary>
        /// Initializes a new instance of the Property class with the specified parameters.
        /// </summary>
        /// <param name="propertyPath">The property path (i.e., what kind of property it is).</param>
        /// <param name="value">The long value.</param>
        public Property(PropertyPath propertyPath, long value)
        {
            this.propertyPath = propertyPath;
            // Without a format string the number is written as plain digits, so 1234 becomes
            // "1234".
            this.value = value.ToString();
        }

        /// <summary>
        /// Initializes a new instance of the Property class with the specified parameters.
        /// </summary>
        /// <param name="propertyPath">The property path (i.e., what kind of property it is).</param>
        /// <param name="value">The double value.</param>
        public Property(PropertyPath propertyPath, double value)
        {
            this.propertyPath = propertyPath;
            // The invariant culture keeps the decimal separator a dot whatever the thread culture,
            // so 2.5 becomes "2.5" rather than "2,5".
            this.value = value.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Initializes a new instance of the Property class with the specified parameters.
        /// </summary>
        /// <param name="propertyPath">The property path (i.e., what kind of property it is).</param>
        /// <param name="value">The boolean value.</param>
        public Property(PropertyPath propertyPath, bool value)
        {
            this.propertyPath = propertyPath;
            // bool.ToString gives "True" or "False", and lower-casing turns these into "true" and
            // "false".
            this.value = value.ToString().ToLower();
        }

        /// <summary>
        /// Initializes a new instance of the Property class with the specified parameters.
        /// </summary>
        /// <param name="propertyPath">The property path (i.e., what kind of property it is).</param>
        /// <param name="value">The byte array value.</param>
        public Property(PropertyPath propertyPath, byte[] value)
        {
            // The check runs before any field is set, so a null array fails here rather than
            // inside Convert.
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            this.propertyPath = propertyPath;
            // Base64 text holds only letters, digits, '+', '/' and '=', so it can go into the
            // markup unescaped.
            this.value = Convert.ToBase64String(value, 0, value.Length);
            // Marks the value as object-derived. ToUpdateItem needs this flag before it rewraps
            // PR_RTF_COMPRESSED content.
            this.hasObjectValue = true;
        }

        /// <summary>
        /// Initializes a new instance of the Property class with the specified parameters.
        /// </summary>
        /// <param name="propertyPath">The property path (i.e., what kind of property it is).</param>
        /// <param name="value">The DateTime value.</param>
        public Property(PropertyPath propertyPath, DateTime value)
        {
            this.propertyPath = propertyPath;
            // The value is converted to UTC first, and a DateTime whose Kind is Local or
            // Unspecified is treated as local time. It is then written with millisecond precision
            // and a trailing Z, so the text no longer depends on the machine's zone.
            this.value = value.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Initializes a new instance of the Property class with the specified parameters.
        /// </summary>
        /// <param name="propertyPath">The property path (i.e., what kind of property it is).</param>
        /// <param name="value">The object value.</param>
        public Property(PropertyPath propertyPath, object value)
        {
            this.propertyPath = propertyPath;

            // Enum arguments are matched first and mapped to their wire names by EnumUtil. These
            // branches leave hasObjectValue false, so the resulting text is still escaped later.
            if (value is Priority)
            {
                this.value = EnumUtil.ParsePriority((Priority)value);
            }
            else if (value is FlagIcon)
            {
                this.value = EnumUtil.ParseFlagIcon((FlagIcon)value);
            }
            else if (value is FlagStatus)
            {
                this.value = EnumUtil.ParseFlagStatus((FlagStatus)value);
            }
            else if (value is LegacyFreeBusy)
            {
                this.value = EnumUtil.ParseLegacyFreeBusy((LegacyFreeBusy)value);
            }
            else if (value is MeetingStatus)
            {
                this.value = EnumUtil.ParseMeetingStatus((MeetingStatus)value);
            }
            else if (value is NoteColor)
            {
                this.value = EnumUtil.ParseNoteColor((NoteColor)value);
            }
            else if (value is ResponseStatus)
            {
                this.value = EnumUtil.ParseResponseStatus((ResponseStatus)value);
            }
            else if (value is Gender)
            {
                this.value = EnumUtil.ParseGender((Gender)value);
            }
            else if (value is Sensitivity)
            {
                this.value = EnumUtil.ParseSensitivity((Sensitivity)value);
            }
            else if (value is TaskStatus)
            {
                this.value = EnumUtil.ParseTaskStatus((TaskStatus)value);
            }
            else if (value is BusyStatus)
            {
                this.value = EnumUtil.ParseBusyStatus((BusyStatus)value);
            }
            else if (value is FileAsMapping)
            {
                this.value = EnumUtil.ParseFileAsMapping((FileAsMapping)value);
            }
            else if (value is Importance)
            {
                this.value = EnumUtil.ParseImportance((Importance)value);
            }
            else if (value != null)
            {
                // A TimeZoneDefinition is turned into XML only when it comes with the matching
                // time-zone path, and the element name passed to ToXml matches that path. Under
                // any other path it falls through to ToString. A null object leaves both value and
                // hasObjectValue at their defaults.
                if (propertyPath == AppointmentPropertyPath.StartTimeZone && value is TimeZoneDefinition)
                {
                    TimeZoneDefinition timeZone = (TimeZoneDefinition)value;
                    this.value = timeZone.ToXml("StartTimeZone");
                }
                else if (propertyPath == AppointmentPropertyPath.EndTimeZone && value is TimeZoneDefinition)
                {
                    TimeZoneDefinition timeZone = (TimeZoneDefinition)value;
                    this.value = timeZone.ToXml("EndTimeZone");
                }
                else if (propertyPath == DistributionListPropertyPath.Members && value is DistributionListMember)
                {
                    // Distribution list members and flags are likewise serialized through ToXml
                    // only when the path matches the object's type.
                    DistributionListMember distributionListMember = (DistributionListMember)value;
                    this.value = distributionListMember.ToXml();
                }
                else if (propertyPath == ItemPropertyPath.Flag && value is Flag)
                {
                    Flag flag = (Flag)value;
                    this.value = flag.ToXml();
                }
                else
                {
                    // Any other object contributes its ToString text. That text is still flagged
                    // as object-derived below, so it skips escaping in the unindexed update
                    // branches.
                    this.value = value.ToString();
                }

                // Set for every non-null, non-enum object, including the ToString case.
                this.hasObjectValue = true;
            }
        }

        /// <summary>
        /// Return an instance of the Property class.
        /// </summary>
        /// <param name="propertyPath">The property path (i.e., what kind of property it is).</param>
        /// <param name="values">The string values.</param>
        public Property(PropertyPath propertyPath, System.Collections.Generic.IList<string> values)
        {
            this.propertyPath = propertyPath;
            // This stores the caller's list reference, not a copy, so later changes to that list
            // show up in serialization. value stays null, so this list is what gets written.
            this.values = values;
        }

        /// <summary>
        /// Returns the string that represents the current Property instance.
        /// </summary>
        public override string ToString()
        {
            // Produces the path markup followed by the value part. ToUpdateItem and ToUpdateFolder
            // embed this output directly inside ExtendedProperty elements.
            String str = "";

            if (propertyPath != null)
            {
                str += propertyPath.ToString();
            }

            if (value != null)
            {
                // Unlike the non-extended update branches, this always escapes, even
                // object-derived text. A single value wins over values.
                str += "<t:Value>" + Util.EncodeEscapeCharacters(value) + "</t:Value>";
            }
            else if (values != null)
            {
                str += "<t:Values>";
                for (int i = 0; i < values.Count; i++)
                {
                    // Null entries are skipped, so the list [x, null, y] yields two Value
                    // elements. An empty list still yields an empty Values pair.
                    if (values[i] != null)
                    {
                        str += "<t:Value>" + Util.EncodeEscapeCharacters(values[i]) + "</t:Value>";
                    }
                }
                str += "</t:Values>";
            }

            str = str??"";

            return str;
        }

        /// <summary>
        /// Builds one field's update markup for an item: the path markup naming the field, followed
        /// by an item element carrying the new value. The branch depends on which of value and
        /// values is set and on the path's runtime type. A combination that no branch matches, such
        /// as an unindexed or indexed path with neither value nor values, yields an empty string.
        /// </summary>
        internal virtual String ToUpdateItem()
        {
            String str = "";

            if (value != null && propertyPath is UnindexedPropertyPath)
            {
                UnindexedPropertyPath unindexedPropertyPath = (UnindexedPropertyPath)propertyPath;
                str += unindexedPropertyPath.ToString();

                // Util derives both element names from the path's Uri: the outer item-class
                // element and the inner property element.
                String localName = Util.GetUnindexedPropertyPathItemClass(unindexedPropertyPath.Uri);
                String propertyName = Util.GetUnindexedPropertyPathLocalName(unindexedPropertyPath.Uri);

                str += "<t:" + localName + ">";

                // For these paths, object-derived text goes directly inside the item-class element
                // with no property element added. For Flag and the two time-zone paths, that text
                // came from ToXml, which already wrote its own element.
                if (hasObjectValue && (propertyPath == ItemPropertyPath.Body ||
                    propertyPath == AppointmentPropertyPath.MeetingTimeZone ||
                    propertyPath == AppointmentPropertyPath.Recurrence ||
                    propertyPath == AppointmentPropertyPath.StartTimeZone ||
                    propertyPath == AppointmentPropertyPath.EndTimeZone ||
                    propertyPath == ItemPropertyPath.Flag))
                {
                    str += value;
                }
                else if (hasObjectValue)
                {
                    // Other object-derived text, such as base64 or ToString output, gets the
                    // property element but no escaping.
                    str += "<t:" + propertyName + ">" + value + "</t:" + propertyName + ">";
                }
                else
                {
                    // Text from the string, number, bool, date and enum constructors is escaped
                    // here.
                    str += "<t:" + propertyName + ">" + Util.EncodeEscapeCharacters(value) + "</t:" + propertyName + ">";
                }
                str += "</t:" + localName + ">";
            }
            else if (values.Count > 0 && propertyPath is UnindexedPropertyPath)
            {
                // Reached only when value is null. Each list entry becomes a String element inside
                // the property element, so ["a","b"] produces two String children. Unlike in
                // ToString, null entries are not skipped here.
                UnindexedPropertyPath unindexedPropertyPath = (UnindexedPropertyPath)propertyPath;
                str += unindexedPropertyPath.ToString();

                String localName = Util.GetUnindexedPropertyPathItemClass(unindexedPropertyPath.Uri);
                String propertyName = Util.GetUnindexedPropertyPathLocalName(unindexedPropertyPath.Uri);

                str += "<t:" + localName + ">";
                str += "<t:" + propertyName + ">";

                for (int i = 0; i < values.Count; i++)
                {
                    str += "<t:String>" + Util.EncodeEscapeCharacters(values[i]) + "</t:String>";
                }

                str += "</t:" + propertyName + ">";
                str += "</t:" + localName + ">";
            }
            else if (value != null && propertyPath is IndexedPropertyPath)
            {
                // Indexed paths leave all markup to Util.GetIndexedPropertyXml. It receives the
                // path's Uri and Index along with the value exactly as stored, not escaped by this
                // code.
                IndexedPropertyPath indexedPropertyPath = (IndexedPropertyPath)propertyPath;
                str += indexedPropertyPath.ToString();
                String indexedPropertyXml = Util.GetIndexedPropertyXml(indexedPropertyPath.Uri, indexedPropertyPath.Index, value);
                str += indexedPropertyXml;
            }
            else if (propertyPath is ExtendedPropertyPath)
            {
                // Binary PR_RTF_COMPRESSED content is rewrapped before output: four header fields
                // are prepended to the decoded bytes and the result is re-encoded as base64. This
                // runs only when hasObjectValue is set, that is, for values from the byte-array or
                // object constructors.
                String originalValue = value;

                if (hasObjectValue && value != null && propertyPath == MapiPropertyTag.PR_RTF_COMPRESSED)
                {
                    byte[] binaryValue = Convert.FromBase64String(value);

                    // The initial capacity is just the payload length. The stream grows as the
                    // header and payload are written.
                    using (MemoryStream memoryStream = new MemoryStream(binaryValue.Length))
                    {
                        using (BinaryWriter binaryWriter = new BinaryWriter(memoryStream))
                        {
                            // BinaryWriter writes these two fields little-endian: the payload
                            // length plus 12, then the payload length itself. For a 100-byte
                            // payload they are 112 and 100.
                            binaryWriter.Write((UInt32)(binaryValue.Length + 12));
                            binaryWriter.Write((UInt32)binaryValue.Length);
                            binaryWriter.Write((UInt32)0x414C454D);
                            // The fourth header field is the Value of a Crc updated over the
                            // payload bytes only, not over the header.
                            Crc crc = new Crc();
                            crc.Update(binaryValue, 0, binaryValue.Length);
                            binaryWriter.Write(crc.Value);
                            binaryWriter.Write(binaryValue);
                            // GetBuffer returns the whole underlying buffer, which can be longer
                            // than the data written, so only memoryStream.Length bytes are copied
                            // out.
                            Byte[] byteArray = new Byte[memoryStream.Length];
                            Array.Copy(memoryStream.GetBuffer(), 0, byteArray, 0, byteArray.Length);
                            String base64String = Convert.ToBase64String(byteArray, 0, byteArray.Length);
                            // This temporarily replaces the value field so that the ToString call
                            // below sees the wrapped form. The original base64 is restored after it.
                            value = base64String;
                        }
                    }
                }

                if (propertyPath != null)
                {
                    // The path is emitted twice: here as the field being updated, and again inside
                    // ExtendedProperty through ToString, followed by the Value or Values element.
                    str += propertyPath.ToString();
                }

                str += "<t:Item>";
                str += "<t:ExtendedProperty>";
                // ToString escapes its value text, so in this branch even object-derived text is
                // escaped.
                str += ToString();
                value = originalValue;
                str += "</t:ExtendedProperty>";
                str += "</t:Item>";
            }

            return str;
        }

        /// <summary>
        /// The folder counterpart of ToUpdateItem. It handles single values on unindexed paths and
        /// extended properties only. Multi-valued or indexed properties yield an empty string, and
        /// no PR_RTF_COMPRESSED rewrapping happens here.
        /// </summary>
        internal virtual String ToUpdateFolder()
        {
            String str = "";

            if (value != null && propertyPath is UnindexedPropertyPath)
            {
                UnindexedPropertyPath unindexedPropertyPath = (UnindexedPropertyPath)propertyPath;
                str += unindexedPropertyPath.ToString();

                // Only the property name is derived here. The wrapper below is either Folder or
                // CalendarFolder.
                String propertyName = Util.GetUnindexedPropertyPathLocalName(unindexedPropertyPath.Uri);

                // Permission sets split on whether the text contains "CalendarPermissions".
                // Object-derived text without it goes unescaped into Folder, and object-derived
                // text with it goes unescaped into CalendarFolder. For example, the same object
                // text lands in CalendarFolder if it contains that word and in Folder if it does
                // not.
                if (value.IndexOf("CalendarPermissions") == -1 && hasObjectValue && unindexedPropertyPath == FolderPropertyPath.PermissionSet)
                {
                    str += "<t:Folder>";
                    str += value;
                    str += "</t:Folder>";
                }
                else if(value.IndexOf("CalendarPermissions") == -1 && unindexedPropertyPath == FolderPropertyPath.PermissionSet)
                {
                    // Plain-string permission text without that word is escaped inside the
                    // property element. This gives the same markup as the final else.
                    str += "<t:Folder>";
                    str += "<t:" + propertyName + ">" + Util.EncodeEscapeCharacters(value) + "</t:" + propertyName + ">";
                    str += "</t:Folder>";
                }
                else if(hasObjectValue && unindexedPropertyPath == FolderPropertyPath.PermissionSet)
                {
                    str += "<t:CalendarFolder>";
                    str += value;
                    str += "</t:CalendarFolder>";
                }
                else
                {
                    // Covers every other unindexed path, and also plain-string permission text
                    // that does contain CalendarPermissions.
                    str += "<t:Folder>";
                    str += "<t:" + propertyName + ">" + Util.EncodeEscapeCharacters(value) + "</t:" + propertyName + ">";
                    str += "</t:Folder>";
                }
            }
            else if (propertyPath is ExtendedPropertyPath)
            {
                // Same layout as the item case, with a Folder element in place of Item.
                str += propertyPath.ToString();

                str += "<t:Folder>";
                str += "<t:ExtendedProperty>";
                str += ToString();
                str += "</t:ExtendedProperty>";
                str += "</t:Folder>";
            }

            return str;
        }

        /// <summary>
        /// The property path (i.e., what kind of property it is).
        /// </summary>
        public PropertyPath PropertyPath
        {
            get
            {
                return propertyPath;
            }

            set
            {
                this.propertyPath = value;
            }
        }

        /// <summary>
        /// The string value.
        /// </summary>
        public String Value
        {
            get
            {
                return value;
            }

            // Setting Value leaves hasObjectValue unchanged. Whether the new text is escaped
            // therefore depends on which constructor built the instance.
            set
            {
                this.value = value;
            }
        }

        /// <summary>
        /// The string values.
        /// </summary>
        public System.Collections.Generic.IList<string> Values
        {
            // There is no setter, but the getter returns the live list, so callers fill a
            // multi-valued property by adding to it. The list is written only while Value is null.
            get
            {
                return this.values;
            }
        }
    }
}
