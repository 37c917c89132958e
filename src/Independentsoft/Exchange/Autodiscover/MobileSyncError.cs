/*
 * Reads the Status, Message and DebugData text of a mobile sync Error element from a reader shared
 * with its caller and keeps them as plain strings.
 */
using System.Xml;

namespace Independentsoft.Exchange.Autodiscover
{
	public class MobileSyncError
	{
		private string status;
		private string message;
		private string debugData;

		/// <summary>
		/// Creates new mobile synchronization error
		/// </summary>
		public MobileSyncError()
		{
		}

		/// <summary>
		/// Expects the reader on the Error start tag and returns with it on the Error end tag, or
		/// on an empty &lt;Error/&gt;, so the caller's loop resumes inside the enclosing element.
		/// </summary>
		internal MobileSyncError(XmlTextReader reader)
		{
			Parse(reader);
		}

		private void Parse(XmlTextReader reader)
		{
			// The reader moves once per pass, at the bottom, and the loop ends at the
			// end of the stream.
			while (!reader.EOF)
			{
				if (reader.IsStartElement() && reader.LocalName == "Status" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/autodiscover/mobilesync/responseschema/2006")
				{
					// Status is kept as raw text and is not converted to a number; a missing child
					// leaves its field null.
					status = reader.ReadString();
				}
				else if (reader.IsStartElement() && reader.LocalName == "Message" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/autodiscover/mobilesync/responseschema/2006")
				{
					message = reader.ReadString();
				}
				else if (reader.IsStartElement() && reader.LocalName == "DebugData" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/autodiscover/mobilesync/responseschema/2006")
				{
					debugData = reader.ReadString();
				}
				
				if (reader.LocalName == "Error" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/autodiscover/mobilesync/responseschema/2006" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
				{
					break;
				}

				reader.Read();
			}
		}

		public string Status
		{
			get
			{
				return status;
			}
		}

		public string Message
		{
			get
			{
				return message;
			}
		}

		public string DebugData
		{ 
			get
			{
				return debugData;
			}   
		}
	}
}
