/*
 * Maps images and file extensions to codec information taken from the decoder list, which the
 * static constructor fetches once. An image lookup matches the image's raw format GUID against
 * each codec's format ID, then reads that codec's MIME type or the first extension it lists. An
 * extension lookup searches the codecs' extension lists for a substring and returns the first
 * match.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;

namespace Evtalor.Common
{
	public static class DrawingExtensions
	{
		private static ImageCodecInfo[] Codecs { get; }

		static DrawingExtensions()
		{
			// NB: We specifically would like an array here because each call to this method produces different objects that are not referentially equal.
			Codecs = ImageCodecInfo.GetImageDecoders();
		}

		private static ImageCodecInfo GetCodecInfo(this Image image)
		{
			var info = Codecs.FirstOrDefault((c) => { return (c.FormatID.Equals(image.RawFormat.Guid)); });
			return info;
		}

		public static string GetMimeType(this Image image)
		{
			var codecInfo = image.GetCodecInfo();
			if (codecInfo != null)
				return (codecInfo.MimeType);
			else
				return ("image/unknown");
		}

		public static string GetFileExtension(this Image image)
		{
			var codecInfo = image.GetCodecInfo();
			if (codecInfo != null)
			{
				var extensions = codecInfo.FilenameExtension.ToLowerInvariant();
				// Only the first entry of a semicolon-separated list is kept, and then the text
				// from its dot onward, so "*.JPG;*.JPEG" gives ".jpg".
				var sepIndex = extensions.IndexOf(";");
				if (sepIndex != -1)
					extensions = extensions.Substring(0, sepIndex);

				// (This will strip anything preceding a dot...)
				sepIndex = extensions.IndexOf(".");
				if (sepIndex != -1)
					return (extensions.Substring(sepIndex));
				else
					return ("." + extensions);
			}

			// An empty string, not null, means no decoder matches the image's format.
			return (string.Empty);
		}

		public static string GetMimeType(string extension)
		{
			string mimeType = null;
			if (!string.IsNullOrWhiteSpace(extension))
			{
				// The extension, after EnsureStartsWith, gets a "*" prefix and is lowercased. The
				// first codec whose lowercased list contains it as a substring wins, and a blank
				// input or no match returns null.
				var extToMatch = $"*{extension.EnsureStartsWith(".")}".ToLowerInvariant();
				foreach (var item in Codecs)
				{
					var extensions = item.FilenameExtension;
					if ((extensions != null) && extensions.ToLowerInvariant().Contains(extToMatch))
					{
						mimeType = item.MimeType;
						break;
					}
				}
			}
			return (mimeType);
		}
	}
}
