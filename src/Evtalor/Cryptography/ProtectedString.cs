using System;
using System.Security.Cryptography;
using System.Text;

namespace Evtalor.Cryptography
{
    /// <summary>
    /// Text held encrypted in memory (AES with PassPhrases.ProtectedString and a salt made once per
    /// process); ToString gives back the plain text.
    /// </summary>
    public sealed class ProtectedString
    {
        private static readonly byte[] ProcessSalt = CreateSalt();
        private readonly string _cipherText;

        public static readonly ProtectedString Empty = new ProtectedString(string.Empty);

        public ProtectedString(string value)
        {
            _cipherText = value == null ? null : AESCryptography.Encrypt(Encoding.UTF8.GetBytes(value), ProcessSalt, PassPhrases.ProtectedString);
        }
        public override string ToString()
        {
            return _cipherText == null ? null : Encoding.UTF8.GetString(AESCryptography.Decrypt(_cipherText, ProcessSalt, PassPhrases.ProtectedString));
        }
        private static byte[] CreateSalt()
        {
            var salt = new byte[32];
            using (var generator = RandomNumberGenerator.Create())
                generator.GetBytes(salt);
            return salt;
        }
    }
}
