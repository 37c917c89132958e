/*
 * Records the opening of a registry key by hive and path, before any key object exists, so the
 * base receives no key and Key stays null.
 */
using Microsoft.Win32;
using Evtalor.RuntimeSupport.Enumerations;

namespace Evtalor.RuntimeSupport.Operations
{
    /// <summary>This class represents the General operation <c>Open Registry Key</c>.</summary>
    public class OpenRegistryKeyOperation : RegistryOperationBase
    {
        internal OpenRegistryKeyOperation(string methodName, OpenRegistryKeyOption option, RegistryHive hive, string name, bool writable)
            : base(methodName)
        {
            // Only the access wording differs; both texts end with the supplied view option.
            if (writable)
            {
                Description = $"Open registry key '{hive.ToEnglishName()}\\{name}' for read/write access; supplied option is {option.ToEnglishName()}";
            }
            else
            {
                Description = $"Open registry key '{hive.ToEnglishName()}\\{name}' for read-only access; supplied option is {option.ToEnglishName()}";
            }
        }
    }
}
