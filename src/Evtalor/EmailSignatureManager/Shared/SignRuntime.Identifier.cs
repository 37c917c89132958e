namespace Evtalor.EmailSignatureManager.Shared
{
    public static partial class SignRuntime
    {
        /// <summary>
        /// The mailbox identifier for a user principal name, or null when there is none.
        /// </summary>
        internal static string BuildIdentifierIfDefined(string userPrincipalName)
        {
            return string.IsNullOrWhiteSpace(userPrincipalName) ? null : BuildIdentifier(userPrincipalName);
        }
    }
}
