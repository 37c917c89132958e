/*
 * Parses the XML requests on the receiving side. RequestXml.Load checks that the root is a
 * "Request" whose Type matches. Each Deserialise then wraps that root in an XmlNodeReader and
 * passes it to a private constructor. The constructor copies the element into a new document and
 * reads the Source attribute and the child elements. Defaults are set before the reader is
 * checked, so a null reader leaves Source (and the other defaults) at Unknown.
 */
using System;
using System.IO;
using System.Xml;
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using Evtalor.RuntimeSupport.Enumerations;
using DeploymentInformation = Evtalor.EmailSignatureManager.Shared.Models.UserDeployment.DeploymentInformation;

namespace Evtalor.EmailSignatureManager.Shared.ClientServer
{
	/// <summary>
	/// Reading the requests (the server half): each is a "Request" element whose Type attribute names the request.
	/// </summary>
	internal static class RequestXml
	{
		/// <summary>
		/// The request element of the given type from the XML, or an exception when the XML holds another request.
		/// </summary>
		internal static XmlElement Load(string xml, string typeName)
		{
			// Whitespace-only input is rejected the same way as null or empty.
			if (string.IsNullOrWhiteSpace(xml)) throw new ArgumentNullException(nameof(xml));

			var document = new XmlDocument();
			document.LoadXml(xml);
			XmlElement root = document.DocumentElement;
			// Both comparisons are ordinal and case-sensitive, so "request" or a differently cased
			// type name is refused.
			if (root.Name != "Request" || root.GetAttribute("Type") != typeName)
			{
				throw new InvalidDataException("The XML is not a '" + typeName + "' request");
			}

			return root;
		}

		/// <summary>
		/// Copies the node the reader is on into a separate document and returns its root. The
		/// constructors read only from this copy.
		/// </summary>
		internal static XmlElement Load(XmlReader reader)
		{
			var document = new XmlDocument();
			document.Load(reader);
			return document.DocumentElement;
		}

		/// <summary>
		/// Null-safe at both steps: a null root or a missing child gives null.
		/// </summary>
		internal static string Text(XmlElement root, string name) => root?[name]?.InnerText;

		/// <summary>
		/// "1.2.3" gives a Version of 1.2.3, while null, empty or "abc" give null instead of an
		/// exception.
		/// </summary>
		internal static Version Version(string text) => System.Version.TryParse(text, out Version version) ? version : null;
	}

	public partial class GetSignaturesRequest
	{
		/// <summary>
		/// new Version throws for an empty or malformed string. A request whose Version attribute
		/// is missing (GetAttribute returns "") therefore fails here.
		/// </summary>
		private GetSignaturesRequest(string version, XmlReader reader)
		{
			this.Version = new Version(version);
			this.Source = RequestSource.Unknown;
			this.EmailAddressTakesPrecedence = TripleState.Unknown;

			if (reader != null)
			{
				// Reloads the element into a new document rather than reading the caller's
				// document directly.
				XmlElement root = RequestXml.Load(reader);
				this.Source = root.GetAttribute(Constants.XML_ATTRIBUTE_NAME_SOURCE).DeserialiseCaseInsensitive(RequestSource.Unknown);
				this.EmailAddress = RequestXml.Text(root, Constants.XML_ELEMENT_NAME_EMAIL_ADDRESS);
				this.UserPrincipalName = RequestXml.Text(root, Constants.XML_ELEMENT_NAME_USER_PRINCIPAL_NAME);
				this.EmailAddressTakesPrecedence = RequestXml.Text(root, Constants.XML_ELEMENT_NAME_EMAIL_ADDRESS_TAKES_PRECEDENCE).DeserialiseCaseInsensitive(TripleState.Unknown);
			}
		}

		public static GetSignaturesRequest Deserialise(string xml)
		{
			XmlElement root = RequestXml.Load(xml, Constants.TYPE_NAME);
			// The reader is disposed only after the constructor returns, by which time all values
			// have been copied out.
			using (XmlReader reader = new XmlNodeReader(root))
			{
				return new GetSignaturesRequest(root.GetAttribute(Constants.XML_ATTRIBUTE_NAME_VERSION), reader);
			}
		}
	}

