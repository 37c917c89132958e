using System;
using System.Text;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;


namespace Evtalor.Common
{
	/// <summary>
	/// Provides functionality to create a formatted SHA-1 or MD5 checksum ...
	/// </summary>
	/// <remarks>
	/// Use the Generate methods with a number of forms of input to create a hash and the Format methods to format it as a string, for a SHA-1 hash as:
	///
	///     CDE703-23DC9D-47F737-4CC3F1-3F385A-A62E32-FDA7
	///
	/// </remarks>

	public static class ChecksumUtilities
	{
		public static Byte[] GenerateSha1Hash(String str)
		{
			var bytes = Encoding.Unicode.GetBytes(str);
			return GenerateSha1Hash(bytes);
		}

		public static Byte[] GenerateSha1Hash(Byte[] bytes)
		{
			using (var hash = SHA1.Create()) {
				return hash.ComputeHash(bytes);
			}
		}

		public static Byte[] GenerateSha1Hash(FileInfo info)
		{
			Guard.NotNull(nameof(info), info);

			using (var hash = SHA1.Create()) {
				using (var stream = info.Open(FileMode.Open, FileAccess.Read, FileShare.Read)) {
					return hash.ComputeHash(stream);
				}
			}
		}

		public static String FormatBytesFromSHA1(Byte[] bytes, Boolean reverse = false)
		{
			/*
			 * Convert SHA1 hash into grouped form. Example: CDE703-23DC9D-47F737-4CC3F1-3F385A-A62E32-FDA7
			 */

			var s = BitConverter.ToString(bytes);

			s = s.Replace("-", String.Empty).ToUpperInvariant();

			if (reverse) {
				s = s.Reverse();
			}

			return String.Format("{0}-{1}-{2}-{3}-{4}-{5}-{6}", s.Substring(0, 6), s.Substring(6, 6), s.Substring(12, 6), s.Substring(18, 6), s.Substring(24, 6), s.Substring(30, 6), s.Substring(36, 4));
		}

		public static Byte[] GenerateMd5Hash(String str)
		{
			var bytes = Encoding.Unicode.GetBytes(str);
			return GenerateMd5Hash(bytes);
		}

		public static Byte[] GenerateMd5Hash(Byte[] bytes)
		{
			using (var hash = MD5.Create()) {
				return hash.ComputeHash(bytes);
			}
		}

		public static Byte[] GenerateMd5Hash(Byte[] bytes, Int32 index, Int32 count)
		{
			using (var hash = MD5.Create()) {
				return hash.ComputeHash(bytes, index, count);
			}
		}

		public static String FormatBytesFromMD5(Byte[] bytes, Boolean reverse = false)
		{
			/*
			 * Convert MD5 hash into grouped form. Example: 540C-C56C-1DCD-E6B0-8051-C1B9-1EDB-ED12.
			 */

			var s = BitConverter.ToString(bytes);

			s = s.Replace("-", String.Empty).ToUpperInvariant();

			if (reverse) {
				s = s.Reverse();
			}

			return String.Format("{0}-{1}-{2}-{3}-{4}-{5}-{6}-{7}", s.Substring(0, 4), s.Substring(4, 4), s.Substring(8, 4), s.Substring(12, 4), s.Substring(16, 4), s.Substring(20, 4), s.Substring(24, 4), s.Substring(28, 4));
		}

	}

}
