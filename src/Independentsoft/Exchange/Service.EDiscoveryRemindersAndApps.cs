/*
 * Builds Exchange Web Services SOAP request bodies as strings and sends them. The operations cover
 * eDiscovery mailbox search, non-indexable item details and statistics, reminders, user photos,
 * retention policy tags, app install, uninstall and disable, app manifests, the marketplace URL
 * and client access tokens. Each public overload fills in defaults and calls the next overload,
 * and every chain ends in one private Implementation method. That method appends child elements by
 * string concatenation, sends the body with SendRequest, and parses the response stream into a
 * typed response. A WebException is rethrown through ParseWebException, and a parsed response
 * whose ResponseClass is Error is thrown as ServiceRequestException. Sentinel defaults (-1 for
 * counts, null for strings, DateTime.MinValue for times, None for most enums) mean the matching
 * element is left out of the body.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using Rebex.Net;

namespace Independentsoft.Exchange
{
  public partial class Service
  {
    /// <summary>
    /// Single-query overload that sends no PageSize element, because it passes -1, the value the
    /// builder treats as "not set".
    /// </summary>
    public SearchMailboxesResponse SearchMailboxes(MailboxQuery mailboxQuery, SearchResultType resultType, PreviewItemShape itemShape, IList<PropertyOrder> propertyOrder, String language, Boolean deduplication)
    {
      // -1 fails the builder's pageSize > -1 test, so no PageSize is written and the server's own
      // paging applies.
      return SearchMailboxes(mailboxQuery, resultType, itemShape, propertyOrder, language, deduplication, -1);
    }

    public SearchMailboxesResponse SearchMailboxes(MailboxQuery mailboxQuery, SearchResultType resultType, PreviewItemShape itemShape, IList<PropertyOrder> propertyOrder, String language, Boolean deduplication, Int32 pageSize)
    {
      // A null page reference makes the builder skip the PageItemReference element.
      return SearchMailboxes(mailboxQuery, resultType, itemShape, propertyOrder, language, deduplication, pageSize, null);
    }

    public SearchMailboxesResponse SearchMailboxes(MailboxQuery mailboxQuery, SearchResultType resultType, PreviewItemShape itemShape, IList<PropertyOrder> propertyOrder, String language, Boolean deduplication, Int32 pageSize, String pageItemReference)
    {
      // SearchPageDirection.None is the one direction value the builder leaves out of the body.
      return SearchMailboxes(mailboxQuery, resultType, itemShape, propertyOrder, language, deduplication, pageSize, pageItemReference, SearchPageDirection.None);
    }

    /// <summary>
    /// Every single-query overload ends here, where the query is moved into the list-based path so
    /// both shapes build the same XML.
    /// </summary>
    public SearchMailboxesResponse SearchMailboxes(MailboxQuery mailboxQuery, SearchResultType resultType, PreviewItemShape itemShape, IList<PropertyOrder> propertyOrder, String language, Boolean deduplication, Int32 pageSize, String pageItemReference, SearchPageDirection pageDirection)
    {
      // A null mailboxQuery is still added, so the list has one element and that element's ToXml
      // call is reached while the body is built.
      IList<MailboxQuery> mailboxQueries = new List<MailboxQuery>();
      mailboxQueries.Add(mailboxQuery);

      return SearchMailboxes(mailboxQueries, resultType, itemShape, propertyOrder, language, deduplication, pageSize, pageItemReference, pageDirection);
    }

    /// <summary>
    /// The shortest list overload asks for PreviewOnly results, with no shape, sort, language or
    /// paging.
    /// </summary>
    public SearchMailboxesResponse SearchMailboxes(IList<MailboxQuery> mailboxQueries)
    {
       return SearchMailboxes(mailboxQueries, SearchResultType.PreviewOnly);
    }

    public SearchMailboxesResponse SearchMailboxes(IList<MailboxQuery> mailboxQueries, SearchResultType resultType)
    {
      // A null itemShape leaves out PreviewItemResponseShape.
      return SearchMailboxes(mailboxQueries, resultType, null);
    }

    public SearchMailboxesResponse SearchMailboxes(IList<MailboxQuery> mailboxQueries, SearchResultType resultType, PreviewItemShape itemShape)
    {
      // A null propertyOrder leaves out SortBy.
      return SearchMailboxes(mailboxQueries, resultType, itemShape, null);
    }

    public SearchMailboxesResponse SearchMailboxes(IList<MailboxQuery> mailboxQueries, SearchResultType resultType, PreviewItemShape itemShape, IList<PropertyOrder> propertyOrder)
    {
      // A null language leaves out the Language element.
      return SearchMailboxes(mailboxQueries, resultType, itemShape, propertyOrder, null);
    }

    public SearchMailboxesResponse SearchMailboxes(IList<MailboxQuery> mailboxQueries, SearchResultType resultType, PreviewItemShape itemShape, IList<PropertyOrder> propertyOrder, String language)
    {
      // false is the default because the builder only ever writes Deduplication as true; false and
      // absent send the same body.
      return SearchMailboxes(mailboxQueries, resultType, itemShape, propertyOrder, language, false);
    }

    public SearchMailboxesResponse SearchMailboxes(IList<MailboxQuery> mailboxQueries, SearchResultType resultType, PreviewItemShape itemShape, IList<PropertyOrder> propertyOrder, String language, Boolean deduplication)
    {
      return SearchMailboxes(mailboxQueries, resultType, itemShape, propertyOrder, language, deduplication, -1);
    }

    public SearchMailboxesResponse SearchMailboxes(IList<MailboxQuery> mailboxQueries, SearchResultType resultType, PreviewItemShape itemShape, IList<PropertyOrder> propertyOrder, String language, Boolean deduplication, Int32 pageSize)
    {
      return SearchMailboxes(mailboxQueries, resultType, itemShape, propertyOrder, language, deduplication, pageSize, null);
    }

    public SearchMailboxesResponse SearchMailboxes(IList<MailboxQuery> mailboxQueries, SearchResultType resultType, PreviewItemShape itemShape, IList<PropertyOrder> propertyOrder, String language, Boolean deduplication, Int32 pageSize, String pageItemReference)
    {
      return SearchMailboxes(mailboxQueries, resultType, itemShape, propertyOrder, language, deduplication, pageSize, pageItemReference, SearchPageDirection.None);
    }

    public SearchMailboxesResponse SearchMailboxes(IList<MailboxQuery> mailboxQueries, SearchResultType resultType, PreviewItemShape itemShape, IList<PropertyOrder> propertyOrder, String language, Boolean deduplication, Int32 pageSize, String pageItemReference, SearchPageDirection pageDirection)
    {
      // Public entry for the full parameter set; all SearchMailboxes overloads reach the builder
      // through this call.
      return SearchMailboxesImplementation(mailboxQueries, resultType, itemShape, propertyOrder, language, deduplication, pageSize, pageItemReference, pageDirection);
    }

    /// <summary>
    /// Builds the SearchMailboxes body in a fixed element order: SearchQueries, ResultType,
    /// PreviewItemResponseShape, SortBy, Language, Deduplication, PageSize, PageItemReference,
    /// PageDirection. Only ResultType is unconditional. The response is parsed, and a response of
    /// class Error is thrown instead of returned.
    /// </summary>
    private SearchMailboxesResponse SearchMailboxesImplementation(IList<MailboxQuery> mailboxQueries, SearchResultType resultType, PreviewItemShape itemShape, IList<PropertyOrder> propertyOrder, String language, Boolean deduplication, Int32 pageSize, String pageItemReference, SearchPageDirection pageDirection)
    {
      // The default namespace is the messages schema, and the t prefix is bound to the types
      // schema for child elements that use it.
      String xml = "<SearchMailboxes xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\" xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">";

      // A null or empty list leaves out SearchQueries entirely rather than sending an empty
      // wrapper.
      if (mailboxQueries != null && mailboxQueries.Count > 0)
      {
        xml += "<SearchQueries>";

        for (int i = 0; i < mailboxQueries.Count; i++)
        {
          // Each query's ToXml output is appended as-is with no escaping, so it must already be
          // well-formed markup.
          xml += mailboxQueries[i].ToXml();
        }

        xml += "</SearchQueries>";
      }

      // ResultType is always sent, converted from the enum to its wire text by
      // EnumUtil.ParseSearchResultType.
      xml += "<ResultType>" + EnumUtil.ParseSearchResultType(resultType) + "</ResultType>";

      if (itemShape != null)
      {
        // The shape's ToString output goes in unescaped, so it becomes markup inside the element
        // rather than text.
        xml += "<PreviewItemResponseShape>" + itemShape.ToString() + "</PreviewItemResponseShape>";
      }

      // An empty list is treated like null, so no empty SortBy is sent.
      if (propertyOrder != null && propertyOrder.Count > 0)
      {
        xml += "<SortBy>";

        for (int i = 0; i < propertyOrder.Count; i++)
        {
          // Each PropertyOrder's ToString output is concatenated unescaped, in list order, so list
          // order becomes sort-key order.
          xml += propertyOrder[i].ToString();
        }

        xml += "</SortBy>";
      }

      if (language != null)
      {
        // The language is free text inside element content, so it goes through
        // Util.EncodeEscapeCharacters before concatenation.
        xml += "<Language>" + Util.EncodeEscapeCharacters(language) + "</Language>";
      }

      if (deduplication)
      {
        xml += "<Deduplication>true</Deduplication>";
      }

      // Any value from 0 up is written; for example, 50 gives <PageSize>50</PageSize>, and -1 or
      // any other negative number writes nothing.
      if (pageSize > -1)
      {
        xml += "<PageSize>" + pageSize.ToString() + "</PageSize>";
      }

      if (pageItemReference != null)
      {
        // The page reference comes from an earlier response and is escaped like other caller text
        // before it is embedded.
        xml += "<PageItemReference>" + Util.EncodeEscapeCharacters(pageItemReference) + "</PageItemReference>";
      }

      if (pageDirection != SearchPageDirection.None)
      {
        xml += "<PageDirection>" + EnumUtil.ParseSearchPageDirection(pageDirection) + "</PageDirection>";
      }

      xml += "</SearchMailboxes>";


      // Declared outside the try so the error check after the try can read it; every path through
      // the try either assigns it or throws.
      SearchMailboxesResponse response;

      try
      {
        // The nested using blocks close the stream and HTTP response even when parsing throws.
        using (HttpResponse webResponse = SendRequest(xml))
        {
          using (Stream stream = webResponse.GetResponseStream())
          {
             // The response is parsed while the stream is still open; the typed object must finish
             // reading before the using block disposes the stream.
             response = new SearchMailboxesResponse(stream);
          }
        }
      }
      catch (WebException e)
      {
        // Transport failures are not passed on raw: ParseWebException receives the exception and
        // the sent XML, and whatever it returns is thrown.
        throw ParseWebException(e, xml);
      }
      catch (Exception)
      {
        // Any other exception, including parse failures, is rethrown with its original stack
        // trace.
        throw;
      }

      // Only ResponseClass.Error throws; any other class is returned to the caller as a normal
      // result.
      if (response.ResponseClass == ResponseClass.Error)
      {
        // The response code enum is turned back into its text form for the exception, together
        // with message, raw XML and server version.
        String responseCode = EnumUtil.ParseResponseCode(response.ResponseCode);
        String message = response.Message;
        String xmlMessage = response.XmlMessage;
        ServerVersionInfo versionInfo = response.ServerVersionInfo;
        // The request XML is passed along so the exception holds both what was sent and what came
        // back.
        throw new ServiceRequestException(responseCode, message, xmlMessage, xml, versionInfo);
      }

      return response;
    }

    /// <summary>
    /// Single-mailbox overload with no paging; -1 keeps PageSize out of the body.
    /// </summary>
    public GetNonIndexableItemDetailsResponse GetNonIndexableItemDetails(String mailbox)
    {
      return GetNonIndexableItemDetails(mailbox, -1);
    }

    public GetNonIndexableItemDetailsResponse GetNonIndexableItemDetails(String mailbox, Int32 pageSize)
    {
      return GetNonIndexableItemDetails(mailbox, pageSize, null);
    }

    public GetNonIndexableItemDetailsResponse GetNonIndexableItemDetails(String mailbox, Int32 pageSize, String pageItemReference)
    {
      return GetNonIndexableItemDetails(mailbox, pageSize, pageItemReference, SearchPageDirection.None);
    }

    public GetNonIndexableItemDetailsResponse GetNonIndexableItemDetails(String mailbox, Int32 pageSize, String pageItemReference, SearchPageDirection pageDirection)
    {
      // false is the default because SearchArchiveOnly is written only when true.
      return GetNonIndexableItemDetails(mailbox, pageSize, pageItemReference, pageDirection, false);
    }

    public GetNonIndexableItemDetailsResponse GetNonIndexableItemDetails(String mailbox, Int32 pageSize, String pageItemReference, SearchPageDirection pageDirection, Boolean searchArchiveOnly)
    {
      // The single mailbox string is wrapped in a one-element list; a null string is added as an
      // element rather than skipped.
      IList<String> mailboxes = new List<String>();
      mailboxes.Add(mailbox);

      return GetNonIndexableItemDetails(mailboxes, pageSize, pageItemReference, pageDirection, searchArchiveOnly);
    }

    public GetNonIndexableItemDetailsResponse GetNonIndexableItemDetails(IList<String> mailboxes)
    {
      return GetNonIndexableItemDetails(mailboxes, -1);
    }

    public GetNonIndexableItemDetailsResponse GetNonIndexableItemDetails(IList<String> mailboxes, Int32 pageSize)
    {
      return GetNonIndexableItemDetails(mailboxes, pageSize, null);
    }

    public GetNonIndexableItemDetailsResponse GetNonIndexableItemDetails(IList<String> mailboxes, Int32 pageSize, String pageItemReference)
    {
      return GetNonIndexableItemDetails(mailboxes, pageSize, pageItemReference, SearchPageDirection.None);
    }

    public GetNonIndexableItemDetailsResponse GetNonIndexableItemDetails(IList<String> mailboxes, Int32 pageSize, String pageItemReference, SearchPageDirection pageDirection)
    {
      return GetNonIndexableItemDetails(mailboxes, pageSize, pageItemReference, pageDirection, false);
    }

    /// <summary>
    /// Public entry for the full set; every GetNonIndexableItemDetails overload reaches the builder
    /// through here.
    /// </summary>
    public GetNonIndexableItemDetailsResponse GetNonIndexableItemDetails(IList<String> mailboxes, Int32 pageSize, String pageItemReference, SearchPageDirection pageDirection, Boolean searchArchiveOnly)
    {
      return GetNonIndexableItemDetailsImplementation(mailboxes, pageSize, pageItemReference, pageDirection, searchArchiveOnly);
    }

    /// <summary>
    /// Builds the GetNonIndexableItemDetails body in the order Mailboxes, PageSize,
    /// PageItemReference, PageDirection, SearchArchiveOnly. It then sends, parses and checks the
    /// response the same way as the mailbox search.
    /// </summary>
    private GetNonIndexableItemDetailsResponse GetNonIndexableItemDetailsImplementation(IList<String> mailboxes, Int32 pageSize, String pageItemReference, SearchPageDirection pageDirection, Boolean searchArchiveOnly)
    {
      String xml = "<GetNonIndexableItemDetails xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\" xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">";

      // A null or empty list leaves out the Mailboxes wrapper.
      if (mailboxes != null && mailboxes.Count > 0)
      {
        xml += "<Mailboxes>";

        for (int i = 0; i < mailboxes.Count; i++)
        {
          // Each mailbox string is escaped and wrapped in a t:LegacyDN element in the types
          // namespace, one element per list entry, in list order.
          xml += "<t:LegacyDN>" + Util.EncodeEscapeCharacters(mailboxes[i]) + "</t:LegacyDN>";
        }

        xml += "</Mailboxes>";
      }

      // Same paging rule as the search: 0 or more is written, -1 means the element is absent.
      if (pageSize > -1)
      {
        xml += "<PageSize>" + pageSize.ToString() + "</PageSize>";
      }

      if (pageItemReference != null)
      {
        xml += "<PageItemReference>" + Util.EncodeEscapeCharacters(pageItemReference) + "</PageItemReference>";
      }

      if (pageDirection != SearchPageDirection.None)
      {
        xml += "<PageDirection>" + EnumUtil.ParseSearchPageDirection(pageDirection) + "</PageDirection>";
      }

      // Only true is sent; there is no way to send an explicit false.
      if (searchArchiveOnly)
      {
        xml += "<SearchArchiveOnly>true</SearchArchiveOnly>";
      }

      xml += "</GetNonIndexableItemDetails>";
      
      GetNonIndexableItemDetailsResponse response;

      try
      {
        using (HttpResponse webResponse = SendRequest(xml))
        {
          using (Stream stream = webResponse.GetResponseStream())
          {
            response = new GetNonIndexableItemDetailsResponse(stream);
          }
        }
      }
      catch (WebException e)
      {
        throw ParseWebException(e, xml);
      }
      catch (Exception)
      {
        throw;
      }

      if (response.ResponseClass == ResponseClass.Error)
      {
        String responseCode = EnumUtil.ParseResponseCode(response.ResponseCode);
        String message = response.Message;
        String xmlMessage = response.XmlMessage;
        ServerVersionInfo versionInfo = response.ServerVersionInfo;
        throw new ServiceRequestException(responseCode, message, xmlMessage, xml, versionInfo);
      }

      return response;
    }

    /// <summary>
    /// Single-mailbox statistics request with archive-only off.
    /// </summary>
    public GetNonIndexableItemStatisticsResponse GetNonIndexableItemStatistics(String mailbox)
    {
      return GetNonIndexableItemStatistics(mailbox, false);
    }

    public GetNonIndexableItemStatisticsResponse GetNonIndexableItemStatistics(String mailbox, Boolean searchArchiveOnly)
    {
      // The single mailbox is wrapped in a list so the statistics path has one builder for both
      // shapes.
      IList<String> mailboxes = new List<String>();
      mailboxes.Add(mailbox);

      return GetNonIndexableItemStatistics(mailboxes, searchArchiveOnly);
    }

    public GetNonIndexableItemStatisticsResponse GetNonIndexableItemStatistics(IList<String> mailboxes)
    {
      return GetNonIndexableItemStatistics(mailboxes, false);
    }

    public GetNonIndexableItemStatisticsResponse GetNonIndexableItemStatistics(IList<String> mailboxes, Boolean searchArchiveOnly)
    {
      return GetNonIndexableItemStatisticsImplementation(mailboxes, searchArchiveOnly);
    }

    /// <summary>
    /// Builds GetNonIndexableItemStatistics with only Mailboxes and the optional SearchArchiveOnly
    /// flag; it has no paging elements, unlike the details request.
    /// </summary>
    private GetNonIndexableItemStatisticsResponse GetNonIndexableItemStatisticsImplementation(IList<String> mailboxes, Boolean searchArchiveOnly)
    {
      String xml = "<GetNonIndexableItemStatistics xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\" xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">";

      if (mailboxes != null && mailboxes.Count > 0)
      {
        xml += "<Mailboxes>";

        for (int i = 0; i < mailboxes.Count; i++)
        {
          // Each mailbox is escaped and sent as a t:LegacyDN entry, the same encoding the details
          // request uses.
          xml += "<t:LegacyDN>" + Util.EncodeEscapeCharacters(mailboxes[i]) + "</t:LegacyDN>";
        }

        xml += "</Mailboxes>";
      }

      if (searchArchiveOnly)
      {
        xml += "<SearchArchiveOnly>true</SearchArchiveOnly>";
      }

      xml += "</GetNonIndexableItemStatistics>";

      GetNonIndexableItemStatisticsResponse response;

      try
      {
        using (HttpResponse webResponse = SendRequest(xml))
        {
          using (Stream stream = webResponse.GetResponseStream())
          {
            response = new GetNonIndexableItemStatisticsResponse(stream);
          }
        }
      }
      catch (WebException e)
      {
        throw ParseWebException(e, xml);
      }
      catch (Exception)
      {
        throw;
      }

      if (response.ResponseClass == ResponseClass.Error)
      {
        String responseCode = EnumUtil.ParseResponseCode(response.ResponseCode);
        String message = response.Message;
        String xmlMessage = response.XmlMessage;
        ServerVersionInfo versionInfo = response.ServerVersionInfo;
        throw new ServiceRequestException(responseCode, message, xmlMessage, xml, versionInfo);
      }

      return response;
    }

    /// <summary>
    /// With both times at DateTime.MinValue and type All, the body holds only ReminderType, because
    /// MinValue times and -1 max items are left out.
    /// </summary>
    public GetRemindersResponse GetReminders()
    {
      return GetReminders(DateTime.MinValue, DateTime.MinValue, ReminderType.All);
    }

    /// <summary>
    /// DateTime.MinValue for both bounds means no time window is sent, only the chosen type.
    /// </summary>
    public GetRemindersResponse GetReminders(ReminderType reminderType)
    {
      return GetReminders(DateTime.MinValue, DateTime.MinValue, reminderType);
    }

    public GetRemindersResponse GetReminders(DateTime beginTime, DateTime endTime)
    {
      return GetReminders(beginTime, endTime, ReminderType.All);
    }

    public GetRemindersResponse GetReminders(DateTime beginTime, DateTime endTime, ReminderType reminderType)
    {
      // -1 means no MaxItems element.
      return GetReminders(beginTime, endTime, reminderType, -1);
    }

    /// <summary>
    /// This overload fixes the type at All while letting the caller limit the count.
    /// </summary>
    public GetRemindersResponse GetReminders(DateTime beginTime, DateTime endTime, Int32 maxItems)
    {
      return GetReminders(beginTime, endTime, ReminderType.All, maxItems);
    }

    public GetRemindersResponse GetReminders(DateTime beginTime, DateTime endTime, ReminderType reminderType, Int32 maxItems)
    {
      return GetRemindersImplementation(beginTime, endTime, reminderType, maxItems);
    }

    /// <summary>
    /// Builds GetReminders in the order BeginTime, EndTime, MaxItems, ReminderType. Each bound is
    /// optional on its own, so a request may carry just one side of the window.
    /// </summary>
    private GetRemindersResponse GetRemindersImplementation(DateTime beginTime, DateTime endTime, ReminderType reminderType, Int32 maxItems)
    {
      String xml = "<GetReminders xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\" xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">";

      // CompareTo > 0 skips only the exact MinValue; any later value, however early, is written.
      if (beginTime.CompareTo(DateTime.MinValue) > 0)
      {
        // The time is converted to UTC and written with milliseconds and a Z suffix using the
        // invariant culture. For example, a UTC time of 14:05:30.250 becomes T14:05:30.250Z after
        // the date part. A value of kind Unspecified is treated as local time by ToUniversalTime
        // and shifted.
        xml += "<BeginTime>" + beginTime.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture) + "</BeginTime>";
      }

      // EndTime follows the same MinValue test and UTC formatting as BeginTime, with no check that
      // it falls after BeginTime.
      if (endTime.CompareTo(DateTime.MinValue) > 0)
      {
        xml += "<EndTime>" + endTime.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture) + "</EndTime>";
      }

      // 0 is written as <MaxItems>0</MaxItems>; only negative numbers leave the element out.
      if (maxItems > -1)
      {
        xml += "<MaxItems>" + maxItems.ToString() + "</MaxItems>";
      }

      // None is the only type left out; All, the overload default, is always written.
      if (reminderType != ReminderType.None)
      {
        xml += "<ReminderType>" + EnumUtil.ParseReminderType(reminderType) + "</ReminderType>";
      }

      xml += "</GetReminders>";


      GetRemindersResponse response;
      
      try
      {
        using (HttpResponse webResponse = SendRequest(xml))
        {
          using (Stream stream = webResponse.GetResponseStream())
          {
             response = new GetRemindersResponse(stream);
          }
        }
      }
      catch (WebException e)
      {
        throw ParseWebException(e, xml);
      }
      catch (Exception)
      {
        throw;
      }

      if (response.ResponseClass == ResponseClass.Error)
      {
        String responseCode = EnumUtil.ParseResponseCode(response.ResponseCode);
        String message = response.Message;
        String xmlMessage = response.XmlMessage;
        ServerVersionInfo versionInfo = response.ServerVersionInfo;
        throw new ServiceRequestException(responseCode, message, xmlMessage, xml, versionInfo);
      }

      return response;
    }

    /// <summary>
    /// Builds one ReminderItemAction from the item id and action type and sends it as a one-entry
    /// batch.
    /// </summary>
    public PerformReminderActionResponse PerformReminderAction(ItemId ItemId, ReminderActionType type)
    {
      ReminderItemAction reminderItemAction = new ReminderItemAction(ItemId, type);

      return PerformReminderAction(reminderItemAction);
    }

    /// <summary>
    /// Same as the two-argument form, but the action also carries a new reminder time.
    /// </summary>
    public PerformReminderActionResponse PerformReminderAction(ItemId ItemId, ReminderActionType type, DateTime newReminderTime)
    {
      ReminderItemAction reminderItemAction = new ReminderItemAction(ItemId, type, newReminderTime);

      return PerformReminderAction(reminderItemAction);
    }

    public PerformReminderActionResponse PerformReminderAction(ReminderItemAction reminderItemAction)
    {
      // The single action is wrapped in a list so one builder handles one action and many.
      IList<ReminderItemAction> reminderItemActions = new List<ReminderItemAction>();
      reminderItemActions.Add(reminderItemAction);

      return PerformReminderAction(reminderItemActions);
    }

    public PerformReminderActionResponse PerformReminderAction(IList<ReminderItemAction> reminderItemActions)
    {
      return PerformReminderActionImplementation(reminderItemActions);
    }

    /// <summary>
    /// Builds PerformReminderAction with every action serialized inside ReminderItemActions. This
    /// list has no null or empty check: a null list throws NullReferenceException in the foreach,
    /// and an empty list still sends an empty wrapper.
    /// </summary>
    private PerformReminderActionResponse PerformReminderActionImplementation(IList<ReminderItemAction> reminderItemActions)
    {
      String xml = "<PerformReminderAction xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\" xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">";

      xml += "<ReminderItemActions>";

      foreach(var reminderItemAction in reminderItemActions)
      {
        // Each action's ToXml output is appended unescaped, in list order.
        xml += reminderItemAction.ToXml();
      }

      xml += "</ReminderItemActions>";

      xml += "</PerformReminderAction>";

      PerformReminderActionResponse response;

      try
      {
        using (HttpResponse webResponse = SendRequest(xml))
        {
          using (Stream stream = webResponse.GetResponseStream())
          {
            response = new PerformReminderActionResponse(stream);
          }
        }
      }
      catch (WebException e)
      {
        throw ParseWebException(e, xml);
      }
      catch (Exception)
      {
        throw;
      }

      if (response.ResponseClass == ResponseClass.Error)
      {
        String responseCode = EnumUtil.ParseResponseCode(response.ResponseCode);
        String message = response.Message;
        String xmlMessage = response.XmlMessage;
        ServerVersionInfo versionInfo = response.ServerVersionInfo;
        throw new ServiceRequestException(responseCode, message, xmlMessage, xml, versionInfo);
      }

      return response;
    }

    public GetUserPhotoResponse GetUserPhoto(String emailAddress, UserPhotoSizeType type)
    {
      return GetUserPhotoImplementation(emailAddress, type);
    }

    /// <summary>
    /// Builds GetUserPhoto with both Email and SizeRequested always present; there are no optional
    /// elements here.
    /// </summary>
    private GetUserPhotoResponse GetUserPhotoImplementation(String emailAddress, UserPhotoSizeType type)
    {
      String xml = "<GetUserPhoto xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\" xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">";

      // The address is escaped before it is placed in the Email element.
      xml += "<Email>" + Util.EncodeEscapeCharacters(emailAddress) + "</Email>";
      // The size enum is converted to its wire text by EnumUtil.ParseUserPhotoSizeType.
      xml += "<SizeRequested>" + EnumUtil.ParseUserPhotoSizeType(type) + "</SizeRequested>";
      
      xml += "</GetUserPhoto>";

      GetUserPhotoResponse response;
      
      try
      {
        using (HttpResponse webResponse = SendRequest(xml))
        {
          using (Stream stream = webResponse.GetResponseStream())
          {
            response = new GetUserPhotoResponse(stream);
          }
        }
      }
      catch (WebException e)
      {
        throw ParseWebException(e, xml);
      }
      catch (Exception)
      {
        throw;
      }

      if (response.ResponseClass == ResponseClass.Error)
      {
        String responseCode = EnumUtil.ParseResponseCode(response.ResponseCode);
        String message = response.Message;
        String xmlMessage = response.XmlMessage;
        ServerVersionInfo versionInfo = response.ServerVersionInfo;
        throw new ServiceRequestException(responseCode, message, xmlMessage, xml, versionInfo);
      }

      return response;
    }

    public GetUserRetentionPolicyTagsResponse GetUserRetentionPolicyTags()
    {
      return GetUserRetentionPolicyTagsImplementation();
    }

    private GetUserRetentionPolicyTagsResponse GetUserRetentionPolicyTagsImplementation()
    {
      // The request has no parameters, so the body is just the empty operation element with its
      // namespace declarations.
      String xml = "<GetUserRetentionPolicyTags xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\" xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">" +
                      "</GetUserRetentionPolicyTags>";


      GetUserRetentionPolicyTagsResponse response;

      try
      {
        using (HttpResponse webResponse = SendRequest(xml))
        {
          using (Stream stream = webResponse.GetResponseStream())
          {
            response = new GetUserRetentionPolicyTagsResponse(stream);
          }
        }
      }
      catch (WebException e)
      {
        throw ParseWebException(e, xml);
      }
      catch (Exception)
      {
        throw;
      }

      if (response.ResponseClass == ResponseClass.Error)
      {
        String responseCode = EnumUtil.ParseResponseCode(response.ResponseCode);
        String message = response.Message;
        String xmlMessage = response.XmlMessage;
        ServerVersionInfo versionInfo = response.ServerVersionInfo;
        throw new ServiceRequestException(responseCode, message, xmlMessage, xml, versionInfo);
      }

      return response;
    }

    public Response InstallApp(String manifest)
    {
      return InstallAppImplementation(manifest);
    }

    /// <summary>
    /// Sends the manifest string as the content of a Manifest element and returns a plain Response
    /// instead of an operation-specific type.
    /// </summary>
    private Response InstallAppImplementation(String manifest)
    {
      String xml = "<InstallApp xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\" xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">";
    
      // The manifest passes through Util.EncodeEscapeCharacters and is placed as element text, not
      // as nested markup.
      xml += "<Manifest>" + Util.EncodeEscapeCharacters(manifest) + "</Manifest>";

      xml += "</InstallApp>";

      Response response;
      
      try
      {
        using (HttpResponse webResponse = SendRequest(xml))
        {
          using (Stream stream = webResponse.GetResponseStream())
          {
            // ParseResponse is given the response element name, and only the first entry of its
            // result is kept and checked.
            response = ParseResponse(stream, "InstallAppResponse")[0];
          }
        }
      }
      catch (WebException e)
      {
        throw ParseWebException(e, xml);
      }
      catch (Exception)
      {
        throw;
      }

      if (response.ResponseClass == ResponseClass.Error)
      {
        String responseCode = EnumUtil.ParseResponseCode(response.ResponseCode);
        String message = response.Message;
        String xmlMessage = response.XmlMessage;
        ServerVersionInfo versionInfo = response.ServerVersionInfo;
        throw new ServiceRequestException(responseCode, message, xmlMessage, xml, versionInfo);
      }

      return response;
    }

    public Response UninstallApp(String id)
    {
      return UninstallAppImplementation(id);
    }

    private Response UninstallAppImplementation(String id)
    {
      String xml = "<UninstallApp xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\" xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">";
    
      // The app id is escaped and sent as the only child element.
      xml += "<ID>" + Util.EncodeEscapeCharacters(id) + "</ID>";

      xml += "</UninstallApp>";

      Response response;
      
      try
      {
        using (HttpResponse webResponse = SendRequest(xml))
        {
          using (Stream stream = webResponse.GetResponseStream())
          {
            // Parsed the same way as the install response, with the uninstall element name,
            // keeping only the first entry.
            response = ParseResponse(stream, "UninstallAppResponse")[0];
          }
        }
      }
      catch (WebException e)
      {
        throw ParseWebException(e, xml);
      }
      catch (Exception)
      {
        throw;
      }

      if (response.ResponseClass == ResponseClass.Error)
      {
        String responseCode = EnumUtil.ParseResponseCode(response.ResponseCode);
        String message = response.Message;
        String xmlMessage = response.XmlMessage;
        ServerVersionInfo versionInfo = response.ServerVersionInfo;
        throw new ServiceRequestException(responseCode, message, xmlMessage, xml, versionInfo);
      }

      return response;
    }

    public Response DisableApp(String id)
    {
      // The one-argument form still sends a DisableReason element, carrying DisableReason.None.
      return DisableAppImplementation(id, DisableReason.None);
    }

    public Response DisableApp(String id, DisableReason reason)
    {
      return DisableAppImplementation(id, reason);
    }

    /// <summary>
    /// Builds DisableApp with ID and DisableReason, both always written. Unlike the None sentinels
    /// elsewhere in this class, a None reason is converted and sent.
    /// </summary>
    private Response DisableAppImplementation(String id, DisableReason reason)
    {
      String xml = "<DisableApp xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\" xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">";
    
      xml += "<ID>" + Util.EncodeEscapeCharacters(id) + "</ID>";

      // EnumUtil.ParseDisableReason runs for every reason value, None included, because no value
      // is skipped here.
      xml += "<DisableReason>" + EnumUtil.ParseDisableReason(reason) + "</DisableReason>";

      xml += "</DisableApp>";

      Response response;
      
      try
      {
        using (HttpResponse webResponse = SendRequest(xml))
        {
          using (Stream stream = webResponse.GetResponseStream())
          {
            // Only the first parsed DisableAppResponse entry is kept and checked for an error
            // class.
            response = ParseResponse(stream, "DisableAppResponse")[0];
          }
        }
      }
      catch (WebException e)
      {
        throw ParseWebException(e, xml);
      }
      catch (Exception)
      {
        throw;
      }

      if (response.ResponseClass == ResponseClass.Error)
      {
        String responseCode = EnumUtil.ParseResponseCode(response.ResponseCode);
        String message = response.Message;
        String xmlMessage = response.XmlMessage;
        ServerVersionInfo versionInfo = response.ServerVersionInfo;
        throw new ServiceRequestException(responseCode, message, xmlMessage, xml, versionInfo);
      }

      return response;
    }

    public GetAppManifestsResponse GetAppManifests()
    {
      return GetAppManifestsImplementation();
    }

    private GetAppManifestsResponse GetAppManifestsImplementation()
    {
      // A parameterless request: the body is only the namespaced GetAppManifests element.
      String xml = "<GetAppManifests xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\" xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">" +
                      "</GetAppManifests>";


      GetAppManifestsResponse response;

      try
      {
        using (HttpResponse webResponse = SendRequest(xml))
        {
          using (Stream stream = webResponse.GetResponseStream())
          {
            // GetAppManifestsResponse reads the manifests out of the stream; the error check below
            // then applies as in the other calls.
            response = new GetAppManifestsResponse(stream);
          }
        }
      }
      catch (WebException e)
      {
        throw ParseWebException(e, xml);
      }
      catch (Exception)
      {
        throw;
      }

      if (response.ResponseClass == ResponseClass.Error)
      {
        String responseCode = EnumUtil.ParseResponseCode(response.ResponseCode);
        String message = response.Message;
        String xmlMessage = response.XmlMessage;
        ServerVersionInfo versionInfo = response.ServerVersionInfo;
        throw new ServiceRequestException(responseCode, message, xmlMessage, xml, versionInfo);
      }

      return response;
    }

    public GetAppMarketplaceUrlResponse GetAppMarketplaceUrl()
    {
      return GetAppMarketplaceUrlImplementation();
    }

    private GetAppMarketplaceUrlResponse GetAppMarketplaceUrlImplementation()
    {
      // Also parameterless; the marketplace URL comes back in GetAppMarketplaceUrlResponse.
      String xml = "<GetAppMarketplaceUrl xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\" xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">" +
                      "</GetAppMarketplaceUrl>";


      GetAppMarketplaceUrlResponse response;

      try
      {
        using (HttpResponse webResponse = SendRequest(xml))
        {
          using (Stream stream = webResponse.GetResponseStream())
          {
            response = new GetAppMarketplaceUrlResponse(stream);
          }
        }
      }
      catch (WebException e)
      {
        throw ParseWebException(e, xml);
      }
      catch (Exception)
      {
        throw;
      }

      if (response.ResponseClass == ResponseClass.Error)
      {
        String responseCode = EnumUtil.ParseResponseCode(response.ResponseCode);
        String message = response.Message;
        String xmlMessage = response.XmlMessage;
        ServerVersionInfo versionInfo = response.ServerVersionInfo;
        throw new ServiceRequestException(responseCode, message, xmlMessage, xml, versionInfo);
      }

      return response;
    }

    /// <summary>
    /// Builds one ClientAccessTokenRequest from the id and token type and sends it as a one-entry
    /// batch.
    /// </summary>
    public PerformReminderActionResponse GetClientAccessToken(String id, ClientAccessTokenType type)
    {
      ClientAccessTokenRequest clientAccessTokenRequest = new ClientAccessTokenRequest(id, type);

      return GetClientAccessToken(clientAccessTokenRequest);
    }

    public PerformReminderActionResponse GetClientAccessToken(ClientAccessTokenRequest clientAccessTokenRequest)
    {
      // The single request is wrapped in a list so the list builder serves both forms.
      IList<ClientAccessTokenRequest> clientAccessTokenRequests = new List<ClientAccessTokenRequest>();
      clientAccessTokenRequests.Add(clientAccessTokenRequest);

      return GetClientAccessToken(clientAccessTokenRequests);
    }

    public PerformReminderActionResponse GetClientAccessToken(IList<ClientAccessTokenRequest> clientAccessTokenRequests)
    {
      return GetClientAccessTokenImplementation(clientAccessTokenRequests);
    }

    /// <summary>
    /// Builds GetClientAccessToken with each token request serialized inside TokenRequests. The
    /// list is iterated without a null check, and an empty list still sends the wrapper. The result
    /// is parsed with PerformReminderActionResponse, the same type the reminder action methods
    /// return.
    /// </summary>
    private PerformReminderActionResponse GetClientAccessTokenImplementation(IList<ClientAccessTokenRequest> clientAccessTokenRequests)
    {
      String xml = "<GetClientAccessToken xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\" xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">";

      xml += "<TokenRequests>";

      foreach(var clientAccessTokenRequest in clientAccessTokenRequests)
      {
        // Each token request's ToXml output is appended unescaped, in list order.
        xml += clientAccessTokenRequest.ToXml();
      }

      xml += "</TokenRequests>";

      xml += "</GetClientAccessToken>";

      PerformReminderActionResponse response;

      try
      {
        using (HttpResponse webResponse = SendRequest(xml))
        {
          using (Stream stream = webResponse.GetResponseStream())
          {
            // Parsed inside the using block before the stream is disposed, then given the same
            // Error check as every other operation here.
            response = new PerformReminderActionResponse(stream);
          }
        }
      }
      catch (WebException e)
      {
        throw ParseWebException(e, xml);
      }
      catch (Exception)
      {
        throw;
      }

      if (response.ResponseClass == ResponseClass.Error)
      {
        String responseCode = EnumUtil.ParseResponseCode(response.ResponseCode);
        String message = response.Message;
        String xmlMessage = response.XmlMessage;
        ServerVersionInfo versionInfo = response.ServerVersionInfo;
        throw new ServiceRequestException(responseCode, message, xmlMessage, xml, versionInfo);
      }

      return response;
    }
  }
}
