using System;
using System.Text;
using System.Xml;

using Evtalor.RuntimeSupport;
using Evtalor.Common.Singleton;
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using Evtalor.EmailSignatureManager.Shared.Models;
using DeploymentInformation = Evtalor.EmailSignatureManager.Shared.Models.UserDeployment.DeploymentInformation;

namespace Evtalor.EmailSignatureManager.Shared.ClientServer {
	public partial class SubmitDeploymentLogRequest
	{
		internal static class Constants
		{
			internal const string XML_ELEMENT_NAME_ROOT = "Request";
			internal const string XML_ATTRIBUTE_NAME_TYPE = "Type";
			internal const string XML_ATTRIBUTE_NAME_VERSION = "Version";
			internal const string XML_ATTRIBUTE_NAME_SOURCE = "Source";
			internal const string XML_ELEMENT_NAME_IDENTIFIER = "Identifier";
			internal const string XML_ELEMENT_NAME_EXECUTABLE_FULL_FILE_NAME = "ExecutableFullFileName";
			internal const string XML_ELEMENT_NAME_EXECUTABLE_VERSION = "ExecutableVersion";
					
			/// <summary>
			/// The result of the deployment attempt - success, skipped, failed (no attempt was made)
			/// </summary>
			internal const string XML_ELEMENT_NAME_RESULT = "Result";
			internal const string XML_ELEMENT_NAME_DEPLOYMENT_LOG = "DeploymentLog";
			/// <summary>
			/// The date/time of the action in Utc terms
			/// </summary>
			internal const string XML_ELEMENT_NAME_DATE_TIME_UTC = "DateTimeUtc";
			/// <summary>
			/// The date/time of the action in local machine terms
			/// </summary>
			internal const string XML_ELEMENT_NAME_DATE_TIME_LOCAL = "DateTimeLocal";
			internal const string TYPE_NAME = "SubmitDeploymentLog";
			/// <summary>
			/// 1.1.1 - Added Source and DeploymentInformation
			/// 1.2.0 - Added ExecutableFullFileName, ExecutableVersion, DateTimeUtc, DateTimeLocal
			/// </summary>
			internal const string CURRENT_VERSION = "1.2.0"; 
		}

		/// <summary>
		/// The 1.2.0 literal must match CURRENT_VERSION; the executable details and both timestamps
		/// are taken from the running process at construction.
		/// </summary>
		public SubmitDeploymentLogRequest(RequestSource source, TemplatesWorkResult result, DeploymentInformation info, string identifier, string log) : 
			this("1.2.0", null, identifier, false)
		{
            this.Source = source;            
			this.Result = result;
			this.DeploymentInformation = info;
			this.DeploymentLog = log;
			this.ExecutableFullFileName = ApplicationDetails.ExecutableFullFileName;
			this.ExecutableVersion = ApplicationDetails.ExecutableVersion;
			this.DateTimeUtc = DateTime.UtcNow;
			// Both clocks are recorded because ToDeploymentDetails stores the local time, while
			// the UTC time is only sent.
			this.DateTimeLocal = DateTime.Now;			
		}


		/// <summary>
		/// Version of the request
		/// </summary>
		public Version Version { get; private set; }

		/// <summary>
		/// The source of the original request
		/// </summary>
		public RequestSource Source { get; private set; }

		public DeploymentInformation DeploymentInformation { get; set; }

		public string ExecutableFullFileName { get; set; }

		public Version ExecutableVersion { get; set; }

		public TemplatesWorkResult Result { get; set; }

		public string DeploymentLog { get; set; }

		public DateTime DateTimeUtc { get; set; }

		public DateTime DateTimeLocal { get; set; }

		/// <summary>
		/// Whether the settings were loaded from the mailbox
		/// </summary>
		public bool LoadedFromMailbox { get; private set; }
				
		public string Identifier { get; private set; }


		public string Serialise()
        {
            StringBuilder xml = new StringBuilder();
            using (XmlWriter xw = XmlSerialisationUtilities.GetXmlWriter(xml, false, Encoding.Unicode))
            {
                xw.WriteStartElement(Constants.XML_ELEMENT_NAME_ROOT);
                xw.WriteAttributeString(Constants.XML_ATTRIBUTE_NAME_TYPE, Constants.TYPE_NAME);

                xw.WriteAttributeString(Constants.XML_ATTRIBUTE_NAME_VERSION, this.Version);
                xw.WriteAttributeString(Constants.XML_ATTRIBUTE_NAME_SOURCE, this.Source);

                // Identifier, executable name and log may be null; the true flag handles those
                // string elements.
                xw.WriteElementString(Constants.XML_ELEMENT_NAME_IDENTIFIER, this.Identifier, true);

                if (DeploymentInformation != null)
                {
                    this.DeploymentInformation.Serialise(xw);
                }

                xw.WriteElementString(Constants.XML_ELEMENT_NAME_EXECUTABLE_FULL_FILE_NAME, this.ExecutableFullFileName, true);
                xw.WriteElementString(Constants.XML_ELEMENT_NAME_EXECUTABLE_VERSION, this.ExecutableVersion);

                xw.WriteElementString(Constants.XML_ELEMENT_NAME_RESULT, this.Result);
                xw.WriteElementString(Constants.XML_ELEMENT_NAME_DEPLOYMENT_LOG, this.DeploymentLog, true);

                xw.WriteElementString(Constants.XML_ELEMENT_NAME_DATE_TIME_UTC, this.DateTimeUtc, false);
                xw.WriteElementString(Constants.XML_ELEMENT_NAME_DATE_TIME_LOCAL, this.DateTimeLocal, false);
                xw.WriteEndElement();
            }
            return xml.ToString();
        }

		public DeploymentStatusDetails ToDeploymentDetails()
		{
			DeploymentStatusDetails d = null;

			// Only Agent and TransportAgent sources can be converted; any other source throws
			// ApplicationException.
			if (this.Source == RequestSource.DeploymentAgent)
			{
				//This source tells us the request was from an agent (which is the source of email signature related work)
				d = new DeploymentStatusDetails(DeploymentStatusDetailsSource.Agent);
			}
			else if (this.Source == RequestSource.TransportAgent)
			{
				//This source tells us the request was from the injection agent (which is the source of email signature injection related work)
				d = new DeploymentStatusDetails(DeploymentStatusDetailsSource.Injection);
			}
			else
			{
				//We do not recognise this request source - throw an exception
				throw new ApplicationException("Unable to convert this object into an instance of the DeploymentStatusDetails class");
			}

			// True exactly when the source is TransportAgent, because any other non-Agent source
			// has already thrown above.
			bool injectionSignatures = this.Source != RequestSource.DeploymentAgent;

			DeploymentStatusResult deploymentResult = this.Result.ToDeploymentStatusResult(injectionSignatures);

			d.SetProperties(
				deploymentResult,
				this.DeploymentLog,
				this.DateTimeLocal,
				this.ExecutableFullFileName,
				this.ExecutableVersion);

			return d;
		}
	}
}
