/*
 * Models a journal entry as an item and builds the XML used to create it. The constructors can
 * start blank with item class IPM.Activity, take a subject, wrap MIME content, or copy every field
 * from an already parsed Item so that a general item can be handled as a journal. ToCreateXml
 * writes the standard elements first, then the journal fields as extended properties keyed by
 * JournalPropertyPath, then caller-added extended properties, the flag and retention data. It
 * leaves out any field that still holds its unset value. The properties read and write the journal
 * fields that Item holds.
 */
using System;

namespace Independentsoft.Exchange
{
	public class Journal : Item
	{
		public Journal()
		{
			this.ItemClass = "IPM.Activity";
		}

		/// <summary>
		/// The call to this() runs first, so the item class is already IPM.Activity when the
		/// subject is stored.
		/// </summary>
		public Journal(string subject)
			: this()
		{
			this.subject = subject;
		}		
		
		/// <summary>
		/// This overload does not chain to the parameterless constructor, so the IPM.Activity item
		/// class is not assigned here.
		/// </summary>
		public Journal(MimeContent mimeContent)
		{
			this.mimeContent = mimeContent;
		}

		/// <summary>
		/// Fields are assigned, not cloned. The attachment, category, company and contact lists
		/// therefore end up as the same objects as in the source item, and a change through either
		/// object shows in both.
		/// </summary>
		internal Journal(Item item)
		{
			this.attachments = item.attachments;
			this.body = item.body;
			this.categories = item.categories;
			this.createdTime = item.createdTime;
			this.culture = item.culture;
			this.displayName = item.displayName;
			this.effectiveRights = item.effectiveRights;
			this.entryId = item.entryId;
			this.extendedProperties = item.extendedProperties;
			this.hasAttachments = item.hasAttachments;
			this.itemId = item.itemId;
			this.importance = item.importance;
			this.itemClass = item.itemClass;
			this.journalCommonEndTime = item.journalCommonEndTime;
			this.journalCommonStartTime = item.journalCommonStartTime;
			this.journalCompanies = item.journalCompanies;
			this.journalContacts = item.journalContacts;
			this.journalDuration = item.journalDuration;
			this.journalEndTime = item.journalEndTime;
			this.journalIsPrivate = item.journalIsPrivate;
			this.journalStartTime = item.journalStartTime;
			this.journalType = item.journalType;
			this.journalTypeDescription = item.journalTypeDescription;
			this.lastModifierName = item.lastModifierName;
			this.lastModifiedTime = item.lastModifiedTime;
			this.searchKey = item.searchKey;
			this.bodyHtmlText = item.bodyHtmlText;
			this.bodyPlainText = item.bodyPlainText;
			this.mimeContent = item.mimeContent;
			this.parentId = item.parentId;
			this.sensitivity = item.sensitivity;
			this.size = item.size;
			this.subject = item.subject;
			this.isAssociated = item.isAssociated;
			this.webClientEditFormQueryString = item.webClientEditFormQueryString;
			this.webClientReadFormQueryString = item.webClientReadFormQueryString;
			this.conversationId = item.conversationId;
			this.storeEntryId = item.storeEntryId;
			this.uniqueBody = item.uniqueBody;
			this.comment = item.comment;
		}

