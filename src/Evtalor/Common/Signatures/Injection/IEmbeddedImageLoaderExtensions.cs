using Evtalor.EmailSignatureManager.Shared.Models;
using HtmlAgilityPack;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Evtalor.Common.Signatures.Injection
{
	/// <summary>
	/// Embeds the images of a signature: each URL is loaded, given a file name and content id, and the img elements that
	/// show it are pointed at "cid:" + the content id.
	/// </summary>
	public static class IEmbeddedImageLoaderExtensions
	{
		public static EmbeddedImagesBuilder EmbedImagesInto(this IEmbeddedImageLoader loader, string html, ICollection<string?>? urls, OperationBase parentOperation)
		{
			Guard.NotNull(nameof(loader), loader);
			Guard.NotNull(nameof(html), html);

			var images = new EmbeddedImageCollection();
			if (urls.IsNullOrEmpty())
			{
				return new EmbeddedImagesBuilder(html, images);
			}

			var document = new HtmlDocument();
			document.LoadHtml(html);
			var imageNodes = document.DocumentNode.Descendants().Where(n => n.IsImageElement()).ToList();
			var changed = false;
			foreach (var url in urls.Where(u => !string.IsNullOrWhiteSpace(u)).Distinct(StringComparer.OrdinalIgnoreCase))
			{
				var data = loader.GetImageData(url!, parentOperation);
				if (data is null)
				{
					parentOperation.Warning("Unable to load the image {ImageUrl}; it is not embedded", url);
					continue;
				}
				var fileName = loader.BuildNextFileName(url!, data.Extension ?? string.Empty, images.Count + 1);
				var contentIdentifier = loader.BuildContentIdentitifer(url!, fileName);
				foreach (var node in imageNodes)
				{
					var source = CoreHtmlUtilities.DecodeHtmlFragment(node.GetAttributeValue("src", string.Empty));
					if (source.Equals(url, StringComparison.OrdinalIgnoreCase))
					{
						node.SetAttributeValue("src", "cid:" + contentIdentifier);
						changed = true;
					}
				}
				images.Add(new EmbeddedImage(url, fileName));
			}
			return new EmbeddedImagesBuilder(changed ? document.DocumentNode.OuterHtml : html, images);
		}
	}

	/// <summary>
	/// The HTML with embedded images, ready to make the signature that carries them.
	/// </summary>
	public class EmbeddedImagesBuilder
	{
		private readonly string _html;
		private readonly EmbeddedImageCollection _images;

		internal EmbeddedImagesBuilder(string html, EmbeddedImageCollection images)
		{
			_html = html;
			_images = images;
		}

		public ISignature Build(ISignature signature)
		{
			return new SignatureWithEmbeddedImages(signature.Name, _html, signature.PlainText, _images);
		}
	}
}
