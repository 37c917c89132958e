/*
 * Resolves an English CultureInfo once and caches it in static properties, preferring en-GB and
 * falling back to en-US.
 */
using NodaTime.Text;
using System.Globalization;

namespace Evtalor.Common
{
    /// <summary>
    /// Provides some single-point-of-control helpers for formatting information.
    /// </summary>
    internal static class FormattingHelpers
    {
        private static bool? EnglishCultureAvailable { get; set; }

        private static CultureInfo EnglishCulture { get; set; }

        internal static CultureInfo GetEnglishCultureInfo()
        {
            // The flag is set after the first attempt, so later calls skip the lookups entirely,
            // and keep returning null if both cultures were missing.
            if (!EnglishCultureAvailable.HasValue)
            {
                if (EnglishCulture == null)
                {
                    try
                    {
                        // GetCultureInfo throws when a culture is unavailable; the empty catch
                        // lets the en-US fallback be tried.
                        EnglishCulture = CultureInfo.GetCultureInfo("en-GB");
                    }
                    catch
                    {
                        // Drop through.
                    }
                }

                if (EnglishCulture == null)
                {
                    try
                    {
                        EnglishCulture = CultureInfo.GetCultureInfo("en-US");
                    }
                    catch
                    {
                        // Drop through.
                    }
                }
                
                // This is recorded whether or not a culture was found, so the lookup is never
                // retried.
                EnglishCultureAvailable = EnglishCulture != null;
            }

            return EnglishCulture;
        }
    }
}
