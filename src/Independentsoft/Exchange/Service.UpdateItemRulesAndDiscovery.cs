using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using Rebex.Net;

namespace Independentsoft.Exchange;

/// <summary>
/// Represents an Exchange service that provides operations on messages, calendar events...
/// </summary>
public partial class Service
{

    /// <summary>
    /// Updates the specified item.
    /// </summary>
    /// <param name="itemId">The item id.</param>
    /// <param name="propertiesToDelete">Properties to delete.</param>
    /// <param name="conflictResolution">Conflict resolution.</param>
    /// <param name="messageDisposition">Message disposition.</param>
    /// <param name="sentItemsFolderId">Sent item folder id.</param>
    /// <returns>The item id.</returns>
    /// <exception cref="System.ArgumentNullException">itemId</exception>
    /// <exception cref="System.ArgumentNullException">propertiesToDelete</exception>
    public ItemId UpdateItem(ItemId itemId, IList<PropertyPath> propertiesToDelete, ConflictResolution conflictResolution, MessageDisposition messageDisposition, FolderId sentItemsFolderId)
    {
        ItemChange itemChange = new ItemChange(itemId, propertiesToDelete);
        return UpdateItem(itemChange, conflictResolution, messageDisposition, sentItemsFolderId);
    }

    /// <summary>
    /// Updates the specified item.
    /// </summary>
    /// <param name="itemId">The item id.</param>
    /// <param name="propertiesToDelete">Properties to delete.</param>
    /// <param name="conflictResolution">Conflict resolution.</param>
    /// <param name="sendMeetingOption">Send meeting option.</param>
    /// <param name="sentItemsFolderId">Sent items folder id.</param>
    /// <returns>The item id.</returns>
    /// <exception cref="System.ArgumentNullException">itemId</exception>
    /// <exception cref="System.ArgumentNullException">propertiesToDelete</exception>
    public ItemId UpdateItem(ItemId itemId, IList<PropertyPath> propertiesToDelete, ConflictResolution conflictResolution, SendMeetingOption sendMeetingOption, FolderId sentItemsFolderId)
    {
        ItemChange itemChange = new ItemChange(itemId, propertiesToDelete);
        return UpdateItem(itemChange, conflictResolution, sendMeetingOption, sentItemsFolderId);
    }

    /// <summary>
    /// Updates the specified item.
    /// </summary>
    /// <param name="itemId">The item id.</param>
    /// <param name="propertiesToSet">The properties to set.</param>
    /// <returns>The item id.</returns>
    /// <exception cref="System.ArgumentNullException">itemId</exception>
    /// <exception cref="System.ArgumentNullException">propertiesToSet</exception>
    public ItemId UpdateItem(ItemId itemId, IList<Property> propertiesToSet)
    {
        ItemChange itemChange = new ItemChange(itemId, propertiesToSet);
        return UpdateItem(itemChange);
    }

    /// <summary>
    /// Updates the specified item.
    /// </summary>
    /// <param name="itemId">The item id.</param>
    /// <param name="propertiesToSet">The properties to set.</param>
    /// <param name="conflictResolution">Conflict resolution.</param>
    /// <returns>The item id.</returns>
    /// <exception cref="System.ArgumentNullException">itemId</exception>
    /// <exception cref="System.ArgumentNullException">propertiesToSet</exception>
    public ItemId UpdateItem(ItemId itemId, IList<Property> propertiesToSet, ConflictResolution conflictResolution)
    {
        ItemChange itemChange = new ItemChange(itemId, propertiesToSet);
        return UpdateItem(itemChange, conflictResolution);
    }

    /// <summary>
    /// Updates the specified item.
    /// </summary>
    /// <param name="itemId">The item id.</param>
    /// <param name="propertiesToSet">The properties to set.</param>
    /// <param name="messageDisposition">Message disposition.</param>
    /// <returns>The item id.</returns>
    /// <exception cref="System.ArgumentNullException">itemId</exception>
    /// <exception cref="System.ArgumentNullException">propertiesToSet</exception>
    public ItemId UpdateItem(ItemId itemId, IList<Property> propertiesToSet, MessageDisposition messageDisposition)
    {
        ItemChange itemChange = new ItemChange(itemId, propertiesToSet);
        return UpdateItem(itemChange, messageDisposition);
    }

    /// <summary>
    /// Updates the specified item.
    /// </summary>
    /// <param name="itemId">The item id.</param>
    /// <param name="propertiesToSet">The properties to set.</param>
    /// <param name="sendMeetingOption">Send meeting option.</param>
    /// <returns>The item id.</returns>
    /// <exception cref="System.ArgumentNullException">itemId</exception>
    /// <exception cref="System.ArgumentNullException">propertiesToSet</exception>
    public ItemId UpdateItem(ItemId itemId, IList<Property> propertiesToSet, SendMeetingOption sendMeetingOption)
    {
        ItemChange itemChange = new ItemChange(itemId, propertiesToSet);
        return UpdateItem(itemChange, sendMeetingOption);
    }

    /// <summary>
    /// Updates the specified item.
    /// </summary>
    /// <param name="itemId">The item id.</param>
    /// <param name="propertiesToSet">The properties to set.</param>
    /// <param name="messageDisposition">Message disposition.</param>
    /// <param name="sentItemsFolderId">Saved items folder id.</param>
    /// <returns>The item id.</returns>
    /// <exception cref="System.ArgumentNullException">itemId</exception>
    /// <exception cref="System.ArgumentNullException">propertiesToSet</exception>
    public ItemId UpdateItem(ItemId itemId, IList<Property> propertiesToSet, MessageDisposition messageDisposition, FolderId sentItemsFolderId)
    {
        ItemChange itemChange = new ItemChange(itemId, propertiesToSet);
        return UpdateItem(itemChange, messageDisposition, sentItemsFolderId);
    }

    /// <summary>
    /// Updates the specified item.
    /// </summary>
    /// <param name="itemId">The item id.</param>
    /// <param name="propertiesToSet">The properties to set.</param>
    /// <param name="sendMeetingOption">Send meeting option.</param>
    /// <param name="sentItemsFolderId">Sent items folder id.</param>
    /// <returns>The item id.</returns>
    /// <exception cref="System.ArgumentNullException">itemId</exception>
    /// <exception cref="System.ArgumentNullException">propertiesToSet</exception>
    public ItemId UpdateItem(ItemId itemId, IList<Property> propertiesToSet, SendMeetingOption sendMeetingOption, FolderId sentItemsFolderId)
    {
        ItemChange itemChange = new ItemChange(itemId, propertiesToSet);
        return UpdateItem(itemChange, sendMeetingOption, sentItemsFolderId);
    }

    /// <summary>
    /// Updates the specified item.
    /// </summary>
    /// <param name="itemId">The item id.</param>
    /// <param name="propertiesToSet">The properties to set.</param>
    /// <param name="conflictResolution">Conflict resolution.</param>
    /// <param name="messageDisposition">Message disposition.</param>
    /// <returns>The item id.</returns>
    /// <exception cref="System.ArgumentNullException">itemId</exception>
    /// <exception cref="System.ArgumentNullException">propertiesToSet</exception>
    public ItemId UpdateItem(ItemId itemId, IList<Property> propertiesToSet, ConflictResolution conflictResolution, MessageDisposition messageDisposition)
    {
        ItemChange itemChange = new ItemChange(itemId, propertiesToSet);
        return UpdateItem(itemChange, conflictResolution, messageDisposition);
    }

