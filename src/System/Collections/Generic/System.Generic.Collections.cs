using Independentsoft.Exchange;
using Evtalor.Common;
using Evtalor.EmailSignatureManager.Shared;
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using Evtalor.EmailSignatureManager.Shared.Models;
using Evtalor.EmailSignatureManager.Shared.Parsing;
using Evtalor.ExchangeWebServices.Enumerations;
using Evtalor.RuntimeSupport;
using HtmlAgilityPack;
using System;
using System.Linq;
using System.Text;

namespace System.Collections.Generic
{
    /// <summary>
    /// Provides LINQ extensions for <see cref="IList{ReplacementFunctionValue}"/> items.
    /// </summary>
    public static class IListExtensions
    {
        /// <summary>
        /// Applies replacement rules to the value. With a paired list, items 0/1, 2/3 and so on are
        /// match/replacement pairs, and an odd trailing item is ignored. Otherwise, every item
        /// except the last is replaced by the last item. With fewer than two items the value is
        /// returned unchanged and untrimmed.
        /// </summary>
        public static string Apply(this IList<ReplacementFunctionValue> values, string value, bool isPairedList, bool isCaseSensitive)
        {
            if (values.Count >= 2)
            {
                string result = value;

                if (isPairedList)
                {
                    // Pairs run in order, so a later pair sees the output of the earlier ones.
                    for (int index = 0; index < values.Count; index += 2)
                    {
                        if (index < (values.Count - 1))
                        {
                            ReplacementFunctionValue firstMatch = values[index];
                            ReplacementFunctionValue secondMatch = values[index + 1];

                            result = firstMatch.Update(result, secondMatch, isCaseSensitive);
                        }
                    }
                }
                else
                {
                    ReplacementFunctionValue replace = values[values.Count - 1];

                    for (int index = 0; index < values.Count - 1; index++)
                    {
                        result = values[index].Update(result, replace, isCaseSensitive);
                    }
                }

                if (result != null)
                {
                    // The result is trimmed and double spaces are collapsed once; "a    b" becomes
                    // "a  b", not "a b". A null result becomes an empty string.
                    return result.Trim().Replace("  ", " ");
                }
                else
                {
                    return string.Empty;
                }
            }

            return value;
        }

        /// <summary>
        /// Builds the same rules as a pipe chain of Scriban wildcard_replace calls. For example,
        /// pairs (A,B),(C,D) give: string.wildcard_replace "A" "B" | string.wildcard_replace "C"
        /// "D". Returns null when there are fewer than two items.
        /// </summary>
        internal static string ConvertToSignature365(this IList<ReplacementFunctionValue> values, bool isPairedList, bool isCaseSensitive)
        {
            if (values.Count >= 2)
            {
                StringBuilder builder = new StringBuilder();

                if (isPairedList)
                {
                    for (int index = 0; index < values.Count; index += 2)
                    {
                        if (index < (values.Count - 1))
                        {
                            string pattern = values[index].GetValueForMatch(false);
                            string replacement = values[index + 1].GetValueForReplacement();

                            AddSignature365ReplacementFunction(builder, pattern, replacement, isCaseSensitive);
                        }
                    }
                }
                else
                {
                    string replacement = values[values.Count - 1].GetValueForReplacement();

                    for (int index = 0; index < values.Count - 1; index++)
                    {
                        string pattern = values[index].GetValueForMatch(false);

                        AddSignature365ReplacementFunction(builder, pattern, replacement, isCaseSensitive);
                    }
                }

                return builder.ToString();
            }

            return null;
        }

        private static StringBuilder AddSignature365ReplacementFunction(this StringBuilder sb, string pattern, string replacement, bool isCaseSensitive)
        {
            // The " | " separator is added only after the first function, because AppendIfNotEmpty
            // appends only to a non-empty builder.
            sb.AppendIfNotEmpty(" | ", false);

            // The pattern and replacement are escaped because both are emitted inside
            // double-quoted Scriban string literals.
            string escapedPattern = ScribanHelpers.Escape(pattern);
            string escapedReplacement = ScribanHelpers.Escape(replacement);

            if (isCaseSensitive)
            {
                sb.Append("string.wildcard_replace");
            }
            else
            {
                sb.Append("string.wildcard_replace_i");
            }

            sb.Append(" \"");
            sb.Append(escapedPattern);
            sb.Append("\" \"");
            sb.Append(escapedReplacement);
            sb.Append("\"");

            return sb;
        }
    }

