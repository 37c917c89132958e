/*
 * Records the deletion of one named value, or of the default value, from an existing registry key.
 */
using Microsoft.Win32;

namespace Evtalor.RuntimeSupport.Operations
{
    /// <summary>This class represents the General operation <c>Delete Registry Value</c>.</summary>
    public class DeleteRegistryValueOperation : RegistryOperationBase
    {
        internal DeleteRegistryValueOperation(string methodName, RegistryKeyEx key, string valueName)
                : base(methodName, key)
        {
            // Null and empty names both mean the key's default value, so both get the "default
            // value" wording.
            if (string.IsNullOrEmpty(valueName))
            {
                Description = $"Delete default value in key '{key.FullName}'";
            }
            else
            {
                Description = $"Delete value '{valueName}' in key '{key.FullName}'";
            }
        }
    }
}
