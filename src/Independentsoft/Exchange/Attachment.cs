using System;

namespace Independentsoft.Exchange
{
	/// <summary>
	/// Base class for an Exchange attachment.
	/// </summary>
	public abstract class Attachment
	{
		/// <summary>
		/// The fields are internal so that code in this assembly that reads responses can set them
		/// directly.
		/// </summary>
		internal AttachmentId	attachmentId;
		internal string			name;				
		internal string			contentType;
		internal string			contentId;
		internal string			contentLocation;
		/// <summary>
		/// Size is an int, so its range is limited to Int32.MaxValue.
		/// </summary>
		internal int			size;
		internal DateTime		lastModifiedTime;
		internal bool			isInline;

		/// <summary>
		/// Attachment identificator.
		/// </summary>
		public AttachmentId AttachmentId
		{
			get{ return attachmentId;}
			set{ attachmentId=value;}
		}
		
		/// <summary>
		/// Gets or sets the Multipurpose Internet Mail Extensions (MIME) content type of the attachment.
		/// </summary>
		public string ContentType
		{
			get{ return contentType;}
			set{ contentType=value;}
		}

		/// <summary>
		/// Gets or sets the content ID of the attachment.
		/// </summary>
		public string ContentId
		{
			get{ return contentId;}
			set{ contentId=value;}
		}

		/// <summary>
		/// Gets or sets the content location of the attachment.
		/// </summary>
		public string ContentLocation
		{
			get{ return contentLocation;}
			set{ contentLocation=value;}
		}
        
		/// <summary>
		/// Gets or sets the name of the Microsoft Exchange attachment.
		/// </summary>
		public string Name
		{
			get{ return name;}
			set{ name=value;}
		}
		
		/// <summary>
		/// Gets or sets the size of the attachment.
		/// </summary>
		public int Size
		{
			get{ return size;}
			set{ size=value;}
		}

		/// <summary>
		/// Gets or sets the last modified time of the Microsoft Exchange attachment.
		/// </summary>
		public DateTime LastModifiedTime
		{
			get{ return lastModifiedTime;}
			set{ lastModifiedTime=value;}
		}

		/// <summary>
		/// A Boolean value that indicates whether the attachment is an inline attachment.
		/// </summary>
		public bool IsInline
		{
			get{ return isInline;}
			set{ isInline=value;}
		}
		
		/// <summary>
		/// Each concrete attachment writes its own request XML.
		/// </summary>
		protected internal abstract string ToXml();
	}
}
