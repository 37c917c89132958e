/*
 * Builds XML requests for creating, sending, replying to, forwarding and accepting items, and for
 * creating, deleting and fetching attachments, then posts them through SendRequest. Public
 * overloads fill in defaults such as SendAndSaveCopy or SaveOnly, SendToNone and a null folder,
 * and wrap single arguments in one-element lists before calling a private ...Implementation
 * method. Replies, forwards, acceptances, meeting requests and new messages all become CreateItem
 * requests through CreateItemImplementation, while sending already stored items by id goes through
 * SendItemImplementation. Each method that posts a request parses the reply stream and throws
 * whatever ParseWebException returns when a WebException occurs. It raises ServiceRequestException
 * when the reply holds exactly one response of class Error; for attachment deletion, it does so
 * when the single response is Error.
 */
using System.Collections.Generic;

namespace Independentsoft.Exchange
{
    public partial class Service
    {
        /// <summary>
        /// Passes its arguments through unchanged, so the caller chooses the disposition and the
        /// target folder; the invitation mode is fixed later to SendToNone.
        /// </summary>
        public IList<ItemInfoResponse> AcceptMeetingRequest(IList<AcceptItem> acceptItems, MessageDisposition messageDisposition, FolderId sentItemsFolderId)
        {
            return AcceptMeetingRequestImplementation(acceptItems, messageDisposition, sentItemsFolderId);
        }

        /// <summary>
        /// Copies each AcceptItem into an IList&lt;Item&gt;, because IList&lt;T&gt; is invariant
        /// and an IList&lt;AcceptItem&gt; cannot be passed where IList&lt;Item&gt; is expected; the
        /// accepts are then posted as an ordinary CreateItem request.
        /// </summary>
        private IList<ItemInfoResponse> AcceptMeetingRequestImplementation(IList<AcceptItem> acceptItems, MessageDisposition messageDisposition, FolderId sentItemsFolderId)
        {
            IList<Item> items = new List<Item>();

            for (int i = 0; i < acceptItems.Count; i++)
            {
                items.Add(acceptItems[i]);
            }

            // sentItemsFolderId becomes the SavedItemFolderId of the CreateItem request, and
            // SendToNone keeps the acceptance itself from issuing meeting invitations.
            return CreateItemImplementation(items, sentItemsFolderId, messageDisposition, SendMeetingInvitations.SendToNone);
        }

        /// <summary>
        /// Shortest form: invitations go to everyone with a saved copy, and no folder is given, so
        /// no SavedItemFolderId element is written.
        /// </summary>
        public ItemId SendMeetingRequest(Appointment appointment)
        {
            return SendMeetingRequest(appointment, SendMeetingInvitations.SendToAllAndSaveCopy, null);
        }

        public ItemId SendMeetingRequest(Appointment appointment, FolderId sentItemsFolderId)
        {
            return SendMeetingRequest(appointment, SendMeetingInvitations.SendToAllAndSaveCopy, sentItemsFolderId);
        }

        public ItemId SendMeetingRequest(Appointment appointment, SendMeetingInvitations sendMeetingInvitations)
        {
            return SendMeetingRequest(appointment, sendMeetingInvitations, null);
        }

        /// <summary>
        /// Wraps the single appointment in a one-element list and uses the batch overload, so the
        /// same request path serves both forms.
        /// </summary>
        public ItemId SendMeetingRequest(Appointment appointment, SendMeetingInvitations sendMeetingInvitations, FolderId sentItemsFolderId)
        {
            IList<Appointment> appointments = new List<Appointment>();
            appointments.Add(appointment);
            // Takes the first response and the first item inside it and returns only that ItemId;
            // the rest of the response, including its class and message, is discarded here.
            return SendMeetingRequest(appointments, sendMeetingInvitations, sentItemsFolderId)[0].Items[0].ItemId;
        }

        public IList<ItemInfoResponse> SendMeetingRequest(IList<Appointment> appointments)
        {
            return SendMeetingRequest(appointments, SendMeetingInvitations.SendToAllAndSaveCopy);
        }

        public IList<ItemInfoResponse> SendMeetingRequest(IList<Appointment> appointments, FolderId sentItemsFolderId)
        {
            return SendMeetingRequest(appointments, SendMeetingInvitations.SendToAllAndSaveCopy, sentItemsFolderId);
        }

        public IList<ItemInfoResponse> SendMeetingRequest(IList<Appointment> appointments, SendMeetingInvitations sendMeetingInvitations)
        {
            return SendMeetingRequest(appointments, sendMeetingInvitations, null);
        }

        public IList<ItemInfoResponse> SendMeetingRequest(IList<Appointment> appointments, SendMeetingInvitations sendMeetingInvitations, FolderId sentItemsFolderId)
        {
            return SendMeetingRequestImplementation(appointments, sendMeetingInvitations, sentItemsFolderId);
        }

