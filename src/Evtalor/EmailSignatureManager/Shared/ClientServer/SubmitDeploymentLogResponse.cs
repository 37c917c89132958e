using System;
using System.Text;
using System.Xml;

using Evtalor.RuntimeSupport;
using Evtalor.Common;
using Evtalor.RuntimeSupport.Enumerations;
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using Evtalor.EmailSignatureManager.Shared.Models;

namespace Evtalor.EmailSignatureManager.Shared.ClientServer {
	/// <summary>
    /// Contains the response to submitting a deploymnet log.
    /// </summary>
    public class SubmitDeploymentLogResponse
    {
        internal static class Constants
        {
            internal const string XML_ELEMENT_NAME_ROOT = "Response";

            internal const string XML_ATTRIBUTE_NAME_TYPE = "Type";
            internal const string XML_ATTRIBUTE_NAME_VERSION = "Version";

            internal const string XML_ELEMENT_NAME_DEPLOYMENT_ID = "DeploymentId";
            internal const string XML_ELEMENT_NAME_RESULT = "Result";

            internal const string TYPE_NAME = "SubmitDeploymentLog";
            /// <summary>
            /// Type name used in replies to clients at 1.1.0 or earlier, which only recognise the
            /// older name.
            /// </summary>
            internal const string OBSOLETE_TYPE_NAME = "GetSignatures";
            internal const string CURRENT_VERSION = "1.2.0"; 
        }

        private SubmitDeploymentLogResponse(string version)
        {
            this.Version = new Version(version);
            
            this.DeploymentId = null;
			this.Result = false;
        }

        private SubmitDeploymentLogResponse(Version version)
        {
            this.Version = version;

            this.DeploymentId = null;
			this.Result = false;
        }

        internal SubmitDeploymentLogResponse(SubmitDeploymentLogRequest request) : 
            this("1.2.0")
        {
			// request.DeploymentInformation must not be null or this throws, even though the
			// request serialises fine without it.
			this.DeploymentId = request.DeploymentInformation.StatusId;
        }

        /// <summary>
        /// Version of the response
        /// </summary>
        public Version Version { get; private set; }

        /// <summary>
        /// The deployment id has been added on version 1.2 of the Email Signature Manager - thus is may be null for earlier versions
        /// </summary>
        public string DeploymentId
        {
            get;
            set;
        }

		/// <summary>
		/// True if the caller believes that the service was updated on the request
		/// </summary>
		public bool Result
		{
			get;
			set;
		}



		/// <summary>
		/// Build an xml serialisation of the request
		/// </summary>
		/// <returns></returns>
		public string Serialise(SubmitDeploymentLogRequest request = null)
        {
            StringBuilder xml = new StringBuilder();
            using (XmlWriter xw = XmlSerialisationUtilities.GetXmlWriter(xml, false, Encoding.Unicode))
            {
                xw.WriteStartElement(Constants.XML_ELEMENT_NAME_ROOT);

                // Decides which Type attribute to write: a missing request or missing version is
                // taken as a current client.
                bool canRespondusingV2Message = true;

                if (request == null)
                {
                    //No request passed to us - someone is probably testing the service.  We'll run with the
                    //new version of the service
                    canRespondusingV2Message = true;
                }
                else if (request.Version == null)
                {
                    //A request was passed but it contained no version.
                    canRespondusingV2Message = true;
                }
                else
                {
                    //Requests with a version of 1.1.0 or lower can not understand a request of type
                    //SubmitDeploymentLog
                    canRespondusingV2Message = request.Version > SubmitDeploymentLogResponse.ObsoleteVerson;
                }

                if (canRespondusingV2Message)
                {
                    xw.WriteAttributeString(Constants.XML_ATTRIBUTE_NAME_TYPE, Constants.TYPE_NAME);
                }
                else
                {
                    xw.WriteAttributeString(Constants.XML_ATTRIBUTE_NAME_TYPE, Constants.OBSOLETE_TYPE_NAME);
                }
                
                xw.WriteAttributeString(Constants.XML_ATTRIBUTE_NAME_VERSION, this.Version);

                // DeploymentId is omitted when null so older readers do not meet an element they
                // do not expect.
                if (this.DeploymentId != null)
                {
                    xw.WriteElementString(Constants.XML_ELEMENT_NAME_DEPLOYMENT_ID, this.DeploymentId);
                }

                xw.WriteElementString(Constants.XML_ELEMENT_NAME_RESULT, this.Result);

                xw.WriteEndElement();
            }
            return xml.ToString();
        }

        /// <summary>
        /// A new instance is returned on every call; it is the highest request version that must
        /// receive OBSOLETE_TYPE_NAME.
        /// </summary>
        private static Version ObsoleteVerson
        {
            get
            {
                return new Version(1, 1, 0);
            }
        }
    }
}
