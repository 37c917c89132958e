using System;
using System.Text;
using System.Xml;

using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.Enumerations;
using Evtalor.EmailSignatureManager.Shared.Models;

namespace Evtalor.EmailSignatureManager.Shared.ClientServer {

	/// <summary>
	/// Contains the settings required for a component to work with the email signature manager database.
	/// On peformning a getconfiguration action we return the version information and optionally the directory and database
	/// settings if required.
	/// </summary>
	public class GetConfigurationResponse
	{
		internal static class Constants
		{
			internal const string XML_ELEMENT_NAME_ROOT = "Response";

			internal const string XML_ATTRIBUTE_NAME_TYPE = "Type";
			internal const string XML_ATTRIBUTE_NAME_VERSION = "Version";

			internal const string XML_ELEMENT_NAME_SERVICE_VERSION = "ServiceVersion";

			internal const string XML_ELEMENT_NAME_DATABASE_SETTINGS = "DatabaseSettings";

			internal const string XML_ELEMENT_NAME_ALL_TABLES_AVAILABLE = "AllTablesAvailable";

			internal const string TYPE_NAME = "GetConfiguration";
			internal const string CURRENT_VERSION = "1.1.1";
		}

		/// <summary>
		/// Every optional part starts as null or Unknown so that Serialise omits it until the
		/// service fills it in.
		/// </summary>
		private GetConfigurationResponse(string version)
		{
			this.Version = new Version(version);

			this.ServiceVersion = null;
			this.DatabaseSettings = null;
			this.SignSettings = null;
			this.SignatureInjectionRules = null;
			this.AllTablesAvailable = TripleState.Unknown;
		}

		/// <summary>
		/// The request is not read; the reply always carries version 1.1.1 whatever version the
		/// request had.
		/// </summary>
		internal GetConfigurationResponse(GetConfigurationRequest request) :
			this("1.1.1")
		{
		}

		/// <summary>
		/// Version of the response
		/// </summary>
		public Version Version { get; private set; }

		/// <summary>
		/// Version of the requested service
		/// </summary>
		public Version ServiceVersion { get; internal set; }

		/// <summary>
		/// Contains the database settings
		/// </summary>
		public DatabaseSettings DatabaseSettings { get; internal set; }

		/// <summary>
		/// Contains general data (but not important settings)
		/// </summary>
		public ApplicationSettings SignSettings { get; internal set; }

		/// <summary>
		/// Contains the data for signature injection
		/// </summary>
		public SignatureInjectionRuleCollection SignatureInjectionRules { get; internal set; }

		/// <summary>
		/// Determines if all tables were available
		/// </summary>
		public TripleState AllTablesAvailable { get; internal set; }

		/// <summary>
		/// Writes the response to an xml format
		/// </summary>
		/// <returns></returns>
		public string Serialise(bool limited)
		{
			StringBuilder xml = new StringBuilder();
			using (XmlWriter xw = XmlSerialisationUtilities.GetXmlWriter(xml, false, Encoding.Unicode))
			{
				xw.WriteStartElement(Constants.XML_ELEMENT_NAME_ROOT);
				xw.WriteAttributeString(Constants.XML_ATTRIBUTE_NAME_TYPE, Constants.TYPE_NAME);
				xw.WriteAttributeString(Constants.XML_ATTRIBUTE_NAME_VERSION, this.Version);

				// ServiceVersion is always written, while the settings blocks below are written
				// only when present.
				xw.WriteElementString(Constants.XML_ELEMENT_NAME_SERVICE_VERSION, this.ServiceVersion);

				if (this.DatabaseSettings != null)
				{
					// Database settings always pass false, ignoring the limited flag, while the
					// other two blocks receive it.
					this.DatabaseSettings.Serialise(xw, false);
				}
				if (this.SignSettings != null)
				{
					this.SignSettings.Serialise(xw, limited);
				}

				if (this.SignatureInjectionRules != null)
				{
					this.SignatureInjectionRules.Serialise(xw, limited);
				}

				// Unknown means the table check did not run, so the element is left out and a
				// reader sees it as absent.
				if (this.AllTablesAvailable != TripleState.Unknown)
				{
					xw.WriteElementString(Constants.XML_ELEMENT_NAME_ALL_TABLES_AVAILABLE, this.AllTablesAvailable);
				}

				xw.WriteEndElement();
			}
			return xml.ToString();
		}
	}
}
