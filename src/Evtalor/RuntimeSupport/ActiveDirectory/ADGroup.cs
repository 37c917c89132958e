/*
 * Wraps a directory group read through System.DirectoryServices, exposing its mail and group-type
 * attributes and resolving its membership. Instances come from a DirectoryEntry, a SearchResult, a
 * derived type's known identity, or a synthetic domain-users builder. All but the synthetic
 * constructor register the instance in static lookups keyed by distinguished name and object GUID,
 * which do nothing until EnableCaching creates them. Member resolution runs through
 * GetGroupMembers, which merges users found by LDAP filter, the paged 'member' attribute and
 * memberOf queries, and recurses into nested groups with a shared seen-list, reporting -1 when
 * populating is cancelled. Unfiltered, fully loaded member lists are then kept per group and
 * recursion flag, guarded by the same lock as the object lookups.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.DirectoryServices;
using System.Diagnostics;
using System.Linq;
using System.Security.Principal;
using Evtalor.Common;
using Evtalor.RuntimeSupport.ActiveDirectory.Attributes;
using Evtalor.RuntimeSupport.ActiveDirectory.Constants;
using Evtalor.RuntimeSupport.ActiveDirectory.Enumerations;
using Evtalor.RuntimeSupport.Enumerations;
using Evtalor.RuntimeSupport.Operations;

namespace Evtalor.RuntimeSupport.ActiveDirectory
{
   /// <summary>
   /// The debugger shows FullDescription, which falls back through DisplayName, Name and
   /// CommonName, so even a partly loaded group has a readable label.
   /// </summary>
   [DebuggerDisplay("ADGroup: {FullDescription}")]
   public class ADGroup : ADDomainObjectBase
   {
      /// <summary>
      /// Bit masks for the unsigned GroupType value, combined with bitwise OR; for example
      /// GROUP_TYPE_SECURITY_GROUP | GROUP_TYPE_GLOBAL_SCOPE gives 0x80000002, and a flag is tested
      /// with (GroupType &amp; mask) != 0.
      /// </summary>
      public static class Constants
      {
         public const UInt32 GROUP_TYPE_SYSTEM_CREATED = 0x00000001;

         public const UInt32 GROUP_TYPE_GLOBAL_SCOPE = 0x00000002;

         public const UInt32 GROUP_TYPE_DOMAIN_LOCAL_SCOPE = 0x00000004;

         public const UInt32 GROUP_TYPE_UNIVERSAL_SCOPE = 0x00000008;

         public const UInt32 GROUP_TYPE_SECURITY_GROUP = 0x80000000;
      }



      #region Constructor(s)

      /// <summary>
      /// Builds the group straight from a bound entry; GetGroupFromDirectoryEntry uses it when a
      /// base-scope search returns nothing. This path always marks the instance fully populated and
      /// caches it.
      /// </summary>
      internal ADGroup(DirectoryEntry entry)
         : base(entry)
      {
         string[] propertyNames = new string[]
                                     {
                                       "primaryGroupToken"
                                     };
         // primaryGroupToken is a constructed attribute, so it is loaded into the entry's property
         // cache explicitly before InvokeGet reads it.
         entry.RefreshCache(propertyNames);

         object value = entry.InvokeGet(propertyNames[0]);
         // Any value that is not a boxed int, including null, leaves PrimaryGroupToken at 0.
         if (value is int)
         {
            this.PrimaryGroupToken = Convert.ToInt32(value);
         }

         this.SetTypeProperties();

         this.IsFullyPopulated = true;

         AddToCache(this);
      }



      /// <summary>
      /// loadedProperties tells the base which attributes the search asked for; fullyPopulated is
      /// false when only core properties were requested, so partial objects can be told apart
      /// later.
      /// </summary>
      internal ADGroup(SearchResult result, bool fullyPopulated, string[] loadedProperties)
         : base(result, loadedProperties)
      {
         this.SetTypeProperties();

         this.IsFullyPopulated = fullyPopulated;

         AddToCache(this);
      }



      /// <summary>
      /// For derived types that already know their identity; no attributes are read,
      /// IsDynamicDistributionList is forced false, and the instance counts as fully populated and
      /// is cached under its name and identifier.
      /// </summary>
      protected ADGroup(string name,
                        string distinguishedName,
                        Guid identifier)
         : base(identifier)
      {
         this.Name = name;
         this.DistinguishedName = distinguishedName;
         this.IsDynamicDistributionList = false;
         this.IsFullyPopulated = true;

         AddToCache(this);
      }



      /// <summary>
      /// Synthetic group with Guid.Empty as identifier and the only constructor that does not call
      /// AddToCache, so no Guid.Empty entry is added to the lookups. It stays marked as not fully
      /// populated.
      /// </summary>
      private ADGroup(string name,
                      string distinguishedName,
                      string description,
                      string domainSid,
                      uint relativeId)
         : base(Guid.Empty)
      {
         this.Name = this.CommonName = name;
         this.DistinguishedName = distinguishedName;
         this.Description = description;
         this.IsDynamicDistributionList = false;
         this.IsFullyPopulated = false;

         this.mDomainSID = domainSid;
         this.mRelativeId = relativeId;
         // The object SID is the domain SID, a hyphen and the RID: domain SID 'S-1-5-21-1-2-3'
         // with RID 7 gives 'S-1-5-21-1-2-3-7'.
         this.mObjectSID = String.Format("{0}-{1}", this.mDomainSID, this.mRelativeId);

         // The account type set here later decides in GetGroupMembers whether the user filter and
         // the memberOf group query run for this group.
         this.mAccountType = ADDomainObjectBase.GetWellKnownAccountType(relativeId);

         // DomainName, derived from the DN's components, is what GetGroupMembers uses to choose
         // the search root for member queries.
         this.DomainName = ActiveDirectoryUtilities.GetDomainNameFromDistinguishedName(distinguishedName);
      }

      #endregion



      #region *** Properties ***

      [ActiveDirectoryField("legacyExchangeDN",
                            "Legacy-Exchange-DN",
                            ActiveDirectoryFieldFlags.AutoPopulate | ActiveDirectoryFieldFlags.NonEssential)]
      public string LegacyExchangeDistinguishedName
      {
         get;
         private set;
      }



      /// <summary>
      /// First choice in GetPrimarySMTPAddress; when it is empty the base class lookup is used
      /// instead.
      /// </summary>
      [ActiveDirectoryField("mail",
                            "E-mail-Addresses",
                            ActiveDirectoryFieldFlags.AutoPopulate)]
      public string Mail
      {
         get;
         private set;
      }



      [ActiveDirectoryField("mailNickname",
                            "ms-Exch-Mail-Nickname",
                            ActiveDirectoryFieldFlags.AutoPopulate | ActiveDirectoryFieldFlags.ExchangeSpecific)]
      public string MailNickname
      {
         get;
         private set;
      }



      /// <summary>
      /// The DirectoryEntry constructor reads this value itself through RefreshCache rather than
      /// relying on the normal load.
      /// </summary>
      [ActiveDirectoryField("primaryGroupToken",
                            "Primary-Group-Token",
                            ActiveDirectoryFieldFlags.AutoPopulate | ActiveDirectoryFieldFlags.Computed | ActiveDirectoryFieldFlags.NonEssential)]
      public int PrimaryGroupToken
      {
         get;
         private set;
      }



      /// <summary>
      /// Filled by the groupType branch of SetPropertyValue, which turns the directory's signed int
      /// into this unsigned value; the Constants masks apply to it.
      /// </summary>
      [ActiveDirectoryField("groupType",
                            "Group-Type",
                            ActiveDirectoryFieldFlags.AutoPopulate | ActiveDirectoryFieldFlags.UseCustomSetHandler)]
      public UInt32 GroupType
      {
         get;
         private set;
      }



      /// <summary>
      /// Base DN for Dynamic Distribution List membership; reserved for internal usage
      /// </summary>
      [ActiveDirectoryField("msExchDynamicDLBaseDN",
                            "ms-Exch-Dynamic-DL-BaseDN",
                            ActiveDirectoryFieldFlags.AutoPopulate | ActiveDirectoryFieldFlags.ExchangeSpecific)]
      internal string DDLBaseDN
      {
         get;
         private set;
      }



      /// <summary>
      /// Together with DDLBaseDN this drives dynamic list membership: GetGroupMembers runs this
      /// LDAP filter under the escaped base DN instead of querying memberOf.
      /// </summary>
      [ActiveDirectoryField("msExchDynamicDLFilter",
                            "ms-Exch-Dynamic-DL-Filter",
                            ActiveDirectoryFieldFlags.AutoPopulate | ActiveDirectoryFieldFlags.ExchangeSpecific)]
      internal string DDLFilter
      {
         get;
         private set;
      }



      /// <summary>
      /// True if the object implements the msExchDynamicDistributionList class
      /// </summary>
      public bool IsDynamicDistributionList
      {
         // Set from the object's classes by SetTypeProperties; the protected and synthetic
         // constructors force it to false.
         get;
         private set;
      }

      #endregion



      #region *** PseudoProperties ***

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public string FullDescription
      {
         // Picks the first non-empty of DisplayName, Name and CommonName; if all three are null or
         // empty the literal "<Unknown>" is returned, so the result is never null.
         get
         {
            string result = null;

            if (!String.IsNullOrEmpty(this.DisplayName))
            {
               result = this.DisplayName;
            }
            else if (!String.IsNullOrEmpty(this.Name))
            {
               result = this.Name;
            }
            else if (!String.IsNullOrEmpty(this.CommonName))
            {
               result = this.CommonName;
            }
            if (String.IsNullOrEmpty(result))
            {
               result = "<Unknown>";
            }
            return result;
         }
      }



      /// <summary>
      /// Indicates if all properties have been loaded
      /// </summary>
      public bool IsFullyPopulated
      {
         // Getter-only, so it can be assigned only in the constructors and never changes once an
         // instance exists.
         get;
      }

      #endregion



      #region *** Method Overrides ***

      /// <summary>
      /// Derived classes should use this to populate their fields and return true, or return false if this base class can handle it.
      /// </summary>
      /// <returns>True if the property has a custom handler</returns>
      protected override bool SetPropertyValue(ActiveDirectoryFieldAttribute field, object value)
      {
         // The base class gets the first chance; the groupType branch runs only when the base
         // reports it did not handle the field.
         bool hasCustomHandler = base.SetPropertyValue(field, value);
         if (!hasCustomHandler)
         {
            if (field != null)
            {
               // Matched case-insensitively on the attribute's DisplayName; any other field the
               // base ignores falls through and false is returned.
               if (field.DisplayName.Equals("groupType", StringComparison.OrdinalIgnoreCase))
               {
                  if (value is int)
                  {
                     // The signed value is cast to uint so the top bit becomes the security flag:
                     // int -2147483646 becomes 0x80000002. A non-int value stores 0.
                     uint un = (uint)((int)value);
                     this.GroupType = un;
                  }
                  else
                  {
                     this.GroupType = 0;
                  }
                  hasCustomHandler = true;
               }
            }
         }
         return hasCustomHandler;
      }

      #endregion



      #region *** GetMembers ***

      /// <summary>
      /// Retrieves the group's members
      /// </summary>
      /// <param name="recursive">True to retrieve all nested members</param>
      /// <param name="corePropertiesOnly">True to load only the core properties</param>
      public ADUserCollection GetMembers(bool recursive, bool corePropertiesOnly)
      {
         // Same as the filtered overload with no filter, so every member found is kept.
         return this.GetMembers(null, recursive, corePropertiesOnly);
      }



      /// <summary>
      /// Retrieves the group's members
      /// </summary>
      /// <param name="recursive">True to retrieve all nested members</param>
      /// <param name="corePropertiesOnly">True to load only the core properties</param>
      public ADUserCollection GetMembers(ADFilteringConfiguration filterConfiguration, bool recursive, bool corePropertiesOnly)
      {
         ADUserCollection members;
         ADGroupCollection memberGroups;
         int errorCount = GetGroupMembers(this, filterConfiguration, recursive, corePropertiesOnly, out members, out memberGroups);
         // A null collection means populating was cancelled; an empty one is returned instead, and
         // the -1 error count is stored on it so callers can still detect the cancellation.
         if (members == null)
         {
            members = new ADUserCollection();
         }
         members.SetPopulateErrorCount(errorCount);
         return members;
      }



      /// <summary>
      /// Retrieves the group's members
      /// </summary>
      /// <param name="recursive">True to retrieve all nested members</param>
      /// <param name="corePropertiesOnly">True to load only the core properties</param>
      /// <returns>The number of errors encountered (if greater than zero), or -1 if populating was cancelled</returns>
      public int GetMembers(bool recursive, bool corePropertiesOnly, out ADUserCollection users, out ADGroupCollection groups)
      {
         // Unlike the overloads that return a collection, these out values are null when
         // populating was cancelled.
         return this.GetMembers(null, recursive, corePropertiesOnly, out users, out groups);
      }



      /// <summary>
      /// Retrieves the group's members
      /// </summary>
      /// <param name="recursive">True to retrieve all nested members</param>
      /// <param name="corePropertiesOnly">True to load only the core properties</param>
      /// <returns>The number of errors encountered (if greater than zero), or -1 if populating was cancelled</returns>
      public int GetMembers(ADFilteringConfiguration filterConfiguration, bool recursive, bool corePropertiesOnly, out ADUserCollection users, out ADGroupCollection groups)
      {
         return GetGroupMembers(this, filterConfiguration, recursive, corePropertiesOnly, out users, out groups);
      }



      /// <summary>
      /// Reads every value of the 'member' attribute in ranged chunks. It first asks for fixed
      /// windows of RID_ADMINISTRATOR values, advancing the start index by that step while values
      /// keep coming. When a window comes back empty it switches once to an open-ended request from
      /// the current index and stops after that request. A null search result ends the loop at
      /// once. The result is a read-only list of distinguished names, possibly empty, that
      /// GetGroupMembers resolves into objects.
      /// </summary>
      internal ReadOnlyCollection<String> LoadMemberDistinguishedNames()
      {
         List<String> names = new List<String>();

         // The entry is bound once from the group's DN and reused as the search root for every
         // chunk, then disposed.
         using (DirectoryEntry entry = ActiveDirectoryUtilities.BuildEntryFromDistinguishedName(this.DistinguishedName))
         {
            uint index = 0;
            bool attemptedRangePull = false;
            bool finished = false;

            while (!finished)
            {
               string propertyName = null;
               if (!attemptedRangePull)
               {
                  // With a step of N, the windows are 0 to N-1, then N to 2N-1, and so on.
                  uint endingIndex = index + RID_ADMINISTRATOR - 1;
                  propertyName = String.Format("member;range={0}-{1}", index, endingIndex);
               }
               else
               {
                  // Open-ended form, used only after a fixed window has come back empty, to pick
                  // up anything from the current index onward.
                  propertyName = String.Format("member;range={0}-*", index);
               }

               string[] properties = new string[]
                                        {
                                          propertyName
                                        };

               // Searches from the group's own entry and asks only for the ranged attribute, so
               // each round trip carries just one chunk of names.
               using (DirectorySearcher searcher = new DirectorySearcher(entry, "(objectClass=*)", properties))
               {
                  SearchResult result = searcher.FindOneWithRetry(null);
                  if (result != null)
                  {
                     List<object> values = result.GetPropertyValues(propertyName);
                     if (!values.IsNullOrEmpty())
                     {
                        foreach(object value in values)
                        {
                           names.Add(Convert.ToString(value));
                        }

                        // A full fixed window moves to the next window; values from the open-ended
                        // request mean the remainder has been read.
                        if (!attemptedRangePull)
                        {
                           index += RID_ADMINISTRATOR;
                        }
                        else
                        {
                           finished = true;
                        }
                     }
                     else
                     {
                        // The first empty fixed window triggers one open-ended attempt; an empty
                        // open-ended reply ends the loop.
                        if (!attemptedRangePull)
                        {
                           attemptedRangePull = true;
                        }
                        else
                        {
                           finished = true;
                        }
                     }
                  }
                  else
                  {
                     finished = true;
                  }
               }
            }
         }
         return names.AsReadOnly();
      }

      #endregion



      #region *** SetTypeProperties ***

      private void SetTypeProperties()
      {
         // Called by the DirectoryEntry and SearchResult constructors once the base constructor
         // has run; a group that is a dynamic distribution list later gets its members from
         // DDLFilter.
         this.IsDynamicDistributionList = this.ImplementsClass("msExchDynamicDistributionList");
      }

      #endregion



      #region *** GetPrimarySMTPAddress ***

      public override string GetPrimarySMTPAddress()
      {
         // The mail attribute wins whenever it has any non-whitespace text.
         string value = this.Mail;
         if (value.IsNullOrWhiteSpace())
         {
            value = base.GetPrimarySMTPAddress();
         }
         return value;
      }

      #endregion



      #region *** GetMemberFromPath<TMemberType> ***

      /// <summary>
      /// Splits a backslash-style path and walks it through nested membership, one component per
      /// level.
      /// </summary>
      public TMemberType GetMemberFromPath<TMemberType>(string path) where TMemberType : ADObjectBase
      {
         string[] components = ActiveDirectoryUtilities.SplitObjectPath(path);
         return this.GetMemberFromPath<TMemberType>(components);
      }



      public TMemberType GetMemberFromPath<TMemberType>(string[] pathComponents) where TMemberType : ADObjectBase
      {
         TMemberType member = default(TMemberType);

         // The audited block logs the search and always records an outcome in its finally clause,
         // whether the member was found or not.
         ActiveDirectoryOperation op = new ActiveDirectoryOperation("ADGroup.GetMemberFromPath");
         using(AuditedBlock block = new AuditedBlock(op))
         {
            try
            {
               // Joined only for the log message; the search itself uses the separate components.
               string term = String.Join(@"\", pathComponents);
               block.WriteLine("Looking for member with path '{0}' in group '{1}'...", term, this.DisplayOrCommonName);
               member = this.GetMemberFromPath<TMemberType>(pathComponents, 0);
            }
            catch(Exception exc)
            {
               // Any exception is logged and swallowed, so callers get null rather than an
               // exception when a lookup fails.
               ApplicationLog.WriteFrameworkException(exc, op);
            }
            finally
            {
               if (member != null)
               {
                  block.SetMethodResult("Found member '{0}'", member.DisplayOrCommonName);
               }
               else
               {
                  block.SetMethodResult("Failed to find the specified member");
               }
            }
         }
         return member;
      }



      /// <summary>
      /// Recursive step: index selects the component to match among this group's direct members.
      /// For components ["Sales", "Europe", "Jane"], index 0 finds a member group named Sales,
      /// which searches its own members for Europe, which then looks for Jane. Names match
      /// DisplayOrCommonName case-insensitively, users are checked before groups, and an index past
      /// the end returns null.
      /// </summary>
      internal TMemberType GetMemberFromPath<TMemberType>(string[] pathComponents, int index) where TMemberType : ADObjectBase
      {
         TMemberType member = default(TMemberType);
         Type memberType = typeof(TMemberType);

         if (index < pathComponents.Length)
         {
            ADUserCollection users;
            ADGroupCollection groups;
            // Loads only direct members with all properties, because each path component names
            // exactly one level; the call goes through the member cache when it is enabled.
            this.GetMembers(false, false, out users, out groups);
            if (users != null || groups != null)
            {
               string term = pathComponents[index];
               bool isFinalComponent = index == pathComponents.Length - 1;

               bool found = false;
               if (users != null && !found)
               {
                  foreach (ADUser user in users)
                  {
                     bool match = String.Equals(term, user.DisplayOrCommonName, StringComparison.OrdinalIgnoreCase);
                     if (match)
                     {
                        // On the last component the requested type must equal ADUser exactly, so a
                        // base type argument such as ADObjectBase never matches here.
                        if (isFinalComponent)
                        {
                           match = memberType == typeof(ADUser);
                        }
                     }
                        
                     if (match)
                     {
                        if (isFinalComponent)
                        {
                           member = (TMemberType)Convert.ChangeType(user, memberType);
                        }
                        // A user matching an intermediate component still ends the search, with
                        // member left null, because a user has no members to walk into.
                        found = true;
                        break;
                     }
                  }
               }

               // Groups are searched only when no user matched, so on the last component a user
               // and a group with the same name resolve by type.
               if (groups != null && !found)
               {
                  foreach (ADGroup group in groups)
                  {
                     bool match = String.Equals(term, group.DisplayOrCommonName, StringComparison.OrdinalIgnoreCase);
                     if (match)
                     {
                        if (isFinalComponent)
                        {
                           // Same exact-type rule as for users: only an ADGroup type argument
                           // accepts a group on the last component.
                           match = memberType == typeof(ADGroup);
                        }
                     }
                        
                     if (match)
                     {
                        if (isFinalComponent)
                        {
                           member = (TMemberType)Convert.ChangeType(group, memberType);
                        }
                        else
                        {
                           // Intermediate match: the nested group continues with the next
                           // component, and its result, possibly null, becomes this level's
                           // result.
                           member = group.GetMemberFromPath<TMemberType>(pathComponents, index + 1);
                        }
                        found = true;
                        break;
                     }
                  }
               }
            }
         }
         return member;
      }

      #endregion



      #region *** BuildMemberCacheKey ***

      private string BuildMemberCacheKey(bool recursive)
      {
         // Key for the member cache: the DN, a colon, and the recursion flag in yes/no form, so
         // direct and recursive member lists of one group are stored separately.
         return this.DistinguishedName + ":" + recursive.Serialise(BooleanSerialisationMode.YesNo);
      }

      #endregion



      #region *** Static Members ***

      public static ADGroup GetGroupFromDistinguishedName(string distinguishedName)
      {
         // Public entry point that records entry and exit in the audit log; the private overload
         // lets nested lookups skip that.
         return GetGroupFromDistinguishedName(distinguishedName, true);
      }



      /// <summary>
      /// Tries the DN lookup first and only binds to the directory on a miss. A null or whitespace
      /// DN returns null without any directory access.
      /// </summary>
      private static ADGroup GetGroupFromDistinguishedName(string distinguishedName, bool recordEntryExit)
      {
         ADGroup group = null;

         ActiveDirectoryOperation op = new ActiveDirectoryOperation("ADGroup.GetGroupFromDistinguishedName", recordEntryExit);
         using (AuditedBlock block = new AuditedBlock(op))
         {
            if (!distinguishedName.IsNullOrWhiteSpace())
            {
               block.WriteLine("Loading group from DN '{0}'...", distinguishedName);

               // The DN lookup uses the dictionary's default comparer, so a DN differing only in
               // case misses and is loaded again.
               group = GetFromCache(distinguishedName, block);
               if (group == null)
               {
                  using (DirectoryEntry entry = ActiveDirectoryUtilities.BuildEntryFromDistinguishedName(distinguishedName))
                  {
                     // GetGroupFromDirectoryEntry is called without its cache check; the DN lookup
                     // above has already covered that.
                     group = GetGroupFromDirectoryEntry(entry);
                  }
                  if (group != null)
                  {
                     block.WriteLine("Found group '{0}'", group.DisplayOrCommonName);
                  }
                  else
                  {
                     block.WriteLine("Failed to locate the group");
                  }
               }
            }
         }
         return group;
      }



      /// <summary>
      /// Finds a group by objectGUID: the identifier cache first, then one of three search modes
      /// chosen by the configuration (LDAP when none is given). The result is null if nothing is
      /// found or if the object is neither a group nor a dynamic distribution list. An empty GUID
      /// throws before any lookup.
      /// </summary>
      public static ADGroup GetGroupFromObjectId(Guid objectGuid, ADSearchConfiguration config = null, string domainName = null)
      {
         if (objectGuid == Guid.Empty)
         {
            throw new ArgumentNullException("objectGuid");
         }
         ADGroup group = null;

         bool checkReportedClass = true;

         ActiveDirectoryOperation op = new ActiveDirectoryOperation("ADGroup.GetGroupFromObjectId");
         using (AuditedBlock block = new AuditedBlock(op))
         {
            block.WriteLine("Loading group from identifier '{0}'...", objectGuid);
            if (config != null)
            {
               string modeText = config.Mode.ToEnglishName();
               block.WriteLine("  => Search Configuration Mode: {0}", modeText);
            }
            if (!domainName.IsNullOrWhiteSpace())
            {
               block.WriteLine("  => Domain Name: {0}", domainName);
            }

            // A cached group is returned as is and skips the class check further down.
            group = GetFromCache(objectGuid, block);
            if (group == null)
            {
               ADSearchConfiguration searchConfig = config ?? ADSearchConfiguration.LDAP;
               // Tries each known domain by calling this method again with no configuration, so
               // each attempt uses LDAP mode against that domain, and stops at the first hit.
               if (searchConfig.Mode == ADSearchConfiguration.QueryMode.QueryAllKnownDomains)
               {
                  block.WriteLine("Querying all known domains...");

                  ReadOnlyCollection<String> knownDomains = ActiveDirectoryUtilities.GetKnownDomains();
                  if (knownDomains != null)
                  {
                     foreach (string knownDomain in knownDomains)
                     {
                        try
                        {
                           group = GetGroupFromObjectId(objectGuid, null, knownDomain);
                           if (group != null)
                           {
                              break;
                           }
                        }
                        catch (DirectoryServicesCOMException exc)
                        {
                           // This one COM error code is logged as the GUID not being on that
                           // server; any other directory error is written to the application log,
                           // and the loop moves on to the next domain either way.
                           if (exc.ErrorCode == unchecked((int)0x80072030))
                           {
                              block.WriteLine("No object with the specified GUID is on the server");
                           }
                           else
                           {
                              ApplicationLog.WriteFrameworkException(exc, op);
                           }
                        }
                        catch(Exception exc)
                        {
                           ApplicationLog.WriteFrameworkException(exc, op);
                        }
                     }
                  }
                  // Each nested call has already checked the object class, so the outer check is
                  // skipped.
                  checkReportedClass = false;
               }
               else if (searchConfig.Mode == ADSearchConfiguration.QueryMode.GlobalCatalog)
               {
                  block.WriteLine("Querying Global Catalog for group with ObjectGUID '{0}'...", objectGuid.ToString("B").ToUpperInvariant());

                  // The path is the root with a trailing slash plus the <GUID=...> bind form,
                  // using the hyphenated 'D' format in upper case.
                  String rootPath = searchConfig.GetRootPath(domainName, ADSearchConfiguration.ConvertDomainNameMode.Resolve, block);
                  string path = rootPath.EnsureEndsWith("/");
                  string guid = objectGuid.ToString("D").ToUpperInvariant();
                  path = path + "<GUID=" + guid + ">";

                  string distinguishedName = null;

                  using(DirectoryEntry entry = ActiveDirectoryUtilities.BuildEntry(path))
                  {
                     // Only the DN is read through the GUID binding; the group is then loaded by
                     // DN, which also goes through the DN lookup.
                     distinguishedName = entry.GetPropertyValue<string>("distinguishedName");
                  }
                  if (!distinguishedName.IsNullOrWhiteSpace())
                  {
                     group = GetGroupFromDistinguishedName(distinguishedName, false);
                  }
                  else
                  {
                     block.WriteLine("No group was found matching the GUID");
                  }
               }
               else
               {
                  // Default mode binds to the object by GUID under the configured root and builds
                  // the group from that entry directly.
                  String rootPath = searchConfig.GetRootPath(domainName, ADSearchConfiguration.ConvertDomainNameMode.Resolve, block);
                  string parent = rootPath.EnsureEndsWith("/");
                  string guid = objectGuid.ToString("D").ToUpperInvariant();
                  string path = parent + "<GUID=" + guid + ">";

                  block.WriteLine("Loading object using path '{0}'...", path);

                  using(DirectoryEntry entry = ActiveDirectoryUtilities.BuildEntry(path))
                  {
                     group = GetGroupFromDirectoryEntry(entry);
                  }

                  block.WriteLine("Found group '{0}' ({1})", group.DisplayOrCommonName, group.DistinguishedName);
               }

               if (group != null)
               {
                  if (checkReportedClass)
                  {
                     // Rejects objects of other classes that happen to carry the GUID; either the
                     // group class or the dynamic distribution list class is accepted.
                     bool isGroupClass = group.ImplementsClass("group");
                     bool isDynamicList = group.ImplementsClass("msExchDynamicDistributionList");
                     if (!isGroupClass && !isDynamicList)
                     {
                        block.WriteLine("ERROR: The matched account was not a group or dynamic distribution grooup; returning null...");
                        group = null;
                     }
                  }
               }
                  
               if (group == null)
               {
                  block.WriteLine("WARNING: Failed to locate the group");
               }
            }
         }
         return group;
      }



      /// <summary>
      /// Turns an entry into a group, optionally checking the lookups first by objectGUID and then
      /// by DN. On a miss it runs a base-scope search on the entry for the chosen property list and
      /// builds the group from that result, so fullyPopulated follows corePropertiesOnly. If the
      /// search returns nothing it falls back to the entry constructor, which always marks the
      /// group fully populated.
      /// </summary>
      internal static ADGroup GetGroupFromDirectoryEntry(DirectoryEntry entry, bool checkInCache = false, bool corePropertiesOnly = false)
      {
         ADGroup group = null;
         if (group == null)
         {
            if (checkInCache)
            {
               // The GUID is read from the entry's raw bytes; a missing or empty value skips this
               // lookup.
               byte[] rawGuid = entry.GetPropertyValue<byte[]>("objectGUID");
               if (!rawGuid.IsNullOrEmpty())
               {
                  Guid identifier = new Guid(rawGuid);
                  group = GetFromCache(identifier);
               }
            }
         }

         if (group == null)
         {
            if (checkInCache)
            {
               string distinguishedName = entry.GetPropertyValue<string>("distinguishedName");
               // The null check matters because the dictionary lookup rejects a null key.
               if (distinguishedName != null)
               {
                  group = GetFromCache(distinguishedName);
               }
            }
         }

         if (group == null)
         {
            string[] propertyNames = GetPropertiesToLoad(corePropertiesOnly);
            bool fullyPopulated = !corePropertiesOnly;
            // Base scope with a null filter reads only the entry itself, requesting just the
            // listed properties.
            using (DirectorySearcher searcher = new DirectorySearcher(entry, null, propertyNames, SearchScope.Base))
            {
               SearchResult result = searcher.FindOneWithRetry(null);
               if (result != null)
               {
                  group = new ADGroup(result, fullyPopulated, propertyNames);
               }
               else
               {
                  group = new ADGroup(entry);
               }
            }
         }

         return group;
      }



      /// <summary>
      /// Same cache-first order as GetGroupFromDirectoryEntry, but the group is always built from
      /// the given result and the caller decides fullyPopulated and the property list.
      /// </summary>
      internal static ADGroup GetGroupFromSearchResult(SearchResult result, bool fullyPopulated, string[] loadedProperties, bool checkInCache)
      {
         ADGroup group = null;
         if (group == null)
         {
            if (checkInCache)
            {
               byte[] rawGuid = result.GetPropertyValue<byte[]>("objectGUID");
               // Only null skips this lookup; a non-null byte array is passed straight to the Guid
               // constructor, which needs exactly 16 bytes.
               if (rawGuid != null)
               {
                  Guid identifier = new Guid(rawGuid);
                  group = GetFromCache(identifier);
               }
            }
         }

         if (group == null)
         {
            if (checkInCache)
            {
               string distinguishedName = result.GetPropertyValue<string>("distinguishedName");
               if (distinguishedName != null)
               {
                  group = GetFromCache(distinguishedName);
               }
            }
         }

         if (group == null)
         {
            group = new ADGroup(result, fullyPopulated, loadedProperties);
         }
         return group;
      }



      /// <summary>
      /// Top-level member resolution. A cached list for this group and recursion flag is split into
      /// users and groups, with the filter applied as they are added. Otherwise the recursive
      /// worker fills GUID-keyed dictionaries, which removes duplicates reached by several paths.
      /// The return value is the error count, or -1 on cancellation, in which case both outputs are
      /// null.
      /// </summary>
      internal static int GetGroupMembers(ADGroup group,
                                          ADFilteringConfiguration filterConfiguration,
                                          bool recursive,
                                          bool corePropertiesOnly,
                                          out ADUserCollection memberUsers,
                                          out ADGroupCollection memberGroups)
      {
         int errorCount = 0;

         ActiveDirectoryOperation op = new ActiveDirectoryOperation("ADGroup.GetGroupMembers");
         using (AuditedBlock block = new AuditedBlock(op))
         {
            // The cached list holds the stored list itself; it is only read here and copied into
            // new collections.
            List<ADDomainObjectBase> members = GetMembersFromCache(group, recursive);
            if (members != null)
            {
               block.WriteLine("There are {0} members(s) of group '{1}' (resolved via the cache):", members.Count, group.DisplayOrCommonName);
               foreach (ADDomainObjectBase member in members)
               {
                  block.WriteLine("- '{0}' ({1})", member.DisplayOrCommonName, member.DistinguishedName);
               }

               memberUsers = new ADUserCollection();
               memberGroups = new ADGroupCollection();

               foreach (ADDomainObjectBase member in members)
               {
                  ADUser user = member as ADUser;
                  if (user != null)
                  {
                     memberUsers.Add(user, filterConfiguration);
                  }
                  else
                  {
                     ADGroup memberGroup = member as ADGroup;
                     if (memberGroup != null)
                     {
                        memberGroups.Add(memberGroup, filterConfiguration);
                     }
                  }
               }
            }
            else
            {
               // Shared by every level of the recursion: users and groups keyed by identifier, and
               // the groups already visited.
               Dictionary<Guid, ADUser> treeMemberUsers = new Dictionary<Guid, ADUser>();
               Dictionary<Guid, ADGroup> treeMemberGroups = new Dictionary<Guid, ADGroup>();
               List<Guid> seenGroups = new List<Guid>();

               string label = "Loading members of group '" + group.DisplayOrCommonName + "'";
               ProgressTracker progress = new ProgressTracker(label);
               GetGroupMembers(group,
                               true,
                               filterConfiguration,
                               recursive,
                               corePropertiesOnly,
                               treeMemberUsers,
                               treeMemberGroups,
                               seenGroups,
                               progress,
                               ref errorCount);

               // -1 is the worker's cancellation marker; partial results are thrown away rather
               // than returned.
               if (errorCount != -1)
               {
                  memberUsers = new ADUserCollection(treeMemberUsers.Values, treeMemberUsers.Count, null);
                  memberGroups = new ADGroupCollection(treeMemberGroups.Values, treeMemberGroups.Count, null);

                  // Only unfiltered, fully loaded results are cached, so a later caller with a
                  // different filter or property set never receives a narrowed list.
                  if (filterConfiguration == null && !corePropertiesOnly)
                  {
                     AddMembersToCache(group, memberUsers, memberGroups, recursive);
                  }

                  // The filter is applied after caching, so the cache keeps the full membership.
                  memberUsers.ApplyFilter(filterConfiguration);
                  memberGroups.ApplyFilter(filterConfiguration);
               }
               else
               {
                  memberUsers = null;
                  memberGroups = null;
               }
            }
         }
         return errorCount;
      }



      /// <summary>
      /// Recursive worker for one group. Users come from up to three sources: an LDAP filter (the
      /// query of a query-based group, the dynamic list filter, or the memberOf/primaryGroupID user
      /// query), the ranged 'member' attribute, and, for the account types that pass the check
      /// below, groups whose memberOf is this group. Nested groups found along the way are then
      /// processed with recursive set to true. Cancellation at any step discards the users gathered
      /// and sets errorCount to -1.
      /// </summary>
      private static void GetGroupMembers(ADGroup group,
                                          bool topLevel,
                                          ADFilteringConfiguration filterConfiguration,
                                          bool recursive,
                                          bool corePropertiesOnly,
                                          Dictionary<Guid, ADUser> memberUsers,
                                          Dictionary<Guid, ADGroup> memberGroups,
                                          List<Guid> seenGroups,
                                          ProgressTracker progress,
                                          ref int errorCount)
      {
         // The visited list stops cycles: a group that is, directly or indirectly, a member of
         // itself is processed only once per top-level call.
         if (!seenGroups.Contains(group.Identifier))
         {
            seenGroups.Add(group.Identifier);

            ActiveDirectoryOperation op = new ActiveDirectoryOperation("ADGroup.GetGroupMembers");
            using (AuditedBlock block = new AuditedBlock(op))
            {
               if (recursive)
               {
                  block.WriteLine("Loading members of group '{0}' (recursive)...", group.DistinguishedName);
               }
               else
               {
                  block.WriteLine("Loading members of group '{0}'...", group.DistinguishedName);
               }

               // Cleared for query-based groups and dynamic lists, whose nested groups are then
               // recorded but not expanded.
               bool processDistributionLists = true;

               string ldapFilter = null;
               bool isQueryBasedGroup = group is QueryBasedGroup;
               // Only these two account types are excluded; every other account type runs the
               // memberOf user filter and the nested-group query.
               bool isDistributionGroup = group.AccountType != WellKnownAccountType.LocalComputerGroup && group.AccountType != WellKnownAccountType.Unknown;

               Dictionary<Guid, ADGroup> nestedGroups = new Dictionary<Guid, ADGroup>();
               ADSearchConfiguration cacheConfig = null;
               bool cancelled = false;

               if (isQueryBasedGroup)
               {
                  // A query-based group supplies both its filter and its own search configuration,
                  // and skips the member attribute later on.
                  QueryBasedGroup queryBasedGroup = (QueryBasedGroup)group;
                  ldapFilter = queryBasedGroup.Query;
                  cacheConfig = queryBasedGroup.GetSearchConfiguration();
                  processDistributionLists = false;
               }
               else if (group.IsDynamicDistributionList)
               {
                  ldapFilter = group.DDLFilter;
                  // The base DN is escaped before being used in the LDAP path, then the stored
                  // filter runs under it.
                  string root = ActiveDirectoryUtilities.EscapeDistinguishedName(group.DDLBaseDN);
                  cacheConfig = new ADSearchConfiguration("LDAP://" + root);

                  processDistributionLists = false;
               }
               else if (isDistributionGroup)
               {
                  string alternativeGroupDN = ActiveDirectoryUtilities.EscapeLdapFilterTerm(group.DistinguishedName, true);
                  // primaryGroupID catches users whose primary group is this one, since the
                  // directory does not list those users in 'member'. A Rid of 1105 adds the term
                  // (primaryGroupID=1105) next to the escaped memberOf DN.
                  ldapFilter = String.Format("(&(objectCategory=person)(objectClass=user)(|(memberOf={0})(primaryGroupID={1})))", alternativeGroupDN, group.Rid);

                  // The search root is the default naming context of the group's own domain when
                  // it is known, otherwise the default LDAP configuration.
                  if (!group.DomainName.IsNullOrWhiteSpace())
                  {
                     string root = ActiveDirectoryUtilities.GetDefaultNamingContext(group.DomainName, block);
                     cacheConfig = new ADSearchConfiguration("LDAP://" + root);
                  }
                  else
                  {
                     cacheConfig = ADSearchConfiguration.LDAP;
                  }
               }

               if (ldapFilter != null)
               {
                  if (!cancelled)
                  {
                     // The filter configuration is passed into the query here, while users from
                     // the 'member' attribute are filtered one by one further down.
                     ADUserCollection users = ActiveDirectoryUtilities.GetUsersFromFilter(cacheConfig,
                                                                                          ldapFilter,
                                                                                          group.DomainName,
                                                                                          filterConfiguration,
                                                                                          0,
                                                                                          corePropertiesOnly,
                                                                                          progress);
                     if (users != null)
                     {
                        // A cancelled user query ends the work for this group; its error count is
                        // added only when it completed.
                        cancelled = users.CancelledDuringPopulate;
                        if (!cancelled)
                        {
                           errorCount += users.PopulateErrorCount;

                           foreach (ADUser user in users)
                           {
                              if (!memberUsers.ContainsKey(user.Identifier))
                              {
                                 memberUsers.Add(user.Identifier, user);
                              }
                           }
                        }
                     }
                  }
               }

               // Query-based groups have no stored 'member' list, so only they skip this step.
               if (!isQueryBasedGroup && !cancelled)
               {
                  ReadOnlyCollection<string> names = group.LoadMemberDistinguishedNames();
                  if (!names.IsNullOrEmpty())
                  {
                     block.WriteLine("Loaded {0} distinguished name(s) from the 'member' property", names.Count);

                     // Resolves each DN to a user or group; a null list is treated as
                     // cancellation.
                     List<ADDomainObjectBase> list = ActiveDirectoryUtilities.GetObjectsFromDistinguishedNames(names, corePropertiesOnly, progress);
                     if (list != null)
                     {
                        foreach (ADDomainObjectBase obj in list)
                        {
                           ADUser user = obj as ADUser;
                           if (user != null)
                           {
                              // Members rejected by the filter are logged and dropped; a rejected
                              // group is never expanded, so its members are reached only through
                              // other paths.
                              bool included = true;
                              if (filterConfiguration != null)
                              {
                                 included = filterConfiguration.IsIncluded(user);
                              }
                              if (included)
                              {
                                 if (!memberUsers.ContainsKey(user.Identifier))
                                 {
                                    memberUsers.Add(user.Identifier, user);
                                 }
                              }
                              else
                              {
                                 block.WriteLine("User '{0}' ({1}) has been excluded by the filter", user.DisplayOrCommonName, user.DistinguishedName);
                              }
                           }
                           else
                           {
                              ADGroup memberOfGroup = obj as ADGroup;
                              if (memberOfGroup != null)
                              {
                                 bool included = true;
                                 if (filterConfiguration != null)
                                 {
                                    included = filterConfiguration.IsIncluded(memberOfGroup);
                                 }
                                 if (included)
                                 {
                                    if (!memberGroups.ContainsKey(memberOfGroup.Identifier))
                                    {
                                       memberGroups.Add(memberOfGroup.Identifier, memberOfGroup);
                                    }
                                    // nestedGroups is local to this call and drives the recursion
                                    // below; memberGroups is the shared result across all levels.
                                    if (!nestedGroups.ContainsKey(memberOfGroup.Identifier))
                                    {
                                       nestedGroups.Add(memberOfGroup.Identifier, memberOfGroup);
                                    }
                                 }
                                 else
                                 {
                                    block.WriteLine("Group '{0}' ({1}) has been excluded by the filter", memberOfGroup.DisplayOrCommonName, memberOfGroup.DistinguishedName);
                                 }
                              }
                           }
                        }
                     }
                     else
                     {
                        cancelled = true;
                     }
                  }
               }

               if (isDistributionGroup && !cancelled)
               {
                  // Finds groups that name this group in memberOf, catching nesting that the
                  // 'member' attribute did not return.
                  ldapFilter = "(&(objectClass=group)(memberOf=" + ActiveDirectoryUtilities.EscapeLdapFilterTerm(group.DistinguishedName, true) + "))";
                  ADGroupCollection memberOfGroups = ActiveDirectoryUtilities.GetGroupsFromFilter(cacheConfig,
                                                                                                 ldapFilter,
                                                                                                 group.DomainName,
                                                                                                 filterConfiguration,
                                                                                                 0,
                                                                                                 corePropertiesOnly,
                                                                                                 progress);
                  if (memberOfGroups != null)
                  {
                     foreach (ADGroup nestedGroup in memberOfGroups)
                     {
                        if (!memberGroups.ContainsKey(nestedGroup.Identifier))
                        {
                           memberGroups.Add(nestedGroup.Identifier, nestedGroup);
                        }
                        if (!nestedGroups.ContainsKey(nestedGroup.Identifier))
                        {
                           nestedGroups.Add(nestedGroup.Identifier, nestedGroup);
                        }
                     }
                  }
               }

               if (recursive)
               {
                  if (processDistributionLists && !cancelled)
                  {
                     // This loop stops as soon as a nested call cancels, so the -1 it leaves in
                     // errorCount is not overwritten by later nested groups.
                     foreach (ADGroup nestedGroup in nestedGroups.Values)
                     {
                        // Nested calls always recurse and share the dictionaries, the visited list
                        // and the progress tracker, so totals and errors build up across the whole
                        // tree.
                        GetGroupMembers(nestedGroup,
                                        false,
                                        filterConfiguration,
                                        true,
                                        corePropertiesOnly,
                                        memberUsers,
                                        memberGroups,
                                        seenGroups,
                                        progress,
                                        ref errorCount);
                        if (errorCount == -1)
                        {
                           cancelled = true;
                           break;
                        }
                     }
                  }
               }

               // The summary is logged only by the top-level call, so nested groups do not each
               // print a total.
               if (!cancelled)
               {
                  if (topLevel)
                  {
                     if (errorCount == 0)
                     {
                        block.WriteLine("Loaded {0:#,##0} member(s) of group '{1}' (no errors)", memberUsers.Count, group.DisplayOrCommonName);
                     }
                     else
                     {
                        block.WriteLine("Loaded {0:#,##0} member(s) of group '{1}'; {2:#,##0} error(s) encountered", memberUsers.Count, group.DisplayOrCommonName, errorCount);
                     }
                  }
               }
               else
               {
                  if (topLevel)
                  {
                     block.WriteLine("WARNING: Loading member(s) of group '{0}' has been cancelled", group.DisplayOrCommonName);
                  }

                  // Users gathered so far are cleared and -1 is reported; the top-level caller
                  // then returns null for both outputs.
                  memberUsers.Clear();
                  errorCount = -1;
               }
            }
         }
      }



      /// <summary>
      /// Null on either side gives false, even when both are null. The same reference gives true.
      /// Non-empty identifiers on both sides decide by GUID; otherwise both DNs must be non-null
      /// and are compared case-insensitively. A synthetic group with Guid.Empty therefore matches a
      /// loaded group only by DN.
      /// </summary>
      public static bool AreEqual(ADGroup one, ADGroup two)
      {
         if (one == null || two == null)
         {
            return false;
         }
         if (one == two)
         {
            return true;
         }
         if (one.Identifier != Guid.Empty && two.Identifier != Guid.Empty)
         {
            return one.Identifier.Equals(two.Identifier);
         }
         if (one.DistinguishedName != null && two.DistinguishedName != null)
         {
            return String.Equals(one.DistinguishedName, two.DistinguishedName, StringComparison.OrdinalIgnoreCase);
         }
         return false;
      }



      /// <summary>
      /// Chooses between the core attribute list and the full one, both built from ADGroup's field
      /// attributes; the choice must match the fullyPopulated flag given to the SearchResult
      /// constructor.
      /// </summary>
      internal static string[] GetPropertiesToLoad(bool corePropertiesOnly)
      {
         Type type = typeof(ADGroup);
         string[] propertyNames;
         if (corePropertiesOnly)
         {
            propertyNames = type.GetCorePropertiesToLoad();
         }
         else
         {
            propertyNames = type.GetPropertiesToLoad();
         }
         return propertyNames;
      }

      #endregion



      #region *** BuildSimulatedDomainUsers ***

      /// <summary>
      /// Builds the synthetic Domain Users group under CN=Users of the domain's default naming
      /// context, with the fixed domain-users RID; it is never added to the lookups.
      /// </summary>
      internal static ADGroup BuildSimulatedDomainUsers(string domainName, string domainSid)
      {
         string root = ActiveDirectoryUtilities.GetDefaultNamingContext(domainName, null);
         string distinguishedName = "CN=Domain Users,CN=Users," + root;
         return new ADGroup("Domain Users", distinguishedName, "All domain users (simulated)", domainSid, RID_DOMAIN_USERS);
      }
      #endregion



      #region *** Cache Implementation ***

      /// <summary>
      /// One lock guards all three dictionaries, so readers never see a lookup halfway through
      /// EnableCaching or DisableCaching.
      /// </summary>
      private static object sCacheLock = new object();

      /// <summary>
      /// All three lookups stay null while caching is off, and every cache method then does
      /// nothing, so a missing EnableCaching call only costs extra directory reads.
      /// </summary>
      private static Dictionary<string, ADGroup> sGroupLookupByDistinguishedName = null;

      private static Dictionary<Guid, ADGroup> sGroupLookupByIdentifier = null;

      /// <summary>
      /// Member lists keyed by BuildMemberCacheKey, holding users followed by groups.
      /// </summary>
      private static Dictionary<string, List<ADDomainObjectBase>> sMemberLookup = null;



      /// <summary>
      /// Creates only the dictionaries that are missing, so calling it again keeps existing
      /// entries.
      /// </summary>
      internal static void EnableCaching()
      {
         lock (sCacheLock)
         {
            if (sGroupLookupByDistinguishedName == null)
            {
               sGroupLookupByDistinguishedName = new Dictionary<string, ADGroup>();
            }

            if (sGroupLookupByIdentifier == null)
            {
               sGroupLookupByIdentifier = new Dictionary<Guid, ADGroup>();
            }

            if (sMemberLookup == null)
            {
               sMemberLookup = new Dictionary<string, List<ADDomainObjectBase>>();
            }
         }
      }



      /// <summary>
      /// Clears and drops every lookup; later adds and reads do nothing until EnableCaching runs
      /// again.
      /// </summary>
      internal static void DisableCaching()
      {
         lock (sCacheLock)
         {
            if (sGroupLookupByDistinguishedName != null)
            {
               sGroupLookupByDistinguishedName.Clear();
               sGroupLookupByDistinguishedName = null;
            }

            if (sGroupLookupByIdentifier != null)
            {
               sGroupLookupByIdentifier.Clear();
               sGroupLookupByIdentifier = null;
            }

            if (sMemberLookup != null)
            {
               sMemberLookup.Clear();
               sMemberLookup = null;
            }
         }
      }



      /// <summary>
      /// Called from the constructors; a later group with the same DN or GUID replaces the earlier
      /// entry instead of throwing.
      /// </summary>
      internal static void AddToCache(ADGroup group)
      {
         lock(sCacheLock)
         {
            if (sGroupLookupByDistinguishedName != null)
            {
               string safeKey = group.DistinguishedName;
               sGroupLookupByDistinguishedName[safeKey] = group;
            }

            if (sGroupLookupByIdentifier != null)
            {
               Guid safeKey = group.Identifier;
               sGroupLookupByIdentifier[safeKey] = group;
            }
         }
      }



      /// <summary>
      /// Returns null when caching is off or the DN is unknown; the hit is logged to reportTo only
      /// when a block is supplied.
      /// </summary>
      internal static ADGroup GetFromCache(string distinguishedName, AuditedBlock reportTo = null)
      {
         ADGroup group = null;
         lock (sCacheLock)
         {
            ADGroup cached;
            if (sGroupLookupByDistinguishedName != null)
            {
               if (sGroupLookupByDistinguishedName.TryGetValue(distinguishedName, out cached))
               {
                  group = cached;
                  if (reportTo != null)
                  {
                     reportTo.WriteLine("Found group '{0}' in the cache", group.DisplayOrCommonName);
                  }
               }
            }
         }
         return group;
      }



      /// <summary>
      /// GUID lookup with the same null-when-off behaviour and optional logging as the DN overload.
      /// </summary>
      internal static ADGroup GetFromCache(Guid identifier, AuditedBlock reportTo = null)
      {
         ADGroup group = null;
         lock (sCacheLock)
         {
            ADGroup cached;
            if (sGroupLookupByIdentifier != null)
            {
               if (sGroupLookupByIdentifier.TryGetValue(identifier, out cached))
               {
                  group = cached;
                  if (reportTo != null)
                  {
                     reportTo.WriteLine("Found group '{0}' in the cache", group.DisplayOrCommonName);
                  }
               }
            }
         }
         return group;
      }



      /// <summary>
      /// Stores users then groups in one list sized for both; a second call for the same group and
      /// flag replaces the earlier list.
      /// </summary>
      private static void AddMembersToCache(ADGroup group, ADUserCollection memberUsers, ADGroupCollection memberGroups, bool recursive)
      {
         lock (sCacheLock)
         {
            if (sMemberLookup != null)
            {
               List<ADDomainObjectBase> members = new List<ADDomainObjectBase>(memberUsers.Count + memberGroups.Count);
               members.AddRange(memberUsers);
               members.AddRange(memberGroups);

               string safeKey = group.BuildMemberCacheKey(recursive);
               sMemberLookup[safeKey] = members;
            }
         }
      }



      /// <summary>
      /// Returns null when caching is off or nothing is stored, which sends GetGroupMembers down
      /// the directory path.
      /// </summary>
      private static List<ADDomainObjectBase> GetMembersFromCache(ADGroup group, bool recursive)
      {
         List<ADDomainObjectBase> result = null;
         lock (sCacheLock)
         {
            if (sMemberLookup != null)
            {
               string safeKey = group.BuildMemberCacheKey(recursive);
               sMemberLookup.TryGetValue(safeKey, out result);
            }
         }
         return result;
      }

      #endregion
   }
}
