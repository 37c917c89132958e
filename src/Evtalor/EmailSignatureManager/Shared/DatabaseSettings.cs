/*
 * Holds the Store database connection details and moves them between three forms: values under a
 * service registry key, an XML settings element, and a DataSource model. The constructors and
 * DeserialiseCore start from Reset's empty state, while LoadFromRegistry keeps the current Type
 * unless it finds a usable value. Serialise writes the element and DeserialiseCore reads it back,
 * and SerialiseExtended and DeserialiseExtended let subclasses carry extra elements through the
 * same pass. A Protected attribute on the password tells the reader whether to decrypt it.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using Evtalor.Cryptography;
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using Evtalor.EmailSignatureManager.Shared.Models;
using Evtalor.RuntimeSupport;

namespace Evtalor.EmailSignatureManager.Shared
{
	/// <summary>
	/// The details needed to connect to the Store database: kept in the settings XML file, the legacy service
	/// registry key, or sent to the tools in a GetConfigurationResponse.
	/// </summary>
	public class DatabaseSettings
	{
		public const string SERVICE_REGISTRY_PATH = @"SOFTWARE\Evtalor\Email Signature Manager Service";

		/// <summary>
		/// These names are the keys of existing registry values and settings files, so renaming one
		/// stops stored data loading.
		/// </summary>
		private static class Constants
		{
			internal const string VALUE_NAME_DATABASE = "Settings Database";
			internal const string VALUE_NAME_NAME = "Settings Database Name";
			internal const string VALUE_NAME_SERVER = "Settings Database Server";
			internal const string VALUE_NAME_TYPE = "Settings Database Type";
			internal const string VALUE_NAME_USER = "Settings Database User";
			internal const string VALUE_NAME_PASSWORD = "Settings Database Password";

			internal const string XML_ELEMENT_NAME_ROOT = "DatabaseSettings";
			internal const string XML_ELEMENT_NAME_TYPE = "Type";
			internal const string XML_ELEMENT_NAME_DATABASE_NAME = "DatabaseName";
			internal const string XML_ELEMENT_NAME_SERVER_NAME = "ServerName";
			internal const string XML_ELEMENT_NAME_USER_NAME = "UserName";
			internal const string XML_ELEMENT_NAME_PASSWORD = "Password";
			internal const string XML_ATTRIBUTE_NAME_PROTECTED = "Protected";
			internal const string XML_ELEMENT_NAME_RELEASE_POOL = "ReleaseConnectionPoolOnDisconnect";
			internal const string XML_ELEMENT_NAME_GARBAGE_COLLECT = "GarbageCollectOnDisconnect";
		}

		public DatabaseSettings()
		{
			Reset();
		}

		public DatabaseSettings(DataSource source)
			: this()
		{
			// The chained constructor has already run Reset, so the two disconnect flags, which
			// DataSource doesn't supply, stay null.
			if (source == null) throw new ArgumentNullException(nameof(source));
			Type = source.Type;
			DatabaseName = source.DatabaseName;
			ServerName = source.ServerName;
			UserName = source.Login;
			Password = source.Password;
		}

		public ConnectionType Type { get; set; }
		public string DatabaseName { get; set; }
		public string ServerName { get; set; }
		public string UserName { get; set; }
		public string Password { get; set; }
		public bool? ReleaseConnectionPoolOnDisconnect { get; set; }
		public bool? GarbageCollectOnDisconnect { get; set; }

		/// <summary>True when no database is named (nothing to connect to).</summary>
		public bool IsEmpty()
		{
			// For example, SqlServer with ServerName set and DatabaseName blank is not empty, but
			// Type Unknown is always empty whatever names it holds.
			return Type == ConnectionType.Unknown || (string.IsNullOrWhiteSpace(DatabaseName) && string.IsNullOrWhiteSpace(ServerName));
		}

		public virtual void Reset()
		{
			// Null marks an unset value, so a reset object serialises to just the Type element.
			Type = ConnectionType.Unknown;
			DatabaseName = null;
			ServerName = null;
			UserName = null;
			Password = null;
			ReleaseConnectionPoolOnDisconnect = null;
			GarbageCollectOnDisconnect = null;
		}

		#region Registry (legacy service key)

		public virtual void LoadFromRegistry(RegistryKeyEx key)
		{
			// A null key leaves the object unchanged.
			if (key == null) return;

			// The type is kept as a number by the old installers; a name is accepted too.
			object type = key.GetValue(Constants.VALUE_NAME_TYPE);
			// A stored number is cast without checking it against the defined members, while a
			// string such as "jet" or a numeric string parses case-insensitively in the next
			// branch.
			if (type is int number)
			{
				Type = (ConnectionType)number;
			}
			else if (type != null && Enum.TryParse(type.ToString(), true, out ConnectionType parsed))
			{
				Type = parsed;
			}
			else if (key.GetValue(Constants.VALUE_NAME_DATABASE) != null)
			{
				Type = ConnectionType.Jet;
			}

			// The newer Settings Database Name value wins, and the older value is only a fallback.
			DatabaseName = key.GetValue<string>(Constants.VALUE_NAME_NAME, null) ?? key.GetValue<string>(Constants.VALUE_NAME_DATABASE, null);
			ServerName = key.GetValue<string>(Constants.VALUE_NAME_SERVER, null);
			UserName = key.GetValue<string>(Constants.VALUE_NAME_USER, null);
			Password = key.GetValue<string>(Constants.VALUE_NAME_PASSWORD, null);
		}

		public virtual void SaveToRegistry(RegistryKeyEx key)
		{
			if (key == null) return;
			// Type goes out as an int, which the first branch of LoadFromRegistry reads back.
			key.SetValue(Constants.VALUE_NAME_TYPE, (int)Type);
			// Nulls become empty strings, so after a save and reload these hold "" where they held
			// null. The older Settings Database value is not written here.
			key.SetValue(Constants.VALUE_NAME_NAME, DatabaseName ?? string.Empty);
			key.SetValue(Constants.VALUE_NAME_SERVER, ServerName ?? string.Empty);
			key.SetValue(Constants.VALUE_NAME_USER, UserName ?? string.Empty);
			key.SetValue(Constants.VALUE_NAME_PASSWORD, Password ?? string.Empty);
		}

		public static void DeleteFromRegistry(RegistryKeyEx key)
		{
			if (key == null) return;
			// The list includes the older Settings Database value, which SaveToRegistry never
			// writes, so both naming forms are cleared.
			foreach (string name in new[] { Constants.VALUE_NAME_DATABASE, Constants.VALUE_NAME_NAME, Constants.VALUE_NAME_SERVER,
				Constants.VALUE_NAME_TYPE, Constants.VALUE_NAME_USER, Constants.VALUE_NAME_PASSWORD })
			{
				// Only values that are present are deleted.
				if (key.GetValue(name) != null)
				{
					key.DeleteValue(name);
				}
			}
		}

		#endregion

		#region XML

		public string Serialise()
		{
			var builder = new StringBuilder();
			// The declaration is omitted and asDocument is false, so the text is a bare element
			// and any password in it is plain, marked Protected false.
			using (var writer = XmlWriter.Create(builder, new XmlWriterSettings { OmitXmlDeclaration = true }))
			{
				Serialise(writer, false);
			}
			return builder.ToString();
		}

		/// <summary>Writes the settings element; as a whole document when <paramref name="asDocument"/> is set.</summary>
		public void Serialise(XmlWriter writer, bool asDocument)
		{
			if (asDocument) writer.WriteStartDocument();
			writer.WriteStartElement(Constants.XML_ELEMENT_NAME_ROOT);
			// Type is always written, even when Unknown, so every element this writes carries it.
			writer.WriteElementString(Constants.XML_ELEMENT_NAME_TYPE, Type.ToString());
			// WriteIfSet skips null but writes an empty string as an empty element, which reads
			// back as "", so the two cases stay distinct after a round trip.
			WriteIfSet(writer, Constants.XML_ELEMENT_NAME_DATABASE_NAME, DatabaseName);
			WriteIfSet(writer, Constants.XML_ELEMENT_NAME_SERVER_NAME, ServerName);
			WriteIfSet(writer, Constants.XML_ELEMENT_NAME_USER_NAME, UserName);
			// Empty and null passwords are both omitted and read back as null.
			if (!string.IsNullOrEmpty(Password))
			{
				// The password is kept protected in the settings file (the document form) when the entropy for
				// protection is available; the element form travels to other machines, which could not read it.
				bool protect = asDocument && EntropyBytes.GetEntropyBytes?.Invoke() != null;
				writer.WriteStartElement(Constants.XML_ELEMENT_NAME_PASSWORD);
				writer.WriteAttributeString(Constants.XML_ATTRIBUTE_NAME_PROTECTED, protect ? "true" : "false");
				writer.WriteString(protect ? CryptographicUtilities.Protect(Password, PassPhrases.ProtectedString) : Password);
				writer.WriteEndElement();
			}
			// XmlConvert writes lowercase true or false, and unset flags are left out and read
			// back as null.
			if (ReleaseConnectionPoolOnDisconnect.HasValue) writer.WriteElementString(Constants.XML_ELEMENT_NAME_RELEASE_POOL, XmlConvert.ToString(ReleaseConnectionPoolOnDisconnect.Value));
			if (GarbageCollectOnDisconnect.HasValue) writer.WriteElementString(Constants.XML_ELEMENT_NAME_GARBAGE_COLLECT, XmlConvert.ToString(GarbageCollectOnDisconnect.Value));
			// Subclass elements go after the base ones and before the closing tag, inside the same
			// root.
			SerialiseExtended(writer);
			writer.WriteEndElement();
			if (asDocument) writer.WriteEndDocument();
		}

		private static void WriteIfSet(XmlWriter writer, string name, string value)
		{
			if (value != null) writer.WriteElementString(name, value);
		}

		/// <summary>Lets subclasses add their own elements inside the settings element.</summary>
		protected virtual void SerialiseExtended(XmlWriter writer)
		{
		}

		/// <summary>Reads one element the base does not know; subclasses read back what they write.</summary>
		protected virtual void DeserialiseExtended(string elementName, string value)
		{
		}

		public static DatabaseSettings Deserialise(string xml)
		{
			// This always builds a base DatabaseSettings, so a subclass's DeserialiseExtended
			// override is not reached through here and unknown elements are dropped.
			var settings = new DatabaseSettings();
			// Whitespace and comments are skipped so that MoveToContent and the element loop see
			// only elements.
			using (var reader = XmlReader.Create(new StringReader(xml), new XmlReaderSettings { IgnoreWhitespace = true, IgnoreComments = true }))
			{
				settings.DeserialiseCore(reader);
			}
			return settings;
		}

		/// <summary>Reads the settings element at (or after) the reader's position and leaves the reader after it.</summary>
		protected internal void DeserialiseCore(XmlReader reader)
		{
			// Resetting first means any element missing from the XML leaves its property null or
			// Unknown rather than an earlier value.
			Reset();
			reader.MoveToContent();
			if (reader.NodeType != XmlNodeType.Element || reader.LocalName != Constants.XML_ELEMENT_NAME_ROOT)
			{
				throw new XmlException($"Expected element '{Constants.XML_ELEMENT_NAME_ROOT}' but found '{reader.LocalName}'");
			}
			// An empty root such as <DatabaseSettings/> has no end tag for ReadEndElement, so it
			// is stepped over here and the reset values stand.
			if (reader.IsEmptyElement)
			{
				reader.Read();
				return;
			}

			reader.ReadStartElement();
			reader.MoveToContent();
			// The loop stops at the first node that is not an element, which for well-formed input
			// is the root's end tag.
			while (reader.NodeType == XmlNodeType.Element)
			{
				string name = reader.LocalName;
				// The attribute must be read now, because ReadElementContentAsString moves the
				// reader past the element and its attributes. Only the exact text "true" counts as
				// protected.
				bool isProtected = name == Constants.XML_ELEMENT_NAME_PASSWORD && reader.GetAttribute(Constants.XML_ATTRIBUTE_NAME_PROTECTED) == "true";
				// This leaves the reader after the element's end tag, and throws if the element
				// has child elements.
				string value = reader.ReadElementContentAsString();
				switch (name)
				{
					// Parsing ignores case but throws on text that is not a member, which aborts
					// the whole read.
					case Constants.XML_ELEMENT_NAME_TYPE: Type = (ConnectionType)Enum.Parse(typeof(ConnectionType), value, true); break;
					case Constants.XML_ELEMENT_NAME_DATABASE_NAME: DatabaseName = value; break;
					case Constants.XML_ELEMENT_NAME_SERVER_NAME: ServerName = value; break;
					case Constants.XML_ELEMENT_NAME_USER_NAME: UserName = value; break;
					case Constants.XML_ELEMENT_NAME_PASSWORD: Password = isProtected ? CryptographicUtilities.UnprotectToString(value, PassPhrases.ProtectedString) : value; break;
					// XmlConvert accepts true, false, 1 or 0, and other text throws.
					case Constants.XML_ELEMENT_NAME_RELEASE_POOL: ReleaseConnectionPoolOnDisconnect = XmlConvert.ToBoolean(value); break;
					case Constants.XML_ELEMENT_NAME_GARBAGE_COLLECT: GarbageCollectOnDisconnect = XmlConvert.ToBoolean(value); break;
					// Any other element name, including those from SerialiseExtended, goes to the
					// subclass hook with its text content.
					default: DeserialiseExtended(name, value); break;
				}
				reader.MoveToContent();
			}
			// Consumes the root's end tag, leaving the reader after the element as the summary
			// promises.
			reader.ReadEndElement();
		}

		#endregion
	}
}
