/*
 * Maps a server Version to a product enum member and to a readable description, both keyed on
 * Major and Minor, with the description also checking Build for the older releases. The two
 * methods share ranges but differ at the edges: a non-null version outside every range gets the
 * caller's default from the enum method but a fixed text from the description method, and 15.2 is
 * split by build only in the description.
 */
using System;
using Evtalor.RuntimeSupport.ActiveDirectory.Enumerations;

namespace System
{
    /// <summary>
    /// Provides <see cref="System.Version" /> extension methods
    /// </summary>
    public static class VersionExtensions
    {
        /// <summary>
        /// Determines the Exchange Server product
        /// </summary>
        /// <param name="version">Version</param>
        /// <param name="defaultIfUnknown">Default to return if version argument cannot be matched to a known Exchange product</param>
        /// <returns>One of <see cref="ExchangeServerProduct" /></returns>
        public static ExchangeServerProduct GetExchangeServerProduct(this Version version, ExchangeServerProduct defaultIfUnknown = ExchangeServerProduct.PreExchange2000)
        {
            // A null version skips every check and returns defaultIfUnknown.
            if (version != null)
            {
                // Checks run top to bottom and the first match wins; Build and Revision never
                // matter here, so 6.0.4417 and 6.0.9999 give the same member.
                if (version.Major == 6 && version.Minor == 0)
                {
                    return ExchangeServerProduct.ExchangeServer2000;
                }
                if (version.Major == 6 && version.Minor == 5)
                {
                    return ExchangeServerProduct.ExchangeServer2003;
                }
                // Any minor under major 8 or 14 is accepted, so 8.3 and 8.7 give the same member,
                // while the description method formats unlisted minors with the version string.
                if (version.Major == 8)
                {
                    return ExchangeServerProduct.ExchangeServer2007;
                }
                if (version.Major == 14)
                {
                    return ExchangeServerProduct.ExchangeServer2010;
                }
                if (version.Major == 15 && version.Minor == 0)
                {
                    return ExchangeServerProduct.ExchangeServer2013;
                }
                if (version.Major == 15 && version.Minor == 1)
                {
                    return ExchangeServerProduct.ExchangeServer2016;
                }
                if (version.Major == 15 && version.Minor == 2)
                {
                    return ExchangeServerProduct.ExchangeServer2019;
                }
                // Minor above 2 under major 15 and any major above 15 both give
                // PostExchangeServer2019, so 15.3 and 16.0 are treated alike.
                if (version.Major == 15 && version.Minor > 2)
                {
                    return ExchangeServerProduct.PostExchangeServer2019;
                }
                if (version.Major > 15)
                {
                    return ExchangeServerProduct.PostExchangeServer2019;
                }
            }

            // Reached for null and for versions outside every range above, such as 5.5, 6.1, 7.0
            // or 9.0 through 13.x; the parameter default is PreExchange2000 even for those gaps
            // between known majors.
            return defaultIfUnknown;
        }

