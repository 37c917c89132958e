/*
 * Keeps a List<ADUser> that can be filled from directory search results, optionally keeping only
 * users a filter includes, while counting per-result failures and supporting cancellation. The
 * search-result constructor converts each result, logs whether the user was kept or excluded, and
 * checks for cancellation every 100 results. When a population is cancelled, the list is emptied
 * and CancelledDuringPopulate is raised through SetPopulateErrorCount(-1). AddRange merges partial
 * collections, passing cancellation on and summing error counts. SortAlphabetically and
 * ApplyFilter change the list in place and return the same instance, so calls can be chained.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.DirectoryServices;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.Enumerations;
using Evtalor.RuntimeSupport.ActiveDirectory.Enumerations;

namespace Evtalor.RuntimeSupport.ActiveDirectory
{
  public class ADUserCollection : List<ADUser>
  {
    internal ADUserCollection()
    {
      this.PopulateErrorCount = 0;
      this.CancelledDuringPopulate = false;
    }

    /// <summary>
    /// Only pre-sizes the underlying list; the counters start at zero and not cancelled, the same
    /// as in the parameterless constructor.
    /// </summary>
    private ADUserCollection(int capacity)
      : base(capacity)
    {
      this.PopulateErrorCount = 0;
      this.CancelledDuringPopulate = false;
    }

    public ADUserCollection(ADUser user)
      : this(1)
    {
      this.Add(user);
    }

    /// <summary>
    /// With a filter, each user goes through the filtering Add, so excluded users are dropped one
    /// at a time; without one, the whole sequence is copied in a single AddRange. The capacity is
    /// only a pre-size hint and does not limit the count.
    /// </summary>
    internal ADUserCollection(IEnumerable<ADUser> collection, int capacity, ADFilteringConfiguration filterConfiguration = null)
      : this(capacity)
    {
      if (filterConfiguration != null)
      {
        foreach (ADUser user in collection)
        {
          this.Add(user, filterConfiguration);
        }
      }
      else
      {
        this.AddRange(collection);
      }
    }

    internal ADUserCollection(SearchResultCollection results, ADFilteringConfiguration filterConfiguration, bool fullyPopulated, string[] loadedProperties, ProgressTracker progress, AuditedBlock auditedBlock)
      : this()
    {
      int processed = 0;
      foreach (SearchResult result in results)
      {
        try
        {
          // Any exception while converting or filtering this result is caught below, so one bad
          // entry never stops the rest of the results from loading.
          ADUser user = ADUser.GetUserFromSearchResult(result, fullyPopulated, loadedProperties, true);
          bool added = this.Add(user, filterConfiguration);

          if (progress != null)
          {
            progress.IncrementObjectsCompleted();
          }

          if (auditedBlock != null)
          {
            if (added)
            {
              auditedBlock.WriteLine("Found user '{0}' ({1})", user.FullDescription, user.DistinguishedName);
            }
            else
            {
              auditedBlock.WriteLine("Found user '{0}' ({1}) but they were excluded by the filter", user.FullDescription, user.DistinguishedName);
            }
          }
        }
        catch (Exception ex)
        {
          // Failures are only counted and logged, under the audited operation when there is one,
          // and the loop goes on to the next result.
          ++this.PopulateErrorCount;

          if (auditedBlock != null)
          {
            ApplicationLog.WriteFrameworkException(ex, auditedBlock.Operation);
          }
          else
          {
            ApplicationLog.WriteFrameworkException(ex);
          }
        }
        finally
        {
          // Counting in finally makes failed results count toward the cancellation cadence as well
          // as successful ones.
          ++processed;
        }

        // The check runs after the 100th, 200th and so on result, including failed ones. A set of
        // 99 results is never checked, and a set of 250 is checked twice.
        if ((processed % 100) == 0)
        {
          // check to see if the user has cancelled population
          if (ActiveDirectoryUtilities.ShouldCancelQuery(ActiveDirectoryCancellableQuery.PopulatingObjectCollection, progress))
          {
            if (auditedBlock != null)
            {
              auditedBlock.WriteLine("WARNING: Populating this collection has been cancelled; it will be cleared and the 'CancelledDuringPopulate' property set to true");
            }
            this.Clear();
            // -1 is the cancellation sentinel: it zeroes the error count and sets
            // CancelledDuringPopulate, so callers see an empty, cancelled collection rather than a
            // partial one.
            this.SetPopulateErrorCount(-1);
            break;
          }
        }
      }
    }

    public int PopulateErrorCount
    {
      get;
      private set;
    }

    public bool CancelledDuringPopulate
    {
      get;
      private set;
    }

    /// <summary>
    /// Returns whether the user passed the filter, which the populating constructor uses for its
    /// log line. A null filter includes every user.
    /// </summary>
    internal bool Add(ADUser user, ADFilteringConfiguration filterConfiguration)
    {
      bool added = true;

      if (filterConfiguration != null)
      {
        added = filterConfiguration.IsIncluded(user);
      }

      if (added == true)
      {
        this.Add(user);
      }
      return added;
    }

    /// <summary>
    /// A cancelled source cancels and empties this collection too. Once this collection is
    /// cancelled, later merges are ignored, so a cancellation is never hidden by data that arrives
    /// after it.
    /// </summary>
    internal void AddRange(ADUserCollection users)
    {
      if (users.CancelledDuringPopulate == true)
      {
        this.Clear();
        this.SetPopulateErrorCount(-1);
      }
      else
      {
        if (this.CancelledDuringPopulate == false)
        {
          this.AddRange(users as IEnumerable<ADUser>);
          this.PopulateErrorCount += users.PopulateErrorCount;
        }
      }
    }

    /// <summary>
    /// Non-negative values replace the count and -1 marks cancellation; any other negative value is
    /// ignored and changes nothing.
    /// </summary>
    internal void SetPopulateErrorCount(int errorCount)
    {
      if (errorCount >= 0)
      {
        this.PopulateErrorCount = errorCount;
      }
      else if (errorCount == -1)
      {
        this.PopulateErrorCount = 0;
        this.CancelledDuringPopulate = true;
      }
    }

    public ADUserCollection SortAlphabetically()
    {
      // Sorts in place using String.Compare, which is culture-sensitive and orders a null name
      // before any non-null one.
      this.Sort((x, y) =>
      {
        return String.Compare(x.DisplayOrCommonName, y.DisplayOrCommonName);
      });

      return this;
    }

    public ADUserCollection ApplyFilter(ADFilteringConfiguration filterConfiguration)
    {
      if (filterConfiguration != null)
      {
        int user = 0;
        // The index moves forward only when the user is kept, because RemoveAt shifts later items
        // down into the current slot. For [a, b, c] with b excluded, the index goes 0, then 1 (b
        // is removed and c moves into slot 1), then 2, where it stops.
        while (user < this.Count)
        {
          ADUser u = this[user];
          if (filterConfiguration.IsIncluded(u) == true)
          {
            ++user;
          }
          else
          {
            this.RemoveAt(user);
          }
        }
      }
      return this;
    }
  }
}