    /// <summary>
    /// Updates the specified item.
    /// </summary>
    /// <param name="itemId">The item id.</param>
    /// <param name="propertiesToSet">The properties to set.</param>
    /// <param name="conflictResolution">Conflict resolution.</param>
    /// <param name="sendMeetingOption">Send meeting option.</param>
    /// <returns>The item id.</returns>
    /// <exception cref="System.ArgumentNullException">itemId</exception>
    /// <exception cref="System.ArgumentNullException">propertiesToSet</exception>
    public ItemId UpdateItem(ItemId itemId, IList<Property> propertiesToSet, ConflictResolution conflictResolution, SendMeetingOption sendMeetingOption)
    {
        ItemChange itemChange = new ItemChange(itemId, propertiesToSet);
        return UpdateItem(itemChange, conflictResolution, sendMeetingOption);
    }

    /// <summary>
    /// Updates the specified item.
    /// </summary>
    /// <param name="itemId">The item id.</param>
    /// <param name="propertiesToSet">The properties to set.</param>
    /// <param name="conflictResolution">Conflict resolution.</param>
    /// <param name="messageDisposition">Message disposition.</param>
    /// <param name="sentItemsFolderId">Sent items folder id.</param>
    /// <returns>The item id.</returns>
    /// <exception cref="System.ArgumentNullException">itemId</exception>
    /// <exception cref="System.ArgumentNullException">propertiesToSet</exception>
    public ItemId UpdateItem(ItemId itemId, IList<Property> propertiesToSet, ConflictResolution conflictResolution, MessageDisposition messageDisposition, FolderId sentItemsFolderId)
    {
        ItemChange itemChange = new ItemChange(itemId, propertiesToSet);
        return UpdateItem(itemChange, conflictResolution, messageDisposition, sentItemsFolderId);
    }

    /// <summary>
    /// Updates the specified item.
    /// </summary>
    /// <param name="itemId">The item id.</param>
    /// <param name="propertiesToSet">The properties to set.</param>
    /// <param name="conflictResolution">Conflict resolution.</param>
    /// <param name="sendMeetingOption">Send meeting option.</param>
    /// <param name="sentItemsFolderId">Sent items folder id.</param>
    /// <returns>The item id.</returns>
    /// <exception cref="System.ArgumentNullException">itemId</exception>
    /// <exception cref="System.ArgumentNullException">propertiesToSet</exception>
    public ItemId UpdateItem(ItemId itemId, IList<Property> propertiesToSet, ConflictResolution conflictResolution, SendMeetingOption sendMeetingOption, FolderId sentItemsFolderId)
    {
        ItemChange itemChange = new ItemChange(itemId, propertiesToSet);
        return UpdateItem(itemChange, conflictResolution, sendMeetingOption, sentItemsFolderId);
    }

    /// <summary>
    /// Updates the specified item.
    /// </summary>
    /// <param name="itemId">The item id.</param>
    /// <param name="propertiesToSet">The properties to set.</param>
    /// <param name="propertiesToDelete">Properties to delete.</param>
    /// <param name="propertiesToAppend">The properties to append.</param>
    /// <param name="conflictResolution">Conflict resolution.</param>
    /// <param name="messageDisposition">Message disposition.</param>
    /// <param name="sendMeetingOption">Send meeting option.</param>
    /// <param name="sentItemsFolderId">Sent items folder id.</param>
    /// <returns>The item id.</returns>
    /// <exception cref="System.ArgumentNullException">itemId</exception>
    /// <exception cref="System.ArgumentNullException">propertiesToSet</exception>
    /// <exception cref="System.ArgumentNullException">propertiesToDelete</exception>
    /// <exception cref="System.ArgumentNullException">propertiesToAppend</exception>
    public ItemId UpdateItem(ItemId itemId, IList<Property> propertiesToSet, IList<PropertyPath> propertiesToDelete, IList<Property> propertiesToAppend, ConflictResolution conflictResolution, MessageDisposition messageDisposition, SendMeetingOption sendMeetingOption, FolderId sentItemsFolderId)
    {
        ItemChange itemChange = new ItemChange(itemId, propertiesToSet, propertiesToDelete, propertiesToAppend);
        return UpdateItem(itemChange, conflictResolution, messageDisposition, sendMeetingOption, sentItemsFolderId);
    }

    /// <summary>
    /// Updates the specified item.
    /// </summary>
    /// <param name="itemChange">The item changes.</param>
    /// <returns>The item id.</returns>
    public ItemId UpdateItem(ItemChange itemChange)
    {
        // The defaults are AutoResolve, SaveOnly and SendToNone with no saved-items folder. The
        // shorter overloads all fall back to these same values, so changing one default here would
        // make it differ from the others.
        return UpdateItem(itemChange, ConflictResolution.AutoResolve, MessageDisposition.SaveOnly, SendMeetingOption.SendToNone, null);
    }

    /// <summary>
    /// Updates the specified item.
    /// </summary>
    /// <param name="itemChange">The item changes.</param>
    /// <param name="conflictResolution">Conflict resolution.</param>
    /// <returns>The item id.</returns>
    public ItemId UpdateItem(ItemChange itemChange, ConflictResolution conflictResolution)
    {
        return UpdateItem(itemChange, conflictResolution, MessageDisposition.SaveOnly, SendMeetingOption.SendToNone, null);
    }

    /// <summary>
    /// Updates the specified item.
    /// </summary>
    /// <param name="itemChange">The item changes.</param>
    /// <param name="messageDisposition">Message disposition.</param>
    /// <returns>The item id.</returns>
    public ItemId UpdateItem(ItemChange itemChange, MessageDisposition messageDisposition)
    {
        return UpdateItem(itemChange, ConflictResolution.AutoResolve, messageDisposition, SendMeetingOption.SendToNone, null);
    }

    /// <summary>
    /// Updates the specified item.
    /// </summary>
    /// <param name="itemChange">The item changes.</param>
    /// <param name="sendMeetingOption">Send meeting option.</param>
    /// <returns>The item id.</returns>
    public ItemId UpdateItem(ItemChange itemChange, SendMeetingOption sendMeetingOption)
    {
        return UpdateItem(itemChange, ConflictResolution.AutoResolve, MessageDisposition.SaveOnly, sendMeetingOption, null);
    }

    /// <summary>
    /// Updates the specified item.
    /// </summary>
    /// <param name="itemChange">The item changes.</param>
    /// <param name="messageDisposition">Message disposition.</param>
    /// <param name="sentItemsFolderId">Saved items folder id.</param>
    /// <returns>The item id.</returns>
    public ItemId UpdateItem(ItemChange itemChange, MessageDisposition messageDisposition, FolderId sentItemsFolderId)
    {
        return UpdateItem(itemChange, ConflictResolution.AutoResolve, messageDisposition, SendMeetingOption.SendToNone, sentItemsFolderId);
    }

    /// <summary>
    /// Updates the specified item.
    /// </summary>
    /// <param name="itemChange">The item changes.</param>
    /// <param name="sendMeetingOption">Send meeting option.</param>
    /// <param name="sentItemsFolderId">Sent items folder id.</param>
    /// <returns>The item id.</returns>
    public ItemId UpdateItem(ItemChange itemChange, SendMeetingOption sendMeetingOption, FolderId sentItemsFolderId)
    {
        return UpdateItem(itemChange, ConflictResolution.AutoResolve, MessageDisposition.SaveOnly, sendMeetingOption, sentItemsFolderId);
    }

    /// <summary>
    /// Updates the specified item.
    /// </summary>
    /// <param name="itemChange">The item changes.</param>
    /// <param name="conflictResolution">Conflict resolution.</param>
    /// <param name="messageDisposition">Message disposition.</param>
    /// <returns>The item id.</returns>
    public ItemId UpdateItem(ItemChange itemChange, ConflictResolution conflictResolution, MessageDisposition messageDisposition)
    {
        return UpdateItem(itemChange, conflictResolution, messageDisposition, SendMeetingOption.SendToNone, null);
    }

