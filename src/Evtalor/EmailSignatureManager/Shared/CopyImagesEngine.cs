using System;
using System.Collections.Generic;
using System.IO;
using Evtalor.Common;
using Evtalor.EmailSignatureManager.Shared.Models;

namespace Evtalor.EmailSignatureManager.Shared
{
	/// <summary>
	/// Provides access to copy functions for embedded images that includes a few niceties like post processors and crude change tracking.
	/// </summary>
	public partial class CopyImagesEngine
	{
		private readonly string _html;
		private readonly string _templateName;

		private readonly bool _recordCopiedImages;
		private readonly bool _recordErrors;
		private readonly bool _allowImagesOnDriveLetters;

		/// <summary>
		/// Post processors run in registration order. Null processors are ignored, so the list
		/// never holds null.
		/// </summary>
		private readonly List<ICopiedImagePostProcessor> _postProcessors = new List<ICopiedImagePostProcessor>();
		
		/// <summary>
		/// Initializes a new instance of the <see cref="CopyImagesEngine"/> class based on core configuration components.
		/// </summary>
		public CopyImagesEngine(string html, string templateName, bool recordCopiedImages = false, bool recordErrors = false, bool allowImagesOnDriveLetters = false)
		{
			_html = html;
			_templateName = templateName;

			_recordCopiedImages = recordCopiedImages;
			_recordErrors = recordErrors;
			_allowImagesOnDriveLetters = allowImagesOnDriveLetters;
		}

		/// <summary>
		/// Add a post processor to the list of Post Processors.  Processors are executing in the order in which they are all registered.
		/// </summary>
		/// <param name="postProcessor">Post Processor to add to the list of processors.</param>
		/// <returns>The current CopyImagesEngine instance.</returns>
		public CopyImagesEngine AddPostProcessor(ICopiedImagePostProcessor postProcessor)
		{
			if (postProcessor != null)
			{
				_postProcessors.Add(postProcessor);
			}

			return this;
		}

		/// <summary>
		/// Gets the number of images that will be copied from a given text of HTML markup.
		/// </summary>
		public static void GetImageCount(string html, EmbeddedImageCollection includeList, out int uncMatchCount, out int httpMatchCount)
		{
			// The template name is null and recording is off, so this run only collects counts.
			// Copied images and errors are not kept.
			var engine = new CopyImagesEngine(html, null);
			var result = engine.Process(null, includeList);

			uncMatchCount = result.UncMatchCount;
			httpMatchCount = result.HttpMatchCount;
		}

		/// <summary>
		/// Describes the result of a processing operation.
		/// </summary>
		public class ProcessResult
		{
			private readonly List<string> _copiedImages;
			private readonly List<string> _errors;
			private readonly List<Uri> _images = new List<Uri>();

			internal ProcessResult(string templateName, string original, bool recordCopiedImages, bool recordErrors)
			{
				TemplateName = templateName;
				Original = original;

				Updated = null;

				CopiedCount = 0;

				UncMatchCount = 0;
				// Here -1 means "no file URI seen yet", unlike the other counters, which start at
				// 0. For example, no file URIs leaves -1, and two file URIs give 2, not 1.
				FileMatchCount = -1;
				HttpMatchCount = 0;

				FailureCount = 0;

				// With recording turned off these lists are null. That is why CopiedImages and
				// Errors return null rather than an empty collection.
				_copiedImages = CollectionHelpers.BuildList<string>(recordCopiedImages);
				_errors = CollectionHelpers.BuildList<string>(recordErrors);
			}

			/// <summary>
			/// The template name associated with this processing activity.
			/// </summary>
			public string TemplateName { get; }

			/// <summary>
			/// The original HTML passed into the processing engine.
			/// </summary>
			public string Original { get; }

			/// <summary>
			/// Gets a list of image URIs that were matched during the processing activity.
			/// </summary>
			public IReadOnlyCollection<Uri> Images
			{
				get { return _images.AsReadOnly(); }
			}

			/// <summary>
			/// Gets the updated HTML.  Null if no updates were made (i.e. original HTML had no images otherwise satifying the execution policy).
			/// </summary>
			public string Updated { get; private set; }

