using System.IO;

namespace System.Drawing;

/// <summary>
/// The Image extensions.
/// </summary>
public static partial class ImageExtensions
{
    /// <summary>
    /// Converts the image to a byte array.
    /// </summary>
    /// <param name="image">The image to convert.</param>
    /// <param name="format">The preferred image format.</param>
    /// <returns>The byte array representing the image.</returns>
    public static byte[] ToByteArray(this Image image, System.Drawing.Imaging.ImageFormat format)
    {
        using MemoryStream stream = new();
        // The stream has to stay open until ToArray runs, which is why the image is saved into it
        // inside the using.
        image.Save(stream, format);
        return stream.ToArray();
    }
}
