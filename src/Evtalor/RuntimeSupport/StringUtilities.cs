/*
 * Static helpers for joining text, converting between string and SecureString, and compressing a
 * string into a self-describing byte array. CompressString and DecompressString share one layout:
 * byte 0 is the encoding flag, bytes 1–4 hold the uncompressed byte length in BitConverter's
 * machine byte order, and the GZip data follows. Because DecompressString reads that header back
 * by position, the two methods must change together.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;

namespace Evtalor.RuntimeSupport
{
    public static class StringUtilities
    {
        /// <summary>
        /// If both strings are non-blank, two is appended to one after one is passed through
        /// EnsureEndsWith(Environment.NewLine). If only one is non-blank, it is returned as is. If
        /// one is blank, the result is null even when two has text.
        /// </summary>
        public static string? CombineWithNewLine(string one, string two)
        {
            string? retVal = null;
            if (!string.IsNullOrWhiteSpace(one) && !string.IsNullOrWhiteSpace(two))
            {
                retVal = one.EnsureEndsWith(Environment.NewLine) + two;
            }
            else if(!string.IsNullOrWhiteSpace(one))
            {
                retVal = one;
            }
            return retVal;
        }

        public static SecureString? ToSecureString(string? s)
        {
            if (s != null)
            {
                SecureString retVal = new();
                foreach (char c in s)
                {
                    retVal.AppendChar(c);
                }

                // Locks the instance so callers cannot append to it afterwards. Null input gives
                // null rather than an empty SecureString.
                retVal.MakeReadOnly();
                return retVal;
            }

            return null;
        }

        public static string? FromSecureString(SecureString? ss)
        {
            string? retVal = null;
            if (ss != null)
            {
                // Copies the secret into an unmanaged BSTR; the finally block zeroes and frees
                // that BSTR even if the string conversion throws.
                IntPtr ptr = Marshal.SecureStringToBSTR(ss);
                try
                {
                    retVal = Marshal.PtrToStringBSTR(ptr);
                }
                finally
                {
                    Marshal.ZeroFreeBSTR(ptr);
                }
            }

            return retVal;
        }

        public static byte[] CompressString(string input, bool isASCIIEncoded)
        {
            byte[]? result = null;
            byte[] source;
            if (input == null)
                throw new ArgumentNullException(nameof(input));

            // Encoding.ASCII replaces non-ASCII characters with '?', so only pure ASCII text
            // survives the round trip. Unicode here is UTF-16 at two bytes per character.
            if(isASCIIEncoded)
                source = Encoding.ASCII.GetBytes(input);
            else
                source = Encoding.Unicode.GetBytes(input);

            using (MemoryStream ms = new())
            {
                // leaveOpen keeps ms usable after gzip is disposed, and that disposal flushes the
                // remaining compressed data before ms is read.
                using (GZipStream gzip = new(ms, CompressionMode.Compress, true))
                {
                    gzip.Write(source, 0, source.Length);
                }

                ms.Position = 0;

                byte[] outbuf = new byte[ms.Length];
                ms.Read(outbuf, 0, outbuf.Length);

                result = new byte[outbuf.Length + 5];
                Buffer.BlockCopy(BitConverter.GetBytes(isASCIIEncoded), 0, result, 0, 1);
                // Stores the byte count, not the character count. For example, a 10-character
                // string is stored as 10 with ASCII and 20 with Unicode.
                Buffer.BlockCopy(BitConverter.GetBytes(source.Length), 0, result, 1, 4);
                Buffer.BlockCopy(outbuf, 0, result, 5, outbuf.Length);
            }

            return result;
        }

        public static string DecompressString(byte[] input)
        {
            string? result = null;

            using (MemoryStream ms = new())
            {
                // Expects at least the 5-byte header; the flag must match the encoding used when
                // compressing.
                bool isASCIIEncoded = BitConverter.ToBoolean(input, 0);
                int length = BitConverter.ToInt32(input, 1);
                ms.Write(input, 5, input.Length - 5);

                byte[] buffer = new byte[length];
                ms.Position = 0;
                using (GZipStream gzip = new(ms, CompressionMode.Decompress))
                {
                    int read = 0, n;
                    // Read may return fewer bytes than asked, so the loop repeats until length
                    // bytes arrive or the stream ends. Any bytes that never arrive stay zero in
                    // buffer.
                    while (read < buffer.Length && (n = gzip.Read(buffer, read, buffer.Length - read)) > 0)
                        read += n;
                }

                if(isASCIIEncoded)
                    result = Encoding.ASCII.GetString(buffer);
                else
                    result = Encoding.Unicode.GetString(buffer);
            }

            return result;
        }
        
        internal static string GetBitnessString(bool is64Bit)
        {
            return is64Bit ? "64-bit (x64)" : "32-bit (x86)";
        }
    }
}
