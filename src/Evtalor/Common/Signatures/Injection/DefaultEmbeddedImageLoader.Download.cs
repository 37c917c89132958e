/*
 * Fetches an image over HTTP for embedding and keeps its bytes per URL, so each URL is fetched
 * once. Any failure is logged and gives null, and failures are not cached, so a later call tries
 * again.
 */
using System;
using System.IO;
using System.Net.Http;

namespace Evtalor.Common.Signatures.Injection;

public partial class DefaultEmbeddedImageLoader
{
	/// <summary>
	/// Downloads the image once per URL (later calls use the cache); null if it cannot be loaded.
	/// </summary>
	public ImageData? GetImageData(string url, OperationBase parentOperation)
	{
		if (_cachedEmbeddedImages.TryGetValue(url, out var cached))
		{
			return cached;
		}
		using (var operation = new InjectionOperation(nameof(DefaultEmbeddedImageLoader), nameof(GetImageData), parentOperation))
		{
			try
			{
				// With an injected handler, disposeHandler false lets the client be disposed
				// without disposing that handler.
				using (var client = (_handler is null ? new HttpClient() : new HttpClient(_handler, false)).WithUserAgent(_userAgent))
				using (var request = new HttpRequestMessage(HttpMethod.Get, url))
				using (var response = client.Send(request, operation.CancellationToken))
				{
					// A non-success status throws here and ends in the catch below, which returns
					// null.
					response.EnsureSuccessStatusCode();
					using (var stream = response.Content.ReadAsStream())
					using (var buffer = new MemoryStream())
					{
						stream.CopyTo(buffer);
						var data = new ImageData(buffer.ToArray());
						_cachedEmbeddedImages[url] = data;
						operation.Debug("Loaded the image {ImageUrl} ({ImageMimeType}, {ImageLength:#,##0} bytes)", url, data.MimeType, data.Bytes.Length);
						return data;
					}
				}
			}
			catch (Exception ex)
			{
				operation.HandleException(ex, $"Unable to load the image {url}");
				return null;
			}
		}
	}
}
