/*
 * Caches image dimensions by path in a single shared instance, which starts disabled. While
 * enabled, each lookup and the first measurement of each path run under one lock. While disabled,
 * every call measures the image again.
 */
using System.Collections.Generic;
using System.Drawing;

namespace Evtalor.EmailSignatureManager.Shared
{
    public class ImageSizeCache
    {
        private Dictionary<string, Size> _cachedSizes;
        private readonly object _cacheLock = new object();

        private ImageSizeCache()
        {
        }

        public bool IsEnabled => _cachedSizes != null;

        public void Enable()
        {
            if (_cachedSizes == null)
                      _cachedSizes = new Dictionary<string, Size>();
        }

        public void Disable()
        {
            if (_cachedSizes != null)
            {
                lock (_cacheLock)
                {
                    _cachedSizes.Clear();
                    _cachedSizes = null;
                }
            }
        }

        public Size GetImageSize(string path)
        {
            var imageSize = Size.Empty;
            // Reading the field once into a local keeps this call on the same dictionary even if
            // Disable sets the field to null meanwhile.
            var cachedSizes = _cachedSizes;

            if (cachedSizes != null)
            {
                lock (_cacheLock)
                {
                    // Keys use the dictionary's default ordinal comparer, so paths differing only
                    // in case are cached separately.
                    if (cachedSizes.ContainsKey(path))
                    {
                        imageSize = cachedSizes[path];
                    }
                    else
                    {
                        imageSize = SignRuntime.GetImageSize(path);
                        cachedSizes.Add(path, imageSize);
                    }
                }
            }
            else
            {
                imageSize = SignRuntime.GetImageSize(path);
            }
            
            return imageSize;
        }

        public static ImageSizeCache Instance = new ImageSizeCache();
    }
}
