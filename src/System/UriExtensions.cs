using System;
using System.IO;
using System.Linq;

namespace System
{
    public static class UriExtensions
    {
        #region "Methods"

        /// <summary>
        /// Converts the specified <see cref="Uri"/> value to an equivalent <see cref="FileInfo"/> object.
        /// </summary>
        /// <param name="uri"><see cref="Uri"/> instance to convert.</param>
        /// <param name="convertAbsoluteUri">True to convert absolute URI values, otherwise false.</param>
        /// <returns><see cref="FileInfo"/> equivalent of the <see cref="Uri"/> value, null if invalid conversion.</returns>
        public static FileInfo ToFileInfo(this Uri uri, bool convertAbsoluteUri = false)
        {
            // Stays null when nothing matches, including an absolute non-file URI when
            // convertAbsoluteUri is false. The method then returns null.
            string localPath = null;

            // 
            // STANDARD URI
            // File scheme - this is the preferred version
            // 
            if (IsFileScheme(uri))
            {
                localPath = Uri.UnescapeDataString(uri.LocalPath);
            }
            // 
            // LEGACY ASSET - RELATIVE URI
            // Relative file paths from V2 templates
            // 
            else if (uri.IsAbsoluteUri == false)
            {
                // A relative URI is not resolved against any base. For example "img/a%20b.png"
                // becomes "img\a b.png" relative to the current directory.
                localPath = Uri.UnescapeDataString(uri.OriginalString);
                localPath = localPath.Replace('/', Path.DirectorySeparatorChar);
            }
            // 
            // LEGACY ASSET - ABSOLUTE URI
            // In some instances - trying to read a file timestamp from unauthorised location,
            // even in operating system (e.g. C:\Windows) will cause the above file URL scheme
            // test to fail and return an absolute URI here. In this situation, we can attempt
            // to perform the local file timestamp read operation on the returned URI.
            // 
            else if (uri.IsAbsoluteUri == true)
            {
                // Have this hidden behind a flag, since in some cases we dont expect the result to be a file info object (e.g. web)
                if (convertAbsoluteUri)
                {
                    localPath = Uri.UnescapeDataString(uri.AbsolutePath);
                    localPath = localPath.Replace('/', Path.DirectorySeparatorChar);
                }
            }

            // The FileInfo constructor can throw for characters that are invalid in a path; that
            // exception is not caught here.
            if (localPath != null)
            {
                return new FileInfo(localPath);
            }

            return null;
        }

        /// <summary>
        /// Indicates whether the specified <see cref="Uri"/> references a path with a file scheme.
        /// </summary>
        /// <param name="uri"><see cref="Uri"/> instance.</param>
        /// <returns>True if reference uses the file scheme path, otherwise false.</returns>
        public static bool IsFileScheme(this Uri uri)
        {
            // A relative URI gives false here without reading Scheme, which would throw for a
            // relative URI.
            return ((uri != null) &&
                    (uri.IsAbsoluteUri) &&
                    (string.IsNullOrWhiteSpace(uri.Scheme) == false) &&
                    (uri.Scheme.Equals(Uri.UriSchemeFile, StringComparison.OrdinalIgnoreCase)));
        }
        
        /// <summary>
        /// UNC paths are always allowed. Absolute local file paths are allowed only when the drive
        /// letter flag is on. Other absolute URIs are allowed and relative ones are not. A null uri
        /// throws.
        /// </summary>
        internal static bool IsPermittedForCopyLocal(this Uri uri, bool allowImagesOnDriveLetters)
        {
            if (uri.IsUnc)
            {
                return true;
            }

            if (uri.IsFile)
            {
                if (uri.IsAbsoluteUri)
                {
                    return allowImagesOnDriveLetters;
                }

                return false;
            }

            return uri.IsAbsoluteUri;
        }
        #endregion
    }
}