    /// <summary>
    /// Updates the specified item.
    /// </summary>
    /// <param name="itemChange">The item changes.</param>
    /// <param name="conflictResolution">Conflict resolution.</param>
    /// <param name="sendMeetingOption">Send meeting option.</param>
    /// <returns>The item id.</returns>
    public ItemId UpdateItem(ItemChange itemChange, ConflictResolution conflictResolution, SendMeetingOption sendMeetingOption)
    {
        return UpdateItem(itemChange, conflictResolution, MessageDisposition.SaveOnly, sendMeetingOption, null);
    }

    /// <summary>
    /// Updates the specified item.
    /// </summary>
    /// <param name="itemChange">The item changes.</param>
    /// <param name="conflictResolution">Conflict resolution.</param>
    /// <param name="messageDisposition">Message disposition.</param>
    /// <param name="sentItemsFolderId">Sent items folder id.</param>
    /// <returns>The item id.</returns>
    public ItemId UpdateItem(ItemChange itemChange, ConflictResolution conflictResolution, MessageDisposition messageDisposition, FolderId sentItemsFolderId)
    {
        return UpdateItem(itemChange, conflictResolution, messageDisposition, SendMeetingOption.SendToNone, sentItemsFolderId);
    }

    /// <summary>
    /// Updates the specified item.
    /// </summary>
    /// <param name="itemChange">The item changes.</param>
    /// <param name="conflictResolution">Conflict resolution.</param>
    /// <param name="sendMeetingOption">Send meeting option.</param>
    /// <param name="sentItemsFolderId">Sent items folder id.</param>
    /// <returns>The item id.</returns>
    public ItemId UpdateItem(ItemChange itemChange, ConflictResolution conflictResolution, SendMeetingOption sendMeetingOption, FolderId sentItemsFolderId)
    {
        return UpdateItem(itemChange, conflictResolution, MessageDisposition.SaveOnly, sendMeetingOption, sentItemsFolderId);
    }

    /// <summary>
    /// Updates the specified item.
    /// </summary>
    /// <param name="itemChange">The item changes.</param>
    /// <param name="conflictResolution">Conflict resolution.</param>
    /// <param name="messageDisposition">Message disposition.</param>
    /// <param name="sendMeetingOption">Send meeting option.</param>
    /// <param name="sentItemsFolderId">Sent items folder id.</param>
    /// <returns>The item id.</returns>
    public ItemId UpdateItem(ItemChange itemChange, ConflictResolution conflictResolution, MessageDisposition messageDisposition, SendMeetingOption sendMeetingOption, FolderId sentItemsFolderId)
    {
        IList<ItemChange> itemChanges = new List<ItemChange>();
        itemChanges.Add(itemChange);

        // Only the first response and its first item are read, so a reply with no responses or no
        // items throws instead of returning an id.
        return UpdateItem(itemChanges, conflictResolution, messageDisposition, sendMeetingOption, sentItemsFolderId)[0].Items[0].ItemId;
    }

    /// <summary>
    /// Updates multiple items.
    /// </summary>
    /// <param name="itemChanges">Items changes.</param>
    /// <returns>A response containing the updated items.</returns>
    /// <exception cref="System.ArgumentNullException">itemChanges</exception>
    public IList<ItemInfoResponse> UpdateItem(IList<ItemChange> itemChanges)
    {
        return UpdateItem(itemChanges, ConflictResolution.AutoResolve, MessageDisposition.SaveOnly, SendMeetingOption.SendToNone, null);
    }

    /// <summary>
    /// Updates multiple items.
    /// </summary>
    /// <param name="itemChanges">Items changes.</param>
    /// <param name="conflictResolution">Conflict resolution.</param>
    /// <returns>A response containing the updated items.</returns>
    /// <exception cref="System.ArgumentNullException">itemChanges</exception>
    public IList<ItemInfoResponse> UpdateItem(IList<ItemChange> itemChanges, ConflictResolution conflictResolution)
    {
        return UpdateItem(itemChanges, conflictResolution, MessageDisposition.SaveOnly, SendMeetingOption.SendToNone, null);
    }

    /// <summary>
    /// Updates multiple items.
    /// </summary>
    /// <param name="itemChanges">Items changes.</param>
    /// <param name="messageDisposition">Message disposition.</param>
    /// <returns>A response containing the updated items.</returns>
    /// <exception cref="System.ArgumentNullException">itemChanges</exception>
    public IList<ItemInfoResponse> UpdateItem(IList<ItemChange> itemChanges, MessageDisposition messageDisposition)
    {
        return UpdateItem(itemChanges, ConflictResolution.AutoResolve, messageDisposition, SendMeetingOption.SendToNone, null);
    }

    /// <summary>
    /// Updates multiple items.
    /// </summary>
    /// <param name="itemChanges">Items changes.</param>
    /// <param name="sendMeetingOption">Send meeting option.</param>
    /// <returns>A response containing the updated items.</returns>
    /// <exception cref="System.ArgumentNullException">itemChanges</exception>
    public IList<ItemInfoResponse> UpdateItem(IList<ItemChange> itemChanges, SendMeetingOption sendMeetingOption)
    {
        return UpdateItem(itemChanges, ConflictResolution.AutoResolve, MessageDisposition.SaveOnly, sendMeetingOption, null);
    }

    /// <summary>
    /// Updates multiple items.
    /// </summary>
    /// <param name="itemChanges">Items changes.</param>
    /// <param name="messageDisposition">Message disposition.</param>
    /// <param name="sentItemsFolderId">Saved items folder id.</param>
    /// <returns>A response containing the updated items.</returns>
    /// <exception cref="System.ArgumentNullException">itemChanges</exception>
    public IList<ItemInfoResponse> UpdateItem(IList<ItemChange> itemChanges, MessageDisposition messageDisposition, FolderId sentItemsFolderId)
    {
        return UpdateItem(itemChanges, ConflictResolution.AutoResolve, messageDisposition, SendMeetingOption.SendToNone, sentItemsFolderId);
    }

    /// <summary>
    /// Updates multiple items.
    /// </summary>
    /// <param name="itemChanges">Items changes.</param>
    /// <param name="sendMeetingOption">Send meeting option.</param>
    /// <param name="sentItemsFolderId">Sent items folder id.</param>
    /// <returns>A response containing the updated items.</returns>
    /// <exception cref="System.ArgumentNullException">itemChanges</exception>
    public IList<ItemInfoResponse> UpdateItem(IList<ItemChange> itemChanges, SendMeetingOption sendMeetingOption, FolderId sentItemsFolderId)
    {
        return UpdateItem(itemChanges, ConflictResolution.AutoResolve, MessageDisposition.SaveOnly, sendMeetingOption, sentItemsFolderId);
    }

    /// <summary>
    /// Updates multiple items.
    /// </summary>
    /// <param name="itemChanges">Items changes.</param>
    /// <param name="conflictResolution">Conflict resolution.</param>
    /// <param name="messageDisposition">Message disposition.</param>
    /// <returns>A response containing the updated items.</returns>
    /// <exception cref="System.ArgumentNullException">itemChanges</exception>
    public IList<ItemInfoResponse> UpdateItem(IList<ItemChange> itemChanges, ConflictResolution conflictResolution, MessageDisposition messageDisposition)
    {
        return UpdateItem(itemChanges, conflictResolution, messageDisposition, SendMeetingOption.SendToNone, null);
    }

