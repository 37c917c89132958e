#region

using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

#endregion

namespace Evtalor.Cryptography
{
    /// <summary>
    ///     Represents a crytograpy class that for encoding and decoding with base64.
    /// </summary>
    public static class Base64Cryptography
    {
        #region Public Methods
        /// <summary>
        ///     Encodes a specified string with specified encoding.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <param name="encoding">The encoding.</param>
        /// <returns>A encoded base64 format string.</returns>
        public static string EncodeToBase64(string input, Encoding encoding)
        {
            return EncodeToBase64(encoding.GetBytes(input));
        }
        /// <summary>
        ///     Decodes a specified base64 string with specified encoding.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <param name="encoding">The encoding.</param>
        /// <returns>A decoded string.</returns>
        public static string DecodeFromBase64(string input, Encoding encoding)
        {
            byte[] decodeBytes = DecodeFromBase64(input);
            return encoding.GetString(decodeBytes);
        }
        /// <summary>
        ///     Encodes a set of bytes to base64.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns>A encoded base64 string.</returns>
        public static string EncodeToBase64(byte[] data)
        {
            const byte version = 1;
            byte[] encoded = null;
            using (DES dES = DES.Create())
            {
                byte[] keyBytes = GetDESKeyBytes(dES.Key.Length, version);
                byte[] ivBytes = GetDESIVBytes(dES.IV.Length, version);
                using (ICryptoTransform encryptor = dES.CreateEncryptor(keyBytes, ivBytes))
                {
                    encoded = encryptor.TransformFinalBlock(data, 0, data.Length);
                }

                byte[] versionBytes = { version };
                encoded = encoded.Concat(versionBytes).ToArray();
            }

            return Convert.ToBase64String(encoded);
        }
        /// <summary>
        ///     Decodes a base64 encoded string into a set of bytes.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns>A decoded set of bytes.</returns>
        public static byte[] DecodeFromBase64(string data)
        {
            byte[] dataFromBase64String = Convert.FromBase64String(CleanBase64String(data));
            int upperBound = dataFromBase64String.GetUpperBound(0);
            byte version = dataFromBase64String[upperBound];
            dataFromBase64String = dataFromBase64String.Take(upperBound).ToArray();
            using (DES dES = DES.Create())
            {
                byte[] keyBytes = GetDESKeyBytes(dES.Key.Length, version);
                byte[] ivBytes = GetDESIVBytes(dES.IV.Length, version);
                using (ICryptoTransform encryptor = dES.CreateDecryptor(keyBytes, ivBytes))
                {
                    return encryptor.TransformFinalBlock(dataFromBase64String, 0, dataFromBase64String.Length);
                }
            }
        }
        #endregion

        #region Private Methods

        private static byte[] GetDESKeyBytes(int length, byte version)
        {
            // Version 1 used skip: 150 take: 8 (default)
            if (version == 1) return GetKeyBytes().Skip(150).Take(length).ToArray();

            return null;
        }
        private static byte[] GetDESIVBytes(int length, byte version)
        {
            // Version 1 used skip: 50 take: 8 (default)
            if (version == 1) return GetKeyBytes().Skip(50).Take(length).ToArray();

            return null;
        }
        private static string CleanBase64String(string base64String)
        {
            return base64String.Replace("\r", string.Empty)
                .Replace("\n", string.Empty)
                .Replace("\t", string.Empty)
                .Replace(" ", string.Empty);
        }

        public static byte[] GetKeyBytes()
        {
            // Placeholder key material; supply the real key bytes at deployment.
            return new byte[256];
        }
        #endregion
    }
}
