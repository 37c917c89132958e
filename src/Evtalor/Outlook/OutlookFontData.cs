/*
 * Holds one font description (name, point size, weight, style flags, character set, pitch, family
 * and colour) and converts it between the object and three forms: a 60-byte binary record, a GDI+
 * Font, and a ten-field semicolon-separated string. The internal byte constructor and ToByteArray
 * use the same byte offsets, and UnpackFromString and ToPackedString use the same field order, so
 * each pair round-trips. The static factories build instances from a Font or from a name, size and
 * style. Every construction path starts from the private constructor's defaults, so any field a
 * path does not set keeps those values.
 */
using System;
using System.Drawing;
using System.Text;
using System.Linq;
using System.Collections.Generic;
using Evtalor.Common;
using Evtalor.Outlook.Enumerations;
using Evtalor.RuntimeSupport;

namespace Evtalor.Outlook
{
    public class OutlookFontData
    {
        #region Constructors 

        /// <summary>
        /// Baseline values for a 10-point, regular, black font. The public and byte constructors
        /// chain here, and the static factories' object initializers run after it, so any field
        /// those paths leave alone keeps the value given here.
        /// </summary>
        private OutlookFontData()
        {
            this.Name = "Arial";
            this.Size = 10.0F;
            this.Weight = OutlookFontWeight.FW_NORMAL;
            this.IsItalic = false;
            this.IsUnderline = false;
            this.IsStrikeout = false;
            this.CharacterSet = OutlookFontCharacterSet.DEFAULT_CHARSET;
            this.Pitch = OutlookFontPitch.VARIABLE_PITCH;
            this.Family = OutlookFontFamily.FF_SWISS;
            this.Colour = System.Drawing.Color.Black;
        }

        internal OutlookFontData(byte[] data)
            : this()
        {
            // The record must be exactly 60 bytes. The fixed offsets below reach index 59, so a
            // shorter array would read out of range; a longer one is also rejected rather than
            // partly read.
            if ((data == null) || (data.Length != 60))
            {
                throw new ArgumentException("'data' is either null or not the expected length", "data");
            }

            // Bytes 26 to 59 hold the face name as ASCII. Trailing null padding is removed, so a
            // five-letter name does not carry 29 null characters.
            byte[] nameBytes = new byte[34];
            Array.ConstrainedCopy(data, 26, nameBytes, 0, nameBytes.Length);
            string fontName = System.Text.Encoding.ASCII.GetString(nameBytes);
            this.Name = fontName.TrimNulls();

            // The size is stored in twentieths of a point as a low byte (12) and a high byte (13).
            // For example, 24 and 1 give (24 + 256) / 20 = 14 points.
            float baseSize = Convert.ToSingle(data[12]);
            float offsetSize = Convert.ToSingle(data[13]*256);
            this.Size = (baseSize + offsetSize)/Convert.ToSingle(20);

            // Byte 8 holds style bits: 1 bold, 2 italic, 4 underline and 8 strikeout. Bold only
            // chooses between FW_BOLD and FW_NORMAL, so any other weight is lost in this form.
            byte style = data[8];
            this.Weight = ((style & 1) == 1) ? OutlookFontWeight.FW_BOLD : OutlookFontWeight.FW_NORMAL;
            this.IsItalic = ((style & 2) == 2);
            this.IsUnderline = ((style & 4) == 4);
            this.IsStrikeout = ((style & 8) == 8);

            // The cast does not check the range, so a byte with no matching enum member is kept as
            // its raw number.
            this.CharacterSet = (OutlookFontCharacterSet) data[24];

            // Byte 25 packs pitch into its low two bits and family into the upper six, the same
            // way ToByteArray writes them. For example, 34 splits into pitch 2 and family 32.
            byte pitchAndF = data[25];
            this.Pitch = (OutlookFontPitch) (pitchAndF & 3);
            this.Family = (OutlookFontFamily) (pitchAndF & 252);

            // Bytes 20, 21 and 22 are red, green and blue. The three-argument FromArgb makes the
            // colour fully opaque.
            int r = Convert.ToInt32(data[20]);
            int g = Convert.ToInt32(data[21]);
            int b = Convert.ToInt32(data[22]);
            this.Colour = System.Drawing.Color.FromArgb(r, g, b);
        }

