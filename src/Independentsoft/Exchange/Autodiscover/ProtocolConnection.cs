/*
 * Reads one ProtocolConnection element of a 2010 Autodiscover reply, taking its host name, port
 * and encryption method from the caller's reader and stopping on its end tag.
 */
using System;
using System.Xml;

namespace Independentsoft.Exchange.Autodiscover
{
	public class ProtocolConnection
	{
		private string hostname;
		/// <summary>
		/// Stays 0 when the reply has no Port or an empty one.
		/// </summary>
		private int port;
		private string encryptionMethod;
			
		/// <summary>
		/// Creates new protocol connection
		/// </summary>
		public ProtocolConnection()
		{   
		}

		internal ProtocolConnection(XmlTextReader reader)
		{
			Parse(reader);
		}

		private void Parse(XmlTextReader reader)
		{
			while(true)
			{
				if (reader.IsStartElement() && reader.LocalName == "Hostname" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/2010/Autodiscover")
				{
					hostname = reader.ReadString();
				}
				else if (reader.IsStartElement() && reader.LocalName == "Port" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/2010/Autodiscover")
				{
					string portValue= reader.ReadString();
					
					if(portValue != null && portValue.Length > 0)
					{
						// Int32.Parse turns "443" into 443. It throws FormatException for
						// non-numeric text and OverflowException outside the Int32 range, and
						// either exception leaves this constructor.
						port = Int32.Parse(portValue);
					}
				}
				else if (reader.IsStartElement() && reader.LocalName == "EncryptionMethod" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/2010/Autodiscover")
				{
					// Kept as raw text; it is not parsed.
					encryptionMethod = reader.ReadString();
				}
		        
				if(reader.LocalName == "ProtocolConnection" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/2010/Autodiscover" && (reader.NodeType==XmlNodeType.EndElement || reader.IsEmptyElement))
				{
					break;
				}

				reader.Read();
			}
		}
		
		public string	Hostname	
		{ 
			get
			{
				return hostname;
			}   
		}
		
		public int		Port		
		{ 
			get
			{
				return port;
			}  
		}
		
		public string	EncryptionMethod		
		{ 
			get
			{
				return encryptionMethod;
			}  
		}
	}
}