        /// <summary>
        /// The message disposition is forced to SendOnly whatever the caller passes; only the
        /// invitation mode and the folder vary between the overloads that end here.
        /// </summary>
        private IList<ItemInfoResponse> SendMeetingRequestImplementation(IList<Appointment> appointments, SendMeetingInvitations sendMeetingInvitations, FolderId sentItemsFolderId)
        {
            IList<Item> items = new List<Item>();

            // Element copy into an IList<Item>, needed for the same invariance reason as in the
            // accept path; list order is kept.
            for (int i = 0; i < appointments.Count; i++)
            {
                items.Add(appointments[i]);
            }

            return CreateItemImplementation(items, sentItemsFolderId, MessageDisposition.SendOnly, sendMeetingInvitations);
        }

        /// <summary>
        /// Defaults to SendAndSaveCopy with no explicit folder; the saved copy then goes wherever
        /// the server places it when SavedItemFolderId is absent.
        /// </summary>
        public ItemInfoResponse ReplyToAll(ReplyAllItem replyAllItem)
        {
            return ReplyToAll(replyAllItem, MessageDisposition.SendAndSaveCopy, null);
        }

        public ItemInfoResponse ReplyToAll(ReplyAllItem replyAllItem, FolderId sentItemsFolderId)
        {
            return ReplyToAll(replyAllItem, MessageDisposition.SendAndSaveCopy, sentItemsFolderId);
        }

        public ItemInfoResponse ReplyToAll(ReplyAllItem replyAllItem, MessageDisposition messageDisposition)
        {
            return ReplyToAll(replyAllItem, messageDisposition, null);
        }

        /// <summary>
        /// One-item form: builds a single-element list and returns element [0] of the batch result,
        /// a full ItemInfoResponse rather than just an id.
        /// </summary>
        public ItemInfoResponse ReplyToAll(ReplyAllItem replyAllItem, MessageDisposition messageDisposition, FolderId sentItemsFolderId)
        {
            IList<ReplyAllItem> replyAllItems = new List<ReplyAllItem>();
            replyAllItems.Add(replyAllItem);
            return ReplyToAll(replyAllItems, messageDisposition, sentItemsFolderId)[0];
        }

        public IList<ItemInfoResponse> ReplyToAll(IList<ReplyAllItem> replyAllItems)
        {
            return ReplyToAll(replyAllItems, MessageDisposition.SendAndSaveCopy);
        }

        public IList<ItemInfoResponse> ReplyToAll(IList<ReplyAllItem> replyAllItems, FolderId sentItemsFolderId)
        {
            return ReplyToAll(replyAllItems, MessageDisposition.SendAndSaveCopy, sentItemsFolderId);
        }

        public IList<ItemInfoResponse> ReplyToAll(IList<ReplyAllItem> replyAllItems, MessageDisposition messageDisposition)
        {
            return ReplyToAll(replyAllItems, messageDisposition, null);
        }

        public IList<ItemInfoResponse> ReplyToAll(IList<ReplyAllItem> replyAllItems, MessageDisposition messageDisposition, FolderId sentItemsFolderId)
        {
            return ReplyToAllImplementation(replyAllItems, messageDisposition, sentItemsFolderId);
        }

        /// <summary>
        /// Reply-all items travel as a CreateItem request with the caller's disposition;
        /// invitations are always SendToNone on this path.
        /// </summary>
        private IList<ItemInfoResponse> ReplyToAllImplementation(IList<ReplyAllItem> replyAllItems, MessageDisposition messageDisposition, FolderId sentItemsFolderId)
        {
            IList<Item> items = new List<Item>();

            for (int i = 0; i < replyAllItems.Count; i++)
            {
                items.Add(replyAllItems[i]);
            }

            return CreateItemImplementation(items, sentItemsFolderId, messageDisposition, SendMeetingInvitations.SendToNone);
        }

        /// <summary>
        /// Same default scheme as ReplyToAll: SendAndSaveCopy and no folder unless an overload
        /// supplies one.
        /// </summary>
        public ItemInfoResponse Reply(ReplyItem replyItem)
        {
            return Reply(replyItem, MessageDisposition.SendAndSaveCopy, null);
        }

        public ItemInfoResponse Reply(ReplyItem replyItem, FolderId sentItemsFolderId)
        {
            return Reply(replyItem, MessageDisposition.SendAndSaveCopy, sentItemsFolderId);
        }

        public ItemInfoResponse Reply(ReplyItem replyItem, MessageDisposition messageDisposition)
        {
            return Reply(replyItem, messageDisposition, null);
        }

        /// <summary>
        /// Returns the first entry of the batch result; with one input item this is the only
        /// response the caller sees.
        /// </summary>
        public ItemInfoResponse Reply(ReplyItem replyItem, MessageDisposition messageDisposition, FolderId sentItemsFolderId)
        {
            IList<ReplyItem> replyItems = new List<ReplyItem>();
            replyItems.Add(replyItem);
            return Reply(replyItems, messageDisposition, sentItemsFolderId)[0];
        }

        public IList<ItemInfoResponse> Reply(IList<ReplyItem> replyItems)
        {
            return Reply(replyItems, MessageDisposition.SendAndSaveCopy);
        }

