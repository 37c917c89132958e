/*
 * Represents a sticky note item: it sets the note item class and holds note window geometry,
 * colors and contacts on top of the base Item fields. A note either comes from a generic Item
 * through the internal copying constructor or is built in code. ToCreateXml then writes the
 * <t:Item> body for a create request: standard elements first, then display name, comment and note
 * settings as extended properties, then any user extended properties, and finally the flag,
 * retention and archive tags and the retention date.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Independentsoft.Exchange
{
	/// <summary>
	/// Represents a Note object.
	/// </summary>  
	public class Note : Item
	{
		public Note()
		{
            // Both the parameterless and the subject constructors set this class. The MimeContent
            // constructor does not, so there the class comes from whatever the base Item
            // constructor leaves.
            ItemClass = "IPM.StickyNote";
		}

		public Note(string subject) : this()
		{
            this.subject = subject;
		}

		public Note(MimeContent mimeContent)
        {
            this.mimeContent = mimeContent;
		}
        
        /// <summary>
        /// Moves each listed field of a generic Item onto a new Note, so an item read from the
        /// server can be handled as a note. A field of Item that is not named here is left at its
        /// default on the Note.
        /// </summary>
        internal Note(Item item)    
        {
            attachments = item.attachments;
            body = item.body;
            categories = item.categories;
            createdTime = item.createdTime;
            culture = item.culture;
            displayName = item.displayName;
            effectiveRights = item.effectiveRights;
            entryId = item.entryId;
            extendedProperties = item.extendedProperties;
            hasAttachments = item.hasAttachments;
            itemId = item.itemId;
            importance = item.importance;
            itemClass = item.itemClass;
            lastModifierName = item.lastModifierName;
            lastModifiedTime = item.lastModifiedTime;
            searchKey = item.searchKey;
            bodyHtmlText = item.bodyHtmlText;
            bodyPlainText = item.bodyPlainText;
            mimeContent = item.mimeContent;
            noteColor = item.noteColor;
            noteHeight = item.noteHeight;
            noteLeft = item.noteLeft;
            noteTop = item.noteTop;
            noteWidth = item.noteWidth;
            noteContacts = item.noteContacts;
            noteIconColor = item.noteIconColor;
            parentId = item.parentId;
            sensitivity = item.sensitivity;
            size = item.size;
            subject = item.subject;
            isAssociated = item.isAssociated;
            webClientEditFormQueryString = item.webClientEditFormQueryString;
            webClientReadFormQueryString = item.webClientReadFormQueryString;
            conversationId = item.conversationId;
            storeEntryId = item.storeEntryId;
            uniqueBody = item.uniqueBody;
            comment = item.comment;
        }

        /// <summary>
        /// Writes each optional element only when it has a value: not null, not None, a non-empty
        /// list, or a number above zero. The order of the appends sets the element order of the
        /// output.
        /// </summary>
        internal override string ToCreateXml()
        {
            string value = "<t:Item>";

            if (mimeContent != null)
            {
                value += mimeContent.ToXml();
            }

            if (itemClass != null)
            {
                value += ("<t:ItemClass>" + Util.EncodeEscapeCharacters(itemClass) + "</t:ItemClass>");
            }             

            if (subject != null)
            {
                value += ("<t:Subject>" + Util.EncodeEscapeCharacters(subject) + "</t:Subject>");
            }
            
            if (sensitivity != Sensitivity.None)
            {
                value += ("<t:Sensitivity>" + EnumUtil.ParseSensitivity(sensitivity) + "</t:Sensitivity>");
            }

            if (body != null)
            {
                value += body.ToXml();
            }
            
            // Null entries are skipped. A list holding only nulls still produces an empty
            // <t:Categories></t:Categories>.
            if (categories.Count > 0)
            {
                value += "<t:Categories>";

                for (int i = 0; i < categories.Count; i++)
                {
                    if (categories[i] != null)
                    {
                        value += ("<t:String>" + Util.EncodeEscapeCharacters(categories[i]) + "</t:String>");
                    } 
                }
                value += "</t:Categories>";
            } 

            if (importance != Importance.None)
            {
                value += ("<t:Importance>" + EnumUtil.ParseImportance(importance) + "</t:Importance>");
            }

            // The display name and the comment are sent as MAPI extended properties,
            // PR_DISPLAY_NAME and PR_COMMENT, rather than as standard elements.
            if (displayName != null)
            {
                ExtendedProperty extendedProperty = new ExtendedProperty(MapiPropertyTag.PR_DISPLAY_NAME, displayName);
                value += extendedProperty.ToString();            
            }

            if (comment != null)
            {
                ExtendedProperty extendedProperty = new ExtendedProperty(MapiPropertyTag.PR_COMMENT, comment);
                value += extendedProperty.ToString();
            }

            // Geometry is written only when it is positive. A note placed at position 0, or with a
            // negative coordinate, sends nothing for that value and gets the server's default.
            if (noteWidth > 0)
            {
                ExtendedProperty extendedProperty = new ExtendedProperty(NotePropertyPath.Width, (long)noteWidth);
                value += extendedProperty.ToString();
            }

            if (noteHeight > 0)
            {
                ExtendedProperty extendedProperty = new ExtendedProperty(NotePropertyPath.Height, (long)noteHeight);
                value += extendedProperty.ToString();
            }

            if (noteLeft > 0)
            {
                ExtendedProperty extendedProperty = new ExtendedProperty(NotePropertyPath.Left, (long)noteLeft);
                value += extendedProperty.ToString();
            }

            if (noteTop > 0)
            {
                ExtendedProperty extendedProperty = new ExtendedProperty(NotePropertyPath.Top, (long)noteTop);
                value += extendedProperty.ToString();
            }
            if (noteColor != NoteColor.None)
            {
                ExtendedProperty extendedProperty = new ExtendedProperty(NotePropertyPath.Color, EnumUtil.ParseNoteColor(noteColor));
                value += extendedProperty.ToString();
            }

            if (noteContacts.Count > 0)
            {
                ExtendedProperty extendedProperty = new ExtendedProperty(NotePropertyPath.Contacts, noteContacts);
                value += extendedProperty.ToString();
            }

            if (noteIconColor != NoteColor.None)
            {
                // The text from EnumUtil.ParseNoteColor must be an integer, or Int32.Parse throws.
                // 768 is added to it before it is stored in PR_ACTION, so "2", for example, is
                // written as 770.
                int tempColor = (Int32.Parse(EnumUtil.ParseNoteColor(noteIconColor)) + 768);
                ExtendedProperty extendedProperty = new ExtendedProperty(MapiPropertyTag.PR_ACTION, (long)tempColor);
                value += extendedProperty.ToString();
            }

            // User extended properties follow the built-in ones in the order they were added.
            for (int i = 0; i < extendedProperties.Count; i++)
            {
                 value += extendedProperties[i].ToString();
            }

            if (flag != null)
            {
                value += flag.ToXml();
            }

            if (retentionTag != null)
            {
                value += retentionTag.ToXml("PolicyTag");
            }

            if (archiveTag != null)
            {
                value += archiveTag.ToXml("ArchiveTag");
            }

            // The retention date is written only when set, that is, later than MinValue. It is
            // sent as UTC with milliseconds and a Z suffix.
            if (retentionDate.CompareTo(DateTime.MinValue) > 0)
            {
                value += ("<t:RetentionDate>" + retentionDate.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture) + "</t:RetentionDate>");
            }

            value += "</t:Item>";
            
            return value;
        }

        /// <summary>
        /// Returns the subject when there is one, and otherwise falls back to the base item's text.
        /// </summary>
        public override string ToString()
        {
            if (subject != null)
            {
                return subject;
            }
          
            return base.ToString();
        }
        
        /// <summary>
        /// The width of the note window.
        /// </summary>
        public int Width
        {
            get
            {
                return noteWidth;
            }
            set
            {
                noteWidth = value;
            }
        }

        /// <summary>
        /// The height of the note window.
        /// </summary>
        public int Height
        {
            get
            {
                return noteHeight;
            }
            set
            {
                noteHeight = value;
            }
        }

        /// <summary>
        /// The horizontal screen position of the lefthand edge of the note window.
        /// </summary>
        public int Left
        {
            get
            {
                return noteLeft;
            }
            set
            {
                noteLeft = value;
            }
        }

        /// <summary>
        /// The vertical screen position of the top edge of the note window.
        /// </summary>
        public int Top
        {
            get
            {
                return noteTop;
            }
            set
            {
                noteTop = value;
            }
        }

        /// <summary>
        /// The color of the note background.
        /// </summary>
        public NoteColor Color
        {
            get
            {
                return noteColor;
            }
            set
            {
                noteColor = value;
            }
        }

        /// <summary>
        /// The contact information associated with the note. Contact information is also include in the text of the note.
        /// </summary>
        public IList<string> Contacts
        {
            get
            {
                return noteContacts;
            }
        }

        /// <summary>
        /// The color of the note icon.
        /// </summary>
        public NoteColor IconColor
        {
            get
            {
                return noteIconColor;
            }
            set
            {
                noteIconColor = value;
            }
        }
    }
}
