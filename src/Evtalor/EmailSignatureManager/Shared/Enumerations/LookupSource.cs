/*
 * Which kind of key a lookup uses; zero is UserPrincipalName.
 */
namespace Evtalor.EmailSignatureManager.Shared.Enumerations
{
    public enum LookupSource
    {
        UserPrincipalName = 0,
        EmailAddress = 1,
        Identifier = 2
    }
}