        public IList<ItemInfoResponse> Reply(IList<ReplyItem> replyItems, FolderId sentItemsFolderId)
        {
            return Reply(replyItems, MessageDisposition.SendAndSaveCopy, sentItemsFolderId);
        }

        public IList<ItemInfoResponse> Reply(IList<ReplyItem> replyItems, MessageDisposition messageDisposition)
        {
            return Reply(replyItems, messageDisposition, null);
        }

        public IList<ItemInfoResponse> Reply(IList<ReplyItem> replyItems, MessageDisposition messageDisposition, FolderId sentItemsFolderId)
        {
            return ReplyImplementation(replyItems, messageDisposition, sentItemsFolderId);
        }

        /// <summary>
        /// Widens each ReplyItem to Item and hands the list to CreateItemImplementation, which
        /// serialises each entry with ToCreateXml.
        /// </summary>
        private IList<ItemInfoResponse> ReplyImplementation(IList<ReplyItem> replyItems, MessageDisposition messageDisposition, FolderId sentItemsFolderId)
        {
            IList<Item> items = new List<Item>();

            for (int i = 0; i < replyItems.Count; i++)
            {
                items.Add(replyItems[i]);
            }

            return CreateItemImplementation(items, sentItemsFolderId, messageDisposition, SendMeetingInvitations.SendToNone);
        }

        /// <summary>
        /// Forward overloads mirror Reply: SendAndSaveCopy by default, an optional disposition and
        /// an optional saved-items folder.
        /// </summary>
        public ItemInfoResponse Forward(ForwardItem forwardItem)
        {
            return Forward(forwardItem, MessageDisposition.SendAndSaveCopy, null);
        }

        public ItemInfoResponse Forward(ForwardItem forwardItem, FolderId sentItemsFolderId)
        {
            return Forward(forwardItem, MessageDisposition.SendAndSaveCopy, sentItemsFolderId);
        }

        public ItemInfoResponse Forward(ForwardItem forwardItem, MessageDisposition messageDisposition)
        {
            return Forward(forwardItem, messageDisposition, null);
        }

        /// <summary>
        /// Single-item form builds a one-element list and returns the first response from the batch
        /// call.
        /// </summary>
        public ItemInfoResponse Forward(ForwardItem forwardItem, MessageDisposition messageDisposition, FolderId sentItemsFolderId)
        {
            IList<ForwardItem> forwardItems = new List<ForwardItem>();
            forwardItems.Add(forwardItem);
            return Forward(forwardItems, messageDisposition, sentItemsFolderId)[0];
        }

        public IList<ItemInfoResponse> Forward(IList<ForwardItem> forwardItems)
        {
            return Forward(forwardItems, MessageDisposition.SendAndSaveCopy);
        }

        public IList<ItemInfoResponse> Forward(IList<ForwardItem> forwardItems, FolderId sentItemsFolderId)
        {
            return Forward(forwardItems, MessageDisposition.SendAndSaveCopy, sentItemsFolderId);
        }

        public IList<ItemInfoResponse> Forward(IList<ForwardItem> forwardItems, MessageDisposition messageDisposition)
        {
            return Forward(forwardItems, messageDisposition, null);
        }

        public IList<ItemInfoResponse> Forward(IList<ForwardItem> forwardItems, MessageDisposition messageDisposition, FolderId sentItemsFolderId)
        {
            return ForwardImplementation(forwardItems, messageDisposition, sentItemsFolderId);
        }

        /// <summary>
        /// Forwards are posted as CreateItem requests like replies, with SendToNone for
        /// invitations.
        /// </summary>
        private IList<ItemInfoResponse> ForwardImplementation(IList<ForwardItem> forwardItems, MessageDisposition messageDisposition, FolderId sentItemsFolderId)
        {
            IList<Item> items = new List<Item>();

            for (int i = 0; i < forwardItems.Count; i++)
            {
                items.Add(forwardItems[i]);
            }

            return CreateItemImplementation(items, sentItemsFolderId, messageDisposition, SendMeetingInvitations.SendToNone);
        }

        /// <summary>
        /// Sends a new, unsaved message by creating it with SendAndSaveCopy; unlike Send(ItemId),
        /// nothing needs to exist on the server beforehand.
        /// </summary>
        public ItemInfoResponse Send(Message message)
        {
            return Send(message, MessageDisposition.SendAndSaveCopy, null);
        }

        public ItemInfoResponse Send(Message message, MessageDisposition messageDisposition)
        {
            return Send(message, messageDisposition, null);
        }

        /// <summary>
        /// Single-message form: the message is wrapped in a list and the first response is
        /// returned.
        /// </summary>
        public ItemInfoResponse Send(Message message, MessageDisposition messageDisposition, FolderId sentItemsFolderId)
        {
            IList<Message> messages = new List<Message>();
            messages.Add(message);
            return Send(messages, messageDisposition, sentItemsFolderId)[0];
        }

        public IList<ItemInfoResponse> Send(IList<Message> messages)
        {
            return Send(messages, MessageDisposition.SendAndSaveCopy);
        }

