/*
 * Supplies fixed passphrases for Office 365 settings and ProtectedString encryption.
 */
namespace Evtalor.Cryptography
{
    public static class PassPhrases
    {
        public static string Office365Settings => "<office365-settings-passphrase>";
        public static string ProtectedString => "<protected-string-passphrase>";
    }
}
