namespace Evtalor.Common
{
    public enum CommonImageType
    {
        /// <summary>
        ///  Joint Photographic Experts Group format.
        /// </summary>
        JPG,

        /// <summary>
        ///  Portable Network Graphics format.
        /// </summary>
        PNG,

        /// <summary>
        ///  Graphics Interchange Format.
        /// </summary>
        GIF,

        /// <summary>
        ///  Scalable Vector Graphics format.
        /// </summary>
        SVG,
    }
}
