/*
 * Holds contacts in an indexable list, and reads one contact's names, links, addresses and phone
 * numbers from an Exchange types XML stream. ContactCollection is a thin typed layer over an
 * ArrayList: every member forwards to that list, and entries are cast back to Contact on the way
 * out. ContactEntity is filled by a single forward pass of an XmlTextReader, started by its
 * internal constructor, which stops at the end of the enclosing Contact element. The parsed values
 * are then exposed through read-only properties. The two classes share no state.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Independentsoft.Exchange
{
	/// <summary>
	/// Typed collection of Contact objects backed by a non-generic ArrayList. It reports itself as
	/// unsynchronized, so callers must lock on their own when they share it across threads.
	/// </summary>
	public class ContactCollection : System.Collections.ICollection
	{
		public ContactCollection()
		{			
		}

		/// <summary>
		/// Returns the zero-based index at which the contact was appended, which equals the old
		/// Count. A null contact is stored like any other entry.
		/// </summary>
		public int Add(Contact contact)
		{
			return list.Add(contact);
		}

		/// <summary>
		/// Appends the array's entries in their array order. The entries themselves are not checked
		/// for null.
		/// </summary>
		public void Add(Contact[] contact)
        {
            for (int i = 0; i < contact.Length; i++)
            {
                list.Add(contact[i]);
            }
        }

        public void Add(ContactCollection collection)
        {
            // Count is read once, before the loop starts. Passing this collection to itself
            // therefore appends each existing item once (3 items become 6), rather than chasing
            // the growing list.
            for (int i = 0, count = collection.Count; i < count; i++)
            {
                list.Add(collection[i]);
            }
        }

		/// <summary>
		/// Index may equal Count, which appends. Any index outside 0..Count throws from ArrayList.
		/// </summary>
		public void Insert(int index, Contact contact)
		{
			list.Insert(index, contact);
		}

		/// <summary>
		/// Removes only the first entry that Equals the contact. A contact that is not present is
		/// ignored.
		/// </summary>
		public void Remove(Contact contact)
		{
			list.Remove(contact);
		}

		public void RemoveAt(int index)
		{
			list.RemoveAt(index);
		}

        /// <summary>
        /// Removes count entries starting at index. The whole range must lie within 0..Count.
        /// </summary>
        public void RemoveRange(int index, int count)
        {
            list.RemoveRange(index, count);
        }

        public void Clear()
		{
			list.Clear();
		}

		/// <summary>
		/// Matching uses Equals, so the answer depends on how Contact defines equality.
		/// </summary>
		public bool Contains(Contact contact)
		{
			return list.Contains(contact);
		}

		/// <summary>
		/// Returns -1 when the contact is absent.
		/// </summary>
		public int IndexOf(Contact contact)
		{
			return list.IndexOf(contact);
		}

		/// <summary>
		/// The enumerator yields plain objects from the backing list. Changing the collection while
		/// enumerating invalidates the enumerator.
		/// </summary>
		public System.Collections.IEnumerator GetEnumerator()
		{
			return list.GetEnumerator();
		}

		/// <summary>
		/// Shrinks Capacity to Count to release unused slots.
		/// </summary>
		public void TrimToSize()
		{
			list.TrimToSize();
		}

        public void CopyTo(Array array, int index)
        {
            list.CopyTo(array, index);
        }

        /// <summary>
        /// Goes through the ICollection interface, which resolves to the Array overload above, so
        /// both overloads copy the same way. The target array needs room for Count items starting
        /// at index.
        /// </summary>
        public void CopyTo(Contact[] array, int index)
        {
            ((System.Collections.ICollection)this).CopyTo(array, index);
        }

        public Contact[] ToArray()
        {
            // Asks ArrayList for an array of the Contact type, looked up by its full name. The
            // result is a new array, so changing it does not affect the collection.
            return (Contact[])list.ToArray(Type.GetType("Independentsoft.Exchange.Contact"));
        }

        public override string ToString()
        {
            return "Independentsoft.Exchange.ContactCollection";
        }

        /// <summary>
        /// The getter casts the stored object back to Contact. The setter only replaces an entry at
        /// an existing index and cannot append.
        /// </summary>
        public Contact this[int index]
		{
			get
			{
				return (Contact)list[index];
			}
			set
			{
                list[index] = value;
			}
		}

		public int Count
		{
			get
			{
				return list.Count;
			}
		}
		
		/// <summary>
		/// Raising Capacity preallocates space. Setting it below Count throws from ArrayList.
		/// </summary>
		public int Capacity
		{
			get
			{
				return list.Capacity;
			}
			
			set
			{
				list.Capacity = value;
			}
		}

		public bool IsSynchronized
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// SyncRoot is the collection itself, so all callers that lock on it share one lock object.
		/// </summary>
		public object SyncRoot
		{
			get
			{
				return this;
			}
		}

		/// <summary>
		/// The single backing store for every member above. It holds entries as object, so typing
		/// is enforced only by the method signatures.
		/// </summary>
		private System.Collections.ArrayList list = new System.Collections.ArrayList();
	}

    /// <summary>
    /// Read-only view of one contact parsed from XML. The public constructor yields an entity with
    /// null strings, empty lists and Position.Other.
    /// </summary>
    public class ContactEntity
    {
        public ContactEntity()
        {

        }

        /// <summary>
        /// The reader should sit at or before the Contact element. Parsing consumes nodes up to
        /// that element's end tag and leaves the reader positioned there.
        /// </summary>
        internal ContactEntity(XmlTextReader reader)
        {
            Parse(reader);
        }

        /// <summary>
        /// Each iteration checks the current node against the known child elements and handles a
        /// match. It then tests for the end of Contact before advancing. Elements with other names
        /// or namespaces are stepped over node by node.
        /// </summary>
        private void Parse(XmlTextReader reader)
        {
            while (true)
            {
                // ReadString returns the element's text content. An empty value keeps the default
                // Position.Other.
                if (reader.IsStartElement() && reader.LocalName == "Position" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    string val = reader.ReadString();

                    if (val != null && val.Length > 0)
                    {
                        position = EnumUtil.ParsePosition(val);
                    }

                }
                else if (reader.IsStartElement() && reader.LocalName == "PersonName" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    personName = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "BusinessName" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    businessName = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "ContactString" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // The ContactString element feeds displayName, which ToString prefers over the
                    // other names.
                    displayName = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "Urls" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Nested loop over the repeated Url children. It adds each Url's text,
                    // including empty ones, and exits on the Urls end tag, or at once when Urls is
                    // an empty element. The outer loop then advances the reader.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "Url" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            string val = reader.ReadString();
                            urls.Add(val);

                        }

                        if (reader.LocalName == "Urls" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "EmailAddresses" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Same pattern as Urls: each EmailAddress text is appended in document order,
                    // and duplicates are kept.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "EmailAddress" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            string val = reader.ReadString();
                            emailAddresses.Add(val);

                        }

                        if (reader.LocalName == "EmailAddresses" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Addresses" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Same pattern again: each Address text is appended in document order, empty
                    // ones included.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "Address" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            string val = reader.ReadString();
                            addresses.Add(val);

                        }

                        if (reader.LocalName == "Addresses" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "PhoneNumbers" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Each Entry's Key attribute chooses the phone field. The attribute is read
                    // before ReadString, because ReadString moves the reader off the start tag.
                    // Unknown keys and empty values are dropped, and a repeated key keeps its last
                    // non-empty value: two MobilePhone entries with 1 and then 2 leave mobilePhone
                    // as 2.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "Entry" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            string name = reader.GetAttribute("Key");
                            string val = reader.ReadString();

                            if (name == "AssistantPhone" && val != null && val.Length > 0)
                            {
                                this.assistantPhone = val;
                            }
                            else if (name == "BusinessFax" && val != null && val.Length > 0)
                            {
                                this.businessFax = val;
                            }
                            else if (name == "BusinessPhone" && val != null && val.Length > 0)
                            {
                                this.businessPhone = val;
                            }
                            else if (name == "BusinessPhone2" && val != null && val.Length > 0)
                            {
                                this.businessPhone2 = val;
                            }
                            else if (name == "Callback" && val != null && val.Length > 0)
                            {
                                // Some keys map to differently named fields: Callback fills
                                // callbackPhone, CompanyMainPhone fills companyPhone and
                                // OtherTelephone fills otherPhone.
                                this.callbackPhone = val;
                            }
                            else if (name == "CarPhone" && val != null && val.Length > 0)
                            {
                                this.carPhone = val;
                            }
                            else if (name == "CompanyMainPhone" && val != null && val.Length > 0)
                            {
                                this.companyPhone = val;
                            }
                            else if (name == "HomeFax" && val != null && val.Length > 0)
                            {
                                this.homeFax = val;
                            }
                            else if (name == "HomePhone" && val != null && val.Length > 0)
                            {
                                this.homePhone = val;
                            }
                            else if (name == "HomePhone2" && val != null && val.Length > 0)
                            {
                                this.homePhone2 = val;
                            }
                            else if (name == "Isdn" && val != null && val.Length > 0)
                            {
                                this.isdn = val;
                            }
                            else if (name == "MobilePhone" && val != null && val.Length > 0)
                            {
                                this.mobilePhone = val;
                            }
                            else if (name == "OtherFax" && val != null && val.Length > 0)
                            {
                                this.otherFax = val;
                            }
                            else if (name == "OtherTelephone" && val != null && val.Length > 0)
                            {
                                this.otherPhone = val;
                            }
                            else if (name == "Pager" && val != null && val.Length > 0)
                            {
                                this.pager = val;
                            }
                            else if (name == "PrimaryPhone" && val != null && val.Length > 0)
                            {
                                this.primaryPhone = val;
                            }
                            else if (name == "RadioPhone" && val != null && val.Length > 0)
                            {
                                this.radioPhone = val;
                            }
                            else if (name == "Telex" && val != null && val.Length > 0)
                            {
                                this.telex = val;
                            }
                            else if (name == "TtyTddPhone" && val != null && val.Length > 0)
                            {
                                this.ttyTddPhone = val;
                            }
                        }

                        // This exit test runs after every node, including right after an Entry has
                        // been read.
                        if (reader.LocalName == "PhoneNumbers" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }

                // Parsing ends on the Contact end tag, or on an empty Contact start element, but
                // only in the Exchange types namespace. Testing this before Read is what keeps the
                // reader from moving past the contact into sibling content.
                if (reader.LocalName == "Contact" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }
        }

        /// <summary>
        /// Picks the first non-null of display, person and business name, so an empty ContactString
        /// still wins over the others. With none set, it falls back to object.ToString, which gives
        /// the type name.
        /// </summary>
        public override string ToString()
        {
            if (displayName != null)
            {
                return displayName;
            }
            else if (personName != null)
            {
                return personName;
            }
            else if (businessName != null)
            {
                return businessName;
            }

            return base.ToString();
        }

        /// <summary>
        /// Position.Other unless a non-empty Position element was parsed.
        /// </summary>
        public Position Position
        {
            get { return position; }
        }

        public string PersonName
        {
            get { return personName; }
        }

        public string BusinessName
        {
            get { return businessName; }
        }

        public string DisplayName
        {
            get { return displayName; }
        }

        /// <summary>
        /// Returns the entity's own list, so additions made by callers show up in later reads.
        /// </summary>
        public IList<string> Urls
        {
            get { return urls; }
        }

        public IList<string> EmailAddresses
        {
            get { return emailAddresses; }
        }

        public IList<string> Addresses
        {
            get { return addresses; }
        }

        /// <summary>
        /// Each phone property is null unless a non-empty Entry with the matching key was seen.
        /// </summary>
        public string AssistantPhone
        {
            get { return assistantPhone; }
        }

        public string BusinessFax
        {
            get { return businessFax; }
        }

        public string BusinessPhone
        {
            get { return businessPhone; }
        }

        public string BusinessPhone2
        {
            get { return businessPhone2; }
        }

        public string CallbackPhone
        {
            get { return callbackPhone; }
        }

        public string CarPhone
        {
            get { return carPhone; }
        }

        public string CompanyPhone
        {
            get { return companyPhone; }
        }

        public string HomeFax
        {
            get { return homeFax; }
        }

        public string HomePhone
        {
            get { return homePhone; }
        }

        public string HomePhone2
        {
            get { return homePhone2; }
        }

        public string Isdn
        {
            get { return isdn; }
        }

        public string MobilePhone
        {
            get { return mobilePhone; }
        }

        public string OtherFax
        {
            get { return otherFax; }
        }

        public string OtherPhone
        {
            get { return otherPhone; }
        }

        public string Pager
        {
            get { return pager; }
        }

        public string PrimaryPhone
        {
            get { return primaryPhone; }
        }

        public string RadioPhone
        {
            get { return radioPhone; }
        }

        public string Telex
        {
            get { return telex; }
        }

        public string TtyTddPhone
        {
            get { return ttyTddPhone; }
        }

        private string personName;
        private string businessName;
        private string displayName;
        /// <summary>
        /// Default used when the XML has no Position element or an empty one.
        /// </summary>
        private Position position = Position.Other;
        /// <summary>
        /// The lists are created up front, so the list getters never return null, even for entities
        /// built with the public constructor.
        /// </summary>
        private IList<string> urls = new List<string>();
        private IList<string> emailAddresses = new List<string>();
        private IList<string> addresses = new List<string>();

        /// <summary>
        /// Filled only from PhoneNumbers entries. Each stays null unless its key appears with a
        /// non-empty value.
        /// </summary>
        private string assistantPhone;
        private string businessFax;
        private string businessPhone;
        private string businessPhone2;
        private string callbackPhone;
        private string carPhone;
        private string companyPhone;
        private string homeFax;
        private string homePhone;
        private string homePhone2;
        private string isdn;
        private string mobilePhone;
        private string otherFax;
        private string otherPhone;
        private string pager;
        private string primaryPhone;
        private string radioPhone;
        private string telex;
        private string ttyTddPhone;
    }

}
