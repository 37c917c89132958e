using System;
using System.Xml;

namespace Independentsoft.Exchange
{
	/// <summary>
	/// Represents a folder identifier.
	/// </summary> 
	public class FolderId : Id
	{
        /// <summary>
        /// Initializes a new instance of the FolderId class.
        /// </summary>
		public FolderId()
		{
		}

        /// <summary>
        /// Initializes a new instance of the FolderId class.
        /// </summary>
        /// <param name="id">Identifies a folder.</param>
        public FolderId(string id)
		{
			this.id = id;	
		}

        /// <summary>
        /// Initializes a new instance of the FolderId class.
        /// </summary>
        /// <param name="id">Identifies a folder.</param>
        /// <param name="changeKey">Identifies a specific version of a folder.</param>
		public FolderId(string id, string changeKey)
		{
			this.id = id;
			this.changeKey = changeKey;
		}

		internal FolderId(XmlTextReader reader, string startLocalName)
        {
			Parse(reader, startLocalName);
		}

		/// <summary>
		/// Reads both attributes while the reader is still on the start element, then advances
		/// until the matching end element, or stops at once if the element is empty, so the caller
		/// resumes after this folder ID.
		/// </summary>
		private void Parse(XmlTextReader reader, string startLocalName)
		{
			id = reader.GetAttribute("Id");
			changeKey = reader.GetAttribute("ChangeKey");

			while(true)
			{
				// Matches on both local name and the types namespace, so a same-named element from
				// another namespace does not end the loop.
				if(reader.LocalName == startLocalName && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
				    break;
				}

				reader.Read();
			}	
		}

		internal virtual string ToXml()
        {
			return ToXml("t:FolderId");
		}

		internal string ToXml(string localName)
        {
			string folderIdXml = "";

            // A null id or change key is left out of the element entirely rather than written as
            // an empty attribute.
            if (id != null)
            {
				folderIdXml += " Id=\"" + id + "\"";
			}

            if (changeKey != null)
            {
				folderIdXml += " ChangeKey=\"" + changeKey + "\"";
			}

            // Always self-closing, for example <t:FolderId Id="a" ChangeKey="b"/>.
            return "<" + localName + folderIdXml + "/>";
        }

		/// <summary>
		/// Returns a String that represents the current FolderId.
		/// </summary>
		/// <returns>A String that represents the current FolderId.</returns>
		public override string  ToString()
        {
            // Without an id, falls back to the default text of the base type.
            if (id != null)
            {
				return Id;
			}

            return base.ToString();
        }

		/// <summary>
		/// Identifies a folder.
		/// </summary>
		public virtual string Id
        {
			set
            {
				this.id = value;
			}

			get
            {
				return this.id;
			}
		}
	}
}
