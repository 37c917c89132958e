/*
 * Holds one mailbox's import data: its account identifiers, the folders whose permissions are to
 * be set, and optional delegate settings. Deserialise reads a Mailbox or AddressEntry element. It
 * takes folders from a "Folders" list in the current layout, or from a nested legacy "Folder"
 * tree, and checks that the identifier its layout needs is present. IsEqualTo and Merge let
 * consecutive CSV records for the same mailbox be folded into one object before ImportManager
 * imports it.
 */
using Evtalor.ExchangeWebServices.Delegates;
using Evtalor.ExchangeWebServices.Exceptions;

using Evtalor.RuntimeSupport.ActiveDirectory;

using System;
using System.Xml;
using System.Collections.Generic;

namespace Evtalor.ExchangeWebServices
{
    public partial class ImportManager
    {
        public class ImportableMailbox : ImportableObject
        {
            // Constructor

            internal ImportableMailbox(string displayName, string distinguishedName, string address, bool isLegacy)
                : base(displayName, isLegacy)
            {
                DistinguishedName = distinguishedName;
                Address = address;

                Folders = new List<ImportableFolder>();

                // A current-layout mailbox built here gets an empty delegate settings object, so
                // ImportManager applies delegates. A legacy mailbox gets null, and delegates are
                // skipped.
                if (!isLegacy)
                {
                    DelegateSettings = new DelegateSettings();
                }
                else
                {
                    DelegateSettings = null;
                }
            }


            private ImportableMailbox(string displayName, string distinguishedName, string address,
                List<ImportableFolder> folders, DelegateSettings settings, bool isLegacy)
                : base(displayName, isLegacy)
            {
                DistinguishedName = distinguishedName;
                Address = address;

                // Folders is never null. DelegateSettings is whatever was parsed, which is null
                // when no Delegates element was present.
                Folders = folders ?? new List<ImportableFolder>();

                DelegateSettings = settings;
            }


            // Properties

            public override string DisplayType => "mailbox";

            public string DistinguishedName { get; }

            public string Address { get; }

            public List<ImportableFolder> Folders { get; }

            public DelegateSettings DelegateSettings { get; }


            // Supporting methods

            internal static ImportableMailbox Deserialise(XmlReader reader,
                bool isLegacy, bool importingUsingPaths, ADSearchConfiguration configuration)
            {
                string displayName = null;
                string distinguishedName = null;
                string address = null;

                List<ImportableFolder> folders = null;

                DelegateSettings settings = null;

                bool read = reader.Read();

                // This uses the same depth-bounded loop as the folder parsers; it ends on the
                // mailbox's end tag.
                int minDepth = reader.Depth;

                while (read && reader.Depth >= minDepth)
                {
                    bool objectProcessed = false;

                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        objectProcessed = true;

                        switch (reader.Name)
                        {
                            case "DisplayName":
                                {
                                    displayName = reader.ReadElementContentAsString();
                                    break;
                                }
                            case "DN":
                                {
                                    distinguishedName = reader.ReadElementContentAsString();
                                    break;
                                }
                            case "Address":
                                {
                                    address = reader.ReadElementContentAsString();
                                    break;
                                }
                            // Read only to move the reader past it; the value is not used.
                            case "EntryID":
                                {
                                    // Deliberately ignored
                                    reader.ReadElementContentAsString();
                                    break;
                                }
                            case "Folders":
                                {
                                    // Only the current layout parses a Folders element here; in
                                    // legacy files the whole element is skipped.
                                    if (!isLegacy)
                                    {
                                        folders = ImportableFolder.DeserialiseCollection(
                                            reader, false, importingUsingPaths, configuration);
                                    }
                                    else
                                    {
                                        reader.Skip();
                                    }

                                    break;
                                }
                            case "Delegates":
                                {
                                    settings = DelegateSettings.Deserialise(reader);
                                    break;
                                }
                            case "Folder":
                                {
                                    // A legacy mailbox has a root Folder that holds the rest as
                                    // descendants, and DeserialiseLegacy flattens that tree. A
                                    // second root Folder replaces the list built from the first.
                                    if (isLegacy)
                                    {
                                        folders = ImportableFolder.DeserialiseLegacy(
                                            reader, importingUsingPaths, configuration);
                                    }
                                    else
                                    {
                                        reader.Skip();
                                    }

                                    break;
                                }
                            default:
                                {
                                    objectProcessed = false;
                                    break;
                                }
                        }
                    }

                    if (!objectProcessed)
                    {
                        read = reader.Read();
                    }
                }

                // Validate the data

                if (String.IsNullOrWhiteSpace(displayName))
                {
                    throw new MissingValueException(
                        "The display name for the mailbox is not present", reader);
                }

                // Current files must carry a DN and legacy files an Address. ImportManager uses
                // whichever it finds, trying the DN first.
                if (!isLegacy && String.IsNullOrWhiteSpace(distinguishedName))
                {
                    throw new MissingValueException(
                        "The distinguished name for the mailbox is not present", reader);
                }

                if (isLegacy && String.IsNullOrWhiteSpace(address))
                {
                    throw new MissingValueException(
                        "The address for the mailbox is not present", reader);
                }

                return new ImportableMailbox(displayName, distinguishedName, address, folders, settings, isLegacy);
            }


            // ImportableObject Members

            public override bool IsEqualTo(ImportableObject obj)
            {
                bool equal = false;

                if (obj is ImportableMailbox mailbox)
                {
                    // The DN is compared whenever this mailbox has one, and the result is false if
                    // the other mailbox lacks it. Otherwise the Address is compared. If neither is
                    // present, the result is false.
                    if (!String.IsNullOrWhiteSpace(DistinguishedName))
                    {
                        equal = String.Equals(DistinguishedName, mailbox.DistinguishedName, StringComparison.OrdinalIgnoreCase);
                    }
                    else if (!String.IsNullOrWhiteSpace(Address))
                    {
                        equal = String.Equals(Address, mailbox.Address, StringComparison.OrdinalIgnoreCase);
                    }
                }

                return equal;
            }


            public override void Merge(ImportableObject obj)
            {
                // Folders are matched one by one with ImportableFolder.IsEqualTo. A match merges
                // permissions into the existing folder, and an unmatched folder is appended, so
                // folder order follows first appearance. Each merge adds one to ProgressIncrement,
                // so a mailbox built from three CSV rows reports 3.
                if (obj is ImportableMailbox mailbox)
                {
                    // Find any folders that need to be merged togther

                    foreach (ImportableFolder folder in mailbox.Folders)
                    {
                        bool merged = false;

                        foreach (ImportableFolder currentFolder in Folders)
                        {
                            if (folder.IsEqualTo(currentFolder))
                            {
                                currentFolder.Merge(folder);

                                merged = true;
                                break;
                            }
                        }

                        if (!merged)
                        {
                            Folders.Add(folder);
                        }
                    }

                    // Merge together the delegates collection, overwriting the existing settings

                    if (DelegateSettings != null && mailbox.DelegateSettings != null)
                    {
                        // Delegates are appended, and DeliverMeetingRequests takes the incoming
                        // value. When either side's settings are null, delegates are not merged.
                        DelegateSettings.Delegates.AddRange(mailbox.DelegateSettings.Delegates);

                        DelegateSettings.DeliverMeetingRequests = mailbox.DelegateSettings.DeliverMeetingRequests;
                    }

                    // Update the progress

                    ProgressIncrement++;
                }
                else
                {
                    throw new ArgumentException("Supplied object is not of the correct type (ImportableMailbox)", nameof(obj));
                }
            }
        }
    }
}
