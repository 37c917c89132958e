using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using HtmlAgilityPack;
using Evtalor.EmailSignatureManager.Shared.Models;

namespace Evtalor.EmailSignatureManager.Shared
{
	public partial class CopyImagesEngine
	{
		/// <summary>
		/// Finds the images of the HTML (data URIs aside) and counts them by kind. With a target folder, each image the
		/// copy policy permits (UNC always, local drives only when allowed, web images when the include list is empty or
		/// names them) is copied or downloaded into the template's image folder ("&lt;name&gt;_files"), run through the
		/// post processors, and its src rewritten to the relative copy. Without a target only the counts are made.
		/// </summary>
		public ProcessResult Process(DirectoryInfo target, EmbeddedImageCollection includeList)
		{
			var result = new ProcessResult(_templateName, _html, _recordCopiedImages, _recordErrors);
			if (string.IsNullOrEmpty(_html))
				return result;

			var document = new HtmlDocument();
			document.LoadHtml(_html);
			var images = document.DocumentNode.SelectNodes("//img[@src]");
			if (images == null)
				return result;

			string imagesFolder = (target != null && _templateName != null) ? SignRuntime.GetFolderNameForImages(target.FullName, _templateName) : null;
			var replacements = new Dictionary<string, string>(StringComparer.Ordinal);
			var splices = new List<Tuple<int, int, string>>();

			using (var operation = new SharedOperation(nameof(CopyImagesEngine), nameof(Process), null))
			{
				foreach (HtmlNode image in images)
				{
					HtmlAttribute src = image.Attributes["src"];
					string source = src.Value;
					if (string.IsNullOrWhiteSpace(source) || source.StartsWith("data:", StringComparison.OrdinalIgnoreCase))
						continue;
					if (!Uri.TryCreate(source, UriKind.RelativeOrAbsolute, out Uri uri))
						continue;

					result.AddSourceImage(uri);
					if (imagesFolder == null || !uri.IsAbsoluteUri || !uri.IsPermittedForCopyLocal(_allowImagesOnDriveLetters))
						continue;

					EmbeddedImage embedded = includeList?.FindByUrl(source);
					if (!uri.IsFile && includeList != null && includeList.Count > 0 && embedded == null)
						continue;

					if (!replacements.TryGetValue(source, out string replacement))
					{
						try
						{
							FileInfo copy;
							if (uri.IsFile)
							{
								copy = new FileInfo(Path.Combine(imagesFolder, embedded?.Name ?? Path.GetFileName(uri.LocalPath)));
								copy.Directory.Create();
								File.Copy(uri.LocalPath, copy.FullName, true);
							}
							else
							{
								copy = ImageUtilities.DownloadImage(uri, new DirectoryInfo(imagesFolder), embedded, operation);
							}

							var processed = new PostProcessedImage(uri, new Uri(copy.FullName));
							foreach (ICopiedImagePostProcessor postProcessor in _postProcessors)
								processed = postProcessor.PostProcess(processed, operation) ?? processed;

							replacement = processed.GetReplacementValue().Replace('\\', '/');
							replacements[source] = replacement;
							result.CopiedCount++;
							result.AddCopiedImage(source, processed.Destination);
						}
						catch (Exception ex)
						{
							operation.Warning("Failed to copy image '{0}' locally: {1}", source, ex.Message);
							result.FailureCount++;
							result.AddCopyError(source, ex);
							replacements[source] = null;
							continue;
						}
					}

					if (replacement != null)
						splices.Add(Tuple.Create(src.ValueStartIndex, src.ValueLength, replacement));
				}
			}

			// The new sources are spliced into the original text (last first), so the rest of the markup is unchanged.
			if (splices.Count > 0)
			{
				string html = _html;
				foreach (var splice in splices.OrderByDescending(s => s.Item1))
					html = html.Substring(0, splice.Item1) + splice.Item3 + html.Substring(splice.Item1 + splice.Item2);
				result.SetUpdated(html);
			}

			return result;
		}
	}
}