    /// <summary>
    /// Provides extensions for <see cref="ICollection{T}"/> items.
    /// </summary>
    public static partial class ICollectionExtensions
    {
        public static TemplateCollection ToCollection(this ICollection<Template> templates)
        {
            return new TemplateCollection(templates);
        }

        /// <summary>
        /// Apply transformations to the specified node and any descendent nodes.
        /// </summary>
        /// <param name="nodes">The nodes to transform.</param>
        /// <param name="options">Options that control which transformations to apply to the HTML.</param>
        internal static void ApplyTransformations(this ICollection<HtmlNode> nodes, HtmlTransformationEngineOptions options)
        {
            // Removals are collected and done after the loop, because removing during the foreach
            // would invalidate the enumeration.
            List<HtmlNode> nodesToRemove = new List<HtmlNode>();
            bool wasPreviousNodeRemoved = false;

            foreach (HtmlNode node in nodes)
            {
                // A true result from the node transform means drop the node without visiting its
                // children.
                bool remove = node.ApplyTransformations(options);

                if (!remove)
                {
                    // Children are transformed first, so the emptiness checks in ShouldRemove see
                    // the cleaned child list.
                    if (node.HasChildNodes)
                    {
                        // Recursively apply transformations to descendant nodes.
                        node.ChildNodes.ApplyTransformations(options);
                    }

                    // Only remove a potentially empty text node if the previous node was also removed.
                    remove = node.ShouldRemove(options, wasPreviousNodeRemoved);
                }

                if (remove)
                {
                    nodesToRemove.Add(node);
                    // This flag lets a whitespace text node that directly follows a removed node
                    // be removed too, so no blank gap is left behind.
                    wasPreviousNodeRemoved = true;
                }
                else
                {
                    wasPreviousNodeRemoved = false;
                }
            }

            foreach (HtmlNode node in nodesToRemove)
            {
                nodes.Remove(node);
            }
        }

        /// <summary>
        /// Apply transformations to the specified attribute collection.
        /// </summary>
        /// <param name="attributes">The attributes to transform.</param>
        /// <param name="options">Options that control which transformations to apply to the HTML.</param>
        internal static void ApplyTransformations(this ICollection<HtmlAttribute> attributes, HtmlTransformationEngineOptions options)
        {
            List<HtmlAttribute> attributesToRemove = new List<HtmlAttribute>();

            foreach (HtmlAttribute attribute in attributes)
            {
                bool remove = attribute.ApplyTransformations(options);

                if (remove)
                {
                    attributesToRemove.Add(attribute);
                }
            }

            foreach (HtmlAttribute attribute in attributesToRemove)
            {
                attributes.Remove(attribute);
            }
        }
    }

    /// <summary>
    /// Provides extensions for <see cref="IEnumerable{T}"/> items.
    /// </summary>
    public static partial class IEnumerableExtensions
    {
        /// <summary>
        /// Cancelled anywhere in the sequence wins outright. Otherwise, any failure plus any
        /// success gives SuccessWithErrors, and failures alone give Failed. An empty sequence, or
        /// one holding only Unknown or other values, gives Success.
        /// </summary>
        public static TemplatesWorkResult CalculateOverallResult(this IEnumerable<TemplatesWorkResult> results)
        {
            var overallResult = TemplatesWorkResult.Unknown;

            int successes = 0;
            int failures = 0;

            foreach (var result in results)
            {
                if (result == TemplatesWorkResult.Cancelled)
                {
                    overallResult = TemplatesWorkResult.Cancelled;
                    break;
                }

                // SuccessWithErrors counts as both a success and a failure, so a single such
                // result yields SuccessWithErrors.
                if (result == TemplatesWorkResult.Success || result == TemplatesWorkResult.SuccessWithErrors)
                {
                    ++successes;
                }

                if (result == TemplatesWorkResult.SuccessWithErrors ||
                    result == TemplatesWorkResult.Failed ||
                    result == TemplatesWorkResult.ExceptionThrown ||
                    result == TemplatesWorkResult.LicenseReachedOrExceeded)
                {
                    ++failures;
                }
            }

            if (overallResult != TemplatesWorkResult.Cancelled)
            {
                if (failures > 0)
                {
                    if (successes > 0)
                    {
                        overallResult = TemplatesWorkResult.SuccessWithErrors;
                    }
                    else
                    {
                        overallResult = TemplatesWorkResult.Failed;
                    }
                }
                else
                {
                    overallResult = TemplatesWorkResult.Success;
                }
            }

            return overallResult;
        }

