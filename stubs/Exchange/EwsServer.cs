// Stand-in for Microsoft Exchange Web Services (EWS) and SOAP Autodiscover: a small HTTP server on
// 127.0.0.1 that answers the EWS operations the product's jobs send (parts 006, 013, 016), keeping
// mailboxes, folders, items, user configurations, delegates, permissions and out-of-office settings
// in memory, and answering a SOAP fault where Exchange would (unknown mailbox, unknown operation).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace Evtalor.Stubs.Exchange
{
    public class EwsFolder
    {
        public string Id, DisplayName, ParentId, ChangeKey = "ck1";
        // New folders carry the Default and Anonymous entries (no access), as Exchange folders do.
        public XElement PermissionSet = Permissions("Permission", "PermissionLevel");
        public static readonly XNamespace T = EwsServer.T;

        internal static XElement Permissions(string kind, string levelName)
        {
            return new XElement(T + "PermissionSet", new XElement(T + kind + "s", new[] { "Default", "Anonymous" }.Select(user => new XElement(T + kind,
                new XElement(T + "UserId", new XElement(T + "DistinguishedUser", user)),
                new XElement(T + "CanCreateItems", "false"), new XElement(T + "CanCreateSubFolders", "false"), new XElement(T + "IsFolderOwner", "false"),
                new XElement(T + "IsFolderVisible", "false"), new XElement(T + "IsFolderContact", "false"), new XElement(T + "EditItems", "None"),
                new XElement(T + "DeleteItems", "None"), new XElement(T + "ReadItems", "None"), new XElement(T + levelName, "None")))));
        }
    }

    public class EwsItem
    {
        public string Id, FolderId, ItemClass = "IPM.Note", Subject;
        public List<XElement> ExtendedProperties = new List<XElement>();
    }

    public class EwsMailbox
    {
        public string SmtpAddress;
        public string Sid;
        public Dictionary<string, EwsFolder> Folders = new Dictionary<string, EwsFolder>();
        public List<EwsItem> Items = new List<EwsItem>();
        public List<XElement> Delegates = new List<XElement>();
        public string DeliverMeetingRequests = "DelegatesAndMe";
        public XElement OofSettings;
        public Dictionary<string, XElement> UserConfigurations = new Dictionary<string, XElement>();
    }

    public class EwsServer : IDisposable
    {
        internal static readonly XNamespace S = "http://schemas.xmlsoap.org/soap/envelope/";
        public static readonly XNamespace T = "http://schemas.microsoft.com/exchange/services/2006/types";
        internal static readonly XNamespace M = "http://schemas.microsoft.com/exchange/services/2006/messages";
        internal static readonly XNamespace A = "http://schemas.microsoft.com/exchange/2010/Autodiscover";
        private static readonly string[] StandardFolders = { "msgfolderroot", "inbox", "calendar", "contacts", "tasks", "notes", "journal", "sentitems", "deleteditems", "drafts", "outbox" };

        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<string, EwsMailbox> mailboxes = new Dictionary<string, EwsMailbox>(StringComparer.OrdinalIgnoreCase);
        private int nextId;
        // Public folders live in one store shared by every mailbox, under the public folders root.
        private readonly EwsMailbox publicFolders = new EwsMailbox { SmtpAddress = "" };

        /// <summary>The EWS URL (…/EWS/Exchange.asmx); Autodiscover answers on …/autodiscover/autodiscover.svc.</summary>
        public string Url { get; private set; }
        public string AutodiscoverUrl { get; private set; }
        /// <summary>Every SOAP request body received, for checks on what the client sent.</summary>
        public List<string> Requests = new List<string>();

        public EwsServer()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string prefix = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(prefix);
            Url = prefix + "EWS/Exchange.asmx";
            AutodiscoverUrl = prefix + "autodiscover/autodiscover.svc";
            publicFolders.Folders["publicfoldersroot"] = new EwsFolder { Id = NewId(), DisplayName = "IPM_SUBTREE" };
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public EwsMailbox AddMailbox(string smtpAddress)
        {
            EwsMailbox mailbox = new EwsMailbox { SmtpAddress = smtpAddress, Sid = "S-1-5-21-3623811015-3361044348-30300820-" + (1100 + mailboxes.Count) };
            foreach (string name in StandardFolders)
            {
                // The standard folders sit under the top of the information store (msgfolderroot).
                EwsFolder folder = new EwsFolder { Id = NewId(), DisplayName = char.ToUpper(name[0]) + name.Substring(1), ParentId = name == "msgfolderroot" ? null : mailbox.Folders["msgfolderroot"].Id };
                mailbox.Folders[name] = folder;
            }
            // The root of the mailbox (above the top of the information store) keeps configurations such as OWA.UserOptions.
            mailbox.Folders["root"] = new EwsFolder { Id = NewId(), DisplayName = "Root" };
            // The calendar holds calendar permissions and is answered as a CalendarFolder.
            mailbox.Folders["calendar"].PermissionSet = EwsFolder.Permissions("CalendarPermission", "CalendarPermissionLevel");
            mailboxes[smtpAddress] = mailbox;
            return mailbox;
        }

        public EwsFolder AddPublicFolder(string displayName)
        {
            EwsFolder folder = new EwsFolder { Id = NewId(), DisplayName = displayName, ParentId = publicFolders.Folders["publicfoldersroot"].Id };
            publicFolders.Folders[folder.Id] = folder;
            return folder;
        }

        public EwsItem AddItem(EwsMailbox mailbox, string folder, string subject)
        {
            EwsItem item = new EwsItem { Id = NewId(), FolderId = mailbox.Folders[folder].Id, Subject = subject };
            mailbox.Items.Add(item);
            return item;
        }

        private string NewId()
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes("id" + Interlocked.Increment(ref nextId)));
        }

        public void Dispose()
        {
            try { listener.Stop(); listener.Close(); } catch (ObjectDisposedException) { }
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); } catch (Exception) { return; }
                try { Handle(context); } catch (Exception ex) { Reply(context, 500, Fault("ErrorInternalServerError", ex.Message)); }
            }
        }

        private void Handle(HttpListenerContext context)
        {
            string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
            lock (Requests) Requests.Add(body);
            XDocument request = XDocument.Parse(body);
            XElement header = request.Root.Element(S + "Header");
            XElement operation = request.Root.Element(S + "Body").Elements().First();

            if (operation.Name == A + "GetUserSettingsRequestMessage")
            {
                Reply(context, 200, GetUserSettings(operation));
                return;
            }

            // The acting mailbox: the impersonated user if any, else the mailbox the request names.
            string smtp = header?.Descendants(T + "ExchangeImpersonation").Descendants(T + "PrimarySmtpAddress").FirstOrDefault()?.Value
                ?? operation.Descendants(T + "EmailAddress").FirstOrDefault()?.Value
                ?? operation.Descendants(T + "Address").FirstOrDefault()?.Value
                ?? mailboxes.Keys.FirstOrDefault();
            EwsMailbox mailbox;
            if (smtp == null || !mailboxes.TryGetValue(smtp, out mailbox))
            {
                Reply(context, 500, Fault("ErrorNonExistentMailbox", "The SMTP address has no mailbox associated with it."));
                return;
            }

            XElement response;
            switch (operation.Name.LocalName)
            {
                case "GetFolder": response = GetFolder(mailbox, operation); break;
                case "FindFolder": response = FindFolder(mailbox, operation); break;
                case "UpdateFolder": response = UpdateFolder(mailbox, operation); break;
                case "GetItem": response = GetItem(operation); break;
                case "FindItem": response = FindItem(mailbox, operation); break;
                case "CreateItem": response = CreateItem(mailbox, operation); break;
                case "GetUserOofSettingsRequest": response = new XElement(M + "GetUserOofSettingsResponse", Message("ResponseMessage"), mailbox.OofSettings ?? new XElement(T + "OofSettings", new XElement(T + "OofState", "Disabled"), new XElement(T + "ExternalAudience", "None")), new XElement(M + "AllowExternalOof", "All")); break;
                case "SetUserOofSettingsRequest":
                    mailbox.OofSettings = new XElement(operation.Element(T + "UserOofSettings"));
                    mailbox.OofSettings.Name = T + "OofSettings";
                    response = new XElement(M + "SetUserOofSettingsResponse", Message("ResponseMessage"));
                    break;
                // Every stored delegate is returned, whatever UserIds the request lists and
                // whether or not it sets IncludePermissions. Exchange returns only the users
                // named, and gives their permissions only when IncludePermissions is true.
                case "GetDelegate": response = Delegates(mailbox, "GetDelegateResponse", mailbox.Delegates); break;
                case "AddDelegate":
                case "UpdateDelegate":
                    // A user who is already a delegate is replaced in place, so AddDelegate
                    // behaves like UpdateDelegate. Exchange answers ErrorDelegateAlreadyExists
                    // when asked to add an existing delegate.
                    foreach (XElement user in operation.Descendants(T + "DelegateUser").Select(WithSids))
                    {
                        mailbox.Delegates.RemoveAll(d => Smtp(d) == Smtp(user));
                        mailbox.Delegates.Add(user);
                    }
                    if (operation.Element(M + "DeliverMeetingRequests") != null) mailbox.DeliverMeetingRequests = operation.Element(M + "DeliverMeetingRequests").Value;
                    response = Delegates(mailbox, operation.Name.LocalName + "Response", operation.Descendants(T + "DelegateUser").ToList());
                    break;
                case "RemoveDelegate":
                    List<XElement> removed = new List<XElement>();
                    foreach (XElement userId in operation.Descendants(T + "UserId").Select(WithSids))
                    {
                        XElement user = mailbox.Delegates.FirstOrDefault(d => Smtp(d) == userId.Element(T + "PrimarySmtpAddress")?.Value);
                        if (user != null) { mailbox.Delegates.Remove(user); removed.Add(user); }
                    }
                    response = Delegates(mailbox, "RemoveDelegateResponse", removed);
                    break;
                case "ConvertId": response = ConvertId(operation); break;
                case "DeleteFolder": response = DeleteFolder(mailbox, operation); break;
                case "DeleteItem": response = DeleteItem(operation); break;
                case "GetUserConfiguration":
                case "CreateUserConfiguration":
                case "UpdateUserConfiguration":
                case "DeleteUserConfiguration": response = UserConfiguration(mailbox, operation); break;
                default:
                    Reply(context, 500, Fault("ErrorInvalidRequest", "The request is invalid: " + operation.Name.LocalName));
                    return;
            }

            Reply(context, 200, Envelope(response));
        }

        // The roles Exchange names from a permission's rights: create items, create subfolders, owner, visible, contact, edit, delete, read.
        private static readonly string[][] Roles =
        {
            new[] { "Owner", "true", "true", "true", "true", "true", "All", "All", "FullDetails" },
            new[] { "PublishingEditor", "true", "true", "false", "true", "false", "All", "All", "FullDetails" },
            new[] { "Editor", "true", "false", "false", "true", "false", "All", "All", "FullDetails" },
            new[] { "PublishingAuthor", "true", "true", "false", "true", "false", "Owned", "Owned", "FullDetails" },
            new[] { "Author", "true", "false", "false", "true", "false", "Owned", "Owned", "FullDetails" },
            new[] { "NoneditingAuthor", "true", "false", "false", "true", "false", "None", "Owned", "FullDetails" },
            new[] { "Reviewer", "false", "false", "false", "true", "false", "None", "None", "FullDetails" },
            new[] { "Contributor", "true", "false", "false", "true", "false", "None", "None", "None" },
            new[] { "FreeBusyTimeAndSubjectAndLocation", "false", "false", "false", "false", "false", "None", "None", "TimeAndSubjectAndLocation" },
            new[] { "FreeBusyTimeOnly", "false", "false", "false", "false", "false", "None", "None", "TimeOnly" },
            new[] { "None", "false", "false", "false", "false", "false", "None", "None", "None" },
        };
        private static readonly string[] RightNames = { "CanCreateItems", "CanCreateSubFolders", "IsFolderOwner", "IsFolderVisible", "IsFolderContact", "EditItems", "DeleteItems", "ReadItems" };

        /// <summary>
        /// A permission sent with the Custom level gets the role its rights match, and one sent with a role gets that role's rights,
        /// as Exchange reports them.
        /// </summary>
        private static XElement NameLevels(XElement permissionSet)
        {
            foreach (XElement level in permissionSet.Descendants().Where(e => e.Name == T + "PermissionLevel" || e.Name == T + "CalendarPermissionLevel").ToList())
            {
                string[] role;
                if (level.Value == "Custom")
                {
                    // A right left out of the request has its default: false, or None for the item access rights.
                    string[] rights = RightNames.Select((r, i) => (level.Parent.Element(T + r)?.Value ?? (i < 5 ? "false" : "None")).ToLowerInvariant()).ToArray();
                    role = Roles.FirstOrDefault(x => x.Skip(1).Select(v => v.ToLowerInvariant()).SequenceEqual(rights)
                        && (level.Name == T + "CalendarPermissionLevel" || !x[0].StartsWith("FreeBusy")));
                    if (role != null) level.Value = role[0];
                }
                else if ((role = Roles.FirstOrDefault(x => x[0] == level.Value)) != null)
                {
                    foreach (string right in RightNames) level.Parent.Element(T + right)?.Remove();
                    level.AddBeforeSelf(RightNames.Select((r, i) => new XElement(T + r, role[i + 1])));
                }
            }
            return permissionSet;
        }

        /// <summary>UserIds naming a known mailbox by address or SID get both and the display name, as Exchange returns them.</summary>
        private XElement WithSids(XElement element)
        {
            foreach (XElement userId in element.DescendantsAndSelf(T + "UserId").ToList())
            {
                string sid = userId.Element(T + "SID")?.Value;
                EwsMailbox user = mailboxes.Values.FirstOrDefault(m => m.Sid == sid);
                if (user != null && userId.Element(T + "PrimarySmtpAddress") == null) userId.Add(new XElement(T + "PrimarySmtpAddress", user.SmtpAddress));
                string address = userId.Element(T + "PrimarySmtpAddress")?.Value;
                if (address == null || !mailboxes.TryGetValue(address, out user)) continue;
                if (userId.Element(T + "SID") == null) userId.AddFirst(new XElement(T + "SID", user.Sid));
                if (userId.Element(T + "DisplayName") == null) userId.Element(T + "PrimarySmtpAddress").AddAfterSelf(new XElement(T + "DisplayName", address.Split('@')[0]));
            }
            return element;
        }

        private static string Smtp(XElement delegateUser)
        {
            return delegateUser.Descendants(T + "PrimarySmtpAddress").FirstOrDefault()?.Value;
        }

        private static XElement Message(string name, params object[] content)
        {
            return new XElement(M + name, new XAttribute("ResponseClass", "Success"), new XElement(M + "ResponseCode", "NoError"), content);
        }

        private static XElement Error(string name, string code, string text)
        {
            return new XElement(M + name, new XAttribute("ResponseClass", "Error"), new XElement(M + "MessageText", text), new XElement(M + "ResponseCode", code));
        }

        private EwsFolder LookUpFolder(EwsMailbox mailbox, XElement folderIdElement)
        {
            return LookUpFolderIn(mailbox, folderIdElement) ?? LookUpFolderIn(publicFolders, folderIdElement);
        }

        private EwsMailbox StoreOf(EwsMailbox mailbox, EwsFolder folder)
        {
            return publicFolders.Folders.ContainsValue(folder) ? publicFolders : mailbox;
        }

        private EwsFolder LookUpFolderIn(EwsMailbox mailbox, XElement folderIdElement)
        {
            if (folderIdElement.Name == T + "DistinguishedFolderId")
            {
                EwsFolder folder;
                return mailbox.Folders.TryGetValue(folderIdElement.Attribute("Id").Value, out folder) ? folder : null;
            }
            return mailbox.Folders.Values.FirstOrDefault(f => f.Id == (string)folderIdElement.Attribute("Id"));
        }

        private XElement FolderXml(EwsMailbox mailbox, EwsFolder folder)
        {
            mailbox = StoreOf(mailbox, folder);
            return new XElement(T + (folder.PermissionSet.Element(T + "CalendarPermissions") != null ? "CalendarFolder" : "Folder"), new XElement(T + "FolderId", new XAttribute("Id", folder.Id), new XAttribute("ChangeKey", folder.ChangeKey)),
                folder.ParentId == null ? null : new XElement(T + "ParentFolderId", new XAttribute("Id", folder.ParentId)),
                new XElement(T + "DisplayName", folder.DisplayName),
                new XElement(T + "ChildFolderCount", mailbox.Folders.Values.Count(f => f.ParentId == folder.Id)),
                new XElement(folder.PermissionSet));
        }

        private XElement GetFolder(EwsMailbox mailbox, XElement operation)
        {
            XElement messages = new XElement(M + "ResponseMessages");
            foreach (XElement id in operation.Element(M + "FolderIds").Elements())
            {
                EwsFolder folder = LookUpFolder(mailbox, id);
                messages.Add(folder == null ? Error("GetFolderResponseMessage", "ErrorFolderNotFound", "The specified folder could not be found in the store.")
                    : Message("GetFolderResponseMessage", new XElement(M + "Folders", FolderXml(mailbox, folder))));
            }
            return new XElement(M + "GetFolderResponse", messages);
        }

        private XElement FindFolder(EwsMailbox mailbox, XElement operation)
        {
            // Shallow gives the children of the parent, Deep every folder below it; a DisplayName
            // IsEqualTo restriction filters them and an indexed view pages them.
            EwsFolder parent = LookUpFolder(mailbox, operation.Element(M + "ParentFolderIds").Elements().First());
            if (parent == null)
            {
                return new XElement(M + "FindFolderResponse", new XElement(M + "ResponseMessages", Error("FindFolderResponseMessage", "ErrorFolderNotFound", "The specified folder could not be found in the store.")));
            }
            bool deep = (string)operation.Attribute("Traversal") == "Deep";
            // Only the first Constant in the request is read. It is compared exactly with
            // DisplayName, whatever field and operator the restriction names, where Exchange
            // evaluates the restriction as written.
            string name = operation.Descendants(T + "Constant").FirstOrDefault()?.Attribute("Value")?.Value;
            List<EwsFolder> found = new List<EwsFolder>();
            Queue<string> parents = new Queue<string>(new[] { parent.Id });
            while (parents.Count > 0)
            {
                string parentId = parents.Dequeue();
                foreach (EwsFolder child in StoreOf(mailbox, parent).Folders.Values.Where(f => f.ParentId == parentId))
                {
                    if (name == null || child.DisplayName == name) found.Add(child);
                    if (deep) parents.Enqueue(child.Id);
                }
            }
            XElement view = operation.Element(M + "IndexedPageFolderView");
            // The view's BasePoint is not read, so the offset always counts from the first folder.
            // Exchange counts from the last when BasePoint is End.
            int offset = view == null ? 0 : (int?)view.Attribute("Offset") ?? 0;
            int max = view == null ? found.Count : (int?)view.Attribute("MaxEntriesReturned") ?? found.Count;
            List<EwsFolder> page = found.Skip(offset).Take(max).ToList();
            return new XElement(M + "FindFolderResponse", new XElement(M + "ResponseMessages", Message("FindFolderResponseMessage",
                new XElement(M + "RootFolder", new XAttribute("IndexedPagingOffset", offset + page.Count), new XAttribute("TotalItemsInView", found.Count),
                    new XAttribute("IncludesLastItemInRange", offset + page.Count >= found.Count ? "true" : "false"),
                    new XElement(T + "Folders", page.Select(f => FolderXml(mailbox, f)))))));
        }

        private XElement DeleteFolder(EwsMailbox mailbox, XElement operation)
        {
            XElement messages = new XElement(M + "ResponseMessages");
            foreach (XElement id in operation.Element(M + "FolderIds").Elements())
            {
                EwsFolder folder = LookUpFolder(mailbox, id);
                // The request's DeleteType is not read: the folder and its items are dropped at
                // once. For MoveToDeletedItems, Exchange moves them to Deleted Items instead.
                if (folder == null || StandardFolders.Any(n => mailbox.Folders[n] == folder))
                {
                    // A distinguished folder cannot be deleted.
                    messages.Add(folder == null ? Error("DeleteFolderResponseMessage", "ErrorFolderNotFound", "The specified folder could not be found in the store.")
                        : Error("DeleteFolderResponseMessage", "ErrorDeleteDistinguishedFolder", "Distinguished folders cannot be deleted."));
                    continue;
                }
                mailbox.Folders.Remove(folder.Id);
                mailbox.Items.RemoveAll(i => i.FolderId == folder.Id);
                messages.Add(Message("DeleteFolderResponseMessage"));
            }
            return new XElement(M + "DeleteFolderResponse", messages);
        }

        /// <summary>The mailboxes and the public folders: an item id names its item in whichever of them holds it, as in Exchange.</summary>
        private IEnumerable<EwsMailbox> Stores => mailboxes.Values.Concat(new[] { publicFolders });

        private XElement DeleteItem(XElement operation)
        {
            XElement messages = new XElement(M + "ResponseMessages");
            foreach (XElement id in operation.Element(M + "ItemIds").Elements())
            {
                // DeleteType is not read here either. Each matching item is removed outright from
                // whichever store holds it, never moved to Deleted Items as Exchange does for
                // MoveToDeletedItems.
                int removed = Stores.Sum(m => m.Items.RemoveAll(i => i.Id == (string)id.Attribute("Id")));
                messages.Add(removed == 0 ? Error("DeleteItemResponseMessage", "ErrorItemNotFound", "The specified object was not found in the store.") : Message("DeleteItemResponseMessage"));
            }
            return new XElement(M + "DeleteItemResponse", messages);
        }

        /// <summary>User configurations are kept per folder and name, as the client sent them.</summary>
        private XElement UserConfiguration(EwsMailbox mailbox, XElement operation)
        {
            string kind = operation.Name.LocalName;
            XElement name = operation.Descendants().First(e => e.Name.LocalName == "UserConfigurationName");
            EwsFolder folder = LookUpFolder(mailbox, name.Elements().First());
            string key = (folder == null ? "" : folder.Id) + "/" + (string)name.Attribute("Name");
            XElement stored;
            bool exists = mailbox.UserConfigurations.TryGetValue(key, out stored);
            XElement message;
            if (folder == null)
            {
                message = Error(kind + "ResponseMessage", "ErrorFolderNotFound", "The specified folder could not be found in the store.");
            }
            else if (kind == "CreateUserConfiguration" && exists)
            {
                message = Error(kind + "ResponseMessage", "ErrorItemSave", "An object with the same name already exists.");
            }
            else if (kind != "CreateUserConfiguration" && !exists)
            {
                message = Error(kind + "ResponseMessage", "ErrorItemNotFound", "The specified object was not found in the store.");
            }
            else if (kind == "GetUserConfiguration")
            {
                // The whole stored configuration is returned, whatever UserConfigurationProperties
                // asks for. Exchange returns only the parts requested: Id, Dictionary, XmlData or
                // BinaryData.
                XElement copy = new XElement(stored);
                copy.Name = M + "UserConfiguration";
                message = Message(kind + "ResponseMessage", copy);
            }
            else
            {
                if (kind == "DeleteUserConfiguration") mailbox.UserConfigurations.Remove(key);
                else mailbox.UserConfigurations[key] = new XElement(operation.Element(M + "UserConfiguration"));
                message = Message(kind + "ResponseMessage");
            }
            return new XElement(M + kind + "Response", new XElement(M + "ResponseMessages", message));
        }

        private XElement UpdateFolder(EwsMailbox mailbox, XElement operation)
        {
            XElement messages = new XElement(M + "ResponseMessages");
            foreach (XElement change in operation.Descendants(T + "FolderChange"))
            {
                EwsFolder folder = LookUpFolder(mailbox, change.Elements().First());
                if (folder == null)
                {
                    messages.Add(Error("UpdateFolderResponseMessage", "ErrorFolderNotFound", "The specified folder could not be found in the store."));
                    continue;
                }
                foreach (XElement set in change.Descendants(T + "SetFolderField"))
                {
                    XElement value = set.Descendants(T + "PermissionSet").FirstOrDefault();
                    if (value != null) folder.PermissionSet = NameLevels(WithSids(new XElement(value)));
                    XElement displayName = set.Descendants(T + "DisplayName").FirstOrDefault();
                    if (displayName != null) folder.DisplayName = displayName.Value;
                }
                folder.ChangeKey = "ck" + NewId();
                messages.Add(Message("UpdateFolderResponseMessage", new XElement(M + "Folders", new XElement(T + "Folder",
                    new XElement(T + "FolderId", new XAttribute("Id", folder.Id), new XAttribute("ChangeKey", folder.ChangeKey))))));
            }
            return new XElement(M + "UpdateFolderResponse", messages);
        }

        private XElement GetItem(XElement operation)
        {
            List<XElement> wanted = operation.Descendants(T + "ExtendedFieldURI").ToList();
            XElement messages = new XElement(M + "ResponseMessages");
            foreach (XElement id in operation.Element(M + "ItemIds").Elements())
            {
                EwsItem item = Stores.SelectMany(m => m.Items).FirstOrDefault(i => i.Id == (string)id.Attribute("Id"));
                if (item == null)
                {
                    messages.Add(Error("GetItemResponseMessage", "ErrorItemNotFound", "The specified object was not found in the store."));
                    continue;
                }
                // Extended properties are returned only when the shape asks for them.
                IEnumerable<XElement> properties = item.ExtendedProperties.Where(p => wanted.Any(w =>
                    string.Equals((string)w.Attribute("PropertyName"), (string)p.Element(T + "ExtendedFieldURI").Attribute("PropertyName"), StringComparison.OrdinalIgnoreCase)
                    && string.Equals((string)w.Attribute("PropertySetId"), (string)p.Element(T + "ExtendedFieldURI").Attribute("PropertySetId"), StringComparison.OrdinalIgnoreCase)));
                // Every item is answered as a Message with the change key ck, whatever its
                // ItemClass. Exchange answers a calendar item, contact or task with its own
                // element type.
                messages.Add(Message("GetItemResponseMessage", new XElement(M + "Items", new XElement(T + "Message",
                    new XElement(T + "ItemId", new XAttribute("Id", item.Id), new XAttribute("ChangeKey", "ck")),
                    new XElement(T + "ParentFolderId", new XAttribute("Id", item.FolderId)),
                    new XElement(T + "ItemClass", item.ItemClass), new XElement(T + "Subject", item.Subject), properties))));
            }
            return new XElement(M + "GetItemResponse", messages);
        }

        /// <summary>The items of a folder (shallow), each with the extended properties the shape asks for.</summary>
        private XElement FindItem(EwsMailbox mailbox, XElement operation)
        {
            EwsFolder folder = LookUpFolder(mailbox, operation.Element(M + "ParentFolderIds").Elements().First());
            if (folder == null)
            {
                return new XElement(M + "FindItemResponse", new XElement(M + "ResponseMessages", Error("FindItemResponseMessage", "ErrorFolderNotFound", "The specified folder could not be found in the store.")));
            }
            List<XElement> wanted = operation.Descendants(T + "ExtendedFieldURI").ToList();
            // Traversal, restriction and any paging view are not read. Every item of the folder
            // comes back in one page, with IncludesLastItemInRange true, where Exchange applies
            // them.
            List<EwsItem> items = mailbox.Items.Where(i => i.FolderId == folder.Id).ToList();
            return new XElement(M + "FindItemResponse", new XElement(M + "ResponseMessages", Message("FindItemResponseMessage",
                new XElement(M + "RootFolder", new XAttribute("TotalItemsInView", items.Count), new XAttribute("IncludesLastItemInRange", "true"),
                    new XElement(T + "Items", items.Select(i => ItemXml(i, wanted)))))));
        }

        /// <summary>New items in the folder named by SavedItemFolderId (else the drafts), keeping subject, class and extended properties.</summary>
        private XElement CreateItem(EwsMailbox mailbox, XElement operation)
        {
            XElement target = operation.Element(M + "SavedItemFolderId")?.Elements().First();
            // MessageDisposition is not read: each item is saved and none is sent. Exchange sends
            // the item for SendOnly and SendAndSaveCopy.
            EwsFolder folder = target == null ? mailbox.Folders["drafts"] : LookUpFolder(mailbox, target);
            XElement messages = new XElement(M + "ResponseMessages");
            foreach (XElement element in operation.Element(M + "Items").Elements())
            {
                if (folder == null)
                {
                    messages.Add(Error("CreateItemResponseMessage", "ErrorFolderNotFound", "The specified folder could not be found in the store."));
                    continue;
                }
                EwsItem item = new EwsItem { Id = NewId(), FolderId = folder.Id, Subject = (string)element.Element(T + "Subject"), ItemClass = (string)element.Element(T + "ItemClass") ?? "IPM.Note" };
                item.ExtendedProperties.AddRange(element.Elements(T + "ExtendedProperty").Select(p => new XElement(p)));
                StoreOf(mailbox, folder).Items.Add(item);
                messages.Add(Message("CreateItemResponseMessage", new XElement(M + "Items", new XElement(T + "Message",
                    new XElement(T + "ItemId", new XAttribute("Id", item.Id), new XAttribute("ChangeKey", "ck"))))));
            }
            return new XElement(M + "CreateItemResponse", messages);
        }

        private static XElement ItemXml(EwsItem item, List<XElement> wanted)
        {
            // Extended properties are returned only when the shape asks for them (by name and set, or by tag).
            IEnumerable<XElement> properties = item.ExtendedProperties.Where(p => wanted.Any(w =>
            {
                XElement uri = p.Element(T + "ExtendedFieldURI");
                return (w.Attribute("PropertyTag") != null && string.Equals((string)w.Attribute("PropertyTag"), (string)uri.Attribute("PropertyTag"), StringComparison.OrdinalIgnoreCase))
                    || (w.Attribute("PropertyName") != null && string.Equals((string)w.Attribute("PropertyName"), (string)uri.Attribute("PropertyName"), StringComparison.OrdinalIgnoreCase)
                        && string.Equals((string)w.Attribute("PropertySetId"), (string)uri.Attribute("PropertySetId"), StringComparison.OrdinalIgnoreCase));
            }));
            return new XElement(T + "Message",
                new XElement(T + "ItemId", new XAttribute("Id", item.Id), new XAttribute("ChangeKey", "ck")),
                new XElement(T + "ParentFolderId", new XAttribute("Id", item.FolderId)),
                new XElement(T + "ItemClass", item.ItemClass), new XElement(T + "Subject", item.Subject), properties);
        }

        private XElement Delegates(EwsMailbox mailbox, string name, List<XElement> users)
        {
            return new XElement(M + name, new XAttribute("ResponseClass", "Success"), new XElement(M + "ResponseCode", "NoError"),
                new XElement(M + "ResponseMessages", users.Select(u =>
                {
                    XElement user = new XElement(u) { Name = M + "DelegateUser" };
                    return Message("DelegateUserResponseMessageType", user);
                })),
                new XElement(M + "DeliverMeetingRequests", mailbox.DeliverMeetingRequests));
        }

        private XElement ConvertId(XElement operation)
        {
            // Ids are converted between the formats by keeping the same bytes: EwsId/EntryId are
            // base64, HexEntryId is hex.
            string destination = operation.Attribute("DestinationFormat").Value;
            XElement messages = new XElement(M + "ResponseMessages");
            foreach (XElement id in operation.Element(M + "SourceIds").Elements())
            {
                string format = id.Attribute("Format").Value;
                byte[] bytes = format == "HexEntryId" ? Enumerable.Range(0, id.Attribute("Id").Value.Length / 2).Select(i => Convert.ToByte(id.Attribute("Id").Value.Substring(i * 2, 2), 16)).ToArray()
                    : Convert.FromBase64String(id.Attribute("Id").Value);
                // In Exchange, an EwsId wraps the entry id with further data, so the two formats
                // of one item differ in bytes. Here a converted id keeps its bytes, only
                // re-encoded.
                string converted = destination == "HexEntryId" ? string.Concat(bytes.Select(b => b.ToString("X2"))) : Convert.ToBase64String(bytes);
                messages.Add(Message("ConvertIdResponseMessage", new XElement(M + "AlternateId", new XAttribute(XNamespace.Get("http://www.w3.org/2001/XMLSchema-instance") + "type", "t:AlternateIdType"),
                    new XAttribute(XNamespace.Xmlns + "t", T), new XAttribute("Format", destination), new XAttribute("Id", converted), new XAttribute("Mailbox", (string)id.Attribute("Mailbox") ?? ""))));
            }
            return new XElement(M + "ConvertIdResponse", messages);
        }

        private string GetUserSettings(XElement operation)
        {
            XElement reply = new XElement(A + "GetUserSettingsResponseMessage", new XElement(A + "Response",
                new XElement(A + "ErrorCode", "NoError"), new XElement(A + "ErrorMessage"),
                new XElement(A + "UserResponses", operation.Descendants(A + "Mailbox").Select(mailbox =>
                {
                    bool known = mailboxes.ContainsKey(mailbox.Value);
                    return new XElement(A + "UserResponse",
                        new XElement(A + "ErrorCode", known ? "NoError" : "InvalidUser"), new XElement(A + "ErrorMessage", known ? "" : "Invalid user: '" + mailbox.Value + "'"),
                        new XElement(A + "UserSettings", known ? operation.Descendants(A + "Setting").Select(s => Setting(s.Value, mailbox.Value)).Where(s => s != null) : null));
                }))));
            return new XDocument(new XElement(S + "Envelope", new XAttribute(XNamespace.Xmlns + "s", S), new XElement(S + "Body", reply))).ToString();
        }

        private XElement Setting(string name, string smtp)
        {
            // Only these four settings are answered, and any other requested name is left out of
            // UserSettings. Autodiscover in Exchange answers many more.
            string value = name == "ExternalEwsUrl" || name == "InternalEwsUrl" ? Url
                : name == "UserDisplayName" ? smtp.Split('@')[0]
                : name == "AutoDiscoverSMTPAddress" ? smtp : null;
            return value == null ? null : new XElement(A + "UserSetting", new XAttribute(XNamespace.Get("http://www.w3.org/2001/XMLSchema-instance") + "type", "StringSetting"),
                new XElement(A + "Name", name), new XElement(A + "Value", value));
        }

        private static string Envelope(XElement body)
        {
            return new XDocument(new XElement(S + "Envelope", new XAttribute(XNamespace.Xmlns + "s", S), new XAttribute(XNamespace.Xmlns + "m", M), new XAttribute(XNamespace.Xmlns + "t", T),
                new XElement(S + "Header", new XElement(T + "ServerVersionInfo", new XAttribute("MajorVersion", "15"), new XAttribute("MinorVersion", "1"), new XAttribute("MajorBuildNumber", "2507"), new XAttribute("MinorBuildNumber", "6"))),
                new XElement(S + "Body", body))).ToString();
        }

        private static string Fault(string code, string message)
        {
            XNamespace e = "http://schemas.microsoft.com/exchange/services/2006/errors";
            return new XDocument(new XElement(S + "Envelope", new XAttribute(XNamespace.Xmlns + "s", S), new XElement(S + "Body", new XElement(S + "Fault",
                new XElement("faultcode", "s:Client"), new XElement("faultstring", message),
                new XElement("detail", new XElement(e + "ResponseCode", code), new XElement(e + "Message", message)))))).ToString();
        }

        private static void Reply(HttpListenerContext context, int status, string xml)
        {
            byte[] data = Encoding.UTF8.GetBytes(xml);
            context.Response.StatusCode = status;
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.ContentLength64 = data.Length;
            context.Response.OutputStream.Write(data, 0, data.Length);
            context.Response.Close();
        }
    }
}
