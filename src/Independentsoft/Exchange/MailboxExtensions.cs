/*
 * Keeps per-user XML for settings and a deployment log as hidden Inbox messages keyed by three
 * custom extended properties, and deletes roaming signature items from the mailbox. Reads and
 * removals both go through FindHiddenItems, which lists the Inbox with the name and identifier
 * properties and filters on the configuration name. Each caller then matches the identifier itself
 * and reads values through Value. Errors in the read, remove and write paths become an
 * EWSOperationResult through Classify, while the two roaming methods let exceptions propagate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evtalor.EmailSignatureManager.Shared;
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using Evtalor.EmailSignatureManager.Shared.Operations;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.Enumerations;

namespace Independentsoft.Exchange
{
    /// <summary>
    /// The hidden items the product keeps in a mailbox: messages in the Inbox marked hidden (PR_ATTR_HIDDEN) that carry
    /// the configuration name (settings or log), the identifier of the user they belong to ("UPN:…"; a shared mailbox
    /// holds one per user) and the XML itself; plus the clean-up of Outlook roaming signatures.
    /// </summary>
    internal static class MailboxExtensions
    {
        /// <summary>
        /// Items are found and read only through properties in this set. Changing the string leaves
        /// items already written with it unreadable here.
        /// </summary>
        private const string PROPERTY_SET = "6F2B5A4E-3C1D-4E8B-9A7F-2D5C8E1B4A60";
        /// <summary>
        /// A separate set, so RoamingIdentifierProperty is a different property from
        /// IdentifierProperty even though both are named "Identifier".
        /// </summary>
        private const string ROAMING_PROPERTY_SET = "2842957E-8ED9-439B-99B5-F681924BD972";

        /// <summary>
        /// Each written item carries all three properties. The name and identifier are used to find
        /// it, and the XML is fetched only for the one matching item.
        /// </summary>
        private static readonly CustomPropertyName ConfigurationNameProperty = new CustomPropertyName("ConfigurationName", PROPERTY_SET, MapiPropertyType.String);
        private static readonly CustomPropertyName IdentifierProperty = new CustomPropertyName("Identifier", PROPERTY_SET, MapiPropertyType.String);
        private static readonly CustomPropertyName XmlProperty = new CustomPropertyName(SignRuntime.Constants.XML_EXTENDED_PROPERTY_NAME, PROPERTY_SET, MapiPropertyType.String);
        private static readonly CustomPropertyName RoamingIdentifierProperty = new CustomPropertyName("Identifier", ROAMING_PROPERTY_SET, MapiPropertyType.String);

        /// <summary>
        /// RemoveHiddenItemsFromMailbox walks these in order and stops at the first failure, so a
        /// failed settings removal leaves log items in place.
        /// </summary>
        private static readonly string[] ConfigurationNames =
        {
            SignRuntime.Constants.MAILBOX_SIGNATURE_SETTINGS_IDENTIFIER,
            SignRuntime.Constants.MAILBOX_SIGNATURE_DEPLOYMENT_LOG_NAME
        };

        /// <summary>
        /// Reads the XML stored under the configuration name for the identifier. Items of that name without a matching
        /// identifier (written by older versions) are counted, but their XML is not returned.
        /// </summary>
        internal static ReadXmlFromMailboxResult ReadXmlFromMailbox(this Mailbox mailbox, Service service, string configName, string identifier,
            List<string> stepsTaken, int retryCount)
        {
            using (AuditedBlock ab = new AuditedBlock(new SignSharedOperation("MailboxExtensions.ReadXmlFromMailbox")))
            {
                try
                {
                    List<Item> items = FindHiddenItems(mailbox, service, configName);
                    stepsTaken?.Add(string.Format("Found {0} item(s) named '{1}' in mailbox '{2}'", items.Count, configName, mailbox.EmailAddress));

                    // The comparison ignores case and the first match wins, so further items with
                    // the same identifier are ignored. A null identifier matches an item that
                    // lacks the property, since Value returns null and string.Equals treats two
                    // nulls as equal.
                    Item match = items.FirstOrDefault(i => string.Equals(Value(i, IdentifierProperty), identifier, StringComparison.OrdinalIgnoreCase));
                    // Example: no items gives Unknown; three items of the name with none matching
                    // gives False; any match gives True.
                    TripleState foundValidIdentifier = items.Count == 0 ? TripleState.Unknown : (match != null ? TripleState.True : TripleState.False);

                    string xml = null;
                    if (match != null)
                    {
                        // The find call asked only for the name and identifier, so the XML comes
                        // from a second request for this one item, using an IdOnly shape plus the
                        // XML property.
                        Item entire = service.GetItem(match.ItemId, new ItemShape(ShapeType.IdOnly, new List<PropertyPath> { XmlProperty }));
                        xml = Value(entire, XmlProperty);
                        stepsTaken?.Add(string.Format("Read {0:#,##0} characters for identifier '{1}'", xml?.Length ?? 0, identifier));
                    }

                    ab.SetMethodResult("{0} item(s); identifier found: {1}", items.Count, foundValidIdentifier);
                    // The returned identifier is the stored value, which may differ in case from
                    // the one asked for. It is null when nothing matched.
                    return new ReadXmlFromMailboxResult(identifier, items.Count, foundValidIdentifier, match == null ? null : Value(match, IdentifierProperty), xml);
                }
                catch (Exception ex)
                {
                    ab.HandleFrameworkException(ex);
                    stepsTaken?.Add("ERROR: " + ex.Message);
                    // Any failure, including one in the find call, yields a result built from
                    // Classify rather than an exception.
                    return new ReadXmlFromMailboxResult(Classify(ex), identifier);
                }
            }
        }

        /// <summary>
        /// Removes the settings and log items of the identifier. Finding none is a failure of this server only when
        /// <paramref name="treatNotFoundAsError"/> is set.
        /// </summary>
        internal static EWSOperationResult RemoveHiddenItemsFromMailbox(this Mailbox mailbox, Service service, string identifier, bool treatNotFoundAsError,
            List<string> stepsTaken)
        {
            using (AuditedBlock ab = new AuditedBlock(new SignSharedOperation("MailboxExtensions.RemoveHiddenItemsFromMailbox")))
            {
                int removed = 0;
                foreach (string configName in ConfigurationNames)
                {
                    // removed is passed by ref, so it counts deletions across both names. A
                    // non-success result is returned at once.
                    EWSOperationResult result = RemoveHiddenItems(mailbox, service, configName, identifier, ab, stepsTaken, ref removed);
                    if (result != EWSOperationResult.Success)
                        return result;
                }

                // Example: zero deletions with the flag set gives ThisServerFailed, while one
                // deletion under either name is enough for Success.
                if (removed == 0 && treatNotFoundAsError)
                {
                    stepsTaken?.Add(string.Format("No hidden items were found for identifier '{0}'", identifier));
                    return EWSOperationResult.ThisServerFailed;
                }

                return EWSOperationResult.Success;
            }
        }

        /// <summary>
        /// Applies the same rule to a single configuration name. A failure from RemoveHiddenItems
        /// is returned unchanged, and only a success with nothing removed can become
        /// ThisServerFailed.
        /// </summary>
        internal static EWSOperationResult RemoveHiddenItemsFromMailbox(Mailbox mailbox, Service service, string configName, string identifier,
            bool treatNotFoundAsError, AuditedBlock parent, List<string> stepsTaken, bool retry)
        {
            int removed = 0;
            EWSOperationResult result = RemoveHiddenItems(mailbox, service, configName, identifier, parent, stepsTaken, ref removed);

            if (result == EWSOperationResult.Success && removed == 0 && treatNotFoundAsError)
                result = EWSOperationResult.ThisServerFailed;

            return result;
        }

        /// <summary>
        /// Writes the XML as a new hidden item; callers remove the earlier item of the identifier first.
        /// </summary>
        internal static EWSOperationResult WriteXmlToMailbox(Mailbox mailbox, Service service, string configName, string identifier, string xml,
            AuditedBlock parent, List<string> stepsTaken, bool retry)
        {
            try
            {
                Message item = new Message();
                item.Subject = configName;
                // The three custom properties written here are the ones FindHiddenItems and Value
                // read back. The subject only mirrors the name.
                item.ExtendedProperties.Add(new ExtendedProperty(PropertyTagHidden, true));
                item.ExtendedProperties.Add(new ExtendedProperty(ConfigurationNameProperty, configName));
                item.ExtendedProperties.Add(new ExtendedProperty(IdentifierProperty, identifier));
                item.ExtendedProperties.Add(new ExtendedProperty(XmlProperty, xml));

                // The item must go to the Inbox, because FindHiddenItems searches only there.
                service.CreateItem(item, new StandardFolderId(StandardFolder.Inbox, mailbox));

                parent?.WriteLine("Wrote '{0}' ({1:#,##0} characters) for '{2}' to mailbox '{3}'", configName, xml?.Length ?? 0, identifier, mailbox.EmailAddress);
                stepsTaken?.Add(string.Format("Wrote '{0}' to mailbox '{1}'", configName, mailbox.EmailAddress));
                return EWSOperationResult.Success;
            }
            catch (Exception ex)
            {
                // With retry set, the exception reaches the caller unlogged and unclassified, so
                // the caller's own retry logic can act on it.
                if (retry)
                    throw;

                parent?.HandleFrameworkException(ex);
                stepsTaken?.Add("ERROR: " + ex.Message);
                return Classify(ex);
            }
        }

        /// <summary>
        /// Removes the roaming signature settings items (new, reply and list) from the mailbox root when asked.
        /// </summary>
        internal static void RemoveRoamingSignatureSettings(this Mailbox mailbox, Service service, bool remove)
        {
            // Nothing is searched and no audit entry is written when remove is false.
            if (!remove)
                return;

            using (AuditedBlock ab = new AuditedBlock(new SignSharedOperation("MailboxExtensions.RemoveRoamingSignatureSettings")))
            {
                FindItemResponse response = service.FindItem(new StandardFolderId(StandardFolder.MailboxRoot, mailbox), new List<PropertyPath> { RoamingIdentifierProperty });
                foreach (Item item in response.Items.Where(i => i.IsRoamingSignatureSettings(RoamingIdentifierProperty)))
                {
                    // HardDelete removes the item permanently rather than moving it to Deleted
                    // Items. The loop reads the already fetched response, so deleting does not
                    // disturb the enumeration.
                    service.DeleteItem(item.ItemId, DeleteType.HardDelete);
                    ab.WriteLine("Removed roaming signature settings item");
                }
            }
        }

        /// <summary>
        /// Removes the roaming signature definitions: items in folders below the mailbox root whose definition names the
        /// folder as a member of the roaming signature list.
        /// </summary>
        internal static void RemoveRoamingSignatureDefinitions(this Mailbox mailbox, Service service, bool remove)
        {
            if (!remove)
                return;

            using (AuditedBlock ab = new AuditedBlock(new SignSharedOperation("MailboxExtensions.RemoveRoamingSignatureDefinitions")))
            {
                // Deep traversal returns every folder beneath the root, and one FindItem follows
                // per folder, so the request count grows with the folder count.
                var folders = service.FindFolder(new List<FolderId> { new StandardFolderId(StandardFolder.MailboxRoot, mailbox) }, new FolderShape(ShapeType.Default), FolderQueryTraversal.Deep);
                foreach (FindFolderResponse folderResponse in folders)
                {
                    foreach (Folder folder in folderResponse.Folders)
                    {
                        // No extra properties are requested. IsRoamingSignatureDefinition is given
                        // the service and folder to decide each item.
                        FindItemResponse items = service.FindItem(folder.FolderId, new List<PropertyPath>());
                        foreach (Item item in items.Items.Where(i => i.IsRoamingSignatureDefinition(service, folder)))
                        {
                            service.DeleteItem(item.ItemId, DeleteType.HardDelete);
                            ab.WriteLine("Removed roaming signature definition '{0}'", folder.DisplayName);
                        }
                    }
                }
            }
        }

        private static PropertyTag PropertyTagHidden => MapiPropertyTag.PR_ATTR_HIDDEN;

        private static List<Item> FindHiddenItems(Mailbox mailbox, Service service, string configName)
        {
            // Both properties are requested so callers can match the identifier without another
            // call. Items without a name property have a null value and are dropped unless
            // configName is null.
            var paths = new List<PropertyPath> { ConfigurationNameProperty, IdentifierProperty };
            FindItemResponse response = service.FindItem(new StandardFolderId(StandardFolder.Inbox, mailbox), paths);

            return response.Items.Where(i => string.Equals(Value(i, ConfigurationNameProperty), configName, StringComparison.OrdinalIgnoreCase)).ToList();
        }

        private static EWSOperationResult RemoveHiddenItems(Mailbox mailbox, Service service, string configName, string identifier,
            AuditedBlock parent, List<string> stepsTaken, ref int removed)
        {
            try
            {
                foreach (Item item in FindHiddenItems(mailbox, service, configName))
                {
                    // If a delete throws, the catch returns a failure, but items already deleted
                    // stay deleted and remain counted in removed.
                    if (string.Equals(Value(item, IdentifierProperty), identifier, StringComparison.OrdinalIgnoreCase))
                    {
                        service.DeleteItem(item.ItemId, DeleteType.HardDelete);
                        removed++;
                        stepsTaken?.Add(string.Format("Removed '{0}' for '{1}' from mailbox '{2}'", configName, identifier, mailbox.EmailAddress));
                    }
                }

                return EWSOperationResult.Success;
            }
            catch (Exception ex)
            {
                parent?.HandleFrameworkException(ex);
                stepsTaken?.Add("ERROR: " + ex.Message);
                return Classify(ex);
            }
        }

        private static string Value(Item item, ExtendedPropertyPath path)
        {
            // Returns null for a null item, a null property collection or a missing property. When
            // several properties match, the first one wins.
            return item?.ExtendedProperties?.FirstOrDefault(p => p.PropertyPath != null && p.PropertyPath.IsEqual(path))?.Value;
        }

        /// <summary>
        /// A missing or unreachable mailbox is a failure of this server (another may serve it); anything else is fatal.
        /// </summary>
        private static EWSOperationResult Classify(Exception ex)
        {
            // Only a service error whose response code lacks "Mailbox", in any case, is fatal.
            // Example: ErrorAccessDenied gives FatalErrorOccurred, ErrorMailboxStoreUnavailable
            // gives ThisServerFailed, and any other exception type or a null code gives
            // ThisServerFailed.
            if (ex is ServiceRequestException sre && sre.ResponseCode != null && sre.ResponseCode.IndexOf("Mailbox", StringComparison.OrdinalIgnoreCase) < 0)
                return EWSOperationResult.FatalErrorOccurred;

            return EWSOperationResult.ThisServerFailed;
        }
    }
}