        /// <summary>
        /// Weight, styles and character set stay at their defaults. isFixedPitch chooses between
        /// FIXED_PITCH and VARIABLE_PITCH, so this path never gives DEFAULT_PITCH.
        /// </summary>
        public OutlookFontData(string name, float size, Color colour, OutlookFontFamily family, bool isFixedPitch)
            : this()
        {
            this.Name = name;
            this.Size = size;
            this.Colour = colour;
            this.Family = family;
            this.Pitch = isFixedPitch ? OutlookFontPitch.FIXED_PITCH : OutlookFontPitch.VARIABLE_PITCH;
        }

        #endregion Constructors

        public string Name { get; set; }

        public float Size { get; set; }

        public OutlookFontWeight Weight { get; set; }

        /// <summary>
        /// Derived from Weight rather than stored. It is true for any weight numerically above
        /// FW_NORMAL, so FW_BOLD and heavier count as bold and lighter weights do not. Setting
        /// Weight is the only way to change it.
        /// </summary>
        public bool IsBold
        {
            get
            {
                var weight = Convert.ToUInt16(this.Weight);
                var normalWeight = Convert.ToUInt16(OutlookFontWeight.FW_NORMAL);
                return weight > normalWeight;
            }
        }

        public bool IsItalic { get; set; }

        public bool IsUnderline { get; set; }

        public bool IsStrikeout { get; set; }

        public OutlookFontCharacterSet CharacterSet { get; set; }

        public OutlookFontPitch Pitch { get; set; }

        public OutlookFontFamily Family { get; set; }

        public Color Colour { get; set; }

        #region Utility Methods
        /// <summary>
        /// Builds the 60-byte record that the internal constructor reads back; byte 0 holds the
        /// record length. The internal constructor does not read the fixed header bytes, or the
        /// four bytes written only when forOutlook2003AndAbove is true, so a round trip ignores
        /// them.
        /// </summary>
        internal byte[] ToByteArray(bool forOutlook2003AndAbove)
        {
            byte[] retVal = new byte[60];
            retVal[0] = Convert.ToByte(retVal.Length);
            retVal[4] = 15;
            retVal[7] = 232;
            retVal[11] = 0;

            // Bit 1 comes from IsBold, so any weight above normal sets it, and that weight reads
            // back as FW_BOLD.
            byte style = 0;
            if (this.IsBold)
            {
                style |= 1;
            }
            if (this.IsItalic)
            {
                style |= 2;
            }
            if (this.IsUnderline)
            {
                style |= 4;
            }
            if (this.IsStrikeout)
            {
                style |= 8;
            }
            retVal[8] = style;

            // Converts points to twentieths and splits the result into a low and a high byte. For
            // example, 10.5 points gives 210, written as 210 and 0; 14 points gives 280, written
            // as 24 and 1. A negative size, or one of 3276.8 points or more, gives a byte outside
            // 0 to 255, and Convert.ToByte throws OverflowException.
            int netSize = Convert.ToInt32(this.Size*20);
            byte baseSize = Convert.ToByte(netSize%256);
            byte offsetSize = Convert.ToByte((netSize - baseSize)/256);

            retVal[12] = baseSize;
            retVal[13] = offsetSize;

            if (forOutlook2003AndAbove)
            {
                retVal[16] = 79;
                retVal[17] = 84;
                retVal[18] = 114;
                retVal[19] = 116;
            }

            retVal[24] = Convert.ToByte(this.CharacterSet);
            // Pitch and family are ORed into one byte. This relies on pitch fitting the low two
            // bits and family the upper six, which is how the constructor splits them.
            byte pitchAndF = Convert.ToByte(Convert.ToByte(this.Pitch) | Convert.ToByte(this.Family));
            retVal[25] = pitchAndF;

            retVal[20] = this.Colour.R;
            retVal[21] = this.Colour.G;
            retVal[22] = this.Colour.B;

            // The name is encoded as ASCII, so non-ASCII characters become '?', and only the first
            // 34 bytes fit. A name of exactly 34 bytes leaves no null terminator inside the
            // record.
            byte[] nameBytes = System.Text.Encoding.ASCII.GetBytes(this.Name);
            int numNameBytes = Math.Min(nameBytes.Length, 34);
            Array.ConstrainedCopy(nameBytes, 0, retVal, 26, numNameBytes);
            return retVal;
        }

