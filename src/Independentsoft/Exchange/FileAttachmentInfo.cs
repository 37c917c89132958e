using System.Xml;
#if SILVERLIGHT
#endif

namespace Independentsoft.Exchange
{
	public class FileAttachmentInfo : AttachmentInfo
	{
		bool isContactPhoto;

		public FileAttachmentInfo()  
		{
		}

		internal FileAttachmentInfo(XmlTextReader reader)  
		{
			Parse(reader);
		}
		
		void Parse(XmlTextReader reader)
		{			
			while (true) 
			{
				if(reader.IsStartElement() && reader.LocalName == "AttachmentId" && reader.NamespaceURI == Namespace.Types)
				{
					this.id = reader.GetAttribute("Id");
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
				
				if(reader.LocalName == "FileAttachment" && reader.NamespaceURI == Namespace.Types && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
				{
					break;
				}

				reader.Read();
			}
		}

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
	}
}
