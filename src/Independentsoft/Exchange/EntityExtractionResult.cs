/*
 * Gathers the entities found by an entity extraction into seven lists: addresses, meeting
 * suggestions, task suggestions, email addresses, contacts, URLs and phone numbers. Parse walks an
 * EntityExtractionResult element. When it meets one of the seven container elements, an inner loop
 * builds an item from each matching child and appends it, and the outer loop resumes after that
 * container closes. One reader is shared throughout, so each item constructor starts from the node
 * the loop is on and hands back control on whatever node it stops at. Lists for containers that
 * never appear stay empty.
 */
using System.Xml;
using System.Collections.Generic;

namespace Independentsoft.Exchange
{
	/// <summary>
	/// Represents a result of entity extraction.
	/// </summary>
	public class EntityExtractionResult
    {
        /// <summary>
        /// All seven lists are created up front and never replaced, so the properties never return
        /// null and an absent container just leaves its list empty.
        /// </summary>
        private IList<AddressEntity> addresses = new List<AddressEntity>();
        private IList<MeetingSuggestion> meetingSuggestions = new List<MeetingSuggestion>();
        private IList<TaskSuggestion> taskSuggestions = new List<TaskSuggestion>();
        private IList<EmailAddressEntity> emailAddresses = new List<EmailAddressEntity>();
        private IList<ContactEntity> contacts = new List<ContactEntity>();
        private IList<UrlEntity> urls = new List<UrlEntity>();
        private IList<PhoneEntity> phoneNumbers = new List<PhoneEntity>();
        /// <summary>
		/// Initializes a new instance of the EntityExtractionResult class.
		/// </summary>
        public EntityExtractionResult()
        {
            
        }

        internal EntityExtractionResult(XmlTextReader reader)
        {
            Parse(reader);
        }

