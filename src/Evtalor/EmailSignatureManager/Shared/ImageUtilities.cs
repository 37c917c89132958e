/*
 * Fetches images over the web with a 30 second timeout. One overload returns an in-memory bitmap;
 * the others save to a given file or folder. The class also checks file extensions against the
 * image decoders installed on the system. Web errors that carry a response are logged with that
 * response's description, then rethrown unchanged.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using HtmlAgilityPack;
using NodaTime;
using Evtalor.Common;
using Evtalor.EmailSignatureManager.Shared.Models;
using Evtalor.RuntimeSupport;

namespace Evtalor.EmailSignatureManager.Shared
{
    public static partial class ImageUtilities
    {
        /// <summary>
        /// The decoder list is read once, when the class is first used, and reused by every
        /// extension check.
        /// </summary>
        private static readonly ImageCodecInfo[] _codecs = ImageCodecInfo.GetImageDecoders();

        internal static Image DownloadImage(Uri source, OperationBase parentOperation)
        {
            using (var operation = new SharedOperation(nameof(ImageUtilities), nameof(DownloadImage), parentOperation))
            {
                try
                {
                    var request = CreateRequest(source);
                    using (var response = request.GetResponse())
                    {
                        using (var stream = response.GetResponseStream())
                        {
                            return new Bitmap(stream);
                        }
                    }
                }
                catch (WebException webEx) when (webEx.Response != null)
                {
                    var details = webEx.Response.BuildDescription();
                    operation.Error($"WebException details downloading image {source}:{Environment.NewLine}{details}");
                    throw ;
                }
            }
        }

        /// <summary>
        /// Passes the target file's own folder as the destination and no embedded image.
        /// </summary>
        public static void DownloadImage(Uri source, FileInfo target, OperationBase parentOperation)
        {
            DownloadImage(source, target.Directory, target, null, parentOperation);
        }

        internal static FileInfo DownloadImage(Uri source, DirectoryInfo destinationFolder, EmbeddedImage embeddedImage, OperationBase parentOperation)
        {
            return DownloadImage(source, destinationFolder, null, embeddedImage, parentOperation);
        }

        private static WebRequest CreateRequest(Uri source)
        {
            return RebexHelper.CreateRequest(source.AbsoluteUri, null, null, Duration.FromSeconds(30));
        }
         
        #region Private methods
        
        /// <summary>
        /// Takes the last segment of the URI path; for example, a path of /img/logo.png gives
        /// logo.png inside targetFolder.
        /// </summary>
        private static FileInfo BuildFileInfo(this Uri uri, DirectoryInfo targetFolder)
        {
            var name = Path.GetFileName(uri.LocalPath);
            return new FileInfo(Path.Combine(targetFolder.FullName, name));
        }

        /// <summary>
        /// Expects the extension without its dot. For example, png is searched for as *.png within
        /// each decoder's pattern list, ignoring case.
        /// </summary>
        public static bool IsImageExtension(string extension)
        {
            return _codecs.Any(c => c.FilenameExtension.IndexOf("*." + extension, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        #endregion
    }
}
