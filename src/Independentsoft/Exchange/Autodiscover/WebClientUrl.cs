/*
 * Reads one web client address element into its authentication methods text and its URL. The
 * reader is walked from the opening WebClientUrl tag to its closing tag, so UserSetting can
 * continue from there.
 */
namespace Independentsoft.Exchange.Autodiscover
{
    using System.Xml;

	public class WebClientUrl
	{
		private string authenticationMethods;
		private string url;

		public WebClientUrl()
		{
		}

        internal WebClientUrl(XmlTextReader reader)
        {
            Parse(reader);
        }

        private void Parse(XmlTextReader reader)
        {
            do
            {
                if (reader.IsStartElement() && reader.LocalName == "AuthenticationMethods" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/2010/Autodiscover")
                {
                    // Kept as the element's raw text; nothing here splits it into separate
                    // methods.
                    authenticationMethods = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "Url" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/2010/Autodiscover")
                {
                    url = reader.ReadString();
                }

                // An empty <WebClientUrl/> ends the loop on the first pass with both fields null.
                if (reader.LocalName == "WebClientUrl" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/2010/Autodiscover" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();

            } while (true);
        }

		public string AuthenticationMethods
		{
            get
            {
                return authenticationMethods;
            }
		}

		public string Url
		{
			get
			{
				return url;
			}
		}
	}
}
