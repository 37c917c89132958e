// Stand-in for the Independentsoft.Email.Mime library (MIME object model; proprietary, not
// available). Part 006 keeps orphan fragments of it (ContentDisposition, the body part and
// parameter collections); only the members those fragments use are here.
using System;

namespace Independentsoft.Email.Mime
{
    /// <summary>The disposition types of RFC 2183.</summary>
    public enum ContentDispositionType
    {
        Inline = 0,
        Attachment = 1
    }

    /// <summary>A file attached to a MIME message.</summary>
    public class Attachment
    {
    }

    /// <summary>One part of a MIME message; here, the part that carries an attachment.</summary>
    public class BodyPart
    {
        public BodyPart(Attachment attachment)
        {
            Attachment = attachment;
        }

        public Attachment Attachment { get; private set; }
    }

    /// <summary>A header parameter such as filename="a.txt".</summary>
    public class Parameter
    {
        public Parameter(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }
        public string Value { get; set; }
    }

    internal static class EnumUtil
    {
        /// <summary>RFC 2183: the type is case-insensitive; anything but "attachment" is shown inline.</summary>
        internal static ContentDispositionType ParseContentDispositionType(string value)
        {
            return string.Equals(value == null ? null : value.Trim(), "attachment", StringComparison.OrdinalIgnoreCase) ? ContentDispositionType.Attachment : ContentDispositionType.Inline;
        }

        internal static string ParseContentDispositionType(ContentDispositionType type)
        {
            return type == ContentDispositionType.Attachment ? "attachment" : "inline";
        }
    }
}
