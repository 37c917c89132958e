using System;
using System.Xml;
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using Evtalor.EmailSignatureManager.Shared.Models;

namespace Evtalor.EmailSignatureManager.Shared.Service {
    public partial class ServiceCommandRequest {
        /// <summary>
        /// Reads the request element at (or after) the reader's position, as written by Serialise.
        /// </summary>
        public static ServiceCommandRequest Deserialise(XmlReader reader) {
            reader.MoveToContent();
            var document = new XmlDocument();
            document.Load(reader.ReadSubtree());
            XmlElement root = document.DocumentElement;

            return new ServiceCommandRequest(
                (root[Constants.XML_ELEMENT_NAME_COMMAND]?.InnerText).DeserialiseCaseInsensitive(ServiceCommand.Unknown),
                root[Constants.XML_ELEMENT_NAME_DATA]?.InnerText);
        }
    }

    public partial class ServiceCommandResponse {
        /// <summary>
        /// Reads the response element at (or after) the reader's position, as written by Serialise, with its status when present.
        /// </summary>
        public static ServiceCommandResponse Deserialise(XmlReader reader) {
            reader.MoveToContent();
            var document = new XmlDocument();
            document.Load(reader.ReadSubtree());
            XmlElement root = document.DocumentElement;

            var response = new ServiceCommandResponse(
                (root[Constants.XML_ELEMENT_NAME_COMMAND]?.InnerText).DeserialiseCaseInsensitive(ServiceCommand.Unknown),
                (root[Constants.XML_ELEMENT_NAME_RESULT]?.InnerText).DeserialiseCaseInsensitive(ServiceCommandResult.OtherError),
                root[Constants.XML_ELEMENT_NAME_MESSAGE]?.InnerText);

            XmlElement status = root[ServiceStatus.Constants.XML_ELEMENT_NAME_ROOT];
            if (status != null) {
                response.Status = ServiceStatus.Deserialise(status.OuterXml, false);
            }

            return response;
        }
    }
}
