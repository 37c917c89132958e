using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Evtalor.Common;

namespace Evtalor.Cryptography
{
    public static class EntropyBytes
    {
        static EntropyBytes()
        {
            // The salt bytes are taken from the Base64 key bytes in reverse order with an offset.
            GetEntropyBytes = () => Base64Cryptography.GetKeyBytes().Reverse().Skip(32).Take(32).ToArray();
        }
        /// <summary>
        /// Settable so the salt source can be switched. Data protected under one source cannot be
        /// read under another.
        /// </summary>
        public static Func<byte[]> GetEntropyBytes { get; set; }

        /// <summary>
        /// Switches to a set of salt bytes held in a file in the common application data folder.
        /// 
        /// NOTE:
        /// --> Byte array length used is 2048
        /// --> Sum of the first two bytes and the last byte is used as the skip length
        /// --> The 32 bytes after the skipped ones are used as the salt bytes
        /// </summary>
        public static void StoreEntropyInProgramData(string basisFileName, bool canCreateIfMissingOrInvalid)
        {
            var fileName = basisFileName.EnsureEndsWith(".bin");
            // The delegate below reads the file on every call rather than once here.
            EntropyFile = FileUtilities.GetCommonApplicationDataFolder().GetFile(fileName, null, false);
            GetEntropyBytes = () => GetEntropyBytesFromFile(canCreateIfMissingOrInvalid);
        }
        private static byte[] GetEntropyBytesFromFile(bool canCreateIfMissingOrInvalid)
        {
            byte[] entropyBytes = null;

            // 1. Check file information retrieved is up to date.
            EntropyFile.Refresh();

            // 2. If the file that should be seeded at deployment exists, fetch the bytes.
            if (EntropyFile.Exists && EntropyFile.Length == 2048)
                entropyBytes = File.ReadAllBytes(EntropyFile.FullName);

            // 3. Otherwise fetch random bytes, if so configured, to save the file so the rest of the code works fine.
            else if (canCreateIfMissingOrInvalid)
            {
                // A file of the wrong length is replaced. Anything protected with the old salt can
                // no longer be decrypted.
                entropyBytes = new byte[2048];
                using (var generator = RandomNumberGenerator.Create())
                    generator.GetBytes(entropyBytes);
                EntropyFile.Delete();
                EntropyFile.Directory.Create();
                File.WriteAllBytes(EntropyFile.FullName, entropyBytes);
            }

            // 4. Extract specific bytes at an offset derived from the bytes themselves.
            if (entropyBytes != null)
            {
                // Each byte is at most 255, so the sum is between 0 and 765. Skip plus 32 is at
                // most 797, well inside 2048, so 32 bytes are always returned.
                int sum = entropyBytes[0] + entropyBytes[1] + entropyBytes[entropyBytes.Length - 1];
                return entropyBytes.Skip(sum).Take(32).ToArray();
            }

            // 5. Return nothing if the file is invalid, missing or cannot be created.
            return null;
        }
        private static FileInfo EntropyFile { get; set; }
    }
}