    /// <summary>
    /// Updates multiple items.
    /// </summary>
    /// <param name="itemChanges">Items changes.</param>
    /// <param name="conflictResolution">Conflict resolution.</param>
    /// <param name="sendMeetingOption">Send meeting option.</param>
    /// <returns>A response containing the updated items.</returns>
    /// <exception cref="System.ArgumentNullException">itemChanges</exception>
    public IList<ItemInfoResponse> UpdateItem(IList<ItemChange> itemChanges, ConflictResolution conflictResolution, SendMeetingOption sendMeetingOption)
    {
        return UpdateItem(itemChanges, conflictResolution, MessageDisposition.SaveOnly, sendMeetingOption, null);
    }

    /// <summary>
    /// Updates multiple items.
    /// </summary>
    /// <param name="itemChanges">Items changes.</param>
    /// <param name="conflictResolution">Conflict resolution.</param>
    /// <param name="messageDisposition">Message disposition.</param>
    /// <param name="sentItemsFolderId">Sent items folder id.</param>
    /// <returns>A response containing the updated items.</returns>
    /// <exception cref="System.ArgumentNullException">itemChanges</exception>
    public IList<ItemInfoResponse> UpdateItem(IList<ItemChange> itemChanges, ConflictResolution conflictResolution, MessageDisposition messageDisposition, FolderId sentItemsFolderId)
    {
        return UpdateItem(itemChanges, conflictResolution, messageDisposition, SendMeetingOption.SendToNone, sentItemsFolderId);
    }

    /// <summary>
    /// Updates multiple items.
    /// </summary>
    /// <param name="itemChanges">Items changes.</param>
    /// <param name="conflictResolution">Conflict resolution.</param>
    /// <param name="sendMeetingOption">Send meeting option.</param>
    /// <param name="sentItemsFolderId">Sent items folder id.</param>
    /// <returns>A response containing the updated items.</returns>
    /// <exception cref="System.ArgumentNullException">itemChanges</exception>
    public IList<ItemInfoResponse> UpdateItem(IList<ItemChange> itemChanges, ConflictResolution conflictResolution, SendMeetingOption sendMeetingOption, FolderId sentItemsFolderId)
    {
        return UpdateItem(itemChanges, conflictResolution, MessageDisposition.SaveOnly, sendMeetingOption, sentItemsFolderId);
    }

    /// <summary>
    /// Updates multiple items.
    /// </summary>
    /// <param name="itemChanges">Items changes.</param>
    /// <param name="conflictResolution">Conflict resolution.</param>
    /// <param name="messageDisposition">Message disposition.</param>
    /// <param name="sendMeetingOption">Send meeting option.</param>
    /// <param name="sentItemsFolderId">Sent items folder id.</param>
    /// <returns>A response containing the updated items.</returns>
    /// <exception cref="System.ArgumentNullException">itemChanges</exception>
    public IList<ItemInfoResponse> UpdateItem(IList<ItemChange> itemChanges, ConflictResolution conflictResolution, MessageDisposition messageDisposition, SendMeetingOption sendMeetingOption, FolderId sentItemsFolderId)
    {
        return UpdateItemImplementation(itemChanges, conflictResolution, messageDisposition, sendMeetingOption, sentItemsFolderId);
    }

    private IList<ItemInfoResponse> UpdateItemImplementation(IList<ItemChange> itemChanges, ConflictResolution conflictResolution, MessageDisposition messageDisposition, SendMeetingOption sendMeetingOption, FolderId sentItemsFolderId)
    {
        if (itemChanges == null)
        {
            throw new ArgumentNullException("itemChanges");
        }

        string conflictResolutionAttribute = " ConflictResolution=\"" + EnumUtil.ParseConflictResolution(conflictResolution) + "\"";
        string messageDispositionAttribute = " MessageDisposition=\"" + EnumUtil.ParseMessageDisposition(messageDisposition) + "\"";
        string sendMeetingInvitationsOrCancellationsAttribute = " SendMeetingInvitationsOrCancellations=\"" + EnumUtil.ParseSendMeetingOption(sendMeetingOption) + "\"";
        // The three attributes are always written, even at their default values, so every overload
        // sends an explicit conflict, disposition and meeting setting.
        string soapRequest = "<UpdateItem" + conflictResolutionAttribute + messageDispositionAttribute + sendMeetingInvitationsOrCancellationsAttribute + " xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\"" + " xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\"" + ">";

        // SavedItemFolderId is written only when a folder is given. Every overload that takes no
        // folder passes null here.
        if (sentItemsFolderId != null)
        {
            soapRequest += "<SavedItemFolderId>" + sentItemsFolderId.ToXml() + "</SavedItemFolderId>";
        }

        // An empty list sends no ItemChanges element at all, so the server receives an UpdateItem
        // with nothing to change.
        if (itemChanges.Count > 0)
        {
            soapRequest += "<ItemChanges>";

            for (int i = 0; i < itemChanges.Count; i++)
            {
                soapRequest += itemChanges[i].ToString();
            }

            soapRequest += "</ItemChanges>";
        }

        soapRequest += "</UpdateItem>";

        IList<ItemInfoResponse> updateItemResponseCollection;

        try
        {
            using (HttpResponse r = SendRequest(soapRequest))
            {
                using (Stream responseStream = r.GetResponseStream())
                {
                    updateItemResponseCollection = ParseItemInfoResponse(responseStream, "UpdateItemResponseMessage");
                }
            }
        }
        catch (WebException e)
        {
            throw ParseWebException(e, soapRequest);
        }
        catch (Exception)
        {
            throw;
        }

        // Only a single failing response is raised as an exception. When a batch has several
        // responses, errors stay inside the returned list and the caller has to check each
        // ResponseClass.
        if (updateItemResponseCollection.Count == 1 && updateItemResponseCollection[0].ResponseClass == ResponseClass.Error)
        {
            string responseCode = EnumUtil.ParseResponseCode(updateItemResponseCollection[0].ResponseCode);
            string message = updateItemResponseCollection[0].Message;
            string xmlMessage = updateItemResponseCollection[0].XmlMessage;
            ServerVersionInfo serverVersion = updateItemResponseCollection[0].ServerVersionInfo;

            throw new ServiceRequestException(responseCode, message, xmlMessage, soapRequest, serverVersion);
        }

        return updateItemResponseCollection;
    }

    /// <summary>
    /// Updates a recoverable item.
    /// </summary>
    /// <param name="itemChange">The item change.</param>
    /// <returns>A response containing the updated item.</returns>
    /// <exception cref="System.ArgumentNullException">itemChange</exception>
    public IList<ItemInfoResponse> UpdateItemInRecoverableItems(ItemChange itemChange)
    {
        return UpdateItemInRecoverableItemsImplementation(itemChange);
    }

