/*
 * Pairs an image's fixed source URI with a destination URI that can be reassigned later, and turns
 * the destination into replacement text: a short folder-relative path when it maps to a file,
 * otherwise its absolute URI.
 */
using System;
using System.IO;
using Evtalor.RuntimeSupport;

namespace Evtalor.EmailSignatureManager.Shared.Models
{
    public class PostProcessedImage
    {
        #region Private Fields

        private readonly Uri _source;

        private Uri _destination;

        #endregion


        #region Constructors

        public PostProcessedImage(Uri source, Uri destination)
        {
            _source = source;
            _destination = destination;
        }

        #endregion


        #region Public Methods

        public virtual String GetReplacementValue()
        {
            FileInfo destinationFile = _destination.ToFileInfo(false);

            // Only the immediate parent folder name is kept, so a destination file
            // C:\out\images\logo.png gives images\logo.png.
            if (destinationFile != null)
            {
                return Path.Combine(destinationFile.Directory.Name , destinationFile.Name);
            }

            // Reached when ToFileInfo yields no file.
            return _destination.AbsoluteUri;
        }

        #endregion

        #region Public Properties

        public Uri Source
        {
            get
            {
                return _source;
            }
        }

        public Uri Destination
        {
            get
            {
                return _destination;
            }

            set
            {
                _destination = value;
            }
        }

        #endregion
    }
}
