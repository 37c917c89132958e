/*
 * Runs the EWS client library against a local Exchange server (EwsServer) and checks requests and
 * responses end to end. Most tests call Start to get a server that has the two mailboxes, then
 * Open to get a Service impersonating one of them. Each test issues calls and then reads back
 * through the same service, or inspects the raw XML requests the server recorded in
 * server.Requests. A few tests skip the server: they parse a hand-built SOAP reply or exercise
 * attachment and duration types directly. Each EwsServer is disposed at the end of its using
 * block, so no state is shared between tests.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Xml.Linq;
using Evtalor.Stubs.Exchange;
using Independentsoft.Exchange;
using Independentsoft.Exchange.Autodiscover;
using Xunit;

namespace Evtalor.Tests
{
    /// <summary>
    /// The EWS client library (part 006) against the Exchange stand-in (stubs/Exchange).
    /// </summary>
    public class ExchangeClientTests
    {
        private const string Owner = "owner@contoso.test";
        private const string Helper = "helper@contoso.test";

        /// <summary>
        /// Builds a client for the server's URL with fixed credentials, pinned to Exchange 2013.
        /// Every request it sends carries an impersonation header for the given address, which
        /// defaults to the owner mailbox.
        /// </summary>
        private static Service Open(EwsServer server, string impersonated = Owner)
        {
            return new Service(server.Url, new NetworkCredential("admin", "secret"), "Evtalor tests")
            {
                RequestServerVersion = RequestServerVersion.Exchange2013,
                ExchangeImpersonation = new Identity(impersonated)
            };
        }

        /// <summary>
        /// Creates a server and adds both test mailboxes, so impersonating either address resolves;
        /// any other address is unknown to it.
        /// </summary>
        private static EwsServer Start()
        {
            EwsServer server = new EwsServer();
            server.AddMailbox(Owner);
            server.AddMailbox(Helper);
            return server;
        }

        [Fact]
        public void GetFolder_WithImpersonation_ReturnsTheImpersonatedUsersInbox()
        {
            using (EwsServer server = Start())
            {
                // With no explicit mailbox on the folder id, the inbox returned is the
                // impersonated user's.
                Folder inbox = Open(server).GetFolder(new StandardFolderId(StandardFolder.Inbox), new FolderShape(ShapeType.Default));

                Assert.Equal("Inbox", inbox.DisplayName);
                // The last recorded request must name the impersonated address as
                // PrimarySmtpAddress and carry the requested server version. This shows the header
                // fields set in Open reach the wire.
                Assert.Contains("<t:PrimarySmtpAddress>" + Owner + "</t:PrimarySmtpAddress>", server.Requests.Last());
                Assert.Contains("Version=\"Exchange2013\"", server.Requests.Last());
            }
        }

        [Fact]
        public void FindFolder_ThenUpdateFolderPermissions_StoresThePermission()
        {
            using (EwsServer server = Start())
            {
                Service service = Open(server);
                // Searches the root's direct children only (shallow traversal) for a folder whose
                // display name is exactly "Calendar". Assert.Single then requires exactly one
                // match.
                FindFolderResponse found = service.FindFolder(new StandardFolderId(StandardFolder.MailboxRoot), new FolderShape(ShapeType.Default),
                    new IsEqualTo(FolderPropertyPath.DisplayName, "Calendar"), new IndexedPageView(), FolderQueryTraversal.Shallow);
                Folder calendar = Assert.Single(found.Folders);

                PermissionSet permissions = new PermissionSet();
                permissions.Permissions.Add(new Permission { UserId = new UserId(Helper), Level = PermissionLevel.Editor });
                // Replaces the calendar's permission set with a set holding only the helper as
                // Editor.
                service.UpdateFolder(new List<FolderChange> { new FolderChange(calendar.FolderId, new Property(FolderPropertyPath.PermissionSet, permissions)) });

                // AllProperties is requested so the permission set comes back on the folder.
                // Single requires that exactly the one permission written above is stored.
                Permission stored = Assert.Single(service.GetFolder(calendar.FolderId, new FolderShape(ShapeType.AllProperties)).PermissionSet.Permissions);
                Assert.Equal(Helper, stored.UserId.PrimarySmtpAddress);
                Assert.Equal(PermissionLevel.Editor, stored.Level);
            }
        }

        [Fact]
        public void GetItem_WithShapeAndCustomPropertyName_ReturnsTheExtendedProperty()
        {
            using (EwsServer server = Start())
            {
                // The mailbox returned by AddMailbox for the owner is passed to AddItem, which
                // puts an item with subject "Signature" in that mailbox's inbox folder.
                EwsItem stored = server.AddItem(server.AddMailbox(Owner), "inbox", "Signature");
                // Attaches the extended property directly as EWS XML, with set id, name and type
                // on ExtendedFieldURI, so the client has to parse it from the server's reply.
                stored.ExtendedProperties.Add(new XElement(EwsServer.T + "ExtendedProperty",
                    new XElement(EwsServer.T + "ExtendedFieldURI", new XAttribute("PropertySetId", "2842957e-8ed9-439b-99b5-f681924bd972"),
                        new XAttribute("PropertyName", "RawJSON"), new XAttribute("PropertyType", "String")),
                    new XElement(EwsServer.T + "Value", "{\"Name\":\"Sig\"}")));

                ItemShape shape = new ItemShape(ShapeType.IdOnly);
                // The set id here is upper case while the stored property uses lower case. The
                // later IsEqual lookup therefore succeeds only if the ids are matched without
                // regard to case.
                CustomPropertyName rawJson = new CustomPropertyName("RawJSON", "2842957E-8ED9-439B-99B5-F681924BD972", MapiPropertyType.String);
                shape.PropertyPaths.Add(rawJson);
                // IdOnly plus one extra path: the test expects the subject to come back as well,
                // and the custom property to come back alongside it.
                Item item = Open(server).GetItem(new ItemId(stored.Id), shape);

                Assert.Equal("Signature", item.Subject);
                Assert.Equal("{\"Name\":\"Sig\"}", item.ExtendedProperties.Single(p => p.PropertyPath.IsEqual(rawJson)).Value);
            }
        }

        [Fact]
        public void SetOutOfOffice_ThenGetOutOfOffice_ReturnsTheNewSettings()
        {
            using (EwsServer server = Start())
            {
                Service service = Open(server);
                OutOfOffice oof = new OutOfOffice(OutOfOfficeState.Enabled) { ExternalAudience = ExternalAudience.Known, InternalReply = new ReplyBody("Away") };
                // Enabled, Known external audience and an internal reply are all sent. The
                // read-back below checks each of the three fields separately.
                service.SetOutOfOffice(oof, Owner);

                OutOfOfficeResponse read = service.GetOutOfOffice(Owner);

                Assert.Equal(OutOfOfficeState.Enabled, read.OutOfOffice.State);
                Assert.Equal(ExternalAudience.Known, read.OutOfOffice.ExternalAudience);
                Assert.Equal("Away", read.OutOfOffice.InternalReply.Message);
            }
        }

        [Fact]
        public void Delegates_AddUpdateGetRemove_RoundTrip()
        {
            using (EwsServer server = Start())
            {
                Service service = Open(server);
                Mailbox mailbox = new Mailbox(Owner);
                DelegateUser helper = new DelegateUser(new UserId(Helper)) { CalendarFolderPermissionLevel = DelegateFolderPermissionLevel.Reviewer };
                // The helper is added as calendar Reviewer. The same object is then mutated to
                // Editor with private-item access and sent as an update, so the read-back shows
                // the update replaced the first settings.
                service.AddDelegate(mailbox, new List<DelegateUser> { helper }, DeliverMeetingRequests.DelegatesOnly);
                helper.CalendarFolderPermissionLevel = DelegateFolderPermissionLevel.Editor;
                helper.ViewPrivateItems = true;
                service.UpdateDelegate(mailbox, new List<DelegateUser> { helper }, DeliverMeetingRequests.DelegatesOnly);

                DelegateResponse read = service.GetDelegate(mailbox, true);

                DelegateUser user = Assert.Single(read.DelegateUserResponses).DelegateUser;
                Assert.Equal(Helper, user.UserId.PrimarySmtpAddress);
                Assert.Equal(DelegateFolderPermissionLevel.Editor, user.CalendarFolderPermissionLevel);
                // The inbox level was never set, so it must come back as NotDefined rather than
                // some default level.
                Assert.Equal(DelegateFolderPermissionLevel.NotDefined, user.InboxFolderPermissionLevel);
                Assert.True(user.ViewPrivateItems);
                // Passing true to GetDelegate asks for the delegate permissions to be included.
                // The meeting-request delivery setting sent with the add and update must also come
                // back.
                Assert.Equal(DeliverMeetingRequests.DelegatesOnly, read.DeliverMeetingRequests);

                service.RemoveDelegate(mailbox, new List<UserId> { new UserId(Helper) });
                // After removal, the delegate list is empty rather than missing or holding a
                // placeholder.
                Assert.Empty(service.GetDelegate(mailbox, true).DelegateUserResponses);
            }
        }

        [Fact]
        public void ConvertId_FromHexEntryIdToEwsId_ReturnsTheSameBytes()
        {
            using (EwsServer server = Start())
            {
                // Converts a short hex entry id in the owner's mailbox to the EWS id format.
                ConvertIdResponse response = Open(server).ConvertId(new AlternateId(IdFormat.HexEntryId, "0A0B0C", Owner), IdFormat.EwsId);

                Assert.Equal(IdFormat.EwsId, response.AlternateId.Format);
                // The expected value is fixed, so any change in how the id bytes are encoded
                // breaks this assertion.
                Assert.Equal("CgsM", response.AlternateId.Id);
                Assert.Equal(Owner, response.AlternateId.Mailbox);
            }
        }

        [Fact]
        public void Autodiscover_GetUserSettings_ReturnsTheEwsUrl()
        {
            using (EwsServer server = Start())
            {
                // Autodiscover talks to its own endpoint on the same server, using the same
                // credentials as the EWS client.
                AutodiscoverService autodiscover = new AutodiscoverService(server.AutodiscoverUrl, new NetworkCredential("admin", "secret"), "Evtalor tests");

                GetUserSettingsResponse response = autodiscover.GetUserSettings(Owner, new List<UserSettingName> { UserSettingName.ExternalEwsUrl });

                Assert.Equal(ErrorCode.NoError, response.ErrorCode);
                // The ExternalEwsUrl returned must equal the URL the EWS client itself connects
                // to.
                Assert.Equal(server.Url, response.UserResponses[0].UserSettings[UserSettingName.ExternalEwsUrl].Value);
            }
        }

        [Fact]
        public async System.Threading.Tasks.Task Autodiscover_GetUserSettings_FollowsARedirect_AndRaisesWebExceptionOnARedirectLoop()
        {
            using (EwsServer server = Start())
            {
                // Binding to port 0 makes the OS pick a free port. The listener is stopped at once
                // and the port is reused for the HttpListener prefix.
                System.Net.Sockets.TcpListener probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                string prefix = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
                probe.Stop();
                HttpListener redirector = new HttpListener();
                redirector.Prefixes.Add(prefix);
                redirector.Start();
                // The loop ends when GetContext throws, which happens once redirector.Close runs
                // in the finally block. Being a background thread, it cannot keep the test process
                // alive.
                new Thread(() =>
                {
                    // /moved/ answers with the stand-in's address, /loop/ with its own.
                    while (true)
                    {
                        HttpListenerContext context;
                        try { context = redirector.GetContext(); }
                        catch (System.Exception) { return; }
                        // Reads and discards the request body before answering, so the client
                        // finishes sending before the 302 arrives.
                        context.Request.InputStream.CopyTo(System.IO.Stream.Null);
                        context.Response.StatusCode = 302;
                        // A /loop/ path redirects to its own absolute URI, so a client that keeps
                        // following never gets an answer. Any other path redirects to the real
                        // autodiscover endpoint.
                        context.Response.RedirectLocation = context.Request.Url.AbsolutePath.StartsWith("/loop/") ? context.Request.Url.AbsoluteUri : server.AutodiscoverUrl;
                        context.Response.Close();
                    }
                }) { IsBackground = true }.Start();
                List<UserSettingName> names = new List<UserSettingName> { UserSettingName.ExternalEwsUrl };
                try
                {
                    // The /moved/ path yields one 302 to the real endpoint. The settings must
                    // still arrive, which shows the redirect was followed.
                    GetUserSettingsResponse response = new AutodiscoverService(prefix + "moved/autodiscover.svc", new NetworkCredential("admin", "secret"), "Evtalor tests").GetUserSettings(Owner, names);
                    Assert.Equal(server.Url, response.UserResponses[0].UserSettings[UserSettingName.ExternalEwsUrl].Value);

                    // Runs on a task so that a client that follows the self-redirect forever does
                    // not block the test thread.
                    System.Threading.Tasks.Task loop = System.Threading.Tasks.Task.Run(() => new AutodiscoverService(prefix + "loop/autodiscover.svc", new NetworkCredential("admin", "secret"), "Evtalor tests").GetUserSettings(Owner, names));
                    // WhenAny returns the loop task only if it finishes within 20 seconds.
                    // Otherwise the delay wins and Assert.Same fails.
                    Assert.Same(loop, await System.Threading.Tasks.Task.WhenAny(loop, System.Threading.Tasks.Task.Delay(20000)));
                    // A faulted task wraps its error in an AggregateException, so the thrown
                    // exception is read from InnerException.
                    Assert.IsType<WebException>(loop.Exception.InnerException);
                }
                finally
                {
                    // Closing the listener stops the redirect thread and frees the port, even when
                    // an assertion above fails.
                    redirector.Close();
                }
            }
        }

        [Fact]
        public void OwaOptions_CreatedWithoutAFolder_AreGotAndDeletedWithoutAFolder()
        {
            using (EwsServer server = Start())
            {
                Service service = Open(server);
                // No folder is passed to create, get or delete. The test expects all three calls
                // to agree on where the options live.
                service.CreateOwaOptions(new OwaOptions());

                Assert.NotNull(service.GetOwaOptions());
                service.DeleteOwaOptions();
                // Once deleted, reading the options must fail with a service error rather than
                // return an empty object.
                Assert.Throws<ServiceRequestException>(() => service.GetOwaOptions());
            }
        }

        [Fact]
        public void OwaOptions_ReadReceipt_IsSavedAndReadBack()
        {
            using (EwsServer server = Start())
            {
                Service service = Open(server);
                service.CreateOwaOptions(new OwaOptions { ReadReceipt = 2 });

                // A non-default ReadReceipt value of 2 must survive the save and come back
                // unchanged.
                Assert.Equal(2, service.GetOwaOptions().ReadReceipt);
            }
        }

        [Fact]
        public void CreateUserConfiguration_IsGotByItsName_AndCreatingItAgainRaisesServiceRequestException()
        {
            // The error sits on the CreateUserConfigurationResponseMessage inside the response.
            using (EwsServer server = Start())
            {
                Service service = Open(server);
                // The name ties the configuration to the impersonated user's inbox. Both the
                // create and the get use this same name object.
                UserConfigurationName name = new UserConfigurationName("OWA.UserOptions", new StandardFolderId(StandardFolder.Inbox));
                service.CreateUserConfiguration(new UserConfiguration(name));

                UserConfigurationName got = service.GetUserConfiguration(name, UserConfigurationProperty.All).UserConfiguration.Name;
                Assert.Equal("OWA.UserOptions", got.Name);
                // The folder id comes back as a StandardFolderId; the cast fails if the client
                // returns any other folder id type.
                Assert.Equal(StandardFolder.Inbox, ((StandardFolderId)got.FolderId).Id);

                // A second create with the same name must fail. The error is read from the
                // response message, not an HTTP failure.
                ServiceRequestException e = Assert.Throws<ServiceRequestException>(() => service.CreateUserConfiguration(new UserConfiguration(name)));

                Assert.Equal("ErrorItemSave", e.ResponseCode);
            }
        }

        [Fact]
        public void Request_ForAMailboxTheServerDoesNotHave_RaisesServiceRequestException()
        {
            using (EwsServer server = Start())
            {
                // The server has no mailbox for this address, so the impersonated request fails.
                // The error must surface as a ServiceRequestException carrying the server's
                // response code.
                ServiceRequestException e = Assert.Throws<ServiceRequestException>(() => Open(server, "nobody@contoso.test").GetFolder(new StandardFolderId(StandardFolder.Inbox)));

                Assert.Equal("ErrorNonExistentMailbox", e.ResponseCode);
            }
        }

        /// <summary>The local names of the children of the one item in the last CreateItem request, in the order sent.</summary>
        private static List<string> SentItemChildren(EwsServer server)
        {
            // Parses the last recorded request, finds the single Items element, takes its one
            // child (the item being created), and lists that item's child element names in
            // document order.
            return XDocument.Parse(server.Requests.Last()).Descendants().Single(e => e.Name.LocalName == "Items").Elements().Single().Elements().Select(e => e.Name.LocalName).ToList();
        }

        [Fact]
        public void CreateItem_Appointment_WritesTheEnhancedLocation()
        {
            using (EwsServer server = Start())
            {
                // Both the enhanced location and the online meeting URL are set, so their relative
                // order in the request can be checked.
                Open(server).CreateItem(new Appointment("Review") { EnhancedLocation = new EnhancedLocation("Room 1"), JoinOnlineMeetingUrl = "https://meet.contoso.test/1" });

                List<string> sent = SentItemChildren(server);
                Assert.Contains("<t:EnhancedLocation><t:DisplayName>Room 1</t:DisplayName></t:EnhancedLocation>", server.Requests.Last());
                // EnhancedLocation must sit immediately before JoinOnlineMeetingUrl. For example,
                // if the URL is child 5, the location must be child 4.
                Assert.Equal(sent.IndexOf("JoinOnlineMeetingUrl") - 1, sent.IndexOf("EnhancedLocation"));
            }
        }

        [Fact]
        public void CreateItem_DistributionListWithAFlag_WritesMembersLast()
        {
            using (EwsServer server = Start())
            {
                DistributionList list = new DistributionList { Subject = "Team", Flag = new Flag(FlagStatus.Marked) };
                list.Members.Add(new DistributionListMember(new Mailbox(Helper)));
                Open(server).CreateItem(list);

                // Only the subject, flag and one member are set, so the item's children must be
                // exactly these three in this order, with Members after Flag.
                Assert.Equal(new[] { "Subject", "Flag", "Members" }, SentItemChildren(server));
            }
        }

        [Fact]
        public void RetentionSettings_TagPeriodAndActionSetOnTheTag_AreStoredAndUpdated()
        {
            using (EwsServer server = Start())
            {
                Service service = Open(server);
                RetentionSettings settings = new RetentionSettings();
                // One tag with a fixed id, a 30-day period and delete-with-recovery, so the
                // read-back can be matched field by field.
                settings.RetentionPolicyTags.Add(new RetentionPolicyTag { Id = "5f0b6d5e-6e0a-4b1c-9a40-6d0d3b1c2a11", DisplayName = "Month", Period = 30, RetentionAction = RetentionAction.DeleteAndAllowRecovery });
                service.CreateRetentionSettings(settings);

                RetentionSettings read = service.GetRetentionSettings();
                RetentionPolicyTag tag = Assert.Single(read.RetentionPolicyTags);
                Assert.Equal(30, tag.Period);
                Assert.Equal(RetentionAction.DeleteAndAllowRecovery, tag.RetentionAction);

                tag.Period = 60;
                tag.RetentionAction = RetentionAction.PermanentlyDelete;
                // The update sends back the object that was read, with the tag edited in place, so
                // the tag keeps its id.
                service.UpdateRetentionSettings(read);

                tag = Assert.Single(service.GetRetentionSettings().RetentionPolicyTags);
                Assert.Equal(60, tag.Period);
                Assert.Equal(RetentionAction.PermanentlyDelete, tag.RetentionAction);
            }
        }

        /// <summary>
        /// Parses a SearchMailboxes reply as the client does, on its own task so that a parse which never ends fails the test.
        /// </summary>
        private static SearchMailboxesResponse ParseSearchMailboxes(string result)
        {
            // Wraps the given result XML in a success envelope holding one query for the owner.
            // Only the part after the search queries differs between tests.
            string body = "<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body>"
                + "<m:SearchMailboxesResponse ResponseClass=\"Success\" xmlns:m=\"http://schemas.microsoft.com/exchange/services/2006/messages\" xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">"
                + "<m:ResponseMessages><m:SearchMailboxesResponseMessage ResponseClass=\"Success\"><m:ResponseCode>NoError</m:ResponseCode><m:SearchMailboxesResult>"
                + "<t:SearchQueries><t:MailboxQuery><t:Query>report</t:Query><t:MailboxSearchScopes><t:MailboxSearchScope><t:Mailbox>" + Owner + "</t:Mailbox>"
                + "<t:SearchScope>All</t:SearchScope></t:MailboxSearchScope></t:MailboxSearchScopes></t:MailboxQuery></t:SearchQueries>"
                + result + "</m:SearchMailboxesResult></m:SearchMailboxesResponseMessage></m:ResponseMessages></m:SearchMailboxesResponse></s:Body></s:Envelope>";
            // The response type's non-public constructor takes a stream and parses it; reflection
            // reaches it with the instance and non-public binding flags.
            System.Threading.Tasks.Task<SearchMailboxesResponse> parse = System.Threading.Tasks.Task.Run(() => (SearchMailboxesResponse)System.Activator.CreateInstance(typeof(SearchMailboxesResponse),
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, null, new object[] { new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(body)) }, null));
            // Allows 20 seconds for the parse. A parse that never returns fails with this message
            // instead of hanging the test run.
            Assert.True(parse.Wait(20000), "The parse did not end.");
            return parse.Result;
        }

        [Fact]
        public void SearchMailboxes_ResultAboveTwoGigabytes_ReadsItsSizes()
        {
            // 3221225472 is above int.MaxValue (2147483647), so each size must be read as a long
            // to come through intact.
            SearchMailboxesResponse response = ParseSearchMailboxes("<t:ResultType>PreviewOnly</t:ResultType><t:ItemCount>1500</t:ItemCount><t:Size>3221225472</t:Size>"
                + "<t:PageItemCount>1500</t:PageItemCount><t:PageItemSize>3221225472</t:PageItemSize>"
                + "<t:MailboxStats><t:MailboxStat><t:MailboxId>" + Owner + "</t:MailboxId><t:DisplayName>owner</t:DisplayName><t:ItemCount>1500</t:ItemCount><t:Size>3221225472</t:Size></t:MailboxStat></t:MailboxStats>");

            // The result-level, page-level and per-mailbox sizes are all checked, since each is
            // parsed from its own element.
            Assert.Equal(3221225472L, response.Size);
            Assert.Equal(3221225472L, response.PageItemSize);
            Assert.Equal(1500, response.ItemCount);
            MailboxStatisticsItem mailbox = Assert.Single(response.MailboxStatisticsItems);
            Assert.Equal(Owner, mailbox.MailboxId);
            Assert.Equal(3221225472L, mailbox.Size);
        }

        [Fact]
        public void SearchMailboxes_WithKeywordStats_ReadsEachKeyword()
        {
            SearchMailboxesResponse response = ParseSearchMailboxes("<t:ResultType>StatisticsOnly</t:ResultType><t:ItemCount>3</t:ItemCount><t:Size>3000</t:Size>"
                + "<t:PageItemCount>0</t:PageItemCount><t:PageItemSize>0</t:PageItemSize><t:KeywordStats>"
                + "<t:KeywordStat><t:Keyword>report</t:Keyword><t:ItemHits>2</t:ItemHits><t:Size>2000</t:Size></t:KeywordStat>"
                + "<t:KeywordStat><t:Keyword>budget</t:Keyword><t:ItemHits>1</t:ItemHits><t:Size>1000</t:Size></t:KeywordStat></t:KeywordStats>");

            // Both keyword stats must appear, in the order sent, each with its own size. Only the
            // keyword and size fields are checked here.
            Assert.Equal(new[] { "report", "budget" }, response.KeywordStatisticsSearchResults.Select(k => k.Keyword));
            Assert.Equal(new[] { 2000L, 1000L }, response.KeywordStatisticsSearchResults.Select(k => k.Size));
            Assert.Equal(3000L, response.Size);
        }

        [Fact]
        public void AddingACollectionToItself_AppendsEachItemOnce()
        {
            // Starts with one attachment, so a single pass that appends the collection to itself
            // should leave exactly two.
            AttachmentCollection attachments = new AttachmentCollection();
            attachments.Add(new FileAttachment(new byte[] { 1 }, "a.txt"));

            // The copy runs on its own thread so that a copy which never ends is stopped once it passes two items.
            Thread adding = new Thread(() => attachments.Add(attachments));
            adding.Start();
            // Waits up to ten seconds until the add finishes or the count passes two. Passing two
            // means the copy is also walking the items it is appending.
            SpinWait.SpinUntil(() => !adding.IsAlive || attachments.Count > 2, 10000);
            if (adding.IsAlive)
            {
                // Stops an add still running after the wait, so the count assertion below can
                // report the result.
                adding.Abort();
            }

            // Exactly two means the one original attachment was appended once; more means the add
            // copied its own appended items.
            Assert.Equal(2, attachments.Count);
        }

        [Fact]
        public void FileAttachment_SavedIntoTheCallersStream_LeavesTheStreamOpen()
        {
            System.IO.MemoryStream stream = new System.IO.MemoryStream();
            // Saves three bytes into a stream the test owns.
            new FileAttachment(new byte[] { 1, 2, 3 }, "a.txt").Save(stream);

            // Setting Position on a closed MemoryStream throws, so this line itself fails if Save
            // closed the stream. Reading into a four-byte buffer must then return exactly the
            // three bytes written.
            stream.Position = 0;
            Assert.Equal(3, stream.Read(new byte[4], 0, 4));
        }

        [Fact]
        public void Duration_FractionalSeconds_AreMilliseconds()
        {
            // PT1.5S is 1.5 seconds, whose fractional part is 500 milliseconds.
            Assert.Equal(500, Duration.Parse("PT1.5S").Milliseconds);
            // The seventh constructor argument, 5, must print as 0.005 seconds, which shows that
            // argument counts milliseconds.
            Assert.Equal("PT0.005S", new Duration(0, 0, 0, 0, 0, 0, 5).ToString());
        }
    }
}
