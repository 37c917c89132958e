using System.Text;
using System.Xml;
using Evtalor.Common;
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using Evtalor.RuntimeSupport;

namespace Evtalor.EmailSignatureManager.Shared.Service {
    /// <summary>
    /// Class representing a request from a client to the Email Signature Manager service
    /// </summary>
    public partial class ServiceCommandRequest {
        internal class Constants {
            internal const string XML_ELEMENT_NAME_ROOT = "ServiceCommandRequest";
            internal const string XML_ELEMENT_NAME_COMMAND = "Command";
            internal const string XML_ELEMENT_NAME_DATA = "Data";
        }

        /// <summary>
        /// Hides the class constructor
        /// </summary>
        private ServiceCommandRequest() {
            // A parameterless instance is an Unknown command with no data, the state before
            // deserialisation fills it in.
            this.Command = ServiceCommand.Unknown;
            this.Data = null;
        }

        /// <summary>
        /// Hides the class constructor with data specified
        /// </summary>
        private ServiceCommandRequest(ServiceCommand command, string data)
            : this() {
            this.Command = command;
            this.Data = data;
        }

        /// <summary>
        /// Gets the <see cref="ServiceCommand"/> contained in this request
        /// </summary>
        public ServiceCommand Command { get; private set; }

        /// <summary>
        /// Gets the data in the response, if any
        /// </summary>
        /// <remarks>
        /// The interpretation of this field depends on the request <see cref="ServiceCommand"/>
        /// </remarks>
        public string Data { get; private set; }

        /// <summary>
        /// Serialise this instance into XML
        /// </summary>
        ///
        /// <returns>
        /// On success the serialised result
        /// </returns>
        public string Serialise() {
            StringBuilder builder = new StringBuilder();
            // The writer is disposed before ToString so all output has been flushed into the
            // builder.
            using (XmlWriter writer = XmlSerialisationUtilities.GetXmlWriter(builder, false, Encoding.Unicode, false)) {
                Serialise(writer);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Serialise this instance to the specified <see cref="XmlWriter"/>
        /// </summary>
        ///
        /// <param name="writer">
        /// (Required) The <see cref="XmlWriter"/> to serialise our results to
        /// </param>
        private void Serialise(XmlWriter writer) {
            writer.WriteStartElement(Constants.XML_ELEMENT_NAME_ROOT);
            writer.WriteElementString(Constants.XML_ELEMENT_NAME_COMMAND, this.Command);
            // Data may be null; the final true argument is passed only for this element and not
            // for Command.
            writer.WriteElementString(Constants.XML_ELEMENT_NAME_DATA, this.Data, true);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Deserialise an XML string into a new <see cref="ServiceCommandRequest"/>
        /// </summary>
        ///
        /// <param name="xml">
        /// (Required) The XML string to deserialousw
        /// </param>
        ///
        /// <returns>
        /// On success the deserialised result
        /// </returns>
        public static ServiceCommandRequest Deserialise(string xml) {
            // A null, empty or whitespace string is rejected before any parsing.
            Guard.NotNullEmptyOrWhitespace("xml", xml);

            using (XmlReader reader = XmlSerialisationUtilities.GetXmlReaderForString(xml, true)) {
                return Deserialise(reader);
            }
        }

        /// <summary>
        /// Builds a new <see cref="ServiceCommandRequest"/> instance
        /// </summary>
        ///
        /// <param name="command">
        /// (Required) The <see cref="ServiceCommand"/> to send
        /// </param>
        /// <param name="data">
        /// (Optional) The data associated with the command, if any
        /// </param>
        ///
        ///<returns>
        /// On success the new <see cref="ServiceCommandRequest"/> instance
        /// </returns>
        public static ServiceCommandRequest Build(ServiceCommand command, string data = null) {
            // This is the only public way to make a request; the constructors are private.
            return new ServiceCommandRequest(command, data);
        }
    }
}
