/*
 * Represents one folder's permissions read from an import file and parses the folder elements of
 * both file layouts. The current layout gives a flat "Folders" list of "Folder" elements, each
 * identified by an Id. The legacy layout nests each folder's subfolders inside it, identified by
 * an EntryID, and is flattened into a list with each parent before its descendants. The
 * constructors store the identifier in Id or EntryId according to the legacy flag. IsEqualTo and
 * Merge let CSV records and mailbox merges combine permissions for the same folder.
 */
using Evtalor.ExchangeWebServices.Folders;
using Evtalor.ExchangeWebServices.Exceptions;

using Evtalor.RuntimeSupport.ActiveDirectory;

using System;
using System.Xml;
using System.Collections.Generic;

namespace Evtalor.ExchangeWebServices
{
    public partial class ImportManager
    {
        /// <summary>
        /// Also the base of ImportablePublicFolder, which reuses the identifiers, the permissions
        /// and Merge.
        /// </summary>
        public class ImportableFolder : ImportableObject
        {
            // Constructor

            internal ImportableFolder(string displayName, string id, string path, bool isLegacy)
                : base(displayName, isLegacy)
            {
                // One identifier argument is routed by format. A legacy folder's value becomes
                // EntryId and Id stays null; for the current format it is the reverse.
                Id = isLegacy ? null : id;
                EntryId = isLegacy ? id : null;

                Path = path;

                // This constructor keeps the base ProgressIncrement of 1.
                Permissions = new SerialisablePermissionCollection();
            }


            protected ImportableFolder(string displayName, string id, string path,
                SerialisablePermissionCollection permissions, bool isLegacy)
                : base(displayName, isLegacy)
            {
                Id = isLegacy ? null : id;
                EntryId = isLegacy ? id : null;

                Path = path;

                // Permissions is never null after construction, which Merge relies on.
                Permissions = permissions ?? new SerialisablePermissionCollection();

                // Folders built through this constructor add nothing to progress on their own; a
                // mailbox's increment covers them.
                ProgressIncrement = 0;
            }


            // Properties

            public override string DisplayType => "folder";

            public string Id { get; }

            public string EntryId { get; }

            public string Path { get; }

            public SerialisablePermissionCollection Permissions { get; }


            // Supporting methods

            private static ImportableFolder DeserialiseCurrent(XmlReader reader, bool importingUsingPaths)
            {
                // Parses one current-format Folder element. The reader starts on the element and
                // ends on its end tag; children are matched by name, and unknown children are
                // stepped over.
                string displayName = null;
                string id = null;
                string path = null;

                SerialisablePermissionCollection permissions = null;

                bool read = reader.Read();

                // The first Read moves onto the first child, and its depth marks the folder's
                // content. The loop stops once the reader climbs back out to the Folder end tag.
                int minDepth = reader.Depth;

                while (read && reader.Depth >= minDepth)
                {
                    bool objectProcessed = false;

                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        // Each element handler below moves the reader past its element, so the
                        // flag suppresses the extra Read.
                        objectProcessed = true;

                        switch (reader.Name)
                        {
                            case "DisplayName":
                                {
                                    displayName = reader.ReadElementContentAsString();
                                    break;
                                }
                            case "Id":
                                {
                                    id = reader.ReadElementContentAsString();
                                    break;
                                }
                            case "Path":
                                {
                                    path = reader.ReadElementContentAsString();
                                    break;
                                }
                            case "Permissions":
                                {
                                    // Permissions in this layout are parsed with a null search
                                    // configuration; the legacy parser passes one through.
                                    permissions = SerialisablePermissionCollection.Deserialise(reader, null);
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
                        "The display name for the folder is not present", reader);
                }

                // In path mode, a folder with a Path but no Id is accepted. Outside path mode, the
                // same folder throws because Id is required.
                if (!importingUsingPaths && String.IsNullOrWhiteSpace(id))
                {
                    throw new MissingValueException(
                        "The ID of the folder is not present", reader);
                }

                if (importingUsingPaths && String.IsNullOrWhiteSpace(path))
                {
                    throw new MissingValueException(
                        "The path of the folder is not present", reader);
                }

                // Permissions can be null here when the element is absent; the folder then holds
                // an empty collection.
                return new ImportableFolder(displayName, id, path, permissions, false);
            }


            /// <summary>
            /// Parses one legacy Folder element and returns it followed by every folder nested in
            /// its "Folders" child. It recurses through DeserialiseCollection, so every level is
            /// flattened.
            /// </summary>
            internal static List<ImportableFolder> DeserialiseLegacy(XmlReader reader,
                bool importingUsingPaths, ADSearchConfiguration configuration)
            {
                string displayName = null;
                string entryId = null;
                string path = null;

                SerialisablePermissionCollection permissions = null;

                List<ImportableFolder> folders = null;

                bool read = reader.Read();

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
                            case "EntryID":
                                {
                                    entryId = reader.ReadElementContentAsString();
                                    break;
                                }
                            case "Path":
                                {
                                    path = reader.ReadElementContentAsString();
                                    break;
                                }
                            case "Permissions":
                                {
                                    permissions = SerialisablePermissionCollection.Deserialise(reader, configuration);
                                    break;
                                }
                            case "Folders":
                                {
                                    // Nested folders are parsed as legacy, which calls back into
                                    // this method for each child Folder.
                                    folders = DeserialiseCollection(reader, true, importingUsingPaths, configuration);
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
                        "The display name for the folder is not present", reader);
                }

                // Only EntryID is required here; Path is not checked, even in path mode.
                if (String.IsNullOrWhiteSpace(entryId))
                {
                    throw new MissingValueException(
                        "The Entry ID of the folder is not present", reader);
                }

                List<ImportableFolder> results = new List<ImportableFolder>();

                // For example, a legacy Inbox containing Projects, which contains Archive, gives
                // the list [Inbox, Projects, Archive].
                ImportableFolder current = new ImportableFolder(displayName, entryId, path, permissions, true);

                results.Add(current);

                if (folders != null)
                {
                    results.AddRange(folders);
                }

                return results;
            }


