using System;
using System.Text;
using System.Xml;

using Evtalor.RuntimeSupport;
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using Evtalor.Common;

namespace Evtalor.EmailSignatureManager.Shared.ClientServer {

	/// <summary>
	/// Contains the request for configuration
	/// </summary>
	public partial class GetConfigurationRequest
	{
		/// <summary>
		/// XML names shared by serialisation and parsing; renaming one breaks messages exchanged
		/// with components built against the old names.
		/// </summary>
		internal static class Constants
		{
			internal const string XML_ELEMENT_NAME_ROOT = "Request";

			internal const string XML_ATTRIBUTE_NAME_TYPE = "Type";
			internal const string XML_ATTRIBUTE_NAME_VERSION = "Version";
			internal const string XML_ATTRIBUTE_NAME_SOURCE = "Source";

			internal const string XML_ELEMENT_NAME_REQUESTING_EXECUTABLE_FILE_NAME = "ExecutableFileName";
			internal const string XML_ELEMENT_NAME_REQUESTING_EXECUTABLE_VERSION = "ExecutableVersion";

			internal const string XML_ELEMENT_NAME_RETURN_DATABASE_SETTINGS = "DatabaseSettings";
			internal const string XML_ELEMENT_NAME_RETURN_APPLICATION_SETTINGS = "ApplicationSettings";
			internal const string XML_ELEMENT_NAME_RETURN_SIGNATURE_INJECTION_SETTINGS = "SignatureInjectionSettings";
			
			internal const string TYPE_NAME = "GetConfiguration";
			/// <summary>
			/// Bump this, and the literal passed by the public constructor, whenever the element
			/// set changes.
			/// </summary>
			internal const string CURRENT_VERSION = "1.1.1";
		}
		/// <summary>
		/// The version string passed here must match CURRENT_VERSION, since it is written into the
		/// Version attribute and receivers compare on it.
		/// </summary>
		public GetConfigurationRequest(RequestSource source, string fileName, Version version) : this("1.1.1", null)
		{
			this.Source = source;
			this.RequestingExecutableFileName = fileName;
			this.RequestingExecutableVersion = version;
		}

		/// <summary>
		/// Version of the request
		/// </summary>
		public Version Version { get; private set; }

		/// <summary>
		/// The source of the original request
		/// </summary>
		public RequestSource Source { get; private set; }

		/// <summary>
		/// Details of the file requesting the template work
		/// </summary>
		public string RequestingExecutableFileName { get; set; }

		/// <summary>
		/// Details of the file requesting the template work
		/// </summary>
		public Version RequestingExecutableVersion { get; set; }

		/// <summary>
		/// Should database settings be returned
		/// </summary>
		public bool ReturnDatabaseSettings { get; set; }

		/// <summary>
		/// Should application settings be returned
		/// </summary>
		public bool ReturnApplicationSettings { get; set; }

		/// <summary>
		/// Should signature injection settings be returned
		/// </summary>
		public bool ReturnSignatureInjectionSettings { get; set; }


		/// <summary>
		/// Build an xml serialisation of the request
		/// </summary>
		/// <returns></returns>
		public string Serialise()
		{
			StringBuilder xml = new StringBuilder();
			// The writer is disposed before ToString so that all buffered output is flushed into
			// the builder.
			using (XmlWriter xw = XmlSerialisationUtilities.GetXmlWriter(xml, false, Encoding.Unicode))
			{
				xw.WriteStartElement(Constants.XML_ELEMENT_NAME_ROOT);
				xw.WriteAttributeString(Constants.XML_ATTRIBUTE_NAME_TYPE, Constants.TYPE_NAME);
				xw.WriteAttributeString(Constants.XML_ATTRIBUTE_NAME_VERSION, this.Version);
				xw.WriteAttributeString(Constants.XML_ATTRIBUTE_NAME_SOURCE, this.Source);

				// The trailing true is passed only for string elements, which can be null; the
				// flag's effect is decided by XmlSerialisationUtilities.
				xw.WriteElementString(Constants.XML_ELEMENT_NAME_REQUESTING_EXECUTABLE_FILE_NAME, this.RequestingExecutableFileName, true);
				xw.WriteElementString(Constants.XML_ELEMENT_NAME_REQUESTING_EXECUTABLE_VERSION, this.RequestingExecutableVersion);

				// The three Return flags tell the service which settings blocks to include in its
				// reply; each defaults to false unless set by the caller.
				xw.WriteElementString(Constants.XML_ELEMENT_NAME_RETURN_DATABASE_SETTINGS, this.ReturnDatabaseSettings);
				xw.WriteElementString(Constants.XML_ELEMENT_NAME_RETURN_APPLICATION_SETTINGS, this.ReturnApplicationSettings);
				xw.WriteElementString(Constants.XML_ELEMENT_NAME_RETURN_SIGNATURE_INJECTION_SETTINGS, this.ReturnSignatureInjectionSettings);

				xw.WriteEndElement();
			}
			return xml.ToString();
		}
	}
}
