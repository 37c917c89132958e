namespace Evtalor.EmailSignatureManager.Shared.Models
{
    /// <summary>
    /// Represents an image that is embedded in the html of a signature or campaign
    /// </summary>
    public class EmbeddedImage
    {
        /// <summary>
        /// Initialises a new instance of the <see cref="EmbeddedImage"/> object
        /// </summary>
        /// <param name="url">The URL of the image in the html</param>
        /// <param name="name">The name of the image file e.g. 'logo.jpg' (NOT the path)</param>
        /// <param name="verifyImageSize">Whether or not to verify the size of the image when embedding it</param>
        public EmbeddedImage(string url, string name, bool verifyImageSize = false)
        {
            // The URL is what FindByUrl matches against, so it should be the URL exactly as it
            // appears in the HTML.
            Url = url;
            Name = name;
            VerifyImageSize = verifyImageSize;
        }

        /// <summary>
        /// The URL of the image in the html
        /// </summary>
        public string Url { get; }

        /// <summary>
        /// The name of the image file e.g. 'logo.jpg' (NOT the path)
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Determines whether or not to verify the size of the image when embedding it (default is to not check the size)
        /// </summary>
        public bool VerifyImageSize { get; }
    }
}
