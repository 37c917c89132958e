/*
 * Encrypt and Decrypt each build a fresh Aes instance through CreateAes. CreateAes derives the key
 * again from the pass phrase and salt on every call, so both sides must pass the same salt and
 * phrase. Encrypt puts its generated IV in front of the cipher text, and Decrypt splits that
 * prefix off before decrypting the rest.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace Evtalor.Cryptography
{
    /// <summary>
    /// AES-256 (CBC) with a key derived from a pass phrase and salt (PBKDF2); a random IV leads the
    /// cipher text, so each call gives a new result. Output is Base64.
    /// </summary>
    public static class AESCryptography
    {
        /// <summary>
        /// Changing the iteration count changes the derived key, so text encrypted before the
        /// change no longer decrypts.
        /// </summary>
        private const int Iterations = 10000;

        public static string Encrypt(byte[] plainBytes, byte[] saltBytes, string passPhrase)
        {
            Common.Guard.NotNull(plainBytes);
            using (var aes = CreateAes(saltBytes, passPhrase))
            {
                aes.GenerateIV();
                using (var encryptor = aes.CreateEncryptor())
                {
                    var cipherBytes = encryptor.TransformFinalBlock(plainBytes, 0, plainBytes.Length);
                    return Convert.ToBase64String(aes.IV.Concat(cipherBytes).ToArray());
                }
            }
        }
        public static byte[] Decrypt(string cipherText, byte[] saltBytes, string passPhrase)
        {
            Common.Guard.NotNull(cipherText);
            var data = Convert.FromBase64String(cipherText);
            using (var aes = CreateAes(saltBytes, passPhrase))
            {
                // AES blocks are 128 bits, so the IV is the first 16 bytes of the decoded data.
                var ivLength = aes.BlockSize / 8;
                if (data.Length < ivLength) throw new CryptographicException("The cipher text is too short");
                aes.IV = data.Take(ivLength).ToArray();
                using (var decryptor = aes.CreateDecryptor())
                    return decryptor.TransformFinalBlock(data, ivLength, data.Length - ivLength);
            }
        }
        private static Aes CreateAes(byte[] saltBytes, string passPhrase)
        {
            if (saltBytes == null) throw new ArgumentNullException(nameof(saltBytes), "No salt bytes are available");
            Common.Guard.NotNull(passPhrase);
            var aes = Aes.Create();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            using (var derivation = new Rfc2898DeriveBytes(passPhrase, saltBytes, Iterations))
                aes.Key = derivation.GetBytes(32);
            return aes;
        }
    }
}
