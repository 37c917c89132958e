/*
 * Records enumeration of an existing key's sub-keys, keeping the key and describing it by its full
 * name.
 */
using Microsoft.Win32;

namespace Evtalor.RuntimeSupport.Operations
{
    /// <summary>This class represents the General operation <c>Enumerate SubKeys</c>.</summary>
    public class EnumerateSubKeysOperation : RegistryOperationBase
    {
        internal EnumerateSubKeysOperation(string methodName, RegistryKeyEx key)
                : base(methodName, key)
        {
            Description = $"Enumerate sub-keys in key '{key.FullName}'";
        }
    }
}
