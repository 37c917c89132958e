/*
 * Models a directory address list and works out who belongs to it. Members come from two places:
 * the users and groups matched by the list's purportedSearch filter, and the address book
 * containers directly beneath the list. The private recursive GetListMembers collects both into
 * GUID-keyed dictionaries that are shared across the whole walk. The internal GetListMembers wraps
 * those dictionaries into typed collections, and the public GetMembers overloads sort them and
 * flatten them into one list. GetMemberFromPath resolves a path by calling GetMembers at each
 * level, and IsTopLevel inspects the parent container's schema class and caches the answer.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;

using Evtalor.RuntimeSupport.ActiveDirectory.Attributes;
using Evtalor.RuntimeSupport.ActiveDirectory.Enumerations;
using Evtalor.RuntimeSupport.Enumerations;

namespace Evtalor.RuntimeSupport.ActiveDirectory {
    [System.Diagnostics.DebuggerDisplay("AddressList: {DisplayName}")]
    public class AddressList : ADObjectBase {
        #region Constructors

        /// <summary>
        /// Instances are built only from a directory SearchResult; the base constructor gets null
        /// for its other two arguments.
        /// </summary>
        internal AddressList ( SearchResult result )
            : base ( result , null , null ) {
        }
        #endregion

        #region AddressList methods

        /// <summary>
        /// Keeps child lists that contain public folders, because false is passed for their
        /// removal.
        /// </summary>
        public List < ADObjectBase > GetMembers( ADFilteringConfiguration filterConfiguration , bool recursive , bool corePropertiesOnly ) {
            return this.GetMembers ( filterConfiguration , recursive , corePropertiesOnly , false );
        }

        /// <summary>
        /// Applies no filter configuration: null is passed on, and GetListMembers hands it to the
        /// user and group collections.
        /// </summary>
        public List<ADObjectBase> GetMembers ( bool recursive , bool corePropertiesOnly , bool removeChildListsContainingPublicFolders ) {
            return this.GetMembers (
                null ,
                recursive ,
                corePropertiesOnly ,
                removeChildListsContainingPublicFolders );
        }

        /// <summary>
        /// Returns null when GetListMembers reports -1, which means the walk was cancelled. A walk
        /// that had some errors but was not cancelled still returns a list. That list holds child
        /// lists first, then groups, then users, and each block is sorted by DisplayOrCommonName.
        /// </summary>
        public List<ADObjectBase> GetMembers (
            ADFilteringConfiguration filterConfiguration ,
            bool recursive ,
            bool corePropertiesOnly ,
            bool removeChildListsContainingPublicFolders ) {
            List<ADObjectBase> returnValue = null;

            using ( new AuditedBlock ( new ActiveDirectoryOperation ( "AddressList.GetMembers" , true ) , false , false , false ) ) {
                // The tracker is passed down through the search and the child-list enumeration,
                // which count objects against it and poll it for cancellation.
                ProgressTracker progress = new ProgressTracker ( string.Format ( "Loading members of address list '{0}'" , this.DisplayName ) );
                if ( GetListMembers (
                        this ,
                        filterConfiguration ,
                        recursive ,
                        corePropertiesOnly ,
                        removeChildListsContainingPublicFolders ,
                        progress ,
                        out AddressListCollection nestedMemberLists ,
                        out ADUserCollection nestedMemberUsers ,
                        out ADGroupCollection nestedMemberGroups ) != -1 ) {
                    nestedMemberLists.SortAlphabetically ();
                    nestedMemberUsers.SortAlphabetically ();
                    nestedMemberGroups.SortAlphabetically ();

                    // Capacity is the sum of the three collections: for example, 2 lists, 3 groups
                    // and 10 users preallocate 15 slots.
                    returnValue = new List<ADObjectBase> ( nestedMemberLists.Count + nestedMemberUsers.Count + nestedMemberGroups.Count );
                    returnValue.AddRange ( nestedMemberLists );
                    returnValue.AddRange ( nestedMemberGroups );
                    returnValue.AddRange ( nestedMemberUsers );
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Decides from the list's own filter text. The result is Unknown when no purportedSearch
        /// was loaded, True when the filter contains objectCategory=publicFolder in any letter
        /// case, and False otherwise.
        /// </summary>
        public TripleState ContainsPublicFolders () {
            TripleState returnValue = TripleState.Unknown;
            if ( this.PurportedSearch != null ) {
                returnValue = this.PurportedSearch.IndexOf ( "objectCategory=publicFolder" , StringComparison.OrdinalIgnoreCase ) != -1 ? TripleState.True : TripleState.False;
            }

            return returnValue;
        }

        /// <summary>
        /// The result is cached in mIsTopLevel, and only an Unknown value triggers a directory
        /// lookup. A successful lookup or a handled COM error therefore fixes the answer for every
        /// later call.
        /// </summary>
        public TripleState IsTopLevel () {
            if ( this.mIsTopLevel == TripleState.Unknown ) {
                //
                // there doesn't appear to be a reliable way to determine if an address list is top-level now
                // we'll check the parent of the specified address list; if the parent is itself an address
                // book container (another address list), the address list is not top-level
                //
                ActiveDirectoryOperation operation = new ActiveDirectoryOperation ( "AddressList.IsTopLevel" , true );
                using ( AuditedBlock auditedBlock = new AuditedBlock ( operation , false , false , false ) ) {
                    string parentPath = null;

                    try {
                        auditedBlock.WriteLine ( "Determining if address list '{0}' ({1}) is a top-level address list..." , this.DisplayOrCommonName , this.DistinguishedName );
                        // parentPath is captured before Name and SchemaClassName are read, so the
                        // COM error handler can still use the path if reading those properties
                        // fails.
                        using ( DirectoryEntry entry = ActiveDirectoryUtilities.BuildEntryFromDistinguishedName ( this.DistinguishedName ) ) {
                            using ( DirectoryEntry parent = entry.Parent ) {
                                parentPath = parent.Path;
                                auditedBlock.WriteLine ( "The parent address list is '{0}'; attempting to read additional properties..." , parentPath );

                                string parentName = parent.Name;
                                string parentSchemaClassName = parent.SchemaClassName;

                                auditedBlock.WriteLine ( "The parent object of the address list is '{0}'; schema class name = {1}" , parentName , parentSchemaClassName );

                                // A parent whose schema class is addressBookContainer is itself an
                                // address list, so this list is nested (False). A parent of any
                                // other class makes this list top-level (True).
                                bool parentIsAddressList = string.Equals ( parentSchemaClassName , "addressBookContainer" , StringComparison.OrdinalIgnoreCase );
                                this.mIsTopLevel = parentIsAddressList ? TripleState.False : TripleState.True;
                            }
                        }
                    }
                    catch ( DirectoryServicesCOMException dscomException ) {
                        ApplicationLog.WriteFrameworkException ( dscomException , operation );
                        if ( dscomException.ErrorCode == -2147016656 && !parentPath.IsNullOrWhiteSpace () ) {
                            bool isTopLevel = parentPath.StartsWith ( "LDAP://CN=Address Lists Container," , StringComparison.OrdinalIgnoreCase );
                            this.mIsTopLevel = isTopLevel ? TripleState.True : TripleState.False;

                            if ( isTopLevel ) {
                                auditedBlock.WriteLine ( "NOTE: Assuming that the parent path indicates that it is the top-level address lists container and hence, this is a top-level address list" );
                            }
                            else {
                                auditedBlock.WriteLine ( "NOTE: The parent path does not match the expected top-level address lists container so unable to assume this is a top-level addres list" );
                            }
                        }
                        else {
                            // Any other COM error, or one raised before the parent path was known,
                            // caches False.
                            this.mIsTopLevel = TripleState.False;
                            auditedBlock.WriteLine ( "ERROR: Unable to check the parent path to determine if this a top-level address list; it will have to be assumed that it is not" );
                        }
                    }
                    catch ( Exception exc ) {
                        // Non-COM exceptions leave mIsTopLevel as Unknown, so the next call
                        // repeats the lookup.
                        ApplicationLog.WriteFrameworkException ( exc , operation );
                    }
                    finally {
                        // Records whatever value is now cached, including Unknown.
                        auditedBlock.SetReturnValue ( this.mIsTopLevel );
                    }
                }
            }

            return this.mIsTopLevel;
        }

        /// <summary>
        /// Splits the path with SplitObjectPath and delegates to the array overload; the result is
        /// null when nothing matches.
        /// </summary>
        public TMemberType GetMemberFromPath < TMemberType > ( string path ) where TMemberType : ADObjectBase {
            string [] pathComponents = ActiveDirectoryUtilities.SplitObjectPath ( path );
            return (TMemberType)this.GetMemberFromPath<TMemberType> ( pathComponents );
        }

        /// <summary>
        /// Runs the recursive search inside an audited block. Any exception is logged and
        /// swallowed, so a null result means either "not found" or "failed". The components are
        /// rejoined with backslashes only for the log message.
        /// </summary>
        public TMemberType GetMemberFromPath < TMemberType > ( string [] pathComponents ) where TMemberType : ADObjectBase {
            TMemberType returnValue = null;

            ActiveDirectoryOperation operation = new ActiveDirectoryOperation ( "AddressList.GetMemberFromPath" , true );
            using ( AuditedBlock auditedBlock = new AuditedBlock ( operation , false , false , false ) ) {
                string pathString = string.Join ( "\\" , pathComponents );
                auditedBlock.WriteLine ( "Looking for member with path '{0}' in address list '{1}'..." , pathString , this.DisplayOrCommonName );

                try {
                    returnValue = this.GetMemberFromPath<TMemberType> ( pathComponents , 0 );
                }
                catch ( Exception exc ) {
                    ApplicationLog.WriteFrameworkException ( exc , operation );
                }
                finally {
                    if ( returnValue != null ) {
                        auditedBlock.SetMethodResult ( "Found member '{0}'" , returnValue.DisplayOrCommonName );
                    }
                    else {
                        auditedBlock.SetMethodResult ( "Failed to find the specified member" );
                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Matches pathComponents[index] case-insensitively against the DisplayOrCommonName of this
        /// list's direct members and descends into the first matching group or list with index + 1.
        /// On the last component, the member's runtime type must also equal TMemberType exactly.
        /// For example, with ["Sales","Alice"] and ADUser, index 0 finds the child list Sales, and
        /// Sales then returns its user Alice at index 1.
        /// </summary>
        internal TMemberType GetMemberFromPath < TMemberType > ( string [] pathComponents , int index ) where TMemberType : ADObjectBase {
            TMemberType returnValue = null;

            Type type = typeof ( TMemberType );
            if ( index < pathComponents.Length ) {
                // Loads direct members only, with all properties, and with public-folder child
                // lists removed. Each path component therefore costs one full membership load.
                List < ADObjectBase > members = this.GetMembers ( false , false , true );
                if ( members != null ) {
                    string pathComponent = pathComponents [ index ];
                    // Only the final component can produce a result directly; earlier components
                    // only choose a container to descend into.
                    bool lastPathComponent = index == pathComponents.Length - 1;

                    foreach ( ADObjectBase member in members ) {
                        bool match = string.Equals ( pathComponent , member.DisplayOrCommonName , StringComparison.OrdinalIgnoreCase );
                        if ( match ) {
                            if ( lastPathComponent ) {
                                Type memberType = member.GetType ();
                                match = type == memberType;
                            }
                        }

                        if ( match ) {
                            if ( member is ADUser ) {
                                if ( lastPathComponent ) {
                                    returnValue = (TMemberType)member;
                                    break;
                                }
                                // A user matched before the last component cannot be descended
                                // into, so the search ends with null.
                                break;
                            }
                            else if ( member is ADGroup ) {
                                if ( lastPathComponent ) {
                                    returnValue = (TMemberType)member;
                                    break;
                                }
                                else {
                                    // The group's own GetMemberFromPath continues from the next
                                    // component.
                                    returnValue = ( (ADGroup)member ).GetMemberFromPath< TMemberType > ( pathComponents , index + 1 );
                                    break;
                                }
                            }
                            else if ( member is AddressList ) {
                                if ( lastPathComponent ) {
                                    returnValue = (TMemberType)member;
                                    break;
                                }
                                else {
                                    returnValue = ( (AddressList)member ).GetMemberFromPath< TMemberType > ( pathComponents , index + 1 );
                                    break;
                                }
                            }
                            else {
                                // Any other member type ends the search with null.
                                break;
                            }
                        }
                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Searches the shared LDAP configuration in the named domain; limit is passed through
        /// unchanged.
        /// </summary>
        public static AddressListCollection GetAddressLists ( string domainName , int limit = 0 ) {
            return ActiveDirectoryUtilities.SearchForAddressLists ( ADSearchConfiguration.LDAP , null , domainName , limit );
        }

        /// <summary>
        /// Searches with the caller's configuration and no domain name.
        /// </summary>
        public static AddressListCollection GetAddressLists ( ADSearchConfiguration searchConfiguration , int limit = 0 ) {
            return ActiveDirectoryUtilities.SearchForAddressLists ( searchConfiguration , null , null , limit );
        }
        #endregion

        #region Internal methods

        /// <summary>
        /// Creates the shared deduplication state for one membership walk and converts the result.
        /// On cancellation it returns -1 and sets all three out collections to null. Otherwise it
        /// returns the accumulated error count (0 or more) and builds collections from the
        /// dictionary values. The filter configuration reaches only the user and group collections;
        /// child lists are never filtered.
        /// </summary>
        internal static int GetListMembers (
            AddressList addressList ,
            ADFilteringConfiguration filterConfiguration ,
            bool recursive ,
            bool corePropertiesOnly ,
            bool removeChildListsContainingPublicFolders ,
            ProgressTracker progress ,
            out AddressListCollection memberLists ,
            out ADUserCollection memberUsers ,
            out ADGroupCollection memberGroups ) {
            int returnValue = 0;

            using ( new AuditedBlock ( new ActiveDirectoryOperation ( "AddressList.GetListMembers" , true ) , false , false , false ) ) {
                //
                // for the lists/users/groups, use dictionaries and index by their GUID to avoid duplicates
                //
                Dictionary<Guid , AddressList> nestedLists = new Dictionary<Guid , AddressList> ();
                Dictionary<Guid , ADUser> nestedUsers = new Dictionary<Guid , ADUser> ();
                Dictionary<Guid , ADGroup> nestedGroups = new Dictionary<Guid , ADGroup> ();
                // Holds the GUID of every list or group already expanded. This stops the walk from
                // looping when lists or groups contain one another.
                List<Guid> seenListsAndGroups = new List<Guid> ();

                // The starting call passes topLevel true, so the list marks itself as seen and
                // writes the summary line.
                GetListMembers (
                    addressList ,
                    true ,
                    recursive ,
                    corePropertiesOnly ,
                    removeChildListsContainingPublicFolders ,
                    nestedLists ,
                    nestedUsers ,
                    nestedGroups ,
                    seenListsAndGroups ,
                    progress ,
                    ref returnValue );

                if ( returnValue != -1 ) {
                    memberLists = new AddressListCollection ( nestedLists.Values , nestedLists.Count );
                    memberUsers = new ADUserCollection ( nestedUsers.Values , nestedUsers.Count , filterConfiguration );
                    memberGroups = new ADGroupCollection ( nestedGroups.Values , nestedGroups.Count , filterConfiguration );
                }
                else {
                    memberLists = null;
                    memberUsers = null;
                    memberGroups = null;
                }
            }

            return returnValue;
        }
        
        /// <summary>
        /// Recursive worker for the membership walk. It adds this list's direct users, groups and
        /// child lists to the shared dictionaries. When recursive is set, it then expands each
        /// child list and group that has not been seen yet. errorCount accumulates across the whole
        /// walk, and a value of -1 means cancelled, which stops every level.
        /// </summary>
        private static void GetListMembers (
            AddressList addressList ,
            bool topLevel ,
            bool recursive ,
            bool corePropertiesOnly ,
            bool removeChildListsContainingPublicFolders ,
            Dictionary<Guid , AddressList> memberLists ,
            Dictionary<Guid , ADUser> memberUsers ,
            Dictionary<Guid , ADGroup> memberGroups ,
            List<Guid> seenListsAndGroups ,
            ProgressTracker progress ,
            ref int errorCount ) {
            //
            // keep track of already seen groups
            //
            if ( topLevel ) {
                // Only the starting list adds itself here. Nested objects are marked as seen by
                // the recursion loop before they are expanded, so each GUID is added once.
                seenListsAndGroups.Add ( addressList.Identifier );
            }

            using ( AuditedBlock auditedBlock = new AuditedBlock ( new ActiveDirectoryOperation ( "AddressList.GetListMembers" , true ) , false , false , false ) ) {
                if ( recursive ) {
                    auditedBlock.WriteLine ( "Loading members of address list '{0}' (recursive)..." , addressList.DistinguishedName );
                }
                else {
                    auditedBlock.WriteLine ( "Loading members of address list '{0}'..." , addressList.DistinguishedName );
                }

                //
                // store the child lists and groups found for recursive processing
                //
                Dictionary<Guid , ADObjectBase> childNestedObjects = new Dictionary<Guid , ADObjectBase> ();

                bool cancelQuery = false;
                // Members that come from the filter exist only when purportedSearch is set.
                if ( !cancelQuery && !addressList.PurportedSearch.IsNullOrWhiteSpace () ) {
                    ADSearchConfiguration searchConfiguration = null;
                    if ( !addressList.SearchBase.IsNullOrWhiteSpace () ) {
                        searchConfiguration = new ADSearchConfiguration ( @"LDAP://" + addressList.SearchBase );
                    }
                    else {
                        searchConfiguration = ADSearchConfiguration.GlobalCatalog;
                    }

                    int getMembersErrorCount = 0;
                    List<ADDomainObjectBase> members = ActiveDirectoryUtilities.GetUsersAndGroupsFromFilter ( searchConfiguration , addressList.PurportedSearch ,
                        addressList.DomainName , null , 0 , corePropertiesOnly , progress , out getMembersErrorCount );
                    // A count of -1 from the search signals cancellation. A null member list with
                    // a non-negative count is counted as one error.
                    if ( getMembersErrorCount == -1 ) {
                        cancelQuery = true;
                    }
                    else if ( members != null ) {
                        foreach ( ADDomainObjectBase member in members ) {
                            ADUser user = member as ADUser;
                            if ( user != null ) {
                                // Users hidden from address lists are skipped, and the first
                                // object seen with a given GUID is the one kept.
                                if ( !memberUsers.ContainsKey ( user.Identifier ) && !user.HideFromAddressLists ) {
                                    memberUsers.Add ( user.Identifier , user );
                                }
                            }
                            else {
                                ADGroup group = member as ADGroup;
                                if ( group != null ) {
                                    if ( !memberGroups.ContainsKey ( group.Identifier ) ) {
                                        memberGroups.Add ( group.Identifier , group );
                                    }
                                    // Groups are both recorded as members and queued for
                                    // expansion.
                                    if ( !childNestedObjects.ContainsKey ( group.Identifier ) ) {
                                        childNestedObjects.Add ( group.Identifier , group );
                                    }
                                }
                            }
                        }
                        errorCount += getMembersErrorCount;
                    }
                    else {
                        errorCount++;
                    }
                }

                // Child lists are the objects exactly one level below this list's entry. The
                // searcher has a null filter, so every child found is turned into an AddressList.
                if ( !cancelQuery && !addressList.DistinguishedName.IsNullOrWhiteSpace () ) {
                    using ( DirectoryEntry entry = ActiveDirectoryUtilities.BuildEntryFromDistinguishedName ( addressList.DistinguishedName ) ) {
                        //
                        // search for child lists
                        //
                        auditedBlock.WriteLine ( "Querying Active Directory for child address lists of '{0}'..." , addressList.DistinguishedName );
                        string [] propertiesToLoad = AddressList.GetPropertiesToLoad ();
                        using ( DirectorySearcher searcher = new DirectorySearcher ( entry , null , propertiesToLoad , SearchScope.OneLevel ) ) {
                            using ( SearchResultCollection results = searcher.FindAllWithRetry () ) {
                                if ( results != null ) {
                                    foreach ( SearchResult result in results ) {
                                        try {
                                            // If building one child fails, the error is logged and
                                            // that child is skipped; errorCount is not
                                            // incremented.
                                            AddressList childAddressList = new AddressList ( result );
                                            progress?.IncrementObjectsCompleted ();

                                            bool include = true;
                                            if ( removeChildListsContainingPublicFolders ) {
                                                // Only a True result excludes the child, so a child
                                                // with no filter (Unknown) is kept.
                                                include = childAddressList.ContainsPublicFolders () != TripleState.True;
                                            }

                                            if ( include ) {
                                                if ( !memberLists.ContainsKey ( childAddressList.Identifier ) ) {
                                                    memberLists.Add ( childAddressList.Identifier , childAddressList );
                                                }
                                                if ( !childNestedObjects.ContainsKey ( childAddressList.Identifier ) ) {
                                                    childNestedObjects.Add ( childAddressList.Identifier , childAddressList );
                                                }
                                                auditedBlock.WriteLine ( "Found child address list '{0}' ({1})" , childAddressList.DisplayOrCommonName , childAddressList.DistinguishedName );
                                            }
                                            else {
                                                auditedBlock.WriteLine ( "Excluded child address list '{0}' ({1})" , childAddressList.DisplayOrCommonName , childAddressList.DistinguishedName );
                                            }
                                        }
                                        catch ( Exception exc ) {
                                            ApplicationLog.WriteFrameworkException ( exc , auditedBlock.Operation );
                                        }

                                        // Cancellation is polled after every child result.
                                        cancelQuery = ActiveDirectoryUtilities.ShouldCancelQuery ( ActiveDirectoryCancellableQuery.PopulatingObjectCollection , progress );
                                        if ( cancelQuery ) {
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                if ( !cancelQuery ) {
                    // Non-recursive calls stop here and return only direct filter members and
                    // child lists.
                    if ( recursive ) {
                        //
                        // process recursively
                        //
                        foreach ( ADObjectBase childNestedObject in childNestedObjects.Values ) {
                            // The object is marked as seen before it is expanded, so a cycle that
                            // leads back to it is skipped.
                            if ( !seenListsAndGroups.Contains ( childNestedObject.Identifier ) ) {
                                seenListsAndGroups.Add ( childNestedObject.Identifier );

                                if ( childNestedObject is AddressList childAddressList ) {
                                    // Nested calls pass topLevel false and always pass recursive
                                    // true.
                                    AddressList.GetListMembers (
                                        childAddressList ,
                                        false ,
                                        true ,
                                        corePropertiesOnly ,
                                        removeChildListsContainingPublicFolders ,
                                        memberLists ,
                                        memberUsers ,
                                        memberGroups ,
                                        seenListsAndGroups ,
                                        progress ,
                                        ref errorCount );
                                }
                                else if ( childNestedObject is ADGroup childGroup ) {
                                    // ADGroup.GetMembers expands the group recursively. The groups
                                    // it returns are marked as seen so they are not expanded a
                                    // second time if they appear later as child objects.
                                    int getMembersErrorCount = childGroup.GetMembers ( true , corePropertiesOnly , out ADUserCollection nestedMemberUsers , out ADGroupCollection nestedMemberGroups );
                                    if ( getMembersErrorCount != -1 ) {
                                        errorCount += getMembersErrorCount;

                                        foreach ( ADUser nestedMemberUser in nestedMemberUsers ) {
                                            if ( !memberUsers.ContainsKey ( nestedMemberUser.Identifier ) ) {
                                                memberUsers.Add ( nestedMemberUser.Identifier , nestedMemberUser );
                                            }
                                        }
                                        foreach ( ADGroup nestedMemberGroup in nestedMemberGroups ) {
                                            if ( !memberGroups.ContainsKey ( nestedMemberGroup.Identifier ) ) {
                                                memberGroups.Add ( nestedMemberGroup.Identifier , nestedMemberGroup );
                                            }

                                            if ( !seenListsAndGroups.Contains ( nestedMemberGroup.Identifier ) ) {
                                                seenListsAndGroups.Add ( nestedMemberGroup.Identifier );
                                            }
                                        }
                                    }
                                    else {
                                        errorCount = -1;
                                        cancelQuery = true;
                                    }
                                }

                                // A nested call may have set errorCount to -1, so this check runs
                                // after each child to stop the loop.
                                if ( errorCount == -1 ) {
                                    cancelQuery = true;
                                    break;
                                }
                            }
                        }
                    }
                }

                // Only the starting call logs the summary, and the count it reports is users only.
                if ( !cancelQuery ) {
                    if ( topLevel ) {
                        if ( errorCount == 0 ) {
                            auditedBlock.WriteLine ( "Loaded {0:#,##0} member(s) of group '{1}' (no errors)" , memberUsers.Count , addressList.DisplayOrCommonName );
                        }
                        else {
                            auditedBlock.WriteLine ( "Loaded {0:#,##0} member(s) of group '{1}'; {2:#,##0} error(s) encountered" , memberUsers.Count , addressList.DisplayOrCommonName , errorCount );
                        }
                    }
                }
                else {
                    if ( topLevel ) {
                        auditedBlock.WriteLine ( "WARNING: Loading member(s) of address list '{0}' has been cancelled" , addressList.DisplayOrCommonName );
                    }

                    // On cancellation the user dictionary is emptied and errorCount is forced to
                    // -1. The internal GetListMembers then returns null collections.
                    memberUsers.Clear ();

                    errorCount = -1;
                }
            }
        }

        /// <summary>
        /// Builds the attribute list from the AddressList type, using the GetPropertiesToLoad
        /// extension on Type; the child-list search loads these attributes.
        /// </summary>
        internal static string[] GetPropertiesToLoad () {
            return typeof ( AddressList ).GetPropertiesToLoad ();
        }
        #endregion

        #region Private members

        /// <summary>
        /// Raw LDAP filter that defines the list's membership. When it is null,
        /// ContainsPublicFolders reports Unknown and GetListMembers gathers no filter members.
        /// </summary>
        [ActiveDirectoryField ( "purportedSearch" , "Purported-Search" , ActiveDirectoryFieldFlags.AutoPopulate )]
        internal string PurportedSearch { get; set; }

        /// <summary>
        /// Distinguished name used as the root of the filter search.
        /// </summary>
        [ActiveDirectoryField ( "msExchSearchBase" , "ms-Exch-Search-Base" , ActiveDirectoryFieldFlags.AutoPopulate )]
        internal string SearchBase { get; set; }

        /// <summary>
        /// Cached answer of IsTopLevel; it stays Unknown until a lookup completes.
        /// </summary>
        private TripleState mIsTopLevel = TripleState.Unknown;
        #endregion
    }
}
