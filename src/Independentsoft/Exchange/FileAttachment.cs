using System;

#if SILVERLIGHT
#endif

using System.Xml;
using System.IO;

namespace Independentsoft.Exchange
{
	public class FileAttachment : Attachment
	{
		bool isContactPhoto;
		byte[] content;

		public FileAttachment()  
		{
		}

		public FileAttachment(string filePath) 
		{		
			System.IO.FileInfo fi = new System.IO.FileInfo(filePath);

			this.name = fi.Name;

			FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
			content = new byte[fileStream.Length];

			using(fileStream)
			{
				fileStream.Read(content, 0, content.Length);
			}
		}

		public FileAttachment(string filePath, string name) 
		{		
			this.name = name;

			FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
			content = new byte[fileStream.Length];

			using(fileStream)
			{
				fileStream.Read(content, 0, content.Length);
			}
		}

		public FileAttachment(string filePath, string name, string contentType) 
		{		
			this.name = name;
			this.contentType = contentType;

			FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
			content = new byte[fileStream.Length];

			using(fileStream)
			{
				fileStream.Read(content, 0, content.Length);
			}
		}

		public FileAttachment(Stream stream) :this(stream, null)
		{	
		}

		public FileAttachment(Stream stream, string name) :this(stream, name, null)
		{	
		}

		public FileAttachment(Stream stream, string name, string contentType) 
		{		
			if(stream == null)
			{
				throw new ArgumentNullException("stream");
			}

			this.name = name;
			this.contentType = contentType;
			content = new byte[stream.Length];
			int offset = 0;
			int read;
			while(offset < content.Length && (read = stream.Read(content, offset, content.Length - offset)) > 0)
			{
				offset += read;
			}
		}



		public FileAttachment(byte[] buffer) 
		{
			this.content = buffer;
		}

		public FileAttachment(byte[] buffer, string name) 
		{
			this.content = buffer;
			this.name = name;
		}

		public FileAttachment(byte[] buffer, string name, string contentType) 
		{
			this.content = buffer;
			this.name = name;
			this.contentType = contentType;
		}

		

		internal FileAttachment(XmlTextReader reader)  
		{
			Parse(reader);
		}
		
		void Parse(XmlTextReader reader)
		{			
			while (true) 
			{
				if(reader.IsStartElement() && reader.LocalName == "AttachmentId" && reader.NamespaceURI == Namespace.Types)
				{
					attachmentId = new AttachmentId(reader);
				}
				else if(reader.IsStartElement() && reader.LocalName == "Name" && reader.NamespaceURI == Namespace.Types)
				{
					this.name = reader.ReadString();
				}
				else if(reader.IsStartElement() && reader.LocalName == "ContentType" && reader.NamespaceURI == Namespace.Types)
				{
					this.contentType = reader.ReadString();
				}
				else if(reader.IsStartElement() && reader.LocalName == "ContentId" && reader.NamespaceURI == Namespace.Types)
				{
					this.contentId = reader.ReadString();
				}
				else if(reader.IsStartElement() && reader.LocalName == "ContentLocation" && reader.NamespaceURI == Namespace.Types)
				{
					this.contentLocation = reader.ReadString();
				}
				else if(reader.IsStartElement() && reader.LocalName == "Size" && reader.NamespaceURI == Namespace.Types)
				{
					string tempSize = reader.ReadString();

					if(tempSize != null && tempSize.Length > 0)
					{
						size = int.Parse(tempSize);
					}
				}
				else if(reader.IsStartElement() && reader.LocalName == "LastModifiedTime" && reader.NamespaceURI == Namespace.Types)
				{	
					string lastModifiedTimeString = reader.ReadString();

					this.lastModifiedTime = Util.ParseDateTime(lastModifiedTimeString);

				}
				else if(reader.IsStartElement() && reader.LocalName == "IsInline" && reader.NamespaceURI == Namespace.Types)
				{	
					string tempInline = reader.ReadString();

					if(tempInline != null && tempInline.Length > 0)
					{
						isInline = bool.Parse(tempInline);
					}
				}
				else if(reader.IsStartElement() && reader.LocalName == "IsContactPhoto" && reader.NamespaceURI == Namespace.Types)
				{	
					string tempContactPhoto = reader.ReadString();

					if(tempContactPhoto != null && tempContactPhoto.Length > 0)
					{
						this.isContactPhoto = bool.Parse(tempContactPhoto);
					}
				}
				else if(reader.IsStartElement() && reader.LocalName == "Content" && reader.NamespaceURI == Namespace.Types)
				{	
					string tempContent = reader.ReadString();

					if(tempContent != null && tempContent.Length > 0)
					{
						this.content = Convert.FromBase64String(tempContent);
					}
				}
				
				if(reader.LocalName == "FileAttachment" && reader.NamespaceURI == Namespace.Types && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
				{
					break;
				}

				reader.Read();
			}
		}

		public void Save(string filePath) 
		{		
			Save(filePath, false);
		}

		public void Save(string filePath, bool overwrite) 
		{		
			if(content != null && content.Length > 0)
			{		
				FileMode fileMode = FileMode.CreateNew;

				if(overwrite)
				{
					fileMode = FileMode.Create;
				}
			
				FileStream fileStream = new FileStream(filePath, fileMode, FileAccess.Write);

				using(fileStream)
				{
					fileStream.Write(content, 0, content.Length);
				}
			}
		}

		public void Save(Stream stream) 
		{		
			if(stream == null)
			{
				throw new ArgumentNullException("stream");
			}

			if(content != null && content.Length > 0)
			{
				stream.Write(content, 0, content.Length);
			}
		}

		public Stream GetStream()
		{
			if(content != null)
			{
				return new MemoryStream(content);
			}

			return null;
		}

		#region ToXml

		protected internal override string ToXml() 
		{
			string xmlString = "<t:FileAttachment>";

			if(name != null)
			{
				xmlString += "<t:Name>" +Util.EncodeEscapeCharacters(name) + "</t:Name>";
			}

			if(contentType != null)
			{
				xmlString += "<t:ContentType>" + Util.EncodeEscapeCharacters(contentType) + "</t:ContentType>";
			}

			if(contentId != null)
			{
				xmlString += "<t:ContentId>" + Util.EncodeEscapeCharacters(contentId) + "</t:ContentId>";
			}

			if(contentLocation != null)
			{
				xmlString += "<t:ContentLocation>" + Util.EncodeEscapeCharacters(contentLocation) + "</t:ContentLocation>";
			}

			if(isInline)
			{
				xmlString += "<t:IsInline>true</t:IsInline>";
			}

			if(isContactPhoto)
			{
				xmlString += "<t:IsContactPhoto>true</t:IsContactPhoto>";
			}

			if(content != null)
			{
				string encodedBuffer = Convert.ToBase64String(content, 0, content.Length);				
				xmlString += "<t:Content>" + encodedBuffer + "</t:Content>";
			}

			xmlString += "</t:FileAttachment>";
			
			return xmlString;
		}

		#endregion

		public override string ToString() 
		{
			if(name != null)
			{
				return name;
			}
			else
			{
				return base.ToString();
			}
		}

		public bool IsContactPhoto
		{
			get
			{ 
				return isContactPhoto;   
			}
			set
			{ 	   
				isContactPhoto = value;   
			}
		}

		public byte[] Content
		{
			get
			{ 
				return content;   
			}
			set
			{ 	   
				content = value;   
			}
		}
	}
}
