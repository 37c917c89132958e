/*
 * Runs one connectivity probe against an EWSServer and reports the outcome as a
 * TestConnectivityResult, which holds either a success message or the caught exception.
 * GetServiceAndMailbox supplies the Service and Mailbox, and the mechanism picks which read calls
 * are made. Each response checked with Validate is also passed to server.UpdateVersionFrom, and
 * progress and the outcome are written to the AuditedBlock.
 */
using System;
using Independentsoft.Exchange;
using Evtalor.ExchangeWebServices.Enumerations;
using Evtalor.ExchangeWebServices.Folders;
using Evtalor.ExchangeWebServices.Operations;
using Evtalor.ExchangeWebServices.OutOfOffice;
using Evtalor.RuntimeSupport;

namespace Evtalor.ExchangeWebServices
{
    using Common;

    public static partial class EWSServerExtensions
    {
        /// <summary>
        /// Connects to the server as GetServiceAndMailbox builds it and makes the calls the mechanism
        /// names: ReadInboxOnly reads the Inbox folder, ReadInboxWithOWA also lists an item of it,
        /// ReadOutOfOffice reads the mailbox's out-of-office settings and ReadPublicFolders reads the
        /// public folders root and lists its child folders. Any failure is returned, never thrown.
        /// </summary>
        public static EWSServer.TestConnectivityResult TestConnectivity(this EWSServer server, bool useImpersonation, EWSServer.TestConnectivityMechanism mechanism)
        {
            using (AuditedBlock block = new AuditedBlock(new EWSOperation("EWSServer.TestConnectivity")))
            {
                try
                {
                    block.WriteLine("Testing the connectivity to '{0}' ({1})...", server.ResolvedUrl, mechanism);

                    server.GetServiceAndMailbox(useImpersonation, out Service service, out Mailbox mailbox);
                    if (service == null)
                    {
                        // This throw and every other throw in the try end in the catch below, so a
                        // missing URL comes back as a failed result, not an exception.
                        throw new EWSException("No URL available for this server");
                    }

                    string message;
                    switch (mechanism)
                    {
                        case EWSServer.TestConnectivityMechanism.ReadOutOfOffice:
                            // Only this branch needs an address; the other branches work with a
                            // null mailbox.
                            if (mailbox == null)
                            {
                                throw new EWSException("No mailbox address available to read the out-of-office settings");
                            }
                            // Validate with ThrowForAll turns an error response into an exception,
                            // which the catch below returns as the failure.
                            OutOfOfficeResponse oof = service.GetOutOfOfficeWithRetry(mailbox.EmailAddress).Validate(service, InvalidResponseAction.ThrowForAll, block);
                            server.UpdateVersionFrom(oof, block);
                            message = "Read the out-of-office settings of " + mailbox.EmailAddress;
                            break;

                        case EWSServer.TestConnectivityMechanism.ReadPublicFolders:
                            FolderId rootId = new StandardFolderId(StandardFolder.PublicFoldersRoot);
                            // The root is read through the retrying helper, while FindFolder is
                            // called directly. A null root or a null Folders list shows in the
                            // message as an empty name or a count of 0.
                            Folder root = service.GetFolderWithRetry(rootId, false);
                            FindFolderResponse children = service.FindFolder(rootId).Validate(service, InvalidResponseAction.ThrowForAll, block);
                            server.UpdateVersionFrom(children, block);
                            message = String.Format("Read the public folders root '{0}' ({1} child folder(s))", root?.DisplayName, children.Folders?.Count ?? 0);
                            break;

                        default:
                            // ReadInboxOnly, ReadInboxWithOWA and any other value land here; when
                            // there is no mailbox, the Inbox id is built without one.
                            FolderId inboxId = (mailbox != null) ? new StandardFolderId(StandardFolder.Inbox, mailbox) : new StandardFolderId(StandardFolder.Inbox);
                            Folder inbox = service.GetFolderWithRetry(inboxId, false);
                            if (inbox == null)
                            {
                                throw new EWSException("The Inbox folder could not be read");
                            }
                            message = "Read the Inbox folder '" + inbox.DisplayName + "'";
                            if (mechanism == EWSServer.TestConnectivityMechanism.ReadInboxWithOWA)
                            {
                                // The page view starts at offset 0 from the beginning and asks for
                                // at most one item, which is enough to show that listing works.
                                FindItemResponse items = service.FindItem(inboxId, new IndexedPageView(0, IndexBasePoint.Beginning, 1)).Validate(service, InvalidResponseAction.ThrowForAll, block);
                                server.UpdateVersionFrom(items, block);
                                // For an Inbox named 'Inbox' the message becomes "Read the Inbox
                                // folder 'Inbox' and listed its items".
                                message += " and listed its items";
                            }
                            break;
                    }

                    block.WriteLine("Connectivity test succeeded: {0}", message);
                    return new EWSServer.TestConnectivityResult(message);
                }
                catch (Exception ex)
                {
                    block.WriteLine("Connectivity test failed: {0}", ex.Message);
                    return new EWSServer.TestConnectivityResult(ex);
                }
            }
        }
    }
}