    private IList<ItemInfoResponse> UpdateItemInRecoverableItemsImplementation(ItemChange itemChange)
    {
        if (itemChange == null)
        {
            throw new ArgumentNullException("itemChange");
        }

        string soapRequest = "<UpdateItemInRecoverableItems" + " xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\"" + " xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\"" + ">";

        // Without an ItemId, the request is sent with only the Updates element.
        if (itemChange.ItemId != null)
        {
            soapRequest += itemChange.ItemId.ToXml("ItemId");
        }

        // Appends are written first, then sets, then deletes, and the server receives them in that
        // order.
        soapRequest += "<Updates>";

        if (itemChange.PropertiesToAppend != null && itemChange.PropertiesToAppend.Count > 0)
        {
            for (int i = 0; i < itemChange.PropertiesToAppend.Count; i++)
            {
                // Entries that are null or have no PropertyPath are dropped without any error.
                if (itemChange.PropertiesToAppend[i] != null && itemChange.PropertiesToAppend[i].PropertyPath != null)
                {
                    // A property with neither a Value nor any Values is skipped, so setting a
                    // field to empty cannot be sent this way. Values must not be null when Value
                    // is null, because its Count is read.
                    if (itemChange.PropertiesToAppend[i].Value != null || itemChange.PropertiesToAppend[i].Values.Count > 0)
                    {
                        soapRequest += "<t:AppendToItemField>";
                        soapRequest += itemChange.PropertiesToAppend[i].ToUpdateItem();
                        soapRequest += "</t:AppendToItemField>";
                    }
                }
            }
        }

        if (itemChange.PropertiesToSet != null && itemChange.PropertiesToSet.Count > 0)
        {
            for (int i = 0; i < itemChange.PropertiesToSet.Count; i++)
            {
                if (itemChange.PropertiesToSet[i] != null && itemChange.PropertiesToSet[i].PropertyPath != null)
                {
                    if (itemChange.PropertiesToSet[i].Value != null || itemChange.PropertiesToSet[i].Values.Count > 0)
                    {
                        soapRequest += "<t:SetItemField>";
                        soapRequest += itemChange.PropertiesToSet[i].ToUpdateItem();
                        soapRequest += "</t:SetItemField>";
                    }
                }
            }
        }

        if (itemChange.PropertiesToDelete != null && itemChange.PropertiesToDelete.Count > 0)
        {
            for (int i = 0; i < itemChange.PropertiesToDelete.Count; i++)
            {
                if (itemChange.PropertiesToDelete[i] != null)
                {
                    soapRequest += "<t:DeleteItemField>";
                    soapRequest += itemChange.PropertiesToDelete[i].ToString();
                    soapRequest += "</t:DeleteItemField>";
                }
            }
        }

        soapRequest += "</Updates>";

        soapRequest += "</UpdateItemInRecoverableItems>";

        IList<ItemInfoResponse> updateItemResponseCollection;

        try
        {
            using (HttpResponse r = SendRequest(soapRequest))
            {
                using (Stream responseStream = r.GetResponseStream())
                {
                    // The recoverable-items reply is parsed under the same response-message name
                    // as UpdateItem.
                    updateItemResponseCollection = ParseItemInfoResponse(responseStream, "UpdateItemResponseMessage");
                }
            }
        }
        catch (WebException e)
        {
            throw ParseWebException(e, soapRequest);
        }
        catch (Exception)
        {
            throw;
        }

        if (updateItemResponseCollection.Count == 1 && updateItemResponseCollection[0].ResponseClass == ResponseClass.Error)
        {
            string responseCode = EnumUtil.ParseResponseCode(updateItemResponseCollection[0].ResponseCode);
            string message = updateItemResponseCollection[0].Message;
            string xmlMessage = updateItemResponseCollection[0].XmlMessage;
            ServerVersionInfo serverVersion = updateItemResponseCollection[0].ServerVersionInfo;

            throw new ServiceRequestException(responseCode, message, xmlMessage, soapRequest, serverVersion);
        }

        return updateItemResponseCollection;
    }

    /// <summary>
    /// Creates a new rule.
    /// </summary>
    /// <param name="rule">The rule to create.</param>
    /// <returns>A response containing the new rule.</returns>
    public RuleOperationResponse CreateRule(Rule rule)
    {
        return CreateRule(rule, null, false);
    }

    /// <summary>
    /// Creates a new rule.
    /// </summary>
    /// <param name="rule">The rule to create.</param>
    /// <param name="smtpEmailAddress">The SMTP address of the mailbox for which the operation should be performed on.</param>
    /// <returns>A response containing the new rule.</returns>
    public RuleOperationResponse CreateRule(Rule rule, string smtpEmailAddress)
    {
        return CreateRule(rule, smtpEmailAddress, false);
    }

    /// <summary>
    /// Creates a new rule.
    /// </summary>
    /// <param name="rule">The rule to create.</param>
    /// <param name="removeOutlookRuleBlob">True to remove the Outlook rule BLOB or false to keep it. The default value is False.</param>
    /// <returns>A response containing the new rule.</returns>
    public RuleOperationResponse CreateRule(Rule rule, bool removeOutlookRuleBlob)
    {
        return CreateRule(rule, null, removeOutlookRuleBlob);
    }

    /// <summary>
    /// Creates a new rule.
    /// </summary>
    /// <param name="rule">The rule to create.</param>
    /// <param name="smtpEmailAddress">The SMTP address of the mailbox for which the operation should be performed on.</param>
    /// <param name="removeOutlookRuleBlob">True to remove the Outlook rule BLOB or false to keep it. The default value is False.</param>
    /// <returns>A response containing the new rule.</returns>
    public RuleOperationResponse CreateRule(Rule rule, string smtpEmailAddress, bool removeOutlookRuleBlob)
    {
        IList<Rule> rules = new List<Rule>();
        rules.Add(rule);

        return CreateRule(rules, smtpEmailAddress, removeOutlookRuleBlob);
    }

    /// <summary>
    /// Create new rules.
    /// </summary>
    /// <param name="rules">Rules.</param>
    /// <returns>A response containing the new rules.</returns>
    public RuleOperationResponse CreateRule(IList<Rule> rules)
    {
        return CreateRule(rules, null, false);
    }

    /// <summary>
    /// Create new rules.
    /// </summary>
    /// <param name="rules">The rules to create.</param>
    /// <param name="smtpEmailAddress">The SMTP address of the mailbox for which the operation should be performed on.</param>
    /// <returns>A response containing the new rules.</returns>
    public RuleOperationResponse CreateRule(IList<Rule> rules, string smtpEmailAddress)
    {
        return CreateRule(rules, smtpEmailAddress, false);
    }

    /// <summary>
    /// Create new rules.
    /// </summary>
    /// <param name="rules">The rules to create.</param>
    /// <param name="removeOutlookRuleBlob">True to remove the Outlook rule BLOB or false to keep it. The default value is False.</param>
    /// <returns>A response containing the new rules.</returns>
    public RuleOperationResponse CreateRule(IList<Rule> rules, bool removeOutlookRuleBlob)
    {
        return CreateRule(rules, null, removeOutlookRuleBlob);
    }

    /// <summary>
    /// Create new rules.
    /// </summary>
    /// <param name="rules">The rules to create.</param>
    /// <param name="smtpEmailAddress">The SMTP address of the mailbox for which the operation should be performed on.</param>
    /// <param name="removeOutlookRuleBlob">True to remove the Outlook rule BLOB or false to keep it. The default value is False.</param>
    /// <returns>A response containing the new rules.</returns>
    public RuleOperationResponse CreateRule(IList<Rule> rules, string smtpEmailAddress, bool removeOutlookRuleBlob)
    {
        // Creating a rule is the same UpdateInboxRules call with only the create list filled in.
        return UpdateRule(rules, null, null, smtpEmailAddress, removeOutlookRuleBlob);
    }

    /// <summary>
    /// Updates an existing rule.
    /// </summary>
    /// <param name="rule">The rule to update.</param>
    /// <returns>A response containing the updated rule.</returns>
    public RuleOperationResponse UpdateRule(Rule rule)
    {
        return UpdateRule(rule, null);
    }

    /// <summary>
    /// Updates an existing rule.
    /// </summary>
    /// <param name="rule">The rule to update.</param>
    /// <param name="smtpEmailAddress">The SMTP address of the mailbox for which the operation should be performed on.</param>
    /// <returns>A response containing the updated rule.</returns>
    public RuleOperationResponse UpdateRule(Rule rule, string smtpEmailAddress)
    {
        return UpdateRule(rule, smtpEmailAddress, false);
    }

