/*
 * Result of checking an object, including the case where it was refreshed from Active Directory.
 */
namespace Evtalor.EmailSignatureManager.Shared.Enumerations
{
    public enum ValidateObjectResult
    {
        Valid = 0,

        UpdatedFromActiveDirectory = 1,

        Invalid = 2
    }
}
