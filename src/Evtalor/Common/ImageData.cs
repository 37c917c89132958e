/*
 * Wraps raw image bytes with a MIME type and file extension. The constructor first checks the
 * leading bytes against the signature markers that ImageUtilities holds. It falls back to decoding
 * the bytes with System.Drawing only when that check leaves MimeType empty. ImageUtilities can
 * also map a MIME type string back to an image type.
 */
using System;
using System.IO;
using System.Drawing;

namespace Evtalor.Common
{
  public class ImageData
  {
    public ImageData(byte[] bytes)
    {
      Guard.NotNull(nameof(bytes), bytes);

      var imageType = ImageUtilities.DetermineImageType(bytes);
      if (imageType != null)
      {
        MimeType = imageType.Value.ToMimeType();
        Extension = imageType.Value.ToExtension();
      }

      if (MimeType.IsNullOrWhiteSpace())
      {
        // Decoding runs only for formats without a known marker, so Image.FromStream throws if the
        // bytes are not an image it can read.
        using (var stream = new MemoryStream(bytes))
        using (var image = Image.FromStream(stream))
        {
          MimeType = image.GetMimeType();
          Extension = image.GetFileExtension().EnsureStartsWith(".");
        }
      }

      // The caller's array is stored as is, so later changes to it show through Bytes.
      Bytes = bytes;
    }

    public string MimeType { get; }
    public string Extension { get; }
    public byte[] Bytes { get; }
  }

  internal static class ImageUtilities
  {
    private static readonly System.Collections.Generic.Dictionary<CommonImageType, byte[]> _startOfImageMarkersMap = new System.Collections.Generic.Dictionary<CommonImageType, byte[]>
    {
      { CommonImageType.JPG, CommonImageType.JPG.ToStartOfImageMarker() },
      { CommonImageType.GIF, CommonImageType.GIF.ToStartOfImageMarker() },
      { CommonImageType.PNG, CommonImageType.PNG.ToStartOfImageMarker() },
      { CommonImageType.SVG, CommonImageType.SVG.ToStartOfImageMarker() },
    };

    /// <summary>
    /// Both the standard and the alternate JPG MIME type map to JPG, so either string resolves to
    /// the same type.
    /// </summary>
    private static readonly System.Collections.Generic.Dictionary<string, CommonImageType> _mimeTypesMap = new System.Collections.Generic.Dictionary<string, CommonImageType>
    {
      { CommonImageType.JPG.ToMimeType(), CommonImageType.JPG },
      { CommonImageType.JPG.ToAlternateMimeType(), CommonImageType.JPG },
      { CommonImageType.GIF.ToMimeType(), CommonImageType.GIF },
      { CommonImageType.PNG.ToMimeType(), CommonImageType.PNG },
      { CommonImageType.SVG.ToMimeType(), CommonImageType.SVG },
    };

    public static CommonImageType? DetermineImageType(byte[] data)
    {
      Guard.NotNull(nameof(data), data);

      CommonImageType? result = null;

      // Check if it has the markers at the beginning
      foreach (var marker in _startOfImageMarkersMap)
      {
        var markerBytes = marker.Value;
        // Data must be strictly longer than the marker, so a 4-byte marker needs at least 5 bytes
        // before a match is possible.
        if (data.Length > markerBytes.Length)
        {
          var anyFailed = false;
          for (var n = 0; n < markerBytes.Length; n++)
          {
            if (markerBytes[n] != data[n])
            {
              anyFailed = true;
              break;
            }
          }

          // The first marker whose bytes all match wins, and the loop stops there; with no match
          // the result stays null.
          if (!anyFailed)
          {
            result = marker.Key;
            break;
          }
        }
      }

      return result;
    }

    public static CommonImageType? DetermineImageType(string mimeType)
    {
      Guard.NotNullEmptyOrWhitespace(nameof(mimeType), mimeType);

      CommonImageType? result = null;

      foreach (var type in _mimeTypesMap)
      {
        // The comparison ignores case, and a string matching no key returns null.
        if (mimeType.Equals(type.Key, StringComparison.OrdinalIgnoreCase))
        {
          result = type.Value;
          break;
        }
      }

      return result;
    }
  }
}