		internal override string ToCreateXml()
		{
			// The XML is built by string concatenation, and the element order follows the order of
			// the checks below.
			string xml = "<t:Item>";

			if (this.mimeContent != null)
			{
				xml += this.mimeContent.ToXml();
			}

			if (this.itemClass != null)
			{
				xml += "<t:ItemClass>" + Util.EncodeEscapeCharacters(this.itemClass) + "</t:ItemClass>";
			}

			if (this.subject != null)
			{
				xml = xml + "<t:Subject>" + Util.EncodeEscapeCharacters(this.subject) + "</t:Subject>";
			}

			// Sensitivity.None, like Importance.None further down, marks an unset value and
			// produces no element.
			if (this.sensitivity != Sensitivity.None)
			{
				xml = xml + "<t:Sensitivity>" + EnumUtil.ParseSensitivity(this.sensitivity) + "</t:Sensitivity>";
			}

			if (this.body != null)
			{
				xml += this.body.ToXml();
			}

			// A non-empty list that holds only null entries still writes an empty Categories
			// element, because the null strings are skipped but the wrapper is not.
			if (this.categories.Count > 0)
			{
				xml += "<t:Categories>";
			
				for (int i = 0; i < this.categories.Count; i++)
				{
					if(this.categories[i] != null)
					{
						xml = xml + "<t:String>" + Util.EncodeEscapeCharacters(this.categories[i]) + "</t:String>";
					}
				}

				xml += "</t:Categories>";
			}

			if (this.importance != Importance.None)
			{
				xml = xml + "<t:Importance>" + EnumUtil.ParseImportance(this.importance) + "</t:Importance>";
			}

			// Display name and comment have no element of their own here, so they are sent as MAPI
			// extended properties.
			if (this.displayName != null)
			{
				ExtendedProperty item = new ExtendedProperty(MapiPropertyTag.PR_DISPLAY_NAME, displayName);
				xml += item.ToString();
			}

			if (this.comment != null)
			{
				ExtendedProperty item = new ExtendedProperty(MapiPropertyTag.PR_COMMENT, comment);
				xml += item.ToString();
			}

			// DateTime.MinValue stands for "not set", and only later times are sent. The same test
			// guards the end time and the common start and end times below.
			if (this.journalStartTime.CompareTo(DateTime.MinValue) > 0)
			{
				ExtendedProperty item = new ExtendedProperty(JournalPropertyPath.StartTime, this.journalStartTime);
				xml += item.ToString();
			}

			if (this.journalEndTime.CompareTo(DateTime.MinValue) > 0)
			{
				ExtendedProperty item = new ExtendedProperty(JournalPropertyPath.EndTime, this.journalEndTime);
				xml += item.ToString();
			}

			if (this.journalType != null)
			{
				// Type and description are escaped before they are wrapped in the extended
				// property.
				ExtendedProperty item = new ExtendedProperty(JournalPropertyPath.Type, Util.EncodeEscapeCharacters(this.journalType));
				xml += item.ToString();
			}

			if (this.journalTypeDescription != null)
			{
				ExtendedProperty item = new ExtendedProperty(JournalPropertyPath.TypeDescription, Util.EncodeEscapeCharacters(this.journalTypeDescription));
				xml += item.ToString();
			}

			// A duration of zero or less is left out.
			if (this.journalDuration > 0)
			{
				ExtendedProperty item = new ExtendedProperty(JournalPropertyPath.Duration, this.journalDuration);
				xml += item.ToString();
			}

			// Companies and contacts are each sent as one multi-valued property, and only when the
			// list has entries.
			if (this.journalCompanies.Count > 0)
			{
				ExtendedProperty item = new ExtendedProperty(JournalPropertyPath.Companies, journalCompanies);
				xml += item.ToString();
			}

			if (this.journalContacts.Count > 0)
			{
				ExtendedProperty item = new ExtendedProperty(JournalPropertyPath.Contacts, journalContacts);
				xml += item.ToString();
			}

			// Only true is written. A false value sends nothing, so this XML never clears the
			// flag.
			if (this.journalIsPrivate)
			{
				ExtendedProperty item = new ExtendedProperty(JournalPropertyPath.IsPrivate, "true");
				xml += item.ToString();
			}

			if (this.journalCommonStartTime.CompareTo(DateTime.MinValue) > 0)
			{
				ExtendedProperty item = new ExtendedProperty(JournalPropertyPath.CommonStartTime, this.journalCommonStartTime);
				xml += item.ToString();
			}

			if (this.journalCommonEndTime.CompareTo(DateTime.MinValue) > 0)
			{
				ExtendedProperty item = new ExtendedProperty(JournalPropertyPath.CommonEndTime, this.journalCommonEndTime);
				xml += item.ToString();
			}

			// Extended properties added by the caller are appended after the journal ones, without
			// any filtering.
			for (int i = 0; i < this.extendedProperties.Count; i++)
			{
				xml += this.extendedProperties[i].ToString();
			}

			if (this.flag != null)
			{
				xml += this.flag.ToXml();
			}

			if (this.retentionTag != null)
			{
				xml += this.retentionTag.ToXml("PolicyTag");
			}

			if (this.archiveTag != null)
			{
				xml += this.archiveTag.ToXml("ArchiveTag");
			}

			if (this.retentionDate.CompareTo(DateTime.MinValue) > 0)
			{
				// The date is converted to UTC with millisecond precision and a Z suffix.
				// Invariant culture keeps the digits and separators independent of the thread's
				// culture.
				xml = xml + "<t:RetentionDate>" + retentionDate.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", System.Globalization.CultureInfo.InvariantCulture) + "</t:RetentionDate>";
			}

			xml += "</t:Item>";
			
			return xml;
		}
		
		/// <summary>
		/// Falls back to Item's ToString when there is no subject.
		/// </summary>
		public override string ToString() 
		{
			if(subject != null)
			{
				return subject;
			}

			return base.ToString ();
		}
		
		public DateTime StartTime
		{
			get{return journalStartTime;}
			set{journalStartTime = value;}
		}
		
		public DateTime EndTime
		{
			get{return journalEndTime;}
			set{journalEndTime = value;}
		}
		
		public string Type
		{
			get{return journalType;}
			set{journalType = value;}
		}
		
		public string TypeDescription
		{
			get{return journalTypeDescription;}
			set{journalTypeDescription = value;}
		}
		
		public int Duration
		{
			get{return journalDuration;}
			set{journalDuration = value;}
		}
		
		/// <summary>
		/// There is no setter, so callers change companies, and contacts below, by editing the
		/// returned list in place.
		/// </summary>
		public System.Collections.Generic.IList<string> Companies
		{
			get{return journalCompanies;}
		}
		
		public System.Collections.Generic.IList<string> Contacts
		{
			get{return journalContacts;}
		}
		
		public bool IsPrivate
		{
			get{return journalIsPrivate;}
			set{journalIsPrivate = value;}
		}
		
		public DateTime CommonStartTime
		{
			get{return journalCommonStartTime;}
			set{journalCommonStartTime = value;}
		}
		
		public DateTime CommonEndTime
		{
			get{return journalCommonEndTime;}
			set{journalCommonEndTime = value;}
		}
	}
}
