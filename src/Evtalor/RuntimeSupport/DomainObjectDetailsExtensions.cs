/*
 * Lets a domain object build its directory search filter by passing its own name and type to the
 * shared utility.
 */
using System;
using Evtalor.RuntimeSupport.ActiveDirectory;

namespace Evtalor.RuntimeSupport
{
    /// <summary>
    /// Provides DomainObjectDetails extension methods
    /// </summary>
    public static class DomainObjectDetailsExtensions
    {
        public static string BuildFilterFromName(this DomainObjectDetails obj)
        {
            return ActiveDirectoryUtilities.BuildFilterFromName(obj.ObjectName, obj.Type);
        }
    }
}
