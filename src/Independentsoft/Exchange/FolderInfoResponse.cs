/*
 * Builds a folder response either from a server XML message or directly from a folder and status
 * values. The reader-based constructor walks message-namespace elements until the closing tag
 * named by startLocalName. Along the way it fills the response class, code, message text, link key
 * and message XML, and turns each folder element inside Folders into a Folder or one of its
 * subclasses. The protected constructors all chain through the success constructor, which adds the
 * single folder, and then overwrite the class and code. Parsed and added folders go into the same
 * list that Folders exposes.
 */
using System.Xml;
using System.Collections.Generic;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents a folder info response.
    /// </summary>
    public class FolderInfoResponse : Response
    {
        /// <summary>
        /// Filled in document order; a response without a Folders element leaves it empty.
        /// </summary>
        private IList<Folder> folders = new List<Folder>();

        private FolderInfoResponse()
        {

        }

        /// <summary>
        /// The reader must be on the response element itself, because ResponseClass is read as an
        /// attribute of the current node before the reader advances.
        /// </summary>
        internal FolderInfoResponse(XmlTextReader reader, string startLocalName)
        {
            Parse(reader, startLocalName);
        }

        /// <summary>
        /// Initializes a new successful instance of the FolderInfoResponse class with the specified folder.
        /// </summary>
        /// <param name="folder">The folder.</param>
        /// <param name="message">The response message.</param>
        /// <param name="xmlMessage">The response message as XML.</param>
        /// <param name="info">The server version information.</param>
        protected FolderInfoResponse(Folder folder, string message, string xmlMessage, ServerVersionInfo info) : this()
        {
            // These Success values are defaults; the error and code constructors below run after
            // this body and replace them.
            this.responseClass = Exchange.ResponseClass.Success;
            this.responseCode = Exchange.ResponseCode.NoError;
            this.message = message;
            this.xmlMessage = xmlMessage;
            this.serverVersionInfo = info;
            folders.Add(folder);
        }

        /// <summary>
        /// Initializes a new error instance of the FolderInfoResponse class from a service request exception.
        /// </summary>
        /// <param name="folder">The folder.</param>
        /// <param name="ex">The service request exception.</param>
        protected FolderInfoResponse(Folder folder, ServiceRequestException ex) : this(folder, ex.Message, ex.XmlMessage, ex.ServerVersionInfo)
        {
            // Runs after the chained constructor, so Error replaces the Success set there, while
            // the message, XML and server version come from the exception.
            this.responseClass = Exchange.ResponseClass.Error;
            this.responseCode = EnumUtil.ParseResponseCode(ex.ResponseCode);
        }

        /// <summary>
        /// Initializes a new instance of the FolderInfoResponse class with the specified folder, message and response code.
        /// </summary>
        /// <param name="folder">The folder.</param>
        /// <param name="message">The response message.</param>
        /// <param name="responseCode">The response code.</param>
        protected FolderInfoResponse(Folder folder, string message, ResponseCode responseCode) : this(folder, message, null, null)
        {
            // Example: ResponseCode.NoError gives Success, and any other code gives Error. The
            // chained call passes null for the XML message and the server version.
            this.responseClass = responseCode == Exchange.ResponseCode.NoError ? Exchange.ResponseClass.Success : Exchange.ResponseClass.Error;
            this.responseCode = responseCode;
        }

        private void Parse(XmlTextReader reader, string startLocalName)
        {
            string responseClassValue = reader.GetAttribute("ResponseClass");

            // A missing or empty attribute leaves responseClass unchanged.
            if (responseClassValue != null && responseClassValue.Length > 0)
            {
                this.responseClass = EnumUtil.ParseResponseClass(responseClassValue);
            }

            // Each pass first matches the current node against the known elements, then tests for
            // the closing tag, and only then reads the next node.
            while (true)
            {
                if (reader.IsStartElement() && reader.LocalName == "MessageText" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                {
                    message = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "ResponseCode" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                {
                    string value = reader.ReadString();

                    this.responseCode = EnumUtil.ParseResponseCode(value);
                }
                else if (reader.IsStartElement() && reader.LocalName == "DescriptiveLinkKey" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                {
                    descriptiveLinkKey = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "MessageXml" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                {
                    // The child markup is kept as raw text rather than parsed.
                    xmlMessage = reader.ReadInnerXml();
                }
                else if (reader.IsStartElement() && reader.LocalName == "Folders" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages")
                {
                    // Consumes the whole Folders element; each folder constructor stops on its own
                    // closing tag, and an empty Folders element ends the loop at once with no
                    // folders added.
                    while (true)
                    {
                        // The element name picks the concrete folder type; elements with other
                        // names are stepped over node by node.
                        if (reader.IsStartElement() && reader.LocalName == "Folder" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            Folder folder = new Folder(reader);

                            folders.Add(folder);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "CalendarFolder" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            CalendarFolder folder = new CalendarFolder(reader);

                            folders.Add(folder);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "ContactsFolder" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            ContactsFolder folder = new ContactsFolder(reader);

                            folders.Add(folder);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "TasksFolder" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            TasksFolder folder = new TasksFolder(reader);

                            folders.Add(folder);
                        }
                        else if (reader.IsStartElement() && reader.LocalName == "SearchFolder" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            SearchFolder folder = new SearchFolder(reader);

                            folders.Add(folder);
                        }

                        // Tested after the branches so that the closing Folders tag, or an empty
                        // Folders element, is recognised on the node where the last folder parse
                        // left the reader.
                        if (reader.LocalName == "Folders" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }

                // The caller supplies startLocalName, so the same parser can stop on different
                // response element names in the messages namespace.
                if (reader.LocalName == startLocalName && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }
        }

        /// <summary>
        /// Gets a list of folders.
        /// </summary>
        public IList<Folder> Folders
        {
            // Returns the list itself, so changes made by callers show up in this response.
            get { return this.folders; }
        }
    }
}