    /// <summary>
    /// Updates an existing rule.
    /// </summary>
    /// <param name="rule">The rule to update.</param>
    /// <param name="removeOutlookRuleBlob">True to remove the Outlook rule BLOB or false to keep it. The default value is False.</param>
    /// <returns>A response containing the updated rule.</returns>
    public RuleOperationResponse UpdateRule(Rule rule, bool removeOutlookRuleBlob)
    {
        return UpdateRule(rule, null, removeOutlookRuleBlob);
    }

    /// <summary>
    /// Updates an existing rule.
    /// </summary>
    /// <param name="rule">The rule to update.</param>
    /// <param name="smtpEmailAddress">The SMTP address of the mailbox for which the operation should be performed on.</param>
    /// <param name="removeOutlookRuleBlob">True to remove the Outlook rule BLOB or false to keep it. The default value is False.</param>
    /// <returns>A response containing the updated rule.</returns>
    public RuleOperationResponse UpdateRule(Rule rule, string smtpEmailAddress, bool removeOutlookRuleBlob)
    {
        IList<Rule> rules = new List<Rule>();
        rules.Add(rule);

        return UpdateRule(rules, smtpEmailAddress, removeOutlookRuleBlob);
    }

    /// <summary>
    /// Updates multiple rules.
    /// </summary>
    /// <param name="rules">The rules to update.</param>
    /// <returns>A response containing the updated rules.</returns>
    public RuleOperationResponse UpdateRule(IList<Rule> rules)
    {
        return UpdateRule(rules, null);
    }

    /// <summary>
    /// Updates multiple rules.
    /// </summary>
    /// <param name="rules">The rules to update.</param>
    /// <param name="smtpEmailAddress">The SMTP address of the mailbox for which the operation should be performed on.</param>
    /// <returns>A response containing the updated rules.</returns>
    public RuleOperationResponse UpdateRule(IList<Rule> rules, string smtpEmailAddress)
    {
        return UpdateRule(rules, smtpEmailAddress, false);
    }

    /// <summary>
    /// Updates multiple rules.
    /// </summary>
    /// <param name="rules">The rules to update.</param>
    /// <param name="removeOutlookRuleBlob">True to remove the Outlook rule BLOB or false to keep it. The default value is False.</param>
    /// <returns>A response containing the updated rules.</returns>
    public RuleOperationResponse UpdateRule(IList<Rule> rules, bool removeOutlookRuleBlob)
    {
        return UpdateRule(rules, null, removeOutlookRuleBlob);
    }

    /// <summary>
    /// Updates multiple rules.
    /// </summary>
    /// <param name="rules">The rules to update.</param>
    /// <param name="smtpEmailAddress">The SMTP address of the mailbox for which the operation should be performed on.</param>
    /// <param name="removeOutlookRuleBlob">True to remove the Outlook rule BLOB or false to keep it. The default value is False.</param>
    /// <returns>A response containing the updated rules.</returns>
    public RuleOperationResponse UpdateRule(IList<Rule> rules, string smtpEmailAddress, bool removeOutlookRuleBlob)
    {
        // An update passes the rules in the second slot, so they are sent as SetRuleOperation
        // rather than create.
        return UpdateRule(null, rules, null, smtpEmailAddress, removeOutlookRuleBlob);
    }

    /// <summary>
    /// Deletes the specified rule.
    /// </summary>
    /// <param name="rule">The rule id.</param>
    /// <returns>A response confirming or not the operation was successful.</returns>
    public RuleOperationResponse DeleteRule(string rule)
    {
        return DeleteRule(rule, null);
    }

    /// <summary>
    /// Deletes the specified rule.
    /// </summary>
    /// <param name="ruleId">The rule id.</param>
    /// <param name="smtpEmailAddress">The SMTP address of the mailbox for which the operation should be performed on.</param>
    /// <returns>A response confirming or not the operation was successful.</returns>
    public RuleOperationResponse DeleteRule(string ruleId, string smtpEmailAddress)
    {
        return DeleteRule(ruleId, smtpEmailAddress, false);
    }

    /// <summary>
    /// Deletes the specified rule.
    /// </summary>
    /// <param name="ruleId">The rule id.</param>
    /// <param name="removeOutlookRuleBlob">True to remove the Outlook rule BLOB or false to keep it. The default value is False.</param>
    /// <returns>A response confirming or not the operation was successful.</returns>
    public RuleOperationResponse DeleteRule(string ruleId, bool removeOutlookRuleBlob)
    {
        return DeleteRule(ruleId, null, removeOutlookRuleBlob);
    }

    /// <summary>
    /// Deletes the specified rule.
    /// </summary>
    /// <param name="ruleId">The rule id.</param>
    /// <param name="smtpEmailAddress">The SMTP address of the mailbox for which the operation should be performed on.</param>
    /// <param name="removeOutlookRuleBlob">True to remove the Outlook rule BLOB or false to keep it. The default value is False.</param>
    /// <returns>A response confirming or not the operation was successful.</returns>
    public RuleOperationResponse DeleteRule(string ruleId, string smtpEmailAddress, bool removeOutlookRuleBlob)
    {
        IList<string> ruleIds = new List<string>();
        ruleIds.Add(ruleId);

        return DeleteRule(ruleIds, smtpEmailAddress, removeOutlookRuleBlob);
    }

    /// <summary>
    /// Deletes multiple rules.
    /// </summary>
    /// <param name="ruleIds">Rule ids.</param>
    /// <returns>A response confirming or not the operation was successful.</returns>
    public RuleOperationResponse DeleteRule(IList<string> ruleIds)
    {
        return DeleteRule(ruleIds, null);
    }

    /// <summary>
    /// Deletes multiple rules.
    /// </summary>
    /// <param name="ruleIds">Rule ids.</param>
    /// <param name="smtpEmailAddress">The SMTP address of the mailbox for which the operation should be performed on.</param>
    /// <returns>A response confirming or not the operation was successful.</returns>
    public RuleOperationResponse DeleteRule(IList<string> ruleIds, string smtpEmailAddress)
    {
        return DeleteRule(ruleIds, smtpEmailAddress, false);
    }

    /// <summary>
    /// Deletes multiple rules.
    /// </summary>
    /// <param name="ruleIds">Rule ids.</param>
    /// <param name="removeOutlookRuleBlob">True to remove the Outlook rule BLOB or false to keep it. The default value is False.</param>
    /// <returns>A response confirming or not the operation was successful.</returns>
    public RuleOperationResponse DeleteRule(IList<string> ruleIds, bool removeOutlookRuleBlob)
    {
        return DeleteRule(ruleIds, null, removeOutlookRuleBlob);
    }

    /// <summary>
    /// Deletes multiple rules.
    /// </summary>
    /// <param name="ruleIds">Rule ids.</param>
    /// <param name="smtpEmailAddress">The SMTP address of the mailbox for which the operation should be performed on.</param>
    /// <param name="removeOutlookRuleBlob">True to remove the Outlook rule BLOB or false to keep it. The default value is False.</param>
    /// <returns>A response confirming or not the operation was successful.</returns>
    public RuleOperationResponse DeleteRule(IList<string> ruleIds, string smtpEmailAddress, bool removeOutlookRuleBlob)
    {
        // A delete fills only the third slot, so only DeleteRuleOperation elements are sent.
        return UpdateRule(null, null, ruleIds, smtpEmailAddress, removeOutlookRuleBlob);
    }

