using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.ActiveDirectory;
#if SMARTASSEMBLY
using SmartAssembly.Attributes;
#endif
using Evtalor.ExchangeWebServices.Enumerations;
using System;
using System.Text;
using System.Xml;

namespace Evtalor.ExchangeWebServices.OutOfOffice
{
#if SMARTASSEMBLY
    [DoNotObfuscate]
#endif
    public class OutOfOfficeHtmlReply
    {
        private string mHtmlMessage;

        private const string XML_ELEMENT_NAME_MESSAGE = "Message";
        private const string XML_ELEMENT_NAME_LANGUAGE_TAG = "LanguageTag";

        // Constructors
        public OutOfOfficeHtmlReply(OutOfOfficeHtmlReplyType type)
        {
            Type = type;
        }

        // Public properties
        public OutOfOfficeHtmlReplyType Type { get; private set; }
        public string Message 
        { 
            [System.Diagnostics.DebuggerStepThrough]
            get { return mHtmlMessage; }
            [System.Diagnostics.DebuggerStepThrough]
            set { mHtmlMessage = value; }
        }
        public string LanguageTag { get; set; }
        
        // Public methods
        public void ReplaceTokens(ADObjectBase obj)
        {
            if (obj != null)
            {
                string s = obj.ReplaceTokens(Message);
                this.Message = s;
            }

        }

        public bool ApplyEvaluationText()
        {
            return false;
        }

        public void SerialiseToNode(XmlElement parentNode, string nodeName)
        {
            XmlElement e = parentNode.OwnerDocument.CreateElement(nodeName);
            e.AppendChild(XML_ELEMENT_NAME_MESSAGE, Message);
            e.AppendChild(XML_ELEMENT_NAME_LANGUAGE_TAG, LanguageTag);
            parentNode.AppendChild(e);
        }

        public static OutOfOfficeHtmlReply Deserialise(XmlNode node, OutOfOfficeHtmlReplyType type)
        {
            OutOfOfficeHtmlReply htmlReply = new OutOfOfficeHtmlReply(type);
            var messageNode = node.SelectSingleNode(XML_ELEMENT_NAME_MESSAGE);
            if (messageNode != null)
            {
                htmlReply.Message = messageNode.InnerText;
            }
            var languageTagNode = node.SelectSingleNode(XML_ELEMENT_NAME_LANGUAGE_TAG);
            if( languageTagNode != null )
            {
                htmlReply.LanguageTag = languageTagNode.InnerText;
            }
            return htmlReply;
        }

        public static string AddEncoding(string msg)
        {
            return AddEncoding(msg, false);
        }
        public static string AddEncoding(string msg, bool checkAlreadyPresent)
        {
            // Exchange seems to look for a Unicode preamble at the start of a body before it will apply los encoding.
            // We may need to convert a .NET Unicode to a Los Unicode take out preamble and reapply as array of bytes
            byte[] los = System.Text.Encoding.Unicode.GetPreamble();

            // Convert the dotnet string to a byte array. This must be Unicode encoded, because los encoding works like this.
            byte[] dotnet = System.Text.Encoding.Unicode.GetBytes(msg);

            // Ascertain whether we need to prepend our stream with another 2-byte Unicode encoding
            bool prepend = true;
            if (checkAlreadyPresent && dotnet.Length >= los.Length)
            {
                bool found = true;
                byte[] firstPart = Utilities.GetBytes(dotnet, 0, los.Length);
                for (int i = 0; i < los.Length; i++)
                {
                    if (firstPart[i] != los[i])
                    {
                        found = false;
                        break;
                    }
                }
                prepend = (!found);
            }

            // Prepend our dotnet stream with the Unicode encoding if need be.
            if (prepend)
            {
                dotnet = Utilities.InsertBytes(dotnet, los, 0, false);

                // Convert the byte array back to a string. With the los-encoded preamble properly applied to take care of encoding,
                // when Exchange converts it, everything will work as expected
                return System.Text.Encoding.Unicode.GetString(dotnet);
            }
            else
            {
                return msg;
            }
        }

    }
}
