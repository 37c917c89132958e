using System;

namespace Evtalor.EmailSignatureManager.Shared.Parsing
{
    /// <summary>
    /// Attached to members to give the Active Directory field name they map to.
    /// </summary>
    internal class ActiveDirectoryMappingAttribute : Attribute
    {
        private readonly string _mappedName;

        /// <summary>
        /// The stored name always begins with "#". For example, "mail" is stored as "#mail".
        /// </summary>
        public ActiveDirectoryMappingAttribute(string mappedName)
        {
            // Add a hash to the start of Active Directory fields
            _mappedName = "#" + mappedName;
        }

        public string MappedName => _mappedName;
    }
}
