/*
 * Records a read of one value from an existing registry key, naming either that value or the
 * default value.
 */
using Microsoft.Win32;

namespace Evtalor.RuntimeSupport.Operations
{
    /// <summary>This class represents the General operation <c>Get Registry Value</c>.</summary>
    public class GetRegistryValueOperation : RegistryOperationBase
    {
        internal GetRegistryValueOperation(string methodName, RegistryKeyEx key, string valueName)
                : base(methodName, key)
        {
            // A null or empty value name selects the wording for the key's default value.
            if (string.IsNullOrEmpty(valueName))
            {
                Description = $"Get default value in key '{key.FullName}'";
            }
            else
            {
                Description = $"Get value '{valueName}' in key '{key.FullName}'";
            }
        }
    }
}
