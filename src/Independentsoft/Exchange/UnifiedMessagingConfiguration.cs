/*
 * Holds unified messaging settings read from an UnifiedMessagingConfiguration response element.
 * Parse turns the UmEnabled and PlayOnPhoneEnabled texts into booleans with Boolean.Parse and
 * keeps PlayOnPhoneDialString as text, all matched in the types namespace. It stops on the closing
 * or empty UnifiedMessagingConfiguration element in the messages namespace. The values are exposed
 * through read-only properties only.
 */
using System;
using System.Xml;

namespace Independentsoft.Exchange
{
    public class UnifiedMessagingConfiguration
    {
        /// <summary>
        /// Both booleans stay false when their element is missing or empty.
        /// </summary>
        private bool isUnifiedMessagingEnabled;
        private string playOnPhoneDialString;
        private bool isPlayOnPhoneEnabled;

        
        /// <summary>
        /// Private, so instances come only from the internal reader constructor.
        /// </summary>
        private UnifiedMessagingConfiguration()
        {
        }

        internal UnifiedMessagingConfiguration(XmlTextReader reader)
        {
            Parse(reader);
        }

        private void Parse(XmlTextReader reader)
        {
            while (true)
            {
                if ((reader.IsStartElement()) 
                && (reader.LocalName == "UmEnabled") 
                && (reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    string value = reader.ReadString();

                    // The empty check skips Boolean.Parse for blank text; other text must read
                    // true or false, ignoring case and surrounding spaces, or Boolean.Parse throws
                    // FormatException, so a value of 1 would abort parsing.
                    if ((value != null) && (value.Length > 0))
                    {
                        isUnifiedMessagingEnabled = Boolean.Parse(value);
                    }
                }
                else if ((reader.IsStartElement()) 
                && (reader.LocalName == "PlayOnPhoneDialString") 
                && (reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    // A missing element leaves the dial string null.
                    playOnPhoneDialString = reader.ReadString();
                }
                else if ((reader.IsStartElement()) 
                && (reader.LocalName == "PlayOnPhoneEnabled") 
                && (reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    string value = reader.ReadString();

                    if ((value != null) && (value.Length > 0))
                    {
                        isPlayOnPhoneEnabled = Boolean.Parse(value);
                    }
                }

                // The closing tag is matched in the messages namespace while its children are
                // matched in the types namespace; swapping them would keep the loop from ending
                // there.
                if ((reader.LocalName == "UnifiedMessagingConfiguration") 
                && (reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/messages") 
                && ((reader.NodeType == XmlNodeType.EndElement) || (reader.IsEmptyElement)))
                {
                    break;
                }

                reader.Read();
            }
        }

        /// <summary>
        /// Gets the UmEnabled element of the UnifiedMessagingConfiguration complex type
        /// </summary>
        public bool IsUnifiedMessagingEnabled
        {
            get
            {
                return isUnifiedMessagingEnabled;
            }
        }

        /// <summary>
        /// Gets the PlayOnPhoneDialString element of the UnifiedMessagingConfiguration complex type
        /// </summary>
        public string PlayOnPhoneDialString
        {
            get
            {
                return playOnPhoneDialString;
            }
        }

        /// <summary>
        /// Gets the PlayOnPhoneEnabled element of the UnifiedMessagingConfiguration complex type
        /// </summary>
        public bool IsPlayOnPhoneEnabled
        {
            get
            {
                return isPlayOnPhoneEnabled;
            }
        }
    }
}
