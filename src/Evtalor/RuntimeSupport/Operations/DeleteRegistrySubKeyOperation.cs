/*
 * Records the deletion of a sub-key under an existing key, with the description worded by whether
 * the delete is recursive.
 */
using Microsoft.Win32;

namespace Evtalor.RuntimeSupport.Operations
{
    /// <summary>This class represents the General operation <c>Delete Registry SubKey</c>.</summary>
    public class DeleteRegistrySubKeyOperation : RegistryOperationBase
    {
        internal DeleteRegistrySubKeyOperation(string methodName, RegistryKeyEx key, string name, bool recursive)
                : base(methodName, key)
        {
            // The recursive flag changes only the wording, and assigning Description also marks it
            // as custom.
            if (recursive)
            {
                Description = $"Recursively delete sub-key '{name}' in key '{key.FullName}'";
            }
            else
            {
                Description = $"Delete sub-key '{name}' in key '{key.FullName}'";
            }
        }
    }
}
