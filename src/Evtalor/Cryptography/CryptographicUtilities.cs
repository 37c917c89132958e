/*
 * Wraps AESCryptography so text or bytes are encrypted and decrypted with a passphrase, using the
 * salt that EntropyBytes.GetEntropyBytes returns at the time of each call.
 */
using System.Text;

namespace Evtalor.Cryptography
{
    public static class CryptographicUtilities
    {
        public static string Protect(string plainText, string passPhrase)
        {
            var bytes = Encoding.UTF8.GetBytes(plainText);
            return Protect(bytes, passPhrase);
        }
        public static string Protect(byte[] bytes, string passPhrase)
        {
            var entropy = EntropyBytes.GetEntropyBytes();
            return AESCryptography.Encrypt(bytes, entropy, passPhrase);
        }
        public static byte[] Unprotect(string cipherText, string passPhrase, bool throwIfNoSaltBytes = true)
        {
            var entropy = EntropyBytes.GetEntropyBytes();
            // With no salt and throwIfNoSaltBytes false, null is returned without decrypting.
            // Otherwise Decrypt runs, even with null salt.
            return entropy == null && !throwIfNoSaltBytes ? null : AESCryptography.Decrypt(cipherText, entropy, passPhrase);
        }
        public static string UnprotectToString(string cipherText, string passPhrase, bool throwIfNoSaltBytes = true)
        {
            var bytes = Unprotect(cipherText, passPhrase, throwIfNoSaltBytes);
            return bytes == null ? null : Encoding.UTF8.GetString(bytes);
        }
    }
}
