/*
 * Downloads an image from a URL into a local file and returns that file. It picks the file name,
 * creates the folder if needed, streams the response to disk and, when the embedded image asks for
 * it, checks that the file opens as an image. The work runs under a SharedOperation that is a
 * child of the caller's operation, and that operation logs progress and any web error details.
 */
using System;
using System.Drawing;
using System.IO;
using System.Net;
using Evtalor.Common;
using Evtalor.EmailSignatureManager.Shared.Models;

namespace Evtalor.EmailSignatureManager.Shared
{
    public static partial class ImageUtilities
    {
        /// <summary>
        /// Downloads an image into a file: <paramref name="target"/> when given, else the embedded image's name, else the
        /// last segment of the URL, in <paramref name="destinationFolder"/>. An embedded image that asks for it is checked
        /// to be a readable image. Returns the file written.
        /// </summary>
        private static FileInfo DownloadImage(Uri source, DirectoryInfo destinationFolder, FileInfo target, EmbeddedImage embeddedImage, OperationBase parentOperation)
        {
            Guard.NotNull(nameof(source), source);

            using (var operation = new SharedOperation(nameof(ImageUtilities), nameof(DownloadImage), parentOperation))
            {
                if (target == null)
                {
                    // A blank embedded image name falls back to the URL's last segment, and either
                    // name is placed in destinationFolder.
                    target = !string.IsNullOrWhiteSpace(embeddedImage?.Name)
                        ? new FileInfo(Path.Combine(destinationFolder.FullName, embeddedImage.Name))
                        : source.BuildFileInfo(destinationFolder);
                }

                // A target the caller supplies may point into a folder that does not exist yet,
                // and File.Create below would fail there.
                if (!target.Directory.Exists)
                {
                    target.Directory.Create();
                }

                operation.Debug("Downloading image {0} to '{1}'...", source, target.FullName);
                try
                {
                    var request = CreateRequest(source);
                    // File.Create truncates any file of the same name, so a second download
                    // replaces the old copy.
                    using (var response = request.GetResponse())
                    using (var stream = response.GetResponseStream())
                    using (var file = File.Create(target.FullName))
                    {
                        stream.CopyTo(file);
                    }
                }
                catch (WebException webEx) when (webEx.Response != null)
                {
                    // Only web errors that carry a server response are logged with that response's
                    // description. The exception is rethrown unchanged, and other failures pass up
                    // without being logged here.
                    var details = webEx.Response.BuildDescription();
                    operation.Error($"WebException details downloading image {source}:{Environment.NewLine}{details}");
                    throw;
                }

                if (embeddedImage != null && embeddedImage.VerifyImageSize)
                {
                    // Image.FromFile throws when the file is not a readable image, so the call
                    // fails instead of returning a bad file. Disposing the image at once releases
                    // the file.
                    using (var image = Image.FromFile(target.FullName))
                    {
                        operation.Debug("Downloaded image is {0} x {1}", image.Width, image.Height);
                    }
                }

                // Refresh makes the returned FileInfo report the written file's existence and
                // length rather than the state cached when it was built.
                target.Refresh();
                return target;
            }
        }
    }
}
