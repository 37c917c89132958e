/*
 * Helpers for building and reading `XmlDocument` trees. Each typed `AppendChild` overload
 * serialises its value and funnels into the string overload, which skips null or blank values and
 * then returns null, so callers must expect null. `AppendAttribute` follows the same skip rule.
 * `GetChildNodeOrThrow` finds a required child by XPath with an optional fallback name.
 * `Serialise` writes a whole document to a string.
 */
using Evtalor.Common;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.Enumerations;
using System.Text;

namespace System.Xml;

public static class XmlObjectExtensions
{
    public static XmlElement AppendChild(this XmlNode parentNode, string name)
    {
        // Relies on `OwnerDocument`, which is null for an `XmlDocument` itself, so the parent must
        // be a node inside a document.
        XmlElement child = parentNode.OwnerDocument.CreateElement(name);
        parentNode.AppendChild(child);
        return child;
    }

    public static XmlElement AppendChild(this XmlElement parent, string name, string value)
    {
        XmlElement child = null;

        // Null, empty or whitespace values create no element and return null.
        if (!value.IsNullOrWhiteSpace())
        {
            child = parent.AppendChild(name);
            child.InnerText = value;
        }

        return child;
    }

    public static XmlElement AppendChild(this XmlElement parent, string name, int value)
    {
        // `XmlConvert` formats without culture-specific separators, so -1234 becomes "-1234".
        string serialised = XmlConvert.ToString(value);
        return parent.AppendChild(name, serialised);
    }

    public static XmlElement AppendChild(this XmlElement parent, string name, long value)
    {
        string serialised = XmlConvert.ToString(value);
        return parent.AppendChild(name, serialised);
    }

    public static XmlElement AppendChild(
        this XmlElement parent,
        string name,
        bool value,
        OnlyWriteBooleanWhen onlyWhen = OnlyWriteBooleanWhen.AnyValue)
    {
        // `ShouldWrite` decides from the flag whether this value is written. When it is skipped,
        // null is returned just as for a blank string.
        if (onlyWhen.ShouldWrite(value))
        {
            string serialised = value.Serialise();
            return parent.AppendChild(name, serialised);
        }

        return null;
    }

    public static XmlElement AppendChild(this XmlElement parent, string name, Enum value)
    {
        string serialised = value.Serialise();
        return parent.AppendChild(name, serialised);
    }

    public static XmlElement AppendChild(this XmlElement parent, string name, Version value)
    {
        XmlElement result = null;

        // A null `Version` adds nothing and returns null.
        if (value != default(Version))
        {
            string serialised = value.ToString();
            result = parent.AppendChild(name, serialised);
        }

        return result;
    }

    public static void AppendAttribute(this XmlElement element, string name, string value)
    {
        // Blank values add no attribute at all, rather than an empty one.
        if (!value.IsNullOrWhiteSpace())
        {
            XmlAttribute attribute = element.OwnerDocument.CreateAttribute(name);
            attribute.Value = value;
            element.Attributes.Append(attribute);
        }
    }

    public static void AppendAttribute(this XmlElement element, string name, bool value)
    {
        string serialised = value.Serialise();
        element.AppendAttribute(name, serialised);
    }

    public static void AppendAttribute(this XmlElement element, string name, Version value)
    {
        if (value != default(Version))
        {
            string serialised = value.ToString();
            element.AppendAttribute(name, serialised);
        }
    }

    public static XmlNode GetChildNodeOrThrow(
        this XmlNode parentNode,
        string name,
        string alternateName = null,
        string message = "Input XML is not in the expected format")
    {
        Guard.NotNull(nameof(parentNode), parentNode);
        Guard.NotNullEmptyOrWhitespace(nameof(name), name);

        // `name` is evaluated as an XPath expression relative to `parentNode`, and the first match
        // wins.
        XmlNode node = parentNode.SelectSingleNode(name);

        // The alternate name is tried only when the primary lookup finds nothing.
        if (node == null && !alternateName.IsNullOrWhiteSpace())
        {
            node = parentNode.SelectSingleNode(alternateName);
        }

        if (node == null)
        {
            throw new ApplicationException(message);
        }

        return node;
    }

    /// <summary>
    /// Serialises the value into a string.
    /// </summary>
    /// <param name="document">The value to serialise.</param>
    /// <param name="indent">A boolean value indicating whether the resulting string should be indented.</param>
    /// <param name="encoding">The encoding to use.</param>
    /// <returns>
    /// The serialised <paramref name="document"/> value.
    /// </returns>
    public static string Serialise(this XmlDocument document, bool indent, Encoding encoding)
    {
        StringBuilder sb = new StringBuilder();

        // The writer is disposed before `sb` is read, so all output has been flushed into it.
        using (XmlWriter writer = XmlSerialisationUtilities.GetXmlWriter(sb, indent, encoding))
        {
            document.Save(writer);
        }

        return sb.ToString();
    }
}
