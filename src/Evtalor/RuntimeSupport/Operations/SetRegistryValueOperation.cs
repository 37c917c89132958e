/*
 * Records a write of one value into an existing registry key, naming either that value or the
 * default value.
 */
using Microsoft.Win32;

namespace Evtalor.RuntimeSupport.Operations
{
    /// <summary>This class represents the General operation <c>Set Registry Value</c>.</summary>
    public class SetRegistryValueOperation : RegistryOperationBase
    {
        internal SetRegistryValueOperation(string methodName, RegistryKeyEx key, string valueName)
                : base(methodName, key)
        {
            // A null or empty name means the default value; for example "" gives "Set default
            // value in key ...".
            if (string.IsNullOrEmpty(valueName))
            {
                Description = $"Set default value in key '{key.FullName}'";
            }
            else
            {
                Description = $"Set value '{valueName}' in key '{key.FullName}'";
            }
        }
    }
}
