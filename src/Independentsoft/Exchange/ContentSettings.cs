using System.Xml;

namespace Independentsoft.Exchange
{
	/// <summary>
	/// Represents content settings of a retention policy.
	/// </summary>
	public class ContentSettings
	{
		private string id;
		private int period;
		private string messageClass;
		private RetentionAction retentionAction = Independentsoft.Exchange.RetentionAction.None;

		/// <summary>
		/// Initializes a new instance of the ContentSettings class.
		/// </summary>
		public ContentSettings()
		{
		}

		internal ContentSettings(XmlTextReader reader)
		{
			Parse(reader);
		}

		private void Parse(XmlTextReader reader)
		{
			// Attributes are read from the reader's current element, so the reader must already be
			// positioned on ContentSettings. Missing attributes leave id and messageClass null.
			id = reader.GetAttribute("Guid");
			messageClass = reader.GetAttribute("MessageClass");

			string expiryAgeLimitValue = reader.GetAttribute("ExpiryAgeLimit");
			string retentionActionVal = reader.GetAttribute("RetentionAction");

			// A missing or empty ExpiryAgeLimit leaves period at 0. A non-numeric value throws
			// FormatException from int.Parse and aborts parsing.
			if (expiryAgeLimitValue != null && expiryAgeLimitValue.Length > 0)
			{
				period = int.Parse(expiryAgeLimitValue);
			}

			// A missing or empty RetentionAction leaves the default None in place rather than
			// calling the parser with empty text.
			if (retentionActionVal != null && retentionActionVal.Length > 0)
			{
				retentionAction = EnumUtil.ParseRetentionAction(retentionActionVal);
			}
		}

		internal string ToXml()
		{
			string xml = "<ContentSettings ";

			if (id != null)
			{
				xml = xml + " Guid=\"" + Util.EncodeEscapeCharacters(id) + "\"";
			}

			// Zero or negative periods are left out of the output. An unset period and one read
			// from an absent attribute both round-trip as "no limit".
			if (period > 0)
			{
				xml = xml + " ExpiryAgeLimit=\"" + period.ToString() + "\"";
			}

			if (messageClass != null)
			{
				xml = xml + " MessageClass=\"" + Util.EncodeEscapeCharacters(messageClass) + "\"";
			}

			// RetentionAction is always written, even while it is still None, unlike the other
			// attributes, which are optional.
			xml = xml + " RetentionAction=\"" + EnumUtil.ParseRetentionAction(retentionAction) + "\"";

			xml = xml + " />";

			return xml;
		}
	
		/// <summary>
		/// Gets or sets the content settings Guid.
		/// </summary>
		public string Id
		{
			get{return id;}
			set{id = value;}
		}

		/// <summary>
		/// Gets or sets expiry age limit for the message.
		/// </summary>
		public int Period
		{
			get{return period;}
			set{period = value;}
		}

		/// <summary>
		/// Gets or sets message class.
		/// </summary>
		public string MessageClass
		{
			get{return messageClass;}
			set{messageClass = value;}
		}

		/// <summary>
		/// Gets or sets retention action.
		/// </summary>
		public RetentionAction RetentionAction
		{
			get{return retentionAction;}
			set{retentionAction = value;}
		}
	}
}
