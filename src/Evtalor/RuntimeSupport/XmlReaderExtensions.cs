/*
 * Reads a Version from an attribute, using defaultValue when it is missing or blank; malformed
 * text makes the Version constructor throw.
 */
namespace Evtalor.RuntimeSupport
{
  using System;
  using System.Xml;

  public static class XmlReaderExtensions
  {
    public static Version GetVersionAttribute(this XmlReader reader, string name, string defaultValue = "1.0")
    {
      string text = reader.GetAttribute(name);
      if (string.IsNullOrWhiteSpace(text))
      {
        text = defaultValue;
      }
      return new Version(text);
    }
  }
}