			/// <summary>
			/// Gets a value indicating whether the copy functions of the engine actually made any updates to the HTML.
			/// </summary>
			public bool HasUpdated
			{
				// An empty string counts as "not updated", so Html falls back to Original for both
				// null and "".
				get	{ return !String.IsNullOrEmpty(this.Updated); }
			}

			/// <summary>
			/// Gets either the updated HTML or, if it's equal to null, the original HTML passed into the engine during processing.
			/// </summary>
			public string Html
			{
				get
				{
					return !this.HasUpdated ? this.Original : this.Updated;
				}
			}

			/// <summary>
			/// Gets the number of images that were copied during processing.
			/// </summary>
			public int CopiedCount { get; internal set; }

			/// <summary>
			/// Gets the number of URIs that we encountered during the processing activity that match the "UNC" pattern.
			/// </summary>
			public int UncMatchCount { get; private set; }

			/// <summary>
			/// Gets the number of URIs that we encountered during the processing activity that match the "File" pattern.
			/// </summary>
			public int FileMatchCount { get; private set; }

			/// <summary>
			/// Gets the number of URIs that we encountered during the processing activity that match the "HTTP" pattern.
			/// </summary>
			public int HttpMatchCount { get; private set; }

			/// <summary>
			/// Gets the number of image copy failures we encountered during the processing activity.
			/// </summary>
			public int FailureCount { get; internal set; }

			/// <summary>
			/// Gets a value indicating whether the engine encountered any failures during the processing activity.
			/// </summary>
			public bool HasFailureOccurred
			{
				get { return this.FailureCount > 0; }
			}

			/// <summary>
			/// Gets a list of copied images encountered during the processing activity if one was requested.  Otherwise null.
			/// </summary>
			public IReadOnlyCollection<string> CopiedImages
			{
				get { return _copiedImages?.AsReadOnly(); }
			}

			/// <summary>
			/// Gets a list of copy errors encountered during the processing activity if one was requested.  Otherwise null.
			/// </summary>
			public IReadOnlyCollection<string> Errors
			{
				get { return _errors?.AsReadOnly(); }
			}

			internal void AddSourceImage(Uri source)
			{
				_images.Add(source);
				// UNC must be tested first because System.Uri also reports UNC paths as IsFile.
				// Testing IsFile first would count them as file matches. Any other absolute
				// scheme, not just http, lands in HttpMatchCount.
				if (source.IsUnc)
				{
					this.UncMatchCount++;
				}
				else if (source.IsFile)
				{
					// Starting from -1, the first file match jumps straight to 1 instead of
					// incrementing to 0.
					if (this.FileMatchCount == -1)
					{
						this.FileMatchCount = 1;
					}
					else
					{
						this.FileMatchCount++;
					}
				}
				else if (source.IsAbsoluteUri)
				{
					this.HttpMatchCount++;
				}
			}

			internal void SetUpdated(string html)
			{
				this.Updated = html;
			}

			internal void AddCopiedImage(string source, Uri destination)
			{
				// If source is remote, there won't be a local path to copy to...
				if (_copiedImages != null && destination != null)
				{
					// Don't save full path, as it is user-specific, and should be the same thing anyway.
					var fileInfo = destination.ToFileInfo(false);
					if (fileInfo != null)
					{
						// Only the parent folder and file name are kept. For example,
						// C:\Users\a\Images\logo.png is stored as "Images\logo.png", giving the
						// entry "source<TAB>Images\logo.png".
						var shortDest = Path.Combine(fileInfo.Directory.Name, fileInfo.Name);
						_copiedImages.Add(source + "\t" + shortDest);
					}
					else
					{
						// When the destination cannot be turned into a local file, the full
						// absolute URI is recorded instead.
						_copiedImages.Add(source + "\t" + destination.AbsoluteUri);
					}
				}
			}

			internal void AddCopyError(string source, Exception ex)
			{
				if (_errors != null && ex != null)
				{
					// Entries are tab-separated "source<TAB>message". The trim keeps trailing line
					// breaks in exception messages out of the entry.
					var message = ex.Message.Trim();
					_errors.Add(source + "\t" + message);
				}
			}
		}
	}
}
