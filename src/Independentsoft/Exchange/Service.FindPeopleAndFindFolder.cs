/*
 * Public overloads for two Exchange Web Services operations, people search and folder search, that
 * fill omitted arguments with defaults and funnel into a few full-signature methods. People
 * searches that start from a StandardFolder wrap it in a StandardFolderId and join the FolderId
 * path. That path ends in FindPeopleImplementation, which builds the SOAP body as a string, sends
 * it with SendRequest, parses the reply and turns error replies into a ServiceRequestException.
 * Folder searches default to a shallow traversal, and to an all-properties FolderShape when no
 * shape is given; a PropertyPath list is turned into a FolderShape before the call continues.
 * Single-folder searches are wrapped into one-element lists and return the first entry of the
 * list-based overload's result.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Independentsoft.Exchange
{
	public partial class Service
	{
        /// <summary>
        /// Wraps the folder in a StandardFolderId and calls the seven-argument FolderId overload
        /// directly. Shape, restriction and aggregation restriction stay null, so
        /// FindPeopleImplementation leaves those elements out of the request.
        /// </summary>
        public FindPeopleResponse FindPeople(StandardFolder standardFolder, IList<PropertyOrder> propertyOrder, IndexedPageView view, string query)
        {
            return FindPeople(new StandardFolderId(standardFolder), null, null, null, propertyOrder, view, query);
        }

        /// <summary>
        /// The literal nulls bind to the seven-parameter StandardFolder overload, which is the only
        /// StandardFolder FindPeople overload with seven parameters. Adding another seven-parameter
        /// StandardFolder overload could make this call and its neighbours ambiguous.
        /// </summary>
        public FindPeopleResponse FindPeople(StandardFolder standardFolder, Restriction restriction)
        {
            return FindPeople(standardFolder, null, restriction, null, null, null, null);
        }

        /// <summary>
        /// The aggregation restriction travels separately from the main restriction, and
        /// FindPeopleImplementation writes each one into its own element.
        /// </summary>
        public FindPeopleResponse FindPeople(StandardFolder standardFolder, Restriction restriction, Restriction aggregationRestriction)
        {
            return FindPeople(standardFolder, null, restriction, aggregationRestriction, null, null, null);
        }

        /// <summary>
        /// Sort entries are written in list order inside one SortOrder element. A null or empty
        /// list sends no SortOrder at all.
        /// </summary>
        public FindPeopleResponse FindPeople(StandardFolder standardFolder, Restriction restriction, Restriction aggregationRestriction, IList<PropertyOrder> propertyOrder)
        {
            return FindPeople(standardFolder, null, restriction, aggregationRestriction, propertyOrder, null, null);
        }

        /// <summary>
        /// A view is given but no query, so the request carries no QueryString element.
        /// </summary>
        public FindPeopleResponse FindPeople(StandardFolder standardFolder, Restriction restriction, Restriction aggregationRestriction, IList<PropertyOrder> propertyOrder, IndexedPageView view)
        {
            return FindPeople(standardFolder, null, restriction, aggregationRestriction, propertyOrder, view, null);
        }

        /// <summary>
        /// Calls the FolderId overload directly with a null shape instead of going through the
        /// StandardFolder hub; the request that results is the same.
        /// </summary>
        public FindPeopleResponse FindPeople(StandardFolder standardFolder, Restriction restriction, Restriction aggregationRestriction, IList<PropertyOrder> propertyOrder, IndexedPageView view, string query)
        {
            return FindPeople(new StandardFolderId(standardFolder), null, restriction, aggregationRestriction, propertyOrder, view, query);
        }

        /// <summary>
        /// Every optional argument is null. The request therefore holds only the default view
        /// (offset 0, at most 100 entries) and the parent folder.
        /// </summary>
        public FindPeopleResponse FindPeople(StandardFolder standardFolder)
        {
            return FindPeople(standardFolder, null, null, null, null, null, null);
        }

        /// <summary>
        /// The shape is serialized through its ToString and placed first in the request, ahead of
        /// the view.
        /// </summary>
        public FindPeopleResponse FindPeople(StandardFolder standardFolder, PersonaShape shape)
        {
            return FindPeople(standardFolder, shape, null, null, null, null, null);
        }

        public FindPeopleResponse FindPeople(StandardFolder standardFolder, PersonaShape shape, Restriction restriction)
        {
            return FindPeople(standardFolder, shape, restriction, null, null, null, null);
        }

        /// <summary>
        /// Both restrictions are forwarded as given, and either may be null on its own.
        /// </summary>
        public FindPeopleResponse FindPeople(StandardFolder standardFolder, PersonaShape shape, Restriction restriction, Restriction aggregationRestriction)
        {
            return FindPeople(standardFolder, shape, restriction, aggregationRestriction, null, null, null);
        }

        public FindPeopleResponse FindPeople(StandardFolder standardFolder, PersonaShape shape, Restriction restriction, Restriction aggregationRestriction, IList<PropertyOrder> propertyOrder)
        {
            return FindPeople(standardFolder, shape, restriction, aggregationRestriction, propertyOrder, null, null);
        }

        public FindPeopleResponse FindPeople(StandardFolder standardFolder, PersonaShape shape, Restriction restriction, Restriction aggregationRestriction, IList<PropertyOrder> propertyOrder, IndexedPageView view)
        {
            return FindPeople(standardFolder, shape, restriction, aggregationRestriction, propertyOrder, view, null);
        }

        /// <summary>
        /// Hub for every StandardFolder overload that takes a shape, and also for the shape-less
        /// ones that pass literal nulls. It converts the enum value to a StandardFolderId so that
        /// the FolderId path handles both kinds of folder the same way.
        /// </summary>
        public FindPeopleResponse FindPeople(StandardFolder standardFolder, PersonaShape shape, Restriction restriction, Restriction aggregationRestriction, IList<PropertyOrder> propertyOrder, IndexedPageView view, string query)
        {
            return FindPeople(new StandardFolderId(standardFolder), shape, restriction, aggregationRestriction, propertyOrder, view, query);
        }

        /// <summary>
        /// The FolderId overloads fill the arguments they lack with null, and each of them ends at
        /// the seven-argument FolderId overload below.
        /// </summary>
        public FindPeopleResponse FindPeople(FolderId parentFolderId, PersonaShape shape, IList<PropertyOrder> propertyOrder, IndexedPageView view)
        {
            return FindPeople(parentFolderId, shape, null, null, propertyOrder, view, null);
        }

        public FindPeopleResponse FindPeople(FolderId parentFolderId, PersonaShape shape, IList<PropertyOrder> propertyOrder, IndexedPageView view, string query)
        {
            return FindPeople(parentFolderId, shape, null, null, propertyOrder, view, query);
        }

        public FindPeopleResponse FindPeople(FolderId parentFolderId, PersonaShape shape, IndexedPageView view)
        {
            return FindPeople(parentFolderId, shape, null, null, null, view, null);
        }

        /// <summary>
        /// Gives a view and a query but no sort order, so results come back in whatever order the
        /// server chooses.
        /// </summary>
        public FindPeopleResponse FindPeople(FolderId parentFolderId, PersonaShape shape, IndexedPageView view, string query)
        {
            return FindPeople(parentFolderId, shape, null, null, null, view, query);
        }

        public FindPeopleResponse FindPeople(FolderId parentFolderId, PersonaShape shape, IList<PropertyOrder> propertyOrder)
        {
            return FindPeople(parentFolderId, shape, null, null, propertyOrder, null, null);
        }

        public FindPeopleResponse FindPeople(FolderId parentFolderId, PersonaShape shape, IList<PropertyOrder> propertyOrder, string query)
        {
            return FindPeople(parentFolderId, shape, null, null, propertyOrder, null, query);
        }

        /// <summary>
        /// A query alone still gets a page of 100 entries from offset 0, because
        /// FindPeopleImplementation replaces a null view.
        /// </summary>
        public FindPeopleResponse FindPeople(FolderId parentFolderId, string query)
        {
            return FindPeople(parentFolderId, null, null, null, null, null, query);
        }

        /// <summary>
        /// A view passed here replaces the default as a whole. For example, a view of offset 100
        /// from the beginning with at most 100 entries asks for the second page.
        /// </summary>
        public FindPeopleResponse FindPeople(FolderId parentFolderId, IndexedPageView view)
        {
            return FindPeople(parentFolderId, null, null, null, null, view, null);
        }

        public FindPeopleResponse FindPeople(FolderId parentFolderId, IndexedPageView view, string query)
        {
            return FindPeople(parentFolderId, null, null, null, null, view, query);
        }

        /// <summary>
        /// Sort order without a view sorts only the default first page of 100 entries.
        /// </summary>
        public FindPeopleResponse FindPeople(FolderId parentFolderId, IList<PropertyOrder> propertyOrder)
        {
            return FindPeople(parentFolderId, null, null, null, propertyOrder, null, null);
        }

        public FindPeopleResponse FindPeople(FolderId parentFolderId, IList<PropertyOrder> propertyOrder, IndexedPageView view)
        {
            return FindPeople(parentFolderId, null, null, null, propertyOrder, view, null);
        }

        public FindPeopleResponse FindPeople(FolderId parentFolderId, IList<PropertyOrder> propertyOrder, IndexedPageView view, string query)
        {
            return FindPeople(parentFolderId, null, null, null, propertyOrder, view, query);
        }

        /// <summary>
        /// The restriction is inserted as its ToString text inside a Restriction element.
        /// </summary>
        public FindPeopleResponse FindPeople(FolderId parentFolderId, Restriction restriction)
        {
            return FindPeople(parentFolderId, null, restriction, null, null, null, null);
        }

        public FindPeopleResponse FindPeople(FolderId parentFolderId, Restriction restriction, Restriction aggregationRestriction)
        {
            return FindPeople(parentFolderId, null, restriction, aggregationRestriction, null, null, null);
        }

        public FindPeopleResponse FindPeople(FolderId parentFolderId, Restriction restriction, Restriction aggregationRestriction, IList<PropertyOrder> propertyOrder)
        {
            return FindPeople(parentFolderId, null, restriction, aggregationRestriction, propertyOrder, null, null);
        }

        public FindPeopleResponse FindPeople(FolderId parentFolderId, Restriction restriction, Restriction aggregationRestriction, IList<PropertyOrder> propertyOrder, IndexedPageView view)
        {
            return FindPeople(parentFolderId, null, restriction, aggregationRestriction, propertyOrder, view, null);
        }

        public FindPeopleResponse FindPeople(FolderId parentFolderId, Restriction restriction, Restriction aggregationRestriction, IList<PropertyOrder> propertyOrder, IndexedPageView view, string query)
        {
            return FindPeople(parentFolderId, null, restriction, aggregationRestriction, propertyOrder, view, query);
        }

        /// <summary>
        /// Takes a FolderId the caller already has. Passing null reaches FindPeopleImplementation
        /// and throws ArgumentNullException there, before any request is built.
        /// </summary>
        public FindPeopleResponse FindPeople(FolderId parentFolderId)
        {
            return FindPeople(parentFolderId, null, null, null, null, null, null);
        }

        public FindPeopleResponse FindPeople(FolderId parentFolderId, PersonaShape shape)
        {
            return FindPeople(parentFolderId, shape, null, null, null, null, null);
        }

        public FindPeopleResponse FindPeople(FolderId parentFolderId, PersonaShape shape, Restriction restriction)
        {
            return FindPeople(parentFolderId, shape, restriction, null, null, null, null);
        }

        public FindPeopleResponse FindPeople(FolderId parentFolderId, PersonaShape shape, Restriction restriction, Restriction aggregationRestriction)
        {
            return FindPeople(parentFolderId, shape, restriction, aggregationRestriction, null, null, null);
        }

        public FindPeopleResponse FindPeople(FolderId parentFolderId, PersonaShape shape, Restriction restriction, Restriction aggregationRestriction, IList<PropertyOrder> propertyOrder)
        {
            return FindPeople(parentFolderId, shape, restriction, aggregationRestriction, propertyOrder, null, null);
        }

        public FindPeopleResponse FindPeople(FolderId parentFolderId, PersonaShape shape, Restriction restriction, Restriction aggregationRestriction, IList<PropertyOrder> propertyOrder, IndexedPageView view)
        {
            return FindPeople(parentFolderId, shape, restriction, aggregationRestriction, propertyOrder, view, null);
        }

        /// <summary>
        /// The single public entry into FindPeopleImplementation. Every FindPeople overload reaches
        /// it, either directly or through the StandardFolder hub.
        /// </summary>
        public FindPeopleResponse FindPeople(FolderId parentFolderId, PersonaShape shape, Restriction restriction, Restriction aggregationRestriction, IList<PropertyOrder> propertyOrder, IndexedPageView view, string query)
        {
            return FindPeopleImplementation(parentFolderId, shape, restriction, aggregationRestriction, propertyOrder, view, query);
        }

        /// <summary>
        /// Validates the parent folder, supplies a default view, builds the request XML by string
        /// concatenation, sends it, and parses the reply into a FindPeopleResponse. Transport
        /// errors and error-class replies are raised as exceptions that carry the request body, so
        /// only a successful or non-error reply is returned.
        /// </summary>
        private FindPeopleResponse FindPeopleImplementation(FolderId parentFolderId, PersonaShape shape, Restriction restriction, Restriction aggregationRestriction, IList<PropertyOrder> propertyOrder, IndexedPageView view, string query)
        {
            // A null parent folder is rejected before any XML is built, so no request is sent.
            if (parentFolderId == null)
            {
                throw new ArgumentNullException("parentFolderId");
            }

            // Without a view, the request pages from offset 0 at the beginning and asks for at
            // most 100 entries. Callers who need more must pass their own view and page through
            // the results.
            if (view == null)
            {
                view = new IndexedPageView(0, IndexBasePoint.Beginning, 100);
            }

            // The messages namespace is the default for the request element, and the t prefix is
            // bound to the types namespace. This lets the fragments appended below use t: element
            // names.
            string soapBody = "<FindPeople xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\" xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">";

            // Each optional part is appended only when it is present. The append order sets the
            // element order in the request, so keep that order when adding elements.
            if (shape != null)
            {
                soapBody += shape.ToString();
            }

            // The view is always written, under the element name IndexedPageItemView, because a
            // null view was replaced above.
            soapBody += view.ToXml("IndexedPageItemView");

            // The restriction text is inserted exactly as its ToString produces it; no escaping is
            // applied here.
            if (restriction != null)
            {
                soapBody += "<Restriction>" + restriction.ToString() + "</Restriction>";
            }

            if (aggregationRestriction != null)
            {
                soapBody += "<AggregationRestriction>" + aggregationRestriction.ToString() + "</AggregationRestriction>";
            }

            // A null or empty list writes no SortOrder element. Otherwise each PropertyOrder is
            // serialized in list order between one opening and one closing tag.
            if (propertyOrder != null && propertyOrder.Count > 0)
            {
                soapBody += "<SortOrder>";

                for (int i = 0; i < propertyOrder.Count; i++)
                {
                    soapBody += propertyOrder[i].ToString();
                }

                soapBody += "</SortOrder>";
            }

            if (parentFolderId != null)
            {
                // The folder id serializes itself through ToXml; this code only adds the wrapping
                // ParentFolderId element.
                soapBody += "<ParentFolderId>" + parentFolderId.ToXml() + "</ParentFolderId>";
            }

            // The query is passed through Util.EncodeEscapeCharacters before it goes into the
            // element, unlike the restrictions above, which are inserted as given.
            if (query != null)
            {
                soapBody += "<QueryString>" + Util.EncodeEscapeCharacters(query) + "</QueryString>";
            }

            // The closing tag finishes the body. The full string is kept so that both error paths
            // below can attach it.
            soapBody += "</FindPeople>";

            FindPeopleResponse findPeopleResponse;

            try
            {
                // The using blocks dispose the response and its stream even when parsing throws.
                Rebex.Net.HttpResponse response = SendRequest(soapBody);

                using (response)
                {
                    Stream stream = response.GetResponseStream();

                    using (stream)
                    {
                        findPeopleResponse = ParseFindPeopleResponse(stream);
                    }
                }
            }
            catch (System.Net.WebException webException)
            {
                // Transport failures arrive as WebException. ParseWebException turns each one into
                // the exception thrown here and receives the request body for context.
                throw ParseWebException(webException, soapBody);
            }
            catch (Exception)
            {
                // Any other exception, including parse failures, is rethrown unchanged with its
                // original stack trace.
                throw;
            }

            // A parsed reply can still report an error. Only ResponseClass.Error is turned into an
            // exception, so replies of any other class are returned to the caller.
            if (findPeopleResponse.ResponseClass == ResponseClass.Error)
            {
                // The response code is converted to its string form. The message, raw XML, request
                // body and server version all go into the exception, so it shows both what was
                // sent and what came back.
                string responseCode = EnumUtil.ParseResponseCode(findPeopleResponse.ResponseCode);
                string errorMesssage = findPeopleResponse.Message;
                string xmlMessage = findPeopleResponse.XmlMessage;
                ServerVersionInfo serverVersion = findPeopleResponse.ServerVersionInfo;

                throw new ServiceRequestException(responseCode, errorMesssage, xmlMessage, soapBody, serverVersion);
            }

            return findPeopleResponse;
        }

        /// <summary>
        /// Property-path overloads with a StandardFolder default to no restriction, no view and a
        /// shallow traversal. They resolve to the five-parameter StandardFolder property-path
        /// overload.
        /// </summary>
        public FindFolderResponse FindFolder(StandardFolder standardFolder, IList<PropertyPath> propertyPaths)
        {
            return FindFolder(standardFolder, propertyPaths, null, null, FolderQueryTraversal.Shallow);
        }

        public FindFolderResponse FindFolder(StandardFolder standardFolder, IList<PropertyPath> propertyPaths, Restriction restriction)
        {
            return FindFolder(standardFolder, propertyPaths, restriction, null, FolderQueryTraversal.Shallow);
        }

        /// <summary>
        /// A PageView (not the IndexedPageView used by FindPeople) limits the number of folders
        /// returned; null leaves paging out of these arguments.
        /// </summary>
        public FindFolderResponse FindFolder(StandardFolder standardFolder, IList<PropertyPath> propertyPaths, PageView view)
        {
            return FindFolder(standardFolder, propertyPaths, null, view, FolderQueryTraversal.Shallow);
        }

        /// <summary>
        /// Traversal is the only non-default value here; every overload that omits it uses Shallow.
        /// </summary>
        public FindFolderResponse FindFolder(StandardFolder standardFolder, IList<PropertyPath> propertyPaths, FolderQueryTraversal traversal)
        {
            return FindFolder(standardFolder, propertyPaths, null, null, traversal);
        }

        public FindFolderResponse FindFolder(StandardFolder standardFolder, IList<PropertyPath> propertyPaths, Restriction restriction, PageView view)
        {
            return FindFolder(standardFolder, propertyPaths, restriction, view, FolderQueryTraversal.Shallow);
        }

        public FindFolderResponse FindFolder(StandardFolder standardFolder, IList<PropertyPath> propertyPaths, Restriction restriction, FolderQueryTraversal traversal)
        {
            return FindFolder(standardFolder, propertyPaths, restriction, null, traversal);
        }

        public FindFolderResponse FindFolder(StandardFolder standardFolder, IList<PropertyPath> propertyPaths, PageView view, FolderQueryTraversal traversal)
        {
            return FindFolder(standardFolder, propertyPaths, null, view, traversal);
        }

        /// <summary>
        /// Converts the enum to a StandardFolderId and joins the FolderId property-path overload,
        /// which builds the FolderShape from the paths.
        /// </summary>
        public FindFolderResponse FindFolder(StandardFolder standardFolder, IList<PropertyPath> propertyPaths, Restriction restriction, PageView view, FolderQueryTraversal traversal)
        {
            return FindFolder(new StandardFolderId(standardFolder), propertyPaths, restriction, view, traversal);
        }

        /// <summary>
        /// When no shape is given, an AllProperties FolderShape is built here. The call then goes
        /// to the five-parameter StandardFolder FolderShape overload.
        /// </summary>
        public FindFolderResponse FindFolder(StandardFolder standardFolder)
        {
            FolderShape folderShape = new FolderShape(ShapeType.AllProperties);
            return FindFolder(standardFolder, folderShape, null, null, FolderQueryTraversal.Shallow);
        }

        public FindFolderResponse FindFolder(StandardFolder standardFolder, Restriction restriction)
        {
            FolderShape folderShape = new FolderShape(ShapeType.AllProperties);
            return FindFolder(standardFolder, folderShape, restriction, null, FolderQueryTraversal.Shallow);
        }

        public FindFolderResponse FindFolder(StandardFolder standardFolder, PageView view)
        {
            FolderShape folderShape = new FolderShape(ShapeType.AllProperties);
            return FindFolder(standardFolder, folderShape, null, view, FolderQueryTraversal.Shallow);
        }

        /// <summary>
        /// Passes the caller's traversal through unchanged together with the all-properties shape.
        /// </summary>
        public FindFolderResponse FindFolder(StandardFolder standardFolder, FolderQueryTraversal traversal)
        {
            FolderShape folderShape = new FolderShape(ShapeType.AllProperties);
            return FindFolder(standardFolder, folderShape, null, null, traversal);
        }

        public FindFolderResponse FindFolder(StandardFolder standardFolder, Restriction restriction, PageView view)
        {
            FolderShape folderShape = new FolderShape(ShapeType.AllProperties);
            return FindFolder(standardFolder, folderShape, restriction, view, FolderQueryTraversal.Shallow);
        }

        public FindFolderResponse FindFolder(StandardFolder standardFolder, Restriction restriction, FolderQueryTraversal traversal)
        {
            FolderShape folderShape = new FolderShape(ShapeType.AllProperties);
            return FindFolder(standardFolder, folderShape, restriction, null, traversal);
        }

        public FindFolderResponse FindFolder(StandardFolder standardFolder, PageView view, FolderQueryTraversal traversal)
        {
            FolderShape folderShape = new FolderShape(ShapeType.AllProperties);
            return FindFolder(standardFolder, folderShape, null, view, traversal);
        }

        /// <summary>
        /// Unlike the shorter shape-less forms, this one calls the FolderId FolderShape overload
        /// directly instead of the StandardFolder one. The arguments that arrive there are the
        /// same.
        /// </summary>
        public FindFolderResponse FindFolder(StandardFolder standardFolder, Restriction restriction, PageView view, FolderQueryTraversal traversal)
        {
            FolderShape folderShape = new FolderShape(ShapeType.AllProperties);
            return FindFolder(new StandardFolderId(standardFolder), folderShape, restriction, view, traversal);
        }

        /// <summary>
        /// Overloads that take a caller-supplied shape pass it through untouched and default only
        /// the restriction, the view and the traversal.
        /// </summary>
        public FindFolderResponse FindFolder(StandardFolder standardFolder, FolderShape folderShape)
        {
            return FindFolder(standardFolder, folderShape, null, null, FolderQueryTraversal.Shallow);
        }

        public FindFolderResponse FindFolder(StandardFolder standardFolder, FolderShape folderShape, Restriction restriction)
        {
            return FindFolder(standardFolder, folderShape, restriction, null, FolderQueryTraversal.Shallow);
        }

        public FindFolderResponse FindFolder(StandardFolder standardFolder, FolderShape folderShape, PageView view)
        {
            return FindFolder(standardFolder, folderShape, null, view, FolderQueryTraversal.Shallow);
        }

        public FindFolderResponse FindFolder(StandardFolder standardFolder, FolderShape folderShape, FolderQueryTraversal traversal)
        {
            return FindFolder(standardFolder, folderShape, null, null, traversal);
        }

        public FindFolderResponse FindFolder(StandardFolder standardFolder, FolderShape folderShape, Restriction restriction, PageView view)
        {
            return FindFolder(standardFolder, folderShape, restriction, view, FolderQueryTraversal.Shallow);
        }

        public FindFolderResponse FindFolder(StandardFolder standardFolder, FolderShape folderShape, Restriction restriction, FolderQueryTraversal traversal)
        {
            return FindFolder(standardFolder, folderShape, restriction, null, traversal);
        }

        public FindFolderResponse FindFolder(StandardFolder standardFolder, FolderShape folderShape, PageView view, FolderQueryTraversal traversal)
        {
            return FindFolder(standardFolder, folderShape, null, view, traversal);
        }

        /// <summary>
        /// Hub for the StandardFolder FolderShape overloads. It converts the enum to a
        /// StandardFolderId so that the single-folder FolderId path does the rest.
        /// </summary>
        public FindFolderResponse FindFolder(StandardFolder standardFolder, FolderShape folderShape, Restriction restriction, PageView view, FolderQueryTraversal traversal)
        {
            return FindFolder(new StandardFolderId(standardFolder), folderShape, restriction, view, traversal);
        }

        /// <summary>
        /// FolderId property-path overloads default the same way as the StandardFolder ones and end
        /// at the five-parameter form below.
        /// </summary>
        public FindFolderResponse FindFolder(FolderId parentFolderId, IList<PropertyPath> propertyPaths)
        {
            return FindFolder(parentFolderId, propertyPaths, null, null, FolderQueryTraversal.Shallow);
        }

        public FindFolderResponse FindFolder(FolderId parentFolderId, IList<PropertyPath> propertyPaths, Restriction restriction)
        {
            return FindFolder(parentFolderId, propertyPaths, restriction, null, FolderQueryTraversal.Shallow);
        }

        public FindFolderResponse FindFolder(FolderId parentFolderId, IList<PropertyPath> propertyPaths, PageView view)
        {
            return FindFolder(parentFolderId, propertyPaths, null, view, FolderQueryTraversal.Shallow);
        }

        public FindFolderResponse FindFolder(FolderId parentFolderId, IList<PropertyPath> propertyPaths, FolderQueryTraversal traversal)
        {
            return FindFolder(parentFolderId, propertyPaths, null, null, traversal);
        }

        public FindFolderResponse FindFolder(FolderId parentFolderId, IList<PropertyPath> propertyPaths, Restriction restriction, PageView view)
        {
            return FindFolder(parentFolderId, propertyPaths, restriction, view, FolderQueryTraversal.Shallow);
        }

        public FindFolderResponse FindFolder(FolderId parentFolderId, IList<PropertyPath> propertyPaths, Restriction restriction, FolderQueryTraversal traversal)
        {
            return FindFolder(parentFolderId, propertyPaths, restriction, null, traversal);
        }

        public FindFolderResponse FindFolder(FolderId parentFolderId, IList<PropertyPath> propertyPaths, PageView view, FolderQueryTraversal traversal)
        {
            return FindFolder(parentFolderId, propertyPaths, null, view, traversal);
        }

        /// <summary>
        /// The PropertyPath list becomes a FolderShape here, before the call continues with the
        /// FolderId FolderShape overload.
        /// </summary>
        public FindFolderResponse FindFolder(FolderId parentFolderId, IList<PropertyPath> propertyPaths, Restriction restriction, PageView view, FolderQueryTraversal traversal)
        {
            FolderShape folderShape = new FolderShape(propertyPaths);
            return FindFolder(parentFolderId, folderShape, restriction, view, traversal);
        }

        /// <summary>
        /// When only a folder is given, the defaults are an all-properties shape, no restriction,
        /// no view and a shallow traversal.
        /// </summary>
        public FindFolderResponse FindFolder(FolderId parentFolderId)
        {
            FolderShape folderShape = new FolderShape(ShapeType.AllProperties);
            return FindFolder(parentFolderId, folderShape, null, null, FolderQueryTraversal.Shallow);
        }

        public FindFolderResponse FindFolder(FolderId parentFolderId, Restriction restriction)
        {
            FolderShape folderShape = new FolderShape(ShapeType.AllProperties);
            return FindFolder(parentFolderId, folderShape, restriction, null, FolderQueryTraversal.Shallow);
        }

        public FindFolderResponse FindFolder(FolderId parentFolderId, PageView view)
        {
            FolderShape folderShape = new FolderShape(ShapeType.AllProperties);
            return FindFolder(parentFolderId, folderShape, null, view, FolderQueryTraversal.Shallow);
        }

        public FindFolderResponse FindFolder(FolderId parentFolderId, FolderQueryTraversal traversal)
        {
            FolderShape folderShape = new FolderShape(ShapeType.AllProperties);
            return FindFolder(parentFolderId, folderShape, null, null, traversal);
        }

        public FindFolderResponse FindFolder(FolderId parentFolderId, Restriction restriction, PageView view)
        {
            FolderShape folderShape = new FolderShape(ShapeType.AllProperties);
            return FindFolder(parentFolderId, folderShape, restriction, view, FolderQueryTraversal.Shallow);
        }

        /// <summary>
        /// Restriction and traversal are given, with no view, so the paging element is left to the
        /// defaults of the list-based call.
        /// </summary>
        public FindFolderResponse FindFolder(FolderId parentFolderId, Restriction restriction, FolderQueryTraversal traversal)
        {
            FolderShape folderShape = new FolderShape(ShapeType.AllProperties);
            return FindFolder(parentFolderId, folderShape, restriction, null, traversal);
        }

        public FindFolderResponse FindFolder(FolderId parentFolderId, PageView view, FolderQueryTraversal traversal)
        {
            FolderShape folderShape = new FolderShape(ShapeType.AllProperties);
            return FindFolder(parentFolderId, folderShape, null, view, traversal);
        }

        public FindFolderResponse FindFolder(FolderId parentFolderId, Restriction restriction, PageView view, FolderQueryTraversal traversal)
        {
            FolderShape folderShape = new FolderShape(ShapeType.AllProperties);
            return FindFolder(parentFolderId, folderShape, restriction, view, traversal);
        }

        /// <summary>
        /// The shape is passed through as given, with every other argument defaulted.
        /// </summary>
        public FindFolderResponse FindFolder(FolderId parentFolderId, FolderShape folderShape)
        {
            return FindFolder(parentFolderId, folderShape, null, null, FolderQueryTraversal.Shallow);
        }

        public FindFolderResponse FindFolder(FolderId parentFolderId, FolderShape folderShape, Restriction restriction)
        {
            return FindFolder(parentFolderId, folderShape, restriction, null, FolderQueryTraversal.Shallow);
        }

        public FindFolderResponse FindFolder(FolderId parentFolderId, FolderShape folderShape, PageView view)
        {
            return FindFolder(parentFolderId, folderShape, null, view, FolderQueryTraversal.Shallow);
        }

        public FindFolderResponse FindFolder(FolderId parentFolderId, FolderShape folderShape, FolderQueryTraversal traversal)
        {
            return FindFolder(parentFolderId, folderShape, null, null, traversal);
        }

        public FindFolderResponse FindFolder(FolderId parentFolderId, FolderShape folderShape, Restriction restriction, PageView view)
        {
            return FindFolder(parentFolderId, folderShape, restriction, view, FolderQueryTraversal.Shallow);
        }

        public FindFolderResponse FindFolder(FolderId parentFolderId, FolderShape folderShape, Restriction restriction, FolderQueryTraversal traversal)
        {
            return FindFolder(parentFolderId, folderShape, restriction, null, traversal);
        }

        public FindFolderResponse FindFolder(FolderId parentFolderId, FolderShape folderShape, PageView view, FolderQueryTraversal traversal)
        {
            return FindFolder(parentFolderId, folderShape, null, view, traversal);
        }

        /// <summary>
        /// The shared end of every single-folder FindFolder overload.
        /// </summary>
        public FindFolderResponse FindFolder(FolderId parentFolderId, FolderShape folderShape, Restriction restriction, PageView view, FolderQueryTraversal traversal)
        {
            // Wraps the single parent in a one-element list so that the list-based overload can
            // serve the single-folder case too.
            IList<FolderId> parentFolders = new List<FolderId>();
            parentFolders.Add(parentFolderId);

            // Index 0 is the response for that one parent folder. The rest of the list-based
            // result is not used here.
            return FindFolder(parentFolders, folderShape, restriction, view, traversal)[0];
        }

        /// <summary>
        /// The list-based overloads return a list of responses and take the same defaults as the
        /// single-folder ones.
        /// </summary>
        public IList<FindFolderResponse> FindFolder(IList<FolderId> parentFolders, IList<PropertyPath> propertyPaths)
        {
            return FindFolder(parentFolders, propertyPaths, null, null, FolderQueryTraversal.Shallow);
        }

        public IList<FindFolderResponse> FindFolder(IList<FolderId> parentFolders, IList<PropertyPath> propertyPaths, Restriction restriction)
        {
            return FindFolder(parentFolders, propertyPaths, restriction, null, FolderQueryTraversal.Shallow);
        }

        public IList<FindFolderResponse> FindFolder(IList<FolderId> parentFolders, IList<PropertyPath> propertyPaths, PageView view)
        {
            return FindFolder(parentFolders, propertyPaths, null, view, FolderQueryTraversal.Shallow);
        }

        /// <summary>
        /// Traversal is the only non-default value. The property paths are converted to a shape by
        /// the five-parameter list overload.
        /// </summary>
        public IList<FindFolderResponse> FindFolder(IList<FolderId> parentFolders, IList<PropertyPath> propertyPaths, FolderQueryTraversal traversal)
        {
            return FindFolder(parentFolders, propertyPaths, null, null, traversal);
        }

        public IList<FindFolderResponse> FindFolder(IList<FolderId> parentFolders, IList<PropertyPath> propertyPaths, Restriction restriction, PageView view)
        {
            return FindFolder(parentFolders, propertyPaths, restriction, view, FolderQueryTraversal.Shallow);
        }

        public IList<FindFolderResponse> FindFolder(IList<FolderId> parentFolders, IList<PropertyPath> propertyPaths, Restriction restriction, FolderQueryTraversal traversal)
        {
            return FindFolder(parentFolders, propertyPaths, restriction, null, traversal);
        }

        public IList<FindFolderResponse> FindFolder(IList<FolderId> parentFolders, IList<PropertyPath> propertyPaths, PageView view, FolderQueryTraversal traversal)
        {
            return FindFolder(parentFolders, propertyPaths, null, view, traversal);
        }

        /// <summary>
        /// Converts the property paths to a FolderShape and continues with the list-based
        /// FolderShape overload.
        /// </summary>
        public IList<FindFolderResponse> FindFolder(IList<FolderId> parentFolders, IList<PropertyPath> propertyPaths, Restriction restriction, PageView view, FolderQueryTraversal traversal)
        {
            FolderShape folderShape = new FolderShape(propertyPaths);
            return FindFolder(parentFolders, folderShape, restriction, view, traversal);
        }

        /// <summary>
        /// When only the parent folders are given, an all-properties shape and a shallow traversal
        /// are used for the whole list.
        /// </summary>
        public IList<FindFolderResponse> FindFolder(IList<FolderId> parentFolders)
        {
            FolderShape folderShape = new FolderShape(ShapeType.AllProperties);
            return FindFolder(parentFolders, folderShape, null, null, FolderQueryTraversal.Shallow);
        }

        public IList<FindFolderResponse> FindFolder(IList<FolderId> parentFolders, Restriction restriction)
        {
            FolderShape folderShape = new FolderShape(ShapeType.AllProperties);
            return FindFolder(parentFolders, folderShape, restriction, null, FolderQueryTraversal.Shallow);
        }

        public IList<FindFolderResponse> FindFolder(IList<FolderId> parentFolders, PageView view)
        {
            FolderShape folderShape = new FolderShape(ShapeType.AllProperties);
            return FindFolder(parentFolders, folderShape, null, view, FolderQueryTraversal.Shallow);
        }

        /// <summary>
        /// Keeps the caller's traversal for every folder in the list, together with the
        /// all-properties shape.
        /// </summary>
        public IList<FindFolderResponse> FindFolder(IList<FolderId> parentFolders, FolderQueryTraversal traversal)
        {
            FolderShape folderShape = new FolderShape(ShapeType.AllProperties);
            return FindFolder(parentFolders, folderShape, null, null, traversal);
        }

        public IList<FindFolderResponse> FindFolder(IList<FolderId> parentFolders, Restriction restriction, PageView view)
        {
            FolderShape folderShape = new FolderShape(ShapeType.AllProperties);
            return FindFolder(parentFolders, folderShape, restriction, view, FolderQueryTraversal.Shallow);
        }

        /// <summary>
        /// Restriction and traversal apply to every listed folder, with an all-properties shape and
        /// no view.
        /// </summary>
        public IList<FindFolderResponse> FindFolder(IList<FolderId> parentFolders, Restriction restriction, FolderQueryTraversal traversal)
        {
            FolderShape folderShape = new FolderShape(ShapeType.AllProperties);
            return FindFolder(parentFolders, folderShape, restriction, null, traversal);
        }
    }
}
