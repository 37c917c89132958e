/*
 * Carries the details of a failed service call in one exception. One constructor takes values
 * already decoded; the other reads a SOAP fault from an XML reader. Both end in ParseXmlMessage,
 * which scans the MessageXml fragment for Value elements to find a retry delay and a primary
 * address. Message is overridden to return the parsed text, and ToString returns only that text
 * when it is set.
 */
using System;
using System.Xml;
using System.Net;
using System.IO;

namespace Independentsoft.Exchange
{
	public class ServiceRequestException : Exception
	{
		private string responseCode;
		private string errorCode;
		private string message;
		private string xmlMessage;

		private int line;
		private int position;
		private string requestBody;
		private string faultCode;
		private string faultString;
		private ServerVersionInfo serverVersionInfo;

		private long backOffMilliseconds;
		private string primaryEmailAddress;

		private ServiceRequestException()
		{
		}

		/// <summary>
		/// The message goes both to the base and to the field. ParseXmlMessage runs last because it
		/// reads the XmlMessage property assigned just before it.
		/// </summary>
		internal ServiceRequestException(string responseCode, string message, string xmlMessage, string requestBody, ServerVersionInfo serverVersionInfo) : base(message)
		{
			this.responseCode = responseCode;
			this.message = message;
			this.xmlMessage = xmlMessage;
			this.requestBody = requestBody;
			this.serverVersionInfo = serverVersionInfo;

			ParseXmlMessage();
		}

		/// <summary>
		/// The web exception becomes InnerException. Its message stays the default until a fault
		/// Message element replaces it during Parse.
		/// </summary>
		internal ServiceRequestException(XmlTextReader reader, string requestBody, WebException webException)
			: base(webException.Message, webException)
		{
			this.requestBody = requestBody;
			this.message = webException.Message;
			Parse(reader);
		}

		/// <summary>
		/// Reads to the end of the document and takes each known element by local name and
		/// namespace. faultcode and faultstring match only with an empty namespace, so they must be
		/// unqualified. Any exception while reading, such as malformed XML or a non-numeric Line,
		/// is swallowed and the fields read so far are kept. The finally block still runs
		/// ParseXmlMessage.
		/// </summary>
		private void Parse(XmlTextReader reader)
		{
			try
			{
				while (reader.Read())
				{
					if (reader.IsStartElement() && reader.LocalName == "ServerVersionInfo" && reader.NamespaceURI == Namespace.Types)//for 500 Error 
					{
						serverVersionInfo = new ServerVersionInfo(reader);
					}
					else if (reader.IsStartElement() && reader.LocalName == "faultcode" && reader.NamespaceURI == "")
					{
						faultCode = reader.ReadString();
					}
					else if (reader.IsStartElement() && reader.LocalName == "faultstring" && reader.NamespaceURI == "")
					{
						faultString = reader.ReadString();
					}
					else if (reader.IsStartElement() && reader.LocalName == "ResponseCode" && reader.NamespaceURI == Namespace.Errors)
					{
						responseCode = reader.ReadString();
					}
					else if (reader.IsStartElement() && reader.LocalName == "Message" && reader.NamespaceURI == Namespace.Errors)
					{
						message = reader.ReadString();
					}
					else if (reader.IsStartElement() && reader.LocalName == "MessageXml" && reader.NamespaceURI == Namespace.Types)
					{
						// ReadOuterXml keeps the MessageXml element itself, so ParseXmlMessage
						// finds the Value elements as its children.
						xmlMessage = reader.ReadOuterXml();
					}
					else if (reader.IsStartElement() && reader.LocalName == "Line" && reader.NamespaceURI == Namespace.Errors)
					{
						string lineText = reader.ReadString();

						if (lineText != null && lineText.Length > 0)
						{
							line = Int32.Parse(lineText);
						}
					}
					else if (reader.IsStartElement() && reader.LocalName == "Position" && reader.NamespaceURI == Namespace.Errors)
					{
						string positionText = reader.ReadString();

						if (positionText != null && positionText.Length > 0)
						{
							position = Int32.Parse(positionText);
						}
					}
					else if (reader.IsStartElement() && reader.LocalName == "ErrorCode" && reader.NamespaceURI == Namespace.Messages)
					{
						errorCode = reader.ReadString();
					}
				}
			}
			catch
			{
			}
			finally
			{
				ParseXmlMessage();
			}
		}

		/// <summary>
		/// Value elements match by local name only, whatever their prefix. Example: &lt;t:Value
		/// Name="BackOffMilliseconds"&gt;1500&lt;/t:Value&gt; sets BackOffMilliseconds to 1500, and
		/// a Value named Primary sets PrimaryEmailAddress. Other names are ignored, and a parse
		/// error leaves both fields at their defaults.
		/// </summary>
		private void ParseXmlMessage()
		{
			try
			{
				if (!String.IsNullOrEmpty(XmlMessage))
				{
					using (StringReader marchalReader = new StringReader(XmlMessage))
					{
						using (XmlReader reader = new XmlTextReader(marchalReader))
						{
							while (reader.Read())
							{
								if (reader.NodeType == XmlNodeType.Element && reader.LocalName == "Value")
								{
									string name = reader.GetAttribute("Name");
									string value = reader.ReadString();

									if (name == "BackOffMilliseconds" && value != null && value.Length > 0)
									{
										backOffMilliseconds = Int64.Parse(value);
									}
									else if (name == "Primary" && value != null && value.Length > 0)
									{
										primaryEmailAddress = value;
									}
								}
							}
						}
					}
				}
			}
			catch
			{
			}
		}

		public override string ToString()
		{
			if (message != null)
			{
				return message.ToString();
			}
			else
			{
				return base.ToString();
			}
		}

		public string FaultCode
		{
			get { return faultCode; }
		}

		public string FaultString
		{
			get { return faultString; }
		}

		public string ResponseCode
		{
			get { return responseCode; }
		}

		public string ErrorCode
		{
			get { return errorCode; }
		}

		public override string Message
		{
			get { return message; }
		}

		public string XmlMessage
		{
			get { return xmlMessage; }
		}

		public int Line
		{
			get { return line; }
		}

		public int Position
		{
			get { return position; }
		}

		public string RequestBody
		{
			get { return requestBody; }
		}

		public ServerVersionInfo ServerVersionInfo
		{
			get { return serverVersionInfo; }
		}

		public long BackOffMilliseconds
		{
			get { return backOffMilliseconds; }
		}

		public string PrimaryEmailAddress
		{
			get { return primaryEmailAddress; }
		}

		/// <summary>
		/// Throws an ErrorServerBusy exception when Next(0, chance) returns 0, so the default
		/// chance of 3 throws about one call in three. The delay is 500 to 2000 ms inclusive,
		/// wrapped in the same MessageXml shape that ParseXmlMessage reads. A chance of 0 or 1
		/// always throws, and a negative chance makes Next throw ArgumentOutOfRangeException.
		/// </summary>
		public static void ThrowRandomServerBusyError(int chance = 3)
		{
			Random random = new Random();

			if (random.Next(0, chance) == 0)
			{
				int backOffMilliseconds = random.Next(500, 2001);

				string xmlMessage = String.Format("<t:MessageXml xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\"><t:Value Name=\"BackOffMilliseconds\">{0}</t:Value></t:MessageXml>", backOffMilliseconds);

				throw new ServiceRequestException("ErrorServerBusy", "The server cannot service this request right now. Try again later.", xmlMessage, null, null);
			}
		}
	}
}
