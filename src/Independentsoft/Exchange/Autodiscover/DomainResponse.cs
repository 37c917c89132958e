/*
 * Holds one DomainResponse element from a domain-settings reply: its error code and message,
 * redirect target, and the lists of DomainSetting and DomainSettingError objects found inside it.
 * The internal constructor fills these by pulling nodes from a shared XmlTextReader, hands each
 * setting or error element to that type's own parser, and stops on the closing DomainResponse tag.
 * The public constructor leaves every field at its default and both lists empty.
 */
using System.Xml;
using System.Collections.Generic;

namespace Independentsoft.Exchange.Autodiscover
{
	public class DomainResponse
	{
		private ErrorCode errorCode;
		private string errorMessage;
		private string redirectTarget;
		private IList<DomainSettingError> domainSettingErrors = new List<DomainSettingError>();
		private IList<DomainSetting> domainSettings = new List<DomainSetting>();

		public DomainResponse()
		{
		}

		internal DomainResponse(XmlTextReader reader)
		{
			Parse(reader);
		}

		/// <summary>
		/// Expects the reader to be on or inside a DomainResponse element. It leaves the reader on
		/// that element's end tag, or on the element itself when it is empty, so the caller
		/// continues from there. ReadString stops on each simple child's end tag before the next
		/// Read.
		/// </summary>
		private void Parse(XmlTextReader reader)
		{
			while (true)
			{
				if (reader.IsStartElement() && reader.LocalName == "ErrorCode" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/2010/Autodiscover")
				{
					string value = reader.ReadString();

					if (value != null && value.Length > 0)
					{
						// An empty ErrorCode element is not parsed and leaves errorCode at its
						// default value.
						errorCode = EnumUtil.ParseErrorCode(value);
					}
				}
				else if (reader.IsStartElement() && reader.LocalName == "ErrorMessage" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/2010/Autodiscover")
				{
					errorMessage = reader.ReadString();
				}
				else if (reader.IsStartElement() && reader.LocalName == "RedirectTarget" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/2010/Autodiscover")
				{
					redirectTarget = reader.ReadString();
				}
				else if (reader.IsStartElement() && reader.LocalName == "DomainSettingErrors" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/2010/Autodiscover")
				{
					// An empty DomainSettingErrors element breaks on the first pass through
					// IsEmptyElement and adds nothing; otherwise error items are collected until
					// the matching end tag.
					while (true)
					{
						if (reader.IsStartElement() && reader.LocalName == "DomainSettingError" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/2010/Autodiscover")
						{
							DomainSettingError setting = new DomainSettingError(reader);
							domainSettingErrors.Add(setting);
						}

						if (reader.LocalName == "DomainSettingErrors" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/2010/Autodiscover" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
						{
							break;
						}

						reader.Read();
					}
				}
				else if (reader.IsStartElement() && reader.LocalName == "DomainSettings" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/2010/Autodiscover")
				{
					while (true)
					{
						if (reader.IsStartElement() && reader.LocalName == "DomainSetting" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/2010/Autodiscover")
						{
							DomainSetting setting = new DomainSetting(reader);
							domainSettings.Add(setting);
						}

						if (reader.LocalName == "DomainSettings" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/2010/Autodiscover" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
						{
							break;
						}

						reader.Read();
					}
				}

				if (reader.LocalName == "DomainResponse" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/2010/Autodiscover" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
				{
					break;
				}

				reader.Read();
			}
		}

		public ErrorCode ErrorCode
		{
			get { return errorCode; }
		}

		public string ErrorMessage
		{
			get { return errorMessage; }
		}

		public string RedirectTarget
		{
			get { return redirectTarget; }
		}

		public IList<DomainSettingError> DomainSettingErrors
		{
			get { return domainSettingErrors; }
		}

		public IList<DomainSetting> DomainSettings
		{
			get { return domainSettings; }
		}
	}
}