    /// <summary>
    /// Updates, deletes and creates multiple rules.
    /// </summary>
    /// <param name="createRules">New rules to create.</param>
    /// <param name="updateRules">Rules to update.</param>
    /// <param name="ruleIds">Rule ids for deleting.</param>
    /// <returns>A response confirming or not the operations were successful.</returns>
    public RuleOperationResponse UpdateRule(IList<Rule> createRules, IList<Rule> updateRules, IList<string> ruleIds)
    {
        return UpdateRule(createRules, updateRules, ruleIds, null);
    }

    /// <summary>
    /// Updates, deletes and creates multiple rules.
    /// </summary>
    /// <param name="createRules">New rules to create.</param>
    /// <param name="updateRules">Rules to update.</param>
    /// <param name="ruleIds">Rule ids for deleting.</param>
    /// <param name="removeOutlookRuleBlob">True to remove the Outlook rule BLOB or false to keep it. The default value is False.</param>
    /// <returns>A response confirming or not the operations were successful.</returns>
    public RuleOperationResponse UpdateRule(IList<Rule> createRules, IList<Rule> updateRules, IList<string> ruleIds, bool removeOutlookRuleBlob)
    {
        return UpdateRule(createRules, updateRules, ruleIds, null, removeOutlookRuleBlob);
    }

    /// <summary>
    /// Updates, deletes and creates multiple rules.
    /// </summary>
    /// <param name="createRules">New rules to create.</param>
    /// <param name="updateRules">Rules to update.</param>
    /// <param name="ruleIds">Rule ids for deleting.</param>
    /// <param name="smtpEmailAddress">The SMTP address of the mailbox for which the operation should be performed on.</param>
    /// <returns>A response confirming or not the operations were successful.</returns>
    public RuleOperationResponse UpdateRule(IList<Rule> createRules, IList<Rule> updateRules, IList<string> ruleIds, string smtpEmailAddress)
    {
        return UpdateRule(createRules, updateRules, ruleIds, smtpEmailAddress, false);
    }

    /// <summary>
    /// Updates, deletes and creates multiple rules.
    /// </summary>
    /// <param name="createRules">New rules to create.</param>
    /// <param name="updateRules">Rules to update.</param>
    /// <param name="ruleIds">Rule ids for deleting.</param>
    /// <param name="smtpEmailAddress">The SMTP address of the mailbox for which the operation should be performed on.</param>
    /// <param name="removeOutlookRuleBlob">True to remove the Outlook rule BLOB or false to keep it. The default value is False.</param>
    /// <returns>A response confirming or not the operations were successful.</returns>
    public RuleOperationResponse UpdateRule(IList<Rule> createRules, IList<Rule> updateRules, IList<string> ruleIds, string smtpEmailAddress, bool removeOutlookRuleBlob)
    {
        return UpdateRuleImplementation(createRules, updateRules, ruleIds, smtpEmailAddress, removeOutlookRuleBlob);
    }

    private RuleOperationResponse UpdateRuleImplementation(IList<Rule> createRules, IList<Rule> updateRules, IList<string> ruleIds, string smtpEmailAddress, bool removeOutlookRuleBlob)
    {
        string soapRequest = "<UpdateInboxRules" + " xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\"" + " xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\"" + ">";

        // Without an address, the rules of the mailbox tied to the connection's credentials are
        // changed.
        if (smtpEmailAddress != null)
        {
            soapRequest += "<MailboxSmtpAddress>" + Util.EncodeEscapeCharacters(smtpEmailAddress) + "</MailboxSmtpAddress>";
        }

        // The flag is written only when it is true; false leaves the element out so the server
        // default applies.
        if (removeOutlookRuleBlob)
        {
            soapRequest += "<RemoveOutlookRuleBlob>true</RemoveOutlookRuleBlob>";
        }

        soapRequest += "<Operations>";

        // All creates are sent before updates, and updates before deletes, all within one request.
        if (createRules != null && createRules.Count > 0)
        {
            for (int i = 0; i < createRules.Count; i++)
            {
                soapRequest += "<t:CreateRuleOperation>";
                soapRequest += createRules[i].ToXml();
                soapRequest += "</t:CreateRuleOperation>";
            }
        }

        if (updateRules != null && updateRules.Count > 0)
        {
            for (int i = 0; i < updateRules.Count; i++)
            {
                soapRequest += "<t:SetRuleOperation>";
                soapRequest += updateRules[i].ToXml();
                soapRequest += "</t:SetRuleOperation>";
            }
        }

        if (ruleIds != null && ruleIds.Count > 0)
        {
            for (int i = 0; i < ruleIds.Count; i++)
            {
                soapRequest += "<t:DeleteRuleOperation>";
                // Rule ids are placed into the XML without escaping, unlike the SMTP address
                // above.
                soapRequest += "<t:RuleId>" + ruleIds[i] + "</t:RuleId>";
                soapRequest += "</t:DeleteRuleOperation>";
            }
        }

        soapRequest += "</Operations>";

        soapRequest += "</UpdateInboxRules>";

        RuleOperationResponse ruleResponse;

        try
        {
            using (HttpResponse r = SendRequest(soapRequest))
            {
                using (Stream responseStream = r.GetResponseStream())
                {
                    ruleResponse = new RuleOperationResponse(responseStream);
                }
            }
        }
        catch (WebException e)
        {
            throw ParseWebException(e, soapRequest);
        }
        catch (Exception)
        {
            throw;
        }

        // One error class covers the whole batch of rule operations, so a failure throws and no
        // partial result is returned.
        if (ruleResponse.ResponseClass == ResponseClass.Error)
        {
            string responseCode = EnumUtil.ParseResponseCode(ruleResponse.ResponseCode);
            string message = ruleResponse.Message;
            string xmlMessage = ruleResponse.XmlMessage;
            ServerVersionInfo serverVersion = ruleResponse.ServerVersionInfo;

            throw new ServiceRequestException(responseCode, message, xmlMessage, soapRequest, serverVersion);
        }

        return ruleResponse;
    }

    /// <summary>
    /// Gets discovery search configuration
    /// </summary>
    /// <param name="searchFilter">A range of SMTP email addresses</param>
    /// <returns>A response containing discovery searches.</returns>
    public GetDiscoverySearchConfigurationResponse GetDiscoverySearchConfiguration(string searchFilter)
    {
        return GetDiscoverySearchConfiguration(searchFilter, false, false);
    }

    /// <summary>
    /// Gets discovery search configuration
    /// </summary>
    /// <param name="searchFilter">A range of SMTP email addresses</param>
    /// <param name="expandGroupMembership">True to get DGs and their members</param>
    /// <returns>A response containing discovery searches.</returns>
    public GetDiscoverySearchConfigurationResponse GetDiscoverySearchConfiguration(string searchFilter, bool expandGroupMembership)
    {
        return GetDiscoverySearchConfiguration(searchFilter, expandGroupMembership, false);
    }

    /// <summary>
    /// Gets discovery search configuration
    /// </summary>
    /// <param name="searchFilter">A range of SMTP email addresses</param>
    /// <param name="expandGroupMembership">True to get DGs and their members</param>
    /// <param name="inPlaceHoldConfigurationOnly">True to only return in-place hold search configurations</param>
    /// <returns>A response containing discovery searches.</returns>
    public GetDiscoverySearchConfigurationResponse GetDiscoverySearchConfiguration(string searchFilter, bool expandGroupMembership, bool inPlaceHoldConfigurationOnly)
    {
        return GetDiscoverySearchConfigurationImplementation(searchFilter, expandGroupMembership, inPlaceHoldConfigurationOnly);
    }

