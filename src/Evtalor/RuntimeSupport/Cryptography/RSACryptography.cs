/*
 * Encrypts and decrypts byte arrays and files with a hybrid scheme. A fresh Rijndael key and IV
 * encrypt the data, that key is wrapped with RSA PKCS#1 key exchange, and the output is laid out
 * as wrapped key, then IV, then ciphertext. RSA objects come from GetRSAObject, which asks a
 * handler registered through RegisterGetRSAObjectHandler or, for encryption only, loads a public
 * key from resources, so decryption needs a handler registered first. Failures at each level are
 * rethrown as a CryptographicException wrapping the lower one, so one error can arrive nested
 * several deep. GenerateKeyPairFiles writes a matching pair of XML key files.
 */
namespace Evtalor.RuntimeSupport.Cryptography
{
    using System;
    using System.IO;
    using System.Security.Cryptography;
    using Evtalor.Common;
    using Evtalor.RuntimeSupport.Properties;

    public static class RSACryptography
    {
        /// <summary>
        /// Process-wide and shared by all callers; it is assigned without locking, so whichever
        /// registration ran last wins. Null means no handler is registered.
        /// </summary>
        private static GetRSAObjectHandler _getRSAObjectHandler;

        /// <summary>
        /// Receives true when a private key is needed for decryption and false for encryption; a
        /// null return is turned into a CryptographicException.
        /// </summary>
        public delegate RSA GetRSAObjectHandler(bool forDecryption);

        /// <summary>
        /// Replaces any earlier handler. Passing null falls back to the built-in public key for
        /// encryption and makes every decryption fail.
        /// </summary>
        public static void RegisterGetRSAObjectHandler(GetRSAObjectHandler handler)
        {
            _getRSAObjectHandler = handler;
        }

        /// <summary>
        /// A registered handler serves both directions. With no handler, decryption throws and
        /// encryption gets a new RSA loaded from the resource XML.
        /// </summary>
        private static RSA GetRSAObject(bool forDecryption)
        {
            try
            {
                if (_getRSAObjectHandler != null)
                {
                    var rsa = _getRSAObjectHandler(forDecryption);
                    if (rsa == null)
                    {
                        throw new CryptographicException($"The registered handler failed to return a valid RSA object (forDecryption = {forDecryption})");
                    }
                    return rsa;
                }
                else if (forDecryption)
                {
                    throw new CryptographicException("There is no registered handler to create an RSA object for decryption");
                }
                var publicRsa = RSA.Create();
                publicRsa.FromXmlString(Resources.PublicKeyConfigurationXml);
                return publicRsa;
            }
            catch (Exception ex)
            {
                // Every failure above, including the two CryptographicExceptions thrown on
                // purpose, ends up as the inner exception of this one.
                throw new CryptographicException($"An unexpected exception creating the RSA object (forDecryption = ${forDecryption})", ex);
            }
        }

        public static void EncryptFile(string sourceFileName, string targetFileName)
        {
            Guard.NotNullEmptyOrWhitespace(nameof(sourceFileName), sourceFileName);
            Guard.NotNullEmptyOrWhitespace(nameof(targetFileName), targetFileName);

            try
            {
                // Runs before GetRSAObject, so the target is cleared even if key lookup or
                // encryption fails afterward. File.OpenWrite below does not truncate, so a longer
                // existing file would otherwise keep its trailing bytes.
                FileUtilities.DeleteFile(targetFileName, true);
                var publicRsa = GetRSAObject(false);
                byte[] buffer = null;
                using (var sourceStream = File.OpenRead(sourceFileName))
                {
                    // The whole source file is held in memory at once, so its length must fit in a
                    // single byte array.
                    buffer = new byte[sourceStream.Length];
                    sourceStream.Read(buffer, 0, buffer.Length);
                }
                var encryptedBuffer = Encrypt(buffer, publicRsa);
                using (var targetStream = File.OpenWrite(targetFileName))
                {
                    targetStream.Write(encryptedBuffer, 0, encryptedBuffer.Length);
                }
            }
            catch (Exception ex)
            {
                throw new CryptographicException("An unexpected exception encrypting file '" + sourceFileName + "'", ex);
            }
        }

        public static byte[] Encrypt(byte[] input)
        {
            // Null and empty input are rejected before any key is fetched. These Guard exceptions
            // sit outside the try, so they reach the caller unwrapped.
            Guard.NotNull(nameof(input), input);
            Guard.NotEmpty(nameof(input), input);
            try
            {
                var publicRsa = GetRSAObject(false);
                return Encrypt(input, publicRsa);
            }
            catch (Exception ex)
            {
                throw new CryptographicException("An unexpected exception encrypting the input byte array", ex);
            }
        }

