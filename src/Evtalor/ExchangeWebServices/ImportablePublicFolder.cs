/*
 * Public Folder entry from an import file. It carries the Exchange source the folder belongs to,
 * in addition to the folder identifiers and permissions. Deserialise reads a PublicFolder element,
 * where an EntryID child marks the legacy layout, and legacy entries are always treated as
 * on-premises. Unlike mailbox folders it is a top-level object, so it counts toward progress, and
 * its Merge advances ProgressIncrement.
 */
using Evtalor.ExchangeWebServices.Enumerations;
using Evtalor.ExchangeWebServices.Folders;
using Evtalor.ExchangeWebServices.Exceptions;

using Evtalor.RuntimeSupport.ActiveDirectory;

using System;
using System.Xml;

namespace Evtalor.ExchangeWebServices
{
    public partial class ImportManager
    {
        public class ImportablePublicFolder : ImportableFolder
        {
            internal ImportablePublicFolder(string displayName, string id, string path, EWSSettingsType source, bool isLegacy)
                : base(displayName, id, path, isLegacy)
            {
                // A legacy entry ignores the supplied source and is always on-premises.
                Source = isLegacy ? EWSSettingsType.OnPremises : source;
            }


            private ImportablePublicFolder(string displayName, string id, string path, EWSSettingsType source,
                SerialisablePermissionCollection permissions, bool isLegacy)
                : base(displayName, id, path, permissions, isLegacy)
            {
                Source = isLegacy ? EWSSettingsType.OnPremises : source;

                // Replaces the 0 set by the protected base constructor, because a Public Folder is
                // a top-level object counted once in the progress total.
                ProgressIncrement = 1;
            }


            // Properties

            public override string DisplayType => "Public Folder";

            public EWSSettingsType Source { get; }


            // Supporting methods

            internal static ImportablePublicFolder Deserialise(XmlReader reader,
                ADSearchConfiguration configuration, bool importingUsingPaths)
            {
                string displayName = null;
                string id = null;
                string path = null;

                // The Source attribute is read before moving into the children, because
                // GetAttribute reads the current element's attributes. Unknown is passed as the
                // fallback, and ImportManager rejects that source.
                EWSSettingsType source = reader.GetAttribute("Source").Deserialise(EWSSettingsType.Unknown);

                bool isLegacy = false;

                SerialisablePermissionCollection permissions = null;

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
                            case "Id":
                                {
                                    id = reader.ReadElementContentAsString();
                                    break;
                                }
                            // An EntryID makes the entry legacy. The value goes into the shared id
                            // variable, and the base constructor stores it as EntryId.
                            case "EntryID":
                                {
                                    id = reader.ReadElementContentAsString();
                                    isLegacy = true;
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
                        "The display name for the Public Folder is not present", reader);
                }

                // Outside path mode, either an Id or an EntryID satisfies this check.
                if (!importingUsingPaths && String.IsNullOrWhiteSpace(id))
                {
                    throw new MissingValueException(
                        "The ID of the Public Folder is not present", reader);
                }

                if (importingUsingPaths && String.IsNullOrWhiteSpace(path))
                {
                    throw new MissingValueException(
                        "The path of the Public Folder is not present", reader);
                }

                return new ImportablePublicFolder(displayName, id, path, source, permissions, isLegacy);
            }


            // ImportableFolder Members

            public override void Merge(ImportableObject obj)
            {
                // Appends permissions through ImportableFolder.Merge, then adds one to progress.
                // For example, three CSV rows for one Public Folder give ProgressIncrement 3.
                base.Merge(obj);

                // Update the progress

                ProgressIncrement++;
            }
        }
    }
}
