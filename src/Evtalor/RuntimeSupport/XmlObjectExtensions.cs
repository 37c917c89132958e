/*
 * Builds XML under an existing node and reads child nodes back. Most AppendChild overloads turn
 * their value into text and pass it to the string overload, which adds nothing and returns null
 * when the text is blank, so callers must allow for a null element; AppendAttribute skips blank
 * values the same way. Serialise writes a whole document to text and can wrap it in Base64.
 */
namespace Evtalor.RuntimeSupport
{
  using System;
  using System.Text;
  using System.Xml;
  using Evtalor.Common;
  using Evtalor.Cryptography;
  using Evtalor.RuntimeSupport.Enumerations;

  public static class XmlObjectExtensions
  {
    /// <summary>
    /// Always appends. OwnerDocument is null when parentNode is itself an XmlDocument, so this
    /// overload needs a node that sits inside a document.
    /// </summary>
    public static XmlElement AppendChild(this XmlNode parentNode, string name)
    {
      XmlElement xmlElement = parentNode.OwnerDocument.CreateElement(name);
      parentNode.AppendChild(xmlElement);
      return xmlElement;
    }

    public static XmlElement AppendChild(this XmlElement parent, string name, string value)
    {
      XmlElement result = null;
      if (!string.IsNullOrWhiteSpace(value))
      {
        result = parent.AppendChild(name);
        result.InnerText = value;
      }
      return result;
    }

    public static XmlElement AppendChild(this XmlElement parent, string name, int value)
    {
      // XmlConvert gives culture-invariant digits such as -1234, which are never blank, so an
      // element is always added.
      return parent.AppendChild(name, XmlConvert.ToString(value));
    }

    public static XmlElement AppendChild(this XmlElement parent, string name, long value)
    {
      return parent.AppendChild(name, XmlConvert.ToString(value));
    }

    public static XmlElement AppendChild(this XmlElement parent, string name, DateTime value, DateTime defaultValue)
    {
      XmlElement result = null;
      // A value equal to defaultValue is treated as absent and writes nothing.
      if (value != defaultValue)
      {
        result = parent.AppendChild(name, value.Serialise());
      }
      return result;
    }

    public static XmlElement AppendChild(this XmlElement parent, string name, bool value, OnlyWriteBooleanWhen onlyWhen = OnlyWriteBooleanWhen.AnyValue)
    {
      if (onlyWhen.ShouldWrite(value))
      {
        return parent.AppendChild(name, value.Serialise());
      }
      return null;
    }

    public static XmlElement AppendChild(this XmlElement parent, string name, Enum value)
    {
      return parent.AppendChild(name, value.Serialise());
    }

    /// <summary>
    /// A null Version writes nothing; Version.ToString gives only the components that were set, so
    /// 1.2 stays 1.2.
    /// </summary>
    public static XmlElement AppendChild(this XmlElement parent, string name, Version value)
    {
      XmlElement result = null;
      if (value != null)
      {
        result = parent.AppendChild(name, value.ToString());
      }
      return result;
    }

    public static void AppendAttribute(this XmlElement element, string name, string value)
    {
      if (!string.IsNullOrWhiteSpace(value))
      {
        XmlAttribute xmlAttribute = element.OwnerDocument.CreateAttribute(name);
        xmlAttribute.Value = value;
        element.Attributes.Append(xmlAttribute);
      }
    }

    public static void AppendAttribute(this XmlElement element, string name, bool value)
    {
      element.AppendAttribute(name, value.Serialise());
    }

    public static void AppendAttribute(this XmlElement element, string name, Version value)
    {
      if (value != null)
      {
        element.AppendAttribute(name, value.ToString());
      }
    }

    /// <summary>
    /// Evaluates name as an XPath relative to parentNode, then alternateName if one is given. It
    /// throws ApplicationException carrying message when both miss, and returns only the first
    /// match.
    /// </summary>
    public static XmlNode GetChildNodeOrThrow(this XmlNode parentNode, string name, string alternateName = null, string message = "Input XML is not in the expected format")
    {
      Guard.NotNull(nameof(parentNode), parentNode);
      Guard.NotNullEmptyOrWhitespace(nameof(name), name);
      XmlNode xmlNode = parentNode.SelectSingleNode(name);
      if (xmlNode == null && !string.IsNullOrWhiteSpace(alternateName))
      {
        xmlNode = parentNode.SelectSingleNode(alternateName);
      }
      return xmlNode ?? throw new ApplicationException(message);
    }

    /// <summary>
    /// The writer receives the inverse of encodeToBase64 as its flag, and the same encoding is
    /// passed to the Base64 step.
    /// </summary>
    public static string Serialise(this XmlDocument document, bool encodeToBase64, Encoding encoding)
    {
      StringBuilder stringBuilder = new StringBuilder();
      using (XmlWriter w = XmlSerialisationUtilities.GetXmlWriter(stringBuilder, !encodeToBase64, encoding))
      {
        document.Save(w);
      }
      string text = stringBuilder.ToString();
      if (encodeToBase64)
      {
        return Base64Cryptography.EncodeToBase64(text, encoding);
      }
      return text;
    }
  }
}
