/*
 * Holds one domain entry read from the Name and IncludeSubdomains attributes of a Domain element.
 */
using System;
using System.Xml;

namespace Independentsoft.Exchange
{
	public class SmtpDomain
    {		
        private string name;
        private bool includeSubdomains;

		private SmtpDomain()
		{
		}

		internal SmtpDomain(XmlTextReader reader)
		{
			Parse(reader);
		}

		private void Parse(XmlTextReader reader)
		{
			name = reader.GetAttribute("Name");

            string includeSubdomainsText = reader.GetAttribute("IncludeSubdomains");
            // A missing or empty attribute leaves the value false. Boolean.Parse accepts true or
            // false in any letter case and throws on anything else.
            if (includeSubdomainsText != null && includeSubdomainsText.Length > 0)
            {
                includeSubdomains = Boolean.Parse(includeSubdomainsText);
            }

			// Moves the reader to the end of this Domain element, or stays put when the element is
			// self-closing, so the caller resumes after it.
			while (true)
			{
                if (reader.LocalName == "Domain" && reader.NamespaceURI == Namespace.Types && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
			}
		}

        public string Name
        {
            get { return name; }
        }

        public bool IncludeSubdomains
        {
            get { return includeSubdomains; }
        }                
    
    }    
}
