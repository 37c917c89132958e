using System;
using System.Collections.Generic;
using System.Linq;

namespace Evtalor.EmailSignatureManager.Shared.Models
{
    /// <summary>
    /// A collection of <see cref="EmbeddedImage"/> objects
    /// </summary>
    public class EmbeddedImageCollection : List<EmbeddedImage>
    {
        /// <summary>
        /// Initialises a new instance of the <see cref="EmbeddedImageCollection"/> object
        /// </summary>
        public EmbeddedImageCollection()
        {
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="EmbeddedImageCollection"/> object
        /// <param name="capacity">The number of items that the new list can initially build without needing to reallocate memory</param>
        /// </summary>
        public EmbeddedImageCollection(int capacity) : base(capacity)
        {
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="EmbeddedImageCollection"/> object
        /// <param name="collection">A collection of <see cref="EmbeddedImage"/> objects used to initially populate the new collection</param>
        /// </summary>
        public EmbeddedImageCollection(IEnumerable<EmbeddedImage> collection) : base(collection)
        {
        }

        /// <summary>
        /// Finds an item in the collection based on the URL of the image (NOT case-sensitive)
        /// </summary>
        /// <param name="url">The URL to find</param>
        /// <returns><see cref="EmbeddedImage"/> if found, otherwise null</returns>
        public EmbeddedImage FindByUrl(string url)
        {
            // Throws when two images share a URL differing only in case, and also throws if any
            // image has a null URL.
            return this.SingleOrDefault(x => x.Url.Equals(url, StringComparison.OrdinalIgnoreCase));
        }
    }
}
