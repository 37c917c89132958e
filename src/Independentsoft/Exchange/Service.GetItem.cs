namespace Independentsoft.Exchange
{
	public partial class Service
	{
		/// <summary>
		/// Builds one GetAttachment request for all the given ids and returns the attachments
		/// parsed from the reply. A null id list throws before any request is sent. An empty list
		/// is not rejected, and it sends an empty AttachmentIds element.
		/// </summary>
		private System.Collections.Generic.IList<Attachment> GetAttachmentsImplementation(System.Collections.Generic.IList<string> attachmentIds, AttachmentShape attachmentShape)
		{	
			if(attachmentIds == null)
			{
				throw new System.ArgumentNullException("attachmentIds");
			}

			string requestXml = "<GetAttachment xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\" xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">";

			// A null shape leaves out the shape element entirely, so the request carries only the
			// ids.
			if(attachmentShape != null)
			{
				// The shape element is appended before AttachmentIds, so the shape comes first in
				// the request body.
				requestXml += attachmentShape.ToString();
			}

			requestXml += "<AttachmentIds>";

			for (int i = 0; i < attachmentIds.Count; i++) 
			{
				// Each id is escaped before it goes into the Id attribute. Without this, a quote
				// or ampersand in an id would break the attribute or the XML.
				requestXml += "<t:AttachmentId Id=\"" + Util.EncodeEscapeCharacters(attachmentIds[i]) + "\"/>";
			}

			requestXml += "</AttachmentIds>";
			requestXml += "</GetAttachment>";

			GetAttachmentResponse getAttachmentResponse;

			try 
			{
				// Both the HTTP response and its stream are disposed once parsing is done, so the
				// parsed response must not depend on the stream afterwards.
				using(Rebex.Net.HttpResponse response = SendRequest(requestXml))
				{
					using(System.IO.Stream stream = response.GetResponseStream())
					{
						getAttachmentResponse = new GetAttachmentResponse(stream);
					}
				}
			} 
			catch (System.Net.WebException e) 
			{
				// A transport-level failure is turned into the library's own exception. The
				// request XML is passed along so the caller can see what was sent.
				throw ParseWebException(e, requestXml);
			}
			catch(System.Exception)
			{
				throw;
			}
			
			// The reply is checked as a whole through a single ResponseClass. An error there
			// throws, and no attachments are returned.
			if(getAttachmentResponse.ResponseClass == ResponseClass.Error)
			{
				// The raw response code is converted to its string form before it is put into the
				// exception.
				string responseCode = EnumUtil.ParseResponseCode(getAttachmentResponse.ResponseCode);
				string message = getAttachmentResponse.Message;
				string xmlMessage = getAttachmentResponse.XmlMessage;
				ServerVersionInfo serverVersionInfo = getAttachmentResponse.ServerVersionInfo;

				// The exception carries the server's code, message and raw XML, plus the request
				// that was sent and the server version.
				throw new ServiceRequestException(responseCode, message, xmlMessage, requestXml, serverVersionInfo);
			}
			else
			{
				return getAttachmentResponse.Attachments;
			}
		}

		/// <summary>
		/// <para>
		/// Gets a meeting cancellation.
		/// </para>
		/// <para>
		/// [Supported in Exchange 2007 SP1, Exchange 2010, and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the meeting cancellation being retrieved.</param>
		/// <returns>A meeting cancellation.</returns>
		public MeetingCancellation GetMeetingCancellation(string itemId)
		{
			// With no shape given, every meeting cancellation property path is requested. Paths
			// the target server version does not support are removed later in
			// GetItemsImplementation.
			return this.GetMeetingCancellation(itemId, new ItemShape(MeetingCancellationPropertyPath.AllPropertyPaths));
		}
		
		/// <summary>
		/// <para>
		/// Gets a meeting cancellation.
		/// </para>
		/// <para>
		/// [Supported in Exchange 2007 SP1, Exchange 2010, and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the meeting cancellation being retrieved.</param>
		/// <param name="propertyPaths">The additional properties that applies to the itemId. This param can only contain meeting cancellation properties.</param>
		/// <returns>A meeting cancellation.</returns>
		public MeetingCancellation GetMeetingCancellation(string itemId, System.Collections.Generic.IList<PropertyPath> propertyPaths)
		{
			return this.GetMeetingCancellation(itemId, new ItemShape(propertyPaths));
		}
		
		/// <summary>
		/// <para>
		/// Gets a meeting cancellation.
		/// </para>
		/// <para>
		/// [Supported in Exchange 2007 SP1, Exchange 2010, and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the meeting cancellation being retrieved.</param>
		/// <param name="shapeType">The shape type that specifies the properties to return for the meeting cancellation.</param>
		/// <returns>A meeting cancellation.</returns>
		public MeetingCancellation GetMeetingCancellation(string itemId, ShapeType shapeType)
		{
			return this.GetMeetingCancellation(itemId, new ItemShape(shapeType));
		}
		
		/// <summary>
		/// <para>
		/// Gets a meeting cancellation.
		/// </para>
		/// <para>
		/// [Supported in Exchange 2007 SP1, Exchange 2010, and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the meeting cancellation being retrieved.</param>
		/// <param name="itemShape">The containter for the component properties.</param>
		/// <returns>A meeting cancellation.</returns>
		public MeetingCancellation GetMeetingCancellation(string itemId, ItemShape itemShape)
		{
			ItemId iItemId = new ItemId(itemId);
			// String ids are wrapped in an ItemId, so every overload ends in the ItemId and
			// ItemShape form.
			return this.GetMeetingCancellation(iItemId, itemShape);
		}
		
		/// <summary>
		/// <para>
		/// Gets a meeting cancellation.
		/// </para>
		/// <para>
		/// [Supported in Exchange 2007 SP1, Exchange 2010, and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the meeting cancellation being retrieved.</param>
		/// <returns>A meeting cancellation.</returns>
		public MeetingCancellation GetMeetingCancellation(ItemId itemId)
		{
			return this.GetMeetingCancellation(itemId, new ItemShape(MeetingCancellationPropertyPath.AllPropertyPaths));
		}
		
		/// <summary>
		/// <para>
		/// Gets a meeting cancellation.
		/// </para>
		/// <para>
		/// [Supported in Exchange 2007 SP1, Exchange 2010, and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the meeting cancellation being retrieved.</param>
		/// <param name="propertyPaths">The additional properties that applies to the itemId. This param can only contain meeting cancellation properties.</param>
		/// <returns>A meeting cancellation.</returns>
		public MeetingCancellation GetMeetingCancellation(ItemId itemId, System.Collections.Generic.IList<PropertyPath> propertyPaths)
		{
			return this.GetMeetingCancellation(itemId, new ItemShape(propertyPaths));
		}
		
		/// <summary>
		/// <para>
		/// Gets a meeting cancellation.
		/// </para>
		/// <para>
		/// [Supported in Exchange 2007 SP1, Exchange 2010, and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the meeting cancellation being retrieved.</param>
		/// <param name="shapeType">The shape type that specifies the properties to return for the meeting cancellation.</param>
		/// <returns>A meeting cancellation.</returns>
		public MeetingCancellation GetMeetingCancellation(ItemId itemId, ShapeType shapeType)
		{
			return this.GetMeetingCancellation(itemId, new ItemShape(shapeType));
		}
		
		/// <summary>
		/// <para>
		/// Gets a meeting cancellation.
		/// </para>
		/// <para>
		/// [Supported in Exchange 2007 SP1, Exchange 2010, and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the meeting cancellation being retrieved.</param>
		/// <param name="itemShape">The containter for the component properties.</param>
		/// <returns>A meeting cancellation.</returns>
		public MeetingCancellation GetMeetingCancellation(ItemId itemId, ItemShape itemShape)
		{
			// The fetch goes through the generic GetItem, so the version filtering and error
			// handling there apply here too.
			Item item = this.GetItem(itemId, itemShape);
			
			// This is a direct cast. If the id points to an item of another type, an
			// InvalidCastException is thrown instead of returning null.
			return (MeetingCancellation)item;
		}
		
		/// <summary>
		/// <para>
		/// Gets a meeting response.
		/// </para>
		/// <para>
		/// [Supported in Exchange 2007 SP1, Exchange 2010, and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the meeting response being retrieved.</param>
		/// <returns>A meeting response.</returns>
		public MeetingResponse GetMeetingResponse(string itemId)
		{
			return this.GetMeetingResponse(itemId, new ItemShape(MeetingResponsePropertyPath.AllPropertyPaths));
		}
		
		/// <summary>
		/// <para>
		/// Gets a meeting response.
		/// </para>
		/// <para>
		/// [Supported in Exchange 2007 SP1, Exchange 2010, and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the meeting response being retrieved.</param>
		/// <param name="propertyPaths">The additional properties that applies to the itemId. This param can only contain meeting response properties.</param>
		/// <returns>A meeting response.</returns>
		public MeetingResponse GetMeetingResponse(string itemId, System.Collections.Generic.IList<PropertyPath> propertyPaths)
		{
			return this.GetMeetingResponse(itemId, new ItemShape(propertyPaths));
		}
		
		/// <summary>
		/// <para>
		/// Gets a meeting response.
		/// </para>
		/// <para>
		/// [Supported in Exchange 2007 SP1, Exchange 2010, and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the meeting response being retrieved.</param>
		/// <param name="shapeType">The shape type that specifies the properties to return for the meeting response.</param>
		/// <returns>A meeting response.</returns>
		public MeetingResponse GetMeetingResponse(string itemId, ShapeType shapeType)
		{
			return this.GetMeetingResponse(itemId, new ItemShape(shapeType));
		}
		
		/// <summary>
		/// <para>
		/// Gets a meeting response.
		/// </para>
		/// <para>
		/// [Supported in Exchange 2007 SP1, Exchange 2010, and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the meeting response being retrieved.</param>
		/// <param name="itemShape">The containter for the component properties.</param>
		/// <returns>A meeting response.</returns>
		public MeetingResponse GetMeetingResponse(string itemId, ItemShape itemShape)
		{
			ItemId iItemId = new ItemId(itemId);
			return this.GetMeetingResponse(iItemId, itemShape);
		}
		
		/// <summary>
		/// <para>
		/// Gets a meeting response.
		/// </para>
		/// <para>
		/// [Supported in Exchange 2007 SP1, Exchange 2010, and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the meeting response being retrieved.</param>
		/// <returns>A meeting response.</returns>
		public MeetingResponse GetMeetingResponse(ItemId itemId)
		{
			return this.GetMeetingResponse(itemId, new ItemShape(MeetingResponsePropertyPath.AllPropertyPaths));
		}
		
		/// <summary>
		/// <para>
		/// Gets a meeting response.
		/// </para>
		/// <para>
		/// [Supported in Exchange 2007 SP1, Exchange 2010, and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the meeting response being retrieved.</param>
		/// <param name="propertyPaths">The additional properties that applies to the itemId. This param can only contain meeting response properties.</param>
		/// <returns>A meeting response.</returns>
		public MeetingResponse GetMeetingResponse(ItemId itemId, System.Collections.Generic.IList<PropertyPath> propertyPaths)
		{
			return this.GetMeetingResponse(itemId, new ItemShape(propertyPaths));
		}
		
		/// <summary>
		/// <para>
		/// Gets a meeting response.
		/// </para>
		/// <para>
		/// [Supported in Exchange 2007 SP1, Exchange 2010, and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the meeting response being retrieved.</param>
		/// <param name="shapeType">The shape type that specifies the properties to return for the meeting response.</param>
		/// <returns>A meeting response.</returns>
		public MeetingResponse GetMeetingResponse(ItemId itemId, ShapeType shapeType)
		{
			return this.GetMeetingResponse(itemId, new ItemShape(shapeType));
		}
		
		/// <summary>
		/// <para>
		/// Gets a meeting response.
		/// </para>
		/// <para>
		/// [Supported in Exchange 2007 SP1, Exchange 2010, and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the meeting response being retrieved.</param>
		/// <param name="itemShape">The containter for the component properties.</param>
		/// <returns>A meeting response.</returns>
		public MeetingResponse GetMeetingResponse(ItemId itemId, ItemShape itemShape)
		{
			Item item = this.GetItem(itemId, itemShape);
			
			// This is a direct cast, so an id that does not point to a meeting response throws
			// InvalidCastException.
			return (MeetingResponse)item;
		}
		
		/// <summary>
		/// <para>
		/// Gets a meeting request.
		/// </para>
		/// <para>
		/// [Supported in Exchange 2007 SP1, Exchange 2010, and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the meeting request being retrieved.</param>
		/// <returns>A meeting request.</returns>
		public MeetingRequest GetMeetingRequest(string itemId)
		{
			return this.GetMeetingRequest(itemId, new ItemShape(MeetingRequestPropertyPath.AllPropertyPaths));
		}
		
		/// <summary>
		/// <para>
		/// Gets a meeting request.
		/// </para>
		/// <para>
		/// [Supported in Exchange 2007 SP1, Exchange 2010, and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the meeting request being retrieved.</param>
		/// <param name="propertyPaths">The additional properties that applies to the itemId. This param can only contain meeting request properties.</param>
		/// <returns>A meeting request.</returns>
		public MeetingRequest GetMeetingRequest(string itemId, System.Collections.Generic.IList<PropertyPath> propertyPaths)
		{
			return this.GetMeetingRequest(itemId, new ItemShape(propertyPaths));
		}
		
		/// <summary>
		/// <para>
		/// Gets a meeting request.
		/// </para>
		/// <para>
		/// [Supported in Exchange 2007 SP1, Exchange 2010, and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the meeting request being retrieved.</param>
		/// <param name="shapeType">The shape type that specifies the properties to return for the meeting request.</param>
		/// <returns>A meeting request.</returns>
		public MeetingRequest GetMeetingRequest(string itemId, ShapeType shapeType)
		{
			return this.GetMeetingRequest(itemId, new ItemShape(shapeType));
		}
		
		/// <summary>
		/// <para>
		/// Gets a meeting request.
		/// </para>
		/// <para>
		/// [Supported in Exchange 2007 SP1, Exchange 2010, and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the meeting request being retrieved.</param>
		/// <param name="itemShape">The containter for the component properties.</param>
		/// <returns>A meeting request.</returns>
		public MeetingRequest GetMeetingRequest(string itemId, ItemShape itemShape)
		{
			ItemId iItemId = new ItemId(itemId);
			return this.GetMeetingRequest(iItemId, itemShape);
		}
		
		/// <summary>
		/// <para>
		/// Gets a meeting request.
		/// </para>
		/// <para>
		/// [Supported in Exchange 2007 SP1, Exchange 2010, and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the meeting request being retrieved.</param>
		/// <returns>A meeting request.</returns>
		public MeetingRequest GetMeetingRequest(ItemId itemId)
		{
			return this.GetMeetingRequest(itemId, new ItemShape(MeetingRequestPropertyPath.AllPropertyPaths));
		}
		
		/// <summary>
		/// <para>
		/// Gets a meeting request.
		/// </para>
		/// <para>
		/// [Supported in Exchange 2007 SP1, Exchange 2010, and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the meeting request being retrieved.</param>
		/// <param name="propertyPaths">The additional properties that applies to the itemId. This param can only contain meeting request properties.</param>
		/// <returns>A meeting request.</returns>
		public MeetingRequest GetMeetingRequest(ItemId itemId, System.Collections.Generic.IList<PropertyPath> propertyPaths)
		{
			return this.GetMeetingRequest(itemId, new ItemShape(propertyPaths));
		}
		
		/// <summary>
		/// <para>
		/// Gets a meeting request.
		/// </para>
		/// <para>
		/// [Supported in Exchange 2007 SP1, Exchange 2010, and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the meeting request being retrieved.</param>
		/// <param name="shapeType">The shape type that specifies the properties to return for the meeting request.</param>
		/// <returns>A meeting request.</returns>
		public MeetingRequest GetMeetingRequest(ItemId itemId, ShapeType shapeType)
		{
			return this.GetMeetingRequest(itemId, new ItemShape(shapeType));
		}
		
		/// <summary>
		/// <para>
		/// Gets a meeting request.
		/// </para>
		/// <para>
		/// [Supported in Exchange 2007 SP1, Exchange 2010, and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the meeting request being retrieved.</param>
		/// <param name="itemShape">The containter for the component properties.</param>
		/// <returns>A meeting request.</returns>
		public MeetingRequest GetMeetingRequest(ItemId itemId, ItemShape itemShape)
		{
			Item item = this.GetItem(itemId, itemShape);
			
			// This is a direct cast, so an id that does not point to a meeting request throws
			// InvalidCastException.
			return (MeetingRequest)item;
		}
		
		/// <summary>
		/// <para>
		/// Gets meeting messages.
		/// </para>
		/// <para>
		/// [Supported in Exchange 2007 SP1, Exchange 2010, and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the meeting message being retrieved.</param>
		/// <returns>A meeting message.</returns>
		public MeetingMessage GetMeetingMessage(string itemId)
		{
			return this.GetMeetingMessage(itemId, new ItemShape(MeetingMessagePropertyPath.AllPropertyPaths));
		}
		
		/// <summary>
		/// <para>
		/// Gets meeting messages.
		/// </para>
		/// <para>
		/// [Supported in Exchange 2007 SP1, Exchange 2010, and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the meeting message being retrieved.</param>
		/// <param name="propertyPaths">The additional properties that applies to the itemId. This param can only contain meeting message properties.</param>
		/// <returns>A meeting message.</returns>
		public MeetingMessage GetMeetingMessage(string itemId, System.Collections.Generic.IList<PropertyPath> propertyPaths)
		{
			return this.GetMeetingMessage(itemId, new ItemShape(propertyPaths));
		}
		
		/// <summary>
		/// <para>
		/// Gets meeting messages.
		/// </para>
		/// <para>
		/// [Supported in Exchange 2007 SP1, Exchange 2010, and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the meeting message being retrieved.</param>
		/// <param name="shapeType">The shape type that specifies the properties to return for the meeting message.</param>
		/// <returns>A meeting message.</returns>
		public MeetingMessage GetMeetingMessage(string itemId, ShapeType shapeType)
		{
			return this.GetMeetingMessage(itemId, new ItemShape(shapeType));
		}
		
		/// <summary>
		/// <para>
		/// Gets meeting messages.
		/// </para>
		/// <para>
		/// [Supported in Exchange 2007 SP1, Exchange 2010, and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the meeting message being retrieved.</param>
		/// <param name="itemShape">The containter for the component properties.</param>
		/// <returns>A meeting message.</returns>
		public MeetingMessage GetMeetingMessage(string itemId, ItemShape itemShape)
		{
			ItemId iItemId = new ItemId(itemId);
			return this.GetMeetingMessage(iItemId, itemShape);
		}
		
		/// <summary>
		/// <para>
		/// Gets meeting messages.
		/// </para>
		/// <para>
		/// [Supported in Exchange 2007 SP1, Exchange 2010, and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the meeting message being retrieved.</param>
		/// <returns>A meeting message.</returns>
		public MeetingMessage GetMeetingMessage(ItemId itemId)
		{
			return this.GetMeetingMessage(itemId, new ItemShape(MeetingMessagePropertyPath.AllPropertyPaths));
		}
		
		/// <summary>
		/// <para>
		/// Gets meeting messages.
		/// </para>
		/// <para>
		/// [Supported in Exchange 2007 SP1, Exchange 2010, and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the meeting message being retrieved.</param>
		/// <param name="propertyPaths">The additional properties that applies to the itemId. This param can only contain meeting message properties.</param>
		/// <returns>A meeting message.</returns>
		public MeetingMessage GetMeetingMessage(ItemId itemId, System.Collections.Generic.IList<PropertyPath> propertyPaths)
		{
			return this.GetMeetingMessage(itemId, new ItemShape(propertyPaths));
		}
		
		/// <summary>
		/// <para>
		/// Gets meeting messages.
		/// </para>
		/// <para>
		/// [Supported in Exchange 2007 SP1, Exchange 2010, and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the meeting message being retrieved.</param>
		/// <param name="shapeType">The shape type that specifies the properties to return for the meeting message.</param>
		/// <returns>A meeting message.</returns>
		public MeetingMessage GetMeetingMessage(ItemId itemId, ShapeType shapeType)
		{
			return this.GetMeetingMessage(itemId, new ItemShape(shapeType));
		}
		
		/// <summary>
		/// <para>
		/// Gets meeting messages.
		/// </para>
		/// <para>
		/// [Supported in Exchange 2007 SP1, Exchange 2010, and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the meeting message being retrieved.</param>
		/// <param name="itemShape">The containter for the component properties.</param>
		/// <returns>A meeting message.</returns>
		public MeetingMessage GetMeetingMessage(ItemId itemId, ItemShape itemShape)
		{
			Item item = this.GetItem(itemId, itemShape);
			
			// This is a direct cast, so an id that does not point to a meeting message throws
			// InvalidCastException.
			return (MeetingMessage)item;
		}
				
		/// <summary>
		/// <para>
		/// Gets a post item.
		/// </para>
		/// <para>
		/// [Supported in Exchange 2007 SP1, Exchange 2010, and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the post being retrieved.</param>
		/// <returns>A post.</returns>
		public Post GetPost(string itemId)
		{
			return this.GetPost(itemId, new ItemShape(PostPropertyPath.AllPropertyPaths));
		}
		
		/// <summary>
		/// <para>
		/// Gets a post item.
		/// </para>
		/// <para>
		/// [Supported in Exchange 2007 SP1, Exchange 2010, and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the post being retrieved.</param>
		/// <param name="propertyPaths">The additional properties that applies to the itemId. This param can only contain post properties.</param>
		/// <returns>A post.</returns>
		public Post GetPost(string itemId, System.Collections.Generic.IList<PropertyPath> propertyPaths)
		{
			return this.GetPost(itemId, new ItemShape(propertyPaths));
		}
		
		/// <summary>
		/// <para>
		/// Gets a post item.
		/// </para>
		/// <para>
		/// [Supported in Exchange 2007 SP1, Exchange 2010, and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the post being retrieved.</param>
		/// <param name="shapeType">The shape type that specifies the properties to return for the post.</param>
		/// <returns>A post.</returns>
		public Post GetPost(string itemId, ShapeType shapeType)
		{
			return this.GetPost(itemId, new ItemShape(shapeType));
		}
		
		/// <summary>
		/// <para>
		/// Gets a post item.
		/// </para>
		/// <para>
		/// [Supported in Exchange 2007 SP1, Exchange 2010, and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the post being retrieved.</param>
		/// <param name="itemShape">The containter for the component properties.</param>
		/// <returns>A post.</returns>
		public Post GetPost(string itemId, ItemShape itemShape)
		{
			ItemId iItemId = new ItemId(itemId);
			return this.GetPost(iItemId, itemShape);
		}
		
		/// <summary>
		/// <para>
		/// Gets a post item.
		/// </para>
		/// <para>
		/// [Supported in Exchange 2007 SP1, Exchange 2010, and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the post being retrieved.</param>
		/// <returns>A post.</returns>
		public Post GetPost(ItemId itemId)
		{
			return this.GetPost(itemId, new ItemShape(PostPropertyPath.AllPropertyPaths));
		}
		
		/// <summary>
		/// <para>
		/// Gets a post item.
		/// </para>
		/// <para>
		/// [Supported in Exchange 2007 SP1, Exchange 2010, and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the post being retrieved.</param>
		/// <param name="propertyPaths">The additional properties that applies to the itemId. This param can only contain post properties.</param>
		/// <returns>A post.</returns>
		public Post GetPost(ItemId itemId, System.Collections.Generic.IList<PropertyPath> propertyPaths)
		{
			return this.GetPost(itemId, new ItemShape(propertyPaths));
		}
		
		/// <summary>
		/// <para>
		/// Gets a post item.
		/// </para>
		/// <para>
		/// [Supported in Exchange 2007 SP1, Exchange 2010, and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the post being retrieved.</param>
		/// <param name="shapeType">The shape type that specifies the properties to return for the post.</param>
		/// <returns>A post.</returns>
		public Post GetPost(ItemId itemId, ShapeType shapeType)
		{
			return this.GetPost(itemId, new ItemShape(shapeType));
		}
		
		/// <summary>
		/// <para>
		/// Gets a post item.
		/// </para>
		/// <para>
		/// [Supported in Exchange 2007 SP1, Exchange 2010, and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the post being retrieved.</param>
		/// <param name="itemShape">The containter for the component properties.</param>
		/// <returns>A post.</returns>
		public Post GetPost(ItemId itemId, ItemShape itemShape)
		{
			Item item = this.GetItem(itemId, itemShape);
			
			// This is a direct cast, so an id that does not point to a post throws
			// InvalidCastException.
			return (Post)item;
		}
		
		/// <summary>
		/// <para>
		/// Gets a distribution list.
		/// </para>
		/// <para>
		/// [Supported in Exchange 2007 SP1, Exchange 2010, and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the distribution list being retrieved.</param>
		/// <returns>A distribution list.</returns>
		public DistributionList GetDistributionList(string itemId)
		{
			return this.GetDistributionList(itemId, new ItemShape(DistributionListPropertyPath.AllPropertyPaths));
		}
		
		/// <summary>
		/// <para>
		/// Gets a distribution list.
		/// </para>
		/// <para>
		/// [Supported in Exchange 2007 SP1, Exchange 2010, and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the distribution list being retrieved.</param>
		/// <param name="propertyPaths">The additional properties that applies to the itemId. This param can only contain distribution list properties.</param>
		/// <returns>A distribution list.</returns>
		public DistributionList GetDistributionList(string itemId, System.Collections.Generic.IList<PropertyPath> propertyPaths)
		{
			return this.GetDistributionList(itemId, new ItemShape(propertyPaths));
		}
		
		/// <summary>
		/// <para>
		/// Gets a distribution list.
		/// </para>
		/// <para>
		/// [Supported in Exchange 2007 SP1, Exchange 2010, and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the distribution list being retrieved.</param>
		/// <param name="shapeType">The shape type that specifies the properties to return for the distribution list.</param>
		/// <returns>A distribution list.</returns>
		public DistributionList GetDistributionList(string itemId, ShapeType shapeType)
		{
			return this.GetDistributionList(itemId, new ItemShape(shapeType));
		}
		
		/// <summary>
		/// <para>
		/// Gets a distribution list.
		/// </para>
		/// <para>
		/// [Supported in Exchange 2007 SP1, Exchange 2010, and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the distribution list being retrieved.</param>
		/// <param name="itemShape">The containter for the component properties.</param>
		/// <returns>A distribution list.</returns>
		public DistributionList GetDistributionList(string itemId, ItemShape itemShape)
		{
			ItemId iItemId = new ItemId(itemId);
			return this.GetDistributionList(iItemId, itemShape);
		}
		
		/// <summary>
		/// <para>
		/// Gets a distribution list.
		/// </para>
		/// <para>
		/// [Supported in Exchange 2007 SP1, Exchange 2010, and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the distribution list being retrieved.</param>
		/// <returns>A distribution list.</returns>
		public DistributionList GetDistributionList(ItemId itemId)
		{
			return this.GetDistributionList(itemId, new ItemShape(DistributionListPropertyPath.AllPropertyPaths));
		}
		
		/// <summary>
		/// <para>
		/// Gets a distribution list.
		/// </para>
		/// <para>
		/// [Supported in Exchange 2007 SP1, Exchange 2010, and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the distribution list being retrieved.</param>
		/// <param name="propertyPaths">The additional properties that applies to the itemId. This param can only contain distribution list properties.</param>
		/// <returns>A distribution list.</returns>
		public DistributionList GetDistributionList(ItemId itemId, System.Collections.Generic.IList<PropertyPath> propertyPaths)
		{
			return this.GetDistributionList(itemId, new ItemShape(propertyPaths));
		}
		
		/// <summary>
		/// <para>
		/// Gets a distribution list.
		/// </para>
		/// <para>
		/// [Supported in Exchange 2007 SP1, Exchange 2010, and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the distribution list being retrieved.</param>
		/// <param name="shapeType">The shape type that specifies the properties to return for the distribution list.</param>
		/// <returns>A distribution list.</returns>
		public DistributionList GetDistributionList(ItemId itemId, ShapeType shapeType)
		{
			return this.GetDistributionList(itemId, new ItemShape(shapeType));
		}
		
		/// <summary>
		/// <para>
		/// Gets a distribution list.
		/// </para>
		/// <para>
		/// [Supported in Exchange 2007 SP1, Exchange 2010, and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the distribution list being retrieved.</param>
		/// <param name="itemShape">The containter for the component properties.</param>
		/// <returns>A distribution list.</returns>
		public DistributionList GetDistributionList(ItemId itemId, ItemShape itemShape)
		{
			Item item = this.GetItem(itemId, itemShape);
			
			// This is a direct cast, so an id that does not point to a distribution list throws
			// InvalidCastException.
			return (DistributionList)item;
		}
		
		/// <summary>
		/// <para>
		/// Gets a journal.
		/// </para>
		/// <para>
		/// [Supported in Exchange 2007 SP1, Exchange 2010, and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the journal being retrieved.</param>
		/// <returns>A journal.</returns>
		public Journal GetJournal(string itemId)
		{
			return this.GetJournal(itemId, new ItemShape(JournalPropertyPath.AllPropertyPaths));
		}
		
		/// <summary>
		/// <para>
		/// Gets a journal.
		/// </para>
		/// <para>
		/// [Supported in Exchange 2007 SP1, Exchange 2010, and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the journal being retrieved.</param>
		/// <param name="propertyPaths">The additional properties that applies to the itemId. This param can only contain journal properties.</param>
		/// <returns>A journal.</returns>
		public Journal GetJournal(string itemId, System.Collections.Generic.IList<PropertyPath> propertyPaths)
		{
			return this.GetJournal(itemId, new ItemShape(propertyPaths));
		}
		
		/// <summary>
		/// <para>
		/// Gets a journal.
		/// </para>
		/// <para>
		/// [Supported in Exchange 2007 SP1, Exchange 2010, and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the journal being retrieved.</param>
		/// <param name="shapeType">The shape type that specifies the properties to return for the journal.</param>
		/// <returns>A journal.</returns>
		public Journal GetJournal(string itemId, ShapeType shapeType)
		{
			return this.GetJournal(itemId, new ItemShape(shapeType));
		}
		
		/// <summary>
		/// <para>
		/// Gets a journal.
		/// </para>
		/// <para>
		/// [Supported in Exchange 2007 SP1, Exchange 2010, and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the journal being retrieved.</param>
		/// <param name="itemShape">The containter for the component properties.</param>
		/// <returns>A journal.</returns>
		public Journal GetJournal(string itemId, ItemShape itemShape)
		{
			ItemId iItemId = new ItemId(itemId);
			return this.GetJournal(iItemId, itemShape);
		}
		
		/// <summary>
		/// <para>
		/// Gets a journal.
		/// </para>
		/// <para>
		/// [Supported in Exchange 2007 SP1, Exchange 2010, and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the journal being retrieved.</param>
		/// <returns>A journal.</returns>
		public Journal GetJournal(ItemId itemId)
		{
			return this.GetJournal(itemId, new ItemShape(JournalPropertyPath.AllPropertyPaths));
		}
		
		/// <summary>
		/// <para>
		/// Gets a journal.
		/// </para>
		/// <para>
		/// [Supported in Exchange 2007 SP1, Exchange 2010, and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the journal being retrieved.</param>
		/// <param name="propertyPaths">The additional properties that applies to the itemId. This param can only contain journal properties.</param>
		/// <returns>A journal.</returns>
		public Journal GetJournal(ItemId itemId, System.Collections.Generic.IList<PropertyPath> propertyPaths)
		{
			return this.GetJournal(itemId, new ItemShape(propertyPaths));
		}
		
		/// <summary>
		/// <para>
		/// Gets a journal.
		/// </para>
		/// <para>
		/// [Supported in Exchange 2007 SP1, Exchange 2010, and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the journal being retrieved.</param>
		/// <param name="shapeType">The shape type that specifies the properties to return for the journal.</param>
		/// <returns>A journal.</returns>
		public Journal GetJournal(ItemId itemId, ShapeType shapeType)
		{
			return this.GetJournal(itemId, new ItemShape(shapeType));
		}
		
		/// <summary>
		/// <para>
		/// Gets a journal.
		/// </para>
		/// <para>
		/// [Supported in Exchange 2007 SP1, Exchange 2010, and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the journal being retrieved.</param>
		/// <param name="itemShape">The containter for the component properties.</param>
		/// <returns>A journal.</returns>
		public Journal GetJournal(ItemId itemId, ItemShape itemShape)
		{
			Item item = this.GetItem(itemId, itemShape);
			
			// This is a direct cast, so an id that does not point to a journal item throws
			// InvalidCastException.
			return (Journal)item;
		}
		
		/// <summary>
		/// <para>
		/// Gets a note.
		/// </para>
		/// <para>
		/// [Supported in Exchange 2007 SP1, Exchange 2010, and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the note being retrieved.</param>
		/// <returns>A note.</returns>
		public Note GetNote(string itemId)
		{
			return this.GetNote(itemId, new ItemShape(NotePropertyPath.AllPropertyPaths));
		}
		
		/// <summary>
		/// <para>
		/// Gets a note.
		/// </para>
		/// <para>
		/// [Supported in Exchange 2007 SP1, Exchange 2010, and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the note being retrieved.</param>
		/// <param name="propertyPaths">The additional properties that applies to the itemId. This param can only contain note properties.</param>
		/// <returns>A note.</returns>
		public Note GetNote(string itemId, System.Collections.Generic.IList<PropertyPath> propertyPaths)
		{
			return this.GetNote(itemId, new ItemShape(propertyPaths));
		}
		
		/// <summary>
		/// <para>
		/// Gets a note.
		/// </para>
		/// <para>
		/// [Supported in Exchange 2007 SP1, Exchange 2010, and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the note being retrieved.</param>
		/// <param name="shapeType">The shape type that specifies the properties to return for the note.</param>
		/// <returns>A note.</returns>
		public Note GetNote(string itemId, ShapeType shapeType)
		{
			return this.GetNote(itemId, new ItemShape(shapeType));
		}
		
		/// <summary>
		/// <para>
		/// Gets a note.
		/// </para>
		/// <para>
		/// [Supported in Exchange 2007 SP1, Exchange 2010, and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the note being retrieved.</param>
		/// <param name="itemShape">The containter for the component properties.</param>
		/// <returns>A note.</returns>
		public Note GetNote(string itemId, ItemShape itemShape)
		{
			ItemId iItemId = new ItemId(itemId);
			return this.GetNote(iItemId, itemShape);
		}
		
		/// <summary>
		/// <para>
		/// Gets a note.
		/// </para>
		/// <para>
		/// [Supported in Exchange 2007 SP1, Exchange 2010, and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the note being retrieved.</param>
		/// <returns>A note.</returns>
		public Note GetNote(ItemId itemId)
		{
			return this.GetNote(itemId, new ItemShape(NotePropertyPath.AllPropertyPaths));
		}
		
		/// <summary>
		/// <para>
		/// Gets a note.
		/// </para>
		/// <para>
		/// [Supported in Exchange 2007 SP1, Exchange 2010, and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the note being retrieved.</param>
		/// <param name="propertyPaths">The additional properties that applies to the itemId. This param can only contain note properties.</param>
		/// <returns>A note.</returns>
		public Note GetNote(ItemId itemId, System.Collections.Generic.IList<PropertyPath> propertyPaths)
		{
			return this.GetNote(itemId, new ItemShape(propertyPaths));
		}
		
		/// <summary>
		/// <para>
		/// Gets a note.
		/// </para>
		/// <para>
		/// [Supported in Exchange 2007 SP1, Exchange 2010, and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the note being retrieved.</param>
		/// <param name="shapeType">The shape type that specifies the properties to return for the note.</param>
		/// <returns>A note.</returns>
		public Note GetNote(ItemId itemId, ShapeType shapeType)
		{
			return this.GetNote(itemId, new ItemShape(shapeType));
		}
		
		/// <summary>
		/// <para>
		/// Gets a note.
		/// </para>
		/// <para>
		/// [Supported in Exchange 2007 SP1, Exchange 2010, and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the note being retrieved.</param>
		/// <param name="itemShape">The containter for the component properties.</param>
		/// <returns>A note.</returns>
		public Note GetNote(ItemId itemId, ItemShape itemShape)
		{
			Item item = this.GetItem(itemId, itemShape);
			
			// This is a direct cast, so an id that does not point to a note throws
			// InvalidCastException.
			return (Note)item;
		}
		
		/// <summary>
		/// <para>
		/// Gets a task item.
		/// </para>
		/// <para>
		/// [Supported in Exchange 2007 SP1, Exchange 2010, and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the task being retrieved.</param>
		/// <returns>A task.</returns>
		public Task GetTask(string itemId)
		{
			return this.GetTask(itemId, new ItemShape(TaskPropertyPath.AllPropertyPaths));
		}
		
		/// <summary>
		/// <para>
		/// Gets a task item.
		/// </para>
		/// <para>
		/// [Supported in Exchange 2007 SP1, Exchange 2010, and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the task being retrieved.</param>
		/// <param name="propertyPaths">The additional properties that applies to the itemId. This param can only contain task properties.</param>
		/// <returns>A task.</returns>
		public Task GetTask(string itemId, System.Collections.Generic.IList<PropertyPath> propertyPaths)
		{
			return this.GetTask(itemId, new ItemShape(propertyPaths));
		}
		
		/// <summary>
		/// <para>
		/// Gets a task item.
		/// </para>
		/// <para>
		/// [Supported in Exchange 2007 SP1, Exchange 2010, and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the task being retrieved.</param>
		/// <param name="shapeType">The shape type that specifies the properties to return for the task.</param>
		/// <returns>A task.</returns>
		public Task GetTask(string itemId, ShapeType shapeType)
		{
			return this.GetTask(itemId, new ItemShape(shapeType));
		}
		
		/// <summary>
		/// <para>
		/// Gets a task item.
		/// </para>
		/// <para>
		/// [Supported in Exchange 2007 SP1, Exchange 2010, and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the task being retrieved.</param>
		/// <param name="itemShape">The containter for the component properties.</param>
		/// <returns>A task.</returns>
		public Task GetTask(string itemId, ItemShape itemShape)
		{
			ItemId iItemId = new ItemId(itemId);
			return this.GetTask(iItemId, itemShape);
		}
		
		/// <summary>
		/// <para>
		/// Gets a task item.
		/// </para>
		/// <para>
		/// [Supported in Exchange 2007 SP1, Exchange 2010, and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the task being retrieved.</param>
		/// <returns>A task.</returns>
		public Task GetTask(ItemId itemId)
		{
			return this.GetTask(itemId, new ItemShape(TaskPropertyPath.AllPropertyPaths));
		}
		
		/// <summary>
		/// <para>
		/// Gets a task item.
		/// </para>
		/// <para>
		/// [Supported in Exchange 2007 SP1, Exchange 2010, and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the task being retrieved.</param>
		/// <param name="propertyPaths">The additional properties that applies to the itemId. This param can only contain task properties.</param>
		/// <returns>A task.</returns>
		public Task GetTask(ItemId itemId, System.Collections.Generic.IList<PropertyPath> propertyPaths)
		{
			return this.GetTask(itemId, new ItemShape(propertyPaths));
		}
		
		/// <summary>
		/// <para>
		/// Gets a task item.
		/// </para>
		/// <para>
		/// [Supported in Exchange 2007 SP1, Exchange 2010, and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the task being retrieved.</param>
		/// <param name="shapeType">The shape type that specifies the properties to return for the task.</param>
		/// <returns>A task.</returns>
		public Task GetTask(ItemId itemId, ShapeType shapeType)
		{
			return this.GetTask(itemId, new ItemShape(shapeType));
		}
		
		/// <summary>
		/// <para>
		/// Gets a task item.
		/// </para>
		/// <para>
		/// [Supported in Exchange 2007 SP1, Exchange 2010, and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the task being retrieved.</param>
		/// <param name="itemShape">The containter for the component properties.</param>
		/// <returns>A task.</returns>
		public Task GetTask(ItemId itemId, ItemShape itemShape)
		{
			Item item = this.GetItem(itemId, itemShape);
			
			// This is a direct cast, so an id that does not point to a task throws
			// InvalidCastException.
			return (Task)item;
		}
		
		/// <summary>
		/// <para>Gets an appointment item.</para>
		/// <para>
		/// [Supported in Exchange 2007 and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the appointment being retrieved.</param>
		/// <returns>An appointment.</returns>
		public Appointment GetAppointment(string itemId)
		{
			return this.GetAppointment(itemId, new ItemShape(AppointmentPropertyPath.AllPropertyPaths));
		}
		
		/// <summary>
		/// <para>Gets an appointment item.</para>
		/// <para>
		/// [Supported in Exchange 2007 and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the appointment being retrieved.</param>
		/// <param name="propertyPaths">The additional properties that applies to the itemId. This param can only contain appointment properties.</param>
		/// <returns>An appointment.</returns>
		public Appointment GetAppointment(string itemId, System.Collections.Generic.IList<PropertyPath> propertyPaths)
		{
			return this.GetAppointment(itemId, new ItemShape(propertyPaths));
		}
		
		/// <summary>
		/// <para>Gets an appointment item.</para>
		/// <para>
		/// [Supported in Exchange 2007 and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the appointment being retrieved.</param>
		/// <param name="shapeType">The shape type that specifies the properties to return for the appointment.</param>
		/// <returns>An appointment.</returns>
		public Appointment GetAppointment(string itemId, ShapeType shapeType)
		{
			return this.GetAppointment(itemId, new ItemShape(shapeType));
		}
		
		/// <summary>
		/// <para>Gets an appointment item.</para>
		/// <para>
		/// [Supported in Exchange 2007 and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the appointment being retrieved.</param>
		/// <param name="itemShape">The containter for the component properties.</param>
		/// <returns>An appointment.</returns>
		public Appointment GetAppointment(string itemId, ItemShape itemShape)
		{
			ItemId iItemId = new ItemId(itemId);
			return this.GetAppointment(iItemId, itemShape);
		}
		
		/// <summary>
		/// <para>Gets an appointment item.</para>
		/// <para>
		/// [Supported in Exchange 2007 and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the appointment being retrieved.</param>
		/// <returns>An appointment.</returns>
		public Appointment GetAppointment(ItemId itemId)
		{
			return this.GetAppointment(itemId, new ItemShape(AppointmentPropertyPath.AllPropertyPaths));
		}
		
		/// <summary>
		/// <para>Gets an appointment item.</para>
		/// <para>
		/// [Supported in Exchange 2007 and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the appointment being retrieved.</param>
		/// <param name="propertyPaths">The additional properties that applies to the itemId. This param can only contain appointment properties.</param>
		/// <returns>An appointment.</returns>
		public Appointment GetAppointment(ItemId itemId, System.Collections.Generic.IList<PropertyPath> propertyPaths)
		{
			return this.GetAppointment(itemId, new ItemShape(propertyPaths));
		}
		
		/// <summary>
		/// <para>Gets an appointment item.</para>
		/// <para>
		/// [Supported in Exchange 2007 and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the appointment being retrieved.</param>
		/// <param name="shapeType">The shape type that specifies the properties to return for the appointment.</param>
		/// <returns>An appointment.</returns>
		public Appointment GetAppointment(ItemId itemId, ShapeType shapeType)
		{
			return this.GetAppointment(itemId, new ItemShape(shapeType));
		}
		
		/// <summary>
		/// <para>Gets an appointment item.</para>
		/// <para>
		/// [Supported in Exchange 2007 and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the appointment being retrieved.</param>
		/// <param name="itemShape">The containter for the component properties.</param>
		/// <returns>An appointment.</returns>
		public Appointment GetAppointment(ItemId itemId, ItemShape itemShape)
		{
			Item item = this.GetItem(itemId, itemShape);
			
			// This is a direct cast, so an id that does not point to an appointment throws
			// InvalidCastException.
			return (Appointment)item;
		}
		
		/// <summary>
		/// <para> Gets a contact item.</para>
		/// <para>
		/// [Supported in Exchange 2007 and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the contact being retrieved.</param>
		/// <returns>A contact.</returns>
		public Contact GetContact(string itemId)
		{
			return this.GetContact(itemId, new ItemShape(ContactPropertyPath.AllPropertyPaths));
		}
		
		/// <summary>
		/// <para> Gets a contact item.</para>
		/// <para>
		/// [Supported in Exchange 2007 and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the contact being retrieved.</param>
		/// <param name="propertyPaths">The additional properties that applies to the itemId. This param can only contain contact properties.</param>
		/// <returns>A contact.</returns>
		public Contact GetContact(string itemId, System.Collections.Generic.IList<PropertyPath> propertyPaths)
		{
			return this.GetContact(itemId, new ItemShape(propertyPaths));
		}
		
		/// <summary>
		/// <para> Gets a contact item.</para>
		/// <para>
		/// [Supported in Exchange 2007 and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the contact being retrieved.</param>
		/// <param name="shapeType">The shape type that specifies the properties to return for the contact.</param>
		/// <returns>A contact.</returns>
		public Contact GetContact(string itemId, ShapeType shapeType)
		{
			return this.GetContact(itemId, new ItemShape(shapeType));
		}
		
		/// <summary>
		/// <para> Gets a contact item.</para>
		/// <para>
		/// [Supported in Exchange 2007 and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the contact being retrieved.</param>
		/// <param name="itemShape">The containter for the component properties.</param>
		/// <returns>A contact.</returns>
		public Contact GetContact(string itemId, ItemShape itemShape)
		{
			ItemId iItemId = new ItemId(itemId);
			return this.GetContact(iItemId, itemShape);
		}
		
		/// <summary>
		/// <para> Gets a contact item.</para>
		/// <para>
		/// [Supported in Exchange 2007 and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the contact being retrieved.</param>
		/// <returns>A contact.</returns>
		public Contact GetContact(ItemId itemId)
		{
			return this.GetContact(itemId, new ItemShape(ContactPropertyPath.AllPropertyPaths));
		}
		
		/// <summary>
		/// <para> Gets a contact item.</para>
		/// <para>
		/// [Supported in Exchange 2007 and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the contact being retrieved.</param>
		/// <param name="propertyPaths">The additional properties that applies to the itemId. This param can only contain contact properties.</param>
		/// <returns>A contact.</returns>
		public Contact GetContact(ItemId itemId, System.Collections.Generic.IList<PropertyPath> propertyPaths)
		{
			return this.GetContact(itemId, new ItemShape(propertyPaths));
		}
		
		/// <summary>
		/// <para> Gets a contact item.</para>
		/// <para>
		/// [Supported in Exchange 2007 and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the contact being retrieved.</param>
		/// <param name="shapeType">The shape type that specifies the properties to return for the contact.</param>
		/// <returns>A contact.</returns>
		public Contact GetContact(ItemId itemId, ShapeType shapeType)
		{
			return this.GetContact(itemId, new ItemShape(shapeType));
		}
		
		/// <summary>
		/// <para> Gets a contact item.</para>
		/// <para>
		/// [Supported in Exchange 2007 and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the contact being retrieved.</param>
		/// <param name="itemShape">The containter for the component properties.</param>
		/// <returns>A contact.</returns>
		public Contact GetContact(ItemId itemId, ItemShape itemShape)
		{
			Item item = this.GetItem(itemId, itemShape);
			
			// This is a direct cast, so an id that does not point to a contact throws
			// InvalidCastException.
			return (Contact)item;
		}
		
		/// <summary>
		/// <para>Gets a message item.</para>
		/// <para>
		/// [Supported in Exchange 2007 and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the message being retrieved.</param>
		/// <returns>A message.</returns>
		public Message GetMessage(string itemId)
		{
			return this.GetMessage(itemId, new ItemShape(MessagePropertyPath.AllPropertyPaths));
		}
		
		/// <summary>
		/// <para>Gets a message item.</para>
		/// <para>
		/// [Supported in Exchange 2007 and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the message being retrieved.</param>
		/// <param name="propertyPaths">The additional properties that applies to the itemId. This param can only contain message properties.</param>
		/// <returns>A message.</returns>
		public Message GetMessage(string itemId, System.Collections.Generic.IList<PropertyPath> propertyPaths)
		{
			return this.GetMessage(itemId, new ItemShape(propertyPaths));
		}
		
		/// <summary>
		/// <para>Gets a message item.</para>
		/// <para>
		/// [Supported in Exchange 2007 and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the message being retrieved.</param>
		/// <param name="shapeType">The shape type that specifies the properties to return for the message.</param>
		/// <returns>A message.</returns>
		public Message GetMessage(string itemId, ShapeType shapeType)
		{
			return this.GetMessage(itemId, new ItemShape(shapeType));
		}
		
		/// <summary>
		/// <para>Gets a message item.</para>
		/// <para>
		/// [Supported in Exchange 2007 and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the message being retrieved.</param>
		/// <param name="itemShape">The containter for the component properties.</param>
		/// <returns>A message.</returns>
		public Message GetMessage(string itemId, ItemShape itemShape)
		{
			ItemId iItemId = new ItemId(itemId);
			return this.GetMessage(iItemId, itemShape);
		}
		
		/// <summary>
		/// <para>Gets a message item.</para>
		/// <para>
		/// [Supported in Exchange 2007 and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the message being retrieved.</param>
		/// <returns>A message.</returns>
		public Message GetMessage(ItemId itemId)
		{
			return this.GetMessage(itemId, new ItemShape(MessagePropertyPath.AllPropertyPaths));
		}
		
		/// <summary>
		/// <para>Gets a message item.</para>
		/// <para>
		/// [Supported in Exchange 2007 and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the message being retrieved.</param>
		/// <param name="propertyPaths">The additional properties that applies to the itemId. This param can only contain message properties.</param>
		/// <returns>A message.</returns>
		public Message GetMessage(ItemId itemId, System.Collections.Generic.IList<PropertyPath> propertyPaths)
		{
			return this.GetMessage(itemId, new ItemShape(propertyPaths));
		}
		
		/// <summary>
		/// <para>Gets a message item.</para>
		/// <para>
		/// [Supported in Exchange 2007 and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the message being retrieved.</param>
		/// <param name="shapeType">The shape type that specifies the properties to return for the message.</param>
		/// <returns>A message.</returns>
		public Message GetMessage(ItemId itemId, ShapeType shapeType)
		{
			return this.GetMessage(itemId, new ItemShape(shapeType));
		}
		
		/// <summary>
		/// <para>Gets a message item.</para>
		/// <para>
		/// [Supported in Exchange 2007 and later versions.]
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id of the message being retrieved.</param>
		/// <param name="itemShape">The containter for the component properties.</param>
		/// <returns>A message.</returns>
		public Message GetMessage(ItemId itemId, ItemShape itemShape)
		{
			Item item = this.GetItem(itemId, itemShape);
			
			// This is a direct cast, so an id that does not point to a message throws
			// InvalidCastException.
			return (Message)item;
		}		
		
		/// <summary>
		/// <para>Gets an item.</para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id.</param>
		/// <returns>The item.</returns>
		public Item GetItem(string itemId)
		{
			// With no shape given, the generic item property paths are requested, not those of a
			// specific item type.
			return this.GetItem(itemId, new ItemShape(ItemPropertyPath.AllPropertyPaths));
		}
		
		/// <summary>
		/// <para>Gets an item.</para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id.</param>
		/// <param name="propertyPaths">The additional properties that applies to the itemId. 
		/// <para>This param can only contain item, post, distribution list, task, contact, appointment and message properties.</para>
		/// <para>DO NOT CONTAIN meeting receipt and response properties.</para>
		/// </param>
		/// <returns>The item.</returns>
		public Item GetItem(string itemId, System.Collections.Generic.IList<PropertyPath> propertyPaths)
		{
			return this.GetItem(itemId, new ItemShape(propertyPaths));
		}
		
		/// <summary>
		/// <para>Gets an item.</para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id.</param>
		/// <param name="shapeType">The shape type that specifies the properties to return for the item.
		/// <para>DO NOT CONTAIN meeting receipt and response properties.</para>
		/// </param>
		/// <returns>The item.</returns>
		public Item GetItem(string itemId, ShapeType shapeType)
		{
			return this.GetItem(itemId, new ItemShape(shapeType));
		}
		
		/// <summary>
		/// <para>Gets an item.</para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id.</param>
		/// <param name="itemShape">The containter for the component properties.
		/// <para>DO NOT CONTAIN meeting receipt and response properties.</para>
		/// </param>
		/// <returns>The item.</returns>
		public Item GetItem(string itemId, ItemShape itemShape)
		{
			ItemId iItemId = new ItemId(itemId);
			return this.GetItem(iItemId, itemShape);
		}
		
		/// <summary>
		/// <para>Gets an item.</para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id.</param>
		/// <returns>The item.</returns>
		public Item GetItem(ItemId itemId)
		{
			return this.GetItem(itemId, new ItemShape(ItemPropertyPath.AllPropertyPaths));
		}
		
		/// <summary>
		/// <para>Gets an item.</para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id.</param>
		/// <param name="propertyPaths">The additional properties that applies to the itemId. 
		/// <para>This param can only contain item, post, distribution list, task, contact, appointment and message properties.</para>
		/// <para>DO NOT CONTAIN meeting receipt and response properties.</para>
		/// </param>
		/// <returns>The item.</returns>
		public Item GetItem(ItemId itemId, System.Collections.Generic.IList<PropertyPath> propertyPaths)
		{
			return this.GetItem(itemId, new ItemShape(propertyPaths));
		}
		
		/// <summary>
		/// <para>Gets an item.</para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id.</param>
		/// <param name="shapeType">The shape type that specifies the properties to return for the item.
		/// <para>DO NOT CONTAIN meeting receipt and response properties.</para>
		/// </param>
		/// <returns>The item.</returns>
		public Item GetItem(ItemId itemId, ShapeType shapeType)
		{
			return this.GetItem(itemId, new ItemShape(shapeType));
		}
		
		/// <summary>
		/// <para>Gets an item.</para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// </summary>
		/// <param name="itemId">The item id.</param>
		/// <param name="itemShape">The containter for the component properties.
		/// <para>DO NOT CONTAIN meeting receipt and response properties.</para>
		/// </param>
		/// <returns>The item.</returns>
		public Item GetItem(ItemId itemId, ItemShape itemShape)
		{
			// A single id is sent as a one-element batch. This way the lone-error check in
			// GetItemsImplementation turns a failure for this id into an exception.
			System.Collections.Generic.IList<ItemId> items = new System.Collections.Generic.List<ItemId>();
			items.Add(itemId);
			
			// The first item of the first response is returned. With one id, an error reply has
			// already thrown by this point.
			return (Item)this.GetItems(items, itemShape)[0].Items[0];
		}
		
		/// <summary>
		/// <para>Gets items.</para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// <para>
		/// [Supported in Exchange 2007 and later versions.]
		/// </para>
		/// </summary>
		/// <param name="items">The items to return.</param>
		/// <returns>The response for each item in the request.</returns>
		public System.Collections.Generic.IList<ItemInfoResponse> GetItems(System.Collections.Generic.IList<ItemId> items)
		{
			// With no shape given, every generic item property path is requested. The list is then
			// trimmed to match the server version.
			return GetItems(items, new ItemShape(ItemPropertyPath.AllPropertyPaths));
		}
		
		/// <summary>
		/// <para>Gets items.</para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// <para>
		/// [Supported in Exchange 2007 and later versions.]
		/// </para>
		/// </summary>
		/// <param name="items">The items to return.</param>
		/// <param name="propertyPaths">The additional properties that applies to the itemId.
		/// <para>This param can only contain item, post, distribution list, task, contact, appointment and message properties.</para>
		/// <para>DO NOT CONTAIN meeting receipt and response properties.</para>
		/// </param>
		/// <returns>The response for each item in the request.</returns>
		public System.Collections.Generic.IList<ItemInfoResponse> GetItems(System.Collections.Generic.IList<ItemId> items, System.Collections.Generic.IList<PropertyPath> propertyPaths)
		{
			return GetItems(items, new ItemShape(propertyPaths));
		}
		
		/// <summary>
		/// <para>Gets items.</para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// <para>
		/// [Supported in Exchange 2007 and later versions.]
		/// </para>
		/// </summary>
		/// <param name="items">The items to return.</param>
		/// <param name="shapeType">The shape type that specifies the properties to return for the items.
		/// <para>DO NOT CONTAIN meeting receipt and response properties.</para>
		/// </param>
		/// <returns>The response for each item in the request.</returns>
		public System.Collections.Generic.IList<ItemInfoResponse> GetItems(System.Collections.Generic.IList<ItemId> items, ShapeType shapeType)
		{
			return GetItems(items, new ItemShape(shapeType));
		}
		
		/// <summary>
		/// <para>Gets items.</para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// <para>
		/// [Supported in Exchange 2007 and later versions.]
		/// </para>
		/// </summary>
		/// <param name="items">The items to return.</param>
		/// <param name="itemShape">The containter for the component properties.
		/// <para>DO NOT CONTAIN meeting receipt and response properties.</para>
		/// </param>
		/// <returns>The response for each item in the request.</returns>
		public System.Collections.Generic.IList<ItemInfoResponse> GetItems(System.Collections.Generic.IList<ItemId> items, ItemShape itemShape)
		{
			return GetItemsImplementation(items, itemShape);
		}

		/// <summary>
		/// Sends one GetItem request for all ids and returns one ItemInfoResponse per id. The
		/// PropertyPaths of the given shape are changed in place by the version filtering below. A
		/// shape reused by the caller keeps those removals.
		/// </summary>
		private System.Collections.Generic.IList<ItemInfoResponse> GetItemsImplementation(System.Collections.Generic.IList<ItemId> items, ItemShape itemShape)
		{
			if(items == null)
			{
				throw new System.ArgumentNullException("items");
			}

			// An empty id list is rejected before any request, because a GetItem with no ids has
			// nothing to ask for.
			if(items.Count == 0)
			{
				throw new System.ArgumentException("ItemId is not specified.");
			}

			if(itemShape == null)
			{
				// A null shape falls back to all properties. This shape is created here, so the
				// removals below touch no caller object.
				itemShape = new ItemShape(ShapeType.AllProperties);
			}
			
			// These paths are dropped only when the request targets Exchange 2007 itself. Exchange
			// 2007 SP1 keeps them.
			if(requestServerVersion == Independentsoft.Exchange.RequestServerVersion.Exchange2007)
			{
				itemShape.PropertyPaths.Remove(ItemPropertyPath.EffectiveRights);
				itemShape.PropertyPaths.Remove(AppointmentPropertyPath.Uid);
				itemShape.PropertyPaths.Remove(AppointmentPropertyPath.Uid);
				itemShape.PropertyPaths.Remove(AppointmentPropertyPath.Uid);
			}

			// These paths are dropped for Exchange 2007 and 2007 SP1. Every later version keeps
			// them.
			if(requestServerVersion == Independentsoft.Exchange.RequestServerVersion.Exchange2007 || requestServerVersion == Independentsoft.Exchange.RequestServerVersion.Exchange2007SP1)
			{
				itemShape.PropertyPaths.Remove(ItemPropertyPath.IsAssociated);
				itemShape.PropertyPaths.Remove(ItemPropertyPath.WebClientEditFormQueryString);
				itemShape.PropertyPaths.Remove(ItemPropertyPath.WebClientReadFormQueryString);
				itemShape.PropertyPaths.Remove(ItemPropertyPath.ConversationId);
				itemShape.PropertyPaths.Remove(ItemPropertyPath.UniqueBody);
				itemShape.PropertyPaths.Remove(AppointmentPropertyPath.StartTimeZone);
				itemShape.PropertyPaths.Remove(AppointmentPropertyPath.EndTimeZone);
				itemShape.PropertyPaths.Remove(MeetingRequestPropertyPath.StartTimeZone);
				itemShape.PropertyPaths.Remove(MeetingRequestPropertyPath.EndTimeZone);
			}

			// These paths are dropped for every 2007 and 2010 level. Only the versions after those
			// keep them.
			if(requestServerVersion == Independentsoft.Exchange.RequestServerVersion.Exchange2007 || requestServerVersion == Independentsoft.Exchange.RequestServerVersion.Exchange2007SP1 || requestServerVersion == Independentsoft.Exchange.RequestServerVersion.Exchange2010 || requestServerVersion == Independentsoft.Exchange.RequestServerVersion.Exchange2010SP1 || requestServerVersion == Independentsoft.Exchange.RequestServerVersion.Exchange2010SP2)
			{
				itemShape.PropertyPaths.Remove(ItemPropertyPath.StoreEntryId);
				itemShape.PropertyPaths.Remove(ContactPropertyPath.Alias);
				itemShape.PropertyPaths.Remove(ContactPropertyPath.DirectoryId);
				itemShape.PropertyPaths.Remove(ContactPropertyPath.DirectReports);
				itemShape.PropertyPaths.Remove(ContactPropertyPath.ManagerMailbox);
				itemShape.PropertyPaths.Remove(ContactPropertyPath.MSExchangeCertificate);
				itemShape.PropertyPaths.Remove(ContactPropertyPath.Notes);
				itemShape.PropertyPaths.Remove(ContactPropertyPath.PhoneticFullName);
				itemShape.PropertyPaths.Remove(ContactPropertyPath.PhoneticFirstName);
				itemShape.PropertyPaths.Remove(ContactPropertyPath.PhoneticLastName);
				itemShape.PropertyPaths.Remove(ContactPropertyPath.Photo);
				itemShape.PropertyPaths.Remove(ContactPropertyPath.UserSMIMECertificate);

			}

			// This test names the versions that keep these paths, not the ones that lose them. Any
			// version other than 2013, 2013 SP1 or 2016 drops them, including one added to the
			// enum later.
			if (requestServerVersion != Independentsoft.Exchange.RequestServerVersion.Exchange2013 &&
				requestServerVersion != Independentsoft.Exchange.RequestServerVersion.Exchange2013SP1 &&
				requestServerVersion != Independentsoft.Exchange.RequestServerVersion.Exchange2016)
			{
				itemShape.PropertyPaths.Remove(ItemPropertyPath.Flag);
				itemShape.PropertyPaths.Remove(ItemPropertyPath.InstanceKey);
				itemShape.PropertyPaths.Remove(ItemPropertyPath.RetentionTag);
				itemShape.PropertyPaths.Remove(ItemPropertyPath.ArchiveTag);
				itemShape.PropertyPaths.Remove(ItemPropertyPath.RetentionDate);
				itemShape.PropertyPaths.Remove(ItemPropertyPath.Preview);
				itemShape.PropertyPaths.Remove(ItemPropertyPath.BlockStatus);
				itemShape.PropertyPaths.Remove(ItemPropertyPath.HasBlockedImages);
				itemShape.PropertyPaths.Remove(ItemPropertyPath.TextBody);
				itemShape.PropertyPaths.Remove(ItemPropertyPath.IconIndex);
				itemShape.PropertyPaths.Remove(AppointmentPropertyPath.ReminderNextTime);
				itemShape.PropertyPaths.Remove(AppointmentPropertyPath.StartWallClock);
				itemShape.PropertyPaths.Remove(AppointmentPropertyPath.EndWallClock);
				itemShape.PropertyPaths.Remove(AppointmentPropertyPath.EnhancedLocation);
				itemShape.PropertyPaths.Remove(AppointmentPropertyPath.JoinOnlineMeetingUrl);
				itemShape.PropertyPaths.Remove(AppointmentPropertyPath.OnlineMeetingSettings);
				itemShape.PropertyPaths.Remove(MeetingRequestPropertyPath.ReminderNextTime);
				itemShape.PropertyPaths.Remove(MeetingRequestPropertyPath.StartWallClock);
				itemShape.PropertyPaths.Remove(MeetingRequestPropertyPath.EndWallClock);
				itemShape.PropertyPaths.Remove(MeetingRequestPropertyPath.EnhancedLocation);
				itemShape.PropertyPaths.Remove(MeetingRequestPropertyPath.JoinOnlineMeetingUrl);
				itemShape.PropertyPaths.Remove(MeetingRequestPropertyPath.OnlineMeetingSettings);
				itemShape.PropertyPaths.Remove(MeetingRequestPropertyPath.ChangeHighlights);
			}

			// MeetingTimeZone is kept only for 2007 and 2007 SP1. Every later version drops it in
			// favour of the start and end time zone paths that the blocks above keep there.
			if (requestServerVersion != Independentsoft.Exchange.RequestServerVersion.Exchange2007 && requestServerVersion != Independentsoft.Exchange.RequestServerVersion.Exchange2007SP1)
			{
				itemShape.PropertyPaths.Remove(AppointmentPropertyPath.MeetingTimeZone);
				itemShape.PropertyPaths.Remove(MeetingRequestPropertyPath.MeetingTimeZone);
			}

			// These two paths are dropped for every server version, so they are never sent in a
			// GetItem request.
			itemShape.PropertyPaths.Remove(ItemPropertyPath.NextPredictedAction);
			itemShape.PropertyPaths.Remove(ItemPropertyPath.GroupingAction);

			string requestXml = "<GetItem xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\" xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">";
			// The shape must come before ItemIds in the request body. Appending the ids first
			// would give a different element order.
			requestXml += itemShape.ToString();
			requestXml += "<ItemIds>";

			for (int i = 0; i < items.Count; i++) 
			{
				// Each ItemId writes its own XML element, so escaping of the id is done by
				// ItemId.ToXml.
				requestXml += items[i].ToXml();
			}

			requestXml += "</ItemIds>";
			requestXml += "</GetItem>";

			System.Collections.Generic.IList<ItemInfoResponse> response;

			try 
			{
				using(Rebex.Net.HttpResponse httpResponse = SendRequest(requestXml))
				{
					using(System.IO.Stream stream = httpResponse.GetResponseStream())
					{
						// The reply is parsed for GetItemResponseMessage elements, one per
						// requested id, in the order the server returns them.
						response = ParseItemInfoResponse(stream, "GetItemResponseMessage");
					}
				}
			} 
			catch (System.Net.WebException e) 
			{
				// A transport-level failure is turned into the library's exception along with the
				// request XML that was sent.
				throw ParseWebException(e, requestXml);
			}
			catch(System.Exception)
			{
				throw;
			}
			
			// Only a reply made of exactly one response that is an error throws. When more than
			// one id is sent, errors stay inside the returned list, and the caller must check each
			// entry's ResponseClass.
			if(response.Count == 1 && response[0].ResponseClass == ResponseClass.Error)
			{
				string responseCode = EnumUtil.ParseResponseCode(response[0].ResponseCode);
				string message = response[0].Message;
				string xmlMessage = response[0].XmlMessage;
				ServerVersionInfo serverVersionInfo = response[0].ServerVersionInfo;

				throw new ServiceRequestException(responseCode, message, xmlMessage, requestXml, serverVersionInfo);
			}
			else
			{
				// The list is returned as parsed, with successes and per-item errors side by side.
				return response;
			}
		}
		
		/// <summary>
		/// <para>
		/// Gets items in a conversation.
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// <para>
		/// [Supported in Exchange 2010 and later versions.]
		/// </para>
		/// </summary>
		/// <param name="conversationRequest">Specifies which items to return from a conversation.</param>
		/// <returns>A response for each conversation requested.</returns>
		public System.Collections.Generic.IList<ConversationItemResponse> GetConversationItems(ConversationRequest conversationRequest)
		{
			// A null shape is passed on, and the shape decision is left to the final overload.
			return GetConversationItems(conversationRequest, null);
		}
		
		/// <summary>
		/// <para>
		/// Gets items in a conversation.
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// <para>
		/// [Supported in Exchange 2010 and later versions.]
		/// </para>
		/// </summary>
		/// <param name="conversationRequest">Specifies which items to return from a conversation.</param>
		/// <param name="itemShape">The containter for the component properties.</param>
		/// <returns>A response for each conversation requested.</returns>
		public System.Collections.Generic.IList<ConversationItemResponse> GetConversationItems(ConversationRequest conversationRequest, ItemShape itemShape)
		{
			// The search location defaults to None.
			return GetConversationItems(conversationRequest, itemShape, MailboxSearchLocation.None);
		}

		/// <summary>
		/// <para>
		/// Gets items in a conversation.
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// <para>
		/// [Supported in Exchange 2010 and later versions.]
		/// </para>
		/// </summary>
		/// <param name="conversationRequest">Specifies which items to return from a conversation.</param>
		/// <param name="itemShape">The containter for the component properties.</param>
		/// <param name="mailboxSearchLocation">The location of the mailbox where the search is performed.</param>
		/// <returns>A response for each conversation requested.</returns>
		public System.Collections.Generic.IList<ConversationItemResponse> GetConversationItems(ConversationRequest conversationRequest, ItemShape itemShape, MailboxSearchLocation mailboxSearchLocation)
		{
			// A null foldersToIgnore list is passed on, meaning no folders are named to skip.
			return GetConversationItems(conversationRequest, itemShape, mailboxSearchLocation, null);
		}
		
		/// <summary>
		/// <para>
		/// Gets items in a conversation.
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// <para>
		/// [Supported in Exchange 2010 and later versions.]
		/// </para>
		/// </summary>
		/// <param name="conversationRequest">Specifies which items to return from a conversation.</param>
		/// <param name="itemShape">The containter for the component properties.</param>
		/// <param name="mailboxSearchLocation">The location of the mailbox where the search is performed.</param>
		/// <param name="foldersToIgnore">A collection of folder Ids that specify the folders to ignore when performing the search.</param>
		/// <returns>A response for each conversation requested.</returns>
		public System.Collections.Generic.IList<ConversationItemResponse> GetConversationItems(ConversationRequest conversationRequest, ItemShape itemShape, MailboxSearchLocation mailboxSearchLocation, System.Collections.Generic.IList<FolderId> foldersToIgnore)
		{
			// The sort order defaults to None.
			return GetConversationItems(conversationRequest, itemShape, mailboxSearchLocation, foldersToIgnore, ConversationNodeSortOrder.None);
		}

		/// <summary>
		/// <para>
		/// Gets items in a conversation.
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// <para>
		/// [Supported in Exchange 2010 and later versions.]
		/// </para>
		/// </summary>
		/// <param name="conversationRequest">Specifies which items to return from a conversation.</param>
		/// <param name="itemShape">The containter for the component properties.</param>
		/// <param name="mailboxSearchLocation">The location of the mailbox where the search is performed.</param>
		/// <param name="foldersToIgnore">A collection of folder Ids that specify the folders to ignore when performing the search.</param>
		/// <param name="sortOrder">The sort order of items in a conversation.</param>
		/// <returns>A response for each conversation requested.</returns>
		public System.Collections.Generic.IList<ConversationItemResponse> GetConversationItems(ConversationRequest conversationRequest, ItemShape itemShape, MailboxSearchLocation mailboxSearchLocation, System.Collections.Generic.IList<FolderId> foldersToIgnore, ConversationNodeSortOrder sortOrder)
		{
			// A maxItemsToReturn of -1 stands for no limit given. The final overload receives it
			// in that form.
			return GetConversationItems(conversationRequest, itemShape, mailboxSearchLocation, foldersToIgnore, sortOrder, -1);	
		}

		/// <summary>
		/// <para>
		/// Gets items in a conversation.
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// <para>
		/// [Supported in Exchange 2010 and later versions.]
		/// </para>
		/// </summary>
		/// <param name="conversationRequest">Specifies which items to return from a conversation.</param>
		/// <param name="itemShape">The containter for the component properties.</param>
		/// <param name="mailboxSearchLocation">The location of the mailbox where the search is performed.</param>
		/// <param name="foldersToIgnore">A collection of folder Ids that specify the folders to ignore when performing the search.</param>
		/// <param name="sortOrder">The sort order of items in a conversation.</param>
		/// <param name="maxItemsToReturn">The maximum number of items to return.</param>
		/// <returns>A response for each conversation requested.</returns>
		public System.Collections.Generic.IList<ConversationItemResponse> GetConversationItems(ConversationRequest conversationRequest, ItemShape itemShape, MailboxSearchLocation mailboxSearchLocation, System.Collections.Generic.IList<FolderId> foldersToIgnore, ConversationNodeSortOrder sortOrder, int maxItemsToReturn)
		{
			// A single conversation request is wrapped in a one-element list, so the batch
			// overload handles both forms.
			System.Collections.Generic.IList<ConversationRequest> conversationRequests = new System.Collections.Generic.List<ConversationRequest>();
			conversationRequests.Add(conversationRequest);
			
			return GetConversationItems(conversationRequests, itemShape, mailboxSearchLocation, foldersToIgnore, sortOrder, maxItemsToReturn);
		}
		
		/// <summary>
		/// <para>
		/// Gets items in a conversation.
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// <para>
		/// [Supported in Exchange 2010 and later versions.]
		/// </para>
		/// </summary>
		/// <param name="conversationRequests">Specifies a collection of conversationRequest. Each conversationRequest specifies which items to return from a conversation.</param>
		/// <returns>A response for each conversation requested.</returns>
		public System.Collections.Generic.IList<ConversationItemResponse> GetConversationItems(System.Collections.Generic.IList<ConversationRequest> conversationRequests)
		{
			// A null shape is passed on, and the shape decision is left to the final overload.
			return GetConversationItems(conversationRequests, null);
		}
		
		/// <summary>
		/// <para>
		/// Gets items in a conversation.
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// <para>
		/// [Supported in Exchange 2010 and later versions.]
		/// </para>
		/// </summary>
		/// <param name="conversationRequests">Specifies a collection of conversationRequest. Each conversationRequest specifies which items to return from a conversation.</param>
		/// <param name="itemShape">The containter for the component properties.</param>
		/// <returns>A response for each conversation requested.</returns>
		public System.Collections.Generic.IList<ConversationItemResponse> GetConversationItems(System.Collections.Generic.IList<ConversationRequest> conversationRequests, ItemShape itemShape)
		{
			// The search location defaults to None.
			return GetConversationItems(conversationRequests, itemShape, MailboxSearchLocation.None);
		}

		/// <summary>
		/// <para>
		/// Gets items in a conversation.
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// <para>
		/// [Supported in Exchange 2010 and later versions.]
		/// </para>
		/// </summary>
		/// <param name="conversationRequests">Specifies a collection of conversationRequest. Each conversationRequest specifies which items to return from a conversation.</param>
		/// <param name="itemShape">The containter for the component properties.</param>
		/// <param name="mailboxSearchLocation">The location of the mailbox where the search is performed.</param>
		/// <returns>A response for each conversation requested.</returns>
		public System.Collections.Generic.IList<ConversationItemResponse> GetConversationItems(System.Collections.Generic.IList<ConversationRequest> conversationRequests, ItemShape itemShape, MailboxSearchLocation mailboxSearchLocation)
		{
			// A null foldersToIgnore list is passed on, meaning no folders are named to skip.
			return GetConversationItems(conversationRequests, itemShape, mailboxSearchLocation, null);
		}

		/// <summary>
		/// <para>
		/// Gets items in a conversation.
		/// </para>
		/// <para>
		/// [EWS only]
		/// </para>
		/// <para>
		/// [Supported in Exchange 2010 and later versions.]
		/// </para>
		/// </summary>
		/// <param name="conversationRequests">Specifies a collection of conversationRequest. Each conversationRequest specifies which items to return from a conversation.</param>
		/// <param name="itemShape">The containter for the component properties.</param>
		/// <param name="mailboxSearchLocation">The location of the mailbox where the search is performed.</param>
		/// <param name="foldersToIgnore">A collection of folder Ids that specify the folders to ignore when performing the search.</param>
		/// <returns>A response for each conversation requested.</returns>
		public System.Collections.Generic.IList<ConversationItemResponse> GetConversationItems(System.Collections.Generic.IList<ConversationRequest> conversationRequests, ItemShape itemShape, MailboxSearchLocation mailboxSearchLocation, System.Collections.Generic.IList<FolderId> foldersToIgnore)
		{
			// The sort order defaults to None. The next overload supplies the remaining default
			// for the item limit.
			return GetConversationItems(conversationRequests, itemShape, mailboxSearchLocation, foldersToIgnore, ConversationNodeSortOrder.None);
		}
	}
}