        /// <summary>
        /// Containers may come in any order. Each outer pass handles at most one of them through
        /// the else-if chain, then checks for the end of EntityExtractionResult before reading on.
        /// </summary>
        private void Parse(XmlTextReader reader)
        {
            while (true)
            {
                // If a container appears twice, its items are appended to the same list rather
                // than replacing earlier ones.
                if (reader.IsStartElement() && reader.LocalName == "Addresses" && reader.NamespaceURI == Namespace.Types)
                {
                    // Builds an AddressEntity from each AddressEntity child. The loop stops on the
                    // Addresses end tag, or at once on an empty Addresses element, since that
                    // start node is also empty. The outer end check then fails on that node, and
                    // Read moves past it.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "AddressEntity" && reader.NamespaceURI == Namespace.Types)
                        {
                            // The reader is handed over at the child's start tag; this loop's end
                            // check resumes on whatever node the AddressEntity constructor leaves
                            // it on.
                            AddressEntity item = new AddressEntity(reader);
                            addresses.Add(item);
                        }

                        if (reader.LocalName == "Addresses" && reader.NamespaceURI == Namespace.Types && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "MeetingSuggestions" && reader.NamespaceURI == Namespace.Types)
                {
                    // Same pattern for MeetingSuggestions, one MeetingSuggestion per child
                    // element; children with other names are simply stepped over by Read.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "MeetingSuggestion" && reader.NamespaceURI == Namespace.Types)
                        {
                            MeetingSuggestion item = new MeetingSuggestion(reader);
                            meetingSuggestions.Add(item);
                        }

                        if (reader.LocalName == "MeetingSuggestions" && reader.NamespaceURI == Namespace.Types && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "TaskSuggestions" && reader.NamespaceURI == Namespace.Types)
                {
                    // TaskSuggestion children become items appended in document order.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "TaskSuggestion" && reader.NamespaceURI == Namespace.Types)
                        {
                            TaskSuggestion item = new TaskSuggestion(reader);
                            taskSuggestions.Add(item);
                        }

                        if (reader.LocalName == "TaskSuggestions" && reader.NamespaceURI == Namespace.Types && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "EmailAddresses" && reader.NamespaceURI == Namespace.Types)
                {
                    // The children are EmailAddressEntity elements. Each one's parser stops on its
                    // own end tag, not the EmailAddresses one, so this container's end check is
                    // not triggered early.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "EmailAddressEntity" && reader.NamespaceURI == Namespace.Types)
                        {
                            EmailAddressEntity item = new EmailAddressEntity(reader);
                            emailAddresses.Add(item);
                        }

                        if (reader.LocalName == "EmailAddresses" && reader.NamespaceURI == Namespace.Types && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Contacts" && reader.NamespaceURI == Namespace.Types)
                {
                    while (true)
                    {
                        // Under Contacts the child element is named Contact, not ContactEntity,
                        // although each item becomes a ContactEntity.
                        if (reader.IsStartElement() && reader.LocalName == "Contact" && reader.NamespaceURI == Namespace.Types)
                        {
                            ContactEntity item = new ContactEntity(reader);
                            contacts.Add(item);
                        }

                        if (reader.LocalName == "Contacts" && reader.NamespaceURI == Namespace.Types && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Urls" && reader.NamespaceURI == Namespace.Types)
                {
                    while (true)
                    {
                        // Urls children are UrlEntity elements.
                        if (reader.IsStartElement() && reader.LocalName == "UrlEntity" && reader.NamespaceURI == Namespace.Types)
                        {
                            UrlEntity item = new UrlEntity(reader);
                            urls.Add(item);
                        }

                        if (reader.LocalName == "Urls" && reader.NamespaceURI == Namespace.Types && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "PhoneNumbers" && reader.NamespaceURI == Namespace.Types)
                {
                    while (true)
                    {
                        // Under PhoneNumbers the child element is named Phone; each one becomes a
                        // PhoneEntity.
                        if (reader.IsStartElement() && reader.LocalName == "Phone" && reader.NamespaceURI == Namespace.Types)
                        {
                            PhoneEntity item = new PhoneEntity(reader);
                            phoneNumbers.Add(item);
                        }

                        if (reader.LocalName == "PhoneNumbers" && reader.NamespaceURI == Namespace.Types && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }

                // Reached after any branch. The outer loop ends on the EntityExtractionResult end
                // tag, or when the whole element is empty, leaving the reader there for the
                // caller.
                if (reader.LocalName == "EntityExtractionResult" && reader.NamespaceURI == Namespace.Types && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }
        }
        /// <summary>
		/// Gets a list of extracted addresses.
		/// </summary>
        public IList<AddressEntity> Addresses
        {
            // Returns the live list, so items a caller adds or removes change this result; the
            // same holds for every list property below.
            get
            {
                return addresses;
            }
        }
        /// <summary>
		/// Gets a list of extracted meeting suggestions.
		/// </summary>
        public IList<MeetingSuggestion> MeetingSuggestions
        {
            get
            {
                return meetingSuggestions;
            }
        }
        /// <summary>
		/// Gets a list of extracted task suggestions.
		/// </summary>
        public IList<TaskSuggestion> TaskSuggestions
        {
            get
            {
                return taskSuggestions;
            }
        }
        /// <summary>
		/// Gets a list of extracted email addresses.
		/// </summary>
        public IList<EmailAddressEntity> EmailAddresses
        {
            get
            {
                return emailAddresses;
            }
        }
        /// <summary>
		/// Gets a list of extracted contacts.
		/// </summary>
        public IList<ContactEntity> Contacts
        {
            get
            {
                return contacts;
            }
        }
        /// <summary>
		/// Gets a list of extracted URLs.
		/// </summary>
        public IList<UrlEntity> Urls
        {
            get
            {
                return urls;
            }
        }
        /// <summary>
		/// Gets a list of extracted phone numbers.
		/// </summary>
        public IList<PhoneEntity> PhoneNumbers
        {
            get
            {
                return phoneNumbers;
            }
        }
    }
}
