/*
 * Extension helpers over the library's enums: bitwise checks on access rights, a roll-up of many
 * operation results into one, an error test for a single result, and translation of folder-search
 * flags into the traversal depth and display-name restriction of a folder query. The IsRightSet
 * overloads convert their arguments to int and meet in the int-and-int version. The two special
 * settings-folder flags drive traversal depth, hidden-folder inclusion and the restriction
 * together.
 */
using System;
using System.Collections.Generic;
using Evtalor.ExchangeWebServices.Exceptions;

namespace Evtalor.ExchangeWebServices.Enumerations
{
    public static class EnumHelper
    {

        public static bool IsRightSet(this AccessRights rights, AccessRights right)
        {
            return IsRightSet(Convert.ToInt32(rights), Convert.ToInt32(right));
        }

        public static bool IsRightSet(int rights, AccessRights right)
        {
            return IsRightSet(rights, Convert.ToInt32(right));
        }

        public static bool IsRightSet(AccessRights rights, int right)
        {
            return IsRightSet(Convert.ToInt32(rights), right);
        }

        /// <summary>
        /// True only when every bit of right is present in rights. With rights 6 (binary 110),
        /// right 2 gives true but right 3 (011) gives false, and right 0 always gives true.
        /// </summary>
        public static bool IsRightSet(int rights, int right)
        {
            return ((rights & right) == right);
        }

        /// <summary>
        /// Null or empty input yields Success. Otherwise the method counts how often each enum
        /// value occurs. If one value covers every item, that value is returned; mixed results are
        /// reduced to Failed, Success or SuccessWithErrors.
        /// </summary>
        public static OperationResult CalculateOverallResult(this List<OperationResult> results)
        {
            var result = OperationResult.Success;

            if (!results.IsNullOrEmpty())
            {
                var opResultCount = new Dictionary<OperationResult, int>();
                int totalResults = results.Count;

                // Seeding every enum value with zero lets the increment below index any result
                // without a missing-key exception. It also lets the later lookups of Success and
                // SuccessWithErrors work when those values are absent.
                foreach (OperationResult operationResult in Enum.GetValues(typeof(OperationResult)))
                {
                    opResultCount.Add(operationResult, 0);
                }

                foreach (OperationResult operationResult in results)
                {
                    opResultCount[operationResult]++;
                }

                bool allSimilarResults = false;

                foreach (KeyValuePair<OperationResult, int> countKvp in opResultCount)
                {
                    if (countKvp.Value == totalResults)
                    {
                        // Every item has the same result as this item, send it back.
                        result = countKvp.Key;
                        allSimilarResults = true;
                        break;
                    }
                }

                if (!allSimilarResults)
                {
                    // mix of results. Work out the overall result.
                    int countSuccesses = opResultCount[OperationResult.Success];
                    int countSuccessWithErrors = opResultCount[OperationResult.SuccessWithErrors];
                    // Errors here means any value other than Success and SuccessWithErrors.
                    // Cancelled or NotLicensed entries therefore count as errors in this roll-up,
                    // although IsError treats them as not errors.
                    int countErrors = results.Count - countSuccesses - countSuccessWithErrors;

                    // Only a mix of different non-success values reaches this branch; for example,
                    // Failed plus Cancelled gives Failed.
                    if (countErrors == totalResults)
                    {
                        result = OperationResult.Failed;
                    }
                    else if (countErrors == 0)
                    {
                        if (countSuccessWithErrors > 0)
                        {
                            result = OperationResult.SuccessWithErrors;
                        }
                        else
                        {
                            result = OperationResult.Success;
                        }
                    }
                    else
                    {
                        // Reached with at least one error and at least one success-type entry.
                        // Success plus Failed gives countSuccesses 1, countSuccessWithErrors 0 and
                        // countErrors 1, so the result is SuccessWithErrors.
                        if (countSuccessWithErrors > 0)
                        {
                            result = OperationResult.SuccessWithErrors;
                        }
                        else if (countSuccesses > 0)
                        {
                            result = OperationResult.SuccessWithErrors;
                        }
                        else
                        {
                            result = OperationResult.Failed;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Success, Cancelled and NotLicensed are not errors; every other value, including
        /// SuccessWithErrors, is.
        /// </summary>
        public static bool IsError(this OperationResult result)
        {
            switch (result)
            {
                case OperationResult.Success:
                case OperationResult.Cancelled:
                case OperationResult.NotLicensed:
                    return false;
                default:
                    return true;
            }
        }

        internal static bool IsFindingSubFolders(this FindFoldersFlags flags)
        {
            return flags.HasFlag(FindFoldersFlags.IncludSubFolders);
        }

        /// <summary>
        /// Either special settings-folder flag forces a deep search on its own. Otherwise deep
        /// traversal needs both IncludSubFolders and CanUseDeepTraversal, so IncludSubFolders alone
        /// stays shallow.
        /// </summary>
        internal static bool UseDeepTraversal(this FindFoldersFlags flags)
        {
            if (flags.HasFlag(FindFoldersFlags.OpenRoamingSettingsRootFolder))
            {
                return true;
            }

            if (flags.HasFlag(FindFoldersFlags.OpenOutlookAccountCloudSettings))
            {
                return true;
            }

            return flags.HasFlag(FindFoldersFlags.IncludSubFolders) && flags.HasFlag(FindFoldersFlags.CanUseDeepTraversal);   
        }

        internal static bool AlwaysAddHiddenFolders(this FindFoldersFlags flags)
        {
            return flags.HasFlag(FindFoldersFlags.OpenRoamingSettingsRootFolder) || flags.HasFlag(FindFoldersFlags.OpenOutlookAccountCloudSettings);
        }

        internal static Independentsoft.Exchange.FolderQueryTraversal ToTraversal(this FindFoldersFlags flags)
        {
            if (UseDeepTraversal(flags))
            {
                return global::Independentsoft.Exchange.FolderQueryTraversal.Deep;
            }

            return global::Independentsoft.Exchange.FolderQueryTraversal.Shallow;
        }

        /// <summary>
        /// For the two special flags, folders are matched by exact display name.
        /// OpenRoamingSettingsRootFolder is tested first and wins if both are set; for any other
        /// flags, null means no restriction.
        /// </summary>
        internal static Independentsoft.Exchange.Restriction BuildRestriction(this FindFoldersFlags flags)
        {
            if(flags.HasFlag(FindFoldersFlags.OpenRoamingSettingsRootFolder))
            {
                return new Independentsoft.Exchange.IsEqualTo(Independentsoft.Exchange.ItemPropertyPath.DisplayName, "49499048-0129-47f5-b95e-f9d315b861a6");
            }
            else if (flags.HasFlag(FindFoldersFlags.OpenOutlookAccountCloudSettings))
            {
                return new Independentsoft.Exchange.IsEqualTo(Independentsoft.Exchange.ItemPropertyPath.DisplayName, "OutlookAccountCloudSettings");
            }
            else
            {
                return null;
            }
        }
    }
}
