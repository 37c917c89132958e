/*
 * Names embedded images and builds their content identifiers. Each BuildNextFileName call raises a
 * per-instance counter and ignores url and count. The results run image001.png, image002.jpg and
 * so on, and an identifier is the file name plus "@" and the formatted identifier.
 */
using System.Collections.Generic;
using System.Net.Http;

namespace Evtalor.Common.Signatures.Injection;

public partial class DefaultEmbeddedImageLoader : IEmbeddedImageLoader
{
	private readonly string _formattedIdentifier;
	private readonly string? _userAgent;
	private readonly HttpMessageHandler? _handler;
	private readonly Dictionary<string, ImageData> _cachedEmbeddedImages = new();
	/// <summary>
	/// Padding to three digits only sets a minimum width, so the thousandth image becomes
	/// image1000.
	/// </summary>
	private int _imageIndex = 0;

	public DefaultEmbeddedImageLoader(string formattedIdentifier, string? userAgent = null, HttpMessageHandler? handler = null)
	{
		_formattedIdentifier = formattedIdentifier;
		_userAgent = userAgent;
		_handler = handler;
	}

	public string BuildNextFileName(string url, string extension, int count)
	{
		// A leading dot is stripped, so ".png" and "png" give the same name.
		string trimmedExtension = extension.TrimStart('.');
		_imageIndex += 1;
		return string.Format("image{0:000}.{1}", _imageIndex, trimmedExtension);
	}

	public string BuildContentIdentitifer(string url, string fileName)
	{
		return fileName + "@" + _formattedIdentifier;
	}
}
