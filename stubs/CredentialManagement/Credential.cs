// Stand-in for the CredentialManagement library's Credential class (a wrapper of the Windows Credential Manager,
// not available here): only IsMarshalledCredential, which NetworkCredentialExtensions.IsMarshalled calls.
namespace CredentialManagement
{
    public static class Credential
    {
        /// <summary>
        /// True for a user name that is a marshalled credential (CredMarshalCredential output, which always starts
        /// with "@@") rather than an account name.
        /// </summary>
        public static bool IsMarshalledCredential(string userName)
        {
            return userName != null && userName.StartsWith("@@", System.StringComparison.Ordinal);
        }
    }
}
