using System;
using System.IO;

namespace System.IO
{
    /// <summary>
    /// Turns files back into URIs.
    /// </summary>
    public static partial class FileInfoExtensions
    {
        #region "Methods"

        /// <summary>
        /// Converts the specified <see cref="FileInfo"/> value to an equivalent <see cref="Uri"/> instance.
        /// </summary>
        /// <param name="info"><see cref="FileInfo"/> instance.</param>
        /// <returns>The resulting <see cref="Uri"/> conversion.</returns>
        public static Uri ToUri(this FileInfo info)
        {
            // Uses FullName, so the result is always an absolute file URI even when the FileInfo
            // was made from a relative path.
            return new Uri(info.FullName);
        }
        #endregion
    }
}
