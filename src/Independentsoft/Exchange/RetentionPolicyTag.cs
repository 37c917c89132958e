/*
 * Holds one retention tag and converts it between two XML shapes. The single-argument constructor
 * reads the element-per-field form, with children such as DisplayName and RetentionPeriod in the
 * types namespace, up to the RetentionPolicyTag end tag. The two-argument constructor reads the
 * attribute form used inside retention settings. There the element name (PolicyTag, ArchiveTag or
 * DefaultArchiveTag) sets the archive flags, and a nested ContentSettings supplies period and
 * action. ToXml writes only the attribute form, so values read from the element form come out as
 * attributes.
 */
using System;
using System.Xml;

namespace Independentsoft.Exchange
{
	/// <summary>
	/// Represents a folder retention settings.
	/// </summary>
	public class RetentionPolicyTag
	{
		private string displayName;
		private string id;
		private int period;
		/// <summary>
		/// Stays All unless a parsed Type value replaces it; ToXml always writes it.
		/// </summary>
		private ElcFolderType type = ElcFolderType.All;
		private RetentionAction retentionAction = RetentionAction.None;
		private string description;
		private bool isVisible;
		/// <summary>
		/// isArchive and isDefaultArchive together choose the element name ToXml writes; isArchive
		/// is checked first.
		/// </summary>
		private bool isArchive;
		private bool isDefaultArchive;
		private bool optedInto;

		private string objectGuid;
		private bool mustDisplayDescription;
		/// <summary>
		/// Only the attribute-form parser fills this; when it is null ToXml writes period and action
		/// in a new content settings element, or an empty element body when neither is set.
		/// </summary>
		private ContentSettings contentSettings;


		/// <summary>
		/// Initializes a new instance of the RetentionPolicyTag class.
		/// </summary>
		public RetentionPolicyTag()
		{
		}

		/// <summary>
		/// The reader must sit on or before the RetentionPolicyTag start element; parsing leaves it
		/// on the matching end tag or empty element.
		/// </summary>
		internal RetentionPolicyTag(XmlTextReader reader)
		{
			Parse(reader);
		}

