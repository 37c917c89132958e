/*
 * Records enumeration of an existing key's values; the description set here replaces the base
 * default, the wrapped method name.
 */
namespace Evtalor.RuntimeSupport.Operations
{
    /// <summary>This class represents the General operation <c>EnumerateValues</c>.</summary>
    public class EnumerateValuesOperation : RegistryOperationBase
    {
        internal EnumerateValuesOperation(string methodName, RegistryKeyEx key)
                : base(methodName, key)
        {
            Description = $"Enumerate the values in key '{key.FullName}'";
        }
    }
}
