/*
 * Maps each CommonImageType value to a MIME type, an alternate MIME type, a file extension and a
 * leading byte marker, each mapping returning null for any value it does not list.
 */
namespace Evtalor.Common
{
    public static class CommonImageTypeExtensions
    {
        public static string ToMimeType(this CommonImageType type)
        {
            return type switch
            {
                CommonImageType.GIF => "image/gif",
                CommonImageType.JPG => "image/jpeg",
                CommonImageType.PNG => "image/png",
                CommonImageType.SVG => "image/svg+xml",
                _ => null,
            };
        }

        /// <summary>
        /// Only JPG has an alternate MIME type, so GIF, PNG, SVG and any other value return null
        /// here and callers must allow for that.
        /// </summary>
        public static string ToAlternateMimeType(this CommonImageType type)
        {
            return type switch
            {
                CommonImageType.JPG => "image/jpg",
                _ => null,
            };
        }

        /// <summary>
        /// The extension includes its leading dot, so JPG yields ".jpg" and can be appended
        /// straight to a bare file name.
        /// </summary>
        public static string ToExtension(this CommonImageType type)
        {
            return type switch
            {
                CommonImageType.GIF => ".gif",
                CommonImageType.JPG => ".jpg",
                CommonImageType.PNG => ".png",
                CommonImageType.SVG => ".svg",
                _ => null,
            };
        }

        internal static byte[] ToStartOfImageMarker(this CommonImageType type)
        {
            // A new array is built on every call, so a caller changing it cannot affect later
            // calls; the JPG marker is three bytes long and the others four.
            return type switch
            {
                CommonImageType.GIF => new byte[] { 0x47, 0x49, 0x46, 0x38 },
                CommonImageType.JPG => new byte[] { 0xFF, 0xD8, 0xFF },
                CommonImageType.PNG => new byte[] { 0x89, 0x50, 0x4E, 0x47 },
                CommonImageType.SVG => new byte[] { 0x3C, 0x3F, 0x78, 0x6D }, // "<?xm" => 3C 3F 78 6D
                _ => null,
            };
        }
    }
}
