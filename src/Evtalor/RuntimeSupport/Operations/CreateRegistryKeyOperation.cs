/*
 * Records the creation of a registry key from its hive, path and view option.
 */
using Microsoft.Win32;
using Evtalor.RuntimeSupport.Enumerations;

namespace Evtalor.RuntimeSupport.Operations
{
    /// <summary>This class represents the General operation <c>Create Registry Key</c>.</summary>
    public class CreateRegistryKeyOperation : RegistryOperationBase
    {
        /// <summary>
        /// No key is passed to the base, so Key stays null for this operation.
        /// </summary>
        internal CreateRegistryKeyOperation(string methodName, OpenRegistryKeyOption option, RegistryHive hive, string name)
                : base(methodName)
        {
            Description = $"Create registry key '{hive.ToEnglishName()}\\{name}'; supplied option is {option.ToEnglishName()}";
        }
    }
}
