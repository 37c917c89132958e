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
				if(reader.IsStartElement() && reader.LocalName == "AttachmentId" && reader.NamespaceURI == Name.TYPE_NAMESPACE)
				{
					this.id = reader.GetAttribute("Id");
				}
				else if(reader.IsStartElement() && reader.LocalName == "Name" && reader.NamespaceURI == Name.TYPE_NAMESPACE)
				{
					this.name = reader.ReadString();
				}
				else if(reader.IsStartElement() && reader.LocalName == "ContentType" && reader.NamespaceURI == Name.TYPE_NAMESPACE)
				{
					this.contentType = reader.ReadString();
				}
				else if(reader.IsStartElement() && reader.LocalName == "ContentId" && reader.NamespaceURI == Name.TYPE_NAMESPACE)
				{
					this.contentId = reader.ReadString();
				}
				else if(reader.IsStartElement() && reader.LocalName == "ContentLocation" && reader.NamespaceURI == Name.TYPE_NAMESPACE)
				{
					this.contentLocation = reader.ReadString();
				}
				else if(reader.IsStartElement() && reader.LocalName == "Size" && reader.NamespaceURI == Name.TYPE_NAMESPACE)
				{
					string tempSize = reader.ReadString();

					if(tempSize != null && tempSize.Length > 0)
					{
						size = int.Parse(tempSize);
					}
				}
				else if(reader.IsStartElement() && reader.LocalName == "LastModifiedTime" && reader.NamespaceURI == Name.TYPE_NAMESPACE)
				{	
					string lastModifiedTimeString = reader.ReadString();

					this.lastModifiedTime = Util.ParseDateTime(lastModifiedTimeString);

				}
				else if(reader.IsStartElement() && reader.LocalName == "IsInline" && reader.NamespaceURI == Name.TYPE_NAMESPACE)
				{	
					string tempInline = reader.ReadString();

					if(tempInline != null && tempInline.Length > 0)
					{
						isInline = bool.Parse(tempInline);
					}
				}
				else if(reader.IsStartElement() && reader.LocalName == "IsContactPhoto" && reader.NamespaceURI == Name.TYPE_NAMESPACE)
				{	
					string tempContactPhoto = reader.ReadString();

					if(tempContactPhoto != null && tempContactPhoto.Length > 0)
					{
						this.isContactPhoto = bool.Parse(tempContactPhoto);
					}
				}
				
				if(reader.LocalName == "FileAttachment" && reader.NamespaceURI == Name.TYPE_NAMESPACE && (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement))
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
