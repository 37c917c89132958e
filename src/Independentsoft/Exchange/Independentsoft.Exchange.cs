namespace Independentsoft.Exchange
{
    /// <summary>
    /// Represents a contact property path.
    /// </summary>
    public class ContactPropertyPath : ItemPropertyPath
    {
        /// <summary>
        /// The file as property path.
        /// </summary>
        public static readonly UnindexedPropertyPath FileAs = new UnindexedPropertyPath("contacts:FileAs");

        /// <summary>
        /// The file as mapping property path.
        /// </summary>
        public static readonly UnindexedPropertyPath FileAsMapping = new UnindexedPropertyPath("contacts:FileAsMapping");

        /// <summary>
        /// The given name property path.
        /// </summary>
        public static readonly UnindexedPropertyPath GivenName = new UnindexedPropertyPath("contacts:GivenName");

        /// <summary>
        /// The initials property path.
        /// </summary>
        public static readonly UnindexedPropertyPath Initials = new UnindexedPropertyPath("contacts:Initials");

        /// <summary>
        /// The middle name property path.
        /// </summary>
        public static readonly UnindexedPropertyPath MiddleName = new UnindexedPropertyPath("contacts:MiddleName");

        /// <summary>
        /// The nick name property path.
        /// </summary>
        public static readonly UnindexedPropertyPath Nickname = new UnindexedPropertyPath("contacts:Nickname");

        /// <summary>
        /// The complete name property path.
        /// </summary>
        public static readonly UnindexedPropertyPath CompleteName = new UnindexedPropertyPath("contacts:CompleteName");

        /// <summary>
        /// The company name property path.
        /// </summary>
        public static readonly UnindexedPropertyPath CompanyName = new UnindexedPropertyPath("contacts:CompanyName");

        /// <summary>
        /// The home address property path.
        /// </summary>
        public static readonly PropertyId HomeAddress = new PropertyId(32794, StandardPropertySet.Address, MapiPropertyType.String);

        /// <summary>
        /// The business address property path.
        /// </summary>
        public static readonly PropertyId BusinessAddress = new PropertyId(32795, StandardPropertySet.Address, MapiPropertyType.String);

        /// <summary>
        /// The other address property path.
        /// </summary>
        public static readonly PropertyId OtherAddress = new PropertyId(32796, StandardPropertySet.Address, MapiPropertyType.String);

        /// <summary>
        /// The home street property path.
        /// </summary>
        public static readonly IndexedPropertyPath HomeAddressStreet = new IndexedPropertyPath(IndexedPropertyPathUri.Street, "Home");

        /// <summary>
        /// The home city property path.
        /// </summary>
        public static readonly IndexedPropertyPath HomeAddressCity = new IndexedPropertyPath(IndexedPropertyPathUri.City, "Home");

        /// <summary>
        /// The home state property path.
        /// </summary>
        public static readonly IndexedPropertyPath HomeAddressState = new IndexedPropertyPath(IndexedPropertyPathUri.State, "Home");

        /// <summary>
        /// The home country property path.
        /// </summary>
        public static readonly IndexedPropertyPath HomeAddressCountry = new IndexedPropertyPath(IndexedPropertyPathUri.Country, "Home");

        /// <summary>
        /// The home postal code property path.
        /// </summary>
        public static readonly IndexedPropertyPath HomeAddressPostalCode = new IndexedPropertyPath(IndexedPropertyPathUri.PostalCode, "Home");

        /// <summary>
        /// The business street property path.
        /// </summary>
        public static readonly IndexedPropertyPath BusinessAddressStreet = new IndexedPropertyPath(IndexedPropertyPathUri.Street, "Business");

        /// <summary>
        /// The business city property path.
        /// </summary>
        public static readonly IndexedPropertyPath BusinessAddressCity = new IndexedPropertyPath(IndexedPropertyPathUri.City, "Business");

        /// <summary>
        /// The business state property path.
        /// </summary>
        public static readonly IndexedPropertyPath BusinessAddressState = new IndexedPropertyPath(IndexedPropertyPathUri.State, "Business");

        /// <summary>
        /// The business country property path.
        /// </summary>
        public static readonly IndexedPropertyPath BusinessAddressCountry = new IndexedPropertyPath(IndexedPropertyPathUri.Country, "Business");

        /// <summary>
        /// The business postal code property path.
        /// </summary>
        public static readonly IndexedPropertyPath BusinessAddressPostalCode = new IndexedPropertyPath(IndexedPropertyPathUri.PostalCode, "Business");

        /// <summary>
        /// The other street property path.
        /// </summary>
        public static readonly IndexedPropertyPath OtherAddressStreet = new IndexedPropertyPath(IndexedPropertyPathUri.Street, "Other");

        /// <summary>
        /// The other city property path.
        /// </summary>
        public static readonly IndexedPropertyPath OtherAddressCity = new IndexedPropertyPath(IndexedPropertyPathUri.City, "Other");

        /// <summary>
        /// The other state property path.
        /// </summary>
        public static readonly IndexedPropertyPath OtherAddressState = new IndexedPropertyPath(IndexedPropertyPathUri.State, "Other");

        /// <summary>
        /// The other country property path.
        /// </summary>
        public static readonly IndexedPropertyPath OtherAddressCountry = new IndexedPropertyPath(IndexedPropertyPathUri.Country, "Other");

        /// <summary>
        /// The other postal code property path.
        /// </summary>
        public static readonly IndexedPropertyPath OtherAddressPostalCode = new IndexedPropertyPath(IndexedPropertyPathUri.PostalCode, "Other");

        /// <summary>
        /// The assistant phone property path.
        /// </summary>
        public static readonly IndexedPropertyPath AssistantPhone = new IndexedPropertyPath(IndexedPropertyPathUri.PhoneNumber, "AssistantPhone");

        /// <summary>
        /// The business fax property path.
        /// </summary>
        public static readonly IndexedPropertyPath BusinessFax = new IndexedPropertyPath(IndexedPropertyPathUri.PhoneNumber, "BusinessFax");

        /// <summary>
        /// The business phone property path.
        /// </summary>
        public static readonly IndexedPropertyPath BusinessPhone = new IndexedPropertyPath(IndexedPropertyPathUri.PhoneNumber, "BusinessPhone");

        /// <summary>
        /// The business phone2 property path.
        /// </summary>
        public static readonly IndexedPropertyPath BusinessPhone2 = new IndexedPropertyPath(IndexedPropertyPathUri.PhoneNumber, "BusinessPhone2");

        /// <summary>
        /// The callback phone property path.
        /// </summary>
        public static readonly IndexedPropertyPath CallbackPhone = new IndexedPropertyPath(IndexedPropertyPathUri.PhoneNumber, "Callback");

        /// <summary>
        /// The car phone property path.
        /// </summary>
        public static readonly IndexedPropertyPath CarPhone = new IndexedPropertyPath(IndexedPropertyPathUri.PhoneNumber, "CarPhone");

        /// <summary>
        /// The company phone property path.
        /// </summary>
        public static readonly IndexedPropertyPath CompanyPhone = new IndexedPropertyPath(IndexedPropertyPathUri.PhoneNumber, "CompanyMainPhone");

        /// <summary>
        /// The home fax property path.
        /// </summary>
        public static readonly IndexedPropertyPath HomeFax = new IndexedPropertyPath(IndexedPropertyPathUri.PhoneNumber, "HomeFax");

        /// <summary>
        /// The home phone property path.
        /// </summary>
        public static readonly IndexedPropertyPath HomePhone = new IndexedPropertyPath(IndexedPropertyPathUri.PhoneNumber, "HomePhone");

        /// <summary>
        /// The home phone2 property path.
        /// </summary>
        public static readonly IndexedPropertyPath HomePhone2 = new IndexedPropertyPath(IndexedPropertyPathUri.PhoneNumber, "HomePhone2");

        /// <summary>
        /// The isdn property path.
        /// </summary>
        public static readonly IndexedPropertyPath Isdn = new IndexedPropertyPath(IndexedPropertyPathUri.PhoneNumber, "Isdn");

        /// <summary>
        /// The mobile phone property path.
        /// </summary>
        public static readonly IndexedPropertyPath MobilePhone = new IndexedPropertyPath(IndexedPropertyPathUri.PhoneNumber, "MobilePhone");

        /// <summary>
        /// The other fax property path.
        /// </summary>
        public static readonly IndexedPropertyPath OtherFax = new IndexedPropertyPath(IndexedPropertyPathUri.PhoneNumber, "OtherFax");

        /// <summary>
        /// The other phone property path.
        /// </summary>
        public static readonly IndexedPropertyPath OtherPhone = new IndexedPropertyPath(IndexedPropertyPathUri.PhoneNumber, "OtherTelephone");

        /// <summary>
        /// The pager property path.
        /// </summary>
        public static readonly IndexedPropertyPath Pager = new IndexedPropertyPath(IndexedPropertyPathUri.PhoneNumber, "Pager");

        /// <summary>
        /// The primary phone property path.
        /// </summary>
        public static readonly IndexedPropertyPath PrimaryPhone = new IndexedPropertyPath(IndexedPropertyPathUri.PhoneNumber, "PrimaryPhone");

        /// <summary>
        /// The radio phone property path.
        /// </summary>
        public static readonly IndexedPropertyPath RadioPhone = new IndexedPropertyPath(IndexedPropertyPathUri.PhoneNumber, "RadioPhone");

        /// <summary>
        /// The telex property path.
        /// </summary>
        public static readonly IndexedPropertyPath Telex = new IndexedPropertyPath(IndexedPropertyPathUri.PhoneNumber, "Telex");

        /// <summary>
        /// The tty tdd property path.
        /// </summary>
        public static readonly IndexedPropertyPath TtyTddPhone = new IndexedPropertyPath(IndexedPropertyPathUri.PhoneNumber, "TtyTddPhone");

        /// <summary>
        /// The assistant name property path.
        /// </summary>
        public static readonly UnindexedPropertyPath AssistantName = new UnindexedPropertyPath("contacts:AssistantName");

        /// <summary>
        /// The birthday property path.
        /// </summary>
        public static readonly UnindexedPropertyPath Birthday = new UnindexedPropertyPath("contacts:Birthday");

        /// <summary>
        /// The business home page property path.
        /// </summary>
        public static readonly UnindexedPropertyPath BusinessHomePage = new UnindexedPropertyPath("contacts:BusinessHomePage");

        /// <summary>
        /// The children property path.
        /// </summary>
        public static readonly UnindexedPropertyPath Children = new UnindexedPropertyPath("contacts:Children");

        /// <summary>
        /// The companies property path.
        /// </summary>
        public static readonly UnindexedPropertyPath Companies = new UnindexedPropertyPath("contacts:Companies");

        /// <summary>
        /// The department property path.
        /// </summary>
        public static readonly UnindexedPropertyPath Department = new UnindexedPropertyPath("contacts:Department");

        /// <summary>
        /// The generation property path.
        /// </summary>
        public static readonly UnindexedPropertyPath Generation = new UnindexedPropertyPath("contacts:Generation");

        /// <summary>
        /// The instant messenger address1 property path.
        /// </summary>
        public static readonly IndexedPropertyPath InstantMessengerAddress1 = new IndexedPropertyPath(IndexedPropertyPathUri.InstantMessengerAddress, "ImAddress1");

        /// <summary>
        /// The instant messenger address2 property path.
        /// </summary>
        public static readonly IndexedPropertyPath InstantMessengerAddress2 = new IndexedPropertyPath(IndexedPropertyPathUri.InstantMessengerAddress, "ImAddress2");

        /// <summary>
        /// The instant messenger address3 property path.
        /// </summary>
        public static readonly IndexedPropertyPath InstantMessengerAddress3 = new IndexedPropertyPath(IndexedPropertyPathUri.InstantMessengerAddress, "ImAddress3");

        /// <summary>
        /// The job title property path.
        /// </summary>
        public static readonly UnindexedPropertyPath JobTitle = new UnindexedPropertyPath("contacts:JobTitle");

        /// <summary>
        /// The manager property path.
        /// </summary>
        public static readonly UnindexedPropertyPath Manager = new UnindexedPropertyPath("contacts:Manager");

        /// <summary>
        /// The mileage property path.
        /// </summary>
        public static readonly UnindexedPropertyPath Mileage = new UnindexedPropertyPath("contacts:Mileage");

        /// <summary>
        /// The office location property path.
        /// </summary>
        public static readonly UnindexedPropertyPath OfficeLocation = new UnindexedPropertyPath("contacts:OfficeLocation");

        /// <summary>
        /// The selected mailing address property path.
        /// </summary>
        public static readonly UnindexedPropertyPath SelectedMailingAddress = new UnindexedPropertyPath("contacts:PostalAddressIndex");

        /// <summary>
        /// The profession property path.
        /// </summary>
        public static readonly UnindexedPropertyPath Profession = new UnindexedPropertyPath("contacts:Profession");

        /// <summary>
        /// The spouse name property path.
        /// </summary>
        public static readonly UnindexedPropertyPath SpouseName = new UnindexedPropertyPath("contacts:SpouseName");

        /// <summary>
        /// The surname property path.
        /// </summary>
        public static readonly UnindexedPropertyPath Surname = new UnindexedPropertyPath("contacts:Surname");

        /// <summary>
        /// The wedding anniversary property path.
        /// </summary>
        public static readonly UnindexedPropertyPath WeddingAnniversary = new UnindexedPropertyPath("contacts:WeddingAnniversary");

        /// <summary>
        /// The alias property path.
        /// </summary>
        public static readonly UnindexedPropertyPath Alias = new UnindexedPropertyPath("contacts:Alias");

        /// <summary>
        /// The directory id property path.
        /// </summary>
        public static readonly UnindexedPropertyPath DirectoryId = new UnindexedPropertyPath("contacts:DirectoryId");

        /// <summary>
        /// The direct reports property path.
        /// </summary>
        public static readonly UnindexedPropertyPath DirectReports = new UnindexedPropertyPath("contacts:DirectReports");

        /// <summary>
        /// The manager mailbox property path.
        /// </summary>
        public static readonly UnindexedPropertyPath ManagerMailbox = new UnindexedPropertyPath("contacts:ManagerMailbox");

        /// <summary>
        /// The ms exchange certificate property path.
        /// </summary>
        public static readonly UnindexedPropertyPath MSExchangeCertificate = new UnindexedPropertyPath("contacts:MSExchangeCertificate");

        /// <summary>
        /// The notes property path.
        /// </summary>
        public static readonly UnindexedPropertyPath Notes = new UnindexedPropertyPath("contacts:Notes");

        /// <summary>
        /// The phonetic full name property path.
        /// </summary>
        public static readonly UnindexedPropertyPath PhoneticFullName = new UnindexedPropertyPath("contacts:PhoneticFullName");

        /// <summary>
        /// The phonetic first name property path.
        /// </summary>
        public static readonly UnindexedPropertyPath PhoneticFirstName = new UnindexedPropertyPath("contacts:PhoneticFirstName");

        /// <summary>
        /// The phonetic last name property path.
        /// </summary>
        public static readonly UnindexedPropertyPath PhoneticLastName = new UnindexedPropertyPath("contacts:PhoneticLastName");

        /// <summary>
        /// The photo property path.
        /// </summary>
        public static readonly UnindexedPropertyPath Photo = new UnindexedPropertyPath("contacts:Photo");

        /// <summary>
        /// The user smime certificate property path.
        /// </summary>
        public static readonly UnindexedPropertyPath UserSMIMECertificate = new UnindexedPropertyPath("contacts:UserSMIMECertificate");

        /// <summary>
        /// The email1 address property path.
        /// </summary>
        public static readonly PropertyId Email1Address = new PropertyId(32899, StandardPropertySet.Address, MapiPropertyType.String);

        /// <summary>
        /// The email2 address property path.
        /// </summary>
        public static readonly PropertyId Email2Address = new PropertyId(32915, StandardPropertySet.Address, MapiPropertyType.String);

        /// <summary>
        /// The email3 address property path.
        /// </summary>
        public static readonly PropertyId Email3Address = new PropertyId(32931, StandardPropertySet.Address, MapiPropertyType.String);

        /// <summary>
        /// The email1 display name property path.
        /// </summary>
        public static readonly PropertyId Email1DisplayName = new PropertyId(32900, StandardPropertySet.Address, MapiPropertyType.String);

        /// <summary>
        /// The email2 display name property path.
        /// </summary>
        public static readonly PropertyId Email2DisplayName = new PropertyId(32916, StandardPropertySet.Address, MapiPropertyType.String);

        /// <summary>
        /// The email3 display name property path.
        /// </summary>
        public static readonly PropertyId Email3DisplayName = new PropertyId(32932, StandardPropertySet.Address, MapiPropertyType.String);

        /// <summary>
        /// The email1 display as property path.
        /// </summary>
        public static readonly PropertyId Email1DisplayAs = new PropertyId(32896, StandardPropertySet.Address, MapiPropertyType.String);

        /// <summary>
        /// The email2 display as property path.
        /// </summary>
        public static readonly PropertyId Email2DisplayAs = new PropertyId(32912, StandardPropertySet.Address, MapiPropertyType.String);

        /// <summary>
        /// The email3 display as property path.
        /// </summary>
        public static readonly PropertyId Email3DisplayAs = new PropertyId(32928, StandardPropertySet.Address, MapiPropertyType.String);

        /// <summary>
        /// The email1 type property path.
        /// </summary>
        public static readonly PropertyId Email1Type = new PropertyId(32898, StandardPropertySet.Address, MapiPropertyType.String);

        /// <summary>
        /// The email2 type property path.
        /// </summary>
        public static readonly PropertyId Email2Type = new PropertyId(32914, StandardPropertySet.Address, MapiPropertyType.String);

        /// <summary>
        /// The email3 type property path.
        /// </summary>
        public static readonly PropertyId Email3Type = new PropertyId(32930, StandardPropertySet.Address, MapiPropertyType.String);

        /// <summary>
        /// The has picture property path.
        /// </summary>
        public static readonly PropertyId HasPicture = new PropertyId(32789, StandardPropertySet.Address, MapiPropertyType.Boolean);

        /// <summary>
        /// The gender property path.
        /// </summary>
        public static readonly PropertyTag Gender = MapiPropertyTag.PR_GENDER;

        /// <summary>
        /// The title property path.
        /// </summary>
        public static readonly PropertyTag Title = MapiPropertyTag.PR_DISPLAY_NAME_PREFIX;

        /// <summary>
        /// This list is filled once by the static constructor and is never handed out directly.
        /// </summary>
        private static System.Collections.Generic.IList<PropertyPath> propertyPathsList = new System.Collections.Generic.List<PropertyPath>();

        /// <summary>
        /// Static field initializers run before this body, so every field added below is already
        /// assigned. Reading ItemPropertyPath.AllPropertyPaths here makes the base type initialize
        /// first, which puts the item paths at the front of the list.
        /// </summary>
        static ContactPropertyPath()
        {                     
            for (int i = 0; i < ItemPropertyPath.AllPropertyPaths.Count; i++)
            {
                propertyPathsList.Add(ItemPropertyPath.AllPropertyPaths[i]);
            }
            
            // The contact paths follow the item paths in declaration order. A new public path has
            // to be added here as well, or AllPropertyPaths will not include it.
            propertyPathsList.Add(FileAs);
            propertyPathsList.Add(FileAsMapping);
            propertyPathsList.Add(GivenName);
            propertyPathsList.Add(Initials);
            propertyPathsList.Add(MiddleName);
            propertyPathsList.Add(Nickname);
            propertyPathsList.Add(CompleteName);
            propertyPathsList.Add(CompanyName);
            propertyPathsList.Add(HomeAddress);
            propertyPathsList.Add(BusinessAddress);
            propertyPathsList.Add(OtherAddress);
            propertyPathsList.Add(HomeAddressStreet);
            propertyPathsList.Add(HomeAddressCity);
            propertyPathsList.Add(HomeAddressState);
            propertyPathsList.Add(HomeAddressCountry);
            propertyPathsList.Add(HomeAddressPostalCode);
            propertyPathsList.Add(BusinessAddressStreet);
            propertyPathsList.Add(BusinessAddressCity);
            propertyPathsList.Add(BusinessAddressState);
            propertyPathsList.Add(BusinessAddressCountry);
            propertyPathsList.Add(BusinessAddressPostalCode);
            propertyPathsList.Add(OtherAddressStreet);
            propertyPathsList.Add(OtherAddressCity);
            propertyPathsList.Add(OtherAddressState);
            propertyPathsList.Add(OtherAddressCountry);
            propertyPathsList.Add(OtherAddressPostalCode);
            propertyPathsList.Add(AssistantPhone);
            propertyPathsList.Add(BusinessFax);
            propertyPathsList.Add(BusinessPhone);
            propertyPathsList.Add(BusinessPhone2);
            propertyPathsList.Add(CallbackPhone);
            propertyPathsList.Add(CarPhone);
            propertyPathsList.Add(CompanyPhone);
            propertyPathsList.Add(HomeFax);
            propertyPathsList.Add(HomePhone);
            propertyPathsList.Add(HomePhone2);
            propertyPathsList.Add(Isdn);
            propertyPathsList.Add(MobilePhone);
            propertyPathsList.Add(OtherFax);
            propertyPathsList.Add(OtherPhone);
            propertyPathsList.Add(Pager);
            propertyPathsList.Add(PrimaryPhone);
            propertyPathsList.Add(RadioPhone);
            propertyPathsList.Add(Telex);
            propertyPathsList.Add(TtyTddPhone);
            propertyPathsList.Add(AssistantName);
            propertyPathsList.Add(Birthday);
            propertyPathsList.Add(BusinessHomePage);
            propertyPathsList.Add(Children);
            propertyPathsList.Add(Companies);
            propertyPathsList.Add(Department);
            propertyPathsList.Add(Generation);
            propertyPathsList.Add(InstantMessengerAddress1);
            propertyPathsList.Add(InstantMessengerAddress2);
            propertyPathsList.Add(InstantMessengerAddress3);
            propertyPathsList.Add(JobTitle);
            propertyPathsList.Add(Manager);
            propertyPathsList.Add(Mileage);
            propertyPathsList.Add(OfficeLocation);
            propertyPathsList.Add(SelectedMailingAddress);
            propertyPathsList.Add(Profession);
            propertyPathsList.Add(SpouseName);
            propertyPathsList.Add(Surname);
            propertyPathsList.Add(WeddingAnniversary);
            propertyPathsList.Add(Alias);
            propertyPathsList.Add(DirectoryId);
            propertyPathsList.Add(DirectReports);
            propertyPathsList.Add(ManagerMailbox);
            propertyPathsList.Add(MSExchangeCertificate);
            propertyPathsList.Add(Notes);
            propertyPathsList.Add(PhoneticFullName);
            propertyPathsList.Add(PhoneticFirstName);
            propertyPathsList.Add(PhoneticLastName);
            propertyPathsList.Add(Photo);
            propertyPathsList.Add(UserSMIMECertificate);
            propertyPathsList.Add(Email1Address);
            propertyPathsList.Add(Email2Address);
            propertyPathsList.Add(Email3Address);
            propertyPathsList.Add(Email1DisplayName);
            propertyPathsList.Add(Email2DisplayName);
            propertyPathsList.Add(Email3DisplayName);
            propertyPathsList.Add(Email1DisplayAs);
            propertyPathsList.Add(Email2DisplayAs);
            propertyPathsList.Add(Email3DisplayAs);
            propertyPathsList.Add(Email1Type);
            propertyPathsList.Add(Email2Type);
            propertyPathsList.Add(Email3Type);
            propertyPathsList.Add(HasPicture);
            // Gender and Title are MAPI property tags, unlike the URI-based and indexed paths
            // above, but they share the same list through the common PropertyPath base.
            propertyPathsList.Add(Gender);
            propertyPathsList.Add(Title);
        }

        /// <summary>
        ///  Gets a list with all contact property paths.
        /// </summary>
        public static System.Collections.Generic.IList<PropertyPath> AllPropertyPaths
        {
            // Returns a new copy on every call, so a caller that adds or removes entries cannot
            // change the shared list or what other callers see. Each call allocates a fresh list.
            get
            {
                System.Collections.Generic.IList<PropertyPath> list = new System.Collections.Generic.List<PropertyPath>();

                for (int i = 0; i < propertyPathsList.Count; i++)
                {
                    list.Add(propertyPathsList[i]);
                }

                return list;
            }
        }

        /// <summary>
        /// Internal, so this type is used only through its static members from outside the
        /// assembly.
        /// </summary>
        internal ContactPropertyPath()
            : base()
        {
        }
    }

    /// <summary>
    /// Represents a contact folder.
    /// </summary>
    public class ContactsFolder : Folder
    {
        /// <summary>
        /// Initializes a new instance of the ContactsFolder class.
        /// </summary>
        public ContactsFolder()
        {
        }

        /// <summary>
        /// Initializes a new instance of the ContactsFolder class.
        /// </summary>
        /// <param name="displayName">The display name of this folder.</param>
        public ContactsFolder(string displayName)
            : base()
        {
            // The folder class stays null, so ToCreateXml leaves out the FolderClass element.
            this.displayName = displayName;
        }

        /// <summary>
        /// Initializes a new instance of the ContactsFolder class.
        /// </summary>
        /// <param name="displayName">The display name of this folder.</param>
        /// <param name="folderClass">The class of this folder.</param>
        public ContactsFolder(string displayName, string folderClass)
            : base()
        {
            this.displayName = displayName;
            this.folderClass = folderClass;
        }

        /// <summary>
        /// Used when reading a service response. The reader must be positioned at or inside a
        /// ContactsFolder element.
        /// </summary>
        internal ContactsFolder(System.Xml.XmlTextReader reader)
            : base()
        {
            Parse(reader);
        }

        /// <summary>
        /// Fills the folder from a ContactsFolder element in the types namespace. Child elements
        /// may come in any order. An element that appears twice overwrites the earlier value,
        /// except ExtendedProperty, which accumulates.
        /// </summary>
        private void Parse(System.Xml.XmlTextReader reader)
        {
            while (true)
            {
                // Elements are matched by local name and namespace URI, not by prefix, so any
                // prefix bound to the types namespace is accepted.
                if (reader.IsStartElement() && reader.LocalName.Equals("FolderId") && reader.NamespaceURI.Equals("http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    // FolderId reads its own element from the reader, so the reader position moves
                    // past FolderId before the end test below.
                    folderId = new FolderId(reader, "FolderId");
                }
                else if (reader.IsStartElement() && reader.LocalName.Equals("ParentFolderId") && reader.NamespaceURI.Equals("http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    parentId = new FolderId(reader, "ParentFolderId");
                }
                else if (reader.IsStartElement() && reader.LocalName.Equals("FolderClass") && reader.NamespaceURI.Equals("http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    folderClass = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName.Equals("DisplayName") && reader.NamespaceURI.Equals("http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    displayName = reader.ReadString();
                }
                else if (reader.IsStartElement() && reader.LocalName.Equals("ManagedFolderInformation") && reader.NamespaceURI.Equals("http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    managedFolderInformation = new ManagedFolderInformation(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName.Equals("EffectiveRights") && reader.NamespaceURI.Equals("http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    effectiveRights = new EffectiveRights(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName.Equals("PermissionSet") && reader.NamespaceURI.Equals("http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    permissionSet = new PermissionSet(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName.Equals("DistinguishedFolderId") && reader.NamespaceURI.Equals("http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    // ReadString returns the element's text and leaves the reader after it.
                    string distinguishesFolderId = reader.ReadString();

                    // An empty DistinguishedFolderId leaves standardFolder at its previous value
                    // instead of passing an empty string to the parser.
                    if (distinguishesFolderId != null && distinguishesFolderId.Length > 0)
                    {
                        standardFolder = EnumUtil.ParseStandardFolder(distinguishesFolderId);
                    }

                }
                else if (reader.IsStartElement() && reader.LocalName.Equals("PolicyTag") && reader.NamespaceURI.Equals("http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    retentionTag = new RetentionTag(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName.Equals("ArchiveTag") && reader.NamespaceURI.Equals("http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    archiveTag = new RetentionTag(reader);
                }
                else if (reader.IsStartElement() && reader.LocalName.Equals("TotalCount") && reader.NamespaceURI.Equals("http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    string total = reader.ReadString();

                    // An empty TotalCount keeps the previous totalCount. Non-numeric text throws
                    // from int.Parse.
                    if (total != null && total.Length > 0)
                    {
                        totalCount = int.Parse(total);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName.Equals("ChildFolderCount") && reader.NamespaceURI.Equals("http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    string childFolder = reader.ReadString();

                    if (childFolder != null && childFolder.Length > 0)
                    {
                        childFolderCount = int.Parse(childFolder);
                    }
                }
                else if (reader.IsStartElement() && reader.LocalName.Equals("ExtendedProperty") && reader.NamespaceURI.Equals("http://schemas.microsoft.com/exchange/services/2006/types"))
                {
                    ExtendedProperty extendedProperty = new ExtendedProperty(reader);

                    // Only tag-based extended properties are mapped onto typed fields, and only
                    // when both the tag and the type match. The same tag with a different type is
                    // kept only in the extendedProperties list.
                    if (extendedProperty.PropertyPath is PropertyTag)
                    {
                        PropertyTag propertyTag = (PropertyTag)extendedProperty.PropertyPath;

                        if (propertyTag.Tag == MapiPropertyTag.PR_CONTENT_UNREAD.Tag &&
                            propertyTag.Type == MapiPropertyTag.PR_CONTENT_UNREAD.Type)
                        {
                            // An empty or missing value leaves unreadCount as it was. A
                            // non-numeric value makes int.Parse throw and aborts the whole parse.
                            if (extendedProperty.Value != null && extendedProperty.Value.Length > 0)
                            {
                                unreadCount = int.Parse(extendedProperty.Value);
                            }
                        }
                        else if (propertyTag.Tag == MapiPropertyTag.PR_COMMENT.Tag &&
                                 propertyTag.Type == MapiPropertyTag.PR_COMMENT.Type)
                        {
                            comment = extendedProperty.Value;
                        }
                        else if (propertyTag.Tag == MapiPropertyTag.PR_ENTRYID.Tag &&
                                 propertyTag.Type == MapiPropertyTag.PR_ENTRYID.Type)
                        {
                            entryId = extendedProperty.Value;
                        }
                        else if (propertyTag.Tag == MapiPropertyTag.PR_CREATION_TIME.Tag &&
                                 propertyTag.Type == MapiPropertyTag.PR_CREATION_TIME.Type)
                        {
                            creationTime = Util.ParseDateTime(extendedProperty.Value);
                        }
                        else if (propertyTag.Tag == MapiPropertyTag.PR_LAST_MODIFICATION_TIME.Tag &&
                             propertyTag.Type == MapiPropertyTag.PR_LAST_MODIFICATION_TIME.Type)
                        {
                            lastModifiedTime = Util.ParseDateTime(extendedProperty.Value);
                        }
                        else if (propertyTag.Tag == MapiPropertyTag.PR_MESSAGE_SIZE_EXTENDED.Tag &&
                                 propertyTag.Type == MapiPropertyTag.PR_MESSAGE_SIZE_EXTENDED.Type)
                        {
                            // PR_MESSAGE_SIZE_EXTENDED is parsed as a long because a folder size
                            // can exceed int range.
                            if (extendedProperty.Value != null && extendedProperty.Value.Length > 0)
                            {
                                size = long.Parse(extendedProperty.Value);
                            }
                        }
                        else if (propertyTag.Tag == MapiPropertyTag.PR_ATTR_HIDDEN.Tag &&
                         propertyTag.Type == MapiPropertyTag.PR_ATTR_HIDDEN.Type)
                        {
                            // bool.Parse accepts only "True" or "False", in any case and with
                            // surrounding whitespace. Any other text, such as "1", throws.
                            if (extendedProperty.Value != null && extendedProperty.Value.Length > 0)
                            {
                                isHidden = bool.Parse(extendedProperty.Value);
                            }
                        }
                        else if (propertyTag.Tag == MapiPropertyTag.PR_ATTR_READONLY.Tag &&
                            propertyTag.Type == MapiPropertyTag.PR_ATTR_READONLY.Type)
                        {
                            if (extendedProperty.Value != null && extendedProperty.Value.Length > 0)
                            {
                                isReadOnly = bool.Parse(extendedProperty.Value);
                            }
                        }
                        else if (propertyTag.Tag == MapiPropertyTag.PR_ATTR_SYSTEM.Tag &&
                            propertyTag.Type == MapiPropertyTag.PR_ATTR_SYSTEM.Type)
                        {
                            if (extendedProperty.Value != null && extendedProperty.Value.Length > 0)
                            {
                                isSystem = bool.Parse(extendedProperty.Value);
                            }
                        }
                        else if (propertyTag.Tag == MapiPropertyTag.PR_SUBFOLDERS.Tag &&
                            propertyTag.Type == MapiPropertyTag.PR_SUBFOLDERS.Type)
                        {
                            if (extendedProperty.Value != null && extendedProperty.Value.Length > 0)
                            {
                                hasSubFolders = bool.Parse(extendedProperty.Value);
                            }
                        }
                        else if (propertyTag.Tag == MapiPropertyTag.PR_SEARCH_KEY.Tag &&
                         propertyTag.Type == MapiPropertyTag.PR_SEARCH_KEY.Type)
                        {
                            searchKey = extendedProperty.Value;
                        }
                    }

                    // Every extended property is kept here, including those already copied into a
                    // typed field above, so extendedProperties reflects exactly what the service
                    // returned.
                    extendedProperties.Add(extendedProperty);
                }

                // The end test runs after the dispatch above, so it sees wherever a child parser
                // or ReadString left the reader. The loop stops only at the closing ContactsFolder
                // tag or at a self-closing <ContactsFolder/>; any other element, known or not, is
                // stepped over one node at a time by the Read below.
                if (reader.LocalName.Equals("ContactsFolder") && reader.NamespaceURI.Equals("http://schemas.microsoft.com/exchange/services/2006/types") &&
                   (reader.NodeType == System.Xml.XmlNodeType.EndElement || reader.IsEmptyElement))
                {
                    break;
                }

                reader.Read();
            }
        }

        /// <summary>
        /// Builds the body of a create request for this folder. Only fields that are set are
        /// written: null strings are omitted rather than sent as empty elements. The output uses
        /// the t: prefix, so the enclosing request must bind it to the types namespace.
        /// </summary>
        internal override string ToCreateXml()
        {
            string xml = "<t:ContactsFolder>";

            if (folderClass != null)
            {
                // Text values are escaped because they are concatenated straight into XML. An
                // unescaped '<' or '&' in a name would make the request malformed.
                xml += "<t:FolderClass>" + Util.EncodeEscapeCharacters(folderClass) + "</t:FolderClass>";
            }

            if (displayName != null)
            {
                xml += "<t:DisplayName>" + Util.EncodeEscapeCharacters(displayName) + "</t:DisplayName>";
            }

            if (comment != null)
            {
                ExtendedProperty commentProperty = new ExtendedProperty(MapiPropertyTag.PR_COMMENT, comment);
                xml += commentProperty.ToString();
            }


            // The hidden flag is sent only when it is true. A false value is never written, so the
            // service default applies.
            if (isHidden == true)
            {
                ExtendedProperty extendedProperty = new ExtendedProperty(MapiPropertyTag.PR_ATTR_HIDDEN, isHidden);
                xml += extendedProperty.ToString();
            }

            // Extended properties are appended in list order after the named elements and before
            // the permission set.
            for (int i = 0; i < extendedProperties.Count; i++)
            {
                xml += extendedProperties[i].ToString();
            }

            if (permissionSet != null)
            {
                xml += permissionSet.ToString();
            }


            // Example: displayName "Team" with nothing else set gives
            // <t:ContactsFolder><t:DisplayName>Team</t:DisplayName></t:ContactsFolder>.
            xml += "</t:ContactsFolder>";

            return xml;
        }

        /// <summary>
        /// Returns a String that represents the current Object.
        /// </summary>
        public override string ToString()
        {
            // An empty display name is still returned as is. The base text is used only when
            // displayName is null.
            if (displayName != null)
            {
                return this.displayName;
            }
            else
            {
                return base.ToString();
            }
        }
    }

    /// <summary>
    /// Represents a contacts view.
    /// </summary>
    public class ContactsView : View
    {
        /// <summary>
        /// The initial and final names bound the alphabetical name range requested for the view.
        /// Both are optional, and either may be null.
        /// </summary>
        private string initialName;
        private string finalName;

        /// <summary>
        /// Initializes a new instance of the ContactsView class.
        /// </summary>
        public ContactsView()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the ContactsView class.
        /// </summary>
        /// <param name="initialName">The initial name.</param>
        /// <param name="finalName">The final name.</param>
        public ContactsView(string initialName, string finalName)
            : base()
        {
            this.initialName = initialName;
            this.finalName = finalName;
        }

        /// <summary>
        /// Initializes a new instance of the ContactsView class.
        /// </summary>
        /// <param name="initialName">The initial name.</param>
        /// <param name="finalName">The final name.</param>
        /// <param name="maxEntriesReturned">The maximum number of entries returned.</param>
        public ContactsView(string initialName, string finalName, int maxEntriesReturned)
          : base()
        {
            this.initialName = initialName;
            this.finalName = finalName;
            // This sets a field declared in View. A value of 0 or less is ignored when the XML is
            // built.
            this.maxEntriesReturned = maxEntriesReturned;
        }

        /// <summary>
        /// Writes the view as a single self-closing element whose attributes carry the paging limit
        /// and the name range. Example: ContactsView("A", "C", 50).ToXml("ContactsView") gives
        /// &lt;ContactsView MaxEntriesReturned="50" InitialName="A" FinalName="C"/&gt;.
        /// </summary>
        internal override string ToXml(string localName)
        {
            string xml = "<" + localName;

            // Zero or a negative limit leaves out MaxEntriesReturned entirely, so no limit is sent
            // in the request.
            if (maxEntriesReturned > 0)
            {
                xml += " MaxEntriesReturned=\"" + maxEntriesReturned.ToString() + "\"";
            }

            // A null bound is omitted, which leaves that end of the range open. An empty string is
            // still written, as InitialName="".
            if (initialName != null)
            {
                // Values are escaped because they become attribute text. An unescaped quote would
                // end the attribute early.
                xml += " InitialName=\"" + Util.EncodeEscapeCharacters(initialName) + "\"";
            }

            if (finalName != null)
            {
                xml += " FinalName=\"" + Util.EncodeEscapeCharacters(finalName) + "\"";
            }

            xml += "/>";
            return xml;
        }

        /// <summary>
        /// Gets or sets the initial name.
        /// </summary>
        public string InitialName
        {
            get
            {
                return this.initialName;
            }

            set
            {
                // Setting null removes this bound from the next ToXml output.
                this.initialName = value;
            }
        }

        /// <summary>
        /// Gets or sets the final name.
        /// </summary>
        public string FinalName
        {
            get
            {
                return this.finalName;
            }

            set
            {
                // Setting null removes this bound from the next ToXml output.
                this.finalName = value;
            }
        }
    }
}
