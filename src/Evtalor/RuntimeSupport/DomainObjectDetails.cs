using System;

namespace Evtalor.RuntimeSupport
{
    /// <summary>
    /// Splits an account name ("DOMAIN\name", "name@dns.domain", "name", "name$") into the object
    /// name and its domain, and works out the object type.
    /// </summary>
    public sealed class DomainObjectDetails
    {
        public enum ObjectType
        {
            Any,
            User,
            Group,
            Computer
        }

        private DomainObjectDetails(string objectName, string domainName, ObjectType type)
        {
            ObjectName = objectName;
            DomainName = domainName;
            Type = type;
        }

        public string ObjectName { get; }

        public string DomainName { get; }

        public ObjectType Type { get; }

        /// <summary>
        /// Returns null when no account name can be taken from the name (blank, or a SID or GUID).
        /// With ObjectType.Any a trailing "$" makes a computer, anything else a user.
        /// </summary>
        public static DomainObjectDetails GetObjectDetails(string name, ObjectType type)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return null;
            }

            name = name.Trim();
            if (Guid.TryParse(name, out _) || name.StartsWith("S-1-", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }

            string objectName = name;
            string domainName = null;

            int slash = name.IndexOf('\\');
            int at = name.LastIndexOf('@');
            if (slash >= 0)
            {
                domainName = name.Substring(0, slash);
                objectName = name.Substring(slash + 1);
            }
            else if (at >= 0)
            {
                objectName = name.Substring(0, at);
                domainName = name.Substring(at + 1);
            }
            else if (type == ObjectType.Computer && name.IndexOf('.') > 0)
            {
                // A fully qualified host name: "host.dns.domain"
                int dot = name.IndexOf('.');
                objectName = name.Substring(0, dot);
                domainName = name.Substring(dot + 1);
            }

            if (objectName.Length == 0)
            {
                return null;
            }

            if (type == ObjectType.Any)
            {
                type = objectName.EndsWith("$", StringComparison.Ordinal) ? ObjectType.Computer : ObjectType.User;
            }

            return new DomainObjectDetails(objectName, string.IsNullOrWhiteSpace(domainName) ? null : domainName, type);
        }
    }
}
