/*
 * Searches Active Directory through System.DirectoryServices and looks up details about the
 * domains it can reach. Public search methods escape a term into an LDAP filter and pass it to an
 * internal *FromFilter method. That method searches one root or, in QueryAllKnownDomains mode,
 * queues one SearchKnownDomain per known domain on a ThreadManager whose handlers run the
 * single-root implementation, then merges the outputs. Naming contexts, resolved names, NetBIOS
 * names and domain SIDs are cached in static dictionaries, each locked on itself, and the
 * known-domain list, built from trusts, has its own lock. Long loads poll the static CancelQuery
 * event and drop partial results when asked to stop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.DirectoryServices;
using System.DirectoryServices.ActiveDirectory;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;
using System.Text.RegularExpressions;
using Evtalor.Common;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.ActiveDirectory;
using Evtalor.RuntimeSupport.ActiveDirectory.Enumerations;
using Evtalor.RuntimeSupport.Enumerations;
using Evtalor.RuntimeSupport.Operations;

namespace Evtalor.RuntimeSupport.ActiveDirectory
{
    public static class ActiveDirectoryUtilities
    {
        #region "Users" Collection Methods
        /// <summary>
        /// Searches for every user, with no term and limit 0, so the filter is just the person/user
        /// category and class test. Limit 0 is the case the audit messages report without a "(limit
        /// = n)" suffix.
        /// </summary>
        public static ADUserCollection SearchForUsers(ADSearchConfiguration searchConfiguration, string domainName, ADFilteringConfiguration filterConfiguration, bool corePropertiesOnly)
        {
            return SearchForUsers(searchConfiguration: searchConfiguration,
                                  searchTerm: null,
                                  domainName: domainName,
                                  filterConfiguration: filterConfiguration,
                                  limit: 0,
                                  corePropertiesOnly: corePropertiesOnly);
        }

        /// <summary>
        /// Builds the user filter from an optional term and hands it to GetUsersFromFilter with a
        /// new ProgressTracker. Example: term " smith " is trimmed to "smith" and gives
        /// (&amp;(&amp;(objectCategory=person)(objectClass=user))(|(sAMAccountName=smith*)(name=smith*)(displayName=smith*))),
        /// a prefix match on three naming attributes. A term containing '@' instead gives an exact
        /// match on mail or userPrincipalName.
        /// </summary>
        public static ADUserCollection SearchForUsers(ADSearchConfiguration searchConfiguration, string searchTerm, string domainName, ADFilteringConfiguration filterConfiguration, int limit, bool corePropertiesOnly)
        {

            // Build the filter
            string filter;

            // Trimming comes before the whitespace test and the '@' test, so surrounding spaces
            // never reach the filter. A null term stays null and adds no term clause at all.
            if (searchTerm != null)
            {
                searchTerm = searchTerm.Trim();
            }

            // Both tests are required: objectClass=user alone also matches computer accounts, and
            // objectCategory=person removes them.
            filter = "(&(objectCategory=person)(objectClass=user))";

            if (!searchTerm.IsNullOrWhiteSpace())
            {
                // The term is escaped before the wildcard is appended. A '*' typed by the caller
                // becomes \2a and matches literally, while only the appended '*' acts as a
                // wildcard.
                string ldapSafeSearchTerm = EscapeLdapFilterTerm(searchTerm);

                // The '@' test runs on the trimmed, unescaped term. Any '@' anywhere selects the
                // exact mail/UPN branch, so such terms never get a trailing wildcard.
                if (searchTerm.Contains("@"))
                {
                    // This is an email address
                    filter = "(&" + filter + "(|(mail=" + ldapSafeSearchTerm + ")(userPrincipalName=" + ldapSafeSearchTerm + ")))";
                }
                else
                {
                    // Add a wildcard at the end of the search term
                    ldapSafeSearchTerm = ldapSafeSearchTerm + "*";

                    // The three attribute tests are ORed, so a user is returned if any one of
                    // sAMAccountName, name or displayName starts with the term.
                    filter = "(&" + filter + "(|(sAMAccountName=" + ldapSafeSearchTerm
                        + ")(name=" + ldapSafeSearchTerm
                        + ")(displayName=" + ldapSafeSearchTerm + ")))";
                }
            }

            // The same tracker is passed to every per-domain search and into the collection
            // constructor, so in all-domains mode all worker threads report progress to it.
            var progress = new ProgressTracker("Querying Active Directory for users");

            return GetUsersFromFilter(searchConfiguration: searchConfiguration,
                                      filter: filter,
                                      domainName: domainName,
                                      filterConfiguration: filterConfiguration,
                                      limit: limit,
                                      corePropertiesOnly: corePropertiesOnly,
                                      progress: progress);

        }

        /// <summary>
        /// Dispatches a user search for a ready-made filter. A null configuration falls back to
        /// ADSearchConfiguration.LDAP. In QueryAllKnownDomains mode GetUsersFromFilterHandler runs
        /// once per known domain in parallel and the collections are merged; in any other mode the
        /// single root from the configuration is searched.
        /// </summary>
        internal static ADUserCollection GetUsersFromFilter(ADSearchConfiguration searchConfiguration,
                                                            string filter,
                                                            string domainName,
                                                            ADFilteringConfiguration filterConfiguration,
                                                            int limit,
                                                            bool corePropertiesOnly,
                                                            ProgressTracker progress = null)
        {
            // Apply default configuration
            var actualConfig = searchConfiguration ?? ADSearchConfiguration.LDAP;

            // Does the configuration have QueryAllKnownDomains?
            if (actualConfig.Mode == ADSearchConfiguration.QueryMode.QueryAllKnownDomains)
            {

                using (var auditor = new AuditedBlock(new ActiveDirectoryOperation("ActiveDirectoryUtilities.GetUsersFromFilter", false, needsPassOverride: true)))
                {
                    // Get the usernames from all known domains
                    var usernames = new ADUserCollection();
                    // Filtering by configuration context is off, so no naming-context checks run
                    // here. The cached, unsorted list is used and only loaded if it has not been
                    // loaded yet.
                    var knownDomains = GetKnownDomains(ordered: false,
                                                       filterByUniqueConfigurationContext: false,
                                                       handleDomainErrorsLocally: false,
                                                       forceReload: false).VerifyHasKnownDomain();

                    // The ThreadManager is given this audited block, so work done by its threads
                    // is recorded under this fan-out operation.
                    var threads = new ThreadManager(auditor);
                    // Each domain becomes one queued item carrying the same filter, limit and
                    // progress tracker. The limit therefore applies per domain: three domains with
                    // limit 50 can return up to 150 users in total.
                    foreach (var domain in knownDomains)
                    {
                        var inputItem = new SearchKnownDomain(domainName: domain,
                                                              filter: filter,
                                                              filterConfiguration: filterConfiguration,
                                                              limit: limit,
                                                              corePropertiesOnly: corePropertiesOnly,
                                                              progress: progress);
                        // Every item is queued before Start is called, so all domains are in the
                        // queue when the workers begin.
                        threads.AddToInputQueue(inputItem);
                    }

                    // Note: no need to cancel the threads in user/group/objects methods as they do it themselves
                    ThreadManager.DoWorkHandler processHandler = GetUsersFromFilterHandler;
                    // One thread is requested per domain, so every known domain is searched at the
                    // same time. Each worker calls the handler with one SearchKnownDomain item.
                    threads.Start(processHandler: processHandler,
                                  simultaneousThreads: knownDomains.Count,
                                  processName: "load users from the known domains");

                    // Blocks until all queued domains are done or the run was cancelled. Outputs
                    // are only read after this returns.
                    threads.WaitToComplete();

                    // There are many things that can go wrong with threading, so ignore results entirely if cancelled
                    if (!threads.Cancelled)
                    {
                        // Assemble the list of all objects across all domains
                        foreach (var output in threads.GetOutputList())
                        {
                            // Each output is one of three things: a collection, an Exception
                            // returned by the handler, or null when that domain's load was
                            // cancelled or the item was not a SearchKnownDomain. Null outputs are
                            // skipped without being counted.
                            var col = output as ADUserCollection;
                            if (col != null)
                            {
                                usernames.AddRange(col);
                            }
                            else if (output is Exception)
                            {
                                // Each domain whose handler failed raises the merged
                                // PopulateErrorCount by one. For example, two failing domains out
                                // of five leave the other three domains' users in the result and
                                // add 2 to the count.
                                var newErrorCount = usernames.PopulateErrorCount + 1;
                                usernames.SetPopulateErrorCount(newErrorCount);
                            }
                        }
                    }
                    else
                    {
                        // -1 marks a cancelled run. No outputs were merged, so the collection is
                        // returned empty rather than null.
                        var newErrorCount = -1;
                        usernames.SetPopulateErrorCount(newErrorCount);
                    }

                    // Callers always get a collection from this branch, never null, even after a
                    // cancel.
                    return usernames;

                }

            }
            else
            {

                // Single-root path: GetRootPath on the chosen configuration decides where the
                // subtree search for domainName starts.
                return GetUsersFromFilterImplementation(searchConfiguration: actualConfig,
                                                        filter: filter,
                                                        domainName: domainName,
                                                        filterConfiguration: filterConfiguration,
                                                        limit: limit,
                                                        corePropertiesOnly: corePropertiesOnly,
                                                        progress: progress);

            }
        }

        /// <summary>
        /// Runs one subtree search under the root that the configuration gives for domainName and
        /// wraps the results in an ADUserCollection. That collection applies filterConfiguration
        /// and loads parent and group membership only when corePropertiesOnly is false. Returns
        /// null when the searcher yields no result collection. Otherwise it returns the collection,
        /// whose CancelledDuringPopulate and PopulateErrorCount decide the audit message.
        /// </summary>
        private static ADUserCollection GetUsersFromFilterImplementation(ADSearchConfiguration searchConfiguration,
                                                                         string filter,
                                                                         string domainName,
                                                                         ADFilteringConfiguration filterConfiguration,
                                                                         int limit,
                                                                         bool corePropertiesOnly,
                                                                         ProgressTracker progress)
        {
            ADUserCollection returnValue = null;

            using (var auditor = new AuditedBlock(new ActiveDirectoryOperation("ActiveDirectoryUtilities.GetUsersFromFilterImplementation")))
            {
                // The root entry, searcher and result set are each disposed by their using blocks.
                // The collection is therefore built inside the innermost block, while the
                // SearchResultCollection is still open.
                using (var entry = BuildEntry(path: searchConfiguration.GetRootPath(domainName: domainName, auditedBlock: auditor)))
                {

                    // Query Active Directory
                    auditor.WriteLine("Querying Active Directory for all users using filter '{0}'", filter);

                    // The attribute list decides what the collection can fill in. With
                    // corePropertiesOnly only the core set is requested, and the objects are built
                    // as not fully populated.
                    var propertiesToLoad = ADUser.GetPropertiesToLoad(corePropertiesOnly: corePropertiesOnly);
                    var pullParentAndGroupMembershipInformation = !corePropertiesOnly;

                    using (var searcher = new DirectorySearcher(searchRoot: entry, filter: filter, propertiesToLoad: propertiesToLoad, scope: SearchScope.Subtree))
                    {

                        // The limit and configuration are passed to the retrying search. A null
                        // return leaves returnValue null, which leads to the "Failed to find any
                        // users" result.
                        using (var results = searcher.FindAllWithRetry(limit: limit, config: searchConfiguration))
                        {

                            if (results != null)
                            {

                                returnValue = new ADUserCollection(results: results,
                                                                   filterConfiguration: filterConfiguration,
                                                                   fullyPopulated: pullParentAndGroupMembershipInformation,
                                                                   loadedProperties: propertiesToLoad,
                                                                   progress: progress,
                                                                   auditedBlock: auditor);

                            }

                        }

                    }

                }

                if (returnValue != null)
                {

                    // A cancelled load is still returned, only reported differently. Callers must
                    // check CancelledDuringPopulate themselves, as the worker handler does.
                    if (returnValue.CancelledDuringPopulate)
                    {
                        auditor.SetMethodResult("Cancelled");
                    }
                    else
                    {

                        // Four messages cover whether a limit was given (limit > 0) and whether
                        // any errors were seen. Example: limit 0, 1204 users and 3 errors give
                        // "Found 1,204 user(s) and 3 error(s) encountered", with #,##0 adding
                        // thousands grouping.
                        if (limit == 0 && returnValue.PopulateErrorCount == 0)
                        {
                            auditor.SetMethodResult("Found {0:#,##0} user(s)", returnValue.Count);
                        }
                        else if (limit > 0 && returnValue.PopulateErrorCount == 0)
                        {
                            auditor.SetMethodResult("Found {0:#,##0} user(s) (limit = {1:#,##0})", returnValue.Count, limit);
                        }
                        else if (limit == 0 && returnValue.PopulateErrorCount > 0)
                        {
                            auditor.SetMethodResult("Found {0:#,##0} user(s) and {1:#,##0} error(s) encountered", returnValue.Count, returnValue.PopulateErrorCount);
                        }
                        else
                        {
                            auditor.SetMethodResult("Found {0:#,##0} user(s) and {1:#,##0} error(s) encountered (limit = {2:#,##0})", returnValue.Count, returnValue.PopulateErrorCount, limit);
                        }
                    }

                }
                else
                {
                    // Reached only when the searcher returned no collection. An empty collection
                    // still goes through the "Found 0" branches above.
                    auditor.SetMethodResult("Failed to find any users");
                }

            }

            return returnValue;
        }

        /// <summary>
        /// Worker body for the all-domains user search. It always uses the plain LDAP
        /// configuration, because the work item carries a domain but no configuration. A cancelled
        /// collection makes it call manager.Cancel so the other threads stop and the coordinator
        /// discards every output. Any exception is logged and returned as the output object instead
        /// of being thrown, which is how the coordinator counts failed domains.
        /// </summary>
        private static object GetUsersFromFilterHandler(ThreadManager manager, object input)
        {
            object returnValue = null;

            using (var auditor = new AuditedBlock(new ActiveDirectoryOperation("ActiveDirectoryUtilities.GetUsersFromFilterHandler", false)))
            {
                try
                {
                    // An item that is not a SearchKnownDomain leaves the output null, and the
                    // coordinator ignores null outputs.
                    var actualInput = input as SearchKnownDomain;
                    if (actualInput != null)
                    {
                        var users = GetUsersFromFilterImplementation(searchConfiguration: ADSearchConfiguration.LDAP,
                                                                     filter: actualInput.Filter,
                                                                     domainName: actualInput.DomainName,
                                                                     filterConfiguration: actualInput.FilterConfiguration,
                                                                     limit: actualInput.Limit,
                                                                     corePropertiesOnly: actualInput.CorePropertiesOnly,
                                                                     progress: actualInput.Progress);
                        if (!users.CancelledDuringPopulate)
                        {
                            returnValue = users;
                        }
                        else
                        {
                            // Cancelling the manager sets threads.Cancelled, so the coordinator
                            // drops every domain's results and reports -1.
                            manager.Cancel();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Returning the exception keeps one domain's failure from ending the whole
                    // run; the coordinator turns it into one error.
                    ApplicationLog.WriteFrameworkException(ex, auditor.Operation);
                    returnValue = ex;
                }
            }

            return returnValue;
        }
        #endregion

        #region "Groups" Collection Methods
        /// <summary>
        /// Finds Exchange dynamic distribution lists by objectClass alone, with no domain name, no
        /// filtering configuration, full properties and no progress tracker. The configuration may
        /// still be QueryAllKnownDomains, in which case every known domain is searched.
        /// </summary>
        public static ADGroupCollection GetDynamicDistributionLists(ADSearchConfiguration config, int limit)
        {
            string filter = "(objectClass=msExchDynamicDistributionList)";

            return GetGroupsFromFilter(searchConfiguration: config,
                                       filter: filter,
                                       domainName: null,
                                       filterConfiguration: null,
                                       limit: limit,
                                       corePropertiesOnly: false,
                                       progress: null);
        }

        /// <summary>
        /// Group counterpart of the no-term user overload: every group, and optionally every
        /// dynamic distribution list, with limit 0.
        /// </summary>
        public static ADGroupCollection SearchForGroups(ADSearchConfiguration searchConfiguration, string domainName, bool includeDynamicDistributionLists, ADFilteringConfiguration filterConfiguration, bool corePropertiesOnly)
        {
            return SearchForGroups(searchConfiguration: searchConfiguration,
                                   searchTerm: null,
                                   domainName: domainName,
                                   includeDynamicDistributionLists: includeDynamicDistributionLists,
                                   filterConfiguration: filterConfiguration,
                                   limit: 0,
                                   corePropertiesOnly: corePropertiesOnly);
        }

        /// <summary>
        /// Builds the group filter and delegates to GetGroupsFromFilter. Example with
        /// includeDynamicDistributionLists and term "sales":
        /// (&amp;(|(objectClass=group)(objectClass=msExchDynamicDistributionList))(|(sAMAccountName=sales*)(name=sales*)(displayName=sales*))).
        /// Unlike the user search, a term containing '@' matches only the mail attribute.
        /// </summary>
        public static ADGroupCollection SearchForGroups(ADSearchConfiguration searchConfiguration, string searchTerm, string domainName, bool includeDynamicDistributionLists, ADFilteringConfiguration filterConfiguration, int limit, bool corePropertiesOnly)
        {

            // Build the filter
            string filter = "(objectClass=group)";

            if (includeDynamicDistributionLists)
            {
                // Wrapping both class tests in (|...) keeps the class part a single filter term,
                // so the search-term clause below can be ANDed onto it.
                filter = "(|" + filter + "(objectClass=msExchDynamicDistributionList))";
            }

            if (!searchTerm.IsNullOrWhiteSpace())
            {
                // Trimming only after the whitespace test is enough, because a term made only of
                // whitespace already fails that test.
                searchTerm = searchTerm.Trim();
                string ldapSafeSearchTerm = EscapeLdapFilterTerm(searchTerm);

                if (searchTerm.Contains("@"))
                {
                    // This is an email address
                    filter = "(&" + filter + "(mail=" + ldapSafeSearchTerm + "))";
                }
                else
                {
                    // Add a wildcard at the end of the search term
                    ldapSafeSearchTerm = ldapSafeSearchTerm + "*";

                    filter = "(&" + filter + "(|(sAMAccountName=" + ldapSafeSearchTerm
                        + ")(name=" + ldapSafeSearchTerm
                        + ")(displayName=" + ldapSafeSearchTerm + ")))";
                }
            }

            // The tracker is shared by every domain search in all-domains mode.
            var progress = new ProgressTracker("Querying Active Directory for groups");

            return GetGroupsFromFilter(searchConfiguration: searchConfiguration,
                                       filter: filter,
                                       domainName: domainName,
                                       filterConfiguration: filterConfiguration,
                                       limit: limit,
                                       corePropertiesOnly: corePropertiesOnly,
                                       progress: progress);

        }

        /// <summary>
        /// Group version of GetUsersFromFilter. A null configuration defaults to LDAP.
        /// QueryAllKnownDomains runs GetGroupsFromFilterHandler once per known domain in parallel
        /// and merges the ADGroupCollection outputs, counting each returned Exception as one
        /// populate error and marking a cancelled run with -1.
        /// </summary>
        internal static ADGroupCollection GetGroupsFromFilter(ADSearchConfiguration searchConfiguration,
                                                              string filter,
                                                              string domainName,
                                                              ADFilteringConfiguration filterConfiguration,
                                                              int limit,
                                                              bool corePropertiesOnly,
                                                              ProgressTracker progress = null)
        {
            // Apply default configuration
            var actualConfig = searchConfiguration ?? ADSearchConfiguration.LDAP;

            // Does the configuration have QueryAllKnownDomains?
            if (actualConfig.Mode == ADSearchConfiguration.QueryMode.QueryAllKnownDomains)
            {

                using (var auditor = new AuditedBlock(new ActiveDirectoryOperation("ActiveDirectoryUtilities.GetGroupsFromFilter", false, needsPassOverride: true)))
                {
                    // Get the groupnames from all known domains
                    var slnames = new ADGroupCollection();
                    // The cached, unfiltered known-domain list is loaded on first use and reused
                    // after that.
                    var knownDomains = GetKnownDomains(ordered: false,
                                                   filterByUniqueConfigurationContext: false,
                                                   handleDomainErrorsLocally: false,
                                                   forceReload: false).VerifyHasKnownDomain();

                    var threads = new ThreadManager(auditor);
                    foreach (var domain in knownDomains)
                    {
                        var inputItem = new SearchKnownDomain(domainName: domain,
                                                              filter: filter,
                                                              filterConfiguration: filterConfiguration,
                                                              limit: limit,
                                                              corePropertiesOnly: corePropertiesOnly,
                                                              progress: progress);
                        // Items are queued before Start, one per domain, all sharing the same
                        // filter and per-domain limit. For example, 4 domains with limit 25 can
                        // merge up to 100 groups.
                        threads.AddToInputQueue(inputItem);
                    }

                    // Note: no need to cancel the threads in user/group/objects methods as they do it themselves
                    ThreadManager.DoWorkHandler processHandler = GetGroupsFromFilterHandler;
                    // One thread per domain, so every domain is searched at the same time.
                    threads.Start(processHandler: processHandler,
                                  simultaneousThreads: knownDomains.Count,
                                  processName: "load groups from the known domains");

                    threads.WaitToComplete();

                    // There are many things that can go wrong with threading, so ignore results entirely if cancelled
                    if (!threads.Cancelled)
                    {
                        // Assemble the list of all objects across all domains
                        foreach (var output in threads.GetOutputList())
                        {
                            // Null outputs come from a cancelled domain load or an unexpected
                            // input item and are skipped.
                            var col = output as ADGroupCollection;
                            if (col != null)
                            {
                                slnames.AddRange(col);
                            }
                            else if (output is Exception)
                            {
                                // One failed domain adds one to the merged error count; its groups
                                // are simply missing from the result.
                                var newErrorCount = slnames.PopulateErrorCount + 1;
                                slnames.SetPopulateErrorCount(newErrorCount);
                            }
                        }
                    }
                    else
                    {
                        // A cancelled run returns an empty collection with PopulateErrorCount -1.
                        var newErrorCount = -1;
                        slnames.SetPopulateErrorCount(newErrorCount);
                    }

                    return slnames;

                }

            }
            else
            {

                return GetGroupsFromFilterImplementation(searchConfiguration: actualConfig,
                                                         filter: filter,
                                                         domainName: domainName,
                                                         filterConfiguration: filterConfiguration,
                                                         limit: limit,
                                                         corePropertiesOnly: corePropertiesOnly,
                                                         progress: progress);

            }
        }

        /// <summary>
        /// Single-root group search, built like the user implementation. The only differences are
        /// that ADGroup chooses the attributes and an ADGroupCollection wraps the results.
        /// </summary>
        private static ADGroupCollection GetGroupsFromFilterImplementation(ADSearchConfiguration searchConfiguration,
                                                                           string filter,
                                                                           string domainName,
                                                                           ADFilteringConfiguration filterConfiguration,
                                                                           int limit,
                                                                           bool corePropertiesOnly,
                                                                           ProgressTracker progress)
        {
            ADGroupCollection returnValue = null;

            using (var auditor = new AuditedBlock(new ActiveDirectoryOperation("ActiveDirectoryUtilities.GetGroupsFromFilterImplementation")))
            {
                using (var entry = BuildEntry(path: searchConfiguration.GetRootPath(domainName: domainName, auditedBlock: auditor)))
                {

                    // Query Active Directory
                    auditor.WriteLine("Querying Active Directory for all groups using filter '{0}'", filter);

                    // ADGroup decides the attribute list, and the same list is passed to the
                    // collection so it knows which properties were loaded.
                    var propertiesToLoad = ADGroup.GetPropertiesToLoad(corePropertiesOnly: corePropertiesOnly);
                    var pullParentAndGroupMembershipInformation = !corePropertiesOnly;
                    using (var searcher = new DirectorySearcher(searchRoot: entry, filter: filter, propertiesToLoad: propertiesToLoad, scope: SearchScope.Subtree))
                    {

                        using (var results = searcher.FindAllWithRetry(limit: limit, config: searchConfiguration))
                        {

                            if (results != null)
                            {

                                // Built while the result collection is still open; membership and
                                // parent information are pulled only when not core-only.
                                returnValue = new ADGroupCollection(results: results,
                                                                    filterConfiguration: filterConfiguration,
                                                                    fullyPopulated: pullParentAndGroupMembershipInformation,
                                                                    loadedProperties: propertiesToLoad,
                                                                    progress: progress,
                                                                    auditedBlock: auditor);

                            }

                        }

                    }

                }

                if (returnValue != null)
                {

                    // A cancelled collection is returned as is; the handler checks this flag to
                    // stop the other domains.
                    if (returnValue.CancelledDuringPopulate)
                    {
                        auditor.SetMethodResult("Cancelled");
                    }
                    else
                    {

                        // Example: limit 25, no errors and 25 groups found give "Found 25 group(s)
                        // (limit = 25)".
                        if (limit == 0 && returnValue.PopulateErrorCount == 0)
                        {
                            auditor.SetMethodResult("Found {0:#,##0} group(s)", returnValue.Count);
                        }
                        else if (limit > 0 && returnValue.PopulateErrorCount == 0)
                        {
                            auditor.SetMethodResult("Found {0:#,##0} group(s) (limit = {1:#,##0})", returnValue.Count, limit);
                        }
                        else if (limit == 0 && returnValue.PopulateErrorCount > 0)
                        {
                            auditor.SetMethodResult("Found {0:#,##0} group(s) and {1:#,##0} error(s) encountered", returnValue.Count, returnValue.PopulateErrorCount);
                        }
                        else
                        {
                            auditor.SetMethodResult("Found {0:#,##0} group(s) and {1:#,##0} error(s) encountered (limit = {2:#,##0})", returnValue.Count, returnValue.PopulateErrorCount, limit);
                        }

                    }

                }
                else
                {
                    // Only when the searcher returned no collection; zero matches still give a
                    // "Found 0" message.
                    auditor.SetMethodResult("Failed to find any groups");
                }

            }

            return returnValue;
        }

        /// <summary>
        /// Worker for the all-domains group search, with the same contract as the user worker: LDAP
        /// configuration for the item's domain, manager.Cancel on a cancelled load, and any
        /// exception returned as the output.
        /// </summary>
        private static object GetGroupsFromFilterHandler(ThreadManager manager, object input)
        {
            object returnValue = null;

            using (var auditor = new AuditedBlock(new ActiveDirectoryOperation("ActiveDirectoryUtilities.GetGroupsFromFilterHandler", false)))
            {
                try
                {
                    var actualInput = input as SearchKnownDomain;
                    if (actualInput != null)
                    {
                        var slnames = GetGroupsFromFilterImplementation(searchConfiguration: ADSearchConfiguration.LDAP,
                                                                        filter: actualInput.Filter,
                                                                        domainName: actualInput.DomainName,
                                                                        filterConfiguration: actualInput.FilterConfiguration,
                                                                        limit: actualInput.Limit,
                                                                        corePropertiesOnly: actualInput.CorePropertiesOnly,
                                                                        progress: actualInput.Progress);
                        // Only a complete load is handed back. A cancelled one stops all threads,
                        // and this domain's output stays null.
                        if (!slnames.CancelledDuringPopulate)
                        {
                            returnValue = slnames;
                        }
                        else
                        {
                            manager.Cancel();
                        }
                    }
                }
                catch (Exception ex)
                {
                    ApplicationLog.WriteFrameworkException(ex, auditor.Operation);
                    // The coordinator counts an Exception output as one failed domain.
                    returnValue = ex;
                }
            }

            return returnValue;

        }
        #endregion

        #region "Users + Groups" Collection Methods
        /// <summary>
        /// Searches users and groups with one combined query and returns a plain list of base
        /// objects; the error count from below is discarded. Example: term "ad" gives
        /// (&amp;(|(&amp;(objectCategory=person)(objectClass=user))(objectClass=group))(|(sAMAccountName=ad*)(name=ad*)(displayName=ad*))).
        /// A term with '@' matches mail only, so user principal names are not searched here.
        /// </summary>
        public static List<ADDomainObjectBase> SearchForUsersAndGroups(ADSearchConfiguration searchConfiguration, string searchTerm, string domainName, bool includeDynamicDistributionLists, ADFilteringConfiguration filterConfiguration, int limit, bool corePropertiesOnly)
        {
            if (searchTerm != null)
            {
                searchTerm = searchTerm.Trim();
            }

            // Build the filters
            string userFilter = "(&(objectCategory=person)(objectClass=user))";
            string groupFilter = "(objectClass=group)";

            if (includeDynamicDistributionLists)
            {
                // Appending puts the dynamic-list class test next to the group test, so the OR
                // built below has three alternatives: the user test, objectClass=group and
                // objectClass=msExchDynamicDistributionList.
                groupFilter += "(objectClass=msExchDynamicDistributionList)";
            }

            // Example without dynamic lists:
            // (|(&(objectCategory=person)(objectClass=user))(objectClass=group)), so either kind
            // of object matches.
            string filter = "(|" + userFilter + groupFilter + ")";

            if (!searchTerm.IsNullOrWhiteSpace())
            {
                // Escaping before the wildcard is appended means only the trailing '*' is a
                // wildcard.
                string ldapSafeSearchTerm = EscapeLdapFilterTerm(searchTerm);

                if (searchTerm.Contains("@"))
                {
                    // This is an email address
                    filter = "(&" + filter + "(|(mail=" + ldapSafeSearchTerm + ")))";
                }
                else
                {
                    // Add a wildcard at the end of the search term
                    ldapSafeSearchTerm = ldapSafeSearchTerm + "*";

                    filter = "(&" + filter + "(|(sAMAccountName=" + ldapSafeSearchTerm
                        + ")(name=" + ldapSafeSearchTerm
                        + ")(displayName=" + ldapSafeSearchTerm + ")))";
                }
            }

            var progress = new ProgressTracker("Querying Active Directory for users and groups");

            // Declared only to satisfy the out parameter; this public method does not expose the
            // error count.
            int errorCount;

            return GetUsersAndGroupsFromFilter(searchConfiguration: searchConfiguration,
                                               filter: filter,
                                               domainName: domainName,
                                               filterConfiguration: filterConfiguration,
                                               limit: limit,
                                               corePropertiesOnly: corePropertiesOnly,
                                               progress: progress,
                                               errorCount: out errorCount);

        }

        /// <summary>
        /// Combined user-and-group dispatch that reports errors through errorCount instead of a
        /// collection property. In QueryAllKnownDomains mode errorCount is -2 when the run
        /// completed and -1 when it was cancelled, and Exception outputs are skipped rather than
        /// counted. In single-root mode it is the implementation's per-result failure count, or -1
        /// if that load was cancelled.
        /// </summary>
        internal static List<ADDomainObjectBase> GetUsersAndGroupsFromFilter(ADSearchConfiguration searchConfiguration,
                                                                             string filter,
                                                                             string domainName,
                                                                             ADFilteringConfiguration filterConfiguration,
                                                                             int limit,
                                                                             bool corePropertiesOnly,
                                                                             ProgressTracker progress,
                                                                             out int errorCount)
        {
            // Apply default configuration
            var actualConfig = searchConfiguration ?? ADSearchConfiguration.LDAP;

            // Does the configuration have QueryAllKnownDomains?
            if (actualConfig.Mode == ADSearchConfiguration.QueryMode.QueryAllKnownDomains)
            {

                using (var auditor = new AuditedBlock(new ActiveDirectoryOperation("ActiveDirectoryUtilities.GetUsersAndGroupsFromFilter", false, needsPassOverride: true)))
                {
                    // Get the groupnames from all known domains
                    var returnValue = new List<ADDomainObjectBase>();

                    // The cached, unfiltered known-domain list is used; it is loaded here only if
                    // not yet loaded.
                    var knownDomains = GetKnownDomains(ordered: false,
                                                       filterByUniqueConfigurationContext: false,
                                                       handleDomainErrorsLocally: false,
                                                       forceReload: false).VerifyHasKnownDomain();

                    var threads = new ThreadManager(auditor);
                    foreach (var domain in knownDomains)
                    {
                        var inputItem = new SearchKnownDomain(domainName: domain,
                                                              filter: filter,
                                                              filterConfiguration: filterConfiguration,
                                                              limit: limit,
                                                              corePropertiesOnly: corePropertiesOnly,
                                                              progress: progress);
                        // Every item shares the filter and the per-domain limit, so the merged
                        // list can exceed the limit when several domains match.
                        threads.AddToInputQueue(inputItem);
                    }

                    // Note: no need to cancel the threads in user/group/objects methods as they do it themselves
                    ThreadManager.DoWorkHandler processHandler = GetUsersAndGroupsFromFilterHandler;
                    // One thread per domain; each runs GetUsersAndGroupsFromFilterHandler on its
                    // item.
                    threads.Start(processHandler: processHandler,
                                  simultaneousThreads: knownDomains.Count,
                                  processName: "load users and groups from the known domains");

                    threads.WaitToComplete();

                    // There are many things that can go wrong with threading, so ignore results entirely if cancelled
                    if (!threads.Cancelled)
                    {
                        // Assemble the list of all objects across all domains
                        foreach (var output in threads.GetOutputList())
                        {
                            // List outputs are merged. Null outputs (a cancelled domain) and
                            // Exception outputs (a failed domain) are both dropped here.
                            var col = output as List<ADDomainObjectBase>;
                            if (col != null)
                            {
                                returnValue.AddRange(col);
                            }
                        }

                        // This branch assigns -2 whatever the outputs held; it is neither a count
                        // nor the -1 cancel marker.
                        errorCount = -2;
                    }
                    else
                    {
                        // A cancelled run returns an empty list with errorCount -1.
                        errorCount = -1;
                    }

                    // The all-domains branch always returns a list, never null.
                    return returnValue;

                }

            }
            else
            {

                return GetUsersAndGroupsFromFilterImplementation(searchConfiguration: actualConfig,
                                                                 filter: filter,
                                                                 domainName: domainName,
                                                                 filterConfiguration: filterConfiguration,
                                                                 limit: limit,
                                                                 corePropertiesOnly: corePropertiesOnly,
                                                                 progress: progress,
                                                                 errorCount: out errorCount);

            }
        }

        /// <summary>
        /// Worker for the combined search. It returns the implementation's list, which is null if
        /// that domain's load was cancelled, or the caught exception. Unlike the user and group
        /// workers it does not call manager.Cancel itself.
        /// </summary>
        private static object GetUsersAndGroupsFromFilterHandler(ThreadManager manager, object input)
        {
            object returnValue = null;

            using (var auditor = new AuditedBlock(new ActiveDirectoryOperation("ActiveDirectoryUtilities.GetUsersAndGroupsFromFilterHandler", false)))
            {
                try
                {
                    var actualInput = input as SearchKnownDomain;
                    if (actualInput != null)
                    {
                        // The per-domain error count is dropped; only the list or the exception
                        // reaches the coordinator.
                        int errorCount;
                        returnValue = GetUsersAndGroupsFromFilterImplementation(searchConfiguration: ADSearchConfiguration.LDAP,
                                                                                filter: actualInput.Filter,
                                                                                domainName: actualInput.DomainName,
                                                                                filterConfiguration: actualInput.FilterConfiguration,
                                                                                limit: actualInput.Limit,
                                                                                corePropertiesOnly: actualInput.CorePropertiesOnly,
                                                                                progress: actualInput.Progress,
                                                                                errorCount: out errorCount);
                    }
                }
                catch (Exception ex)
                {
                    ApplicationLog.WriteFrameworkException(ex, auditor.Operation);
                    returnValue = ex;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Single-root combined search that builds each object with
        /// ADDomainObjectBase.GetObjectFromSearchResult, which picks the concrete type per result.
        /// A result that throws is logged and counted in errorCount while the loop continues; a
        /// null object is skipped without being counted. Returns null with errorCount -1 if
        /// cancelled, and null with errorCount 0 if the searcher returned no collection.
        /// </summary>
        private static List<ADDomainObjectBase> GetUsersAndGroupsFromFilterImplementation(ADSearchConfiguration searchConfiguration,
                                                                                          string filter,
                                                                                          string domainName,
                                                                                          ADFilteringConfiguration filterConfiguration,
                                                                                          int limit,
                                                                                          bool corePropertiesOnly,
                                                                                          ProgressTracker progress,
                                                                                          out int errorCount)
        {
            List<ADDomainObjectBase> returnValue = null;
            // The out parameter starts at zero so every return path has a value. It only grows,
            // until a cancel sets it to -1.
            errorCount = 0;

            using (var auditor = new AuditedBlock(new ActiveDirectoryOperation("ActiveDirectoryUtilities.GetUsersAndGroupsFromFilterImplementation")))
            {
                using (var entry = BuildEntry(path: searchConfiguration.GetRootPath(domainName: domainName, auditedBlock: auditor)))
                {

                    // Query Active Directory
                    auditor.WriteLine("Querying Active Directory for all users and groups using filter '{0}'...", filter);

                    // The union of user and group attributes is needed because one result set can
                    // contain either kind of object.
                    var propertiesToLoad = GetCombinedPropertiesToLoad(corePropertiesOnly: corePropertiesOnly);
                    var pullParentAndGroupMembershipInformation = !corePropertiesOnly;
                    using (var searcher = new DirectorySearcher(searchRoot: entry, filter: filter, propertiesToLoad: propertiesToLoad, scope: SearchScope.Subtree))
                    {

                        using (var results = searcher.FindAllWithRetry(limit: limit, config: searchConfiguration))
                        {

                            if (results != null)
                            {

                                // Created only once a result collection exists, so null still
                                // means "no collection" to the audit code below.
                                returnValue = new List<ADDomainObjectBase>();

                                var resultCounter = 0;
                                foreach (SearchResult result in results)
                                {

                                    try
                                    {

                                        // Each object is built with recordEntryExit false and with
                                        // the shared progress tracker; filterConfiguration may
                                        // drop it, giving null.
                                        var domainObject = ADDomainObjectBase.GetObjectFromSearchResult(result: result,
                                                                                                        filterConfiguration: filterConfiguration,
                                                                                                        fullyPopulated: pullParentAndGroupMembershipInformation,
                                                                                                        loadedProperties: propertiesToLoad,
                                                                                                        progress: progress,
                                                                                                        recordEntryExit: false);
                                        if (domainObject != null)
                                        {
                                            returnValue.Add(domainObject);
                                        }

                                    }
                                    catch (Exception ex)
                                    {
                                        ApplicationLog.WriteFrameworkException(ex, auditor.Operation);
                                        errorCount++;
                                    }
                                    finally
                                    {
                                        // Counting in finally includes failed results, so the
                                        // cancel check below runs every 100 results read, not
                                        // every 100 objects added.
                                        resultCounter++;
                                    }

                                    // The && short-circuits, so the CancelQuery event is raised
                                    // only on results 100, 200, 300 and so on. A search returning
                                    // 99 results never asks.
                                    if (resultCounter % 100 == 0 && ShouldCancelQuery(ActiveDirectoryCancellableQuery.PopulatingObjectCollection, progress))
                                    {
                                        auditor?.WriteLine("WARNING: Loading the user/groups has been cancelled; the collection will be cleared and the error count set to -1");
                                        // Clearing before dropping the reference empties the list
                                        // for anyone still holding it. The method then returns
                                        // null and logs "Failed to find any objects".
                                        returnValue.Clear();
                                        returnValue = null;
                                        errorCount = -1;
                                        break; // From the loop
                                    }

                                }

                            }

                        }

                    }

                }

                // Same four message cases as the collection versions, but without thousands
                // grouping.
                if (returnValue != null)
                {

                    if (limit == 0 && errorCount == 0)
                    {
                        auditor.SetMethodResult("Found {0} object(s)", returnValue.Count);
                    }
                    else if (limit > 0 && errorCount == 0)
                    {
                        auditor.SetMethodResult("Found {0} object(s) (limit = {1})", returnValue.Count, limit);
                    }
                    else if (limit == 0 && errorCount > 0)
                    {
                        auditor.SetMethodResult("Found {0} object(s) and {1} error(s) encountered", returnValue.Count, errorCount);
                    }
                    else
                    {
                        auditor.SetMethodResult("Found {0} object(s) and {1} error(s) encountered (limit = {2})", returnValue.Count, errorCount, limit);
                    }

                }
                else
                {
                    auditor.SetMethodResult("Failed to find any objects");
                }

            }

            return returnValue;
        }
        #endregion

        #region "Individual Object" Methods
        /// <summary>
        /// Finds an object by its exact legacyExchangeDN. The value is escaped, including '*', so
        /// it matches literally, and the base object type lets any concrete kind come back.
        /// </summary>
        public static ADDomainObjectBase GetObjectFromLegacyDN(string legacyDN, ADSearchConfiguration config, string domainName = null)
        {
            // An empty or whitespace-only value is rejected with ArgumentNullException, not only a
            // null one.
            if (legacyDN.IsNullOrWhiteSpace())
            {
                throw new ArgumentNullException(nameof(legacyDN));
            }

            using (new AuditedBlock(new ActiveDirectoryOperation("ActiveDirectoryUtilities.GetObjectFromLegacyDN")))
            {
                string filter = "(legacyExchangeDN=" + EscapeLdapFilterTerm(legacyDN) + ")";

                return GetObjectFromFilter<ADDomainObjectBase>(filter: filter, config: config, domainName: domainName);
            }
        }

        /// <summary>
        /// Finds one object for a filter and returns it only if it is a TObjectType; asking for
        /// ADUser with a filter that matches a group gives null. QueryAllKnownDomains tries each
        /// known domain in turn until one matches. GlobalCatalog mode reads only distinguished
        /// names and then loads the chosen object by DN. Other modes run a single FindOne with the
        /// full attribute set.
        /// </summary>
        internal static TObjectType GetObjectFromFilter<TObjectType>(string filter, ADSearchConfiguration config, string domainName) where TObjectType : ADDomainObjectBase
        {
            if (filter.IsNullOrWhiteSpace())
            {
                throw new ArgumentNullException(nameof(filter));
            }

            ADDomainObjectBase returnValue = null;

            var operation = new ActiveDirectoryOperation("ActiveDirectoryUtilities.GetObjectFromFilter");
            using (var auditor = new AuditedBlock(operation))
            {
                // A null configuration searches with LDAP.
                var actualConfig = config ?? ADSearchConfiguration.LDAP;

                // Does the configuration have QueryAllKnownDomains?
                if (actualConfig.Mode == ADSearchConfiguration.QueryMode.QueryAllKnownDomains)
                {
                    auditor.WriteLine("Querying all known domains...");
                    // Defaults apply: an unordered, unfiltered list of known domains, loaded once
                    // and reused.
                    var knownDomains = GetKnownDomains();
                    if (knownDomains != null)
                    {
                        foreach (var domain in knownDomains)
                        {
                            try
                            {
                                // Recursing with a null configuration makes the inner call use
                                // LDAP for that one domain. The inner call already casts, so a
                                // non-null result has the requested type and ends the loop.
                                // Exceptions from one domain are logged and the next domain is
                                // tried.
                                returnValue = GetObjectFromFilter<TObjectType>(filter: filter, config: null, domainName: domain);
                                if (returnValue != null)
                                {
                                    break;
                                }
                            }
                            catch (Exception ex)
                            {
                                ApplicationLog.WriteFrameworkException(ex, operation);
                            }
                        }
                    }
                }
                else
                {

                    // If mode is Global Catalog, search the global catalog
                    if (actualConfig.Mode == ADSearchConfiguration.QueryMode.GlobalCatalog)
                    {
                        auditor.WriteLine("Querying Global Catalog for the object matching filter '{0}'...", filter);

                        // Passing domainName lets the configuration choose the Global Catalog root
                        // for that domain, or its default when the name is blank.
                        using (var entry = BuildEntry(path: actualConfig.GetRootPath(domainName: domainName, auditedBlock: auditor)))
                        {
                            // Only the DN is fetched from the Global Catalog, which holds a
                            // partial attribute set; the full object is loaded afterwards through
                            // its DN.
                            string[] gcPropertiesToLoad = new[] { "distinguishedName" };
                            // Get DirectorySearcher to do the search
                            using (var searcher = new DirectorySearcher(searchRoot: entry, filter: filter, propertiesToLoad: gcPropertiesToLoad, scope: SearchScope.Subtree))
                            {
                                // Find all objects

                                string distinguishedName = null;
                                // No limit is given, so every match comes back. That is needed to
                                // pick a best match when the filter hits objects in several
                                // domains.
                                using (var results = searcher.FindAllWithRetry(0, config))
                                {
                                    if (!results.IsNullOrEmpty())
                                    {

                                        // With several matches, the first DN lying in the
                                        // requested domain wins, or in the current user's domain
                                        // when no domain was given. Example: for matches under
                                        // DC=child,DC=corp,DC=test and DC=corp,DC=test with domain
                                        // "corp.test", the second wins, because the first converts
                                        // to "child.corp.test".
                                        if (results.Count != 1)
                                        {
                                            if (domainName.IsNullOrWhiteSpace())
                                            {
                                                domainName = CurrentUserDomainName;
                                            }
                                            else
                                            {
                                                // We're going to need to compare with Active Directory's version of the
                                                // domain name
                                                domainName = GetResolvedDomainName(name: domainName, recordEntryExit: false);
                                            }

                                            // Every candidate DN is logged so the chosen match can
                                            // be checked against the others.
                                            auditor.WriteLine("WARNING: There are {0} objects that match the filter; looking for best match...", results.Count);

                                            foreach (var searchResultObject in results)
                                            {
                                                var searchResult = (SearchResult)searchResultObject;
                                                var dn = searchResult.GetPropertyValue<string>(gcPropertiesToLoad[0]);
                                                auditor.WriteLine("  => {0}", dn);
                                                // Only the first DN in the wanted domain is kept;
                                                // later matches are still logged.
                                                if (distinguishedName == null)
                                                {
                                                    if (GetDomainNameFromDistinguishedName(dn).Equals(domainName, StringComparison.OrdinalIgnoreCase))
                                                    {
                                                        distinguishedName = dn;
                                                    }
                                                }
                                            }

                                            // When no DN is in the wanted domain, the fallback
                                            // below takes the first result in the order returned.
                                            if (distinguishedName == null)
                                            {
                                                auditor.WriteLine("WARNING: No suitable match found; using first returned match");
                                            }
                                        }

                                        if (distinguishedName == null)
                                        {
                                            // Also reached for a single match, where no domain
                                            // comparison is made.
                                            distinguishedName = results[0].GetPropertyValue<string>(gcPropertiesToLoad[0]);
                                        }

                                    }
                                }

                                if (!distinguishedName.IsNullOrWhiteSpace())
                                {
                                    // Loading through GetObjectFromDistinguishedName consults the
                                    // user and group caches before querying, and returns null for
                                    // an object that is neither.
                                    returnValue = GetObjectFromDistinguishedName(distinguishedName: distinguishedName,
                                                                                 corePropertiesOnly: false,
                                                                                 recordEntryExit: false);
                                }
                                else
                                {
                                    // Covers both no matches and a first match without a DN value.
                                    auditor.WriteLine("No object was found matching the filter");
                                }

                            }

                        }

                    }
                    else
                    {
                        // Default path: the configuration's root for domainName, searched through
                        // the whole subtree.
                        using (var entry = BuildEntry(path: actualConfig.GetRootPath(domainName: domainName, auditedBlock: auditor)))
                        {

                            // Query Active Directory
                            auditor.WriteLine("Querying Active Directory for the object matching filter '{0}'...", filter);

                            // I want full details of the object's properties
                            var propertiesToLoad = GetCombinedPropertiesToLoad(corePropertiesOnly: false);

                            using (var searcher = new DirectorySearcher(searchRoot: entry, filter: filter, propertiesToLoad: propertiesToLoad, scope: SearchScope.Subtree))
                            {

                                // Only the first match is used, and no domain preference is
                                // applied as in Global Catalog mode.
                                var result = searcher.FindOneWithRetry(config: config);
                                if (result != null)
                                {
                                    // Filtering is skipped and the object is fully populated,
                                    // including parent and group membership.
                                    returnValue = ADDomainObjectBase.GetObjectFromSearchResult(result: result,
                                                                                               filterConfiguration: null, // No need to filter when looking for one, single object
                                                                                               fullyPopulated: true,
                                                                                               loadedProperties: propertiesToLoad,
                                                                                               progress: null,
                                                                                               recordEntryExit: false);
                                }

                            }

                        }
                    }

                }

            }

            // The final cast turns an object of another type into null instead of throwing.
            var castValue = returnValue as TObjectType;
            if (castValue != null)
            {
                return castValue;
            }

            return null;

        }

        /// <summary>
        /// Merges the user and group attribute lists without duplicates, user attributes first, so
        /// a single search can populate either type.
        /// </summary>
        private static string[] GetCombinedPropertiesToLoad(bool corePropertiesOnly)
        {
            var userProperties = ADUser.GetPropertiesToLoad(corePropertiesOnly: corePropertiesOnly);
            var groupProperties = ADGroup.GetPropertiesToLoad(corePropertiesOnly: corePropertiesOnly);
            return userProperties.Union(groupProperties).Distinct().ToArray();
        }
        #endregion

        #region "Organizational Units" Methods
        /// <summary>
        /// Finds organizational units whose name starts with the term. Example: "Sales" gives
        /// (&amp;(objectCategory=organizationalUnit)(name=Sales*)). The error count is computed but
        /// not returned.
        /// </summary>
        public static List<OrganizationalUnit> SearchForOrganizationalUnits(ADSearchConfiguration searchConfiguration, string searchTerm, string domainName, int limit)
        {
            if (searchTerm != null)
            {
                searchTerm = searchTerm.Trim();
            }

            // With no term, every OU under the root matches.
            string filter = "(objectCategory=organizationalUnit)";

            if (!searchTerm.IsNullOrWhiteSpace())
            {
                var ldapSafeSearchTerm = EscapeLdapFilterTerm(searchTerm); // Wildcard for entire display name
                // The wildcard is appended after escaping, so a '*' typed by the caller stays
                // literal.
                ldapSafeSearchTerm = ldapSafeSearchTerm + "*";

                filter = "(&" + filter + "(name=" + ldapSafeSearchTerm + "))";
            }

            var progress = new ProgressTracker("Querying Active Directory for organizational units");

            int errorCount;

            return GetOrganizationalUnitsFromFilter(searchConfiguration: searchConfiguration,
                                                    filter: filter,
                                                    domainName: domainName,
                                                    limit: limit,
                                                    progress: progress,
                                                    errorCount: out errorCount);

        }

        /// <summary>
        /// OU dispatch that reports errors through errorCount. In QueryAllKnownDomains mode it is
        /// the number of domains whose handler returned an exception, or -1 if the ThreadManager
        /// was cancelled; otherwise it comes from the single-root implementation. OU work items
        /// carry no filtering configuration and always ask for full properties.
        /// </summary>
        internal static List<OrganizationalUnit> GetOrganizationalUnitsFromFilter(ADSearchConfiguration searchConfiguration,
                                                                                  string filter,
                                                                                  string domainName,
                                                                                  int limit,
                                                                                  ProgressTracker progress,
                                                                                  out int errorCount)
        {
            // Apply default configuration
            var actualConfig = searchConfiguration ?? ADSearchConfiguration.LDAP;

            // Does the configuration have QueryAllKnownDomains?
            if (actualConfig.Mode == ADSearchConfiguration.QueryMode.QueryAllKnownDomains)
            {

                using (var auditor = new AuditedBlock(new ActiveDirectoryOperation("ActiveDirectoryUtilities.GetOrganizationalUnitsFromFilter", false, needsPassOverride: true)))
                {
                    // Get the ous from all known domains
                    var returnValue = new List<OrganizationalUnit>();

                    var knownDomains = GetKnownDomains(ordered: false,
                                                       filterByUniqueConfigurationContext: false,
                                                       handleDomainErrorsLocally: false,
                                                       forceReload: false).VerifyHasKnownDomain();

                    var threads = new ThreadManager(auditor);
                    foreach (var domain in knownDomains)
                    {
                        // The filtering configuration and the core-only flag are fixed, since the
                        // OU implementation uses neither.
                        var inputItem = new SearchKnownDomain(domainName: domain,
                                                              filter: filter,
                                                              filterConfiguration: null,
                                                              limit: limit,
                                                              corePropertiesOnly: false,
                                                              progress: progress);
                        threads.AddToInputQueue(inputItem);
                    }

                    // Note: no need to cancel the threads in user/group/objects methods as they do it themselves
                    ThreadManager.DoWorkHandler processHandler = GetOrganizationalUnitsFromFilterHandler;
                    // One thread per domain, each running GetOrganizationalUnitsFromFilterHandler.
                    threads.Start(processHandler: processHandler,
                                  simultaneousThreads: knownDomains.Count,
                                  processName: "load organisational units from the known domains");

                    threads.WaitToComplete();

                    // There are many things that can go wrong with threading, so ignore results entirely if cancelled
                    if (!threads.Cancelled)
                    {
                        // Assemble the list of all objects across all domains
                        var outputList = threads.GetOutputList();
                        // errorCount is an out parameter, so both branches must assign it before
                        // returning.
                        errorCount = 0;
                        foreach (var output in outputList)
                        {
                            // A null output (that domain's load was cancelled) is skipped without
                            // counting.
                            var col = output as List<OrganizationalUnit>;
                            if (col != null)
                            {
                                returnValue.AddRange(col);
                            }
                            else if (output is Exception)
                            {
                                errorCount++;
                            }
                        }
                    }
                    else
                    {
                        errorCount = -1;
                    }

                    // Always a list in this branch, empty after a cancel.
                    return returnValue;

                }

            }
            else
            {

                return GetOrganizationalUnitsFromFilterImplementation(searchConfiguration: actualConfig,
                                                                      filter: filter,
                                                                      domainName: domainName,
                                                                      limit: limit,
                                                                      progress: progress,
                                                                      errorCount: out errorCount);

            }
        }

        /// <summary>
        /// OU worker. It returns the list, null when that domain's load was cancelled, or the
        /// caught exception; it does not call manager.Cancel.
        /// </summary>
        private static object GetOrganizationalUnitsFromFilterHandler(ThreadManager manager, object input)
        {
            object returnValue = null;

            using (var auditor = new AuditedBlock(new ActiveDirectoryOperation("ActiveDirectoryUtilities.GetOrganizationalUnitsFromFilterHandler", false)))
            {
                try
                {
                    var actualInput = input as SearchKnownDomain;
                    if (actualInput != null)
                    {
                        int errorCount;
                        returnValue = GetOrganizationalUnitsFromFilterImplementation(searchConfiguration: ADSearchConfiguration.LDAP,
                                                                                     filter: actualInput.Filter,
                                                                                     domainName: actualInput.DomainName,
                                                                                     limit: actualInput.Limit,
                                                                                     progress: actualInput.Progress,
                                                                                     errorCount: out errorCount);
                    }
                }
                catch (Exception ex)
                {
                    ApplicationLog.WriteFrameworkException(ex, auditor.Operation);
                    returnValue = ex;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Single-root OU search that builds an OrganizationalUnit per result. A result whose
        /// constructor throws is logged, counted and skipped. Returns null with errorCount -1 when
        /// cancelled, and null with errorCount 0 when the searcher returned no collection.
        /// </summary>
        private static List<OrganizationalUnit> GetOrganizationalUnitsFromFilterImplementation(ADSearchConfiguration searchConfiguration,
                                                                                               string filter,
                                                                                               string domainName,
                                                                                               int limit,
                                                                                               ProgressTracker progress,
                                                                                               out int errorCount)
        {
            List<OrganizationalUnit> returnValue = null;
            errorCount = 0;

            using (var auditor = new AuditedBlock(new ActiveDirectoryOperation("ActiveDirectoryUtilities.GetOrganizationalUnitsFromFilterImplementation")))
            {
                using (var entry = BuildEntry(path: searchConfiguration.GetRootPath(domainName: domainName, auditedBlock: auditor)))
                {

                    // Query Active Directory
                    auditor.WriteLine("Querying Active Directory for all organisational units using filter '{0}'...", filter);

                    // OrganizationalUnit supplies its own attribute list; there is no core-only
                    // variant here.
                    var propertiesToLoad = OrganizationalUnit.GetPropertiesToLoad();
                    using (var searcher = new DirectorySearcher(searchRoot: entry, filter: filter, propertiesToLoad: propertiesToLoad, scope: SearchScope.Subtree))
                    {

                        using (var results = searcher.FindAllWithRetry(limit: limit, config: searchConfiguration))
                        {

                            if (results != null)
                            {
                                returnValue = new List<OrganizationalUnit>();

                                foreach (SearchResult result in results)
                                {
                                    try
                                    {
                                        // Each result is turned into an OrganizationalUnit
                                        // straight from the search result.
                                        var addressList = new OrganizationalUnit(result);
                                        returnValue.Add(addressList);
                                    }
                                    catch (Exception ex)
                                    {
                                        ApplicationLog.WriteFrameworkException(ex, auditor.Operation);
                                        errorCount++;
                                    }

                                    // The check is keyed to the number of units added, not results
                                    // read, so it runs whenever the list size is a multiple of
                                    // 100, including while it is still empty. For example, after a
                                    // failed first result it runs again after every result until
                                    // one is added.
                                    if (returnValue.Count % 100 == 0 && ShouldCancelQuery(ActiveDirectoryCancellableQuery.PopulatingObjectCollection, progress))
                                    {
                                        auditor?.WriteLine("WARNING: Loading the organizational units has been cancelled; the collection will be cleared and the error count set to -1");
                                        returnValue.Clear();
                                        returnValue = null;
                                        errorCount = -1;
                                        break; // From the loop
                                    }

                                }

                            }

                        }

                    }

                }

                if (returnValue != null)
                {

                    // Same four message cases as the other implementations, chosen by limit > 0
                    // and errors > 0.
                    if (limit == 0 && errorCount == 0)
                    {
                        auditor.SetMethodResult("Found {0} organiization unit(s)", returnValue.Count);
                    }
                    else if (limit > 0 && errorCount == 0)
                    {
                        auditor.SetMethodResult("Found {0} organiization unit(s) (limit = {1})", returnValue.Count, limit);
                    }
                    else if (limit == 0 && errorCount > 0)
                    {
                        auditor.SetMethodResult("Found {0} organiization unit(s) and {1} error(s) encountered", returnValue.Count, errorCount);
                    }
                    else
                    {
                        auditor.SetMethodResult("Found {0} organiization unit(s) and {1} error(s) encountered (limit = {2})", returnValue.Count, errorCount, limit);
                    }

                }
                else
                {
                    auditor.SetMethodResult("Failed to find any organiization units");
                }

            }

            return returnValue;
        }
        #endregion

        #region "Address Lists" Methods
        /// <summary>
        /// All address lists for a domain: no term and no limit.
        /// </summary>
        public static AddressListCollection SearchForAddressLists(ADSearchConfiguration config, string domainName)
        {
            return SearchForAddressLists(config: config, searchTerm: null, domainName: domainName, limit: 0);
        }

        /// <summary>
        /// Searches address book containers by name or display-name prefix, leaving out system
        /// address lists. Example: term "All" gives
        /// (&amp;(&amp;(objectClass=addressBookContainer)(!(msExchSystemAddressList=TRUE)))(|(name=All*)(displayName=All*))).
        /// </summary>
        public static AddressListCollection SearchForAddressLists(ADSearchConfiguration config, string searchTerm, string domainName, int limit)
        {

            // Build the filter
            var filter = "(&(objectClass=addressBookContainer)(!(msExchSystemAddressList=TRUE)))";

            if (!searchTerm.IsNullOrWhiteSpace())
            {
                searchTerm = searchTerm.Trim();
                // Escaped first and the wildcard appended after, so only the trailing '*' is a
                // wildcard.
                var ldapSafeSearchTerm = EscapeLdapFilterTerm(searchTerm) + "*"; // Wildcard for entire display name

                filter = "(&" + filter + "(|(name=" + ldapSafeSearchTerm + ")(displayName=" + ldapSafeSearchTerm + ")))";
            }

            var progress = new ProgressTracker("Querying Active Directory for address lists");

            return GetAddressListsFromFilter(config: config,
                                             filter: filter,
                                             domainName: domainName,
                                             limit: limit,
                                             progress: progress);

        }

        /// <summary>
        /// Address-list dispatch with the same fan-out and merge as the user and group versions.
        /// Exception outputs add to PopulateErrorCount, and a cancelled run sets it to -1.
        /// </summary>
        internal static AddressListCollection GetAddressListsFromFilter(ADSearchConfiguration config,
                                                                        string filter,
                                                                        string domainName,
                                                                        int limit,
                                                                        ProgressTracker progress)
        {

            // Apply default configuration
            var actualConfig = config ?? ADSearchConfiguration.LDAP;

            // Does the configuration have QueryAllKnownDomains?
            if (actualConfig.Mode == ADSearchConfiguration.QueryMode.QueryAllKnownDomains)
            {

                using (var auditor = new AuditedBlock(new ActiveDirectoryOperation("ActiveDirectoryUtilities.GetAddressListsFromFilter", false, needsPassOverride: true)))
                {
                    // Get the ALs from all known domains
                    var returnValue = new AddressListCollection();

                    var knownDomains = GetKnownDomains(ordered: false,
                                                       filterByUniqueConfigurationContext: false,
                                                       handleDomainErrorsLocally: false,
                                                       forceReload: false).VerifyHasKnownDomain();

                    var threads = new ThreadManager(auditor);
                    foreach (var domain in knownDomains)
                    {
                        // Address-list items carry no filtering configuration; the core-only flag
                        // is unused for them.
                        var inputItem = new SearchKnownDomain(domainName: domain,
                                                              filter: filter,
                                                              filterConfiguration: null,
                                                              limit: limit,
                                                              corePropertiesOnly: false,
                                                              progress: progress);
                        threads.AddToInputQueue(inputItem);
                    }

                    // Note: no need to cancel the threads in user/group/objects methods as they do it themselves
                    ThreadManager.DoWorkHandler processHandler = GetAddressListsFromFilterHandler;
                    // One thread per domain, each running GetAddressListsFromFilterHandler.
                    threads.Start(processHandler: processHandler,
                                  simultaneousThreads: knownDomains.Count,
                                  processName: "load address lists from the known domains");

                    threads.WaitToComplete();

                    // There are many things that can go wrong with threading, so ignore results entirely if cancelled
                    if (!threads.Cancelled)
                    {
                        // Assemble the list of all objects across all domains
                        foreach (var output in threads.GetOutputList())
                        {
                            var col = output as AddressListCollection;
                            if (col != null)
                            {
                                returnValue.AddRange(col);
                            }
                            else if (output is Exception)
                            {
                                // One failed domain adds one error; the other domains' lists are
                                // still merged.
                                var newErrorCount = returnValue.PopulateErrorCount + 1;
                                returnValue.SetPopulateErrorCount(newErrorCount);
                            }
                        }
                    }
                    else
                    {
                        // A cancelled run returns an empty collection with count -1.
                        var newErrorCount = -1;
                        returnValue.SetPopulateErrorCount(newErrorCount);
                    }

                    return returnValue;

                }

            }
            else
            {
                return GetAddressListsFromFilterImplementation(config: actualConfig,
                                                               filter: filter,
                                                               domainName: domainName,
                                                               limit: limit,
                                                               progress: progress);
            }

        }

        /// <summary>
        /// Single-root address-list search. Results are wrapped in an AddressListCollection, which
        /// records cancellation and per-item errors.
        /// </summary>
        private static AddressListCollection GetAddressListsFromFilterImplementation(ADSearchConfiguration config, string filter, string domainName, int limit, ProgressTracker progress)
        {
            AddressListCollection returnValue = null;

            using (var auditor = new AuditedBlock(new ActiveDirectoryOperation("ActiveDirectoryUtilities.GetAddressListsFromFilterImplementation")))
            {
                // Address lists live in the configuration naming context, so the root path is
                // converted to it instead of the domain partition.
                using (var entry = BuildEntry(path: config.GetRootPath(domainName: domainName, convertMode: ADSearchConfiguration.ConvertDomainNameMode.ConvertToConfigurationNamingContext, auditedBlock: auditor)))
                {

                    // Query Active Directory
                    auditor.WriteLine("Querying Active Directory for all address lists using filter '{0}'", filter);

                    // AddressList supplies its own attribute list; this search has no core-only
                    // choice.
                    var propertiesToLoad = AddressList.GetPropertiesToLoad();

                    using (var searcher = new DirectorySearcher(searchRoot: entry, filter: filter, propertiesToLoad: propertiesToLoad, scope: SearchScope.Subtree))
                    {

                        using (var results = searcher.FindAllWithRetry(limit: limit, config: config))
                        {

                            // Don't need to look for a count on zero - if no results, the object will be null
                            if (results != null)
                            {

                                returnValue = new AddressListCollection(results: results,
                                                                        progress: progress,
                                                                        auditedBlock: auditor);

                            }

                        }

                    }

                }

                if (returnValue != null)
                {

                    if (returnValue.CancelledDuringPopulate)
                    {
                        auditor.SetMethodResult("Cancelled");
                    }
                    else
                    {

                        // Same four message cases as the user and group implementations.
                        if (limit == 0 && returnValue.PopulateErrorCount == 0)
                        {
                            auditor.SetMethodResult("Found {0:#,##0} address list(s)", returnValue.Count);
                        }
                        else if (limit > 0 && returnValue.PopulateErrorCount == 0)
                        {
                            auditor.SetMethodResult("Found {0:#,##0} address list(s) (limit = {1:#,##0})", returnValue.Count, limit);
                        }
                        else if (limit == 0 && returnValue.PopulateErrorCount > 0)
                        {
                            auditor.SetMethodResult("Found {0:#,##0} address list(s) and {1:#,##0} error(s) encountered", returnValue.Count, returnValue.PopulateErrorCount);
                        }
                        else
                        {
                            auditor.SetMethodResult("Found {0:#,##0} address list(s) and {1:#,##0} error(s) encountered (limit = {2:#,##0})", returnValue.Count, returnValue.PopulateErrorCount, limit);
                        }

                    }

                }
                else
                {
                    auditor.SetMethodResult("Failed to find any address lists");
                }

            }

            return returnValue;
        }

        /// <summary>
        /// Address-list worker with the same contract as the user worker, including manager.Cancel
        /// when that domain's load was cancelled.
        /// </summary>
        private static object GetAddressListsFromFilterHandler(ThreadManager manager, object input)
        {
            object returnValue = null;

            using (var auditor = new AuditedBlock(new ActiveDirectoryOperation("ActiveDirectoryUtilities.GetAddressListsFromFilterHandler", false)))
            {
                try
                {
                    var actualInput = input as SearchKnownDomain;
                    if (actualInput != null)
                    {
                        var addressLists = GetAddressListsFromFilterImplementation(config: ADSearchConfiguration.LDAP,
                                                                                   filter: actualInput.Filter,
                                                                                   domainName: actualInput.DomainName,
                                                                                   limit: actualInput.Limit,
                                                                                   progress: actualInput.Progress);
                        if (!addressLists.CancelledDuringPopulate)
                        {
                            returnValue = addressLists;
                        }
                        else
                        {
                            manager.Cancel();
                        }
                    }
                }
                catch (Exception ex)
                {
                    ApplicationLog.WriteFrameworkException(ex, auditor.Operation);
                    returnValue = ex;
                }
            }

            return returnValue;

        }

        /// <summary>
        /// Resolves a backslash-separated path whose first part names a top-level address list and
        /// whose later parts are walked by AddressList.GetMemberFromPath. Example: "All
        /// Users\Sales" splits into "All Users" and "Sales". A one-part path returns the address
        /// list itself only when it is a TObjectType. Exceptions are handled by the audited block
        /// and give null.
        /// </summary>
        public static TObjectType GetObjectFromPath<TObjectType>(string path, ADSearchConfiguration searchConfiguration) where TObjectType : ADObjectBase
        {
            // Both arguments must be non-null; the configuration is also rejected later if it
            // queries all known domains.
            Guard.NotNull(nameof(path), path);
            Guard.NotNull(nameof(searchConfiguration), searchConfiguration);

            TObjectType returnValue = null;

            using (var auditor = new AuditedBlock(new ActiveDirectoryOperation("ActiveDirectoryUtilities.GetObjectFromPath")))
            {
                try
                {
                    auditor.WriteLine("Looking for object with path '{0}'...", path);
                    var pathParts = SplitObjectPath(path);
                    // First() always has an element, because Split returns at least one part even
                    // for an empty path.
                    var addressList = GetTopLevelAddressList(pathParts.First(), searchConfiguration);
                    if (addressList != null)
                    {
                        if (pathParts.Length == 1)
                        {
                            var type = addressList as TObjectType;
                            if (type != null)
                            {
                                returnValue = type;
                            }
                        }

                        if (pathParts.Length > 1)
                        {
                            var subTreePath = pathParts.Skip(1).ToArray();
                            // The remaining parts are resolved below the top-level list; a type
                            // mismatch there gives null.
                            returnValue = addressList.GetMemberFromPath<TObjectType>(subTreePath);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Failures are recorded by the block, and the finally still writes a found or
                    // not-found result.
                    auditor.HandleFrameworkException(ex);
                }
                finally
                {
                    if (returnValue != null)
                    {
                        auditor.SetMethodResult("Found object '{0}'", returnValue.DisplayOrCommonName);
                    }
                    else
                    {
                        auditor.SetMethodResult("Failed to find the specified object");
                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Loads every address list for the configuration and returns the first that is top-level
        /// and whose display or common name equals name, ignoring case. QueryAllKnownDomains
        /// configurations are rejected with ArgumentException.
        /// </summary>
        private static AddressList GetTopLevelAddressList(string name, ADSearchConfiguration searchConfiguration)
        {
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }

            if (searchConfiguration == null)
            {
                throw new ArgumentNullException(nameof(searchConfiguration));
            }

            if (searchConfiguration.Mode == ADSearchConfiguration.QueryMode.QueryAllKnownDomains)
            {
                throw new ArgumentException("The search configuration is set to query all known domains", nameof(searchConfiguration));
            }

            AddressList returnValue = null;

            using (var auditor = new AuditedBlock(new ActiveDirectoryOperation("ActiveDirectoryUtilities.GetTopLevelAddressList")))
            {
                try
                {
                    auditor.WriteLine("Looking for top-level address list '{0}'...", name);
                    // Goes through the public search, so the configuration's non-fan-out path runs
                    // with no term and no limit.
                    var addressLists = SearchForAddressLists(config: searchConfiguration, searchTerm: null, domainName: null, limit: 0);
                    if (addressLists != null)
                    {
                        foreach (var addressList in addressLists)
                        {
                            // IsTopLevel is a TripleState, and only Yes passes, so Unknown is
                            // treated like No.
                            if (addressList.IsTopLevel() == TripleState.Yes && name.Equals(addressList.DisplayOrCommonName, StringComparison.OrdinalIgnoreCase))
                            {
                                returnValue = addressList;
                                break;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    auditor.HandleFrameworkException(ex);
                }
                finally
                {
                    if (returnValue != null)
                    {
                        auditor.SetMethodResult("Found top-level address list '{0}'", returnValue.DisplayOrCommonName);
                    }
                    else
                    {
                        auditor.SetMethodResult("Failed to find the specified address list");
                    }
                }
            }

            return returnValue;
        }
        #endregion

        #region "Discover Exchange - Service Connection Points" Methods
        /// <summary>
        /// Search Active Directory for deployments of Exchange by looking for service connection points. 
        /// </summary>
        /// <param name="domainName">The domain to search. If null then the current user's domain is used.</param>
        /// <returns>Collection of SCP URLs</returns>
        public static List<string> GetExchangeServiceConnectionPointURLs(string domainName = null)
        {
            // A blank domain name falls back to the current user's domain. The hop counter starts
            // at 10 and is shared by reference with every pointer search this call leads to.
            var domain = domainName.OrIfNullOrWhiteSpace(CurrentUserDomainName);
            int hopCounter = 10;
            return GetExchangeServiceConnectionPointURLs(domainName: domain, ldapBasePath: null, hopCounter: ref hopCounter);
        }

        // The ldapBasePath parameter is used to support pointer forests
        private static List<string> GetExchangeServiceConnectionPointURLs(string domainName, string ldapBasePath, ref int hopCounter)
        {

            // These checks run outside the try, so a blank name or a spent hop counter throws to
            // the caller. In a recursive call, that caller's catch turns the exception into a null
            // result.
            if (domainName.IsNullOrWhiteSpace())
            {
                throw new ArgumentNullException(nameof(domainName));
            }

            // Example: starting at 10, the first search leaves 9 and each followed pointer takes
            // one more. At most ten searches run before the next call throws
            // ArgumentOutOfRangeException.
            if (hopCounter <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(hopCounter), "The hop counter has reached zero; aborting scan");
            }

            // Decrement the hop-counter
            hopCounter--;

            // Starts empty; URLs for the computer's site are added first and the others after,
            // without duplicates.
            var returnValue = new List<string>();
            var operation = new ActiveDirectoryOperation("ActiveDirectoryUtilities.GetExchangeServiceConnectionPointURLs");

            using (var auditor = new AuditedBlock(operation))
            {

                SearchResultCollection results = null;

                try
                {
                    // Step 1: Convert the domain name to the actual domain name

                    var actualDomainName = GetResolvedDomainName(name: domainName, recordEntryExit: true);
                    // An unresolvable name throws inside the try, which logs it and makes this
                    // call return null.
                    if (actualDomainName.IsNullOrWhiteSpace())
                    {
                        throw new InvalidOperationException("Supplied domain could not be resolved");
                    }

                    // Step 2: Get the configuration naming context for the domain 

                    if (ldapBasePath.IsNullOrWhiteSpace())
                    {
                        auditor.WriteLine("Searching domain '{0}' for SCP URLs", actualDomainName);
                    }
                    else
                    {
                        auditor.WriteLine("Searching from pointer '{0}' (hop counter = {1})", ldapBasePath, hopCounter);
                    }

                    // Use the GetGenericServiceConnectionPoints() method instead to obtain all generic SCP URLs

                    string configurationNamingContext = null;
                    string rootDSEPath = null;

                    if (ldapBasePath.IsNullOrWhiteSpace())
                    {
                        rootDSEPath = "LDAP://" + actualDomainName + "/RootDSE";
                    }
                    else
                    {
                        // EnsureEndsWith keeps a path that already ends in '/' from getting a
                        // second slash before RootDSE.
                        rootDSEPath = ldapBasePath.EnsureEndsWith("/") + "RootDSE";
                    }

                    auditor.WriteLine("Determining configuration naming context from RootDSE '{0}'", rootDSEPath);

                    using (var rootDSE = BuildEntry(rootDSEPath))
                    {
                        // Convert.ToString turns a missing value into an empty string rather than
                        // null.
                        configurationNamingContext = Convert.ToString(rootDSE.Properties["configurationNamingContext"].Value);
                    }

                    auditor.WriteLine("The configuration naming context is '{0}'", configurationNamingContext);

                    // Step 3: Ask Active Directory for the SCPs under the configuration naming context
                    using (var services = BuildEntry("LDAP://" + configurationNamingContext))
                    {
                        // Keywords are the SCP pointer and SCP URL GUIDs
                        var filter = "(&(objectClass=serviceConnectionPoint)(|(keywords=" + ActiveDirectoryUtilities.Constants.SCP_PTR_GUID + ")(keywords=" + ActiveDirectoryUtilities.Constants.SCP_URL_GUID + ")))";
                        auditor.WriteLine("Querying Active Directory for Exchange Service Connection Points using filter '{0}'", filter);

                        using (var searcher = new DirectorySearcher(searchRoot: services, filter: filter, propertiesToLoad: null, scope: System.DirectoryServices.SearchScope.Subtree))
                        {
                            // No limit and no configuration. The collection outlives the searcher
                            // and is read by both passes below, so it is disposed in the finally
                            // block.
                            results = searcher.FindAllWithRetry(limit: 0, config: null);

                            // A null result collection is treated as an error; the catch logs it
                            // and this call returns null.
                            if (results == null)
                            {
                                throw new InvalidOperationException("No SCP matches returned Active Directory");
                            }
                        }
                    }

                    // Step 4: Evaluate results - first pass for pointers
                    string fallbackPtrPath = null;
                    auditor.WriteLine("Looking for SCP pointers");
                    // A pointer tagged with exactly this keyword, such as "Domain=corp.test", is
                    // followed at once.
                    var domainKeyword = "Domain=" + actualDomainName;

                    // The first pass looks only at pointer entries. A domain-specific pointer
                    // returns the recursive result directly, and the finally block still disposes
                    // this call's results.
                    foreach (SearchResult result in results)
                    {
                        // No property list was set on the searcher, so every attribute, including
                        // keywords and serviceBindingInformation, is in each result.
                        var keywords = result.Properties["keywords"];
                        var serviceBindingInformation = result.Properties["serviceBindingInformation"];

                        // If this is a pointer
                        if (keywords.ContainsValue(ActiveDirectoryUtilities.Constants.SCP_PTR_GUID))
                        {
                            // A pointer's binding information is an LDAP path, used as the base
                            // for the next search.
                            var path = serviceBindingInformation.GetFirstValue<string>();

                            // Best match is a domains keyword
                            if (keywords.ContainsValue(domainKeyword))
                            {
                                // Found a pointer that exactly matches the domain - recursive call
                                return GetExchangeServiceConnectionPointURLs(domainName: actualDomainName,
                                                                             ldapBasePath: path,
                                                                             hopCounter: ref hopCounter);
                            }

                            // In case we don't find a pointer that matches the domains keyword, the first pointer that doesn't have any other keywords will suffice
                            if (keywords.Count == 1 && string.IsNullOrEmpty(fallbackPtrPath))
                            {
                                // A pointer whose only keyword is the pointer marker is kept as a
                                // fallback, and only the first such pointer. It is followed only
                                // if this level yields no URL.
                                fallbackPtrPath = path;
                            }
                        }
                    }

                    // Step 5: Get the current computer's site    
                    string currentComputerSite = null;
                    auditor.WriteLine("Determining site for the current computer...");

                    try
                    {
                        // Failing to find the computer's site is logged and not fatal; the URL
                        // pass then has no site to prefer.
                        currentComputerSite = ActiveDirectorySite.GetComputerSite().Name;

                        if (!currentComputerSite.IsNullOrWhiteSpace())
                        {
                            auditor.WriteLine("The current computer site is '{0}'", currentComputerSite);
                        }
                        else
                        {
                            auditor.WriteLine("WARNNG: unable to determine the current computer site (no exception thrown)");
                        }
                    }
                    catch (Exception ex)
                    {
                        ApplicationLog.WriteFrameworkException(ex, operation);
                    }

                    // Step 6: Use results - search for SCP URLs
                    if (currentComputerSite.IsNullOrWhiteSpace())
                    {
                        auditor.WriteLine("Looking for SCP URLs (no site name)");
                    }
                    else
                    {
                        auditor.WriteLine("Looking for SCP URLs (site name = '{0}')", currentComputerSite);
                    }

                    string siteKeyword = null;
                    if (!currentComputerSite.IsNullOrWhiteSpace())
                    {
                        // Example: site "Main" gives the keyword "Site=Main", which marks a URL as
                        // primary.
                        siteKeyword = "Site=" + currentComputerSite;
                    }
                    var otherURLs = new List<string>();

                    // The second pass reads the same results for URL entries, the other kind of
                    // SCP.
                    foreach (SearchResult result in results)
                    {
                        var keywords = result.Properties["keywords"];
                        var serviceBindingInformation = result.Properties["serviceBindingInformation"];

                        // If this is a URL
                        if (keywords.ContainsValue(ActiveDirectoryUtilities.Constants.SCP_URL_GUID))
                        {
                            var url = serviceBindingInformation.GetFirstValue<string>();

                            // URLs tagged with the computer's site go straight into the result,
                            // while the rest wait in otherURLs so they end up after every site
                            // match. Example: URLs A (other site), B (this site) and C (other
                            // site) come back as B, A, C.
                            if (keywords.ContainsValue(siteKeyword))
                            {
                                if (!returnValue.Contains(url))
                                {
                                    auditor.WriteLine("Found primary SCP URL '{0}'", url);
                                    returnValue.Add(url);
                                }
                            }
                            else
                            {
                                // Each secondary URL is recorded once, in the order first seen.
                                if (!otherURLs.Contains(url))
                                {
                                    if (currentComputerSite != null)
                                    {
                                        auditor.WriteLine("Found secondary SCP URL '{0}'", url);
                                    }
                                    else
                                    {
                                        auditor.WriteLine("Found SCP URL '{0}'", url);
                                    }
                                    otherURLs.Add(url);
                                }
                            }
                        }
                    }

                    // Add all the other SCP URLs after the site-qualified ones
                    foreach (var url in otherURLs)
                    {
                        // Skips a URL already added as primary, so a URL tagged for several sites
                        // appears only once.
                        if (!returnValue.Contains(url))
                        {
                            returnValue.Add(url);
                        }
                    }

                    // If we still didn't find anything, follow up with the fallback pointer
                    if ((returnValue.Count == 0) && !fallbackPtrPath.IsNullOrWhiteSpace())
                    {
                        // The fallback pointer is followed only when this level found no URL at
                        // all. The recursive call shares the hop counter and uses it up further.
                        auditor.WriteLine("No SCP URLs found, so trying the fallback LDAP path '{0}'", fallbackPtrPath);

                        return GetExchangeServiceConnectionPointURLs(domainName: actualDomainName,
                                                                     ldapBasePath: fallbackPtrPath,
                                                                     hopCounter: ref hopCounter);
                    }

                }
                catch (Exception ex)
                {
                    // Any failure, including one from a deeper recursive call, makes this level
                    // return null.
                    auditor.HandleFrameworkException(ex);
                    returnValue = null;
                }
                finally
                {

                    if (results != null)
                    {
                        // DisposeWithoutException keeps a disposal error from replacing the
                        // method's result or exception.
                        results.DisposeWithoutException();
                        results = null;
                    }

                    // A null result means the exception was already recorded, so no count is
                    // written.
                    if (returnValue != null)
                    {
                        var message = string.Format("Found {0} Exchange Service Connection Point(s)", returnValue.Count);
                        auditor.SetMethodResult(message);
                    }

                }
            }

            return returnValue;
        }
        #endregion

        #region "Discover - Generic Service Connection Point" Methods
        /// <summary>
        /// Collects the serviceBindingInformation values of SCPs tagged with the product
        /// identifier, from the current user's domain and, with allKnownDomains, every other known
        /// domain. Results from all domains are joined in domain order, and a domain whose search
        /// fails adds nothing. Returns null on an unexpected failure.
        /// </summary>
        public static List<string> GetGenericServiceConnectionPoints(Guid productIdentifier, bool allKnownDomains = false)
        {
            List<string> returnValue = null;

            using (var auditor = new AuditedBlock(new ActiveDirectoryOperation("ActiveDirectoryUtilities.GetGenericServiceConnectionPoints")))
            {
                try
                {
                    if (allKnownDomains)
                    {
                        auditor.WriteLine("Finding the service connection points for identifier '{0}' in all known domains...", productIdentifier);
                    }
                    else
                    {
                        auditor.WriteLine("Finding the service connection point for identifier '{0}' in the current user's domain...", productIdentifier);
                    }

                    var domains = new List<string>();

                    // Failures while listing domains are handled here, so any domains already
                    // collected are still searched.
                    try
                    {
                        // The current user's domain always comes first, so its connection points
                        // lead the result.
                        var currentUserDomain = CurrentUserDomainName;
                        domains.Add(currentUserDomain);

                        if (allKnownDomains)
                        {
                            var knownDomainNames = GetKnownDomains(ordered: false,
                                                                   filterByUniqueConfigurationContext: false,
                                                                   handleDomainErrorsLocally: false,
                                                                   forceReload: false);
                            if (knownDomainNames != null)
                            {
                                foreach (var domain in knownDomainNames)
                                {
                                    // Known domains already in the list are not searched twice.
                                    if (!domains.Contains(domain))
                                    {
                                        domains.Add(domain);
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        auditor.HandleFrameworkException(ex);
                    }

                    if (domains.Count > 0)
                    {
                        // Sized to the domain count, one slot per domain, though each domain may
                        // add any number of entries.
                        returnValue = new List<string>(domains.Count);

                        foreach (var domain in domains)
                        {
                            // The per-domain method handles its own errors and returns null for a
                            // failed domain, which is skipped here.
                            var connectionPoints = GetGenericServiceConnectionPointsInDomain(domain, productIdentifier);
                            if (connectionPoints != null)
                            {
                                returnValue.AddRange(connectionPoints);
                            }
                        }
                    }

                }
                catch (Exception ex)
                {
                    auditor.HandleFrameworkException(ex);
                    returnValue = null;
                }
                finally
                {

                    if (returnValue != null)
                    {
                        var message = string.Format("Found {0} Service Connection Point(s)", returnValue.Count);
                        auditor.SetMethodResult(message);
                    }

                }
            }

            return returnValue;
        }

        /// <summary>
        /// Searches one domain's LDAP root subtree for serviceConnectionPoint objects whose
        /// keywords include the identifier, and returns each non-blank serviceBindingInformation
        /// value. Returns null on failure and an empty list when nothing matched.
        /// </summary>
        public static List<string> GetGenericServiceConnectionPointsInDomain(string domainName, Guid productIdentifier)
        {

            var returnValue = new List<string>();

            using (var auditor = new AuditedBlock(new ActiveDirectoryOperation("ActiveDirectoryUtilities.GetGenericServiceConnectionPointsInDomain")))
            {
                auditor.WriteLine("Finding the service connection point(s) for identifier '{0}' in domain '{1}'...", productIdentifier, domainName);

                try
                {
                    var config = ADSearchConfiguration.LDAP;

                    using (var entry = BuildEntry(path: config.GetRootPath(domainName: domainName, auditedBlock: auditor)))
                    {

                        // The "D" format gives 32 lower-case hex digits in hyphenated groups; the
                        // keyword value must match that text.
                        var packedIdentifier = productIdentifier.ToString("D");

                        var filter = "(&(objectClass=serviceConnectionPoint)(keywords=" + packedIdentifier + "))";
                        auditor.WriteLine("Querying Active Directory for Service Connection Points using filter '{0}'", filter);

                        using (var searcher = new DirectorySearcher(searchRoot: entry, filter: filter, propertiesToLoad: null, scope: SearchScope.Subtree))
                        {

                            using (var results = searcher.FindAllWithRetry(0, config))
                            {

                                if (results != null)
                                {
                                    foreach (SearchResult result in results)
                                    {
                                        // Entries with a blank binding value are left out.
                                        var path = result.GetPropertyValue<string>("serviceBindingInformation");

                                        if (!path.IsNullOrWhiteSpace())
                                        {
                                            returnValue.Add(path);
                                        }
                                    }
                                }

                            }

                        }

                    }

                }
                catch (Exception ex)
                {
                    auditor.HandleFrameworkException(ex);
                    returnValue = null;
                }
                finally
                {

                    if (returnValue != null)
                    {
                        var message = string.Format("Found {0} Service Connection Point(s)", returnValue.Count);
                        auditor.SetMethodResult(message);
                    }

                }
            }

            return returnValue;
        }

        /// <summary>
        /// Deletes, with DeleteTree, every SCP tagged with the identifier in the current user's
        /// domain or, with allKnownDomains, in every known domain. Returns true only when every
        /// domain was searched and every match deleted without an exception. With rethrowException
        /// a failure reaches the caller after the finally records false; otherwise it is handled
        /// and false is returned. Deletions made before a failure are not undone.
        /// </summary>
        public static bool DeleteAllServiceConnectionPoints(Guid productIdentifier, bool allKnownDomains, bool rethrowException)
        {
            var returnValue = false;

            using (var auditor = new AuditedBlock(new ActiveDirectoryOperation("ActiveDirectoryUtilities.DeleteAllServiceConnectionPoints")))
            {
                try
                {
                    if (allKnownDomains)
                    {
                        auditor.WriteLine("Finding the service connection points for identifier '{0}' in all known domains...", productIdentifier);
                    }
                    else
                    {
                        auditor.WriteLine("Finding the service connection point for identifier '{0}' in the current user's domain...", productIdentifier);
                    }

                    // Determine all the domains names to search
                    var domains = new List<string>();

                    // With allKnownDomains only the known-domain list is searched; otherwise only
                    // the current user's domain.
                    if (allKnownDomains)
                    {
                        var knownDomainNames = GetKnownDomains(ordered: false,
                                                               filterByUniqueConfigurationContext: false,
                                                               handleDomainErrorsLocally: false,
                                                               forceReload: false);
                        domains.AddRange(knownDomainNames);
                    }
                    else
                    {
                        var currentUserDomain = CurrentUserDomainName;
                        domains.Add(currentUserDomain);
                    }

                    // Search each domain
                    var config = ADSearchConfiguration.LDAP;
                    // Domains are processed one after another, and the first failure stops the
                    // remaining ones.
                    foreach (var domain in domains)
                    {
                        using (var entry = BuildEntry(path: config.GetRootPath(domainName: domain, auditedBlock: auditor)))
                        {
                            // The identifier is written in the same "D" text form that the search
                            // method matches.
                            var packedIdentifier = productIdentifier.ToString("D");

                            var filter = "(&(objectClass=serviceConnectionPoint)(keywords=" + packedIdentifier + "))";
                            auditor.WriteLine("Querying Active Directory for Service Connection Points using filter '{0}' in domain '{1}'...", filter, domain);

                            using (var searcher = new DirectorySearcher(searchRoot: entry, filter: filter, propertiesToLoad: null, scope: SearchScope.Subtree))
                            {

                                using (var results = searcher.FindAllWithRetry(0, config))
                                {

                                    if (results != null)
                                    {
                                        foreach (SearchResult result in results)
                                        {
                                            // The DN is read only for the log line.
                                            var distinguishedName = result.GetPropertyValue<string>("distinguishedName");
                                            auditor.WriteLine("Deleting Service Connection Point '{0}'...", distinguishedName);
                                            // GetDirectoryEntry binds to the found object, and the
                                            // using block disposes it after deletion.
                                            using (var scp = result.GetDirectoryEntry())
                                            {
                                                // DeleteTree removes the SCP object together with
                                                // any child objects in one call.
                                                scp.DeleteTree();
                                            }
                                        }
                                    }

                                }

                            }

                        }
                    }

                    // Reached only when no domain threw.
                    returnValue = true;

                }
                catch (Exception ex)
                {
                    // A bare throw keeps the original stack trace for the caller.
                    if (rethrowException)
                    {
                        throw;
                    }

                    auditor.HandleFrameworkException(ex);
                }
                finally
                {
                    // Also runs on a rethrow, so the audit records false before the exception
                    // leaves.
                    auditor.SetReturnValue(returnValue);
                }
            }

            return returnValue;
        }
        #endregion

        #region "Discovered Naming Contexts" Methods
        /// <summary>
        /// Returns the defaultNamingContext attribute from the domain's RootDSE, or from the
        /// current user's domain when domainName is blank, reading the directory once per key. Keys
        /// are lower-cased, so "CORP.test" and "corp.test" share an entry, and a null value read
        /// from RootDSE is cached and returned from then on. The lock is held during the directory
        /// read, so concurrent lookups wait; exceptions propagate and nothing is cached.
        /// </summary>
        public static string GetDefaultNamingContext(string domainName, AuditedBlock auditedBlock = null)
        {
            string returnValue = null;

            lock (sDefaultNamingContextCache)
            {
                var key = BuildKeyForDomain(domainName);

                // A cache hit needs no directory access; only the log message tells cached from
                // fresh values apart.
                if (sDefaultNamingContextCache.TryGetValue(key, out var value))
                {
                    returnValue = value;

                    if (auditedBlock != null)
                    {
                        if (!domainName.IsNullOrWhiteSpace())
                        {
                            auditedBlock.WriteLine("The default naming context for domain '{0}' was resolved to '{1}' in the cache", domainName, returnValue);
                        }
                        else
                        {
                            auditedBlock.WriteLine("The default naming context for the current user's domain was resolved to '{0}' in the cache", returnValue);
                        }
                    }
                }
                else
                {

                    // Get root DSE
                    if (auditedBlock != null)
                    {
                        if (!domainName.IsNullOrWhiteSpace())
                        {
                            auditedBlock.WriteLine("Querying Active Directory for the default naming context for domain '{0}'...", domainName);
                        }
                        else
                        {
                            auditedBlock.WriteLine("Querying Active Directory for the default naming context for the current user's domain...");
                        }
                    }

                    using (var rootDSE = BuildEntry(path: BuildRootDSEPath(domainName)))
                    {
                        // Get default naming context
                        returnValue = rootDSE.Properties["defaultNamingContext"].GetFirstValue<string>();
                    }

                    // Stored only after a successful read, so a failed bind leaves no entry and
                    // the next call tries again.
                    sDefaultNamingContextCache[key] = returnValue;

                    if (auditedBlock != null)
                    {
                        if (!domainName.IsNullOrWhiteSpace())
                        {
                            auditedBlock.WriteLine("The default naming context for domain '{0}' is '{1}'", domainName, returnValue);
                        }
                        else
                        {
                            auditedBlock.WriteLine("The default naming context for the current user's domain is '{0}'", returnValue);
                        }
                    }

                }
            }

            return returnValue;


        }

        /// <summary>
        /// Same lookup and caching rules as GetDefaultNamingContext, for the
        /// configurationNamingContext attribute, with its own cache and lock.
        /// </summary>
        public static string GetConfigurationNamingContext(string domainName, AuditedBlock auditedBlock = null)
        {
            string returnValue = null;

            lock (sConfigurationNamingContextCache)
            {
                var key = BuildKeyForDomain(domainName);

                if (sConfigurationNamingContextCache.TryGetValue(key, out var value))
                {
                    returnValue = value;

                    if (auditedBlock != null)
                    {
                        if (!domainName.IsNullOrWhiteSpace())
                        {
                            auditedBlock.WriteLine("The configuration naming context for domain '{0}' was resolved to '{1}' in the cache", domainName, returnValue);
                        }
                        else
                        {
                            auditedBlock.WriteLine("The configuration naming context for the current user's domain was resolved to '{0}' in the cache", returnValue);
                        }
                    }

                }
                else
                {

                    // Get root DSE
                    if (auditedBlock != null)
                    {
                        if (!domainName.IsNullOrWhiteSpace())
                        {
                            auditedBlock.WriteLine("Querying Active Directory for the configuration naming context for domain '{0}'...", domainName);
                        }
                        else
                        {
                            auditedBlock.WriteLine("Querying Active Directory for the configuration naming context for the current user's domain...");
                        }
                    }

                    using (var rootDSE = BuildEntry(path: BuildRootDSEPath(domainName)))
                    {
                        // Get configuration naming context
                        returnValue = rootDSE.Properties["configurationNamingContext"].GetFirstValue<string>();
                    }

                    // Stored only once the read succeeded; an exception above skips this and
                    // leaves the cache unchanged.
                    sConfigurationNamingContextCache[key] = returnValue;

                    if (auditedBlock != null)
                    {
                        if (!domainName.IsNullOrWhiteSpace())
                        {
                            auditedBlock.WriteLine("The configuration naming context for domain '{0}' is '{1}'", domainName, returnValue);
                        }
                        else
                        {
                            auditedBlock.WriteLine("The configuration naming context for the current user's domain is '{0}'", returnValue);
                        }
                    }

                }
            }

            return returnValue;
        }

        /// <summary>
        /// Example: null, "" and "  " all give the fixed current-user key, and "Corp.Test" gives
        /// "corp.test".
        /// </summary>
        private static string BuildKeyForDomain(string domainName)
        {
            if (!domainName.IsNullOrWhiteSpace())
            {
                return domainName.ToLowerInvariant();
            }
            else
            {
                return Constants.KEY_CURRENT_USER_DOMAIN_NAME;
            }
        }

        private static string BuildRootDSEPath(string domainName)
        {
            if (!domainName.IsNullOrWhiteSpace())
            {
                // Specifically reference the domain name
                return "LDAP://" + domainName + "/RootDSE";
            }
            else
            {
                // Use current user's domain
                return "LDAP://RootDSE";
            }
        }

        /// <summary>
        /// Rebuilds the known-domain list from scratch and then drops any domain whose default or
        /// configuration naming context cannot be read. The list is replaced only when something
        /// was dropped, and the order of the survivors is kept. All of this runs under the
        /// known-domain lock, so GetKnownDomains and IsKnownDomain wait for it. Checking a domain
        /// fills the naming-context caches as a side effect.
        /// </summary>
        public static void InitialiseKnownDomainNames()
        {

            // Need to do a pass here because GetKnownDomains() depends on the default and
            // configuration naming contexts, but to determine the naming contexts we need an
            // initial list of known domains!

            var operation = new ActiveDirectoryOperation("ActiveDirectoryUtilities.InitialiseKnownDomainNames");
            using (var auditor = new AuditedBlock(operation))
            {

                //-- Step 1 of 2: Get the list of unique, valid known domain names (unvalidated) --

                lock (sKnownDomainNamesLock)
                {
                    // Setting the field to null makes the private loader query trusts again, even
                    // though it is called without forceReload.
                    sKnownDomainNames = null;

                    InitialiseKnownDomainNames(forceReload: false, recordEntryExit: false);

                    // -- Step 2 of 2: Validate the known domains so we don't return trusted forests --
                    if (sKnownDomainNames != null)
                    {
                        // Pre-sized to the unvalidated count, which is also the most names that
                        // can survive.
                        var validDomainNames = new List<string>(sKnownDomainNames.Count);
                        foreach (var domain in sKnownDomainNames)
                        {

                            // We want to validate with what GetKnownDomains() does, so make sure nothing trips up on the way!
                            var validDomain = false;
                            // A domain that throws counts as invalid; the exception is logged at
                            // low level and the loop moves on.
                            try
                            {
                                // The domains are only valid if they contain the required naming contexts
                                var ncDefault = GetDefaultNamingContext(domainName: domain, auditedBlock: auditor);
                                var ncConfiguration = GetConfigurationNamingContext(domainName: domain, auditedBlock: auditor);
                                // Both contexts must be non-blank; a domain with either missing is
                                // dropped.
                                validDomain = !ncDefault.IsNullOrWhiteSpace() && !ncConfiguration.IsNullOrWhiteSpace();
                            }
                            catch (Exception ex)
                            {
                                ApplicationLog.WriteFrameworkException(ex, operation, ExceptionLogLevel.Low);
                            }

                            // Contains also drops repeats of a name already kept.
                            if (validDomain && !validDomainNames.Contains(domain))
                            {
                                validDomainNames.Add(domain);
                            }
                        }

                        // validDomainNames is an ordered subset of the original list, so a smaller
                        // count means at least one name was removed.
                        if (validDomainNames.Count < sKnownDomainNames.Count)
                        {
                            // Replaces the shared list in one assignment while the lock is still
                            // held.
                            sKnownDomainNames = validDomainNames.AsReadOnly();
                            auditor.WriteLine("One or more known domains are not valid; the valid, unique domains are:");
                            foreach (var domain in sKnownDomainNames)
                            {
                                auditor.WriteLine("  => {0}", domain);
                            }
                        }
                        else
                        {
                            auditor.WriteLine("All of the discovered known domains are valid");
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Loads the known-domain list unless it is already loaded and no reload was requested.
        /// Names come from the current domain, the current forest and the trusts of both, and only
        /// bidirectional trusts of a known type add their source and target names. All three
        /// callers hold sKnownDomainNamesLock, which guards the static field written at the end.
        /// </summary>
        private static void InitialiseKnownDomainNames(bool forceReload, bool recordEntryExit)
        {
            if (sKnownDomainNames == null || forceReload)
            {
                using (var auditor = new AuditedBlock(new ActiveDirectoryOperation("ActiveDirectoryUtilities.InitialiseKnownDomainNames", recordEntryExit)))
                {

                    // Look for trusts

                    var validDomainNames = new List<string>();
                    var trustList = new List<TrustRelationshipInformation>();

                    // The Domain and Forest objects are disposed as soon as their names and trusts
                    // have been read.
                    using (var currentDomain = Domain.GetCurrentDomain())
                    {
                        auditor.WriteLine("The current domain is: {0}", currentDomain.Name);
                        validDomainNames.AddIfNotNullOrWhitespace(currentDomain.Name);
                        var currentTrustCollection = currentDomain.GetAllTrustRelationships();
                        // Trusts from the domain and from the forest go into one list, so each is
                        // judged by the same rule below.
                        trustList.AddRange(currentTrustCollection.Cast<TrustRelationshipInformation>());
                    }

                    using (var currentForest = Forest.GetCurrentForest())
                    {
                        auditor.WriteLine("The current forest is: {0}", currentForest.Name);
                        validDomainNames.AddIfNotNullOrWhitespace(currentForest.Name, true);

                        var forestTrustCollection = currentForest.GetAllTrustRelationships();
                        trustList.AddRange(forestTrustCollection.Cast<TrustRelationshipInformation>());
                    }

                    if (trustList.Count > 0)
                    {
                        auditor.WriteLine("Found {0} candidate trust relationship(s):", trustList.Count);
                        foreach (var relationship in trustList)
                        {

                            string result = "Included";
                            // Example: a bidirectional forest trust adds both forest names, while
                            // an outbound-only trust is logged as "Excluded, Not Bi-directional"
                            // and adds nothing.
                            if (relationship.TrustDirection == TrustDirection.Bidirectional && relationship.TrustType != TrustType.Unknown)
                            {
                                validDomainNames.AddIfNotNullOrWhitespace(relationship.SourceName, true);
                                validDomainNames.AddIfNotNullOrWhitespace(relationship.TargetName, true);
                            }
                            else if (relationship.TrustDirection != TrustDirection.Bidirectional)
                            {
                                result = "Excluded, Not Bi-directional";
                            }
                            else
                            {
                                result = "Excluded, Unknown Trust Type";
                            }

                            // Logging only: <> shows a two-way trust, > an outbound trust and < an
                            // inbound trust.
                            if (relationship.TrustDirection == TrustDirection.Bidirectional)
                            {
                                auditor.WriteLine("  => {0} <> {1}, {2} ({3}) => {4}", relationship.SourceName, relationship.TargetName, relationship.TrustType, relationship.TrustDirection, result);
                            }
                            else if (relationship.TrustDirection == TrustDirection.Outbound)
                            {
                                auditor.WriteLine("  => {0} > {1}, {2} ({3}) => {4}", relationship.SourceName, relationship.TargetName, relationship.TrustType, relationship.TrustDirection, result);
                            }
                            else if (relationship.TrustDirection == TrustDirection.Inbound)
                            {
                                auditor.WriteLine("  => {0} < {1}, {2} ({3}) => {4}", relationship.SourceName, relationship.TargetName, relationship.TrustType, relationship.TrustDirection, result);
                            }

                        }
                    }
                    else
                    {
                        auditor.WriteLine("There are not domain or forest trust relationships");
                    }

                    // Assigned once at the end, so an exception while reading trusts leaves the
                    // earlier value (null on first load) and propagates.
                    sKnownDomainNames = validDomainNames.AsReadOnly();

                }
            }
        }

        /// <summary>
        /// Returns a read-only copy of the known-domain list, loading it on first use or when
        /// forceReload is set. With filterByUniqueConfigurationContext, only domains whose
        /// configuration naming context ends with their own default naming context are kept, so for
        /// DC=child,DC=corp,DC=test and CN=Configuration,DC=corp,DC=test the child is dropped. The
        /// filtered list is built once and reused. handleDomainErrorsLocally logs and skips a
        /// failing domain instead of rethrowing.
        /// </summary>
        public static ReadOnlyCollection<string> GetKnownDomains(bool ordered = false, bool filterByUniqueConfigurationContext = false, bool handleDomainErrorsLocally = false, bool forceReload = false)
        {
            List<string> returnValue = null;

            lock (sKnownDomainNamesLock)
            {

                // If we're not reloading, no point generating a log entry if the data is available from the cache
                var recordEntryExit = sKnownDomainNames == null || forceReload;

                // recordEntryExit is true only when a load will actually happen, so cached reads
                // log nothing.
                var operation = new ActiveDirectoryOperation("ActiveDirectoryUtilities.GetKnownDomains", recordEntryExit);

                using (var auditor = new AuditedBlock(operation))
                {

                    InitialiseKnownDomainNames(forceReload: forceReload, recordEntryExit: recordEntryExit);

                    // Pull back filtered version?
                    if (filterByUniqueConfigurationContext)
                    {
                        // The filtered list is built only when it does not exist yet; later calls
                        // reuse it.
                        if (sKnownDomainNames != null && sKnownDomainNamesFiltered == null)
                        {
                            var filteredDomainNames = new List<string>();

                            foreach (var domain in sKnownDomainNames)
                            {

                                try
                                {
                                    var ncDefault = GetDefaultNamingContext(domainName: domain, auditedBlock: auditor);
                                    var ncConfiguration = GetConfigurationNamingContext(domainName: domain, auditedBlock: auditor);

                                    // A domain with either context null is left out of the
                                    // filtered list.
                                    if (ncDefault != null && ncConfiguration != null)
                                    {
                                        // Only keep the domain if the configuration naming context ends with its default naming context
                                        if (ncConfiguration.EndsWith(ncDefault))
                                        {
                                            filteredDomainNames.Add(domain);
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    if (handleDomainErrorsLocally)
                                    {
                                        ApplicationLog.WriteFrameworkException(ex, operation);
                                    }
                                    else
                                    {
                                        // Without local handling, the first failing domain ends
                                        // the call, and no filtered list is stored, so the next
                                        // call retries.
                                        throw;
                                    }
                                }

                            }

                            sKnownDomainNamesFiltered = filteredDomainNames.AsReadOnly();

                        }

                        // Copying into a new list keeps the Sort below from reordering the shared
                        // cached collection.
                        returnValue = new List<string>(sKnownDomainNamesFiltered);
                    }
                    else
                    {
                        returnValue = new List<string>(sKnownDomainNames);
                    }

                    if (ordered)
                    {
                        // Sorting uses the default string comparer on the copy only.
                        returnValue.Sort();
                    }

                    if (returnValue != null)
                    {
                        auditor.SetMethodResult("Returning {0} domain(s)", returnValue.Count);
                    }
                    else
                    {
                        auditor.WriteLine("ERROR: Unable to determine known domains");
                    }

                }

            }

            return returnValue.AsReadOnly();
        }

        // This method should be used to validate domains before calling the other parts of the Active Directory assembly or ADUserCollection
        public static bool IsKnownDomain(string domainName)
        {
            // Compares domainName against the cached known-domain list, ignoring case, after
            // loading the list if needed. Returns false, with an error logged, when the list is
            // empty.
            var returnValue = false;

            lock (sKnownDomainNamesLock)
            {
                var recordEntryExit = sKnownDomainNames == null;

                var operation = new ActiveDirectoryOperation("ActiveDirectoryUtilities.IsKnownDomain", recordEntryExit);

                using (var auditor = new AuditedBlock(operation))
                {

                    // Load the domain names if necessary
                    InitialiseKnownDomainNames(forceReload: false, recordEntryExit: recordEntryExit);

                    if (!sKnownDomainNames.IsNullOrEmptyGeneric())
                    {
                        foreach (var domain in sKnownDomainNames)
                        {
                            if (domainName.Equals(domain, StringComparison.OrdinalIgnoreCase))
                            {
                                returnValue = true;
                                break;
                            }
                        }

                        if (returnValue)
                        {
                            auditor.WriteLine("Domain '{0}' is known", domainName);
                        }
                        else
                        {
                            auditor.WriteLine("WARNING: Domain '{0}' is not known", domainName);
                        }

                    }
                    else
                    {
                        auditor.WriteLine("ERROR: Known domain list is null or empty; unable to determine if domain '{0}' is known", domainName);
                    }

                    auditor.SetReturnValue(returnValue);

                }

            }

            return returnValue;
        }

        /// <summary>
        /// Asks Active Directory for the name of a domain given any name it accepts, caching the
        /// answer by lower-cased input. Only successful lookups are cached, so a failing name is
        /// retried on every call. A blank name or any exception gives null.
        /// </summary>
        public static string GetResolvedDomainName(string name, bool recordEntryExit = false)
        {
            string returnValue = null;

            if (!name.IsNullOrWhiteSpace())
            {
                var operation = new ActiveDirectoryOperation("ActiveDirectoryUtilities.GetResolvedDomainName", recordEntryExit);
                using (var auditor = new AuditedBlock(operation))
                {
                    try
                    {

                        // Only query Active Directory if the name is not already in the cache

                        lock (sDomainNameCache)
                        {

                            // Lower-casing the key makes the cache case-insensitive, while the
                            // returned value keeps the directory's own case.
                            var key = name.ToLowerInvariant();

                            if (!sDomainNameCache.TryGetValue(key, out returnValue))
                            {
                                auditor.WriteLine("The domain name '{0}' is not in the cache; querying Active Directory...", name);

                                // DirectoryContextType.Domain with the given name locates a domain
                                // controller for that domain, and Domain.Name gives its DNS name.
                                using (var domain = Domain.GetDomain(new DirectoryContext(DirectoryContextType.Domain, name)))
                                {
                                    if (domain != null)
                                    {
                                        returnValue = domain.Name;
                                        // Add is used instead of the indexer because the miss was
                                        // just checked under the same lock.
                                        sDomainNameCache.Add(key, returnValue);
                                        auditor.WriteLine("Resolved domain name '{0}' to '{1}' and added to cache", name, returnValue);
                                    }
                                    else
                                    {
                                        auditor.WriteLine("WARNING: Failed to resolve domain name '{0}'", name);
                                    }
                                }
                            }
                            else
                            {
                                auditor.WriteLine("The domain name '{0}' was resolved to '{1}' in the cache", name, returnValue);
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        // Failures are logged and give null; nothing is cached for that name.
                        ApplicationLog.WriteFrameworkException(ex, operation);
                    }
                }
            }

            return returnValue;
        }

        public static string GetNETBIOSDomainName(string name, bool recordEntryExit = false)
        {
            string returnValue = null;

            if (!name.IsNullOrWhiteSpace())
            {
                var operation = new ActiveDirectoryOperation("ActiveDirectoryUtilities.GetNETBIOSDomainName", recordEntryExit);
                using (var auditor = new AuditedBlock(operation))
                {
                    try
                    {
                        // This lock is held while the naming-context methods take their own locks,
                        // so the nesting order is the NetBIOS cache first, then a naming-context
                        // cache.
                        lock (sDomainNETBIOSNameCache)
                        {

                            var key = name.ToLowerInvariant();
                            if (!sDomainNETBIOSNameCache.TryGetValue(key, out returnValue))
                            {

                                auditor.WriteLine("The domain name '{0}' is not in the cache; querying Active Directory...", name);

                                var ncDefault = GetDefaultNamingContext(domainName: name, auditedBlock: auditor);
                                var ncConfiguration = GetConfigurationNamingContext(domainName: name, auditedBlock: auditor);

                                // Both contexts are needed: one to reach the partitions container,
                                // the other to recognise the domain's entry in it.
                                if (!ncDefault.IsNullOrWhiteSpace() && !ncConfiguration.IsNullOrWhiteSpace())
                                {

                                    using (var partitions = BuildEntry(path: "LDAP://CN=Partitions," + ncConfiguration))
                                    {
                                        foreach (DirectoryEntry entry in partitions.Children)
                                        {
                                            var ncName = entry.GetPropertyValue<string>("nCName");
                                            var nETBIOSName = entry.GetPropertyValue<string>("nETBIOSName");

                                            // The first partition whose nCName matches ends the
                                            // search; without a match the result stays null and
                                            // uncached.
                                            if (ncDefault.Equals(ncName, StringComparison.OrdinalIgnoreCase))
                                            {
                                                returnValue = nETBIOSName;
                                                sDomainNETBIOSNameCache.Add(key, returnValue);
                                                auditor.WriteLine("Resolved domain name '{0}' to '{1}' and added to cache", name, returnValue);
                                                break;
                                            }
                                        }
                                    }

                                }

                            }
                            else
                            {
                                auditor.WriteLine("The domain name '{0}' was resolved to '{1}' in the cache", name, returnValue);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        ApplicationLog.WriteFrameworkException(ex, operation);
                    }
                    finally
                    {
                        // Logs a failure for both a missing match and a caught exception.
                        if (returnValue.IsNullOrWhiteSpace())
                        {
                            auditor.WriteLine("Failed to determine NETBIOS name for domain '{0}'", name);
                        }
                    }
                }
            }

            return returnValue;
        }

        public static SecurityIdentifier GetDomainSecurityIdentifer(string name, bool recordEntryExit = false)
        {
            SecurityIdentifier returnValue = null;

            if (!name.IsNullOrWhiteSpace())
            {
                var operation = new ActiveDirectoryOperation("ActiveDirectoryUtilities.GetDomainSecurityIdentifer", recordEntryExit);
                using (var auditor = new AuditedBlock(operation))
                {
                    try
                    {
                        // Resolving first means the SID cache is keyed by the directory's name,
                        // not by whatever the caller typed.
                        var actualName = GetResolvedDomainName(name: name, recordEntryExit: false);

                        if (!actualName.IsNullOrWhiteSpace())
                        {

                            lock (sDomainSidCache)
                            {

                                var key = actualName.ToLowerInvariant();
                                if (!sDomainSidCache.TryGetValue(key, out returnValue))
                                {

                                    auditor.WriteLine("The domain '{0}' is not in the cache; querying Active Directory...", actualName);

                                    using (var entry = BuildEntry(path: "LDAP://" + actualName))
                                    {
                                        var sid = entry.GetPropertyValue<byte[]>("objectSID");
                                        if (!sid.IsNullOrEmptyGeneric())
                                        {
                                            // The SID is parsed from the start of the byte array.
                                            returnValue = new SecurityIdentifier(binaryForm: sid, offset: 0);
                                        }
                                    }

                                    // Only a parsed SID is cached, so a domain without one is
                                    // queried again next time.
                                    if (returnValue != null)
                                    {
                                        sDomainSidCache.Add(key, returnValue);
                                        auditor.WriteLine("Resolved domain '{0}' to '{1}' and added to cache", actualName, returnValue);
                                    }
                                    else
                                    {
                                        auditor.WriteLine("WARNING: Failed to resolve security identifier for domain '{0}'", actualName);
                                    }

                                }
                                else
                                {
                                    auditor.WriteLine("The domain '{0}' was resolved to '{1}' in the cache", actualName, returnValue);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        ApplicationLog.WriteFrameworkException(ex, operation);
                    }

                }
            }

            return returnValue;
        }

        /// <summary>
        /// Combines the domain SID with a well-known type through the SecurityIdentifier
        /// constructor, which needs the domain SID for domain-relative types such as
        /// AccountDomainAdminsSid. Returns null when the domain SID cannot be found.
        /// </summary>
        public static SecurityIdentifier GetDomainWellKnownSid(string domainName, WellKnownSidType type, bool recordEntryExit = false)
        {
            SecurityIdentifier returnValue = null;

            var operation = new ActiveDirectoryOperation("ActiveDirectoryUtilities.GetDomainWellKnownSid", recordEntryExit);
            using (var auditor = new AuditedBlock(operation))
            {
                var domainSid = GetDomainSecurityIdentifer(name: domainName, recordEntryExit: false);
                if (domainSid != null)
                {
                    returnValue = new SecurityIdentifier(type, domainSid);
                    auditor.WriteLine("Resolved {0} to security identifier '{1}' for domain '{2}'", type, returnValue, domainName);
                }
                else
                {
                    auditor.WriteLine("Failed to resolve security identifier for domain '{0}' so unable to return Sid for {1}", domainName, type);
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Counts as logged on to a domain only when the logon is not to the local machine and the
        /// current user's domain object can be loaded. That load uses brief logging, so a failure
        /// here writes one audit line rather than a full exception report.
        /// </summary>
        public static bool IsLoggedOnToDomain()
        {
            // If we're logged on to the local machine, we're not logged on to a domain
            if (Evtalor.Common.Runtime.IsLogonToLocalMachine)
            {
                return false;
            }

            // We can look for the domain name (if returned, we're logged on to a domain)
            return EnsureCurrentUserDomain(withFullLogging: false);
        }
        #endregion

        #region "Cached Domain, Domain Names, Domain SIDs" Methods
        /// <summary>
        /// Loads Domain.GetCurrentDomain once and keeps it in sCurrentUserDomain. A failure is not
        /// remembered, so every later call tries again. withFullLogging chooses between a full
        /// exception log and a one-line audit message.
        /// </summary>
        private static bool EnsureCurrentUserDomain(bool withFullLogging)
        {
            if (sCurrentUserDomain == null)
            {
                var operation = new ActiveDirectoryOperation("ActiveDirectoryUtilities.EnsureCurrentUserDomain", withFullLogging);

                using (var auditor = new AuditedBlock(operation))
                {
                    try
                    {
                        auditor.WriteLine("Fetching the current user's domain from Active Directory...");
                        sCurrentUserDomain = Domain.GetCurrentDomain();
                        if (sCurrentUserDomain != null)
                        {
                            auditor.WriteLine("The current user domain is '{0}'", sCurrentUserDomain.Name);
                        }
                        else
                        {
                            // A null domain is turned into an exception so both kinds of failure
                            // share the catch and its logging.
                            throw new NullReferenceException("Failed to load the domain object for the current user");
                        }
                    }
                    catch (Exception ex)
                    {
                        if (withFullLogging)
                        {
                            ApplicationLog.WriteFrameworkException(ex, operation);
                        }
                        else
                        {
                            auditor.WriteLine("Failed to load user's domain: {0}", ex.Message);
                        }
                    }
                }
            }

            return sCurrentUserDomain != null;
        }

        /// <summary>
        /// Null when the current user's domain cannot be loaded; each such call tries again and
        /// logs the failure in full.
        /// </summary>
        public static string CurrentUserDomainName
        {
            get
            {
                if (EnsureCurrentUserDomain(withFullLogging: true))
                {
                    return sCurrentUserDomain.Name;
                }

                return null;
            }
        }

        /// <summary>
        /// Computer-domain counterpart of EnsureCurrentUserDomain, using Domain.GetComputerDomain,
        /// which reflects the machine's domain membership rather than the logged-on user's.
        /// Failures are always logged in full and retried on the next call.
        /// </summary>
        private static bool EnsureCurrentComputerDomain()
        {
            if (sCurrentComputerDomain == null)
            {
                var operation = new ActiveDirectoryOperation("ActiveDirectoryUtilities.EnsureCurrentComputerDomain");

                using (var auditor = new AuditedBlock(operation))
                {
                    try
                    {
                        auditor.WriteLine("Fetching the current computer's domain from Active Directory...");
                        sCurrentComputerDomain = Domain.GetComputerDomain();
                        if (sCurrentComputerDomain != null)
                        {
                            auditor.WriteLine("The current computer domain is '{0}'", sCurrentComputerDomain.Name);
                        }
                        else
                        {
                            throw new NullReferenceException("Failed to load the domain object for the current computer");
                        }
                    }
                    catch (Exception ex)
                    {
                        ApplicationLog.WriteFrameworkException(ex, operation);
                    }
                }
            }

            return sCurrentComputerDomain != null;
        }

        /// <summary>
        /// Null when the machine's domain cannot be loaded, for example when it is not joined to a
        /// domain.
        /// </summary>
        public static string CurrentComputerDomainName
        {
            get
            {
                if (EnsureCurrentComputerDomain())
                {
                    return sCurrentComputerDomain.Name;
                }

                return null;
            }
        }
        #endregion

        #region "Utility" Methods
        /// <summary>
        /// Escapes backslash, parentheses and forward slash, and '*' unless escapeStar is false, as
        /// a backslash plus two hex digits. Backslash must go first, or the \28 written for '('
        /// would become \5C28. Example: "a*(b)" gives "a\2a\28b\29"; with escapeStar false it gives
        /// "a*\28b\29", so '*' stays a wildcard. Null, empty or whitespace-only terms come back
        /// unchanged.
        /// </summary>
        public static string EscapeLdapFilterTerm(string term, bool escapeStar = true)
        {
            // Escapes the characters that are special in an LDAP filter value (see RFC 2254)

            var returnValue = term;

            if (!returnValue.IsNullOrWhiteSpace())
            {
                returnValue = returnValue.Replace(@"\", @"\5C"); // Backslash -> do first!

                // If doing a substring search, then some asterisk searches are wanted!
                if (escapeStar)
                {
                    returnValue = returnValue.Replace("*", @"\2a");
                }

                returnValue = returnValue.Replace("(", @"\28");
                returnValue = returnValue.Replace(")", @"\29");
                returnValue = returnValue.Replace("/", @"\2f");
            }

            return returnValue;
        }

        public static string EscapeDistinguishedName(string dn)
        {
            // A forward slash in a distinguished name must be escaped when used in an LDAP path

            var returnValue = dn;

            if (!returnValue.IsNullOrWhiteSpace())
            {
                returnValue = returnValue.Replace("/", @"\/");
            }

            return returnValue;
        }
        #endregion

        #region "Object - Specific" Methods
        /// <summary>
        /// Builds an exact sAMAccountName filter for a user, group or computer name (computer
        /// accounts end in "$"). Other object types give null.
        /// </summary>
        public static string BuildFilterFromName(string objectName, DomainObjectDetails.ObjectType type)
        {
            // Escape the name
            var sAMAccountName = EscapeLdapFilterTerm(objectName);

            // Users and groups match sAMAccountName exactly as escaped, so a '*' in the name is
            // matched literally.
            if (type == DomainObjectDetails.ObjectType.User || type == DomainObjectDetails.ObjectType.Group)
            {
                return "(sAMAccountName=" + sAMAccountName + ")";
            }
            else if (type == DomainObjectDetails.ObjectType.Computer)
            {
                return "(sAMAccountName=" + sAMAccountName.EnsureEndsWith("$") + ")";
            }
            else
            {
                // Any other object type gives null, so callers must check before searching.
                return null;
            }
        }

        /// <summary>
        /// Public entry point: full properties and entry/exit logging.
        /// </summary>
        public static ADDomainObjectBase GetObjectFromDistinguishedName(string distinguishedName)
        {
            return GetObjectFromDistinguishedName(distinguishedName: distinguishedName, corePropertiesOnly: false, recordEntryExit: true);
        }

        // This is a user or group - i.e. a domain object - if something else comes through (like an OU) then it will return null
        internal static ADDomainObjectBase GetObjectFromDistinguishedName(string distinguishedName, bool corePropertiesOnly, bool recordEntryExit)
        {
            // Tries the ADUser cache, then the ADGroup cache, and only then binds to the DN and
            // reads it with a base-scope search. A blank DN gives null without any lookup.
            ADDomainObjectBase returnValue = null;

            var operation = new ActiveDirectoryOperation("ActiveDirectoryUtilities.GetObjectFromDistinguishedName", recordEntryExit);
            using (var auditor = new AuditedBlock(operation))
            {

                if (!distinguishedName.IsNullOrWhiteSpace())
                {

                    auditor.WriteLine("Loading object from DN '{0}'...", distinguishedName);

                    if (returnValue == null)
                    {
                        returnValue = ADUser.GetFromCache(distinguishedName: distinguishedName, reportTo: auditor);
                    }

                    if (returnValue == null)
                    {
                        returnValue = ADGroup.GetFromCache(distinguishedName: distinguishedName, reportTo: auditor);
                    }

                    if (returnValue == null)
                    {
                        using (var entry = BuildEntryFromDistinguishedName(distinguishedName))
                        {
                            var propertiesToLoad = GetCombinedPropertiesToLoad(corePropertiesOnly: corePropertiesOnly);
                            // A base scope with no filter reads only the bound object itself, and
                            // the combined attribute list lets it become either a user or a group.
                            using (var searcher = new DirectorySearcher(searchRoot: entry, filter: null, propertiesToLoad: propertiesToLoad, scope: SearchScope.Base))
                            {
                                var activeDirectoryObject = searcher.FindOneWithRetry(null);
                                if (activeDirectoryObject != null)
                                {
                                    var pullParentAndGroupMembershipInformation = !corePropertiesOnly;
                                    // Membership and parent information are loaded only when more
                                    // than the core properties were requested.
                                    returnValue = ADDomainObjectBase.GetObjectFromSearchResult(activeDirectoryObject, pullParentAndGroupMembershipInformation, propertiesToLoad, auditor);
                                }
                            }
                        }
                    }

                }

            }

            return returnValue;
        }
        #endregion

        #region "Methods for Objects in a Collection" Methods
        /// <summary>
        /// Loads many objects by DN. The DNs are grouped by the domain named in their DC
        /// components, then each domain's root is searched in blocks of
        /// LOAD_DOMAIN_OBJECTS_BLOCK_SIZE DNs, one OR filter per block. Progress grows by the
        /// objects each block returns, and cancellation is checked after every block; a cancel
        /// discards everything and returns null. progress must be non-null once a block returns
        /// objects.
        /// </summary>
        internal static List<ADDomainObjectBase> GetObjectsFromDistinguishedNames(IEnumerable<string> distinguishedNames, bool corePropertiesOnly, ProgressTracker progress)
        {

            List<ADDomainObjectBase> returnValue = null;

            using (var auditor = new AuditedBlock(new ActiveDirectoryOperation("ActiveDirectoryUtilities.GetObjectsFromDistinguishedNames")))
            {

                // Group the distinguished names by domain so each domain can be searched from its own root
                var split = new Dictionary<string, List<string>>();

                var count = 0;
                foreach (var distinguishedName in distinguishedNames)
                {

                    // A DN without ",DC=" gives a null domain name, which the dictionary rejects
                    // with ArgumentNullException, so every DN must carry its domain components.
                    var domainName = GetDomainNameFromDistinguishedName(distinguishedName);

                    // Keys are compared case-sensitively, so the same domain written in different
                    // case forms two groups.
                    if (split.ContainsKey(domainName))
                    {
                        split[domainName].Add(distinguishedName);
                    }
                    else
                    {
                        var newDomain = new List<string>();
                        newDomain.Add(distinguishedName);
                        split.Add(domainName, newDomain);
                    }

                    count++;

                }

                if (count != 0)
                {
                    auditor.WriteLine("There are a total of {0:#,##0} object(s) to load across {1:#,##0} domain(s)", count, split.Count);
                }
                else
                {
                    auditor.WriteLine("There are no objects to load");
                }

                // Sized to the DN count, the most objects that can come back if each DN matches
                // once.
                returnValue = new List<ADDomainObjectBase>(count);

                var searchConfig = ADSearchConfiguration.LDAP;
                foreach (var group in split)
                {
                    var domain = group.Key;
                    var distinguishedNamesInDomain = group.Value;

                    auditor.WriteLine("Loading a total of {0:#,##0} objects from domain '{1}'...", distinguishedNamesInDomain.Count, domain);

                    var cancelled = false;
                    // One root entry per domain is shared by all of that domain's blocks.
                    using (var rootEntry = new DirectoryEntry(path: searchConfig.GetRootPath(domain, auditor)))
                    {
                        var dnSubset = new List<string>(Constants.LOAD_DOMAIN_OBJECTS_BLOCK_SIZE);
                        for (int i = 0; i < distinguishedNamesInDomain.Count; i++)
                        {

                            dnSubset.Add(distinguishedNamesInDomain[i]);

                            var lastElement = (i == distinguishedNamesInDomain.Count - 1);
                            // Example with block size 100 and 250 DNs: blocks load at i = 99, 199
                            // and 249 (the last element) and are logged as objects 1 to 100, 101
                            // to 200 and 201 to 250.
                            if (dnSubset.Count == Constants.LOAD_DOMAIN_OBJECTS_BLOCK_SIZE || lastElement)
                            {

                                var endIndex = i + 1;
                                // startIndex is one-based: endIndex 250 minus a 50-DN block plus 1
                                // gives 201.
                                var startIndex = endIndex - dnSubset.Count + 1;

                                auditor.WriteLine("Loading objects {0:#,##0} to {1:#,##0}...", startIndex, endIndex);
                                var result = GetObjectsFromDistinguishedNames(rootEntry, dnSubset, corePropertiesOnly, recordEntryExit: false);
                                if (result != null)
                                {
                                    returnValue.AddRange(result);
                                    // Progress grows by objects actually loaded, which can be
                                    // fewer than the block's DNs.
                                    progress.IncrementObjectsCompleted(result.Count);
                                }

                                // The block list is reused, so it is cleared once the search has
                                // finished with it.
                                dnSubset.Clear();

                                // Checked after every block, so a cancel takes effect within at
                                // most one more block.
                                cancelled = ShouldCancelQuery(ActiveDirectoryCancellableQuery.PopulatingObjectCollection, progress);
                                if (cancelled)
                                {
                                    break;
                                }

                            }
                        }
                    }

                    // The inner break only leaves the block loop; this second check stops the
                    // domain loop and discards objects from every domain already loaded.
                    if (cancelled)
                    {
                        returnValue.Clear();
                        returnValue = null;
                        break;
                    }
                }

            }

            return returnValue;
        }

        /// <summary>
        /// Runs one subtree search from rootEntry whose filter ORs an exact distinguishedName match
        /// for each DN; two DNs give (|(distinguishedName=A)(distinguishedName=B)), each escaped.
        /// Returns the objects found, which may be fewer than the DNs when some are missing or are
        /// not users or groups. Returns null when the searcher gives no collection.
        /// </summary>
        private static List<ADDomainObjectBase> GetObjectsFromDistinguishedNames(DirectoryEntry rootEntry, List<string> distinguishedNames, bool corePropertiesOnly, bool recordEntryExit)
        {
            List<ADDomainObjectBase> returnValue = null;

            using (var auditor = new AuditedBlock(new ActiveDirectoryOperation("ActiveDirectoryUtilities.GetObjectsFromDistinguishedNames", recordEntryExit)))
            {
                string filter = null;

                // In the filter string, the special characters asterisk (*), parenthesis ( and ), and backslash (\) must be escaped

                auditor.WriteLine("Loading objects from {0:#,##0} distinguished name(s):", distinguishedNames.Count);

                var filterBuilder = new StringBuilder("(|");
                foreach (var distinguishedName in distinguishedNames)
                {
                    filterBuilder.Append("(distinguishedName=");

                    // Escaping keeps each match exact. A backslash already in a DN, as in "\,", is
                    // sent as "\5C," and still matches the stored value.
                    var escapedFilter = EscapeLdapFilterTerm(distinguishedName);
                    filterBuilder.Append(escapedFilter);

                    filterBuilder.Append(")");

                    auditor.WriteLine("  => {0}", distinguishedName);
                }

                filterBuilder.Append(")");
                filter = filterBuilder.ToString();

                // Combined user and group attributes, since a block may mix both kinds.
                var propertiesToLoad = GetCombinedPropertiesToLoad(corePropertiesOnly: corePropertiesOnly);
                var resultsLoaded = 0;
                using (var searcher = new DirectorySearcher(searchRoot: rootEntry, filter: filter, propertiesToLoad: propertiesToLoad, scope: SearchScope.Subtree))
                {

                    // No limit and no configuration are passed; a block holds at most
                    // LOAD_DOMAIN_OBJECTS_BLOCK_SIZE DNs.
                    using (var results = searcher.FindAllWithRetry(0, null))
                    {

                        if (results != null)
                        {

                            returnValue = new List<ADDomainObjectBase>();

                            var pullParentAndGroupMembershipInformation = !corePropertiesOnly;
                            foreach (SearchResult result in results)
                            {
                                // Counts every result returned, including those that produce no
                                // object, for the log comparison below.
                                resultsLoaded++;
                                var domainObject = ADDomainObjectBase.GetObjectFromSearchResult(result: result,
                                                                                                fullyPopulated: pullParentAndGroupMembershipInformation,
                                                                                                loadedProperties: propertiesToLoad,
                                                                                                auditedBlock: auditor);
                                if (domainObject != null)
                                {
                                    returnValue.Add(domainObject);
                                }

                            }

                        }
                        else
                        {

                            // -1 marks that no collection came back, which keeps that case apart
                            // from an empty result in the log below.
                            resultsLoaded = -1;

                        }

                    }

                }

                // Checked first because returnValue is null in that case, and reading Count would
                // throw.
                if (resultsLoaded == -1)
                {
                    auditor.WriteLine("ERROR: The DirectorySearcher.FindAll() method returned null");
                }
                else if (returnValue.Count != distinguishedNames.Count)
                {
                    // A mismatch is only logged; the partial list is still returned.
                    auditor.WriteLine("ERROR: Do not load the expected number of objects (expected = {0:#,##0}, results = {1:#,##0}, loaded = {2:#,##0})", distinguishedNames.Count, resultsLoaded, returnValue.Count);
                }
                else
                {
                    auditor.WriteLine("Loaded {0:#,##0} object(s)", returnValue.Count);
                }

            }

            return returnValue;
        }
        #endregion

        #region "Methods for Distinguished Names or Load Path Strings" Methods
        /// <summary>
        /// Example: "DC=corp,DC=test" becomes "DC=corp.test" after the replace and "corp.test"
        /// after the leading "DC=" is removed. The replace ignores case, so ",dc=" is handled too.
        /// Blank input gives null.
        /// </summary>
        public static string GetDomainNameFromDefaultNamingContext(string defaultNamingContext)
        {
            string returnValue = null;

            if (!defaultNamingContext.IsNullOrWhiteSpace())
            {
                // Turn ",DC=" separators into dots and drop the leading "DC="
                returnValue = sInsideDCReplacer.Replace(defaultNamingContext, ".").RemoveLeading("DC=", false);
            }

            return returnValue;
        }

        /// <summary>
        /// Finds the first ",DC=" and converts everything after its comma. Example:
        /// "CN=X,OU=Staff,DC=corp,DC=test" yields "DC=corp,DC=test" and then "corp.test". A DN with
        /// no ",DC=", or a blank one, gives null.
        /// </summary>
        public static string GetDomainNameFromDistinguishedName(string distinguishedName)
        {
            string returnValue = null;

            if (!distinguishedName.IsNullOrWhiteSpace())
            {
                // Dev note: no limit to the number of DC sub-domains or their meaning
                var match = sInsideDCReplacer.Match(distinguishedName);
                if (match.Success)
                {
                    // Skip the leading comma so that the DC= component of the name is kept
                    returnValue = GetDomainNameFromDefaultNamingContext(distinguishedName.Substring(match.Index + 1));
                }
            }

            return returnValue;
        }
        #endregion

        #region "Diagnosing Incomplete Data" Methods
        /// <summary>
        /// Determines if data from a domain is available from the Global Catalog of the current forest.
        /// </summary>
        /// <param name="domainName">The name of the domain to be searched.</param>
        public static TripleState IsAvailableFromGlobalCatalogServer(string domainName)
        {

            // Yes when the current forest's Global Catalog server sits in the domain itself or
            // replicates a partition whose DC= name converts to that domain. No when no
            // replication neighbour matches. Unknown for a blank name or any failure, including a
            // name that cannot be resolved. Only the Global Catalog found first is consulted.
            var returnValue = TripleState.Unknown;

            if (!domainName.IsNullOrWhiteSpace())
            {
                var operation = new ActiveDirectoryOperation("ActiveDirectoryUtilities.IsAvailableFromGlobalCatalogServer");

                using (var auditor = new AuditedBlock(operation))
                {

                    try
                    {

                        // Resolving first lets the comparisons below use the directory's domain
                        // name, ignoring case.
                        var actualDomainName = GetResolvedDomainName(domainName, true);
                        if (!String.IsNullOrEmpty(actualDomainName))
                        {
                            auditor.WriteLine("Determining if objects in domain '{0}' can be found in the Global Catalog...", actualDomainName);
                        }
                        else
                        {
                            throw new NullReferenceException($"Failed to resolve domain name '{domainName}'");
                        }

                        // Get the current forest 
                        using (var forest = Forest.GetCurrentForest())
                        {
                            if (forest != null)
                            {
                                auditor.WriteLine("The current forest is '{0}' ({1})", forest.Name, forest.ForestMode);
                            }
                            else
                            {
                                throw new NullReferenceException("Unable to determine the current forest");
                            }

                            // Get the global catalog for the current forest
                            using (var globalCatalog = forest.FindGlobalCatalog())
                            {
                                if (globalCatalog != null)
                                {
                                    auditor.WriteLine("The Global Catalog server is '{0}' ({1})", globalCatalog.Name, globalCatalog.OSVersion);
                                }
                                else
                                {
                                    throw new NullReferenceException("Unable to determine the global catalog for the current forest");
                                }

                                // Are we searching this domain?
                                var gcDomainname = globalCatalog.Domain.Name;
                                // The Global Catalog's own domain is always present in it, so no
                                // neighbour check is needed.
                                if (actualDomainName.Equals(gcDomainname, StringComparison.OrdinalIgnoreCase))
                                {
                                    // Yes - no problems
                                    auditor.WriteLine("The Global Catalog resides in the specified domain");
                                    returnValue = TripleState.Yes;
                                    // Returning inside the try still runs the finally, so the
                                    // audit records Yes.
                                    return returnValue;
                                }
                                else
                                {

                                    // We're not searching this domain - find all the replication neighbors

                                    var neighbors = globalCatalog.GetAllReplicationNeighbors();
                                    if (neighbors != null)
                                    {
                                        auditor.WriteLine("Found {0} replication neighbour(s):", neighbors.Count);
                                        foreach (ReplicationNeighbor neighbor in neighbors)
                                        {
                                            auditor.WriteLine("  => {0} (source: {1})", neighbor.PartitionName, neighbor.SourceServer);
                                        }
                                    }
                                    else
                                    {
                                        throw new NullReferenceException("Unable to replication neighbours from the global catalog for the current forest");
                                    }

                                    // See if the domain name of any of the neighbors is equal to the one we were given
                                    returnValue = TripleState.No;

                                    // No is the starting answer, kept unless some neighbour's
                                    // partition matches the domain.
                                    foreach (ReplicationNeighbor neighbor in neighbors)
                                    {
                                        // Only partitions named from DC= components are compared;
                                        // names such as CN=Configuration,... are skipped.
                                        if (neighbor.PartitionName.StartsWith("DC=", StringComparison.OrdinalIgnoreCase))
                                        {
                                            var neighborDomainName = GetDomainNameFromDefaultNamingContext(neighbor.PartitionName);
                                            if (actualDomainName.Equals(neighborDomainName, StringComparison.OrdinalIgnoreCase))
                                            {
                                                returnValue = TripleState.Yes;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        ApplicationLog.WriteFrameworkException(ex, operation);
                        // Any failure, including the ones thrown on purpose above, ends in
                        // Unknown.
                        returnValue = TripleState.Unknown;
                    }
                    finally
                    {
                        auditor.SetReturnValue(returnValue);
                    }
                }
            }

            return returnValue;
        }
        #endregion

        #region "Entries, Paths and Caching" Methods
        /// <summary>
        /// Converts a directory Integer8 value to a long. Null gives 0. A COM object is read
        /// through its HighPart and LowPart properties by late binding, a byte array is read
        /// little-endian, and anything else goes through Convert.ToInt64. release frees the COM
        /// wrapper after both halves are read, so the caller must not use that object again.
        /// </summary>
        internal static long ConvertInteger8Value(object value, bool release)
        {
            if (value == null)
            {
                return 0L;
            }

            if (Marshal.IsComObject(value))
            {
                var type = value.GetType();
                var lowPart = Convert.ToInt64(type.InvokeMember("LowPart", BindingFlags.GetProperty, null, value, null));
                var highPart = Convert.ToInt64(type.InvokeMember("HighPart", BindingFlags.GetProperty, null, value, null));
                if (release)
                {
                    // The wrapper is released only after both properties have been read.
                    Marshal.ReleaseComObject(value);
                }
                // Example: HighPart 1 and LowPart 5 give 4294967301. LowPart is read as a signed
                // int, so only its low 32 bits are kept and it is added as an unsigned value.
                return (highPart << 32) + (lowPart & 0xFFFFFFFFL);
            }

            var bytes = value as byte[];
            if (bytes != null)
            {
                long returnValue = 0L;
                for (int i = 0; i < bytes.Length; i++)
                {
                    // Little-endian: byte i is worth 256 to the power i. Example: bytes 0x01, 0x02
                    // give 1 + 2 × 256 = 513.
                    returnValue += (long)bytes[i] << (8 * i);
                }
                return returnValue;
            }

            // Numbers and numeric strings are converted directly; other types make Convert throw.
            return Convert.ToInt64(value);
        }

        /// <summary>
        /// Binds with the calling process's security context. Callers own the entry and dispose it
        /// in using blocks.
        /// </summary>
        internal static DirectoryEntry BuildEntry(string path)
        {
            return new DirectoryEntry(path);
        }

        /// <summary>
        /// The caller owns the returned entry and must dispose it.
        /// </summary>
        internal static DirectoryEntry BuildEntryFromDistinguishedName(string distinguishedName)
        {
            var escapedDistinguishedName = EscapeDistinguishedName(distinguishedName);
            return new DirectoryEntry("LDAP://" + escapedDistinguishedName);
        }

        /// <summary>
        /// Splits an address-list path on single backslashes, keeping doubled backslashes as one
        /// literal backslash. Example: "List\Sub\\Part" becomes "List" and "Sub\Part". A tab
        /// already in the path also acts as a separator.
        /// </summary>
        public static string[] SplitObjectPath(string path)
        {
            if (path == null)
            {
                throw new ArgumentNullException(nameof(path));
            }

            // Single backslashes separate the parts; double backslashes are literal backslashes
            path = path.Replace(@"\", "\t");
            path = path.Replace("\t\t", @"\");
            var separators = new[] { "\t" };
            // None keeps empty parts, so a trailing backslash gives a final empty element.
            return path.Split(separators, StringSplitOptions.None);
        }

        /// <summary>
        /// Turns on the user and group caches that GetObjectFromDistinguishedName reads before
        /// querying the directory.
        /// </summary>
        public static void EnableCaching()
        {
            ADUser.EnableCaching();
            ADGroup.EnableCaching();
        }

        /// <summary>
        /// Turns both caches off, group first, the reverse of EnableCaching.
        /// </summary>
        public static void DisableCaching()
        {
            ADGroup.DisableCaching();
            ADUser.DisableCaching();
        }
        #endregion

        /// <summary>
        /// Passed to CancelQuery handlers. Cancel starts false and every handler sees the same
        /// instance, so the value left after the last handler runs is what ShouldCancelQuery
        /// returns.
        /// </summary>
        public class CancelQueryEventArgs : EventArgs
        {
            internal CancelQueryEventArgs(ActiveDirectoryCancellableQuery query, ProgressTracker progress)
            {
                this.Query = query;
                this.Progress = progress;
                this.Cancel = false;
            }

            public ActiveDirectoryCancellableQuery Query { get; }
            public ProgressTracker Progress { get; }
            public bool Cancel { get; set; }
        }

        public delegate void CancelQueryEventHandler(object sender, CancelQueryEventArgs e);

        /// <summary>
        /// A static event, so a subscription affects every query in the process until it is
        /// removed.
        /// </summary>
        public static event CancelQueryEventHandler CancelQuery;

        internal static void OnCancelQuery(CancelQueryEventArgs e)
        {
            // Static, so handlers get a null sender. The null-conditional invoke reads the
            // delegate once, so unsubscribing during the call cannot cause a null call.
            CancelQuery?.Invoke(null, e);
        }

        internal static bool ShouldCancelQuery(ActiveDirectoryCancellableQuery query)
        {
            return ShouldCancelQuery(query, null);
        }

        /// <summary>
        /// With no subscribers Cancel stays false, so queries never cancel.
        /// </summary>
        internal static bool ShouldCancelQuery(ActiveDirectoryCancellableQuery query, ProgressTracker progress)
        {
            var e = new CancelQueryEventArgs(query, progress);
            OnCancelQuery(e);
            return e.Cancel;
        }

        #region "Vars" Declarations
        /// <summary>
        /// Loaded on first successful use by EnsureCurrentUserDomain and kept for the rest of the
        /// process.
        /// </summary>
        private static Domain sCurrentUserDomain = null;
        /// <summary>
        /// Loaded on first successful use by EnsureCurrentComputerDomain and kept for the rest of
        /// the process.
        /// </summary>
        private static Domain sCurrentComputerDomain = null;

        /// <summary>
        /// Shared by the DN and naming-context helpers; IgnoreCase lets ",dc=" match as well.
        /// </summary>
        private static readonly Regex sInsideDCReplacer = new Regex(",DC=", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        /// <summary>
        /// Read and written only under sKnownDomainNamesLock; null means not yet loaded.
        /// </summary>
        private static ReadOnlyCollection<string> sKnownDomainNames = null;
        private static readonly object sKnownDomainNamesLock = new object();
        /// <summary>
        /// Filtered known-domain list built once by GetKnownDomains, also guarded by
        /// sKnownDomainNamesLock.
        /// </summary>
        private static ReadOnlyCollection<string> sKnownDomainNamesFiltered = null;

        /// <summary>
        /// Each cache dictionary is locked on itself by the one method that uses it. Keys are
        /// lower-cased names, and the naming-context caches also use the fixed current-user key for
        /// blank names.
        /// </summary>
        private static readonly Dictionary<string, string> sDomainNameCache = new Dictionary<string, string>();
        private static readonly Dictionary<string, string> sDefaultNamingContextCache = new Dictionary<string, string>();
        private static readonly Dictionary<string, string> sConfigurationNamingContextCache = new Dictionary<string, string>();

        /// <summary>
        /// Keyed by the lower-cased resolved domain name; only successful lookups are stored.
        /// </summary>
        private static readonly Dictionary<string, SecurityIdentifier> sDomainSidCache = new Dictionary<string, SecurityIdentifier>();
        private static readonly Dictionary<string, string> sDomainNETBIOSNameCache = new Dictionary<string, string>();

        /// <summary>
        /// One unit of work for the all-domains searches: the domain to search plus the shared
        /// filter, filtering configuration, per-domain limit, property choice and progress tracker.
        /// Its properties are fixed at construction.
        /// </summary>
        private class SearchKnownDomain
        {
            internal SearchKnownDomain(string domainName, string filter, ADFilteringConfiguration filterConfiguration, int limit, bool corePropertiesOnly, ProgressTracker progress)
            {
                this.DomainName = domainName;
                this.Filter = filter;
                this.FilterConfiguration = filterConfiguration;
                this.Limit = limit;
                this.CorePropertiesOnly = corePropertiesOnly;
                this.Progress = progress;
            }

            public string DomainName { get; }
            public string Filter { get; }
            public ADFilteringConfiguration FilterConfiguration { get; }
            public int Limit { get; }
            public bool CorePropertiesOnly { get; }
            public ProgressTracker Progress { get; }
        }

        private class GetObjectFromSearchResultArgs
        {
            internal GetObjectFromSearchResultArgs(SearchResult result, ADFilteringConfiguration filterConfiguration, bool isFullyPopulated, string[] loadedProperties, ProgressTracker progress)
            {
                this.Result = result;
                this.FilterConfiguration = filterConfiguration;
                this.IsFullyPopulated = isFullyPopulated;
                this.LoadedProperties = loadedProperties;
                this.Progress = progress;
            }

            public SearchResult Result { get; }
            public ADFilteringConfiguration FilterConfiguration { get; }
            public bool IsFullyPopulated { get; }
            public string[] LoadedProperties { get; }
            public ProgressTracker Progress { get; }
        }
        #endregion

        #region "Constant" Declarations
        internal static class Constants
        {

            internal const string LDAP_PROTOCOL = "LDAP://";
            internal const string GLOBAL_CATALOG_PROTOCOL = "GC://";
            /// <summary>
            /// Number of DNs per OR filter when loading objects by DN; 250 DNs load as blocks of
            /// 100, 100 and 50.
            /// </summary>
            internal const int LOAD_DOMAIN_OBJECTS_BLOCK_SIZE = 100;
            /// <summary>
            /// Cache key used for naming-context lookups when the domain name is blank.
            /// </summary>
            internal const string KEY_CURRENT_USER_DOMAIN_NAME = "current-user";
            internal const string START_DC_IDENTIFIER = "DC=";
            internal const string INSIDE_DC_IDENTIFIER = ",DC=";
            internal const string OBJECT_CLASS_PROPERTY_NAME = "objectClass";
            /// <summary>
            /// Keyword value that marks an SCP entry as a URL in the Exchange discovery search.
            /// </summary>
            internal const string SCP_URL_GUID = "77378F46-2C66-4aa9-A6A6-3E7A48B19596";
            /// <summary>
            /// Keyword value that marks an SCP entry as a pointer to another LDAP location in the
            /// Exchange discovery search.
            /// </summary>
            internal const string SCP_PTR_GUID = "67661d7F-8FC4-4fa7-BFAC-E1D7794C1F68";
        }
        #endregion
    }
}
