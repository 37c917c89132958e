/*
 * Static helpers that convert between Exchange web service data and MAPI or MSG forms. They split
 * a MAPI property tag into its type and map that type to an MSG property type. They also return
 * fixed 16-byte property set identifiers, split unindexed property URIs into an item class and a
 * local name, and build escaped XML fragments for indexed contact properties. Other helpers build
 * binary blobs for recipient entry IDs and voting options, and DecompressRtfBody unpacks an RTF
 * body with the little-endian readers at the end. No method keeps state between calls.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace Independentsoft.Exchange
{
    internal class Util
    {
        internal const string typeNamespace = Namespace.Types;
        internal const string messageNamespace = Namespace.Messages;

        /// <summary>
        /// Compared with the third header word in DecompressRtfBody: one value selects a plain
        /// copy, the other the decoding loop.
        /// </summary>
        private const int UncompressedRtfMagic = 0x414C454D;
        private const int CompressedRtfMagic = 0x75465A4C;

        public Util()
        {
        }

        internal static MapiPropertyType GetMapiPropertyType(long tag)
        {
            // The low 16 bits of the tag hold the property type, and its low 12 bits give the base
            // type. For example, tag 0x0037001F yields type 0x001F, base 31, String; tag
            // 0x0037101F yields 0x101F, whose top bits are set, so StringArray.
            ushort propertyType = (ushort)(tag & 0xFFFF);
            ushort baseType = (ushort)(propertyType & 0x0FFF);

            // Any bit in the top four bits of the type selects the array switch; Error (10) and
            // Boolean (11) have no array case there, so they return Null like any unknown base.
            if ((propertyType & 0xF000) != 0)
            {
                switch (baseType)
                {
                    // Case labels are decimal, so 20 matches base type 0x14, 64 matches 0x40, 72
                    // matches 0x48 and 258 matches 0x102.
                    case 2:
                        return MapiPropertyType.ShortArray;
                    case 3:
                        return MapiPropertyType.IntegerArray;
                    case 4:
                        return MapiPropertyType.FloatArray;
                    case 5:
                        return MapiPropertyType.DoubleArray;
                    case 6:
                        return MapiPropertyType.CurrencyArray;
                    case 7:
                        return MapiPropertyType.ApplicationTimeArray;
                    case 20:
                        return MapiPropertyType.LongArray;
                    case 30:
                    case 31:
                        return MapiPropertyType.StringArray;
                    case 64:
                        return MapiPropertyType.SystemTimeArray;
                    case 72:
                        return MapiPropertyType.ClsidArray;
                    case 258:
                        return MapiPropertyType.BinaryArray;
                    default:
                        return MapiPropertyType.Null;
                }
            }

            switch (baseType)
            {
                case 2:
                    return MapiPropertyType.Short;
                case 3:
                    return MapiPropertyType.Integer;
                case 4:
                    return MapiPropertyType.Float;
                case 5:
                    return MapiPropertyType.Double;
                case 6:
                    return MapiPropertyType.Currency;
                case 7:
                    return MapiPropertyType.ApplicationTime;
                case 10:
                    return MapiPropertyType.Error;
                case 11:
                    return MapiPropertyType.Boolean;
                case 20:
                    return MapiPropertyType.Long;
                case 30:
                case 31:
                    return MapiPropertyType.String;
                case 64:
                    return MapiPropertyType.SystemTime;
                case 72:
                    return MapiPropertyType.Clsid;
                case 258:
                    return MapiPropertyType.Binary;
                default:
                    return MapiPropertyType.Null;
            }
        }

        /// <summary>
        /// Returns DateTime.MinValue for null, empty or unparsable input, because any parse
        /// exception is caught, so callers can test for MinValue. The invariant culture keeps
        /// parsing independent of the machine's locale.
        /// </summary>
        internal static DateTime ParseDateTime(string dateTimeString)
        {
            DateTime dateTime = DateTime.MinValue;

            try
            {
                if (dateTimeString != null && dateTimeString.Length > 0)
                {
                    dateTime = DateTime.Parse(dateTimeString, CultureInfo.InvariantCulture);
                }
            }
            catch (Exception)
            {
            }

            return dateTime;
        }

        /// <summary>
        /// The ampersand is replaced first so the ampersands added by the later replacements are
        /// not escaped again; "&lt;" becomes "&amp;lt;", not "&amp;amp;lt;". Null input returns
        /// null.
        /// </summary>
        internal static string EncodeEscapeCharacters(string input)
        {
            if (input == null)
            {
                return null;
            }

            return input.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("'", "&apos;").Replace("\"", "&quot;");
        }

        /// <summary>
        /// Each listed set gets its own 16-byte identifier, and any value not listed falls through
        /// to the last array. Every call returns a new array, so the caller may change it.
        /// </summary>
        internal static byte[] ConvertStandardPropertySetToByteArray(StandardPropertySet set)
        {
            if (set == StandardPropertySet.Address)
            {
                return new byte[] { 4, 32, 6, 0, 0, 0, 0, 0, 192, 0, 0, 0, 0, 0, 0, 70 };
            }
            else if (set == StandardPropertySet.Appointment)
            {
                return new byte[] { 2, 32, 6, 0, 0, 0, 0, 0, 192, 0, 0, 0, 0, 0, 0, 70 };
            }
            else if (set == StandardPropertySet.Common)
            {
                return new byte[] { 8, 32, 6, 0, 0, 0, 0, 0, 192, 0, 0, 0, 0, 0, 0, 70 };
            }
            else if (set == StandardPropertySet.InternetHeaders)
            {
                return new byte[] { 134, 3, 2, 0, 0, 0, 0, 0, 192, 0, 0, 0, 0, 0, 0, 70 };
            }
            else if (set == StandardPropertySet.PublicStrings)
            {
                return new byte[] { 41, 3, 2, 0, 0, 0, 0, 0, 192, 0, 0, 0, 0, 0, 0, 70 };
            }
            else if (set == StandardPropertySet.Task)
            {
                return new byte[] { 3, 32, 6, 0, 0, 0, 0, 0, 192, 0, 0, 0, 0, 0, 0, 70 };
            }

            return new byte[] { 40, 3, 2, 0, 0, 0, 0, 0, 192, 0, 0, 0, 0, 0, 0, 70 };
        }

        /// <summary>
        /// Both time kinds map to Time. Every type not listed, including all array types, String,
        /// Error and Null, falls back to String.
        /// </summary>
        internal static Independentsoft.Msg.PropertyType ConvertMapiPropertyTypeToMsgPropertyType(MapiPropertyType type)
        {
            if (type == MapiPropertyType.ApplicationTime || type == MapiPropertyType.SystemTime)
            {
                return Independentsoft.Msg.PropertyType.Time;
            }
            else if (type == MapiPropertyType.Binary)
            {
                return Independentsoft.Msg.PropertyType.Binary;
            }
            else if (type == MapiPropertyType.Boolean)
            {
                return Independentsoft.Msg.PropertyType.Boolean;
            }
            else if (type == MapiPropertyType.Clsid)
            {
                return Independentsoft.Msg.PropertyType.Guid;
            }
            else if (type == MapiPropertyType.Currency)
            {
                return Independentsoft.Msg.PropertyType.Currency;
            }
            else if (type == MapiPropertyType.Double)
            {
                return Independentsoft.Msg.PropertyType.Floating64;
            }
            else if (type == MapiPropertyType.Float)
            {
                return Independentsoft.Msg.PropertyType.Floating32;
            }
            else if (type == MapiPropertyType.Integer)
            {
                return Independentsoft.Msg.PropertyType.Integer32;
            }
            else if (type == MapiPropertyType.Long)
            {
                return Independentsoft.Msg.PropertyType.Integer64;
            }
            else if (type == MapiPropertyType.Short)
            {
                return Independentsoft.Msg.PropertyType.Integer16;
            }

            return Independentsoft.Msg.PropertyType.String;
        }

        /// <summary>
        /// Splits the URI at its first colon and compares the prefix after lowering its case.
        /// "calendar:Start" gives "CalendarItem", and "item:Subject" or any unlisted prefix gives
        /// "Item". Null, no colon, or a colon at position 0 gives null.
        /// </summary>
        internal static string GetUnindexedPropertyPathItemClass(string uri)
        {
            if (uri == null)
            {
                return null;
            }

            int separatorIndex = uri.IndexOf(":");

            if (separatorIndex < 1)
            {
                return null;
            }

            string prefix = uri.Substring(0, separatorIndex).ToLower();

            switch (prefix)
            {
                case "message":
                    return "Message";
                case "calendar":
                    return "CalendarItem";
                case "contacts":
                    return "Contact";
                case "task":
                    return "Task";
                case "meeting":
                    return "MeetingRequest";
                case "postitem":
                    return "PostItem";
                case "distributionlist":
                    return "DistributionList";
                default:
                    return "Item";
            }
        }

        /// <summary>
        /// Uses the same split rule as GetUnindexedPropertyPathItemClass and returns everything
        /// after the first colon. "calendar:Start" gives "Start", and "a:b:c" gives "b:c".
        /// </summary>
        internal static string GetUnindexedPropertyPathLocalName(string uri)
        {
            if (uri == null)
            {
                return null;
            }

            int separatorIndex = uri.IndexOf(":");

            if (separatorIndex < 1)
            {
                return null;
            }

            return uri.Substring(separatorIndex + 1);
        }

        /// <summary>
        /// Wraps one dictionary Entry, keyed by index, in a Contact element for the given URI;
        /// address parts nest the value in a child element of Entry. Only value is escaped.
        /// PhoneNumber with index "MobilePhone" and value "1 &amp; 2" gives &lt;t:Entry
        /// Key="MobilePhone"&gt;1 &amp;amp; 2&lt;/t:Entry&gt;. Any other URI returns an empty
        /// string. The t: prefix is not declared here, so the fragment must sit inside XML that
        /// binds it.
        /// </summary>
        internal static string GetIndexedPropertyXml(IndexedPropertyPathUri uri, string index, string value)
        {
            string xml = "";

            if (uri == IndexedPropertyPathUri.EmailAddress)
            {
                xml += "<t:Contact>";
                xml += "<t:EmailAddresses>";
                xml += "<t:Entry Key=\"" + index + "\">" + EncodeEscapeCharacters(value) + "</t:Entry>";
                xml += "</t:EmailAddresses>";
                xml += "</t:Contact>";
            }
            else if (uri == IndexedPropertyPathUri.PhoneNumber)
            {
                xml += "<t:Contact>";
                xml += "<t:PhoneNumbers>";
                xml += "<t:Entry Key=\"" + index + "\">" + EncodeEscapeCharacters(value) + "</t:Entry>";
                xml += "</t:PhoneNumbers>";
                xml += "</t:Contact>";
            }
            else if (uri == IndexedPropertyPathUri.InstantMessengerAddress)
            {
                xml += "<t:Contact>";
                xml += "<t:ImAddresses>";
                xml += "<t:Entry Key=\"" + index + "\">" + EncodeEscapeCharacters(value) + "</t:Entry>";
                xml += "</t:ImAddresses>";
                xml += "</t:Contact>";
            }
            else if (uri == IndexedPropertyPathUri.Street)
            {
                xml += "<t:Contact>";
                xml += "<t:PhysicalAddresses>";
                xml += "<t:Entry Key=\"" + index + "\"><t:Street>" + EncodeEscapeCharacters(value) + "</t:Street></t:Entry>";
                xml += "</t:PhysicalAddresses>";
                xml += "</t:Contact>";
            }
            else if (uri == IndexedPropertyPathUri.City)
            {
                xml += "<t:Contact>";
                xml += "<t:PhysicalAddresses>";
                xml += "<t:Entry Key=\"" + index + "\"><t:City>" + EncodeEscapeCharacters(value) + "</t:City></t:Entry>";
                xml += "</t:PhysicalAddresses>";
                xml += "</t:Contact>";
            }
            else if (uri == IndexedPropertyPathUri.Country)
            {
                xml += "<t:Contact>";
                xml += "<t:PhysicalAddresses>";
                xml += "<t:Entry Key=\"" + index + "\"><t:CountryOrRegion>" + EncodeEscapeCharacters(value) + "</t:CountryOrRegion></t:Entry>";
                xml += "</t:PhysicalAddresses>";
                xml += "</t:Contact>";
            }
            else if (uri == IndexedPropertyPathUri.PostalCode)
            {
                xml += "<t:Contact>";
                xml += "<t:PhysicalAddresses>";
                xml += "<t:Entry Key=\"" + index + "\"><t:PostalCode>" + EncodeEscapeCharacters(value) + "</t:PostalCode></t:Entry>";
                xml += "</t:PhysicalAddresses>";
                xml += "</t:Contact>";
            }
            else if (uri == IndexedPropertyPathUri.State)
            {
                xml += "<t:Contact>";
                xml += "<t:PhysicalAddresses>";
                xml += "<t:Entry Key=\"" + index + "\"><t:State>" + EncodeEscapeCharacters(value) + "</t:State></t:Entry>";
                xml += "</t:PhysicalAddresses>";
                xml += "</t:Contact>";
            }

            return xml;
        }

        internal static byte[] CreateRecipientEntryId(string emailAddress)
        {
            byte[] header = new byte[] { 0, 0, 0, 0, 129, 43, 31, 164, 190, 163, 16, 25, 157, 110, 0, 221, 1, 15, 84, 2, 0, 0, 1, 128 };

            string addressString = emailAddress + "\0SMTP\0" + emailAddress + "\0";
            byte[] addressBytes = Encoding.Unicode.GetBytes(addressString);

            byte[] entryId = new byte[header.Length + addressBytes.Length];
            Array.Copy(header, 0, entryId, 0, header.Length);
            Array.Copy(addressBytes, 0, entryId, header.Length, addressBytes.Length);

            return entryId;
        }

        /// <summary>
        /// Writes the fixed header, then for each option its length byte and bytes, a fixed message
        /// class block, and the length and bytes again, with a separator between options. Next
        /// comes the fixed footer, then each option written twice more with a zero after every
        /// byte. The whole buffer is returned as base64.
        /// </summary>
        internal static string CreateVotingOptions(IList<string> options)
        {
            string header = "\u0002\u0001\u0006\0\0\0\0\0\0\0\u0005Reply\u0008IPM.Note\u0007Message\u0002RE\u0005\0\0\0\0\0\0\0\0\u0001\0\0\0\0\0\0\0\u0002\0\0\0f\0\0\0\u0002\0\0\0\u0001\0\0\0\u000CReply to All\u0008IPM.Note\u0007Message\u0002RE\u0005\0\0\0\0\0\0\0\0\u0001\0\0\0\0\0\0\0\u0002\0\0\0g\0\0\0\u0003\0\0\0\u0002\0\0\0\u0007Forward\u0008IPM.Note\u0007Message\u0002FW\u0005\0\0\0\0\0\0\0\0\u0001\0\0\0\0\0\0\0\u0002\0\0\0h\0\0\0\u0004\0\0\0\u0003\0\0\0\u000FReply to Folder\u0008IPM.Post\u0004Post\0\u0005\0\0\0\0\0\0\0\0\u0001\0\0\0\0\0\0\0\u0002\0\0\0l\0\0\0\u0008\0\0\0\u0004\0\0\0";
            string messageClass = "\u0008IPM.Note\0";
            string separator = "\0\0\0\0\0\0\0\0\0\u0001\0\0\0\u0002\0\0\0\u0002\0\0\0\u0001\0\0\0\u00FF\u00FF\u00FF\u00FF\u0004\0\0\0";
            string footer = "\0\0\0\0\0\0\0\0\0\u0001\0\0\0\u0002\0\0\0\u0002\0\0\0\u0002\0\0\0\u00FF\u00FF\u00FF\u00FF\u0004\u0001\u0005R\0e\0p\0l\0y\0\u0002R\0E\0\u000CR\0e\0p\0l\0y\0 \0t\0o\0 \0A\0l\0l\0\u0002R\0E\0\u0007F\0o\0r\0w\0a\0r\0d\0\u0002F\0W\0\u000FR\0e\0p\0l\0y\0 \0t\0o\0 \0F\0o\0l\0d\0e\0r\0\0";

            // The fixed strings go through the same Encoding.Default as the options, so the bytes
            // of every part depend on that encoding.
            byte[] headerBytes = Encoding.Default.GetBytes(header);
            byte[] messageClassBytes = Encoding.Default.GetBytes(messageClass);
            byte[] separatorBytes = Encoding.Default.GetBytes(separator);
            byte[] footerBytes = Encoding.Default.GetBytes(footer);

            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);

            writer.Write(headerBytes);

            for (int i = 0; i < options.Count; i++)
            {
                byte[] optionBytes = Encoding.Default.GetBytes(options[i]);

                // The length is the encoded byte count cast to a byte, so "Yes" writes 3 and only
                // counts up to 255 keep their value.
                writer.Write((byte)optionBytes.Length);
                writer.Write(optionBytes);
                writer.Write(messageClassBytes);
                writer.Write((byte)optionBytes.Length);
                writer.Write(optionBytes);

                // Separators go only between options, so three options produce two separators.
                if (i < options.Count - 1)
                {
                    writer.Write(separatorBytes);
                }
            }

            writer.Write(footerBytes);

            for (int i = 0; i < options.Count; i++)
            {
                byte[] optionBytes = Encoding.Default.GetBytes(options[i]);

                writer.Write((byte)optionBytes.Length);

                // Each encoded byte is followed by a zero, so "Yes" becomes 59 00 65 00 73 00
                // after its length byte 3.
                for (int j = 0; j < optionBytes.Length; j++)
                {
                    writer.Write(optionBytes[j]);
                    writer.Write((byte)0);
                }

                writer.Write((byte)optionBytes.Length);

                for (int j = 0; j < optionBytes.Length; j++)
                {
                    writer.Write(optionBytes[j]);
                    writer.Write((byte)0);
                }
            }

            // GetBuffer returns the stream's whole internal array, which can be longer than the
            // data written, so only stream.Length bytes are copied.
            byte[] buffer = new byte[stream.Length];
            Array.Copy(stream.GetBuffer(), 0, buffer, 0, buffer.Length);

            // The byte at offset 2 is overwritten after writing to hold the option count plus 4;
            // two options give 6.
            buffer[2] = (byte)(options.Count + 4);

            return Convert.ToBase64String(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// The 16-byte header holds four little-endian 32-bit words: compressed size, uncompressed
        /// size, magic and one word that is skipped. The magic selects a plain copy or the token
        /// decoder. Short, inconsistent or truncated input throws ArgumentException.
        /// </summary>
        internal static byte[] DecompressRtfBody(byte[] rtfCompressed)
        {
            // The decoder writes this fixed text at the start of its output so back references can
            // point into it from the first token; it is cut off before returning.
            string prebuffer = "{\\rtf1\\ansi\\mac\\deff0\\deftab720{\\fonttbl;}{\\f0\\fnil \\froman \\fswiss \\fmodern \\fscript \\fdecor MS Sans SerifSymbolArialTimes New RomanCourier{\\colortbl\\red0\\green0\\blue0\r\n\\par \\pard\\plain\\f0\\fs20\\b\\i\\u\\tab\\tx";
            byte[] prebufferBytes = Encoding.ASCII.GetBytes(prebuffer);

            byte[] output;
            int inputPosition = 0;
            int outputPosition = 0;

            // Sixteen bytes is the header size, so shorter input cannot hold the header.
            if (rtfCompressed == null || rtfCompressed.Length < 16)
            {
                throw new ArgumentException("Invalid PR_RTF_COMPRESSION header");
            }

            int compressedSize = (int)ReadUInt32(rtfCompressed, inputPosition);
            inputPosition += 4;
            int uncompressedSize = (int)ReadUInt32(rtfCompressed, inputPosition);
            inputPosition += 4;
            int magic = (int)ReadUInt32(rtfCompressed, inputPosition);
            inputPosition += 4;
            // The fourth word is read only to move past it; its value is never checked.
            ReadUInt32(rtfCompressed, inputPosition);
            inputPosition += 4;

            // The stored compressed size counts every byte after the size field, so a 100-byte
            // array must store 96.
            if (compressedSize != rtfCompressed.Length - 4)
            {
                throw new ArgumentException("Invalid PR_RTF_COMPRESSION size.");
            }

            // ReadUInt32 values above int.MaxValue turn negative when cast to int, and this check
            // rejects such sizes.
            if (uncompressedSize < 0)
            {
                throw new ArgumentException("Invalid PR_RTF_COMPRESSION size.");
            }

            if (magic == UncompressedRtfMagic)
            {
                // In the plain form the bytes after the header are the body; uncompressedSize must
                // fit in them, and any bytes beyond it are ignored.
                if (uncompressedSize > rtfCompressed.Length - inputPosition)
                {
                    throw new ArgumentException("Invalid PR_RTF_COMPRESSION size.");
                }

                output = new byte[uncompressedSize];
                Array.Copy(rtfCompressed, inputPosition, output, outputPosition, uncompressedSize);
            }
            else if (magic == CompressedRtfMagic)
            {
                // Each flag byte governs 8 tokens of at most 2 input bytes and 17 output bytes each.
                if ((long)uncompressedSize > (long)(rtfCompressed.Length - inputPosition) * 8)
                {
                    throw new ArgumentException("Invalid PR_RTF_COMPRESSION size.");
                }

                // The output holds the fixed prefix followed by room for the body, and back
                // reference positions count from the start of this array.
                output = new byte[prebufferBytes.Length + uncompressedSize];
                Array.Copy(prebufferBytes, 0, output, 0, prebufferBytes.Length);
                outputPosition = prebufferBytes.Length;

                int flagCount = 0;
                int flags = 0;

                while (outputPosition < output.Length)
                {
                    // flagCount is post-incremented, so a new flag byte is read before tokens 0,
                    // 8, 16 and so on. Between reads, flags shifts right, putting each token's bit
                    // in bit 0, lowest bit first.
                    if (flagCount++ % 8 == 0)
                    {
                        if (inputPosition >= rtfCompressed.Length)
                        {
                            throw new ArgumentException("Invalid PR_RTF_COMPRESSION data.");
                        }

                        flags = ReadUInt8(rtfCompressed, inputPosition++);
                    }
                    else
                    {
                        flags = flags >> 1;
                    }

                    // A set bit means a two-byte back reference, and a clear bit means one literal
                    // byte.
                    if ((flags & 1) == 1)
                    {
                        if (inputPosition + 2 > rtfCompressed.Length)
                        {
                            throw new ArgumentException("Invalid PR_RTF_COMPRESSION data.");
                        }

                        int offset = ReadUInt8(rtfCompressed, inputPosition++);
                        int length = ReadUInt8(rtfCompressed, inputPosition++);

                        // The first byte and the high nibble of the second form a 12-bit offset,
                        // and the low nibble plus 2 gives a length of 2 to 17. Bytes 0x12 0x34
                        // give offset 0x123 (291) and length 6.
                        offset = (offset << 4) | (length >> 4);
                        length = (length & 15) + 2;
                        // The offset is placed in the current 4096-byte-aligned block and moved
                        // back one block if it is not behind the write position. At outputPosition
                        // 5000, offset 291 gives 4387 and is kept; offset 1000 gives 5096 and
                        // becomes 1000.
                        offset = (outputPosition / 4096) * 4096 + offset;

                        if (offset >= outputPosition)
                        {
                            offset -= 4096;
                        }

                        // A negative offset can occur only in the first block, where there is no
                        // earlier block to step back into.
                        if (offset < 0)
                        {
                            throw new ArgumentException("Invalid PR_RTF_COMPRESSION data.");
                        }

                        int end = offset + length;

                        // The copy goes byte by byte so a reference overlapping the bytes being
                        // written repeats them; an offset one behind with length 5 writes the same
                        // byte five times. It also stops at the end of the output.
                        while (offset < end && outputPosition < output.Length)
                        {
                            output[outputPosition++] = output[offset++];
                        }
                    }
                    else
                    {
                        if (inputPosition >= rtfCompressed.Length)
                        {
                            throw new ArgumentException("Invalid PR_RTF_COMPRESSION data.");
                        }

                        output[outputPosition++] = rtfCompressed[inputPosition++];
                    }
                }

                // The prefix is dropped: the body is the uncompressedSize bytes that follow it.
                rtfCompressed = output;
                output = new byte[uncompressedSize];
                Array.Copy(rtfCompressed, prebufferBytes.Length, output, 0, uncompressedSize);
            }
            else
            {
                throw new ArgumentException("Wrong magic number.");
            }

            return output;
        }

        private static int ReadUInt8(byte[] buffer, int offset)
        {
            return buffer[offset] & 0xFF;
        }

        private static int ReadUInt16(int firstByte, int secondByte)
        {
            return ((firstByte & 0xFF) | ((secondByte & 0xFF) << 8)) & 0xFFFF;
        }

        /// <summary>
        /// Assembles four bytes little-endian, so 01 02 03 04 gives 0x04030201. The top byte's
        /// shift can make the int negative, and the long mask restores the unsigned value, so 00 00
        /// 00 80 gives 2147483648.
        /// </summary>
        private static long ReadUInt32(byte[] buffer, int offset)
        {
            return ((buffer[offset] & 0xFF) | ((buffer[offset + 1] & 0xFF) << 8) | ((buffer[offset + 2] & 0xFF) << 16) | ((buffer[offset + 3] & 0xFF) << 24)) & 0xFFFFFFFFL;
        }
    }
}
