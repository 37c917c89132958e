/*
 * Holds a list of directory groups and also records how many search results failed to convert and
 * whether filling the list was cancelled. Groups come in through the constructors or through Add
 * and AddRange, and an optional filter decides which groups are kept. A cancellation clears the
 * list and sets the flag through SetPopulateErrorCount(-1). AddNestedGroups follows group
 * membership recursively, with one shared list of seen identifiers, then merges the result with
 * AddRange, which carries the cancellation and the error counts over.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.ActiveDirectory.Enumerations;

namespace Evtalor.RuntimeSupport.ActiveDirectory
{
	public class ADGroupCollection : List<ADGroup>
	{
		internal ADGroupCollection()
		{
			PopulateErrorCount = 0;
			CancelledDuringPopulate = false;
		}

		private ADGroupCollection(int capacity)
			: base(capacity)
		{
			PopulateErrorCount = 0;
			CancelledDuringPopulate = false;
		}

		public ADGroupCollection(ADGroup group) : this(1)
		{
			Add(group);
		}

		internal ADGroupCollection(IEnumerable<ADGroup> collection, int capacity, ADFilteringConfiguration filterConfiguration = null)
			: this(capacity)
		{
			if (filterConfiguration != null)
			{
				foreach (var group in collection)
					Add(group, filterConfiguration);
			}
			else
			{
				AddRange(collection);
			}
		}

		/// <summary>
		/// Each result is converted, filtered, reported to progress and audited; a result that
		/// throws only raises PopulateErrorCount and is logged, so the loop continues.
		/// </summary>
		internal ADGroupCollection(SearchResultCollection results, ADFilteringConfiguration filterConfiguration,
			bool fullyPopulated, string[] loadedProperties, ProgressTracker progress, AuditedBlock auditedBlock) : this()
		{
			var loopCount = 0;

			foreach (SearchResult result in results)
			{
				try
				{
					var group = ADGroup.GetGroupFromSearchResult(result, fullyPopulated, loadedProperties, true);
					var added = Add(group, filterConfiguration);

					if (progress != null)
						progress.IncrementObjectsCompleted();

					if (auditedBlock != null)
					{
						if (added)
							auditedBlock.WriteLine("Found group '{0}' ({1})", group.DisplayOrCommonName, group.DistinguishedName);
						else
						{
							auditedBlock.WriteLine("Found group '{0}' ({1}) but it was excluded by the filter",
								group.DisplayOrCommonName, group.DistinguishedName);
						}
					}
				}
				catch (Exception exception)
				{
					PopulateErrorCount++;

					if (auditedBlock != null)
						ApplicationLog.WriteFrameworkException(exception, auditedBlock.Operation);
					else
						ApplicationLog.WriteFrameworkException(exception);
				}
				finally
				{
					// Counting in finally means results that failed still count toward the
					// cancellation check below.
					loopCount++;
				}

				// Cancellation is checked only on every 100th result, so a cancel requested after
				// result 150 takes effect at 200.
				if ((loopCount % 100) == 0 && ActiveDirectoryUtilities.ShouldCancelQuery(ActiveDirectoryCancellableQuery.PopulatingObjectCollection, progress))
				{
					if (auditedBlock != null)
						auditedBlock.WriteLine("WARNING: Populating this collection has been cancelled; it will be cleared and the 'CancelledDuringPopulate' property set to true");

					Clear();
					SetPopulateErrorCount(-1);
					break;
				}
			}
		}

		public int PopulateErrorCount { get; private set; }
		public bool CancelledDuringPopulate { get; private set; }

		/// <summary>
		/// Returns whether the group was kept; with a null filter every group is added.
		/// </summary>
		internal bool Add(ADGroup group, ADFilteringConfiguration filterConfiguration)
		{
			var isIncluded = true;

			if (filterConfiguration != null)
				isIncluded = filterConfiguration.IsIncluded(group);

			if (isIncluded)
				Add(group);

			return isIncluded;
		}

		/// <summary>
		/// A cancelled source clears this list and marks it cancelled; if this list is already
		/// cancelled, incoming groups and their error count are ignored.
		/// </summary>
		internal void AddRange(ADGroupCollection groups)
		{
			if (groups.CancelledDuringPopulate)
			{
				Clear();
				SetPopulateErrorCount(-1);
			}
			else if (!CancelledDuringPopulate)
			{
				AddRange(groups as IEnumerable<ADGroup>);
				PopulateErrorCount += groups.PopulateErrorCount;
			}
		}

		internal void AddNestedGroups(ADSearchConfiguration config, bool corePropertiesOnly)
		{
			// Build a collection of groups that have been seen already.
			var seenGroups = new List<Guid>(Count);

			foreach (var group in this)
				seenGroups.Add(group.Identifier);

			var nestedGroups = new ADGroupCollection();
			DetermineNestedGroups(config, this, nestedGroups, seenGroups, corePropertiesOnly);
			AddRange(nestedGroups);
		}

		/// <summary>
		/// Queries for groups whose member attribute holds each group's escaped distinguished name,
		/// then recurses into those results; the shared seenGroups list keeps cyclic membership
		/// from adding a group twice.
		/// </summary>
		private static void DetermineNestedGroups(ADSearchConfiguration config, ADGroupCollection groups,
			ADGroupCollection nestedGroups, List<Guid> seenGroups, bool corePropertiesOnly)
		{
			var cancel = false;

			foreach (var group in groups)
			{
				var dn = ActiveDirectoryUtilities.EscapeLdapFilterTerm(group.DistinguishedName, true);
				var filter = $"(&(member={dn})(objectClass=group))";
				var nested = ActiveDirectoryUtilities.GetGroupsFromFilter(config, filter, group.DomainName, null, 0,
					corePropertiesOnly);
				var matchCount = 0;

				foreach (var nest in nested)
				{
					if (!seenGroups.Contains(nest.Identifier))
					{
						nestedGroups.Add(nest);
						seenGroups.Add(nest.Identifier);

						matchCount++;
					}

					// Check if the query should be cancelled and break out if it should be.
					cancel = ActiveDirectoryUtilities.ShouldCancelQuery(ActiveDirectoryCancellableQuery.PopulatingObjectCollection);

					if (cancel)
					{
						nestedGroups.Clear();
						nestedGroups.SetPopulateErrorCount(-1);
						break;
					}
				}

				// Recursion happens only when this query found at least one new group and no
				// cancel was seen.
				if (matchCount != 0 && !cancel)
					DetermineNestedGroups(config, nested, nestedGroups, seenGroups, corePropertiesOnly);
			}
		}

		public ADGroup FindByDistinguishedName(string distinguishedName)
		{
			ADGroup group = null;

			foreach (var item in this)
			{
				// The match ignores case; the first match is returned, or null if none matches.
				if (string.Compare(distinguishedName, item.DistinguishedName, true) == 0)
				{
					group = item;
					break;
				}
			}

			return group;
		}

		public ADGroup FindByIdentifier(Guid identifier)
		{
			ADGroup group = null;

			foreach (var item in this)
			{
				if (item.Identifier == identifier)
				{
					group = item;
					break;
				}
			}

			return group;
		}

		/// <summary>
		/// A value of -1 means cancelled: the count is reset to 0 and the flag is set. Other
		/// negative values change nothing.
		/// </summary>
		internal void SetPopulateErrorCount(int errorCount)
		{
			if (errorCount >= 0)
				PopulateErrorCount = errorCount;
			else if (errorCount == -1)
			{
				PopulateErrorCount = 0;
				CancelledDuringPopulate = true;
			}
		}

		public ADGroupCollection SortAlphabetically()
		{
			// Sorts in place, comparing case-sensitively under the current culture, and returns
			// the same instance so calls can be chained.
			Sort((x, y) => string.Compare(x.DisplayOrCommonName, y.DisplayOrCommonName));
			return this;
		}

		public ADGroupCollection ApplyFilter(ADFilteringConfiguration filterConfiguration)
		{
			if (filterConfiguration != null)
			{
				var index = 0;

				// The index moves on only when a group is kept, because RemoveAt shifts the next
				// group into the current slot.
				while (index < Count)
				{
					var group = this[index];

					if (filterConfiguration.IsIncluded(group))
						index++;
					else
						RemoveAt(index);
				}
			}

			return this;
		}
	}
}