		private void Parse(XmlTextReader reader)
		{  
			// Each pass inspects the current node, then advances one node; the loop ends only on
			// the RetentionPolicyTag end tag or an empty RetentionPolicyTag element in the types
			// namespace.
			while(true)
			{
				if (reader.IsStartElement() && reader.LocalName == "DisplayName" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
					displayName = reader.ReadString();
				}
				else if (reader.IsStartElement() && reader.LocalName == "RetentionId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					id = reader.ReadString();
				}
				else if (reader.IsStartElement() && reader.LocalName == "RetentionPeriod" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
                    string attribute = reader.ReadString();

                    if (attribute != null && attribute.Length > 0)
                    {
                        // int.Parse uses the current culture; "30" gives 30, and text that is not
                        // a whole number throws FormatException.
                        period = int.Parse(attribute);
                    }
				}
				else if (reader.IsStartElement() && reader.LocalName == "Type" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					string typeString = reader.ReadString();

                    if (typeString != null && typeString.Length > 0)
                    {
                        type = EnumUtil.ParseElcFolderType(typeString);
                    }
				}
				else if (reader.IsStartElement() && reader.LocalName == "RetentionAction" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					string action = reader.ReadString();

                    if (action != null && action.Length > 0)
                    {
                        retentionAction = EnumUtil.ParseRetentionAction(action);
                    }
				}
				else if (reader.IsStartElement() && reader.LocalName == "Description" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					description = reader.ReadString();
				}
				else if (reader.IsStartElement() && reader.LocalName == "IsVisible" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					string isVisibleString = reader.ReadString();
					
					if(isVisibleString != null && isVisibleString.Length > 0)
					{
						// bool.Parse accepts true or false in any letter case and throws
						// FormatException on anything else, unlike the attribute parser below,
						// which maps every other value to false.
						isVisible = bool.Parse(isVisibleString);
					}

				}
				else if (reader.IsStartElement() && reader.LocalName == "OptedInto" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					string optedIntoString = reader.ReadString();
					
					if(optedIntoString != null && optedIntoString.Length > 0)
					{
						optedInto = bool.Parse(optedIntoString);
					}
				}
				else if (reader.IsStartElement() && reader.LocalName == "IsArchive" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					string isArchiveString = reader.ReadString();
					
					if(isArchiveString != null && isArchiveString.Length > 0)
					{
						isArchive = bool.Parse(isArchiveString);
					}
				}

				if(reader.LocalName == "RetentionPolicyTag" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
				{
					if(reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement)
						break;
				}
				
				reader.Read();
			}
		}

        /// <summary>
        /// Called with the name of the element the reader is on, which also names the end tag that
        /// stops parsing.
        /// </summary>
        internal RetentionPolicyTag(XmlTextReader reader, string startLocalName)
		{
			Parse(reader, startLocalName);
		}

        private void Parse(XmlTextReader reader, string startLocalName)
        {
            // Recording the element name in the flags lets ToXml write back the same element;
            // PolicyTag sets neither flag.
            if (startLocalName == "ArchiveTag")
            {
                isArchive = true;
            }
            else if (startLocalName == "DefaultArchiveTag")
            {
                isDefaultArchive = true;
            }

            // A missing attribute leaves the field null, and ToXml then omits it.
            objectGuid = reader.GetAttribute("ObjectGuid");
            id = reader.GetAttribute("Guid");
            displayName = reader.GetAttribute("Name");
            description = reader.GetAttribute("Comment");

            string typeString = reader.GetAttribute("Type");
            string mustDisplayDescriptionString = reader.GetAttribute("MustDisplayComment");
            string isVisibleString = reader.GetAttribute("IsVisible");
            string optedIntoString = reader.GetAttribute("OptedInto");

            if (typeString != null && typeString.Length > 0)
            {
                type = EnumUtil.ParseElcFolderType(typeString);
            }

            if (mustDisplayDescriptionString != null && mustDisplayDescriptionString.Length > 0)
            {
                // Case-insensitive match on true; any other non-empty value, e.g. "yes", becomes
                // false without an error.
                mustDisplayDescription = mustDisplayDescriptionString.ToLower() == "true" ? true : false;
            }

            if (isVisibleString != null && isVisibleString.Length > 0)
            {
                isVisible = isVisibleString.ToLower() == "true" ? true : false;
            }

            if (optedIntoString != null && optedIntoString.Length > 0)
            {
                optedInto = optedIntoString.ToLower() == "true" ? true : false;
            }

            while (true)
            {
                // Matched by local name alone, in any namespace. Period and action are copied out
                // of the parsed settings; later changes through the Period or RetentionAction
                // setters are passed on to contentSettings.
                if (reader.IsStartElement() && reader.LocalName == "ContentSettings")
                {
                    contentSettings = new ContentSettings(reader);
                    period = contentSettings.Period;
                    retentionAction = contentSettings.RetentionAction;
                }

                // Unlike the element-form loop, this end check compares only the local name, not
                // the namespace.
                if (reader.LocalName == startLocalName)
                {
                    if (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement)
                        break;
                }

                reader.Read();
            }
        }

        internal string ToXml()
		{
			string startLocalName = "PolicyTag";

            // When both flags are true, isArchive wins and ArchiveTag is written.
            if (isArchive)
            {
                startLocalName = "ArchiveTag";
            }
            else if (isDefaultArchive)
            {
                startLocalName = "DefaultArchiveTag";
            }

            string retval = "<" + startLocalName;

            if (objectGuid != null)
            {
                // Each string attribute is escaped before it goes between the quotes.
                retval = retval + " ObjectGuid=\"" + Util.EncodeEscapeCharacters(objectGuid) + "\"";
            }

            if (id != null)
            {
                retval = retval + " Guid=\"" + Util.EncodeEscapeCharacters(id) + "\"";
            }

            if (displayName != null)
            {
                retval = retval + " Name=\"" + Util.EncodeEscapeCharacters(displayName) + "\"";
            }

            if (description != null)
            {
                retval = retval + " Comment=\"" + Util.EncodeEscapeCharacters(description) + "\"";
            }

            // Type is always present, falling back to All when never set.
            retval = retval + " Type=\"" + EnumUtil.ParseElcFolderType(type) + "\"";

            // Booleans are always written, capitalised as True or False; the attribute parser
            // reads either case back.
            if (mustDisplayDescription)
            {
                retval = retval + " MustDisplayComment=\"True\""; 
            }
            else
            {
                retval = retval + " MustDisplayComment=\"False\"";
            }

            if (isVisible)
            {
                retval = retval + " IsVisible=\"True\"";
            }
            else
            {
                retval = retval + " IsVisible=\"False\"";
            }

            if (optedInto)
            {
                retval = retval + " OptedInto=\"True\"";
            }
            else
            {
                retval = retval + " OptedInto=\"False\"";
            }

            // The start tag is always followed by an explicit end tag. Example: isArchive true, id
            // "abc" and nothing else set give an ArchiveTag element with Guid="abc", Type,
            // MustDisplayComment="False", IsVisible="False" and OptedInto="False" attributes and
            // no body.
            retval = retval + " >";

            if (contentSettings != null)
            {
                // Period and RetentionAction reach the output through the content settings; with
                // no content settings they are written in new ones when either is set.
                retval = retval + contentSettings.ToXml();
            }
            else if (period > 0 || retentionAction != RetentionAction.None)
            {
                retval = retval + new ContentSettings { Period = period, RetentionAction = retentionAction }.ToXml();
            }

            retval = retval + "</" + startLocalName + ">"; 

			return retval;
		}

		/// <summary>
		/// Gets the folder settings display name. If not null, it must not be empty.
		/// </summary>
		public string DisplayName
		{
			get{return displayName;}
			set{displayName = value;}
		}

		/// <summary>
		///  Gets or sets the retention Tag identifier.
		/// </summary>
		public string Id
		{
			get{return id;}
			set{id = value;}
		}

		/// <summary>
		/// Gets or sets the number of days before the action specified in the RetentionAction property is taken.
		/// </summary>
		public int Period
		{
			get{return period;}
			// Changing this also updates ContentSettings, which is what ToXml serialises.
			set{period = value; if (contentSettings != null) contentSettings.Period = value;}
		}

        /// <summary>
        /// Gets or sets the the type of folder to which the retention settings apply.
        /// </summary>
        public ElcFolderType Type
		{
			get{return type;}
			set{type = value;}
		}

		/// <summary>
		/// Gets or sets the the action to take on the aging item after the number of days specified in the Period property has passed.
		/// </summary>
		public RetentionAction RetentionAction
		{
			get{return retentionAction;}
			set{retentionAction = value; if (contentSettings != null) contentSettings.RetentionAction = value;}
		}

		/// <summary>
		/// Gets or sets the the description of the retention settings. It can have a maximum length of 255 characters. Set this property to an empty string ("") to remove the description.
		/// </summary>
		public string Description
		{
			get{return description;}
			set{description = value;}
		}

		/// <summary>
		/// Gets or sets value that indicates whether the retention Tag is visible in the public folder View menu.
		/// </summary>
		public bool IsVisible
		{
			get{return isVisible;}
			set{isVisible = value;}
		}

		/// <summary>
		/// Gets or sets value that indicates whether the retention Tag is an archive Tag.
		/// </summary>
		public bool IsArchive
		{
			get{return isArchive;}
			set{isArchive = value;}
		}

        /// <summary>
        /// Gets or sets value that indicates whether the retention Tag is a default archive Tag.
		/// </summary>
        public bool IsDefaultArchive
        {
            get { return isDefaultArchive; }
            set { isDefaultArchive = value; }
        }

        /// <summary>
		/// Gets or sets value that indicates whether the retention Tag is optedInto.
		/// </summary>
		public bool OptedInto
        {
            get { return optedInto; }
            set { optedInto = value; }
        }

        /// <summary>
        /// Gets or sets the POL (Policy Object Language) object that identifies the policy to which the retention Tag belongs.
        /// </summary>
        public string ObjectGuid
        {
            get { return objectGuid; }
            set { objectGuid = value; }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the Description property value can be modified by a user.
        /// </summary>
        public bool MustDisplayDescription
        {
            get { return mustDisplayDescription; }
            set { mustDisplayDescription = value; }
        }

        /// <summary>
        /// Gets or sets the retention tag label and retention action behaviors defined by a SetTag policy. 
        /// </summary>
        public ContentSettings ContentSettings
        {
            get { return contentSettings; }
            // Replacing the settings object changes ToXml output but leaves the Period and
            // RetentionAction fields as they were.
            set { contentSettings = value; }
        }
	}
}
