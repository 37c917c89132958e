using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Net;
using System.IO;
using Rebex.Net;
using System.Globalization;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// Use the Service class to communicate with an Exchange Web Service.
    /// </summary>
	public partial class Service
	{
        private SyncItemsResponse SyncItemsImplementation(FolderId folderId, ItemShape itemShape, string state, IList<ItemId> ignoreItems, int maxChangesReturned, SyncItemsScope scope)
		{
            // Item sync needs a folder, so a null id is rejected before any request is built.
            // Folder hierarchy sync, by contrast, accepts a null folder.
            if (folderId == null)
            {
                throw new ArgumentNullException("folderId");
            }

            if (itemShape == null)
            {
                // A missing shape defaults to all properties, so the request always carries a
                // shape element.
                itemShape =  new ItemShape(ShapeType.AllProperties);
            }

            string requestString = "<SyncFolderItems xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\"" + " xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">";

            if (itemShape != null)
            {
                // Filtering must run before ToString, so that the serialized shape reflects the
                // filtered property paths.
                FilterItemPropertyPaths(itemShape.PropertyPaths);
                requestString = requestString + itemShape.ToString();
            }

            if (folderId != null)
            {
                requestString = requestString + "<SyncFolderId>" + folderId.ToXml() + "</SyncFolderId>";
            }            

            if (state != null)
            {
                // The sync state is a value returned by an earlier sync response and passed back
                // unchanged. It is escaped because it goes into XML element text. A null state
                // omits the element, which starts a synchronization from the beginning.
                requestString = requestString + "<SyncState>" + Util.EncodeEscapeCharacters(state) + "</SyncState>";
            }

            // Ignore is written only when there is at least one id. An empty or null list sends no
            // Ignore element at all.
            if (ignoreItems != null && ignoreItems.Count > 0)
            {
                requestString = requestString + "<Ignore>";

                for (int i = 0; i < ignoreItems.Count; i++)
                {
                    requestString = requestString + ignoreItems[i].ToXml();
                }

                requestString = requestString + "</Ignore>";
            }

            // MaxChangesReturned is kept within 1 to 512. Any value outside that range becomes the
            // upper bound rather than an error. For example, 0, -5 and 1000 all send 512, while
            // 100 is sent as 100.
            if (maxChangesReturned < 1 || maxChangesReturned > 512)
            {
                maxChangesReturned = 512;
            }

            // This element is always written, because the clamp above guarantees it has a value in
            // range.
            requestString = requestString + "<MaxChangesReturned>" + maxChangesReturned.ToString() + "</MaxChangesReturned>";

            // None is the marker for "not set", so the SyncScope element is left out and the
            // server default applies.
            if (scope != SyncItemsScope.None)
            {
                requestString = requestString + "<SyncScope>" + EnumUtil.ParseSyncItemsScope(scope) + "</SyncScope>";
            }

            requestString = requestString + "</SyncFolderItems>";

            SyncItemsResponse response = null;
        
            try
            {
                using (HttpResponse httpResponse = SendRequest(requestString))
                {
                    using (Stream stream = httpResponse.GetResponseStream())
                    {
                        response = new SyncItemsResponse(stream);
                    }
                }
            }
            catch (WebException exception)
            {
                // The request string is handed over so that the translated exception can include
                // the XML that caused the transport failure.
                throw ParseWebException(exception, requestString);
            }
            catch (System.Exception)
            {
                throw;
            }

            // A response-level error becomes a ServiceRequestException. The exception carries the
            // sent request XML and the server version so the caller can see what was sent.
            if (response.ResponseClass == ResponseClass.Error)
            {
                string responseCode = EnumUtil.ParseResponseCode(response.ResponseCode);
                string messageText = response.Message;
                string messageXml = response.XmlMessage;
                ServerVersionInfo serverVersion = response.ServerVersionInfo;
                throw new ServiceRequestException(responseCode, messageText, messageXml, requestString, serverVersion);
            }

            return response;
		}

        /// <summary>
        /// Synchronizes folders from the Exchange store.
        /// </summary>
        /// <param name="standardFolder">Specifies the Exchange standard folder.</param>
        /// <param name="propertyPaths">Specifies what kind of folder properties are synchronized when this method is called.</param>
        /// <returns>A SyncFoldersResponse object that contains synchronized collection of folders.</returns>
        public SyncFoldersResponse SyncFolders(StandardFolder standardFolder, IList<PropertyPath> propertyPaths)
        {
            return this.SyncFolders(standardFolder, propertyPaths, null);
        }

        /// <summary>
        /// Synchronizes folders from the Exchange store.
        /// </summary>
        /// <param name="standardFolder">Specifies the Exchange standard folder.</param>
        /// <param name="propertyPaths">Specifies what kind of folder properties are synchronized when this method is called.</param>
        /// <param name="state">The state parameter specifies the complete set of folders that are synchronized. This parameter is optional.</param>
        /// <returns>A SyncFoldersResponse object that contains synchronized collection of folders.</returns>
        public SyncFoldersResponse SyncFolders(StandardFolder standardFolder, IList<PropertyPath> propertyPaths, string state)
        {
            return this.SyncFolders(new StandardFolderId(standardFolder), propertyPaths, state);
        }

        /// <summary>
        /// Synchronizes folders from the specified folder of the mailbox. The specified folder is the Root folder of Public Folders.
        /// </summary>
        /// <param name="propertyPaths">Specifies what kind of folder properties are synchronized when this method is called.</param>
        /// <returns>A SyncFoldersResponse object that contains synchronized collection of folders.</returns>
        public SyncFoldersResponse SyncFolders(IList<PropertyPath> propertyPaths)
        {
            return this.SyncFolders(propertyPaths, null);
        }

        /// <summary>
        /// Synchronizes folders from the specified folder of the mailbox. The specified folder is the Root folder of Public Folders.
        /// </summary>
        /// <param name="propertyPaths">Specifies what kind of folder properties are synchronized when this method is called.</param>
        /// <param name="state">The state parameter specifies the complete set of folders that are synchronized. This parameter is optional.</param>
        /// <returns>A SyncFoldersResponse object that contains synchronized collection of folders.</returns>
        public SyncFoldersResponse SyncFolders(IList<PropertyPath> propertyPaths, string state)
        {            
            // Passing a null folder id makes the implementation omit SyncFolderId. That is how the
            // Public Folders root overloads are expressed.
            return this.SyncFolders(null, propertyPaths, state);
        }

        /// <summary>
        /// Synchronizes folders from the folder specified in the folderId parameter.
        /// </summary>
        /// <param name="folderId">Specifies the unique identifier of the folder to synchronize from.</param>
        /// <param name="propertyPaths">Specifies what kind of folder properties are synchronized when this method is called.</param>
        /// <returns>A SyncFoldersResponse object that contains synchronized collection of folders.</returns>
        public SyncFoldersResponse SyncFolders(FolderId folderId, IList<PropertyPath> propertyPaths)
        {
            return this.SyncFolders(folderId, propertyPaths, null);
        }

        /// <summary>
        /// Synchronizes folders from the folder specified in the folderId parameter.
        /// </summary>
        /// <param name="folderId">Specifies the unique identifier of the folder to synchronize from.</param>
        /// <param name="propertyPaths">Specifies what kind of folder properties are synchronized when this method is called.</param>
        /// <param name="state">The state parameter specifies the complete set of folders that are synchronized. This parameter is optional.</param>
        /// <returns>A SyncFoldersResponse object that contains synchronized collection of folders.</returns>
        public SyncFoldersResponse SyncFolders(FolderId folderId, IList<PropertyPath> propertyPaths, string state)
        {            
            // The property paths are wrapped in a FolderShape, so that all overloads reach one
            // implementation.
            FolderShape folderShape = new FolderShape(propertyPaths);

            return this.SyncFolders(folderId, folderShape, state);
        }

        /// <summary>
        /// Synchronizes folders from the Exchange store.
        /// </summary>
        /// <param name="standardFolder">Specifies the Exchange standard folder.</param>
        /// <returns>A SyncFoldersResponse object that contains synchronized collection of folders.</returns>
        public SyncFoldersResponse SyncFolders(StandardFolder standardFolder)
        {
            // A standard folder with no shape given asks for all properties.
            FolderShape folderShape = new FolderShape(ShapeType.AllProperties);

            return this.SyncFolders(standardFolder, folderShape, null);
        }

        /// <summary>
        /// Synchronizes folders from the Exchange store.
        /// </summary>
        /// <param name="standardFolder">Specifies the Exchange standard folder.</param>
        /// <param name="state">The state parameter specifies the complete set of folders that are synchronized. This parameter is optional.</param>
        /// <returns>A SyncFoldersResponse object that contains synchronized collection of folders.</returns>
        public SyncFoldersResponse SyncFolders(StandardFolder standardFolder, string state)
        {
            FolderShape folderShape = new FolderShape(ShapeType.AllProperties);

            return this.SyncFolders(new StandardFolderId(standardFolder), folderShape, state);
        }

        /// <summary>
        /// Synchronizes folders from the Exchange store.
        /// </summary>
        /// <param name="standardFolder">Specifies the Exchange standard folder.</param>
        /// <param name="folderShape">Specifies what kind of folder properties are synchronized when this method is called.</param>
        /// <returns>A SyncFoldersResponse object that contains synchronized collection of folders.</returns>
        public SyncFoldersResponse SyncFolders(StandardFolder standardFolder, FolderShape folderShape)
        {
            return this.SyncFolders(standardFolder, folderShape, null);
        }

        /// <summary>
        /// Synchronizes folders from the Exchange store.
        /// </summary>
        /// <param name="standardFolder">Specifies the Exchange standard folder.</param>
        /// <param name="folderShape">Specifies what kind of folder properties are synchronized when this method is called.</param>
        /// <param name="state">The state parameter specifies the complete set of folders that are synchronized. This parameter is optional.</param>
        /// <returns>A SyncFoldersResponse object that contains synchronized collection of folders.</returns>
        public SyncFoldersResponse SyncFolders(StandardFolder standardFolder, FolderShape folderShape, string state)
        {            
            return this.SyncFolders(new StandardFolderId(standardFolder), folderShape, state);
        }

        /// <summary>
        /// Synchronizes folders from the Root folder of Public Folders.
        /// </summary>
        /// <returns>A SyncFoldersResponse object that contains synchronized collection of folders.</returns>
        public SyncFoldersResponse SyncFolders()
        {
            // No folder id and all properties are used, which targets the Public Folders root.
            FolderShape folderShape = new FolderShape(ShapeType.AllProperties);

            return this.SyncFolders(null, folderShape);
        }

        /// <summary>
        /// Synchronizes folders from the Root folder of Public Folders.
        /// </summary>
        /// <param name="state">The state parameter specifies the complete set of folders that are synchronized. This parameter is optional.</param>
        /// <returns>A SyncFoldersResponse object that contains synchronized collection of folders.</returns>
        public SyncFoldersResponse SyncFolders(string state)
        {
            FolderShape folderShape = new FolderShape(ShapeType.AllProperties);

            return this.SyncFolders(null, folderShape, state);
        }

        /// <summary>
        /// Synchronizes folders from the folder specified in the folderId parameter.
        /// </summary>
        /// <param name="folderId">Specifies the unique identifier of the folder to synchronize from.</param>
        /// <returns>A SyncFoldersResponse object that contains synchronized collection of folders.</returns>
        public SyncFoldersResponse SyncFolders(FolderId folderId)
        {
            FolderShape folderShape = new FolderShape(ShapeType.AllProperties);

            return this.SyncFolders(folderId, folderShape);
        }

        /// <summary>
        /// Synchronizes folders from the folder specified in the folderId parameter.
        /// </summary>
        /// <param name="folderId">Specifies the unique identifier of the folder to synchronize from.</param> 
        /// <param name="state">The state parameter specifies the complete set of folders that are synchronized. This parameter is optional.</param>
        /// <returns>A SyncFoldersResponse object that contains synchronized collection of folders.</returns>
        public SyncFoldersResponse SyncFolders(FolderId folderId, string state)
        {
            FolderShape folderShape = new FolderShape(ShapeType.AllProperties);

            return this.SyncFolders(folderId, folderShape, state);
        }


        /// <summary>
        /// Synchronizes folders from the Root folder of Public Folders.
        /// </summary>       
        /// <param name="folderShape">Specifies what kind of folder properties are synchronized when this method is called.</param>
        /// <returns>A SyncFoldersResponse object that contains synchronized collection of folders.</returns>
        public SyncFoldersResponse SyncFolders(FolderShape folderShape)
        {
            return this.SyncFolders(null, folderShape);           
        }

        /// <summary>
        /// Synchronizes folders from the Root folder of Public Folders.
        /// </summary>
        /// <param name="folderShape">Specifies what kind of folder properties are synchronized when this method is called.</param>
        /// <param name="state">The state parameter specifies the complete set of folders that are synchronized. This parameter is optional.</param>
        /// <returns>A SyncFoldersResponse object that contains synchronized collection of folders.</returns>
        public SyncFoldersResponse SyncFolders(FolderShape folderShape, string state)
        {   
            return this.SyncFolders(null, folderShape, state);
        }
        
        /// <summary>
        /// Synchronizes folders from the folder specified in the folderId parameter.
        /// </summary>
        /// <param name="folderId">Specifies the unique identifier of the folder to synchronize from.</param>    
        /// <param name="folderShape">Specifies what kind of folder properties are synchronized when this method is called.</param>
        /// <returns>A SyncFoldersResponse object that contains synchronized collection of folders.</returns>
        public SyncFoldersResponse SyncFolders(FolderId folderId, FolderShape folderShape)
        {            
            return this.SyncFolders(folderId, folderShape, null);
        }

        /// <summary>
        /// Synchronizes folders from the folder specified in the folderId parameter.
        /// </summary>
        /// <param name="folderId">Specifies the unique identifier of the folder to synchronize from.</param> 
        /// <param name="folderShape">Specifies what kind of folder properties are synchronized when this method is called.</param>
        /// <param name="state">The state parameter specifies the complete set of folders that are synchronized. This parameter is optional.</param>
        /// <returns>A SyncFoldersResponse object that contains synchronized collection of folders.</returns>
        public SyncFoldersResponse SyncFolders(FolderId folderId, FolderShape folderShape, string state)
        {           
            return this.SyncFoldersImplementation(folderId, folderShape, state);
        }

        private SyncFoldersResponse SyncFoldersImplementation(FolderId folderId, FolderShape folderShape, string state)
        {
            if (folderShape == null)
            {
                // A missing shape defaults to all properties, so the request always carries a
                // shape element.
                folderShape = new FolderShape(ShapeType.AllProperties);
            }

            string requestString = "<SyncFolderHierarchy xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\"" + " xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">";            
            
            if (folderShape != null)
            {
                // Both filters change the shape before it is serialized. Moving either filter
                // after ToString would send the unfiltered shape.
                FilterFolderShape1(folderShape);
                FilterFolderShape2(folderShape);                                
                requestString = requestString + folderShape.ToString();
            }

            // A null folder id leaves out SyncFolderId. The public overloads that take no folder
            // rely on this to target the Root folder of Public Folders.
            if (folderId != null)
            {
                requestString = requestString + "<SyncFolderId>" + folderId.ToXml() + "</SyncFolderId>";
            }

            if (state != null)
            {
                // The state from an earlier hierarchy sync is escaped before it goes into XML
                // text. A null state omits SyncState, so the sync starts over.
                requestString = requestString + "<SyncState>" + Util.EncodeEscapeCharacters(state) + "</SyncState>";
            }

            requestString = requestString + "</SyncFolderHierarchy>";
            
            SyncFoldersResponse response = null;

            try
            {
                using (HttpResponse httpResponse = SendRequest(requestString))
                {
                    using (Stream stream = httpResponse.GetResponseStream())
                    {
                        response = new SyncFoldersResponse(stream);
                    }
                }
            }
            catch (WebException exception)
            {
                throw ParseWebException(exception, requestString);
            }
            catch (System.Exception)
            {
                throw;
            }

            if (response.ResponseClass == ResponseClass.Error)
            {
                string responseCode = EnumUtil.ParseResponseCode(response.ResponseCode);
                string messageText = response.Message;
                string messageXml = response.XmlMessage;
                ServerVersionInfo serverVersion = response.ServerVersionInfo;
                throw new ServiceRequestException(responseCode, messageText, messageXml, requestString, serverVersion);
            }

            return response;
        }

		/// <summary>
		/// Expands distribution group(distribution list).
        /// </summary>
        /// <param name="itemId">Specifies the mailbox to expand.</param>
		/// <returns>An ExpandDistributionListResponse that contains expanded mail group.</returns> 
        public ExpandDistributionListResponse ExpandDistributionList(ItemId itemId)
		{
            // The item id is wrapped in a Mailbox, so all overloads share one request builder.
            Mailbox mailbox = new Mailbox(itemId);

            return this.ExpandDistributionList(mailbox);
		}

		/// <summary>
		/// Expands distribution group(distribution list).
        /// </summary>
        /// <param name="emailAddress">Specifies the email address of mailbox to expand.</param>
		/// <returns>An ExpandDistributionListResponse that contains expanded mail group.</returns>
		public ExpandDistributionListResponse ExpandDistributionList(string emailAddress)
		{
            Mailbox mailbox = new Mailbox(emailAddress);

			return this.ExpandDistributionList(mailbox);
		}

		/// <summary>
		/// Expands distribution group(distribution list).
		/// </summary>
		/// <param name="mailbox">Specifies the mailbox to expand.</param>
        /// <returns>An ExpandDistributionListResponse that contains expanded mail group.</returns>
        public ExpandDistributionListResponse ExpandDistributionList(Mailbox mailbox)
        {
            return this.ExpandDistributionListImplementation(mailbox);
        }

        private ExpandDistributionListResponse ExpandDistributionListImplementation(Mailbox mailbox)
        {
            string requestString = "<ExpandDL xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\"" + " xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">";
            
            if (mailbox != null)
            {
                // A null mailbox sends ExpandDL with no Mailbox element.
                requestString = requestString + mailbox.ToXml("Mailbox");
            }

            requestString = requestString + "</ExpandDL>";

            ExpandDistributionListResponse response = null;
        
            try
            {
                using (HttpResponse httpResponse = SendRequest(requestString))
                {
                    using (Stream stream = httpResponse.GetResponseStream())
                    {
                        response = new ExpandDistributionListResponse(stream);
                    }
                }
            }
            catch (WebException exception)
            {
                throw ParseWebException(exception, requestString);
            }
            catch (System.Exception)
            {
                throw;
            }

            if (response.ResponseClass == ResponseClass.Error)
            {
                string responseCode = EnumUtil.ParseResponseCode(response.ResponseCode);
                string messageText = response.Message;
                string messageXml = response.XmlMessage;
                ServerVersionInfo serverVersion = response.ServerVersionInfo;
                throw new ServiceRequestException(responseCode, messageText, messageXml, requestString, serverVersion);
            }

            return response;
        }

        /// <summary>
        /// Adds a delegate user to a mailbox folder.
        /// </summary>
        /// <param name="mailbox">The mailbox of the user to whom you want to assign delegate access.</param>
        /// <param name="delegateUser">The user that you want to add as a delegate.</param>
        /// <returns>A delegate result.</returns>
        public DelegateUserResponse AddDelegate(Mailbox mailbox, DelegateUser delegateUser)
        {
            return this.AddDelegate(mailbox, delegateUser, DeliverMeetingRequests.None);
        }

        /// <summary>
        /// Adds a delegate user to a mailbox folder.
        /// </summary>
        /// <param name="mailbox">The mailbox of the user to whom you want to assign delegate access.</param>
        /// <param name="delegateUser">The user that you want to add as a delegate.</param>
        /// <param name="deliverMeetingRequests">New meeting requests to this mailbox will be sent only to the specified delegate, or to the specified delegate and the meeting owner. Calendar items are placed in the delegates' calendar folders.</param>
        /// <returns>A delegate result.</returns>
        public DelegateUserResponse AddDelegate(Mailbox mailbox, DelegateUser delegateUser, DeliverMeetingRequests deliverMeetingRequests)
        {
            // A single delegate is wrapped in a list, so the bulk path and its error handling are
            // reused.
            IList<DelegateUser> users = new List<DelegateUser>();
            users.Add(delegateUser);

            // The list holds one user, so the response is expected to hold one entry. If that
            // entry was an error, AddDelegateImplementation has already thrown, so index 0 is a
            // success entry whenever this line returns.
            return this.AddDelegate(mailbox, users, deliverMeetingRequests).DelegateUserResponses[0];
        }

        /// <summary>
        /// Adds more than one delegate users to a mailbox.
        /// </summary>
        /// <param name="mailbox">The mailbox of the user to whom you want to assign delegate access.</param>
        /// <param name="delegateUsers">The collection of users you want to add as a delegate.</param>
        /// <returns>A delegate result.</returns>
        public DelegateResponse AddDelegate(Mailbox mailbox, IList<DelegateUser> delegateUsers)
        {
            return this.AddDelegate(mailbox, delegateUsers, DeliverMeetingRequests.None);
        }

        /// <summary>
        /// Adds more than one delegate users to a mailbox.
        /// </summary>
        /// <param name="mailbox">The mailbox of the user to whom you want to assign delegate access.</param>
        /// <param name="delegateUsers">The collection of users you want to add as a delegate.</param>
        /// <param name="deliverMeetingRequests">New meeting requests to this mailbox will be sent only to the specified delegate, or to the specified delegate and the meeting owner. Calendar items are placed in the delegates' calendar folders.</param>
        /// <returns>A delegate result.</returns>
        public DelegateResponse AddDelegate(Mailbox mailbox, IList<DelegateUser> delegateUsers, DeliverMeetingRequests deliverMeetingRequests)
        {
            return this.AddDelegateImplementation(mailbox, delegateUsers, deliverMeetingRequests);
        }

        private DelegateResponse AddDelegateImplementation(Mailbox mailbox, IList<DelegateUser> delegateUsers, DeliverMeetingRequests deliverMeetingRequests)
        {
            // The mailbox is required for delegate operations, so the request is never built
            // without one.
            if (mailbox == null)
            {
                throw new ArgumentNullException("mailbox");
            }

            // Null is rejected, but an empty list passes this check.
            if (delegateUsers == null)
            {
                throw new ArgumentNullException("delegateUsers");
            }

            string requestString = "<AddDelegate xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\"" + " xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">";

            if (mailbox != null)
            {
                requestString = requestString + mailbox.ToXml("Mailbox");
            }

            // DelegateUsers is always written, even for an empty list. An empty list therefore
            // yields an empty element, not a missing one.
            requestString = requestString + "<DelegateUsers>";

            for (int i = 0; i < delegateUsers.Count; i++)
			{
                requestString = requestString + delegateUsers[i].ToXml();	
			}
        
            requestString = requestString + "</DelegateUsers>";

            // None is the marker for "not set", so DeliverMeetingRequests is omitted and the
            // existing setting is not sent.
            if (deliverMeetingRequests != DeliverMeetingRequests.None)
            {
                requestString = requestString + "<DeliverMeetingRequests>" + EnumUtil.ParseDeliverMeetingRequests(deliverMeetingRequests) + "</DeliverMeetingRequests>";
            }

            requestString = requestString + "</AddDelegate>";

            DelegateResponse response = null;

            try
            {
                using (HttpResponse httpResponse = SendRequest(requestString))
                {
                    using (Stream stream = httpResponse.GetResponseStream())
                    {
                        // The element name tells the shared DelegateResponse parser which response
                        // wrapper to read. Each delegate operation passes its own name.
                        response = new DelegateResponse(stream, "AddDelegateResponse");
                    }
                }
            }
            catch (WebException exception)
            {
                throw ParseWebException(exception, requestString);
            }
            catch (System.Exception)
            {
                throw;
            }

            if (response.ResponseClass == ResponseClass.Error)
            {
                string responseCode = EnumUtil.ParseResponseCode(response.ResponseCode);
                string messageText = response.Message;
                string messageXml = response.XmlMessage;
                ServerVersionInfo serverVersion = response.ServerVersionInfo;
                throw new ServiceRequestException(responseCode, messageText, messageXml, requestString, serverVersion);
            }
            else if (response.DelegateUserResponses.Count == 1 && response.DelegateUserResponses[0].ResponseClass == ResponseClass.Error)
            {
                string responseCode = EnumUtil.ParseResponseCode(response.DelegateUserResponses[0].ResponseCode);
                string messageText = response.DelegateUserResponses[0].Message;
                string messageXml = response.DelegateUserResponses[0].XmlMessage;
                ServerVersionInfo serverVersion = response.ServerVersionInfo;
                throw new ServiceRequestException(responseCode, messageText, messageXml, requestString, serverVersion);
            }

            return response;
        }

        /// <summary>
        /// Updates a delegate's permission level, or modifies whether delegates receive copies of meeting-related messages that are sent to the delegator.
        /// </summary>
        /// <param name="mailbox">The mailbox of the user to whom you have assigned delegate access.</param>
        /// <param name="delegateUser">The delegate that you want to update.</param>
        /// <returns>A delegate result.</returns>
        public DelegateUserResponse UpdateDelegate(Mailbox mailbox, DelegateUser delegateUser)
        {
            return this.UpdateDelegate(mailbox, delegateUser, DeliverMeetingRequests.None);
        }

        /// <summary>
        /// Updates a delegate's permission level, or modifies whether delegates receive copies of meeting-related messages that are sent to the delegator.
        /// </summary>
        /// <param name="mailbox">The mailbox of the user to whom you have assigned delegate access.</param>
        /// <param name="delegateUser">The delegate that you want to update.</param>
        /// <param name="deliverMeetingRequests">New meeting requests to this mailbox will be sent only to the specified delegate, or to the specified delegate and the meeting owner. Calendar items are placed in the delegates' calendar folders.</param>
        /// <returns>A delegate result.</returns>
        public DelegateUserResponse UpdateDelegate(Mailbox mailbox, DelegateUser delegateUser, DeliverMeetingRequests deliverMeetingRequests)
        {
            // A single delegate is wrapped in a list, so the bulk path and its error handling are
            // reused.
            IList<DelegateUser> users = new List<DelegateUser>();
            users.Add(delegateUser);

            // One user goes in, so one entry is expected back. An error entry would already have
            // thrown in UpdateDelegateImplementation before this indexing.
            return this.UpdateDelegate(mailbox, users, deliverMeetingRequests).DelegateUserResponses[0];
        }

        /// <summary>
        /// Updates more than one delegate's permission level, or modifies whether delegates receive copies of meeting-related messages that are sent to the delegator.
        /// </summary>
        /// <param name="mailbox">The mailbox of the user to whom you have assigned delegate access.</param>
        /// <param name="delegateUsers">The collection of users to be updated.</param>
        /// <returns>A delegate result.</returns>
        public DelegateResponse UpdateDelegate(Mailbox mailbox, IList<DelegateUser> delegateUsers)
        {
            return this.UpdateDelegate(mailbox, delegateUsers, DeliverMeetingRequests.None);
        }

        /// <summary>
        /// Updates more than one delegate's permission level, or modifies whether delegates receive copies of meeting-related messages that are sent to the delegator.
        /// </summary>
        /// <param name="mailbox">The mailbox of the user to whom you have assigned delegate access.</param>
        /// <param name="delegateUsers">The collection of users to be updated.</param>
        /// <param name="deliverMeetingRequests">New meeting requests to this mailbox will be sent only to the specified delegate, or to the specified delegate and the meeting owner. Calendar items are placed in the delegates' calendar folders.</param>
        /// <returns>A delegate result.</returns>
        public DelegateResponse UpdateDelegate(Mailbox mailbox, IList<DelegateUser> delegateUsers, DeliverMeetingRequests deliverMeetingRequests)
        {
            return this.UpdateDelegateImplementation(mailbox, delegateUsers, deliverMeetingRequests);
        }

        private DelegateResponse UpdateDelegateImplementation(Mailbox mailbox, IList<DelegateUser> delegateUsers, DeliverMeetingRequests deliverMeetingRequests)
        {
            if (mailbox == null)
            {
                throw new ArgumentNullException("mailbox");
            }

            if (delegateUsers == null)
            {
                throw new ArgumentNullException("delegateUsers");
            }

            string requestString = "<UpdateDelegate xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\"" + " xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">";

            if (mailbox != null)
            {
                requestString = requestString + mailbox.ToXml("Mailbox");
            }

            // DelegateUsers is always written. An empty list produces an empty element.
            requestString = requestString + "<DelegateUsers>";

            for (int i = 0; i < delegateUsers.Count; i++)
            {
                requestString = requestString + delegateUsers[i].ToXml();
            }

            requestString = requestString + "</DelegateUsers>";

            // None omits DeliverMeetingRequests from the update, so only the delegate users are
            // sent.
            if (deliverMeetingRequests != DeliverMeetingRequests.None)
            {
                requestString = requestString + "<DeliverMeetingRequests>" + EnumUtil.ParseDeliverMeetingRequests(deliverMeetingRequests) + "</DeliverMeetingRequests>";
            }

            requestString = requestString + "</UpdateDelegate>";

            DelegateResponse response = null;

            try
            {
                using (HttpResponse httpResponse = SendRequest(requestString))
                {
                    using (Stream stream = httpResponse.GetResponseStream())
                    {
                        // The parser needs the UpdateDelegate response wrapper name, because
                        // DelegateResponse is shared by all delegate calls.
                        response = new DelegateResponse(stream, "UpdateDelegateResponse");
                    }
                }
            }
            catch (WebException exception)
            {
                throw ParseWebException(exception, requestString);
            }
            catch (System.Exception)
            {
                throw;
            }

            if (response.ResponseClass == ResponseClass.Error)
            {
                string responseCode = EnumUtil.ParseResponseCode(response.ResponseCode);
                string messageText = response.Message;
                string messageXml = response.XmlMessage;
                ServerVersionInfo serverVersion = response.ServerVersionInfo;
                throw new ServiceRequestException(responseCode, messageText, messageXml, requestString, serverVersion);
            }
            else if (response.DelegateUserResponses.Count == 1 && response.DelegateUserResponses[0].ResponseClass == ResponseClass.Error)
            {
                string responseCode = EnumUtil.ParseResponseCode(response.DelegateUserResponses[0].ResponseCode);
                string messageText = response.DelegateUserResponses[0].Message;
                string messageXml = response.DelegateUserResponses[0].XmlMessage;
                ServerVersionInfo serverVersion = response.ServerVersionInfo;
                throw new ServiceRequestException(responseCode, messageText, messageXml, requestString, serverVersion);
            }

            return response;
          
        }

        /// <summary>
        /// Removes a delegate user from the permission list of a delegated mailbox.
        /// </summary>
        /// <param name="mailbox">The mailbox of the user you have assigned delegate access.</param>
        /// <param name="userId">The delegate user to be removed.</param>
        /// <returns>A result of remove.</returns>
        public DelegateUserResponse RemoveDelegate(Mailbox mailbox, UserId userId)
        {            
            // A single id is wrapped in a list, so the bulk path and its error handling are
            // reused.
            IList<UserId> userIds = new List<UserId>();
            userIds.Add(userId);

            // One id goes in, so one entry is expected back. An error entry would already have
            // thrown in RemoveDelegateImplementation before this indexing.
            return this.RemoveDelegate(mailbox, userIds).DelegateUserResponses[0];
        }

        /// <summary>
        /// Removes delegate users from the permission list of a delegated mailbox.
        /// </summary>
        /// <param name="mailbox">The mailbox of the user you have assigned delegate access.</param>
        /// <param name="users">The collection of delegates to be removed.</param>
        /// <returns>A result of remove.</returns>
        public DelegateResponse RemoveDelegate(Mailbox mailbox, IList<UserId> users)
        {
            return this.RemoveDelegateImplementation(mailbox, users);
        }

        private DelegateResponse RemoveDelegateImplementation(Mailbox mailbox, IList<UserId> users)
        {
            if (mailbox == null)
            {
                throw new ArgumentNullException("mailbox");
            }

            // Null is rejected, but an empty list passes this check and sends an empty UserIds
            // element.
            if (users == null)
            {
                throw new ArgumentNullException("users");
            }

            string requestString = "<RemoveDelegate xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\"" + " xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">";

            if (mailbox != null)
            {
                requestString = requestString + mailbox.ToXml("Mailbox");
            }

            // UserIds is always written. An empty list produces an empty element.
            requestString = requestString + "<UserIds>";

            for (int i = 0; i < users.Count; i++)
            {
                requestString = requestString + users[i].ToXml();
            }

            requestString = requestString + "</UserIds>";

            requestString = requestString + "</RemoveDelegate>";

            DelegateResponse response = null;

            try
            {
                using (HttpResponse httpResponse = SendRequest(requestString))
                {
                    using (Stream stream = httpResponse.GetResponseStream())
                    {
                        // The parser needs the RemoveDelegate response wrapper name, because
                        // DelegateResponse is shared by all delegate calls.
                        response = new DelegateResponse(stream, "RemoveDelegateResponse");
                    }
                }
            }
            catch (WebException exception)
            {
                throw ParseWebException(exception, requestString);
            }
            catch (System.Exception)
            {
                throw;
            }

            if (response.ResponseClass == ResponseClass.Error)
            {
                string responseCode = EnumUtil.ParseResponseCode(response.ResponseCode);
                string messageText = response.Message;
                string messageXml = response.XmlMessage;
                ServerVersionInfo serverVersion = response.ServerVersionInfo;
                throw new ServiceRequestException(responseCode, messageText, messageXml, requestString, serverVersion);
            }
            else if (response.DelegateUserResponses.Count == 1 && response.DelegateUserResponses[0].ResponseClass == ResponseClass.Error)
            {
                string responseCode = EnumUtil.ParseResponseCode(response.DelegateUserResponses[0].ResponseCode);
                string messageText = response.DelegateUserResponses[0].Message;
                string messageXml = response.DelegateUserResponses[0].XmlMessage;
                ServerVersionInfo serverVersion = response.ServerVersionInfo;
                throw new ServiceRequestException(responseCode, messageText, messageXml, requestString, serverVersion);
            }

            return response;
           
        }

        /// <summary>
        /// Returns a collection of Delegate objects that describes a user's delegates and delegate rights.
        /// </summary>
        /// <param name="mailbox">The mailbox for which you want delegate information.</param>
        /// <param name="userId">The identifier of the user whose information you want to retrieve.</param>
        /// <returns>A collection of Delegate objects that describes a user's delegates and delegate rights.</returns>
        public DelegateUserResponse GetDelegate(Mailbox mailbox, UserId userId)
        {
            return this.GetDelegate(mailbox, false, userId);
        }

        /// <summary>
        /// Returns a collection of Delegate objects that describes a user's delegates and delegate rights.
        /// </summary>
        /// <param name="mailbox">The mailbox for which you want delegate information.</param>
        /// <param name="includePermissions">True if you want to include delegate permissions in the response, otherwise false.</param>
        /// <param name="userId">The identifier of the user whose information you want to retrieve.</param>
        /// <returns>A collection of Delegate objects that describes a user's delegates and delegate rights.</returns>
        public DelegateUserResponse GetDelegate(Mailbox mailbox, bool includePermissions, UserId userId)
        {
            // A single id is wrapped in a list. Because it has one entry, an error for that user
            // throws instead of being returned.
            IList<UserId> users = new List<UserId>();
            users.Add(userId);           

            // One id goes in, so index 0 is the entry for that user. An error entry throws in
            // GetDelegateImplementation before this line is reached.
            return this.GetDelegate(mailbox, includePermissions, users).DelegateUserResponses[0];
        }

        /// <summary>
        /// Returns a collection of Delegate objects that describes a user's delegates and delegate rights.
        /// </summary>
        /// <param name="mailbox">The mailbox for which you want delegate information.</param>
        /// <returns>A collection of Delegate objects that describes a user's delegates and delegate rights.</returns>
        public DelegateResponse GetDelegate(Mailbox mailbox)
        {
            return this.GetDelegate(mailbox, false);
        }

        /// <summary>
        /// Returns a collection of Delegate objects that describes a user's delegates and delegate rights.
        /// </summary>
        /// <param name="mailbox">The mailbox for which you want delegate information.</param>
        /// <param name="includePermissions">True if you want to include delegate permissions in the response, otherwise false.</param>
        /// <returns>A collection of Delegate objects that describes a user's delegates and delegate rights.</returns>
        public DelegateResponse GetDelegate(Mailbox mailbox, bool includePermissions)
        {
            // An empty list, not null, goes to the implementation. Either way UserIds is omitted
            // and all delegates are requested.
            return this.GetDelegate(mailbox, includePermissions, new List<UserId>());
        }

        /// <summary>
        /// Returns a collection of Delegate objects that describes a user's delegates and delegate rights.
        /// </summary>
        /// <param name="mailbox">The mailbox for which you want delegate information.</param>
        /// <param name="users">The identifiers of the users whose information you want to retrieve.</param>
        /// <returns>A collection of Delegate objects that describes a user's delegates and delegate rights.</returns>
        public DelegateResponse GetDelegate(Mailbox mailbox, IList<UserId> users)
        {
            return this.GetDelegate(mailbox, false, users);
        }

        /// <summary>
        /// Returns a collection of Delegate objects that describes a user's delegates and delegate rights.
        /// </summary>
        /// <param name="mailbox">The mailbox for which you want delegate information.</param>
        /// <param name="includePermissions">True if you want to include delegate permissions in the response, otherwise false.</param>
        /// <param name="users">The identifiers of the users whose information you want to retrieve.</param>
        /// <returns>A collection of Delegate objects that describes a user's delegates and delegate rights.</returns>
        public DelegateResponse GetDelegate(Mailbox mailbox, bool includePermissions, IList<UserId> users)
        {
            return this.GetDelegateImplementation(mailbox, includePermissions, users);
        }

        private DelegateResponse GetDelegateImplementation(Mailbox mailbox, bool includePermissions, IList<UserId> users)
        {
            // The mailbox is required, but users may be null, which means all delegates.
            if (mailbox == null)
            {
                throw new ArgumentNullException("mailbox");
            }     
       
            // The attribute is always sent explicitly, whether it is true or false.
            string includePermissionsString = "IncludePermissions=\"true\"";

            if (includePermissions == false)
            {
                includePermissionsString = "IncludePermissions=\"false\"";
            }
                                         
            string requestString = "<GetDelegate " + includePermissionsString + " xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\"" + " xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">";

            if (mailbox != null)
            {
                requestString = requestString + mailbox.ToXml("Mailbox");
            }

            // A null or empty list leaves out UserIds, which asks for every delegate of the
            // mailbox. GetDelegate(mailbox, includePermissions) passes an empty list for this
            // purpose.
            if (users != null && users.Count > 0)
            {
                requestString = requestString + "<UserIds>";

                for (int i = 0; i < users.Count; i++)
                {
                    requestString = requestString + users[i].ToXml();
                }

                requestString = requestString + "</UserIds>";
            }

            requestString = requestString + "</GetDelegate>";

            DelegateResponse response = null;

            try
            {
                using (HttpResponse httpResponse = SendRequest(requestString))
                {
                    using (Stream stream = httpResponse.GetResponseStream())
                    {
                        // The parser needs the GetDelegate response wrapper name, because
                        // DelegateResponse is shared by all delegate calls.
                        response = new DelegateResponse(stream, "GetDelegateResponse");
                    }
                }
            }
            catch (WebException exception)
            {
                throw ParseWebException(exception, requestString);
            }
            catch (System.Exception)
            {
                throw;
            }

            if (response.ResponseClass == ResponseClass.Error)
            {
                string responseCode = EnumUtil.ParseResponseCode(response.ResponseCode);
                string messageText = response.Message;
                string messageXml = response.XmlMessage;
                ServerVersionInfo serverVersion = response.ServerVersionInfo;
                throw new ServiceRequestException(responseCode, messageText, messageXml, requestString, serverVersion);
            }
            else if (response.DelegateUserResponses.Count == 1 && response.DelegateUserResponses[0].ResponseClass == ResponseClass.Error)
            {
                string responseCode = EnumUtil.ParseResponseCode(response.DelegateUserResponses[0].ResponseCode);
                string messageText = response.DelegateUserResponses[0].Message;
                string messageXml = response.DelegateUserResponses[0].XmlMessage;
                ServerVersionInfo serverVersion = response.ServerVersionInfo;
                throw new ServiceRequestException(responseCode, messageText, messageXml, requestString, serverVersion);
            }

            return response;
        }

        /// <summary>
        /// Returns the client access settings of a user.
        /// </summary>
        /// <param name="serviceConfigurationType">The configuration types to retrieve.</param>
        /// <returns>Configuration of a service.</returns>
        public ServiceConfigurationResponse GetServiceConfiguration(ServiceConfigurationType serviceConfigurationType)
        {
            // The cast gives the null a type, so this call binds to the Mailbox overload. A null
            // mailbox omits ActingAs.
            return this.GetServiceConfiguration((Mailbox)null, serviceConfigurationType);
        }

        /// <summary>
        /// Returns the client access settings of a user.
        /// </summary>
        /// <param name="mailbox">The mailbox for which you want information.</param>
        /// <param name="serviceConfigurationType">The configuration types to retrieve.</param>
        /// <returns>Configuration of a service.</returns>
        public ServiceConfigurationResponse GetServiceConfiguration(Mailbox mailbox, ServiceConfigurationType serviceConfigurationType)
        {
            IList<ServiceConfigurationType> serviceConfigurationTypes = new List<ServiceConfigurationType>();
            serviceConfigurationTypes.Add(serviceConfigurationType);

            return this.GetServiceConfiguration(mailbox, serviceConfigurationTypes);
        }

        /// <summary>
        /// Returns the client access settings of a mailbox.
        /// </summary>
        /// <param name="mailbox">The mailbox for which you want information.</param>
        /// <param name="serviceConfigurationTypes">The configuration types to retrieve.</param>
        /// <returns>Configuration of a service.</returns>
        public ServiceConfigurationResponse GetServiceConfiguration(Mailbox mailbox, IList<ServiceConfigurationType> serviceConfigurationTypes)
        {         
            return this.GetServiceConfigurationImplementation(mailbox, serviceConfigurationTypes);
        }

        private ServiceConfigurationResponse GetServiceConfigurationImplementation(Mailbox mailbox, IList<ServiceConfigurationType> serviceConfigurationTypes)
        {           
            string requestString = "<GetServiceConfiguration xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\"" + " xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">";


            if (mailbox != null)
            {                
                // Here the mailbox is serialized under the element name ActingAs, not Mailbox.
                requestString = requestString + mailbox.ToXml("ActingAs");
            }

            // A null or empty list sends no RequestedConfiguration element.
            if (serviceConfigurationTypes != null && serviceConfigurationTypes.Count > 0)
            {
                requestString = requestString + "<RequestedConfiguration>";
            
                for (int i = 0; i < serviceConfigurationTypes.Count; i++)
                {
                    // Each type becomes its own ConfigurationName element, in list order.
                    requestString = requestString + "<ConfigurationName>" + EnumUtil.ParseServiceConfigurationType(serviceConfigurationTypes[i]) + "</ConfigurationName>";
                }

                requestString = requestString + "</RequestedConfiguration>";
            }

            requestString = requestString + "</GetServiceConfiguration>";

            ServiceConfigurationResponse response = null;
        
            try
            {
                using (HttpResponse httpResponse = SendRequest(requestString))
                {
                    using (Stream stream = httpResponse.GetResponseStream())
                    {
                        response = new ServiceConfigurationResponse(stream);
                    }
                }
            }
            catch (WebException exception)
            {
                throw ParseWebException(exception, requestString);
            }
            catch (System.Exception)
            {
                throw;
            }

            if (response.ResponseClass == ResponseClass.Error)
            {
                string responseCode = EnumUtil.ParseResponseCode(response.ResponseCode);
                string messageText = response.Message;
                string messageXml = response.XmlMessage;
                ServerVersionInfo serverVersion = response.ServerVersionInfo;
                throw new ServiceRequestException(responseCode, messageText, messageXml, requestString, serverVersion);
            }

            return response;
        }

        /// <summary>
        /// Gets a list of room lists from a server.
        /// </summary>
        /// <returns>A list of room lists from a server.</returns>
        public GetRoomListsResponse GetRoomLists()
        {
            return this.GetRoomListsImplementation();
        }

        private GetRoomListsResponse GetRoomListsImplementation()
        {
            string requestString = "<GetRoomLists xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\"" + " xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">";
            
            requestString = requestString + "</GetRoomLists>";

            GetRoomListsResponse response = null;
        
            try
            {
                using (HttpResponse httpResponse = SendRequest(requestString))
                {
                    using (Stream stream = httpResponse.GetResponseStream())
                    {
                        response = new GetRoomListsResponse(stream);
                    }
                }
            }
            catch (WebException exception)
            {
                throw ParseWebException(exception, requestString);
            }
            catch (System.Exception)
            {
                throw;
            }

            if (response.ResponseClass == ResponseClass.Error)
            {
                string responseCode = EnumUtil.ParseResponseCode(response.ResponseCode);
                string messageText = response.Message;
                string messageXml = response.XmlMessage;
                ServerVersionInfo serverVersion = response.ServerVersionInfo;
                throw new ServiceRequestException(responseCode, messageText, messageXml, requestString, serverVersion);
            }

            return response;
        }

        /// <summary>
        /// Gets a list of room mailboxes on the Exchange server.
        /// </summary>
        /// <param name="mailbox">The mailbox for which you want information.</param>
        /// <returns>A list of room lists from a server.</returns>
        public GetRoomsResponse GetRooms(Mailbox mailbox)
        {
            return this.GetRoomsImplementation(mailbox);
        }

        private GetRoomsResponse GetRoomsImplementation(Mailbox mailbox)
        {
            string requestString = "<GetRooms xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\"" + " xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">";

            if (mailbox != null)
            {
                // The mailbox is serialized as the RoomList element, so it should identify a room
                // list. A null mailbox sends an empty GetRooms request.
                requestString = requestString + mailbox.ToXml("RoomList");
            }

            requestString = requestString + "</GetRooms>";

            GetRoomsResponse response = null;
        
            try
            {
                using (HttpResponse httpResponse = SendRequest(requestString))
                {
                    using (Stream stream = httpResponse.GetResponseStream())
                    {
                        response = new GetRoomsResponse(stream);
                    }
                }
            }
            catch (WebException exception)
            {
                throw ParseWebException(exception, requestString);
            }
            catch (System.Exception)
            {
                throw;
            }

            if (response.ResponseClass == ResponseClass.Error)
            {
                string responseCode = EnumUtil.ParseResponseCode(response.ResponseCode);
                string messageText = response.Message;
                string messageXml = response.XmlMessage;
                ServerVersionInfo serverVersion = response.ServerVersionInfo;
                throw new ServiceRequestException(responseCode, messageText, messageXml, requestString, serverVersion);
            }

            return response;
        }

        /// <summary>
        /// Gets the inbox rules of the mailbox.
        /// </summary>
        /// <returns>An inbox rules.</returns>
        public GetRulesResponse GetRules()
        {
            return this.GetRules(null);
        }

        /// <summary>
        /// Gets the inbox rules of the mailbox.
        /// </summary>
        /// <param name="smtpEmailAddress">The email address of the delegated mailbox. Required if the rules are on a delegated mailbox and you're not running this request against a mailbox.</param>
        /// <returns>An inbox rules.</returns>
        public GetRulesResponse GetRules(string smtpEmailAddress)
        {
            return this.GetRulesImplementation(smtpEmailAddress);
        }

        private GetRulesResponse GetRulesImplementation(string smtpEmailAddress)
        {
            string requestString = "<GetInboxRules xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\"" + " xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">";
           
            if (smtpEmailAddress != null)
            {              
                // The address is escaped because it goes into XML text. A null address leaves out
                // MailboxSmtpAddress.
                requestString = requestString + "<MailboxSmtpAddress>" + Util.EncodeEscapeCharacters(smtpEmailAddress) + "</MailboxSmtpAddress>";
            }

            requestString = requestString + "</GetInboxRules>";

            GetRulesResponse response = null;
        
            try
            {
                using (HttpResponse httpResponse = SendRequest(requestString))
                {
                    using (Stream stream = httpResponse.GetResponseStream())
                    {
                        response = new GetRulesResponse(stream);
                    }
                }
            }
            catch (WebException exception)
            {
                throw ParseWebException(exception, requestString);
            }
            catch (System.Exception)
            {
                throw;
            }

            if (response.ResponseClass == ResponseClass.Error)
            {
                string responseCode = EnumUtil.ParseResponseCode(response.ResponseCode);
                string messageText = response.Message;
                string messageXml = response.XmlMessage;
                ServerVersionInfo serverVersion = response.ServerVersionInfo;
                throw new ServiceRequestException(responseCode, messageText, messageXml, requestString, serverVersion);
            }

            return response;
        }

        /// <summary>
        /// Returns the expiration date of a user's password.
        /// </summary>
        /// <param name="smtpEmailAddress">The primary SMTP address of the user whose password expiration date you want to retrieve.</param>
        /// <returns>The expiration of password.</returns>
        public DateTime GetPasswordExpirationDate(string smtpEmailAddress)
        {   
            return this.GetPasswordExpirationDateImplementation(smtpEmailAddress);
        }

        private DateTime GetPasswordExpirationDateImplementation(string smtpEmailAddress)
        {
            string requestString = "<GetPasswordExpirationDate xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\"" + " xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">";
           
            if (smtpEmailAddress != null)
            {              
                // The address is escaped for XML text. A null address omits MailboxSmtpAddress.
                requestString = requestString + "<MailboxSmtpAddress>" + Util.EncodeEscapeCharacters(smtpEmailAddress) + "</MailboxSmtpAddress>";
            }

            requestString = requestString + "</GetPasswordExpirationDate>";

            GetPasswordExpirationDateResponse response = null;
        
            try
            {
                using (HttpResponse httpResponse = SendRequest(requestString))
                {
                    using (Stream stream = httpResponse.GetResponseStream())
                    {
                        response = new GetPasswordExpirationDateResponse(stream);
                    }
                }
            }
            catch (WebException exception)
            {
                throw ParseWebException(exception, requestString);
            }
            catch (System.Exception)
            {
                throw;
            }

            if (response.ResponseClass == ResponseClass.Error)
            {
                string responseCode = EnumUtil.ParseResponseCode(response.ResponseCode);
                string messageText = response.Message;
                string messageXml = response.XmlMessage;
                ServerVersionInfo serverVersion = response.ServerVersionInfo;
                throw new ServiceRequestException(responseCode, messageText, messageXml, requestString, serverVersion);
            }

            // Only the date is returned, so the response object and its server version are not
            // visible to the caller on success.
            return response.PasswordExpirationDate;
        }

        /// <summary>
        /// Gets a list of time zones that the server uses. Timezone definitions outlook compatible, returnFullTimeZoneData set true.
        /// </summary>
        /// <returns>A list of time zones that the server uses.</returns>
        public GetServerTimeZonesResponse GetServerTimeZones()
        {
            // This overload always asks for full time zone data, with no id filter.
            return this.GetServerTimeZones(true);
        }

        /// <summary>
        /// Gets a list of time zones that the server uses.
        /// </summary>
        /// <param name="returnFullTimeZoneData">Specifies whether to return the rules that define the time zone. Specify true for detailed rules in standards-based Schedule Time Zone format. The default value is false. If you define the time zone that you retrieve as ExchangeSchedulingAssistantTimeZone, you don't need the rules.</param>
        /// <returns>A list of time zones that the server uses.</returns>
        public GetServerTimeZonesResponse GetServerTimeZones(bool returnFullTimeZoneData)
        {
            // An empty id array is passed, not null, so that no specific time zone is named.
            return this.GetServerTimeZones(new string[] { }, returnFullTimeZoneData);
        }

        /// <summary>
        /// Gets a list of time zones that the server uses.
        /// </summary>
        /// <param name="timeZoneId">Specifies a time zone to retrieve. The default value is the server's time zone.</param>
        /// <returns>A list of time zones that the server uses.</returns>
        public GetServerTimeZonesResponse GetServerTimeZones(string timeZoneId)
        {
            IList<string> timeZones = new List<string>();
            // The single id is wrapped in a list, and full data is requested.
            timeZones.Add(timeZoneId);

            return this.GetServerTimeZones(timeZones, true);
        }

        /// <summary>
        /// Gets a list of time zones that the server uses.
        /// </summary>
        /// <param name="timeZoneId">Specifies a time zone to retrieve. The default value is the server's time zone.</param>
        /// <param name="returnFullTimeZoneData">Specifies whether to return the rules that define the time zone. Specify true for detailed rules in standards-based Schedule Time Zone format. The default value is false. If you define the time zone that you retrieve as ExchangeSchedulingAssistantTimeZone, you don't need the rules.</param>
        /// <returns>A list of time zones that the server uses.</returns>
        public GetServerTimeZonesResponse GetServerTimeZones(string timeZoneId, bool returnFullTimeZoneData)
        {
            IList<string> timeZones = new List<string>();
            timeZones.Add(timeZoneId);

            return this.GetServerTimeZones(timeZones, returnFullTimeZoneData);
        }

        /// <summary>
        /// Gets a list of time zones that the server uses.
        /// </summary>
        /// <param name="timeZoneId">Specifies a time zone to retrieve. The default value is the server's time zone.</param>
        /// <returns>A list of time zones that the server uses.</returns>
        public GetServerTimeZonesResponse GetServerTimeZones(IList<string> timeZoneId)
        {
            return this.GetServerTimeZones(timeZoneId, true);
        }

        /// <summary>
        /// Gets a list of time zones that the server uses.
        /// </summary>
        /// <param name="timeZoneId">Specifies a time zone to retrieve. The default value is the server's time zone.</param>
        /// <param name="returnFullTimeZoneData">Specifies whether to return the rules that define the time zone. Specify true for detailed rules in standards-based Schedule Time Zone format. The default value is false. If you define the time zone that you retrieve as ExchangeSchedulingAssistantTimeZone, you don't need the rules.</param>
        /// <returns>A list of time zones that the server uses.</returns>
        public GetServerTimeZonesResponse GetServerTimeZones(IList<string> timeZoneId, bool returnFullTimeZoneData)
        {
            return this.GetServerTimeZonesImplementation(timeZoneId, returnFullTimeZoneData);
        }
    }
}