        /// <summary>
        /// Creates a new GDI+ Font, sized in points, with the stored character set; the caller owns
        /// it and must dispose it. Any weight above normal maps to Bold, and other weights have no
        /// GDI+ equivalent here.
        /// </summary>
        public Font ToFont()
        {
            FontStyle style = FontStyle.Regular;
            if (this.IsBold)
            {
                style |= FontStyle.Bold;
            }
            if (this.IsItalic)
            {
                style |= FontStyle.Italic;
            }
            if (this.IsStrikeout)
            {
                style |= FontStyle.Strikeout;
            }
            if (this.IsUnderline)
            {
                style |= FontStyle.Underline;
            }

            Byte charSet = Convert.ToByte(this.CharacterSet);
            var retVal = new Font(this.Name, this.Size, style, GraphicsUnit.Point, charSet);
            return retVal;
        }

        /// <summary>
        /// Validates the arguments, then tries to resolve the family through GDI+ so that
        /// FromFontAndColour can fill in the Font's name, point size and character set. If building
        /// the FontFamily or Font throws, for example because no installed family has that name,
        /// the catch keeps the caller's values unchanged. In that case family is don't-care, and
        /// pitch and character set are the defaults.
        /// </summary>
        public static OutlookFontData FromSpecification(string name, float size, FontStyle style, Color colour)
        {
            Guard.NotNullEmptyOrWhitespace("name", name);
            Guard.GreaterThan("size", size, 0.0F);
            Guard.NotNull("colour", colour);
            try
            {
                // Both GDI+ objects are disposed when the block ends. FromFontAndColour copies the
                // values it needs, so the result keeps no reference to them.
                using (var fontFamily = new FontFamily(name))
                using (var font = new Font(fontFamily, size, style))
                {
                    var retVal = OutlookFontData.FromFontAndColour(font, colour);
                    return retVal;
                }
            }
            catch
            {
                var retVal = new OutlookFontData
                             {
                                 Name = name,
                                 Size = size,
                                 Weight = (style.HasFlag(FontStyle.Bold)) ? OutlookFontWeight.FW_BOLD : OutlookFontWeight.FW_NORMAL,
                                 IsItalic = style.HasFlag(FontStyle.Italic),
                                 IsStrikeout = style.HasFlag(FontStyle.Strikeout),
                                 IsUnderline = style.HasFlag(FontStyle.Underline),
                                 Family = OutlookFontFamily.FF_DONTCARE,
                                 Pitch = OutlookFontPitch.DEFAULT_PITCH,
                                 CharacterSet = OutlookFontCharacterSet.DEFAULT_CHARSET,
                                 Colour = colour
                             };
                return retVal;
            }
        }

        /// <summary>
        /// Copies style and size from an existing Font. SizeInPoints converts a font created in
        /// pixels or other units to points. Family and pitch are not read from the Font, so they
        /// are set to don't-care and default.
        /// </summary>
        public static OutlookFontData FromFontAndColour(Font font, Color colour)
        {
            Guard.NotNull("font", font);
            Guard.NotNull("colour", colour);
            var retVal = new OutlookFontData
                         {
                             Name = font.Name,
                             Size = font.SizeInPoints,
                             Weight = (font.Bold) ? OutlookFontWeight.FW_BOLD : OutlookFontWeight.FW_NORMAL,
                             IsItalic = font.Italic,
                             IsStrikeout = font.Strikeout,
                             IsUnderline = font.Underline,
                             Family = OutlookFontFamily.FF_DONTCARE,
                             Pitch = OutlookFontPitch.DEFAULT_PITCH,
                             CharacterSet = (OutlookFontCharacterSet) font.GdiCharSet,
                             Colour = colour
                         };
            return retVal;
        }

