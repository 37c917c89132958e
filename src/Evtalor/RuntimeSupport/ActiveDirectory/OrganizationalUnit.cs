/*
 * Turns a directory search result into an organizational unit object whose display name copies its
 * name, and supplies the list of properties to load when searching for such units.
 */
using Evtalor.RuntimeSupport.ActiveDirectory.Attributes;
using System;
using System.DirectoryServices;
using System.Diagnostics;

namespace Evtalor.RuntimeSupport.ActiveDirectory
{
    /// <summary>
    /// Represents an Organizational Unit.
    /// </summary>
    [DebuggerDisplay("OrganizationalUnit: {" + nameof(Name) + "}")]
    public class OrganizationalUnit : ADObjectBase
    {
        internal OrganizationalUnit(SearchResult result)
            : base(result, null, null)
        {
            // This runs after the base constructor, so the display name takes whatever Name holds
            // once base initialisation is done.
            this.DisplayName = this.Name;
        }

        internal static string[] GetPropertiesToLoad()
        {
            return typeof(OrganizationalUnit).GetPropertiesToLoad();
        }
    }
}