            /// <summary>
            /// Reads the Folder children of a "Folders" element in either layout. Elements with
            /// other names are read past without being parsed, and an empty element gives an empty
            /// list.
            /// </summary>
            internal static List<ImportableFolder> DeserialiseCollection(
                XmlReader reader, bool isLegacy, bool importingUsingPaths,
                ADSearchConfiguration configuration)
            {
                List<ImportableFolder> folders = new List<ImportableFolder>();

                bool read = reader.Read();

                int minDepth = reader.Depth;

                while (read && reader.Depth >= minDepth)
                {
                    bool folderProcessed = false;

                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        folderProcessed = true;

                        if (reader.Name == "Folder")
                        {
                            // A legacy Folder can add several entries, itself and its descendants;
                            // a current Folder adds exactly one.
                            if (isLegacy)
                            {
                                List<ImportableFolder> legacyFolders = DeserialiseLegacy(reader, importingUsingPaths, configuration);

                                folders.AddRange(legacyFolders);
                            }
                            else
                            {
                                ImportableFolder folder = DeserialiseCurrent(reader, importingUsingPaths);

                                folders.Add(folder);
                            }
                        }
                        else
                        {
                            folderProcessed = false;
                        }
                    }

                    if (!folderProcessed)
                    {
                        read = reader.Read();
                    }
                }

                return folders;
            }


            // ImportableObject Members

            public override bool IsEqualTo(ImportableObject obj)
            {
                // NOTE: This is a slightly weird case, and this method
                //       is more or less a place holder.  There should be
                //       no instances of duplicate folders that the user
                //       needs to worry about - since the import mechanism
                //       merges the folder's permissions together by default

                bool equal = false;

                // Identifiers are tried in the order Id, Path, EntryId, and each is used only when
                // both folders have it. Id compares case-sensitively, while Path and EntryId
                // ignore case. A non-folder argument gives false.
                if (obj is ImportableFolder folder)
                {
                    if (!String.IsNullOrWhiteSpace(Id) && !String.IsNullOrWhiteSpace(folder.Id))
                    {
                        equal = String.Equals(Id, folder.Id, StringComparison.Ordinal);
                    }
                    else if (!String.IsNullOrWhiteSpace(Path) && !String.IsNullOrWhiteSpace(folder.Path))
                    {
                        equal = String.Equals(Path, folder.Path, StringComparison.OrdinalIgnoreCase);
                    }
                    else if (!String.IsNullOrWhiteSpace(EntryId) && !String.IsNullOrWhiteSpace(folder.EntryId))
                    {
                        equal = String.Equals(EntryId, folder.EntryId, StringComparison.OrdinalIgnoreCase);
                    }
                    else
                    {
                        // Throws when no identifier is present on both folders, for example when
                        // one has only an Id and the other only a Path. Inside
                        // ImportableMailbox.Merge, this ends the merge with an exception.
                        throw new ApplicationException("Unable to compare the folders because they do not have a common comparable property defined");
                    }
                }

                return equal;
            }


            public override void Merge(ImportableObject obj)
            {
                // Appends the other folder's permissions. Duplicates are not removed here, and
                // ProgressIncrement does not change, so a merged mailbox folder adds no progress.
                if (obj is ImportableFolder folder)
                {
                    // Both collections are non-null; folders deserialised without a
                    // Permissions element hold an empty collection.
                    Permissions.AddRange(folder.Permissions);

                    /* NOTE: If other properties are to be added then this
                             needs some more intelligent work */
                }
                else
                {
                    throw new ArgumentException("Supplied object is not of the correct type (ImportableFolder)", nameof(obj));
                }
            }
        }
    }
}
