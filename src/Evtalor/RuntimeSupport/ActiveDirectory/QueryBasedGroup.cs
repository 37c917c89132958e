using System;
using System.Diagnostics;

using Evtalor.Common;

namespace Evtalor.RuntimeSupport.ActiveDirectory
{
    /// <summary>
    /// Represents an Exchange Query Based Distribution Group.
    /// </summary>
    [DebuggerDisplay("QueryBasedGroup: {" + nameof(Name) + "}, {" + nameof(Query) + "}")]
    public class QueryBasedGroup : ADGroup
    {
        /// <summary>
        /// Search configuration to use for the query, if any.
        /// </summary>
        private readonly ADSearchConfiguration mSearchConfiguration;

        /// <summary>
        /// Initialises a new instance of the <see cref="QueryBasedGroup"/> class.
        /// </summary>
        /// <param name="name">The name of the group.</param>
        /// <param name="distinguishedName">The AD distinguished name.</param>
        /// <param name="identifier">The security identifier.</param>
        /// <param name="query">The query string.</param>
        /// <param name="organisationalUnit">The distinguished name of the organsiational unit where the results are to be found, or null to search everywhere.</param>
        /// <param name="defaultSearchConfiguration">The default search configuration for the query, or null.</param>
        public QueryBasedGroup(string name, string distinguishedName, Guid identifier, string query, string organisationalUnit, ADSearchConfiguration defaultSearchConfiguration)
            : base(name, distinguishedName, identifier)
        {
            this.Query = query;
            this.OrganisationUnit = organisationalUnit;

            // Precedence is: an explicit organisational unit, then the caller's default
            // configuration, then plain LDAP. The group therefore always ends up with a non-null
            // configuration.
            if(!organisationalUnit.IsNullOrEmpty())
            {
                string escapedOrgnisationalUnit = ActiveDirectoryUtilities.EscapeDistinguishedName(organisationalUnit);

                string resolvedSearchBase = "LDAP://" + escapedOrgnisationalUnit;

                this.mSearchConfiguration = new ADSearchConfiguration(resolvedSearchBase);
            }
            else if(null != defaultSearchConfiguration)
            {
                this.mSearchConfiguration = defaultSearchConfiguration;
            }
            else
            {
                this.mSearchConfiguration = ADSearchConfiguration.LDAP;
            }
        }

        /// <summary>
        /// Gets the query string.
        /// </summary>
        public string Query { get; }

        /// <summary>
        /// Gets the OU to which the query restricts its results, if any.
        /// </summary>
        public string OrganisationUnit { get; }

        /// <summary>
        /// Gets the search configuration to use for this query.
        /// </summary>
        /// <returns>The search configuration to use.</returns>
        internal ADSearchConfiguration GetSearchConfiguration()
        {
            return this.mSearchConfiguration;
        }
    }
}
