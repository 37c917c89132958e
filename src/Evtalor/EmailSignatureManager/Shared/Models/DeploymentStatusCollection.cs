/*
 * Holds deployment status records loaded from a data reader, saves them through a change manager,
 * hands out sorted copies or sorts itself by name, and summarises per-user outcomes into a
 * Statistics snapshot. The reader constructor consumes every row; in safe mode a row that fails to
 * build is dropped and loading continues. The three-argument Save can mark every item active
 * before delegating to the base save. Statistics walks the collection once, classifying each
 * record's overall result and, independently, whether its service and agent results were errors.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Evtalor.DataAccessShared;
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.Enumerations;

namespace Evtalor.EmailSignatureManager.Shared.Models
{
    public class DeploymentStatusCollection : DataObjectCollectionBase<DeploymentStatus, string>
    {
        internal DeploymentStatusCollection()
        {
        }

        internal DeploymentStatusCollection(int capacity)
            : base(capacity)
        {
        }

        internal DeploymentStatusCollection(IDataReader reader, bool safeMode)
        {
            // Loops until the reader has no more rows, so the reader is left past its last row
            // when the constructor returns.
            while (reader.Read())
            {
                if (safeMode)
                {
                    // Any exception from building or adding the item is swallowed, so only that
                    // row is skipped; the collection ends up with just the rows that loaded.
                    try
                    {
                        var item = new DeploymentStatus(reader, true);
                        ProtectedAdd(item);
                    }
                    catch
                    {
                    }
                }
                else
                {
                    // Outside safe mode the first row that fails to build propagates out of the
                    // constructor, so no partial collection is returned.
                    var item = new DeploymentStatus(reader, false);
                    ProtectedAdd(item);
                }
            }
        }

        /// <summary>
        /// Keeps the base signature and never forces items active.
        /// </summary>
        internal override bool Save(DataChangeManager manager, bool forceSaveAll = false)
        {
            return Save(manager, forceSaveAll, false);
        }

        internal bool Save(DataChangeManager manager, bool forceSaveAll, bool markAllAsActive)
        {
            // The flags are set before base.Save runs, so the save sees every item as active.
            if (markAllAsActive)
            {
                mItems.ForEach(x => x.Active = true);
            }

            return base.Save(manager, forceSaveAll);
        }

        /// <summary>
        /// Works on a copy, so the collection's own order is untouched; names go through
        /// string.CompareTo (current culture), with none of the null or blank handling that
        /// CompareNames gives Sort.
        /// </summary>
        public List<DeploymentStatus> GetAlphabeticalList()
        {
            var statusList = new List<DeploymentStatus>(mItems);
            statusList.Sort((x, y) => x.Name.CompareTo(y.Name));

            return statusList;
        }

        /// <summary>
        /// Copy ordered by ascending Id; the collection itself keeps its order.
        /// </summary>
        public List<DeploymentStatus> GetOrderedList()
        {
            var statusList = new List<DeploymentStatus>(mItems);
            statusList.Sort((x, y) => x.Id.CompareTo(y.Id));

            return statusList;
        }

        /// <summary>
        /// Sorts the collection's own list in place; if the comparison throws, List.Sort raises
        /// InvalidOperationException, which is logged, and the order is whatever the sort left.
        /// </summary>
        internal void Sort()
        {
            try
            {
                mItems.Sort(CompareNames);
            }
            catch (Exception ex)
            {
                ApplicationLog.WriteFrameworkException(ex);
            }
        }

        /// <summary>
        /// Puts null items first, then items whose names are null, empty or whitespace, then the
        /// rest by culture-aware name. Example: [null, "B", "  ", "A"] sorts to null, "  ", "A",
        /// "B".
        /// </summary>
        private static int CompareNames(DeploymentStatus x, DeploymentStatus y)
        {
            if (x == null && y == null) 
                return 0;

            if (x == null && y != null) 
                return -1;

            if (x != null && y == null) 
                return 1;

            var xIsBlank = string.IsNullOrWhiteSpace(x.Name);
            var yIsBlank = string.IsNullOrWhiteSpace(y.Name);

            if (xIsBlank && yIsBlank) 
                return 0;

            if (xIsBlank && !yIsBlank)
                return -1;

            if (!xIsBlank && yIsBlank)
                return 1;

            return x.Name.CompareTo(y.Name);
        }

        /// <summary>
        /// Counts are taken when called; later changes to the collection do not update a returned
        /// snapshot.
        /// </summary>
        public Statistics GetStatistics()
        {
            return new Statistics(this);
        }

        /// <summary>
        /// Returns Unknown when details are null, never deployed (MinValue) or without a version;
        /// True only when deployed within the last period days of local time and older than
        /// currentVersion; otherwise False. Example: period 7, deployed 3 days ago with 1.2 against
        /// 1.3 gives True; deployed 10 days ago gives False.
        /// </summary>
        private static TripleState IsOutOfDate(Version currentVersion, DeploymentStatusDetails details, int period)
        {
            var result = TripleState.Unknown;

            if (details != null && details.WhenDeployed != DateTime.MinValue && details.ExecutableVersion != null)
            {
                if ((DateTime.Now - details.WhenDeployed).TotalDays <= period && details.ExecutableVersion < currentVersion)
                {
                    result = TripleState.True;
                }
                else
                {
                    result = TripleState.False;
                }
            }

            return result;
        }

        public class Statistics
        {
            internal Statistics(DeploymentStatusCollection collection)
            {
                // Every record adds one to TotalUsers and exactly one of ExcludedUsers,
                // SkippedUsers, LicencesUsed or UnlicensedUsers, so those four always sum to
                // TotalUsers.
                foreach (var ds in collection)
                {
                    TotalUsers++;

                    var overallResult = ds.OverallResult;

                    if (overallResult == DeploymentStatusResult.OK)
                    {
                        LicencesUsed++;
                    }
                    else if (overallResult == DeploymentStatusResult.Excluded)
                    {
                        ExcludedUsers++;
                    }
                    else if (overallResult == DeploymentStatusResult.Skipped)
                    {
                        SkippedUsers++;
                    }
                    else
                    {
                        // Any result other than OK, Excluded or Skipped counts as an error; only
                        // LicenseExceeded counts as unlicensed, so other errored users still add
                        // to LicencesUsed.
                        UsersWithErrors++;

                        if (overallResult == DeploymentStatusResult.LicenseExceeded)
                        {
                            UnlicensedUsers++;
                        }
                        else
                        {
                            LicencesUsed++;
                        }
                    }

                    // Service and agent errors are judged from their own results, not the overall
                    // one; Error, InvalidLicense and LicenseExceeded all count.
                    var isServiceError = false;
                    var isAgentError = false;

                    if (ds.HasServiceResult)
                    {
                        isServiceError =
                            ds.ServiceResult.Result == DeploymentStatusResult.Error ||
                            ds.ServiceResult.Result == DeploymentStatusResult.InvalidLicense ||
                            ds.ServiceResult.Result == DeploymentStatusResult.LicenseExceeded;
                    }

                    if (ds.HasAgentResult)
                    {
                        isAgentError =
                            ds.AgentResult.Result == DeploymentStatusResult.Error ||
                            ds.AgentResult.Result == DeploymentStatusResult.InvalidLicense ||
                            ds.AgentResult.Result == DeploymentStatusResult.LicenseExceeded;
                    }
                    else if (overallResult == DeploymentStatusResult.OK)
                    {
                        // Counted only when the overall result is OK and no agent result exists.
                        UsersWithoutAgentLog++;
                    }

                    // Each record adds to at most one of the three error counters, with the
                    // combined case taking precedence.
                    if (isServiceError && isAgentError)
                    {
                        ServiceAndAgentErrors++;
                    }
                    else if (isServiceError)
                    {
                        ServiceErrors++;
                    }
                    else if (isAgentError)
                    {
                        AgentErrors++;
                    }
                }
            }

            public uint TotalUsers { get; }
            public uint ExcludedUsers { get; }
            public uint SkippedUsers { get;  }
            public uint UsersWithErrors { get; }
            public uint ServiceErrors { get; }
            public uint AgentErrors { get; }
            public uint ServiceAndAgentErrors { get; }
            public uint UsersWithoutAgentLog { get; }
            /// <summary>
            /// Includes OK records plus errored records whose overall result is not
            /// LicenseExceeded.
            /// </summary>
            public uint LicencesUsed { get; }
            public uint UnlicensedUsers { get; }
        }
    }
}