        /// <summary>
        /// Rebuilds an instance from ToPackedString's format. Unless there are exactly ten fields,
        /// null is returned. Size is parsed with the invariant culture to match how it is written.
        /// The colour field is hexadecimal: for example, 0000FF parses to 255, which FromWin32
        /// reads as pure red because Win32 keeps red in the low byte. A field that fails to parse
        /// makes Convert throw rather than return null.
        /// </summary>
        public static OutlookFontData UnpackFromString(string data)
        {
            OutlookFontData retVal = null;
            string[] pieces = data.SplitIfNotNullOrWhiteSpace(StringSplitConstants.SemiColon);
            if ((pieces.IsNullOrEmpty() == false) && (pieces.Length == 10))
            {
                retVal = new OutlookFontData
                         {
                             Name = pieces[0],
                             Size = Convert.ToSingle(pieces[1], System.Globalization.CultureInfo.InvariantCulture),
                             Weight = (OutlookFontWeight) Convert.ToUInt16(pieces[2]),
                             IsItalic = Utilities.ConvertArgToBoolean(pieces[3], false),
                             IsUnderline = Utilities.ConvertArgToBoolean(pieces[4], false),
                             IsStrikeout = Utilities.ConvertArgToBoolean(pieces[5], false),
                             CharacterSet = (OutlookFontCharacterSet) Convert.ToByte(pieces[6]),
                             Pitch = (OutlookFontPitch) Convert.ToByte(pieces[7]),
                             Family = (OutlookFontFamily) Convert.ToByte(pieces[8]),
                         };
                Int32 colourWin32 = Convert.ToInt32(pieces[9], 16);
                retVal.Colour = ColorTranslator.FromWin32(colourWin32);
            }
            return retVal;
        }

        /// <summary>
        /// Writes the ten fields in the order UnpackFromString reads them. Returns null for a blank
        /// name or a size of zero or less.
        /// </summary>
        public string ToPackedString()
        {
            if ((this.Name.IsNullOrWhiteSpace() == false) && (this.Size > 0))
            {
                var retVal = new StringBuilder();
                OutlookFontData.AddToPackedString(retVal, this.Name);
                OutlookFontData.AddToPackedString(retVal, this.Size);
                OutlookFontData.AddToPackedString(retVal, Convert.ToInt32(this.Weight));
                OutlookFontData.AddToPackedString(retVal, this.IsItalic);
                OutlookFontData.AddToPackedString(retVal, this.IsUnderline);
                OutlookFontData.AddToPackedString(retVal, this.IsStrikeout);
                OutlookFontData.AddToPackedString(retVal, Convert.ToInt32(this.CharacterSet));
                OutlookFontData.AddToPackedString(retVal, Convert.ToInt32(this.Pitch));
                OutlookFontData.AddToPackedString(retVal, Convert.ToInt32(this.Family));
                OutlookFontData.AddToPackedString(retVal, this.Colour);
                return retVal.ToString();
            }
            return null;
        }

        /// <summary>
        /// Each typed overload formats its value and ends here, so every field uses the same
        /// separator: the first character of the semicolon constant that UnpackFromString splits
        /// on.
        /// </summary>
        private static void AddToPackedString(StringBuilder sb, string value)
        {
            var sc = StringSplitConstants.SemiColon.First();
            sb.AppendIfNotEmpty(sc).Append(value);
        }

        private static void AddToPackedString(StringBuilder sb, Int32 value)
        {
            string s = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
            OutlookFontData.AddToPackedString(sb, s);
        }

        private static void AddToPackedString(StringBuilder sb, float value)
        {
            string s = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
            OutlookFontData.AddToPackedString(sb, s);
        }

        /// <summary>
        /// Booleans are packed as 1 and 0.
        /// </summary>
        private static void AddToPackedString(StringBuilder sb, bool value)
        {
            string s = (value) ? "1" : "0";
            OutlookFontData.AddToPackedString(sb, s);
        }

        /// <summary>
        /// ToWin32 puts red in the low byte, and X6 pads to six hex digits, so pure blue packs as
        /// FF0000 and pure red as 0000FF. Alpha is not kept.
        /// </summary>
        private static void AddToPackedString(StringBuilder sb, Color value)
        {
            Int32 win32color = ColorTranslator.ToWin32(value);
            string sColour = win32color.ToString("X6");
            OutlookFontData.AddToPackedString(sb, sColour);
        }
        #endregion Utility Methods

    }
}
