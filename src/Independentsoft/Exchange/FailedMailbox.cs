/*
 * Reads one failed-mailbox entry from a reply, taking the mailbox, the numeric error code, the
 * error message and the archive flag from child elements until the FailedMailbox end tag. Every
 * field is read-only afterwards, and ToString shows the mailbox when one was read.
 */
using System.Xml;

namespace Independentsoft.Exchange
{
	public class FailedMailbox
	{
		private string mailbox;
		private int errorCode;
		private string errorMessage;
		private bool isArchive;

		/// <summary>
		/// Leaves every field at its default: null strings, a zero error code and a false archive
		/// flag.
		/// </summary>
		public FailedMailbox()
		{

		}

		internal FailedMailbox(XmlTextReader reader)
		{
			Parse(reader);
		}

		private void Parse(XmlTextReader reader)
		{
            while (true)
            {
                if (reader.IsStartElement("Mailbox", "http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    this.mailbox = reader.ReadString();
                }
                else if (reader.IsStartElement("ErrorCode", "http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    string errorCodeValue = reader.ReadString();

                    if (errorCodeValue != null && errorCodeValue.Length > 0)
                    {
                        // An ErrorCode of 42 gives 42. An empty value keeps zero, and a
                        // non-numeric one makes int.Parse throw FormatException.
                        this.errorCode = int.Parse(errorCodeValue);
                    }
                }
                else if (reader.IsStartElement("ErrorMessage", "http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    this.errorMessage = reader.ReadString();
                }
                else if (reader.IsStartElement("IsArchive", "http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    string isArchiveValue = reader.ReadString();
                    if (isArchiveValue != null && isArchiveValue.Length > 0)
                    {
                        // bool.Parse accepts true or false in any case; a 1 or 0 throws
                        // FormatException.
                        this.isArchive = bool.Parse(isArchiveValue);
                    }
                }

                if (reader.LocalName == "FailedMailbox" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }
        }

        public override string ToString()
		{
			if(mailbox != null)
			{
				return mailbox;
			}
			
			// Without a mailbox, this falls back to Object.ToString, which returns the type's full
			// name.
			return base.ToString ();
		}

		public string Mailbox
		{
			get{return mailbox;}
		}

		public int ErrorCode
		{
			get{return errorCode;}
		}

		public string ErrorMessage
		{
			get{return errorMessage;}
		}

		public bool IsArchive
		{
			get{return isArchive;}
		}
	}
}