        public IList<ItemInfoResponse> Send(IList<Message> messages, MessageDisposition messageDisposition)
        {
            return Send(messages, messageDisposition, null);
        }

        /// <summary>
        /// Batch send of new messages; the only overload in this group that validates its list for
        /// null before copying it.
        /// </summary>
        public IList<ItemInfoResponse> Send(IList<Message> messages, MessageDisposition messageDisposition, FolderId sentItemsFolderId)
        {
            // Without this check the Count access below would fail with a NullReferenceException
            // instead of naming the argument.
            if (messages == null)
            {
                throw new System.ArgumentNullException("messages");
            }

            IList<Item> items = new List<Item>();

            for (int i = 0; i < messages.Count; i++)
            {
                items.Add(messages[i]);
            }

            return CreateItemImplementation(items, sentItemsFolderId, messageDisposition, SendMeetingInvitations.SendToNone);
        }

        /// <summary>
        /// Sends an item that already exists, identified by id; saveToFolder defaults to true with
        /// no folder, so the request carries SaveItemToFolder="true" and no SavedItemFolderId.
        /// </summary>
        public ItemInfoResponse Send(ItemId itemId)
        {
            return Send(itemId, true);
        }

        /// <summary>
        /// With saveToFolder false, no folder is passed, and none would be written anyway.
        /// </summary>
        public ItemInfoResponse Send(ItemId itemId, bool saveToFolder)
        {
            return Send(itemId, saveToFolder, null);
        }

        /// <summary>
        /// Converts the StandardFolder value into a StandardFolderId and forces saving on, because
        /// a folder is only written when saving is requested.
        /// </summary>
        public ItemInfoResponse Send(ItemId itemId, StandardFolder standardFolder)
        {
            return Send(itemId, true, new StandardFolderId(standardFolder));
        }

        public ItemInfoResponse Send(ItemId itemId, FolderId sentItemsFolderId)
        {
            return Send(itemId, true, sentItemsFolderId);
        }

        /// <summary>
        /// One-id form: wraps the id in a list and returns the first response from
        /// SendItemImplementation.
        /// </summary>
        public ItemInfoResponse Send(ItemId itemId, bool saveToFolder, FolderId sentItemsFolderId)
        {
            IList<ItemId> itemIds = new List<ItemId>();
            itemIds.Add(itemId);
            return Send(itemIds, saveToFolder, sentItemsFolderId)[0];
        }

        /// <summary>
        /// Despite the parameter name, this list holds ItemIds of stored items, not Message
        /// objects; saving defaults to true.
        /// </summary>
        public IList<ItemInfoResponse> Send(IList<ItemId> messages)
        {
            return Send(messages, true);
        }

        public IList<ItemInfoResponse> Send(IList<ItemId> messages, bool saveToFolder)
        {
            return Send(messages, saveToFolder, null);
        }

        /// <summary>
        /// As with the single-id form, a StandardFolder is wrapped as StandardFolderId and saving
        /// is forced on.
        /// </summary>
        public IList<ItemInfoResponse> Send(IList<ItemId> messages, StandardFolder standardFolder)
        {
            return Send(messages, true, new StandardFolderId(standardFolder));
        }

        public IList<ItemInfoResponse> Send(IList<ItemId> messages, FolderId sentItemsFolderId)
        {
            return Send(messages, true, sentItemsFolderId);
        }

        public IList<ItemInfoResponse> Send(IList<ItemId> messages, bool saveToFolder, FolderId sentItemsFolderId)
        {
            return SendItemImplementation(messages, saveToFolder, sentItemsFolderId);
        }

