using System.Runtime.InteropServices;
using System.Threading;
using Evtalor.Common;

namespace System.DirectoryServices
{
    /// <summary>
    /// Provides DirectorySearcher extension methods
    /// </summary>
    public static class DirectorySearcherExtensions
    {
        /// <summary>
        /// COM error codes for a timeout, an unavailable service and a server that is not
        /// operational; only these trigger a retry.
        /// </summary>
        private const int TIMEOUT_ERROR = -2147023436;
        private const int SERVICE_UNAVAILABLE = -2147016689;
        private const int SERVER_NOT_OPERATIONAL = -2147016646;

        /// <overloads>
        /// <summary>
        /// Executes the specified directory searcher to obtain exactly one search result, with built-in error handling (including retry attempts in the event of encountering common search errors).
        /// </summary>
        /// <param name="searcher">The directory searcher to be executed</param>
        /// <param name="config">Additional Active Directory configuration settings</param>
        /// <returns>
        /// The search result or null, if the search yields no results.
        /// </returns>
        /// </overloads>
        public static SearchResult FindOneWithRetry(this DirectorySearcher searcher, Evtalor.RuntimeSupport.ActiveDirectory.ADSearchConfiguration config = null)
        {
            Guard.NotNull(searcher);
            
            // A null config falls back to the default timeout.
            return FindOneWithRetryImplementation(ApplyTimeout(searcher, config), 1);
        }

        private static SearchResult FindOneWithRetryImplementation(this DirectorySearcher searcher, int attemptNumber)
        {
            try
            {
                if (attemptNumber > 1)
                {
                    // Waits one second before every retry but not before the first attempt.
                    Thread.Sleep(1000);
                }
                return searcher.FindOne();
            }
            catch (COMException exception)
            {
                // At most three attempts: attempts 1 and 2 may retry, attempt 3 rethrows the
                // original error.
                if (exception.CanRetry(attemptNumber))
                {
                    return FindOneWithRetryImplementation(searcher, attemptNumber + 1);
                }
                throw;
            }
        }

        /// <overloads>
        /// <summary>
        /// Executes the specified directory searcher to obtain all search results, with built-in error handling (including retry attempts in the event of encountering common search errors).
        /// </summary>
        /// <param name="searcher">The directory searcher to execute.</param>
        /// <param name="limit">Size limit</param>
        /// <param name="config">Additional Active Directory configuration settings</param>
        /// <returns>
        /// The collection of search results.
        /// </returns>
        /// </overloads>
        public static SearchResultCollection FindAllWithRetry(this DirectorySearcher searcher, int limit = 0, Evtalor.RuntimeSupport.ActiveDirectory.ADSearchConfiguration config = null)
        {
            Guard.NotNull(searcher);

            return FindAllWithRetryImplementation(searcher.ApplyTimeout(config).ConfigureForFindAll(limit), 1);
        }

        private static SearchResultCollection FindAllWithRetryImplementation(this DirectorySearcher searcher, int attemptNumber)
        {
            try
            {
                if (attemptNumber > 1)
                {
                    Thread.Sleep(1000);
                }
                return searcher.FindAll();
            }
            catch (COMException exception)
            {
                if (exception.CanRetry(attemptNumber))
                {
                    return FindAllWithRetryImplementation(searcher, attemptNumber + 1);
                }
                throw;
            }
        }

        private static DirectorySearcher ApplyTimeout(this DirectorySearcher searcher, Evtalor.RuntimeSupport.ActiveDirectory.ADSearchConfiguration config)
        {
            if (config != null)
            {
                return ApplyTimeout(searcher, config.Timeout);
            }

            return ApplyTimeout(searcher, Evtalor.RuntimeSupport.ActiveDirectory.ADSearchConfiguration.DefaultTimeout);
        }

        /// <summary>
        /// A null timeout falls back to the default; when both are null the searcher keeps its own
        /// setting.
        /// </summary>
        private static DirectorySearcher ApplyTimeout(this DirectorySearcher searcher, TimeSpan? timeout)
        {
            if (timeout.HasValue)
            {
                searcher.ClientTimeout = timeout.Value;
            }
            else if (Evtalor.RuntimeSupport.ActiveDirectory.ADSearchConfiguration.DefaultTimeout.HasValue)
            {
                searcher.ClientTimeout = Evtalor.RuntimeSupport.ActiveDirectory.ADSearchConfiguration.DefaultTimeout.Value;
            }

            return searcher;
        }

        private static DirectorySearcher ConfigureForFindAll(this DirectorySearcher searcher, int limit = 0)
        {
            // Paging with 1000 results per page returns more than a single server page; a limit of
            // zero or less means no size limit.
            searcher.SizeLimit = 0;
            searcher.PageSize = 1000;

            if (limit > 0)
            {
                searcher.SizeLimit = limit;
            }

            return searcher;
        }

        private static bool CanRetry(this COMException exception, int attemptNumber)
        {
            if (exception == null)
            {
                return false;
            }

            // Three attempts in total, so the worst case adds two seconds of sleep.
            if (attemptNumber >= 3)
            {
                return false;
            }

            if (exception.ErrorCode == TIMEOUT_ERROR)
            {
                return true;
            }

            if (exception.ErrorCode == SERVICE_UNAVAILABLE)
            {
                return true;
            }

            if (exception.ErrorCode == SERVER_NOT_OPERATIONAL)
            {
                return true;
            }

            return false;
        }
    }
}