        /// <summary>
        /// Gets the description for the specified Exchange Server version
        /// </summary>
        /// <param name="version">Version</param>
        /// <param name="defaultIfUnknown">Default to return if version argument cannot be matched to a known Exchange product</param>
        /// <returns>Description of the Exchange Server version</returns>
        /// <remarks>
        /// <para>Version numbers are documented at http://msexchangeteam.com/archive/2010/03/09/453209.aspx</para>
        /// </remarks>
        public static string GetExchangeServerDescription(this Version version, string defaultIfUnknown = "Unknown Exchange Server")
        {
            // Only null returns defaultIfUnknown; a non-null version always gets some text because
            // the method ends with a fixed string.
            if (version != null)
            {
                string description = null;
                if (version.Major == 6 && version.Minor == 0)
                {
                    // Listed builds get fixed labels; any other build under 6.0, e.g. 6.0.5000,
                    // falls to the formatted branch, which appends the version's ToString after
                    // "v".
                    if (version.Build == 4417)
                    {
                        description = "Exchange Server 2000"; // Gold (no service pack installed)
                    }
                    else if (version.Build == 4712)
                    {
                        description = "Exchange Server 2000 SP1";
                    }
                    else if (version.Build == 5762)
                    {
                        description = "Exchange Server 2000 SP2";
                    }
                    else if (version.Build == 6249)
                    {
                        description = "Exchange Server 2000 SP3";
                    }
                    else if (version.Build == 6487)
                    {
                        description = "Exchange Server 2000 Post-SP3 (September 2003)";
                    }
                    else if (version.Build == 6556)
                    {
                        description = "Exchange Server 2000 Post-SP3 (April 2004)";
                    }
                    else if (version.Build == 6603)
                    {
                        description = "Exchange Server 2000 Post-SP3 (August 2004)";
                    }
                    else
                    {
                        description = string.Format("Exchange Server 2000 v{0}", version);
                    }
                }
                else if (version.Major == 6 && version.Minor == 5)
                {
                    // The 6.5 branch follows the same pattern: 6.5.7226 gives its SP1 text and an
                    // unlisted build such as 6.5.7000 gets the formatted fallback.
                    if (version.Build == 6944)
                    {
                        description = "Exchange Server 2003"; // Gold (no service pack installed)
                    }
                    else if (version.Build == 7226)
                    {
                        description = "Exchange Server 2003 SP1";
                    }
                    else if (version.Build == 7638)
                    {
                        description = "Exchange Server 2003 SP2";
                    }
                    else if (version.Build == 7653)
                    {
                        description = "Exchange Server 2003 Post-SP2 (March 2008)";
                    }
                    else if (version.Build == 7654)
                    {
                        description = "Exchange Server 2003 Post-SP2 (August 2008)";
                    }
                    else
                    {
                        description = string.Format("Exchange Server 2003 v{0}", version);
                    }
                }
                else if (version.Major == 8)
                {
                    // Under majors 8 and 14 only the minor decides the label and the build is
                    // ignored, so 8.1.240 and 8.1.999 both give the SP1 text.
                    if (version.Minor == 0)
                    {
                        description = "Exchange Server 2007"; // Gold (no service pack installed)
                    }
                    else if (version.Minor == 1)
                    {
                        description = "Exchange Server 2007 SP1";
                    }
                    else if (version.Minor == 2)
                    {
                        description = "Exchange Server 2007 SP2";
                    }
                    else if (version.Minor == 3)
                    {
                        description = "Exchange Server 2007 SP3";
                    }
                    else
                    {
                        description = string.Format("Exchange Server 2007 v{0}", version);
                    }
                }
                else if (version.Major == 14)
                {
                    if (version.Minor == 0)
                    {
                        description = "Exchange Server 2010"; // Gold (no service pack installed)
                    }
                    else if (version.Minor == 1)
                    {
                        description = "Exchange Server 2010 SP1";
                    }
                    else if (version.Minor == 2)
                    {
                        description = "Exchange Server 2010 SP2";
                    }
                    else if (version.Minor == 3)
                    {
                        description = "Exchange Server 2010 SP3";
                    }
                    else
                    {
                        description = string.Format("Exchange Server 2010 v{0}", version);
                    }
                }
                else if (version.Major == 15)
                {
                    if (version.Minor == 0)
                    {
                        description = "Exchange Server 2013"; // Gold (no cumulative updates installed)
                    }
                    else if (version.Minor == 1)
                    {
                        description = "Exchange Server 2016";
                    }
                    else if (version.Minor == 2)
                    {
                        // Version 15.2 is the one case split by build: 15.2.2561 keeps the first
                        // label and 15.2.2562 or later gets the other, whereas the enum method
                        // returns the same member for both.
                        if (version.Build < 2562)
                        {
                            description = "Exchange Server 2019";
                        }
                        else
                        {
                            description = "Exchange Server Subscription Edition";
                        }
                    }
                    else
                    {
                        // Unlisted minors under 15, such as 15.3, share the post-release format
                        // with majors above 15.
                        description = string.Format("Post-Exchange Server 2019 (v{0})", version);
                    }
                }
                else if (version.Major > 15)
                {
                    description = string.Format("Post-Exchange Server 2019 (v{0})", version);
                }

                // Description stays null only when no branch matched: a major below 6, major 6
                // with a minor other than 0 or 5, or majors 7 and 9 through 13.
                if (description.IsNullOrWhiteSpace() == false)
                {
                    return description;
                }

                // Every such unmatched non-null version, including 7.0 or 12.0, which are above 6,
                // gets this fixed text rather than defaultIfUnknown.
                return "Pre-Exchange Server 2000";
            }

            return defaultIfUnknown;
        }
    }
}
