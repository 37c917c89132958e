/*
 * A dictionary of installed template info, keyed by string, for a single template type, also
 * recording the connection type and UTC time the set was generated. It splits its entries by
 * whether they were deployed and deletes each entry's old images folder inside one audited block
 * that logs per template. Constants holds the element and attribute names of the Info XML form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using Evtalor.EmailSignatureManager.Shared.Operations;
using Evtalor.RuntimeSupport;

namespace Evtalor.EmailSignatureManager.Shared.Models
{
    internal partial class InstalledTemplateCollection : Dictionary<string, InstalledTemplateInfo>
    {
        internal static class Constants
        {
            internal const string XML_ROOT_ELEMENT_NAME = "Info";
            internal const string XML_ELEMENT_NAME_TEMPLATES = "Templates";
            internal const string XML_ATTRIBUTE_NAME_COUNT = "Count";
            internal const string XML_ELEMENT_NAME_SOURCE = "Source";
            internal const string XML_ELEMENT_NAME_WHEN_GENERATED = "WhenGenerated";
        }

        /// <summary>
        /// Source and WhenGeneratedUtc stay null until set from within the assembly.
        /// </summary>
        internal InstalledTemplateCollection(TemplateType type)
        {
            Type = type;
            Source = null;
            WhenGeneratedUtc = null;
        }

        public TemplateType Type { get; }
        public ConnectionType? Source { get; internal set; }
        public DateTime? WhenGeneratedUtc { get; internal set; }

        /// <summary>
        /// Returns a new list, so callers may change it without affecting the dictionary; order
        /// follows dictionary enumeration.
        /// </summary>
        internal IList<InstalledTemplateInfo> GetDeployedTemplates()
        {
            return (from c in Values where c.WasDeployed select c).ToList();
        }

        /// <summary>
        /// Complement of GetDeployedTemplates: together they cover every entry exactly once.
        /// </summary>
        internal IList<InstalledTemplateInfo> GetNonDeployedTemplates()
        {
            return (from c in Values where !c.WasDeployed select c).ToList();
        }

        internal void DeleteOldImagesFolders()
        {
            // The using disposes the audited block even if a deletion throws, but any entries
            // after the failing one are then not processed.
            using (var block = new AuditedBlock(new DeploymentOperation(nameof(InstalledTemplateCollection) + "." + nameof(DeleteOldImagesFolders))))
            {
                foreach (var info in Values)
                {
                    var templateName = info.Name;
                    var templateTypeFolder = info.Folder.FullName;

                    // Only Signature and Stationery collections log a line; other types delete
                    // without logging.
                    if (Type == TemplateType.Signature)
                    {
                        block.WriteLine("Deleting old images folder for signature '{0}' in folder '{1}'...", templateName, templateTypeFolder);
                    }
                    else if (Type == TemplateType.Stationery)
                    {
                        block.WriteLine("Deleting old images folder for stationery '{0}' in folder '{1}'...", templateName, templateTypeFolder);
                    }

                    // The old images folder path is derived from the template's folder and name,
                    // not stored on the entry.
                    InstalledTemplatesManager.EmptyAndDeleteFolder(InstalledTemplatesManager.GetOldFolderNameForImages(templateTypeFolder, templateName));
                }
            }
        }
    }
}