        /// <summary>
        /// Builds a SendItem request around existing item ids, unlike the other send paths, which
        /// create new items.
        /// </summary>
        private IList<ItemInfoResponse> SendItemImplementation(IList<ItemId> messages, bool saveToFolder, FolderId sentItemsFolderId)
        {
            string saveToFolderString = "";

            // The SaveItemToFolder attribute is written in both branches, so the request always
            // states the choice explicitly.
            if (saveToFolder)
            {
                saveToFolderString += " SaveItemToFolder=\"true\"";
            }
            else
            {
                saveToFolderString += " SaveItemToFolder=\"false\"";
            }

            // The root element sets the messages namespace as default and binds the t prefix to
            // the types namespace; fragments appended later are placed inside this root.
            string sendItemXml = "<SendItem" + saveToFolderString + " xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\" xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">";
            sendItemXml += "<ItemIds>";
             
            // Each id contributes its own ToXml fragment in list order; an empty list yields an
            // empty <ItemIds></ItemIds> element.
            for (int i = 0; i < messages.Count; i++)
            {
                sendItemXml += messages[i].ToXml();
            }

            sendItemXml += "</ItemIds>";

            // The folder is written only when saving is on and a folder is given; for example
            // saveToFolder false with a folder supplied sends no SavedItemFolderId, so the folder
            // is silently ignored.
            if (saveToFolder == true && sentItemsFolderId != null)
            {
                sendItemXml += "<SavedItemFolderId>" + sentItemsFolderId.ToXml() + "</SavedItemFolderId>";
            }

            sendItemXml += "</SendItem>";

            IList<ItemInfoResponse> response;

            try
            {
                // Both the HTTP response and its stream are disposed by the using blocks even when
                // parsing throws.
                using (Rebex.Net.HttpResponse webResponse = SendRequest(sendItemXml))
                {
                    using (System.IO.Stream stream = webResponse.GetResponseStream())
                    {
                        // The element name tells the parser which response-message elements to
                        // read for this operation.
                        response = ParseItemInfoResponse(stream, "SendItemResponseMessage");
                    }
                }
            }
            catch (System.Net.WebException exception)
            {
                // The request XML is passed along so the exception built by ParseWebException can
                // carry the request that failed.
                throw ParseWebException(exception, sendItemXml);
            }
            catch (System.Exception)
            {
                // Any other exception is rethrown unchanged with its stack trace kept; it is not
                // wrapped.
                throw;
            }

            // Only a reply with exactly one response that is an Error is turned into an exception;
            // with two items where one fails, the list is returned and the caller must inspect
            // each ResponseClass.
            if (response.Count == 1 && response[0].ResponseClass == ResponseClass.Error)
            {
                string responseCode = EnumUtil.ParseResponseCode(response[0].ResponseCode);
                string message = response[0].Message;
                string xmlMessage = response[0].XmlMessage;
                ServerVersionInfo serverVersionInfo = response[0].ServerVersionInfo;
                // The exception carries the decoded response code, the server message, the raw
                // response XML, the request XML and the server version.
                throw new ServiceRequestException(responseCode, message, xmlMessage, sendItemXml, serverVersionInfo);
            }

            return response;
        }

        /// <summary>
        /// Passing null selects the FolderId overload, so no SavedItemFolderId is written and the
        /// item is saved with SaveOnly.
        /// </summary>
        public ItemId CreateItem(Item item)
        {
            return CreateItem(item, null);
        }

        /// <summary>
        /// Defaults for a named standard folder: save without sending and without invitations.
        /// </summary>
        public ItemId CreateItem(Item item, StandardFolder standardFolder)
        {
            return CreateItem(item, standardFolder, MessageDisposition.SaveOnly, SendMeetingInvitations.SendToNone);
        }

        public ItemId CreateItem(Item item, StandardFolder standardFolder, MessageDisposition messageDisposition)
        {
            return CreateItem(item, standardFolder, messageDisposition, SendMeetingInvitations.SendToNone);
        }

        public ItemId CreateItem(Item item, StandardFolder standardFolder, SendMeetingInvitations sendMeetingInvitations)
        {
            return CreateItem(item, standardFolder, MessageDisposition.SaveOnly, sendMeetingInvitations);
        }

        /// <summary>
        /// A StandardFolder value is wrapped as StandardFolderId so that all folder forms meet in
        /// the FolderId overload.
        /// </summary>
        public ItemId CreateItem(Item item, StandardFolder standardFolder, MessageDisposition messageDisposition, SendMeetingInvitations sendMeetingInvitations)
        {
            FolderId folderId = new StandardFolderId(standardFolder);
            return CreateItem(item, folderId, messageDisposition, sendMeetingInvitations);
        }

        public ItemId CreateItem(Item item, FolderId parentFolderId)
        {
            return CreateItem(item, parentFolderId, MessageDisposition.SaveOnly, SendMeetingInvitations.SendToNone);
        }

        public ItemId CreateItem(Item item, FolderId parentFolderId, MessageDisposition messageDisposition)
        {
            return CreateItem(item, parentFolderId, messageDisposition, SendMeetingInvitations.SendToNone);
        }

        public ItemId CreateItem(Item item, FolderId parentFolderId, SendMeetingInvitations sendMeetingInvitations)
        {
            return CreateItem(item, parentFolderId, MessageDisposition.SaveOnly, sendMeetingInvitations);
        }

        /// <summary>
        /// Single-item form: builds a one-element list and uses the batch overload.
        /// </summary>
        public ItemId CreateItem(Item item, FolderId parentFolderId, MessageDisposition messageDisposition, SendMeetingInvitations sendMeetingInvitations)
        {
            IList<Item> items = new List<Item>();
            items.Add(item);
            // Returns only the id of the first item in the first response; status details in that
            // response are not returned.
            return CreateItem(items, parentFolderId, messageDisposition, sendMeetingInvitations)[0].Items[0].ItemId;
        }

        public IList<ItemInfoResponse> CreateItem(IList<Item> items)
        {
            // The cast makes the FolderId overload the explicit target for the null folder.
            return CreateItem(items, (FolderId)null);
        }

        public IList<ItemInfoResponse> CreateItem(IList<Item> items, StandardFolder standardFolder)
        {
            return CreateItem(items, standardFolder, MessageDisposition.SaveOnly, SendMeetingInvitations.SendToNone);
        }