        /// <summary>
        /// This utility method retrieves the first known email address usage from within a collection of lookup records.
        /// </summary>
        /// <param name="records">The collection of lookup records.</param>
        /// <returns>The usage of the first record with a known usage, otherwise <see cref="EmailAddressUsage.Unknown"/>.</returns>
        public static EmailAddressUsage GetEmailAddressUsage(this IEnumerable<LookupRecord> records)
        {
            // A null collection gives Unknown instead of throwing.
            var record = records?.FirstOrDefault(c => (c.Usage != EmailAddressUsage.Unknown));

            if (record != null)
            {
                return record.Usage;
            }

            return EmailAddressUsage.Unknown;
        }

        /// <summary>
        /// This utility method retrieves the primary email address, taken from the user principal name lookup,
        /// from within a collection of lookup records.
        /// </summary>
        /// <param name="records">The collection of lookup records.</param>
        /// <returns>The primary email address, otherwise null.</returns>
        public static string GetPrimaryEmailAddress(this IEnumerable<LookupRecord> records)
        {
            // Only a record from the user principal name lookup counts as primary, even if other
            // records hold addresses.
            var record = records?.FirstOrDefault(c => c.Source == LookupSource.UserPrincipalName);

            if (record != null)
            {
                return record.EmailAddress;
            }

            return null;
        }

        /// <summary>
        /// This utility function returns all non-empty and distinct email addresses from the provided collection of <see cref="LookupRecord"/> objects.
        /// </summary>
        /// <param name="records">The records.</param>
        /// <param name="exclude">When specified the email address is always excluded from the aggregated result.</param>
        /// <returns>The distinct, non-empty email addresses.</returns>
        public static IEnumerable<string> GetEmailAddresses(this IEnumerable<LookupRecord> records, string exclude = null)
        {
            // The exclusion ignores case, but Distinct uses the default comparer, so addresses
            // differing only in case both remain. Unlike the methods above, a null records
            // collection throws here.
            var addresses = records.Select(r => r.EmailAddress).Where(c => !string.IsNullOrEmpty(c)).Where(c => (exclude == null) || !c.Equals(exclude, StringComparison.OrdinalIgnoreCase));

            return addresses.Distinct();
        }

        /// <summary>
        /// This method writes redirect files named with the specified email addresses.
        /// </summary>
        /// <param name="emailAddresses">The email address strings.</param>
        /// <param name="folder">The folder.</param>
        /// <param name="primaryEmailAddress">The primary email address to write into each file.</param>
        public static void WriteRedirectFiles(this IEnumerable<string> emailAddresses, WorkingFolder folder, string primaryEmailAddress)
        {
            // Each secondary address becomes a file "<address>.txt" in the Secondary subfolder,
            // holding the primary address.
            var secondaryFolder = folder.GetFolder("Secondary");

            foreach (var emailAddress in emailAddresses)
            {
                SignRuntime.WriteToFile(secondaryFolder.GetFile(emailAddress + ".txt").FullName, primaryEmailAddress, true, true, false);
            }
        }

        internal static void Validate(this IEnumerable<Response> responses, Service service, InvalidResponseAction action, AuditedBlock auditedBlock)
        {
            foreach (var response in responses)
            {
                response.Validate(service, action, auditedBlock, null);
            }
        }
    }
}