	public partial class GetConfigurationRequest
	{
		private GetConfigurationRequest(string version, XmlReader reader)
		{
			this.Version = new Version(version);
			this.Source = RequestSource.Unknown;

			if (reader != null)
			{
				XmlElement root = RequestXml.Load(reader);
				this.Source = root.GetAttribute(Constants.XML_ATTRIBUTE_NAME_SOURCE).DeserialiseCaseInsensitive(RequestSource.Unknown);
				this.RequestingExecutableFileName = RequestXml.Text(root, Constants.XML_ELEMENT_NAME_REQUESTING_EXECUTABLE_FILE_NAME);
				// An unparseable version leaves RequestingExecutableVersion null.
				this.RequestingExecutableVersion = RequestXml.Version(RequestXml.Text(root, Constants.XML_ELEMENT_NAME_REQUESTING_EXECUTABLE_VERSION));
				// Each Return flag falls back to false when its element is missing.
				this.ReturnDatabaseSettings = RequestXml.Text(root, Constants.XML_ELEMENT_NAME_RETURN_DATABASE_SETTINGS).DeserialiseToBoolean(false);
				this.ReturnApplicationSettings = RequestXml.Text(root, Constants.XML_ELEMENT_NAME_RETURN_APPLICATION_SETTINGS).DeserialiseToBoolean(false);
				this.ReturnSignatureInjectionSettings = RequestXml.Text(root, Constants.XML_ELEMENT_NAME_RETURN_SIGNATURE_INJECTION_SETTINGS).DeserialiseToBoolean(false);
			}
		}

		public static GetConfigurationRequest Deserialise(string xml)
		{
			XmlElement root = RequestXml.Load(xml, Constants.TYPE_NAME);
			using (XmlReader reader = new XmlNodeReader(root))
			{
				return new GetConfigurationRequest(root.GetAttribute(Constants.XML_ATTRIBUTE_NAME_VERSION), reader);
			}
		}
	}

	public partial class SubmitDeploymentLogRequest
	{
		private SubmitDeploymentLogRequest(string version, XmlReader reader, string identifier, bool loadedFromMailbox)
		{
			this.Version = new Version(version);
			this.Source = RequestSource.Unknown;
			// Set before the reader check so the caller's identifier stands when there is no
			// reader.
			this.Identifier = identifier;
			this.LoadedFromMailbox = loadedFromMailbox;

			if (reader != null)
			{
				XmlElement root = RequestXml.Load(reader);
				this.Source = root.GetAttribute(Constants.XML_ATTRIBUTE_NAME_SOURCE).DeserialiseCaseInsensitive(RequestSource.Unknown);
				// An empty Identifier element, whose InnerText is "", keeps the identifier
				// argument instead of clearing it.
				this.Identifier = RequestXml.Text(root, Constants.XML_ELEMENT_NAME_IDENTIFIER) is string text && text.Length > 0 ? text : identifier;

				// The current element name is tried first and the older name second, as in
				// GetSignaturesResponse.
				XmlElement information = root[DeploymentInformation.ELEMENT_NAME_ROOT] ?? root[DeploymentInformation.ELEMENT_NAME_ROOT_OLD];
				if (information != null)
				{
					using (XmlReader informationReader = new XmlNodeReader(information))
					{
						// Moves the new reader onto the element before DeploymentInformation reads
						// it.
						informationReader.MoveToContent();
						this.DeploymentInformation = DeploymentInformation.Deserialise(informationReader);
					}
				}

				this.ExecutableFullFileName = RequestXml.Text(root, Constants.XML_ELEMENT_NAME_EXECUTABLE_FULL_FILE_NAME);
				this.ExecutableVersion = RequestXml.Version(RequestXml.Text(root, Constants.XML_ELEMENT_NAME_EXECUTABLE_VERSION));
				// The fallback is the zero value of TemplatesWorkResult.
				this.Result = RequestXml.Text(root, Constants.XML_ELEMENT_NAME_RESULT).DeserialiseCaseInsensitive(default(TemplatesWorkResult));
				this.DeploymentLog = RequestXml.Text(root, Constants.XML_ELEMENT_NAME_DEPLOYMENT_LOG);
				// A missing or unreadable time gives DateTime.MinValue. The UTC and local times
				// are read with their own DateTimeKind.
				this.DateTimeUtc = RequestXml.Text(root, Constants.XML_ELEMENT_NAME_DATE_TIME_UTC).DeserialiseToDateTime(DateTimeKind.Utc, DateTime.MinValue);
				this.DateTimeLocal = RequestXml.Text(root, Constants.XML_ELEMENT_NAME_DATE_TIME_LOCAL).DeserialiseToDateTime(DateTimeKind.Local, DateTime.MinValue);
			}
		}

		public static SubmitDeploymentLogRequest Deserialise(string xml)
		{
			// Used for requests received directly, with no identifier and not from the mailbox.
			return Deserialise(xml, null, false);
		}

		/// <summary>
		/// Reads a request; <paramref name="loadedFromMailbox"/> marks one read back from the user's mailbox (where the
		/// agent leaves its log) under <paramref name="identifier"/>.
		/// </summary>
		public static SubmitDeploymentLogRequest Deserialise(string xml, string identifier, bool loadedFromMailbox)
		{
			XmlElement root = RequestXml.Load(xml, Constants.TYPE_NAME);
			using (XmlReader reader = new XmlNodeReader(root))
			{
				return new SubmitDeploymentLogRequest(root.GetAttribute(Constants.XML_ATTRIBUTE_NAME_VERSION), reader, identifier, loadedFromMailbox);
			}
		}
	}
}