        /// <summary>
        /// StandardFolder forms wrap the folder once here and forward to the matching FolderId
        /// overload.
        /// </summary>
        public IList<ItemInfoResponse> CreateItem(IList<Item> items, StandardFolder standardFolder, MessageDisposition messageDisposition)
        {
            FolderId folderId = new StandardFolderId(standardFolder);
            return CreateItem(items, folderId, messageDisposition, SendMeetingInvitations.SendToNone);
        }

        public IList<ItemInfoResponse> CreateItem(IList<Item> items, StandardFolder standardFolder, SendMeetingInvitations sendMeetingInvitations)
        {
            FolderId folderId = new StandardFolderId(standardFolder);
            return CreateItem(items, folderId, MessageDisposition.SaveOnly, sendMeetingInvitations);
        }

        public IList<ItemInfoResponse> CreateItem(IList<Item> items, StandardFolder standardFolder, MessageDisposition messageDisposition, SendMeetingInvitations sendMeetingInvitations)
        {
            FolderId folderId = new StandardFolderId(standardFolder);
            return CreateItem(items, folderId, messageDisposition, sendMeetingInvitations);
        }

        public IList<ItemInfoResponse> CreateItem(IList<Item> items, FolderId parentFolderId)
        {
            return CreateItem(items, parentFolderId, MessageDisposition.SaveOnly, SendMeetingInvitations.SendToNone);
        }

        public IList<ItemInfoResponse> CreateItem(IList<Item> items, FolderId parentFolderId, MessageDisposition messageDisposition)
        {
            return CreateItem(items, parentFolderId, messageDisposition, SendMeetingInvitations.SendToNone);
        }

        public IList<ItemInfoResponse> CreateItem(IList<Item> items, FolderId parentFolderId, SendMeetingInvitations sendMeetingInvitations)
        {
            return CreateItem(items, parentFolderId, MessageDisposition.SaveOnly, sendMeetingInvitations);
        }

        /// <summary>
        /// Common entry reached by every public CreateItem form; the private implementation is also
        /// called directly by the reply, forward, send, accept and meeting paths.
        /// </summary>
        public IList<ItemInfoResponse> CreateItem(IList<Item> items, FolderId parentFolderId, MessageDisposition messageDisposition, SendMeetingInvitations sendMeetingInvitations)
        {
            return CreateItemImplementation(items, parentFolderId, messageDisposition, sendMeetingInvitations);
        }

        /// <summary>
        /// Single builder for every CreateItem request in this file: it writes the disposition and
        /// invitation attributes, an optional folder and then each item's ToCreateXml fragment.
        /// </summary>
        private IList<ItemInfoResponse> CreateItemImplementation(IList<Item> items, FolderId parentFolderId, MessageDisposition messageDisposition, SendMeetingInvitations sendMeetingInvitations)
        {
            // Both attributes are always present; EnumUtil turns the enum values into the
            // attribute strings, so a new enum member also needs a mapping there.
            string messageDispositionString = " MessageDisposition=\"" + EnumUtil.ParseMessageDisposition(messageDisposition) + "\"";
            messageDispositionString += " SendMeetingInvitations=\"" + EnumUtil.ParseSendMeetingInvitations(sendMeetingInvitations) + "\"";

            string createItemXml = "<CreateItem" + messageDispositionString + " xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\" xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">";

            // Null folder means no SavedItemFolderId element at all; when given, it is placed
            // ahead of <Items>, and that order is kept when editing.
            if (parentFolderId != null)
            {
                createItemXml += "<SavedItemFolderId>" + parentFolderId.ToXml() + "</SavedItemFolderId>";
            }

            createItemXml += "<Items>";

            // Items use ToCreateXml, not ToXml, so each type decides what it emits for creation;
            // the items are written in list order.
            for (int i = 0; i < items.Count; i++)
            {
                createItemXml += items[i].ToCreateXml();
            }

            createItemXml += "</Items>";
            createItemXml += "</CreateItem>";

            IList<ItemInfoResponse> response;

            try
            {
                using (Rebex.Net.HttpResponse webResponse = SendRequest(createItemXml))
                {
                    using (System.IO.Stream stream = webResponse.GetResponseStream())
                    {
                        // Parsed with the CreateItemResponseMessage element name, in the same way
                        // as the SendItem path.
                        response = ParseItemInfoResponse(stream, "CreateItemResponseMessage");
                    }
                }
            }
            catch (System.Net.WebException exception)
            {
                // WebExceptions become the exception returned by ParseWebException, with the
                // request XML attached.
                throw ParseWebException(exception, createItemXml);
            }
            catch (System.Exception)
            {
                throw;
            }

            // Same single-response rule as SendItem: one Error response throws, while errors
            // within a larger batch are returned in the list.
            if (response.Count == 1 && response[0].ResponseClass == ResponseClass.Error)
            {
                string responseCode = EnumUtil.ParseResponseCode(response[0].ResponseCode);
                string message = response[0].Message;
                string xmlMessage = response[0].XmlMessage;
                ServerVersionInfo serverVersionInfo = response[0].ServerVersionInfo;
                throw new ServiceRequestException(responseCode, message, xmlMessage, createItemXml, serverVersionInfo);
            }

            return response;
        }

