using System.Collections.ObjectModel;

namespace System.Collections.ObjectModel
{
    internal static class ReadOnlyCollectionExtensions
    {
        /// <summary>
        /// Verifies the collection has a list of known domain names
        /// </summary>
        /// <returns>ReadOnlyCollection of domain names</returns>
        public static ReadOnlyCollection<string> VerifyHasKnownDomain(this ReadOnlyCollection<string> domains)
        {
            // Both a null list and an empty list throw, so callers can rely on at least one domain
            // afterwards.
            if (domains == null)
            {
                throw new NullReferenceException("Failed to load list of known domains");
            }

            if (domains.Count == 0)
            {
                throw new ApplicationException("No known domains");
            }

            return domains;
        }
    }
}
