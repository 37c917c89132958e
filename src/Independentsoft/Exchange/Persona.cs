/*
 * Builds a read-only contact record by walking an XmlTextReader forward through one Persona
 * element and copying each recognized child into a field. The internal constructor hands the
 * reader to Parse, which handles one node per pass. An else-if chain, keyed on the exact local
 * name and the types namespace, does one of three things: reads a scalar with ReadString, passes
 * the reader to another type's reader-based constructor, or runs an inner loop that collects the
 * repeated items of a container element into a list. The loop stops at the Persona end tag, or at
 * an empty Persona element, in the namespace the caller supplies. The properties then expose the
 * stored scalars and the same list instances Parse filled.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Contains information about a contact.  
    /// </summary>
    public class Persona
    {
        /// <summary>
        /// Set only by the PersonaId branch of Parse. It stays null when that element is absent,
        /// and a later PersonaId element replaces an earlier one.
        /// </summary>
        private ItemId personaId;
        /// <summary>
        /// Scalar strings such as this one hold null when their element never appears and an empty
        /// string when the element is present with no text. Otherwise they hold the text ReadString
        /// returned, and the last occurrence of the element wins.
        /// </summary>
        private string personaType;
        /// <summary>
        /// Stored as the raw text of PersonaObjectStatus. Parse does not compare it against any
        /// fixed set of values.
        /// </summary>
        private string personaObjectStatus;
        /// <summary>
        /// Left at default(DateTime), which is DateTime.MinValue, unless a CreationTime element
        /// with non-empty text is read. In that case it holds whatever Util.ParseDateTime returns
        /// for that text.
        /// </summary>
        private DateTime creationTime;
        /// <summary>
        /// The five sort keys are copied verbatim from their own elements. Nothing in this class
        /// derives them from the names or checks them against the names.
        /// </summary>
        private string displayNameFirstLastSortKey;
        private string displayNameLastFirstSortKey;
        private string companyNameSortKey;
        private string homeCitySortKey;
        private string workCitySortKey;
        /// <summary>
        /// The two header strings are read like the sort keys: one element each, last one wins,
        /// null when absent.
        /// </summary>
        private string displayNameFirstLastHeader;
        private string displayNameLastFirstHeader;
        /// <summary>
        /// The singular display name, kept apart from the displayNames list that the DisplayNames
        /// container fills.
        /// </summary>
        private string displayName;
        private string displayNameFirstLast;
        private string displayNameLastFirst;
        private string fileAs;
        private string fileAsId;
        private string displayNamePrefix;
        private string givenName;
        private string middleName;
        private string surname;
        private string generation;
        private string nickname;
        private string yomiCompanyName;
        private string yomiFirstName;
        private string yomiLastName;
        private string title;
        private string department;
        private string companyName;
        private string location;
        /// <summary>
        /// Filled from the EmailAddress element. Unlike the other object-valued fields, its Mailbox
        /// is built after the reader has already stepped past the EmailAddress start tag.
        /// </summary>
        private Mailbox emailAddress;
        /// <summary>
        /// Every collection is created at declaration, so each list property returns a non-null
        /// list even when the response had no matching container. Parse only appends to these lists
        /// and never clears them.
        /// </summary>
        private IList<Mailbox> emailAddresses = new List<Mailbox>();
        /// <summary>
        /// Receives one FolderId for each FolderId element inside any FolderIds container, in
        /// document order.
        /// </summary>
        private IList<FolderId> folderIds = new List<FolderId>();
        /// <summary>
        /// Holds a single PersonaPhoneNumber built from the PhoneNumber element. It is separate
        /// from the phone lists below, which are filled from PhoneNumberAttributedValue items.
        /// </summary>
        private PersonaPhoneNumber phoneNumber;
        private string imAddress;
        private string homeCity;
        private string workCity;
        /// <summary>
        /// Defaults to 0 when RelevanceScore is absent or empty, so a stored 0 cannot be told apart
        /// from a missing score by its value alone.
        /// </summary>
        private int relevanceScore;
        /// <summary>
        /// Each Attribution element inside an Attributions container becomes a PersonaAttribution,
        /// appended in document order.
        /// </summary>
        private IList<PersonaAttribution> attributions = new List<PersonaAttribution>();
        /// <summary>
        /// This list and the other StringAttributedValue lists are each filled from
        /// StringAttributedValue items inside one differently named container element, here
        /// DisplayNames.
        /// </summary>
        private IList<StringAttributedValue> displayNames = new List<StringAttributedValue>();
        private IList<StringAttributedValue> fileAses = new List<StringAttributedValue>();
        private IList<StringAttributedValue> fileAsIds = new List<StringAttributedValue>();
        private IList<StringAttributedValue> displayNamePrefixes = new List<StringAttributedValue>();
        private IList<StringAttributedValue> givenNames = new List<StringAttributedValue>();
        private IList<StringAttributedValue> middleNames = new List<StringAttributedValue>();
        private IList<StringAttributedValue> surnames = new List<StringAttributedValue>();
        private IList<StringAttributedValue> generations = new List<StringAttributedValue>();
        private IList<StringAttributedValue> nicknames = new List<StringAttributedValue>();
        private IList<StringAttributedValue> initials = new List<StringAttributedValue>();
        private IList<StringAttributedValue> yomiCompanyNames = new List<StringAttributedValue>();
        private IList<StringAttributedValue> yomiFirstNames = new List<StringAttributedValue>();
        private IList<StringAttributedValue> yomiLastNames = new List<StringAttributedValue>();
        /// <summary>
        /// Phone lists are filled from PhoneNumberAttributedValue items. The variants ending in 2
        /// come from separate containers whose names also end in 2, so values never mix between a
        /// list and its numbered twin.
        /// </summary>
        private IList<PersonaPhoneNumberAttributedValue> businessPhoneNumbers = new List<PersonaPhoneNumberAttributedValue>();
        private IList<PersonaPhoneNumberAttributedValue> businessPhoneNumbers2 = new List<PersonaPhoneNumberAttributedValue>();
        private IList<PersonaPhoneNumberAttributedValue> homePhones = new List<PersonaPhoneNumberAttributedValue>();
        private IList<PersonaPhoneNumberAttributedValue> homePhones2 = new List<PersonaPhoneNumberAttributedValue>();
        private IList<PersonaPhoneNumberAttributedValue> mobilePhones = new List<PersonaPhoneNumberAttributedValue>();
        private IList<PersonaPhoneNumberAttributedValue> mobilePhones2 = new List<PersonaPhoneNumberAttributedValue>();
        private IList<PersonaPhoneNumberAttributedValue> assistantPhoneNumbers = new List<PersonaPhoneNumberAttributedValue>();
        private IList<PersonaPhoneNumberAttributedValue> callbackPhones = new List<PersonaPhoneNumberAttributedValue>();
        private IList<PersonaPhoneNumberAttributedValue> carPhones = new List<PersonaPhoneNumberAttributedValue>();
        private IList<PersonaPhoneNumberAttributedValue> homeFaxes = new List<PersonaPhoneNumberAttributedValue>();
        private IList<PersonaPhoneNumberAttributedValue> organizationMainPhones = new List<PersonaPhoneNumberAttributedValue>();
        private IList<PersonaPhoneNumberAttributedValue> otherFaxes = new List<PersonaPhoneNumberAttributedValue>();
        private IList<PersonaPhoneNumberAttributedValue> otherTelephones = new List<PersonaPhoneNumberAttributedValue>();
        private IList<PersonaPhoneNumberAttributedValue> otherPhones2 = new List<PersonaPhoneNumberAttributedValue>();
        private IList<PersonaPhoneNumberAttributedValue> pagers = new List<PersonaPhoneNumberAttributedValue>();
        private IList<PersonaPhoneNumberAttributedValue> radioPhones = new List<PersonaPhoneNumberAttributedValue>();
        private IList<PersonaPhoneNumberAttributedValue> telexNumbers = new List<PersonaPhoneNumberAttributedValue>();
        private IList<PersonaPhoneNumberAttributedValue> tTYTDDPhoneNumbers = new List<PersonaPhoneNumberAttributedValue>();
        private IList<PersonaPhoneNumberAttributedValue> workFaxes = new List<PersonaPhoneNumberAttributedValue>();
        /// <summary>
        /// The three email lists read EmailAddressAttributedValue items into MailboxAttributedValue
        /// objects, from the Emails1, Emails2 and Emails3 containers respectively.
        /// </summary>
        private IList<MailboxAttributedValue> emails1 = new List<MailboxAttributedValue>();
        private IList<MailboxAttributedValue> emails2 = new List<MailboxAttributedValue>();
        private IList<MailboxAttributedValue> emails3 = new List<MailboxAttributedValue>();
        /// <summary>
        /// The home-page, office-location and instant-messaging lists follow the same
        /// string-container pattern as displayNames, each with its own container name.
        /// </summary>
        private IList<StringAttributedValue> businessHomePages = new List<StringAttributedValue>();
        private IList<StringAttributedValue> personalHomePages = new List<StringAttributedValue>();
        private IList<StringAttributedValue> officeLocations = new List<StringAttributedValue>();
        private IList<StringAttributedValue> imAddresses = new List<StringAttributedValue>();
        private IList<StringAttributedValue> imAddresses2 = new List<StringAttributedValue>();
        private IList<StringAttributedValue> imAddresses3 = new List<StringAttributedValue>();
        /// <summary>
        /// The address lists take PostalAddressAttributedValue items from BusinessAddresses,
        /// HomeAddresses and OtherAddresses and turn them into PersonaPostalAddressAttributedValue
        /// objects.
        /// </summary>
        private IList<PersonaPostalAddressAttributedValue> businessAddresses = new List<PersonaPostalAddressAttributedValue>();
        private IList<PersonaPostalAddressAttributedValue> homeAddresses = new List<PersonaPostalAddressAttributedValue>();
        private IList<PersonaPostalAddressAttributedValue> otherAddresses = new List<PersonaPostalAddressAttributedValue>();
        /// <summary>
        /// Titles through Locations are further StringAttributedValue lists. Each is kept
        /// independent of any scalar field with a similar name, such as title or location.
        /// </summary>
        private IList<StringAttributedValue> titles = new List<StringAttributedValue>();
        private IList<StringAttributedValue> departments = new List<StringAttributedValue>();
        private IList<StringAttributedValue> companyNames = new List<StringAttributedValue>();
        private IList<StringAttributedValue> managers = new List<StringAttributedValue>();
        private IList<StringAttributedValue> assistantNames = new List<StringAttributedValue>();
        private IList<StringAttributedValue> professions = new List<StringAttributedValue>();
        private IList<StringAttributedValue> spouseNames = new List<StringAttributedValue>();
        private IList<StringAttributedValue> children = new List<StringAttributedValue>();
        private IList<StringAttributedValue> schools = new List<StringAttributedValue>();
        private IList<StringAttributedValue> hobbies = new List<StringAttributedValue>();
        private IList<StringAttributedValue> weddingAnniversaries = new List<StringAttributedValue>();
        private IList<StringAttributedValue> birthdays = new List<StringAttributedValue>();
        private IList<StringAttributedValue> locations = new List<StringAttributedValue>();
        /// <summary>
        /// Filled from ExtendedPropertyAttributedValue items of the ExtendedProperties container.
        /// That item name differs from every other container's item name.
        /// </summary>
        private IList<ExtendedPropertyAttributedValue> extendedProperties = new List<ExtendedPropertyAttributedValue>();

        /// <summary>
        /// Only callers in the same assembly can build a Persona, and only from a live reader. The
        /// reader should sit on the Persona start tag or before it. On return it is positioned on
        /// the Persona end tag or on an empty Persona element.
        /// </summary>
        internal Persona(XmlTextReader reader, string startNamespace)
        {
            // All state is set during this call, and there are no setters. Afterwards the scalar
            // values are fixed, and only the contents of the lists can still change through the
            // properties.
            Parse(reader, startNamespace);
        }

        /// <summary>
        /// startNamespace is used only to recognize the closing Persona node, while every child is
        /// matched against the fixed types namespace. The Persona element may therefore be in a
        /// different namespace from its children.
        /// </summary>
        private void Parse(XmlTextReader reader, string startNamespace)
        {
            // Each pass inspects the current node once: at most one branch of the chain runs, then
            // the end test, then Read advances one node. Nodes with unknown names or namespaces
            // match no branch and are stepped over. Example: for
            // <Persona><PersonaType>x</PersonaType></Persona>, pass one skips the Persona start
            // tag, pass two reads PersonaType and leaves the reader on its end tag, and pass three
            // reaches </Persona> and breaks.
            while (true)
            {
                // IsStartElement first calls MoveToContent, so whitespace, comments and processing
                // instructions are skipped before LocalName and NamespaceURI are compared. The
                // comparisons are exact and case-sensitive, so DisplayName, DisplayNames and
                // DisplayNameFirstLast each reach only their own branch.
                if (reader.IsStartElement() && reader.LocalName == "PersonaId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // The reader is handed over on the PersonaId start tag along with the element
                    // name. Wherever that constructor leaves the reader, the end test and the Read
                    // at the bottom of the loop continue from there.
                    personaId = new ItemId(reader, "PersonaId");
                }
                else if (reader.IsStartElement() && reader.LocalName == "PersonaType" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // ReadString returns the element's text and stops at the next markup, which
                    // for a text-only element is its end tag. An element with no text yields an
                    // empty string rather than null.
                    personaType = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "PersonaObjectStatus" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // The status text is kept exactly as read, with no trimming or case change.
                    personaObjectStatus = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "CreationTime" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // The text is read once and tested before parsing, so an empty CreationTime
                    // element leaves the field at DateTime.MinValue instead of passing an empty
                    // string to Util.ParseDateTime.
                    string str = reader.ReadString();

                    // Both conditions must hold. For <CreationTime/> the text has length 0 and the
                    // parse is skipped.
                    if (str != null && str.Length > 0)
                    {
                        // Parse has no try or catch, so any exception from Util.ParseDateTime ends
                        // construction of the whole persona.
                        creationTime = Util.ParseDateTime(str);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "DisplayNameFirstLastSortKey" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Sort keys and headers are copied verbatim. This class neither computes them
                    // nor compares them with the display names.
                    displayNameFirstLastSortKey = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "DisplayNameLastFirstSortKey" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    displayNameLastFirstSortKey = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "CompanyNameSortKey" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    companyNameSortKey = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "HomeCitySortKey" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // The home and work city sort keys are stored separately from the HomeCity and
                    // WorkCity values read further down, and nothing in Parse links the two pairs.
                    homeCitySortKey = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "WorkCitySortKey" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    workCitySortKey = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "DisplayNameFirstLastHeader" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Header text is taken as given. Parse does not check whether it matches the
                    // first letter of any name.
                    displayNameFirstLastHeader = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "DisplayNameLastFirstHeader" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    displayNameLastFirstHeader = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "DisplayName" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Only the singular DisplayName element lands here. Attributed versions of the
                    // name go to displayNames through the DisplayNames branch.
                    displayName = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "DisplayNameFirstLast" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    displayNameFirstLast = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "DisplayNameLastFirst" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    displayNameLastFirst = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "FileAs" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // FileAs and FileAsId are separate elements, and each overwrites its own field
                    // if it appears more than once.
                    fileAs = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "FileAsId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    fileAsId = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "DisplayNamePrefix" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    displayNamePrefix = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "GivenName" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // GivenName, MiddleName and Surname are kept as independent strings. No
                    // combined or formatted name is built from them here.
                    givenName = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "MiddleName" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    middleName = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "Surname" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    surname = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "Generation" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Generation and Nickname follow the same single-string pattern, with null
                    // meaning the element was never seen.
                    generation = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "Nickname" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    nickname = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "YomiCompanyName" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // The three Yomi values are copied as given, with no check or conversion of
                    // their script.
                    yomiCompanyName = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "YomiFirstName" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    yomiFirstName = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "YomiLastName" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    yomiLastName = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "Title" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Title, Department and CompanyName mirror the Titles, Departments and
                    // CompanyNames lists parsed later, but each is filled independently of its
                    // list.
                    title = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "Department" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    department = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "CompanyName" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    companyName = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "Location" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Location is a single string. The plural Locations container is handled near
                    // the end of the chain.
                    location = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "EmailAddress" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // This extra Read moves off the EmailAddress start tag before the Mailbox
                    // constructor runs. That constructor therefore starts on the first node inside
                    // the element rather than on the element itself, unlike the PersonaId and
                    // PhoneNumber constructors.
                    reader.Read();
                    // After construction, the end test and the outer Read continue from wherever
                    // the Mailbox constructor stopped.
                    emailAddress = new Mailbox(reader, "EmailAddress");
                }
                else if (reader.IsStartElement() && reader.LocalName == "EmailAddresses" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // The inner loop keeps the reader until the EmailAddresses end tag, so Address
                    // elements inside it never reach the outer chain. An empty <EmailAddresses/>
                    // breaks on the first pass, because the end test also accepts IsEmptyElement.
                    while (true)
                    {
                        // Only Address children in the types namespace become mailboxes. Any other
                        // child of the container is stepped over by the Read at the bottom of the
                        // loop.
                        if (reader.IsStartElement() && reader.LocalName == "Address" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            // Each mailbox is built from its own Address start tag. Two Address
                            // children give two list entries in document order, and duplicates are
                            // kept.
                            Mailbox value = new Mailbox(reader, "Address");
                            emailAddresses.Add(value);
                        }

                        // This test runs after the item check in the same pass. If the Mailbox
                        // constructor itself leaves the reader on the container end tag, the loop
                        // still stops there without reading past it.
                        if (reader.LocalName == "EmailAddresses" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        // Advances one node per pass. Without this Read the loop would test the
                        // same node again and never finish.
                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "PhoneNumber" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Unlike EmailAddress, the PersonaPhoneNumber constructor receives the reader
                    // on the PhoneNumber start tag itself, together with the element name.
                    phoneNumber = new PersonaPhoneNumber(reader, "PhoneNumber");
                }
                else if (reader.IsStartElement() && reader.LocalName == "ImAddress" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // The single ImAddress string is independent of the three ImAddresses lists.
                    imAddress = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "HomeCity" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // HomeCity and WorkCity are plain strings, separate from the city sort keys
                    // read earlier.
                    homeCity = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "WorkCity" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    workCity = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName == "RelevanceScore" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Read as text first, so an empty RelevanceScore element leaves relevanceScore
                    // at 0 instead of reaching int.Parse.
                    string str = reader.ReadString();

                    if (str != null && str.Length > 0)
                    {
                        // int.Parse accepts surrounding whitespace and a leading sign, so " 12 "
                        // gives 12 and "-3" gives -3. "1.5" raises FormatException and
                        // "2147483648" raises OverflowException, and neither is caught in Parse.
                        relevanceScore = int.Parse(str);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "FolderIds" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Same container pattern as EmailAddresses: the loop consumes everything up to
                    // the FolderIds end tag and turns each FolderId child into a FolderId object.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "FolderId" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            // The FolderId constructor is given the element name, as the ItemId
                            // and Mailbox constructors are, and starts on the FolderId start tag.
                            FolderId value = new FolderId(reader, "FolderId");
                            folderIds.Add(value);
                        }

                        // An empty <FolderIds/> satisfies this test on the first pass and leaves
                        // folderIds unchanged.
                        if (reader.LocalName == "FolderIds" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Attributions" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Attributions use the same container pattern. A second Attributions block
                    // later in the same Persona appends to the list rather than replacing it.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "Attribution" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            // PersonaAttribution takes only the reader, with no element name, so
                            // finding the end of each Attribution is left to that constructor.
                            PersonaAttribution value = new PersonaAttribution(reader);
                            attributions.Add(value);
                        }

                        // The container's own name, not the item name, ends this loop. An
                        // Attribution element found after the closing tag would be ignored by the
                        // outer chain, which has no branch for it.
                        if (reader.LocalName == "Attributions" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "DisplayNames" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // From here on most containers hold StringAttributedValue items, and only the
                    // container name and target list differ between branches. An additional
                    // attributed-string property needs its own branch with both names.
                    while (true)
                    {
                        // Every string container uses the same item name, StringAttributedValue.
                        // The enclosing container loop, not the item name, decides which list
                        // receives the value.
                        if (reader.IsStartElement() && reader.LocalName == "StringAttributedValue" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            StringAttributedValue value = new StringAttributedValue(reader);
                            // Example: a DisplayNames container with two StringAttributedValue
                            // children adds two entries here. If the same Persona holds a second
                            // DisplayNames with one child, the list ends with three.
                            displayNames.Add(value);
                        }

                        // Both EndElement and IsEmptyElement are accepted because <DisplayNames/>
                        // produces no separate end node. Without the second condition the loop
                        // would read past the container into the rest of the persona.
                        if (reader.LocalName == "DisplayNames" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "FileAses" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // FileAses and FileAsIds are separate containers feeding separate lists, even
                    // though both hold StringAttributedValue items.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "StringAttributedValue" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            StringAttributedValue value = new StringAttributedValue(reader);
                            fileAses.Add(value);
                        }

                        if (reader.LocalName == "FileAses" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "FileAsIds" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "StringAttributedValue" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            // Values land in fileAsIds only. The scalar fileAsId set from the
                            // FileAsId element is not touched.
                            StringAttributedValue value = new StringAttributedValue(reader);
                            fileAsIds.Add(value);
                        }

                        if (reader.LocalName == "FileAsIds" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "DisplayNamePrefixes" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Display name prefixes are collected in document order with no deduplication,
                    // so the same prefix given twice appears twice.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "StringAttributedValue" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            StringAttributedValue value = new StringAttributedValue(reader);
                            displayNamePrefixes.Add(value);
                        }

                        if (reader.LocalName == "DisplayNamePrefixes" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "GivenNames" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "StringAttributedValue" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            // givenNames grows independently of the scalar givenName. A Persona
                            // may carry either, both or neither.
                            StringAttributedValue value = new StringAttributedValue(reader);
                            givenNames.Add(value);
                        }

                        if (reader.LocalName == "GivenNames" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "MiddleNames" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "StringAttributedValue" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            // Middle names follow the same append-only rule, and the scalar
                            // middleName stays whatever its own element set.
                            StringAttributedValue value = new StringAttributedValue(reader);
                            middleNames.Add(value);
                        }

                        if (reader.LocalName == "MiddleNames" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Surnames" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "StringAttributedValue" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            // Surnames and the single surname are filled by different branches and
                            // can disagree. Parse does not reconcile them.
                            StringAttributedValue value = new StringAttributedValue(reader);
                            surnames.Add(value);
                        }

                        if (reader.LocalName == "Surnames" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Generations" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Generations uses the same loop shape, ending only on its own container end
                    // tag or an empty Generations element.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "StringAttributedValue" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            StringAttributedValue value = new StringAttributedValue(reader);
                            generations.Add(value);
                        }

                        if (reader.LocalName == "Generations" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Nicknames" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "StringAttributedValue" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            // Every Nicknames item is kept, including repeats. Nothing selects one
                            // of them into the scalar nickname.
                            StringAttributedValue value = new StringAttributedValue(reader);
                            nicknames.Add(value);
                        }

                        if (reader.LocalName == "Nicknames" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Initials" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Initials has no scalar counterpart in this class, so this list is the only
                    // place its values are stored.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "StringAttributedValue" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            StringAttributedValue value = new StringAttributedValue(reader);
                            initials.Add(value);
                        }

                        if (reader.LocalName == "Initials" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "YomiCompanyNames" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // The three Yomi containers are matched by full name, so YomiCompanyNames,
                    // YomiFirstNames and YomiLastNames each fill only their own list.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "StringAttributedValue" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            StringAttributedValue value = new StringAttributedValue(reader);
                            yomiCompanyNames.Add(value);
                        }

                        if (reader.LocalName == "YomiCompanyNames" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "YomiFirstNames" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "StringAttributedValue" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            StringAttributedValue value = new StringAttributedValue(reader);
                            yomiFirstNames.Add(value);
                        }

                        if (reader.LocalName == "YomiFirstNames" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "YomiLastNames" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "StringAttributedValue" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            StringAttributedValue value = new StringAttributedValue(reader);
                            yomiLastNames.Add(value);
                        }

                        if (reader.LocalName == "YomiLastNames" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "BusinessPhoneNumbers" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Phone containers use PhoneNumberAttributedValue items, parsed by
                    // PersonaPhoneNumberAttributedValue, which takes only the reader.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "PhoneNumberAttributedValue" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            PersonaPhoneNumberAttributedValue value = new PersonaPhoneNumberAttributedValue(reader);
                            businessPhoneNumbers.Add(value);
                        }

                        if (reader.LocalName == "BusinessPhoneNumbers" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "BusinessPhoneNumbers2" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // BusinessPhoneNumbers2 is compared as a whole name, so its items never reach
                    // businessPhoneNumbers even though the two names share a prefix.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "PhoneNumberAttributedValue" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            PersonaPhoneNumberAttributedValue value = new PersonaPhoneNumberAttributedValue(reader);
                            businessPhoneNumbers2.Add(value);
                        }

                        if (reader.LocalName == "BusinessPhoneNumbers2" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "HomePhones" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // HomePhones and HomePhones2 are separate branches with separate lists, and
                    // each accepts any number of items.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "PhoneNumberAttributedValue" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            PersonaPhoneNumberAttributedValue value = new PersonaPhoneNumberAttributedValue(reader);
                            homePhones.Add(value);
                        }

                        if (reader.LocalName == "HomePhones" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "HomePhones2" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "PhoneNumberAttributedValue" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            PersonaPhoneNumberAttributedValue value = new PersonaPhoneNumberAttributedValue(reader);
                            homePhones2.Add(value);
                        }

                        if (reader.LocalName == "HomePhones2" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "MobilePhones" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Mobile numbers are appended in document order. The first entry is simply the
                    // first item read, not one chosen by any rule here.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "PhoneNumberAttributedValue" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            PersonaPhoneNumberAttributedValue value = new PersonaPhoneNumberAttributedValue(reader);
                            mobilePhones.Add(value);
                        }

                        if (reader.LocalName == "MobilePhones" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "MobilePhones2" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "PhoneNumberAttributedValue" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            PersonaPhoneNumberAttributedValue value = new PersonaPhoneNumberAttributedValue(reader);
                            mobilePhones2.Add(value);
                        }

                        if (reader.LocalName == "MobilePhones2" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "AssistantPhoneNumbers" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Assistant numbers use the same item element and parser as every other phone
                    // container.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "PhoneNumberAttributedValue" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            PersonaPhoneNumberAttributedValue value = new PersonaPhoneNumberAttributedValue(reader);
                            assistantPhoneNumbers.Add(value);
                        }

                        if (reader.LocalName == "AssistantPhoneNumbers" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "CallbackPhones" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // CallbackPhones, CarPhones and HomeFaxes repeat the phone pattern with only
                    // the container name and list changed.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "PhoneNumberAttributedValue" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            PersonaPhoneNumberAttributedValue value = new PersonaPhoneNumberAttributedValue(reader);
                            callbackPhones.Add(value);
                        }

                        if (reader.LocalName == "CallbackPhones" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "CarPhones" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "PhoneNumberAttributedValue" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            PersonaPhoneNumberAttributedValue value = new PersonaPhoneNumberAttributedValue(reader);
                            carPhones.Add(value);
                        }

                        if (reader.LocalName == "CarPhones" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "HomeFaxes" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "PhoneNumberAttributedValue" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            PersonaPhoneNumberAttributedValue value = new PersonaPhoneNumberAttributedValue(reader);
                            homeFaxes.Add(value);
                        }

                        if (reader.LocalName == "HomeFaxes" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "OrganizationMainPhones" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // An empty <OrganizationMainPhones/> leaves its list empty but still non-null.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "PhoneNumberAttributedValue" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            PersonaPhoneNumberAttributedValue value = new PersonaPhoneNumberAttributedValue(reader);
                            organizationMainPhones.Add(value);
                        }

                        if (reader.LocalName == "OrganizationMainPhones" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "OtherFaxes" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // OtherFaxes, OtherTelephones and OtherPhones2 are three distinct containers.
                    // OtherPhones2 is not paired with OtherTelephones by name.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "PhoneNumberAttributedValue" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            PersonaPhoneNumberAttributedValue value = new PersonaPhoneNumberAttributedValue(reader);
                            otherFaxes.Add(value);
                        }

                        if (reader.LocalName == "OtherFaxes" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "OtherTelephones" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "PhoneNumberAttributedValue" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            PersonaPhoneNumberAttributedValue value = new PersonaPhoneNumberAttributedValue(reader);
                            otherTelephones.Add(value);
                        }

                        if (reader.LocalName == "OtherTelephones" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "OtherPhones2" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "PhoneNumberAttributedValue" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            PersonaPhoneNumberAttributedValue value = new PersonaPhoneNumberAttributedValue(reader);
                            otherPhones2.Add(value);
                        }

                        if (reader.LocalName == "OtherPhones2" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Pagers" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Pagers and RadioPhones follow the same loop, so a response holding both
                    // fills two independent lists.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "PhoneNumberAttributedValue" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            PersonaPhoneNumberAttributedValue value = new PersonaPhoneNumberAttributedValue(reader);
                            pagers.Add(value);
                        }

                        if (reader.LocalName == "Pagers" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "RadioPhones" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "PhoneNumberAttributedValue" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            PersonaPhoneNumberAttributedValue value = new PersonaPhoneNumberAttributedValue(reader);
                            radioPhones.Add(value);
                        }

                        if (reader.LocalName == "RadioPhones" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "TelexNumbers" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // TelexNumbers items pass through the same phone parser, with nothing in Parse
                    // treating them differently from voice numbers.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "PhoneNumberAttributedValue" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            PersonaPhoneNumberAttributedValue value = new PersonaPhoneNumberAttributedValue(reader);
                            telexNumbers.Add(value);
                        }

                        if (reader.LocalName == "TelexNumbers" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "TTYTDDPhoneNumbers" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // The container name TTYTDDPhoneNumbers must match exactly, including case,
                    // for its items to be collected.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "PhoneNumberAttributedValue" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            PersonaPhoneNumberAttributedValue value = new PersonaPhoneNumberAttributedValue(reader);
                            tTYTDDPhoneNumbers.Add(value);
                        }

                        if (reader.LocalName == "TTYTDDPhoneNumbers" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "WorkFaxes" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // WorkFaxes closes the phone-number branches. Each of them reads from one
                    // container into one list.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "PhoneNumberAttributedValue" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            PersonaPhoneNumberAttributedValue value = new PersonaPhoneNumberAttributedValue(reader);
                            workFaxes.Add(value);
                        }

                        if (reader.LocalName == "WorkFaxes" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Emails1" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // The item element here is EmailAddressAttributedValue, while the list type is
                    // MailboxAttributedValue. The element name, not the class name, is what the
                    // check compares.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "EmailAddressAttributedValue" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            MailboxAttributedValue value = new MailboxAttributedValue(reader);
                            emails1.Add(value);
                        }

                        if (reader.LocalName == "Emails1" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Emails2" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Emails2 and Emails3 are matched in full, so an Emails1 container cannot feed
                    // them and the other way round.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "EmailAddressAttributedValue" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            MailboxAttributedValue value = new MailboxAttributedValue(reader);
                            emails2.Add(value);
                        }

                        if (reader.LocalName == "Emails2" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Emails3" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "EmailAddressAttributedValue" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            MailboxAttributedValue value = new MailboxAttributedValue(reader);
                            emails3.Add(value);
                        }

                        if (reader.LocalName == "Emails3" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "BusinessHomePages" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Home-page values are stored as attributed strings. Parse does not check
                    // whether they are well-formed web addresses.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "StringAttributedValue" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            StringAttributedValue value = new StringAttributedValue(reader);
                            businessHomePages.Add(value);
                        }

                        if (reader.LocalName == "BusinessHomePages" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "PersonalHomePages" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "StringAttributedValue" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            StringAttributedValue value = new StringAttributedValue(reader);
                            personalHomePages.Add(value);
                        }

                        if (reader.LocalName == "PersonalHomePages" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "OfficeLocations" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Office locations are collected separately from the scalar location and from
                    // the Locations list near the end of the chain.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "StringAttributedValue" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            StringAttributedValue value = new StringAttributedValue(reader);
                            officeLocations.Add(value);
                        }

                        if (reader.LocalName == "OfficeLocations" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "ImAddresses" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // The three instant-messaging containers fill three lists, none of which
                    // touches the scalar imAddress.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "StringAttributedValue" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            StringAttributedValue value = new StringAttributedValue(reader);
                            imAddresses.Add(value);
                        }

                        if (reader.LocalName == "ImAddresses" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "ImAddresses2" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "StringAttributedValue" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            StringAttributedValue value = new StringAttributedValue(reader);
                            imAddresses2.Add(value);
                        }

                        if (reader.LocalName == "ImAddresses2" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "ImAddresses3" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "StringAttributedValue" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            StringAttributedValue value = new StringAttributedValue(reader);
                            imAddresses3.Add(value);
                        }

                        if (reader.LocalName == "ImAddresses3" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "BusinessAddresses" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Postal containers hold PostalAddressAttributedValue items, each parsed by
                    // PersonaPostalAddressAttributedValue from the reader alone.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "PostalAddressAttributedValue" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            PersonaPostalAddressAttributedValue value = new PersonaPostalAddressAttributedValue(reader);
                            businessAddresses.Add(value);
                        }

                        if (reader.LocalName == "BusinessAddresses" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "HomeAddresses" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // HomeAddresses and OtherAddresses repeat the postal pattern, each closing
                    // only on its own container name.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "PostalAddressAttributedValue" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            PersonaPostalAddressAttributedValue value = new PersonaPostalAddressAttributedValue(reader);
                            homeAddresses.Add(value);
                        }

                        if (reader.LocalName == "HomeAddresses" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "OtherAddresses" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "PostalAddressAttributedValue" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            PersonaPostalAddressAttributedValue value = new PersonaPostalAddressAttributedValue(reader);
                            otherAddresses.Add(value);
                        }

                        if (reader.LocalName == "OtherAddresses" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Titles" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Titles, Departments and CompanyNames fill lists that run alongside the
                    // scalar title, department and companyName, with no link between them.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "StringAttributedValue" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            StringAttributedValue value = new StringAttributedValue(reader);
                            titles.Add(value);
                        }

                        if (reader.LocalName == "Titles" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Departments" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "StringAttributedValue" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            StringAttributedValue value = new StringAttributedValue(reader);
                            departments.Add(value);
                        }

                        if (reader.LocalName == "Departments" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "CompanyNames" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "StringAttributedValue" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            StringAttributedValue value = new StringAttributedValue(reader);
                            companyNames.Add(value);
                        }

                        if (reader.LocalName == "CompanyNames" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Managers" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Managers and AssistantNames store names as attributed strings only. No
                    // lookup or resolution of those names happens here.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "StringAttributedValue" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            StringAttributedValue value = new StringAttributedValue(reader);
                            managers.Add(value);
                        }

                        if (reader.LocalName == "Managers" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "AssistantNames" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "StringAttributedValue" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            StringAttributedValue value = new StringAttributedValue(reader);
                            assistantNames.Add(value);
                        }

                        if (reader.LocalName == "AssistantNames" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Professions" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "StringAttributedValue" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            StringAttributedValue value = new StringAttributedValue(reader);
                            professions.Add(value);
                        }

                        if (reader.LocalName == "Professions" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "SpouseNames" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // The personal-detail containers from SpouseNames to Hobbies each append
                    // StringAttributedValue items to one list apiece.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "StringAttributedValue" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            StringAttributedValue value = new StringAttributedValue(reader);
                            spouseNames.Add(value);
                        }

                        if (reader.LocalName == "SpouseNames" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Children" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "StringAttributedValue" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            StringAttributedValue value = new StringAttributedValue(reader);
                            children.Add(value);
                        }

                        if (reader.LocalName == "Children" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Schools" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "StringAttributedValue" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            StringAttributedValue value = new StringAttributedValue(reader);
                            schools.Add(value);
                        }

                        if (reader.LocalName == "Schools" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Hobbies" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "StringAttributedValue" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            StringAttributedValue value = new StringAttributedValue(reader);
                            hobbies.Add(value);
                        }

                        if (reader.LocalName == "Hobbies" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "WeddingAnniversaries" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Anniversaries and birthdays are kept as attributed strings, and Parse does
                    // not convert them to DateTime as it does CreationTime.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "StringAttributedValue" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            StringAttributedValue value = new StringAttributedValue(reader);
                            weddingAnniversaries.Add(value);
                        }

                        if (reader.LocalName == "WeddingAnniversaries" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Birthdays" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "StringAttributedValue" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            StringAttributedValue value = new StringAttributedValue(reader);
                            birthdays.Add(value);
                        }

                        if (reader.LocalName == "Birthdays" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "Locations" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // Locations is the plural counterpart of Location, and both may be present in
                    // one Persona.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "StringAttributedValue" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            StringAttributedValue value = new StringAttributedValue(reader);
                            locations.Add(value);
                        }

                        if (reader.LocalName == "Locations" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName == "ExtendedProperties" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                {
                    // ExtendedProperties is the only container whose items are named
                    // ExtendedPropertyAttributedValue.
                    while (true)
                    {
                        if (reader.IsStartElement() && reader.LocalName == "ExtendedPropertyAttributedValue" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types")
                        {
                            // ExtendedPropertyAttributedValue takes only the reader, like the
                            // other attributed-value constructors in this method.
                            ExtendedPropertyAttributedValue value = new ExtendedPropertyAttributedValue(reader);
                            extendedProperties.Add(value);
                        }

                        if (reader.LocalName == "ExtendedProperties" && reader.NamespaceURI == "http://schemas.microsoft.com/exchange/services/2006/types" && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                        {
                            break;
                        }

                        reader.Read();
                    }
                }

                // The closing test uses the caller's namespace rather than the types namespace. It
                // accepts an empty Persona element, so <Persona/> ends the loop on the first pass
                // with every field at its default.
                if (reader.LocalName == "Persona" && reader.NamespaceURI == startNamespace && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                // Advances exactly one node per pass. After a container branch the reader sits on
                // that container's end tag, so this Read moves past it.
                reader.Read();
            }
        }

        /// <summary>
        /// Gets a persona identifier. 
        /// </summary>
        public ItemId PersonaId
        {
            // Null if the response had no PersonaId element. Otherwise the ItemId built from the
            // last one seen.
            get { return personaId; }
        }

        /// <summary>
        /// Gets a persona type. 
        /// </summary>
        public string PersonaType
        {
            // Null when PersonaType was absent and an empty string when it was present without
            // text.
            get { return personaType; }
        }

        /// <summary>
        /// Gets an object status of a persona.    
        /// </summary>
        public string PersonaObjectStatus
        {
            // Returns the status text exactly as parsed, or null if the element never appeared.
            get { return personaObjectStatus; }
        }

        /// <summary>
        /// Gets a creation time of a persona.    
        /// </summary>
        public DateTime CreationTime
        {
            // DateTime.MinValue means no CreationTime was parsed or its text was empty. Any other
            // value came from Util.ParseDateTime.
            get { return creationTime; }
        }

        /// <summary>
        /// Gets a sort key of the first and last name of a persona.   
        /// </summary>
        public string DisplayNameFirstLastSortKey
        {
            // Null unless DisplayNameFirstLastSortKey was present. There is no fallback to the
            // display name.
            get { return displayNameFirstLastSortKey; }
        }

        /// <summary>
        /// Gets a sort key of the last and first name of a persona.    
        /// </summary>
        public string DisplayNameLastFirstSortKey
        {
            // Null unless DisplayNameLastFirstSortKey was present. It is not derived from
            // DisplayNameLastFirst.
            get { return displayNameLastFirstSortKey; }
        }

        /// <summary>
        /// Gets a sort key of a company name of a persona.    
        /// </summary>
        public string CompanyNameSortKey
        {
            // Returns the CompanyNameSortKey text as read, independent of CompanyName.
            get { return companyNameSortKey; }
        }

        /// <summary>
        /// Gets a sort key of the name by city of residence of a persona.    
        /// </summary>
        public string HomeCitySortKey
        {
            // Returns the HomeCitySortKey text, which is unrelated to HomeCity within this class.
            get { return homeCitySortKey; }
        }

        /// <summary>
        /// Gets a sort key by work city.    
        /// </summary>
        public string WorkCitySortKey
        {
            // Returns the WorkCitySortKey text, or null when that element was missing.
            get { return workCitySortKey; }
        }

        /// <summary>
        /// Gets a header of the first and last name of a persona.   
        /// </summary>
        public string DisplayNameFirstLastHeader
        {
            // Returns the DisplayNameFirstLastHeader text unchanged.
            get { return displayNameFirstLastHeader; }
        }

        /// <summary>
        /// Gets a the last and first name of a persona header as displayed in an alphabetical listing with the last and first name.    
        /// </summary>
        public string DisplayNameLastFirstHeader
        {
            // Returns the DisplayNameLastFirstHeader text unchanged, or null.
            get { return displayNameLastFirstHeader; }
        }

        /// <summary>
        /// Gets a name of a persona that is configured by the user to identify the Persona in the user interface.    
        /// </summary>
        public string DisplayName
        {
            // The singular DisplayName text. Attributed alternatives are only in DisplayNames.
            get { return displayName; }
        }

        /// <summary>
        /// Gets a display name of a persona with the first name before the surname.    
        /// </summary>
        public string DisplayNameFirstLast
        {
            // Returns DisplayNameFirstLast as sent. Nothing here builds it from GivenName and
            // Surname.
            get { return displayNameFirstLast; }
        }

        /// <summary>
        /// Gets a display name of a persona with the surname before the first name.    
        /// </summary>
        public string DisplayNameLastFirst
        {
            // Returns DisplayNameLastFirst as sent, or null if the element was absent.
            get { return displayNameLastFirst; }
        }

        /// <summary>
        /// Gets a string identifier that is used to file a persona.    
        /// </summary>
        public string FileAs
        {
            // The FileAs text, overwritten by any later FileAs element in the same Persona.
            get { return fileAs; }
        }

        /// <summary>
        /// Gets an identifier of a persona.    
        /// </summary>
        public string FileAsId
        {
            // The FileAsId text, separate from the attributed values in FileAsIds.
            get { return fileAsId; }
        }   

        /// <summary>
        /// Gets a display name prefix that is displayed for a persona.    
        /// </summary>
        public string DisplayNamePrefix
        {
            // The DisplayNamePrefix text, or null. The attributed list lives in
            // DisplayNamePrefixes.
            get { return displayNamePrefix; }
        }   

        /// <summary>
        /// Gets a name given to the persona.    
        /// </summary>
        public string GivenName
        {
            // The GivenName text, unrelated to the contents of GivenNames.
            get { return givenName; }
        }   

        /// <summary>
        /// Gets a middle name of a persona.    
        /// </summary>
        public string MiddleName
        {
            // The MiddleName text, or an empty string when the element had no content.
            get { return middleName; }
        }  

        /// <summary>
        /// Gets a surname of a persona.    
        /// </summary>
        public string Surname
        {
            // The Surname text, filled independently of Surnames.
            get { return surname; }
        }  

        /// <summary>
        /// Gets a generation of a persona.    
        /// </summary>
        public string Generation
        {
            // The Generation text, or null when that element was not in the response.
            get { return generation; }
        }

        /// <summary>
        /// Gets a nickname of a persona.    
        /// </summary>
        public string Nickname
        {
            // The Nickname text, unaffected by any values in Nicknames.
            get { return nickname; }
        }

        /// <summary>
        /// Gets a Kana spelling of the company name of a persona.    
        /// </summary>
        public string YomiCompanyName
        {
            // The YomiCompanyName text as read.
            get { return yomiCompanyName; }
        }

        /// <summary>
        /// Gets a Kana spelling of the first name of a persona.    
        /// </summary>
        public string YomiFirstName
        {
            // The YomiFirstName text as read, or null.
            get { return yomiFirstName; }
        }

        /// <summary>
        /// Gets a Kana spelling of the last name of a persona.    
        /// </summary>
        public string YomiLastName
        {
            // The YomiLastName text as read, or null.
            get { return yomiLastName; }
        }

        /// <summary>
        /// Gets a professional title of a persona.    
        /// </summary>
        public string Title
        {
            // The Title text, independent of the Titles list.
            get { return title; }
        }

        /// <summary>
        /// Gets a department that a persona belongs to.    
        /// </summary>
        public string Department
        {
            // The Department text, independent of the Departments list.
            get { return department; }
        }

        /// <summary>
        /// Gets a name of the company a persona works for.    
        /// </summary>
        public string CompanyName
        {
            // The CompanyName text, independent of the CompanyNames list and of
            // CompanyNameSortKey.
            get { return companyName; }
        }

        /// <summary>
        /// Gets a location of a Persona.    
        /// </summary>
        public string Location
        {
            // The Location text, independent of both OfficeLocations and Locations.
            get { return location; }
        }

        /// <summary>
        /// Gets an e-mail address to which messages may be delivered.    
        /// </summary>
        public Mailbox EmailAddress
        {
            // Null when no EmailAddress element was parsed. Otherwise the Mailbox built from the
            // inside of the last one.
            get { return emailAddress; }
        }

        /// <summary>
        /// Gets a collection of email addresses.  
        /// </summary>
        public IList<Mailbox> EmailAddresses
        {
            // The list instance Parse filled from Address items. Changes made through it are seen
            // by every later caller.
            get { return emailAddresses; }
        }

        /// <summary>
        /// Gets a collection of folder identifiers.
        /// </summary>
        public IList<FolderId> FolderIds
        {
            // The live list of FolderId objects, empty but not null when FolderIds was absent.
            get { return folderIds; }
        }

        /// <summary>
        /// Gets a telephone number of a persona.
        /// </summary>
        public PersonaPhoneNumber PhoneNumber
        {
            // Null unless a PhoneNumber element was parsed. The attributed phone lists are
            // separate properties.
            get { return phoneNumber; }
        }

        /// <summary>
        /// Gets an instant messaging address for a persona. 
        /// </summary>
        public string ImAddress
        {
            // The ImAddress text, independent of ImAddresses, ImAddresses2 and ImAddresses3.
            get { return imAddress; }
        }

        /// <summary>
        /// Gets a name of the city a persona calls home.   
        /// </summary>
        public string HomeCity
        {
            // The HomeCity text as read, or null.
            get { return homeCity; }
        }

        /// <summary>
        /// Gets a name of the city a persona may work in.	
        /// </summary>
        public string WorkCity
        {
            // The WorkCity text as read, or null.
            get { return workCity; }
        }

        /// <summary>
        /// Gets a relevance score which signifies the weighted sum of all attributions associated with the contact persona.
        /// </summary>
        public int RelevanceScore
        {
            // 0 when RelevanceScore was absent or empty. Otherwise the integer int.Parse produced.
            get { return relevanceScore; }
        }

        /// <summary>
        /// Gets a collection of persona attributions collected from different people and their most recent communication dates. 
        /// </summary>
        public IList<PersonaAttribution> Attributions
        {
            // The same list Parse appended to, in document order, possibly combining several
            // Attributions containers.
            get { return attributions; }
        }

        /// <summary>
        /// Gets a collection of string attributed values that represent a collection of display names of a persona.  
        /// </summary>
        public IList<StringAttributedValue> DisplayNames
        {
            // Live list of DisplayNames items. Empty when no such container was parsed.
            get { return displayNames; }
        }   

        /// <summary>
        /// Gets a collection of string attributed values that represent how to file a persona with a file as extracted from a directory.     
        /// </summary>
        public IList<StringAttributedValue> FileAses
        {
            // Live list of FileAses items, separate from FileAs.
            get { return fileAses; }
        }

        /// <summary>
        /// Gets a collection of string attributed values that represent identifiers of a persona.   
        /// </summary>
        public IList<StringAttributedValue> FileAsIds
        {
            // Live list of FileAsIds items, separate from FileAsId.
            get { return fileAsIds; }
        }

        /// <summary>
        /// Gets a collection of string attributed values that represent a collection of display name prefixes of a persona.    
        /// </summary>
        public IList<StringAttributedValue> DisplayNamePrefixes
        {
            // Live list of DisplayNamePrefixes items.
            get { return displayNamePrefixes; }
        }    

        /// <summary>
        /// Gets a collection of string attributed values that represent a collection of given name of a persona.     
        /// </summary>
        public IList<StringAttributedValue> GivenNames
        {
            // Live list of GivenNames items, in the order they appeared.
            get { return givenNames; }
        }

        /// <summary>
        /// Gets a collection of string attributed values that represent a collection of middle names of a persona.     
        /// </summary>
        public IList<StringAttributedValue> MiddleNames
        {
            // Live list of MiddleNames items, duplicates included.
            get { return middleNames; }
        }

        /// <summary>
        /// Gets a collection of string attributed values that represent a collection of surnames of a persona.      
        /// </summary>
        public IList<StringAttributedValue> Surnames
        {
            // Live list of Surnames items, which may disagree with Surname.
            get { return surnames; }
        }

        /// <summary>
        /// Gets a collection of string attributed values that represent a collection of generations of a persona.    
        /// </summary>
        public IList<StringAttributedValue> Generations
        {
            // Live list of Generations items.
            get { return generations; }
        }

        /// <summary>
        /// Gets a collection of string attributed values that represent a collection of nicknames of a persona.     
        /// </summary>
        public IList<StringAttributedValue> Nicknames
        {
            // Live list of Nicknames items.
            get { return nicknames; }
        }

        /// <summary>
        /// Gets a collection of string attributed values that represent a collection of initials of the given name of a persona. 
        /// </summary>
        public IList<StringAttributedValue> Initials
        {
            // Live list of Initials items. This class has no scalar counterpart for it.
            get { return initials; }
        }

        /// <summary>
        /// Gets a collection of string attributed values that represents a collection of Kana spellings of the company name of a persona.      
        /// </summary>
        public IList<StringAttributedValue> YomiCompanyNames
        {
            // Live list of YomiCompanyNames items.
            get { return yomiCompanyNames; }
        }

        /// <summary>
        /// Gets a collection of string attributed values that represent a collection of Kana spellings of the first name of a persona.     
        /// </summary>
        public IList<StringAttributedValue> YomiFirstNames
        {
            // Live list of YomiFirstNames items.
            get { return yomiFirstNames; }
        }

        /// <summary>
        /// Gets a collection of string attributed values that represent a collection of Kana spellings of the last name of a persona.    
        /// </summary>
        public IList<StringAttributedValue> YomiLastNames
        {
            // Live list of YomiLastNames items.
            get { return yomiLastNames; }
        }

        /// <summary>
        /// Gets a collection of phone number attributed values that represent a collection of business telephone numbers of a persona.     
        /// </summary>
        public IList<PersonaPhoneNumberAttributedValue> BusinessPhoneNumbers
        {
            // Live list filled only from the BusinessPhoneNumbers container.
            get { return businessPhoneNumbers; }
        }

        /// <summary>
        /// Gets a collection of phone number attributed values that represent a collection of business telephone numbers of a persona.    
        /// </summary>
        public IList<PersonaPhoneNumberAttributedValue> BusinessPhoneNumbers2
        {
            // Live list filled only from BusinessPhoneNumbers2, never from BusinessPhoneNumbers.
            get { return businessPhoneNumbers2; }
        }

        /// <summary>
        /// Gets a collection of phone number attributed values that represent a collection of home telephone numbers of a persona.     
        /// </summary>
        public IList<PersonaPhoneNumberAttributedValue> HomePhones
        {
            // Live list filled only from HomePhones.
            get { return homePhones; }
        }

        /// <summary>
        /// Gets a collection of phone number attributed values that represent a collection of home telephone numbers of a persona.    
        /// </summary>
        public IList<PersonaPhoneNumberAttributedValue> HomePhones2
        {
            // Live list filled only from HomePhones2.
            get { return homePhones2; }
        }

        /// <summary>
        /// Gets a collection of phone number attributed values that represent a collection of mobile telephone numbers of a persona.    
        /// </summary>
        public IList<PersonaPhoneNumberAttributedValue> MobilePhones
        {
            // Live list filled only from MobilePhones.
            get { return mobilePhones; }
        }

        /// <summary>
        /// Gets a collection of phone number attributed values that represent a collection of mobile telephone numbers of a persona.    
        /// </summary>      
        public IList<PersonaPhoneNumberAttributedValue> MobilePhones2
        {
            // Live list filled only from MobilePhones2.
            get { return mobilePhones2; }
        }

        /// <summary>
        /// Gets a collection of phone number attributed values that represent a collection of telephone numbers of the assistant of a persona.     
        /// </summary>
        public IList<PersonaPhoneNumberAttributedValue> AssistantPhoneNumbers
        {
            // Live list of AssistantPhoneNumbers items.
            get { return assistantPhoneNumbers; }
        }

        /// <summary>
        /// Gets a collection of phone number attributed values that represent a collection of callback telephone numbers of a persona.    
        /// </summary>
        public IList<PersonaPhoneNumberAttributedValue> CallbackPhones
        {
            // Live list of CallbackPhones items.
            get { return callbackPhones; }
        }

        /// <summary>
        /// Gets a collection of phone number attributed values that represent a collection of car telephone numbers of a persona.     
        /// </summary>
        public IList<PersonaPhoneNumberAttributedValue> CarPhones
        {
            // Live list of CarPhones items.
            get { return carPhones; }
        }
  
        /// <summary>
        /// Gets a collection of phone number attributed values that represent a collection of home fax numbers of a persona.    
        /// </summary>
        public IList<PersonaPhoneNumberAttributedValue> HomeFaxes
        {
            // Live list of HomeFaxes items.
            get { return homeFaxes; }
        }

        /// <summary>
        /// Gets a collection of phone number attributed values that represent a collection of the primary telephone numbers of a persona's company.    
        /// </summary>
        public IList<PersonaPhoneNumberAttributedValue> OrganizationMainPhones
        {
            // Live list of OrganizationMainPhones items.
            get { return organizationMainPhones; }
        }

        /// <summary>
        /// Gets a collection of phone number attributed values that represent a collection of fax numbers that are not assigned to a preset type.    
        /// </summary>
        public IList<PersonaPhoneNumberAttributedValue> OtherFaxes
        {
            // Live list of OtherFaxes items.
            get { return otherFaxes; }
        }

        /// <summary>
        /// Gets a collection of phone number attributed values that represent a collection of telephone numbers not assigned to a preset type.   
        /// </summary>
        public IList<PersonaPhoneNumberAttributedValue> OtherTelephones
        {
            // Live list of OtherTelephones items, separate from OtherPhones2.
            get { return otherTelephones; }
        }

        /// <summary>
        /// Gets a collection of phone number attributed values that represent a collection of telephone numbers not assigned to a preset type.   
        /// </summary>
        public IList<PersonaPhoneNumberAttributedValue> OtherPhones2
        {
            // Live list of OtherPhones2 items, separate from OtherTelephones.
            get { return otherPhones2; }
        }

        /// <summary>
        /// Gets a collection of phone number attributed values that represent a collection of pager numbers of a persona.     
        /// </summary>
        public IList<PersonaPhoneNumberAttributedValue> Pagers
        {
            // Live list of Pagers items.
            get { return pagers; }
        }

        /// <summary>
        /// Gets a collection of phone number attributed values that represent a collection of radio telephone numbers of a persona.    
        /// </summary>
        public IList<PersonaPhoneNumberAttributedValue> RadioPhones
        {
            // Live list of RadioPhones items.
            get { return radioPhones; }
        }

        /// <summary>
        /// Gets a collection of phone number attributed values that represent a collection of telex numbers of a persona.     
        /// </summary>
        public IList<PersonaPhoneNumberAttributedValue> TelexNumbers
        {
            // Live list of TelexNumbers items.
            get { return telexNumbers; }
        }

        /// <summary>
        /// Gets a collection of phone number attributed values that represent a collection of TTY/TDD telephone numbers of a persona.     
        /// </summary>
        public IList<PersonaPhoneNumberAttributedValue> TTYTDDPhoneNumbers
        {
            // Live list of TTYTDDPhoneNumbers items.
            get { return tTYTDDPhoneNumbers; }
        }

        /// <summary>
        /// Gets a collection of phone number attributed values that represent a collection of work fax numbers of a persona.
        /// </summary>
        public IList<PersonaPhoneNumberAttributedValue> WorkFaxes
        {
            // Live list of WorkFaxes items.
            get { return workFaxes; }
        }

        /// <summary>
        /// Gets a collection of email address attributed values that represent a collection of the primary email addresses of a persona.     
        /// </summary>
        public IList<MailboxAttributedValue> Emails1
        {
            // Live list of MailboxAttributedValue objects read from Emails1.
            get { return emails1; }
        }

        /// <summary>
        /// Gets a collection of email address attributed values that represent a collection of alternative email addresses of a persona.    
        /// </summary>
        public IList<MailboxAttributedValue> Emails2
        {
            // Live list read from Emails2 only.
            get { return emails2; }
        }

        /// <summary>
        /// Gets a collection of email address attributed values that represent a collection of alternative email addresses of a persona.    
        /// </summary>
        public IList<MailboxAttributedValue> Emails3
        {
            // Live list read from Emails3 only.
            get { return emails3; }
        }

        /// <summary>
        /// Gets a collection of string attributed values that represent a collection of web page addresses that are used for a persona's business. 
        /// </summary>
        public IList<StringAttributedValue> BusinessHomePages
        {
            // Live list of BusinessHomePages items.
            get { return businessHomePages; }
        }

        /// <summary>
        /// Gets a collection of string attributed values that represent a collection of home web page addresses of a persona.    
        /// </summary>
        public IList<StringAttributedValue> PersonalHomePages
        {
            // Live list of PersonalHomePages items.
            get { return personalHomePages; }
        }

        /// <summary>
        /// Gets a collection of string attributed values that represent a collection of office locations of a persona.    
        /// </summary>
        public IList<StringAttributedValue> OfficeLocations
        {
            // Live list of OfficeLocations items.
            get { return officeLocations; }
        }

        /// <summary>
        ///Gets a collection of string attributed values that represent a collection of instant messaging address of a persona.     
        /// </summary>
        public IList<StringAttributedValue> ImAddresses
        {
            // Live list of ImAddresses items, separate from ImAddress.
            get { return imAddresses; }
        }    

        /// <summary>
        /// Gets a collection of string attributed values that represent a collection of instant messaging address of a persona.    
        /// </summary>
        public IList<StringAttributedValue> ImAddresses2
        {
            // Live list of ImAddresses2 items.
            get { return imAddresses2; }
        }

        /// <summary>
        /// Gets a collection of string attributed values that represent a collection of instant messaging address of a persona.    
        /// </summary>
        public IList<StringAttributedValue> ImAddresses3
        {
            // Live list of ImAddresses3 items.
            get { return imAddresses3; }
        }

        /// <summary>
        /// Gets a collection of postal address attributed values that represent a collection of business addresses of a persona.    
        /// </summary>
        public IList<PersonaPostalAddressAttributedValue> BusinessAddresses
        {
            // Live list of PersonaPostalAddressAttributedValue objects from BusinessAddresses.
            get { return businessAddresses; }
        }

        /// <summary>
        /// Gets a collection of string postal address attributed values that represent a collection of home addresses of a persona.     
        /// </summary>
        public IList<PersonaPostalAddressAttributedValue> HomeAddresses
        {
            // Live list from HomeAddresses only.
            get { return homeAddresses; }
        }

        /// <summary>
        /// Gets a collection of postal address attributed values that represent a collection of other addresses of a persona.     
        /// </summary>
        public IList<PersonaPostalAddressAttributedValue> OtherAddresses
        {
            // Live list from OtherAddresses only.
            get { return otherAddresses; }
        }

        /// <summary>
        /// Gets a collection of string attributed values that represent a collection of professional titles of a persona.    
        /// </summary>
        public IList<StringAttributedValue> Titles
        {
            // Live list of Titles items, which may differ from Title.
            get { return titles; }
        }

        /// <summary>
        /// Gets a collection of string attributed values that represent a collection of departments that a persona belongs to.
        /// </summary>
        public IList<StringAttributedValue> Departments
        {
            // Live list of Departments items.
            get { return departments; }
        }

        /// <summary>
        /// Gets a collection of string attributed values that represent a collection of company names of a persona.    
        /// </summary>
        public IList<StringAttributedValue> CompanyNames
        {
            // Live list of CompanyNames items.
            get { return companyNames; }
        }

        /// <summary>
        /// Gets a collection of string attributed values that represent a collection of name of managers of a persona.     
        /// </summary>
        public IList<StringAttributedValue> Managers
        {
            // Live list of Managers items, stored as plain attributed strings.
            get { return managers; }
        }

        /// <summary>
        /// Gets a collection of string attributed values that represent a collection of name of assistants of a persona.     
        /// </summary>
        public IList<StringAttributedValue> AssistantNames
        {
            // Live list of AssistantNames items.
            get { return assistantNames; }
        }

        /// <summary>
        /// Gets a collection of string attributed values that represent a collection of professions of a persona.    
        /// </summary>
        public IList<StringAttributedValue> Professions
        {
            // Live list of Professions items.
            get { return professions; }
        }

        /// <summary>
        /// Gets a collection of string attributed values that represent a collection of spouse names of a persona.     
        /// </summary>
        public IList<StringAttributedValue> SpouseNames
        {
            // Live list of SpouseNames items.
            get { return spouseNames; }
        }

        /// <summary>
        /// Gets a collection of string attributed values that represent a collection of names of the children of a persona.     
        /// </summary>
        public IList<StringAttributedValue> Children
        {
            // Live list of Children items.
            get { return children; }
        }

        /// <summary>
        /// Gets a collection of string attributed values that represent a collection of the schools a persona attended.     
        /// </summary>
        public IList<StringAttributedValue> Schools
        {
            // Live list of Schools items.
            get { return schools; }
        }

        /// <summary>
        /// Gets a collection of string attributed values that represent a collection of hobbies of a persona.     
        /// </summary>
        public IList<StringAttributedValue> Hobbies
        {
            // Live list of Hobbies items.
            get { return hobbies; }
        }

        /// <summary>
        /// Gets a collection of string attributed values that represent a collection of wedding anniversaries of a persona.     
        /// </summary>
        public IList<StringAttributedValue> WeddingAnniversaries
        {
            // Live list of WeddingAnniversaries items, kept as strings rather than dates.
            get { return weddingAnniversaries; }
        }    

        /// <summary>
        /// Gets a collection of string attributed values that represent a collection of birthdays of a persona.      
        /// </summary>
        public IList<StringAttributedValue> Birthdays
        {
            // Live list of Birthdays items, kept as strings rather than dates.
            get { return birthdays; }
        }

        /// <summary>
        /// Gets a collection of string attributed values that represent a collection of locations of a persona.      
        /// </summary>
        public IList<StringAttributedValue> Locations
        {
            // Live list of Locations items, which may differ from Location.
            get { return locations; }
        }

        /// <summary>
        /// Gets a collection of extended property attributed values that represent a collection of extended properties of a persona.    
        /// </summary>
        public IList<ExtendedPropertyAttributedValue> ExtendedProperties
        {
            // Live list of ExtendedPropertyAttributedValue objects, empty when ExtendedProperties
            // was absent.
            get { return extendedProperties; }
        }
    }
}