        /// <summary>
        /// A plain string id is wrapped in an ItemId before delegating; no null check happens at
        /// this point.
        /// </summary>
        public AttachmentId CreateAttachment(Attachment attachment, string itemId)
        {
            ItemId item = new ItemId(itemId);
            return CreateAttachment(attachment, item);
        }

        /// <summary>
        /// Returns the AttachmentId of the first response's attachment; one attachment in gives one
        /// list element to read.
        /// </summary>
        public AttachmentId CreateAttachment(Attachment attachment, ItemId itemId)
        {
            IList<Attachment> attachments = new List<Attachment>();
            attachments.Add(attachment);
            return CreateAttachment(attachments, itemId)[0].Attachment.AttachmentId;
        }

        public IList<CreateAttachmentResponse> CreateAttachment(IList<Attachment> attachments, string itemId)
        {
            ItemId item = new ItemId(itemId);
            return CreateAttachment(attachments, item);
        }

        public IList<CreateAttachmentResponse> CreateAttachment(IList<Attachment> attachments, ItemId itemId)
        {
            return CreateAttachmentImplementation(attachments, itemId);
        }

        /// <summary>
        /// Posts a CreateAttachment request that attaches every attachment in the list to the one
        /// parent item.
        /// </summary>
        private IList<CreateAttachmentResponse> CreateAttachmentImplementation(IList<Attachment> attachments, ItemId itemId)
        {
            // Both arguments are checked before any XML is built, so a null never reaches the
            // request string.
            if (attachments == null)
            {
                throw new System.ArgumentNullException("attachments");
            }

            if (itemId == null)
            {
                throw new System.ArgumentNullException("itemId");
            }

            string createAttachmentXml = "<CreateAttachment xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\" xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">";
            // The ToXml overload is given the element name, so the parent id is written as
            // ParentItemId rather than under its default element name.
            createAttachmentXml += itemId.ToXml("ParentItemId");
            createAttachmentXml += "<Attachments>";

            for (int i = 0; i < attachments.Count; i++)
            {
                // Each attachment serialises itself with ToXml, in list order.
                createAttachmentXml += attachments[i].ToXml();
            }

            createAttachmentXml += "</Attachments>";
            createAttachmentXml += "</CreateAttachment>";

            IList<CreateAttachmentResponse> response;

            try
            {
                using (Rebex.Net.HttpResponse webResponse = SendRequest(createAttachmentXml))
                {
                    using (System.IO.Stream stream = webResponse.GetResponseStream())
                    {
                        // Parsing uses a dedicated attachment parser that returns
                        // CreateAttachmentResponse objects rather than ItemInfoResponse.
                        response = ParseCreateAttachmentResponse(stream);
                    }
                }
            }
            catch (System.Net.WebException exception)
            {
                throw ParseWebException(exception, createAttachmentXml);
            }
            catch (System.Exception)
            {
                throw;
            }

            // Throws only for a single response of class Error, so partial failures in a batch
            // stay in the returned list.
            if (response.Count == 1 && response[0].ResponseClass == ResponseClass.Error)
            {
                string responseCode = EnumUtil.ParseResponseCode(response[0].ResponseCode);
                string message = response[0].Message;
                string xmlMessage = response[0].XmlMessage;
                ServerVersionInfo serverVersionInfo = response[0].ServerVersionInfo;
                throw new ServiceRequestException(responseCode, message, xmlMessage, createAttachmentXml, serverVersionInfo);
            }

            return response;
        }

        /// <summary>
        /// Takes the Id of the AttachmentInfo after a null check and deletes it through the
        /// string-list path.
        /// </summary>
        public ItemId DeleteAttachment(AttachmentInfo attachmentInfo)
        {
            if (attachmentInfo == null)
            {
                throw new System.ArgumentNullException("attachmentInfo");
            }

            IList<string> attachmentIds = new List<string>();
            attachmentIds.Add(attachmentInfo.Id);
            return DeleteAttachment(attachmentIds);
        }

        /// <summary>
        /// A single string id is wrapped in a list without any check; a null entry reaches
        /// DeleteAttachmentImplementation unchanged.
        /// </summary>
        public ItemId DeleteAttachment(string attachmentId)
        {
            IList<string> attachmentIds = new List<string>();
            attachmentIds.Add(attachmentId);
            return DeleteAttachment(attachmentIds);
        }

        /// <summary>
        /// Collects the Id of each AttachmentInfo in order and deletes them all in one request.
        /// </summary>
        public ItemId DeleteAttachment(IList<AttachmentInfo> attachments)
        {
            if (attachments == null)
            {
                throw new System.ArgumentNullException("attachments");
            }

            IList<string> attachmentIds = new List<string>();

            for (int i = 0; i < attachments.Count; i++)
            {
                attachmentIds.Add(attachments[i].Id);
            }

            return DeleteAttachment(attachmentIds);
        }

