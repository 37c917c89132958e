/*
 * Encrypts bytes with DES and returns them as Base64, with a one-byte version tag appended to the
 * ciphertext before encoding. Decoding strips whitespace, reads and removes that trailing tag, and
 * uses it to choose the key and IV again. The string overloads convert text through the caller's
 * encoding around the byte overloads.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Evtalor.RuntimeSupport.Cryptography
{
    public static class Base64Cryptography
    {
        public static string EncodeToBase64(string input, Encoding encoding)
        {
            return EncodeToBase64( encoding.GetBytes( input ) );
        }

        public static string DecodeFromBase64(string input, Encoding encoding)
        {
            var bytes = DecodeFromBase64( input );
            return encoding.GetString( bytes );
        }

        public static string EncodeToBase64(byte[] data)
        {
            // Version 1 is the only value for which the key and IV helpers return bytes.
            var version = (byte)1;
            byte[] resultBytes = null;
            using (var dcsp = new DESCryptoServiceProvider())
            {
                // Key and IV lengths come from the provider's own defaults, so the slices always
                // match what DES expects.
                var key = GetDESKeyBytes( dcsp.Key.Length, version );
                var iv = GetDESIVBytes( dcsp.IV.Length, version );
                using (var des = dcsp.CreateEncryptor(key, iv))
                {
                    resultBytes = des.TransformFinalBlock( data, 0, data.Length );
                }
                // The tag goes on after encryption so DecodeFromBase64 can read it from the last
                // byte without decrypting first.
                resultBytes = Utilities.AddByte( resultBytes, version );
            }
            return Convert.ToBase64String( resultBytes );
        }

        public static byte[] DecodeFromBase64(string data)
        {
            // Carriage returns, newlines, tabs and spaces are removed first, so wrapped or
            // indented Base64 still decodes.
            var resultBytes = Convert.FromBase64String( CleanBase64String( data ) );

            var upperBound = resultBytes.GetUpperBound( 0 );
            // An empty decoded array gives an upper bound of -1, and this index then throws.
            var version = resultBytes[upperBound];

            // The tag is not part of the ciphertext and must be removed before decryption.
            resultBytes = Utilities.RemoveLastByte( resultBytes );

            using (var dcsp = new DESCryptoServiceProvider())
            {
                var key = GetDESKeyBytes( dcsp.Key.Length, version );
                var iv = GetDESIVBytes( dcsp.IV.Length, version );
                using (var des = dcsp.CreateDecryptor(key, iv))
                {
                    return des.TransformFinalBlock( resultBytes, 0, resultBytes.Length );
                }
            }
        }

        /// <summary>
        /// Key and IV are drawn from the same GetKeyBytes material, passed 150 for the key and 50
        /// for the IV with the required length.
        /// </summary>
        private static byte[] GetDESKeyBytes(int length, byte version)
        {
            if (version == 1)
            {
                return Utilities.GetBytes( GetKeyBytes(), 150, length );
            }
            else
            {
                return null;
            }
        }

        private static byte[] GetDESIVBytes(int length, byte version)
        {
            if (version == 1)
            {
                return Utilities.GetBytes( GetKeyBytes(), 50, length );
            }
            else
            {
                return null;
            }
        }

        private static string CleanBase64String(string base64String)
        {
            return base64String.Replace( "\r", string.Empty )
                .Replace( "\n", string.Empty )
                .Replace( "\t", string.Empty )
                .Replace( " ", string.Empty );
        }

        public static byte[] GetKeyBytes()
        {
            // Placeholder: 256 bytes of key material to be supplied.
            return new byte[256];
        }
    }
}
