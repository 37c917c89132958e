/*
 * Looks up image MIME types and file extensions in the system's image decoder list, which the
 * static constructor reads once and every lookup then shares. The lookups on an Image match the
 * decoder by the image's raw format GUID. The lookup by string searches each decoder's extension
 * list instead.
 */
using System.Drawing.Imaging;
using System.Linq;

namespace System.Drawing
{
	public static partial class ImageExtensions
	{
		private static ImageCodecInfo GetCodecInfo(this Image image)
		{
			return Codecs.FirstOrDefault(c => c.FormatID.Equals(image.RawFormat.Guid));
		}

		public static string GetMimeType(this Image image)
		{
			ImageCodecInfo info = GetCodecInfo(image);
			if (info != null)
			{
				return info.MimeType;
			}

			return "image/unknown";
		}

		public static string GetFileExtension(this Image image)
		{
			ImageCodecInfo info = GetCodecInfo(image);
			if (info != null)
			{
				string extensions = info.FilenameExtension.ToLowerInvariant();

				// Windows (or .NET) concatenate extensions like *.jpg;*.jpeg;*.jpe;*.jif;*.jfif;*.jfi
				int idx = extensions.IndexOf(";");
				if (idx != -1)
				{
					extensions = extensions.Substring(0, idx);
				}

				// Some .NET codecs like to include the period in the extension
				idx = extensions.IndexOf(".");
				// For a list such as "*.JPG;*.JPEG", the lowercased first entry is "*.jpg", and
				// the substring from its period gives ".jpg".
				if (idx != -1)
				{
					return extensions.Substring(idx);
				}

				return "." + extensions;
			}

			return String.Empty;
		}

		public static string? GetMimeType(string extension)
		{
			string? mimeType = null;

			if (!extension.IsNullOrWhiteSpace())
			{
				//"*.ecw"
				string toCheck = "*" + extension.EnsureStartsWith(".");
				// For "png" the search text is "*.png". The first decoder whose lowercased list
				// contains it supplies the result, and blank input gives null.
				var check = toCheck.ToLowerInvariant();

				foreach (var codec in Codecs)
				{
					if (codec.FilenameExtension != null)
					{
						var ext = codec.FilenameExtension.ToLowerInvariant();
						if (ext.Contains(check))
						{
							mimeType = codec.MimeType;
							break;
						}
					}
				}
			}

			return mimeType;
		}

		private static ImageCodecInfo[] Codecs { get; }

		static ImageExtensions()
		{
			Codecs = ImageCodecInfo.GetImageDecoders();
		}
	}
}