        public ItemId DeleteAttachment(IList<string> attachmentIds)
        {
            return DeleteAttachmentImplementation(attachmentIds);
        }

        /// <summary>
        /// One DeleteAttachment request removes every listed id; the reply is parsed into a single
        /// DeleteAttachmentResponse.
        /// </summary>
        private ItemId DeleteAttachmentImplementation(IList<string> attachmentIds)
        {
            if (attachmentIds == null)
            {
                throw new System.ArgumentNullException("attachmentIds");
            }
            string deleteAttachmentXml = "<DeleteAttachment xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\" xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">";
            deleteAttachmentXml += "<AttachmentIds>";

            for (int i = 0; i < attachmentIds.Count; i++)
            {
                // Each id is passed through Util.EncodeEscapeCharacters before being placed inside
                // the double-quoted Id attribute, with the t prefix from the root element.
                deleteAttachmentXml += "<t:AttachmentId Id=\"" + Util.EncodeEscapeCharacters(attachmentIds[i]) + "\"/>";
            }

            deleteAttachmentXml += "</AttachmentIds>";            
            deleteAttachmentXml += "</DeleteAttachment>";

            DeleteAttachmentResponse response;

            try
            {
                using (Rebex.Net.HttpResponse webResponse = SendRequest(deleteAttachmentXml))
                {
                    using (System.IO.Stream stream = webResponse.GetResponseStream())
                    {
                        // The response stream is read by the DeleteAttachmentResponse constructor,
                        // which builds one response object for the whole request.
                        response = new DeleteAttachmentResponse(stream);
                    }
                }
            }
            catch (System.Net.WebException exception)
            {
                throw ParseWebException(exception, deleteAttachmentXml);
            }
            catch (System.Exception)
            {
                throw;
            }

            // There is no count condition here: the single parsed response decides, and an Error
            // class always throws.
            if (response.ResponseClass == ResponseClass.Error)
            {
                string responseCode = EnumUtil.ParseResponseCode(response.ResponseCode);
                string message = response.Message;
                string xmlMessage = response.XmlMessage;
                ServerVersionInfo serverVersionInfo = response.ServerVersionInfo;
                throw new ServiceRequestException(responseCode, message, xmlMessage, deleteAttachmentXml, serverVersionInfo);
            }

            // Returns the ItemId held by the response, not the ids of the deleted attachments.
            return response.ItemId;
        }

        /// <summary>
        /// A null shape is passed on, leaving the choice of attachment shape to the implementation.
        /// </summary>
        public Attachment GetAttachment(AttachmentInfo attachmentInfo)
        {
            return GetAttachment(attachmentInfo, null);
        }

        /// <summary>
        /// Validates the AttachmentInfo, fetches through the id-list path and returns element [0].
        /// </summary>
        public Attachment GetAttachment(AttachmentInfo attachmentInfo, AttachmentShape attachmentShape)
        {
            if (attachmentInfo == null)
            {
                throw new System.ArgumentNullException("attachmentInfo");
            }

            IList<string> attachmentIds = new List<string>();
            attachmentIds.Add(attachmentInfo.Id);            
            return GetAttachments(attachmentIds, attachmentShape)[0];
        }

        public IList<Attachment> GetAttachments(IList<AttachmentInfo> attachments)
        {
            return GetAttachments(attachments, null);
        }

        /// <summary>
        /// Maps each AttachmentInfo to its Id and keeps the order, so the position of each id
        /// matches its source entry.
        /// </summary>
        public IList<Attachment> GetAttachments(IList<AttachmentInfo> attachments, AttachmentShape attachmentShape)
        {
            if (attachments == null)
            {
                throw new System.ArgumentNullException("attachments");
            }

            // A fixed-size string array serves as the IList, sized to the input count, so slots
            // are assigned by index rather than added.
            IList<string> attachmentIds = new string[attachments.Count];

            for (int i = 0; i < attachments.Count; i++)
            {
                attachmentIds[i] = attachments[i].Id;
            }

            return GetAttachments(attachmentIds, attachmentShape);
        }

        public Attachment GetAttachment(string attachmentId)
        {
            return GetAttachment(attachmentId, null);
        }

        /// <summary>
        /// String form of the single fetch: wraps the id and returns the first attachment from the
        /// batch result.
        /// </summary>
        public Attachment GetAttachment(string attachmentId, AttachmentShape attachmentShape)
        {
            IList<string> attachmentIds = new List<string>();
            attachmentIds.Add(attachmentId);
            return GetAttachments(attachmentIds, attachmentShape)[0];
        }

        public IList<Attachment> GetAttachments(IList<string> attachmentIds)
        {
            return GetAttachments(attachmentIds, null);
        }

        /// <summary>
        /// All attachment fetch overloads end here and hand off to GetAttachmentsImplementation
        /// with the optional shape.
        /// </summary>
        public IList<Attachment> GetAttachments(IList<string> attachmentIds, AttachmentShape attachmentShape)
        {      
            return GetAttachmentsImplementation(attachmentIds, attachmentShape);
        }
    }
}