    /// <summary>
    /// The public searchFilter argument arrives here as searchId and is sent in a SearchId element.
    /// </summary>
    private GetDiscoverySearchConfigurationResponse GetDiscoverySearchConfigurationImplementation(string searchId, bool expandGroupMembership, bool inPlaceHoldConfigurationOnly)
    {
        string soapRequest = "<GetDiscoverySearchConfiguration" + " xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\"" + " xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\"" + ">";

        // Null leaves SearchId out of the request, so no search id is sent at all.
        if (searchId != null)
        {
            soapRequest += "<SearchId>" + Util.EncodeEscapeCharacters(searchId) + "</SearchId>";
        }

        if (expandGroupMembership)
        {
            soapRequest += "<ExpandGroupMembership>true</ExpandGroupMembership>";
        }

        if (inPlaceHoldConfigurationOnly)
        {
            soapRequest += "<InPlaceHoldConfigurationOnly>true</InPlaceHoldConfigurationOnly>";
        }

        soapRequest += "</GetDiscoverySearchConfiguration>";

        GetDiscoverySearchConfigurationResponse discoverySearchConfigurationResponse;

        try
        {
            using (HttpResponse r = SendRequest(soapRequest))
            {
                using (Stream responseStream = r.GetResponseStream())
                {
                    discoverySearchConfigurationResponse = new GetDiscoverySearchConfigurationResponse(responseStream);
                }
            }
        }
        catch (WebException e)
        {
            throw ParseWebException(e, soapRequest);
        }
        catch (Exception)
        {
            throw;
        }

        if (discoverySearchConfigurationResponse.ResponseClass == ResponseClass.Error)
        {
            string responseCode = EnumUtil.ParseResponseCode(discoverySearchConfigurationResponse.ResponseCode);
            string message = discoverySearchConfigurationResponse.Message;
            string xmlMessage = discoverySearchConfigurationResponse.XmlMessage;
            ServerVersionInfo serverVersion = discoverySearchConfigurationResponse.ServerVersionInfo;

            throw new ServiceRequestException(responseCode, message, xmlMessage, soapRequest, serverVersion);
        }

        return discoverySearchConfigurationResponse;
    }

    /// <summary>
    /// Gets searchable mailboxes.
    /// </summary>
    /// <param name="searchFilter">A range of SMTP email addresses to resolve</param>
    /// <returns>A response containing searchable mailboxes.</returns>
    public GetSearchableMailboxesResponse GetSearchableMailboxes(string searchFilter)
    {
        return GetSearchableMailboxes(searchFilter, false);
    }

    /// <summary>
    /// Gets searchable mailboxes.
    /// </summary>
    /// <param name="searchFilter">A range of SMTP email addresses to resolve.</param>
    /// <param name="expandGroupMembership">True to get DGs and their members</param>
    /// <returns>A response containing searchable mailboxes.</returns>
    public GetSearchableMailboxesResponse GetSearchableMailboxes(string searchFilter, bool expandGroupMembership)
    {
        return GetSearchableMailboxesImplementation(searchFilter, expandGroupMembership);
    }

    private GetSearchableMailboxesResponse GetSearchableMailboxesImplementation(string searchFilter, bool expandGroupMembership)
    {
        string soapRequest = "<GetSearchableMailboxes" + " xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\"" + " xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\"" + ">";

        // Null sends no filter, so the request has no filter.
        if (searchFilter != null)
        {
            soapRequest += "<SearchFilter>" + Util.EncodeEscapeCharacters(searchFilter) + "</SearchFilter>";
        }

        if (expandGroupMembership)
        {
            soapRequest += "<ExpandGroupMembership>true</ExpandGroupMembership>";
        }

        soapRequest += "</GetSearchableMailboxes>";

        GetSearchableMailboxesResponse getSearchableMailboxesResponse;

        try
        {
            using (HttpResponse r = SendRequest(soapRequest))
            {
                using (Stream responseStream = r.GetResponseStream())
                {
                    getSearchableMailboxesResponse = new GetSearchableMailboxesResponse(responseStream);
                }
            }
        }
        catch (WebException e)
        {
            throw ParseWebException(e, soapRequest);
        }
        catch (Exception)
        {
            throw;
        }

        if (getSearchableMailboxesResponse.ResponseClass == ResponseClass.Error)
        {
            string responseCode = EnumUtil.ParseResponseCode(getSearchableMailboxesResponse.ResponseCode);
            string message = getSearchableMailboxesResponse.Message;
            string xmlMessage = getSearchableMailboxesResponse.XmlMessage;
            ServerVersionInfo serverVersion = getSearchableMailboxesResponse.ServerVersionInfo;

            throw new ServiceRequestException(responseCode, message, xmlMessage, soapRequest, serverVersion);
        }

        return getSearchableMailboxesResponse;
    }

    /// <summary>
    /// Search for messages in a specified set of mailboxes and copies those messages into the specified discovery search folder.
    /// </summary>
    /// <param name="mailboxQuery">MailboxQuery</param>
    /// <returns>SearchMailboxesResponse</returns>
    public SearchMailboxesResponse SearchMailboxes(MailboxQuery mailboxQuery)
    {
        // By default, only previews are returned and nothing is copied.
        return SearchMailboxes(mailboxQuery, SearchResultType.PreviewOnly);
    }

    /// <summary>
    /// Search for messages in a specified set of mailboxes and copies those messages into the specified discovery search folder.
    /// </summary>
    /// <param name="mailboxQuery">MailboxQuery</param>
    /// <param name="resultType">Search result type</param>
    /// <returns>SearchMailboxesResponse</returns>
    public SearchMailboxesResponse SearchMailboxes(MailboxQuery mailboxQuery, SearchResultType resultType)
    {
        return SearchMailboxes(mailboxQuery, resultType, null);
    }

    /// <summary>
    /// Search for messages in a specified set of mailboxes and copies those messages into the specified discovery search folder.
    /// </summary>
    /// <param name="mailboxQuery">MailboxQuery</param>
    /// <param name="resultType">Search result type</param>
    /// <param name="itemShape">Preview item shape with additional properties</param>
    /// <returns>SearchMailboxesResponse</returns>
    public SearchMailboxesResponse SearchMailboxes(MailboxQuery mailboxQuery, SearchResultType resultType, PreviewItemShape itemShape)
    {
        return SearchMailboxes(mailboxQuery, resultType, itemShape, null);
    }

    /// <summary>
    /// Search for messages in a specified set of mailboxes and copies those messages into the specified discovery search folder.
    /// </summary>
    /// <param name="mailboxQuery">MailboxQuery</param>
    /// <param name="resultType">Search result type</param>
    /// <param name="itemShape">Preview item shape with additional properties</param>
    /// <param name="propertyOrder">Sorting order</param>
    /// <returns>SearchMailboxesResponse</returns>
    public SearchMailboxesResponse SearchMailboxes(MailboxQuery mailboxQuery, SearchResultType resultType, PreviewItemShape itemShape, IList<PropertyOrder> propertyOrder)
    {
        return SearchMailboxes(mailboxQuery, resultType, itemShape, propertyOrder, null);
    }

    /// <summary>
    /// Search for messages in a specified set of mailboxes and copies those messages into the specified discovery search folder.
    /// </summary>
    /// <param name="mailboxQuery">MailboxQuery</param>
    /// <param name="resultType">Search result type</param>
    /// <param name="itemShape">Preview item shape with additional properties</param>
    /// <param name="propertyOrder">Sorting order</param>
    /// <param name="language">Search language</param>
    /// <returns>SearchMailboxesResponse</returns>
    public SearchMailboxesResponse SearchMailboxes(MailboxQuery mailboxQuery, SearchResultType resultType, PreviewItemShape itemShape, IList<PropertyOrder> propertyOrder, string language)
    {
        return SearchMailboxes(mailboxQuery, resultType, itemShape, propertyOrder, language, false);
    }
}
