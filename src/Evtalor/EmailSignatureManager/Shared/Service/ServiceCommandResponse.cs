using System.Text;
using System.Xml;
using Evtalor.Common;
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using Evtalor.EmailSignatureManager.Shared.Models;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.ActiveDirectory;

namespace Evtalor.EmailSignatureManager.Shared.Service {
    /// <summary>
    /// Class representing a response from the Email Signature Manager service to a client
    /// </summary>
    public partial class ServiceCommandResponse {
        internal class Constants {
            internal const string XML_ELEMENT_NAME_ROOT = "ServiceCommandResponse";
            internal const string XML_ELEMENT_NAME_COMMAND = "Command";
            internal const string XML_ELEMENT_NAME_RESULT = "Result";
            internal const string XML_ELEMENT_NAME_MESSAGE = "Message";
        }

        /// <summary>
        /// Hides the class constructor
        /// </summary>
        private ServiceCommandResponse() {
            this.Command = ServiceCommand.Unknown;
            // An unfilled response defaults to OtherError, so a response that never gets a result
            // reads as a failure, not a success.
            this.Result = ServiceCommandResult.OtherError;
            this.Message = null;
        }

        /// <summary>
        /// Hides the class constructor with data specified
        /// </summary>
        private ServiceCommandResponse(ServiceCommand command, ServiceCommandResult result, string message)
            : this() {
            this.Command = command;
            this.Result = result;
            this.Message = message;
        }

        /// <summary>
        /// Gets the <see cref="ServiceCommand"/> contained in this response
        /// </summary>
        public ServiceCommand Command { get; private set; }

        /// <summary>
        /// Gets the <see cref="ServiceCommandResult"/> for the command in this response
        /// </summary>
        public ServiceCommandResult Result { get; private set; }

        /// <summary>
        /// Gets an informational message for this response, if any
        /// </summary>
        public string Message { get; private set; }

        /// <summary>
        /// Gets the <see cref="ServiceStatus"/> returned in this response if the <see cref="ServiceCommand"/>
        /// was <see cref="ServiceCommand.QueryStatus"/>
        /// </summary>
        public ServiceStatus Status { get; private set; }

        /// <summary>
        /// Serialise this instance into XML
        /// </summary>
        ///
        /// <returns>
        /// On success the serialised result
        /// </returns>
        public string Serialise() {
            StringBuilder builder = new StringBuilder();
            using (XmlWriter writer = XmlSerialisationUtilities.GetXmlWriter(builder, false, Encoding.Unicode, false)) {
                // The writer is disposed before ToString so all output has been flushed into the
                // builder.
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
        public void Serialise(XmlWriter writer) {
            Guard.NotNull("writer", writer);

            writer.WriteStartElement(Constants.XML_ELEMENT_NAME_ROOT);
            writer.WriteElementString(Constants.XML_ELEMENT_NAME_COMMAND, this.Command);
            writer.WriteElementString(Constants.XML_ELEMENT_NAME_RESULT, this.Result);
            // Message may be null; the final true argument is passed only for this element.
            writer.WriteElementString(Constants.XML_ELEMENT_NAME_MESSAGE, this.Message, true);
            // The status element is written only when a status is present, which only the status
            // overload of Build sets.
            this.Status?.Serialise(writer);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Deserialise an XML string into a new <see cref="ServiceCommandResponse"/>
        /// </summary>
        ///
        /// <param name="xml">
        /// (Required) The XML string to deserialousw
        /// </param>
        ///
        /// <returns>
        /// On success the deserialised result
        /// </returns>
        public static ServiceCommandResponse Deserialise(string xml) {
            // A null, empty or whitespace string is rejected before any parsing.
            Guard.NotNullEmptyOrWhitespace("xml", xml);

            using (XmlReader reader = XmlSerialisationUtilities.GetXmlReaderForString(xml, true)) {
                return Deserialise(reader);
            }
        }

        /// <summary>
        /// Builds a new instane of <see cref="ServiceCommandResponse"/> reprenting
        /// a success response
        /// </summary>
        ///
        /// <param name="command">
        /// (Required) The <see cref="ServiceCommand"/> to build the response for
        /// </param>
        /// <param name="message">
        /// (Optional) The message to pass back, if any
        /// </param>
        ///
        /// <returns>
        /// On success the new <see cref="ServiceCommandResponse"/> instance
        /// </returns>
        public static ServiceCommandResponse BuildSuccess(ServiceCommand command, string message) {
            return Build(command, ServiceCommandResult.Success, message);
        }

        /// <summary>
        /// Builds a new instane of <see cref="ServiceCommandResponse"/> reprenting
        /// an unlicensed response
        /// </summary>
        ///
        /// <param name="command">
        /// (Required) The <see cref="ServiceCommand"/> to build the response for
        /// </param>
        /// <param name="user">
        /// (Required) The user that is not licensed
        /// </param>
        ///
        /// <returns>
        /// On success the new <see cref="ServiceCommandResponse"/> instance
        /// </returns>
        public static ServiceCommandResponse BuildUnlicensed(ServiceCommand command, ADUser user) {
            // Unlicensed responses use the generic OtherError result; only the message tells them
            // apart from other failures. A null user throws here.
            string message = "User '" + user.DisplayOrCommonName + "' is not licensed.";
            return Build(command, ServiceCommandResult.OtherError, message);
        }

        /// <summary>
        /// Builds a new instane of <see cref="ServiceCommandResponse"/> reprenting
        /// a failure response
        /// </summary>
        ///
        /// <param name="command">
        /// (Required) The <see cref="ServiceCommand"/> to build the response for
        /// </param>
        /// <param name="message">
        /// (Optional) The message to pass back, if any
        /// </param>
        ///
        /// <returns>
        /// On success the new <see cref="ServiceCommandResponse"/> instance
        /// </returns>
        public static ServiceCommandResponse BuildFailure(ServiceCommand command, string message) {
            return Build(command, ServiceCommandResult.OtherError, message);
        }

        /// <summary>
        /// Builds a new instance of <see cref="ServiceCommandResponse"/>
        /// </summary>
        ///
        ///<param name="command">
        /// (Required) The <see cref="ServiceCommand"/> represending in this response
        /// </param>
        /// <param name="result">
        /// (Required) The result of the <paramref name="command"/>
        /// </param>
        /// <param name="message">
        /// (Optional) The message to pass back, if any
        /// </param>
        ///
        ///<returns>
        /// On success the new <see cref="ServiceCommandResponse"/> instance
        /// </returns>
        public static ServiceCommandResponse Build(ServiceCommand command, ServiceCommandResult result, string message) {
            return new ServiceCommandResponse(command, result, message);
        }

        /// <summary>
        /// Builds a success response containing status information
        /// </summary>
        ///
        /// <param name="status">
        /// (Required) The <see cref="ServiceStatus"/> to return
        /// </param>
        ///
        ///<returns>
        /// On success the new <see cref="ServiceCommandResponse"/> instance
        /// </returns>
        public static ServiceCommandResponse Build(ServiceStatus status) {
            Guard.NotNull("status", status);

            string message = "Current service state: " + status.State.ToEnglishName();
            // The status is stored as a clone, so later changes to the caller's object do not
            // alter this response. The message shows the state's English name, for example
            // "Current service state: " followed by that name.
            return new ServiceCommandResponse(ServiceCommand.QueryStatus, ServiceCommandResult.Success, message) {
                Status = status.Clone()
            };
        }
    }
}
