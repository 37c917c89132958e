using System;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Abstract base class for Exchange attachment info.
    /// </summary>
    public abstract class AttachmentInfo
    {
        /// <summary>
        /// The fields are internal so parsing code in this assembly can fill them without going
        /// through the setters.
        /// </summary>
        internal string	id;
        internal string name;				
		internal string	contentType;
		internal string	contentId;			
		internal string	contentLocation;		
		/// <summary>
		/// Size is an int, limiting it to Int32.MaxValue.
		/// </summary>
		internal int		size;
		/// <summary>
		/// It stays DateTime.MinValue until something sets it.
		/// </summary>
		internal DateTime lastModifiedTime;
		internal bool isInline;

        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        public string Id
        {
            get { return id; }
            set { id = value; }
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Gets or sets the type of the content.
        /// </summary>
        public string ContentType
        {
            get { return contentType; }
            set { contentType = value; }
        }

        /// <summary>
        /// Gets or sets the content id.
        /// </summary>
        public string ContentId
        {
            get { return contentId; }
            set { contentId = value; }
        }

        /// <summary>
        /// Gets or sets the content location.
        /// </summary>
        public string ContentLocation
        {
            get { return contentLocation; }
            set { contentLocation = value; }
        }

        /// <summary>
        /// Gets or sets the size.
        /// </summary>
        public int Size
        {
            get { return size; }
            set { size = value; }
        }

        /// <summary>
        /// Gets or sets the last modified time.
        /// </summary>
        public DateTime LastModifiedTime
        {
            get { return lastModifiedTime; }
            set { lastModifiedTime = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is inline.
        /// </summary>
        public bool IsInline
        {
            get { return isInline; }
            set { isInline = value; }
        }
    }
}
