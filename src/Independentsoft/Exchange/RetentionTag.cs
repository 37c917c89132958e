/*
 * Pairs a retention tag value with an IsExplicit flag, reading both from one element (attribute,
 * then text) and writing them back under a t:-prefixed element whose name the caller chooses.
 */
using System;
using System.Xml;

namespace Independentsoft.Exchange
{
	/// <summary>
	/// Represents ID of a retention tag to apply to a folder
	/// </summary>
	public class RetentionTag
	{
		private bool isExplicit;
		private string value;

		/// <summary>
		/// Initializes a new instance of the RetentionTag class.
		/// </summary>
		public RetentionTag()
		{
		}

		/// <summary>
		/// Initializes a new instance of the RetentionTag class.
		/// </summary>
		/// <param name="value">Specifies the GUID of a retention tag.</param>
		/// <param name="isExplicit">Specifies if the retention tag is inherited by child folders.</param>
		public RetentionTag(string value, bool isExplicit)
		{
			this.value = value;
			this.isExplicit = isExplicit;
		}

		internal RetentionTag(XmlTextReader reader)
		{
			Parse(reader);
		}

		private void Parse(XmlTextReader reader)
		{
			string explicitString = reader.GetAttribute("IsExplicit");

			if(explicitString != null && explicitString.Length > 0)
			{
				// Only a case-insensitive true sets the flag; other non-empty text gives false.
				isExplicit = explicitString.ToLower() == "true" ? true : false;
			}

			// Taken after the attribute because ReadString moves the reader off the element.
			value = reader.ReadString();
		}

		internal string ToXml(string localName)
		{
			string isExplicitString = "";
			
			if(isExplicit)
			{
				isExplicitString = isExplicitString + " IsExplicit=\"true\"";
			}
			else
			{
				isExplicitString = isExplicitString + " IsExplicit=\"false\"";
			}

			// Example: value "x", isExplicit true and localName "PolicyTag" give <t:PolicyTag
			// IsExplicit="true">x</t:PolicyTag>; the flag is always written, in lower case, and
			// the value is escaped.
			return "<t:" + localName + isExplicitString + ">" + Util.EncodeEscapeCharacters(value) + "</t:" + localName + ">";
		}

		/// <summary>
		/// Gets or sets value that indicates if the retention tag is inherited by child folders.
		/// </summary>
		public bool IsExplicit
		{
			get{return isExplicit;}
			set{isExplicit = value;}
		}

		/// <summary>
		/// Gets or sets the GUID of a retention tag.
		/// </summary>
		public string Value
		{
			get{return value;}
			set{this.value = value;}
		}
	}
}