        private static byte[] Encrypt(byte[] input, RSA rsa)
        {
            Guard.NotNull(nameof(input), input);
            Guard.NotEmpty(nameof(input), input);
            Guard.NotNull(nameof(rsa), rsa);
            byte[] buffer = null;
            try
            {
                // Each call gets a new random key and IV, so encrypting the same input twice
                // yields different output.
                using (Rijndael encryptionKey = Rijndael.Create())
                {
                    byte[] encryptedBuffer = null;
                    using (var transform = encryptionKey.CreateEncryptor())
                    {
                        // TransformFinalBlock pads the data to whole blocks; with the default
                        // 16-byte block, a 100-byte input becomes 112 bytes of ciphertext.
                        encryptedBuffer = transform.TransformFinalBlock(input, 0, input.Length);
                    }
                    var rsaFormatter = new RSAPKCS1KeyExchangeFormatter(rsa);
                    // The wrapped key's length equals the RSA modulus size in bytes, e.g. 256 for
                    // a 2048-bit key. Decrypt relies on this to find where the IV starts.
                    var encryptedKey = rsaFormatter.CreateKeyExchange(encryptionKey.Key);
                    // Layout is [wrapped key][IV][ciphertext]; with a 2048-bit key and 100-byte
                    // input that is 256 + 16 + 112 = 384 bytes.
                    buffer = new byte[encryptedKey.Length + encryptionKey.IV.Length + encryptedBuffer.Length];
                    Buffer.BlockCopy(encryptedKey, 0, buffer, 0, encryptedKey.Length);
                    Buffer.BlockCopy(encryptionKey.IV, 0, buffer, encryptedKey.Length, encryptionKey.IV.Length);
                    Buffer.BlockCopy(encryptedBuffer, 0, buffer, encryptedKey.Length + encryptionKey.IV.Length, encryptedBuffer.Length);
                }
            }
            catch (Exception ex)
            {
                throw new CryptographicException("An unexpected exception encrypting the input byte array", ex);
            }
            return buffer;
        }

        public static void DecryptFile(string sourceFileName, string targetFileName)
        {
            Guard.NotNullEmptyOrWhitespace(nameof(sourceFileName), sourceFileName);
            Guard.NotNullEmptyOrWhitespace(nameof(targetFileName), targetFileName);

            try
            {
                FileUtilities.DeleteFile(targetFileName, true);
                var privateRsa = GetRSAObject(true);
                byte[] buffer = null;
                using (var sourceStream = File.OpenRead(sourceFileName))
                {
                    buffer = new byte[sourceStream.Length];
                    sourceStream.Read(buffer, 0, buffer.Length);
                }
                var decryptedBuffer = Decrypt(buffer, privateRsa);
                using (var targetStream = File.OpenWrite(targetFileName))
                {
                    targetStream.Write(decryptedBuffer, 0, decryptedBuffer.Length);
                }
            }
            catch (Exception ex)
            {
                throw new CryptographicException("An unexpected exception decrypting file '" + sourceFileName + "'", ex);
            }
        }

        public static byte[] Decrypt(byte[] input)
        {
            Guard.NotNull(nameof(input), input);
            Guard.NotEmpty(nameof(input), input);
            try
            {
                var privateRsa = GetRSAObject(true);
                return Decrypt(input, privateRsa);
            }
            catch (Exception ex)
            {
                throw new CryptographicException("An unexpected exception decrypting the input byte array", ex);
            }
        }

        private static byte[] Decrypt(byte[] input, RSA rsa)
        {
            Guard.NotNull(nameof(input), input);
            Guard.NotEmpty(nameof(input), input);
            Guard.NotNull(nameof(rsa), rsa);
            byte[] buffer = null;
            try
            {
                // KeySize >> 3 converts bits to bytes. The private key must have the same modulus
                // size as the public key used to encrypt, or the slices below are misaligned.
                var encryptedKey = new byte[rsa.KeySize >> 3];
                Buffer.BlockCopy(input, 0, encryptedKey, 0, encryptedKey.Length);
                var deformatter = new RSAPKCS1KeyExchangeDeformatter(rsa);
                var decryptedKey = deformatter.DecryptKeyExchange(encryptedKey);
                // This instance's own random key and IV are used only for IV.Length, which sizes
                // the IV slice; the real key and IV come from the input.
                using (Rijndael decryptionKey = Rijndael.Create())
                {
                    var IV = new byte[decryptionKey.IV.Length];
                    Buffer.BlockCopy(input, encryptedKey.Length, IV, 0, IV.Length);
                    using (var transform = decryptionKey.CreateDecryptor(decryptedKey, IV))
                    {
                        // For the 384-byte example: key bytes 0–255, IV bytes 256–271, and
                        // ciphertext from 272 with length 384 − 272 = 112.
                        var inputIndex = encryptedKey.Length + IV.Length;
                        // Input shorter than key plus IV, or with a damaged tail, fails here or in
                        // the copies above and surfaces as the wrapping CryptographicException.
                        buffer = transform.TransformFinalBlock(input, inputIndex, input.Length - inputIndex);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new CryptographicException("An unexpected exception decrypting the input byte array", ex);
            }
            return buffer;
        }

        /// <summary>
        /// Both files come from the same newly created RSA key; e.g. basis "keys\App" gives
        /// "keys\App.Public.xml" and "keys\App.Private.xml". The public file uses the XML form that
        /// FromXmlString reads in GetRSAObject.
        /// </summary>
        public static void GenerateKeyPairFiles(string basisFileName)
        {
            using (var rsa = RSA.Create())
            {
                WriteKeyConfigurationToFile(basisFileName + ".Public.xml", rsa, false);
                WriteKeyConfigurationToFile(basisFileName + ".Private.xml", rsa, true);
            }
        }

        private static void WriteKeyConfigurationToFile(string fileName, RSA rsa, bool includePrivate)
        {
            FileUtilities.DeleteFile(fileName, true);
            using (var file = File.CreateText(fileName))
            {
                // With includePrivate true the private parameters are included; with false only
                // the public part is written.
                var xmlString = rsa.ToXmlString(includePrivate);
                file.WriteLine(xmlString);
            }
        }
    }
}
