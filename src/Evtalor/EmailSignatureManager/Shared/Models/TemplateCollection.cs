/*
 * Keeps Template objects with int identifiers on top of DataObjectCollectionBase. The collection
 * is filled row by row from a data reader, from another collection, or from a Templates XML
 * element. Queries split it into top-level and appendable templates, sort it by name or id, and
 * pick the first active appendable template that attaches to a given template for a user's groups.
 * UpdateInUseBy recomputes template usage from users, user groups and send-on-behalf settings in
 * the store. Import remaps data source ids before the base import and appended-to template ids
 * after it, and saves each appendable template it rewrites.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System;
using System.Xml;
using Evtalor.Common;
using Evtalor.DataAccessShared;
using Evtalor.DataAccessShared.Enumerations;
using Evtalor.EmailSignatureManager.Shared;
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using Evtalor.RuntimeSupport;
using Evtalor.RuntimeSupport.ActiveDirectory;

namespace Evtalor.EmailSignatureManager.Shared.Models
{
    public class TemplateCollection : DataObjectCollectionBase<Template, int>
    {
        #region Inner Types

        #region Constants

        /// <summary>
        /// Serialise writes this name as the wrapping element. Deserialise never checks it and
        /// looks only at child elements named Template.
        /// </summary>
        internal static class Constants
        {
            internal const string XML_ELEMENT_NAME_ROOT = "Templates";
        }

        #endregion

        #endregion

        #region Construction

        internal TemplateCollection()
        {
        }

        internal TemplateCollection(int capacity) : base(capacity)
        {
        }

        /// <summary>
        /// The capacity is preset from the source count, and items go in through ProtectedAdd, not
        /// Add.
        /// </summary>
        internal TemplateCollection(ICollection<Template> collection) : base(collection.Count)
        {
            foreach (Template template in collection)
                ProtectedAdd(template);
        }

        /// <summary>
        /// Reads until Read returns false and makes one template per row. The reader is left at its
        /// end and is not closed here.
        /// </summary>
        internal TemplateCollection(IDataReader reader, Store sourceStore, bool loadDefinitionsOnDemand)
        {
            while (reader.Read() == true)
            {
                Template template = reader.LoadTemplate(sourceStore, loadDefinitionsOnDemand);
                ProtectedAdd(template);
            }
        }

        #endregion

        #region Custom Methods

        internal void AddIfNotPresent(IEnumerable<Template> templates, bool useIdentifier = false)
        {
            foreach (Template template in templates)
                this.AddIfNotPresent(template, useIdentifier);
        }

        /// <summary>
        /// With useIdentifier false, the base Contains(Template) decides. With true, a match needs
        /// a non-zero Id, so a template with Id 0 is always added. Returns true only when the
        /// template was added.
        /// </summary>
        internal bool AddIfNotPresent(Template template, bool useIdentifier = false)
        {
            if (this.Contains(template, useIdentifier) == false)
            {
                Add(template);
                return true;
            }
            return false;
        }

        public IList<Template> GetAlphabeticalList()
        {
            // OrderBy is stable, so templates with equal names keep their collection order. The
            // result is a separate list, so sorting leaves this collection's order alone.
            return this.OrderBy(t => t.Name).ToList();
        }

        public IList<Template> GetOrderedList()
        {
            return this.OrderBy(t => t.Id).ToList();
        }

        public IList<TopLevelTemplate> GetTopLevelTemplates()
        {
            return this.OfType<TopLevelTemplate>().ToList();
        }

        public IList<AppendableTemplate> GetAppendableTemplates()
        {
            return this.OfType<AppendableTemplate>().ToList();
        }

        public TemplateCollection GetTemplatesOfType(TemplateType type)
        {
            // Builds a new collection from the templates whose Type equals the argument. An empty
            // match gives an empty collection, not null.
            return new TemplateCollection(this.Where(c => c.Type == type).ToList());
        }

        public bool Contains(Template candidate, bool useIdentifier)
        {
            if (useIdentifier == false)
                return Contains(candidate);
                
            // A null candidate, or one whose Id is 0, is never reported as present by id, even
            // when the collection holds templates with Id 0.
            return (candidate != null && candidate.Id != 0 && this.Contains(candidate.Id));
        }

        public bool Contains(int id)
        {
            return this.Any(c => c.Id == id);
        }

        /// <summary>
        /// Keeps the appendable templates of the given type that are active now and appended to the
        /// template, then walks them in collection order. The first that is enabled for all groups,
        /// or shares a group with memberOf by Equals, wins; null means none matched. For example,
        /// with A enabled for group G1 listed before B enabled for all groups, a member of G1 gets
        /// A.
        /// </summary>
        public Template FindAssociatedTemplate(Template template, TemplateType type, ADUser user, ADGroupCollection memberOf)
        {
            Template foundTemplate = null;

            foreach (AppendableTemplate candidate in GetAppendableTemplates().Where(c => c.Type == type)
                                                                             .Where(c => c.IsActiveNow)
                                                                             .Where(c => c.IsAppendedTo(template)))
            {
                if (candidate.EnabledForAllGroups == true)
                {
                    foundTemplate = candidate;
                    break;
                }

                // If either group list is null, this candidate can match only through
                // EnabledForAllGroups, which the check above has already ruled out.
                if (candidate.EnabledGroups != null && memberOf != null)
                {
                    if (candidate.EnabledGroups.Any(enabledGroup => memberOf.Any(memberGroup => enabledGroup.Equals(memberGroup))))
                    {
                        foundTemplate = candidate;
                        break;
                    }
                }
            }

            return foundTemplate;
        }

        /// <summary>
        /// Updates the 'in use by' flag for all templates in this collection
        /// </summary>
        public TemplateCollection UpdateInUseBy(Store store, bool includeFutureDatedTemplates = false)
        {
            ApplicationSettings applicationSettings = store.LoadApplicationSettings();

            IList<TopLevelTemplate> topLevelTemplates = GetTopLevelTemplates();
            // Deployment data for users and for user groups is loaded from the store and measured
            // only against the top-level templates.
            IDictionary<TemplateUser, DeploymentData> users = store.LoadUsers().LoadDeploymentData(topLevelTemplates);
            IDictionary<TemplateUser, DeploymentData> userGroups = store.LoadUserGroups().LoadDeploymentData(topLevelTemplates);
            // Send-on-behalf entries come from the serialised SendOnBehalf application setting,
            // not from a store table.
            IDictionary<TemplateUser, DeploymentData> sendOnBehalf = SendOnBehalfSettingsCollection.Deserialise(applicationSettings.SendOnBehalf).LoadDeploymentData(topLevelTemplates);

            foreach (TopLevelTemplate t in topLevelTemplates)
            {
                // Each top-level template is reset first, then updated from the three sources in
                // turn.
                t.ResetInUseBy()
                 .UpdateInUseBy(users)
                 .UpdateInUseBy(userGroups)
                 .UpdateInUseBy(sendOnBehalf);
            }

            // Appendable templates run after the loop above because they take the top-level list
            // it has just refreshed. includeFutureDatedTemplates reaches only this step.
            foreach (AppendableTemplate t in GetAppendableTemplates())
                t.UpdateInUseBy(topLevelTemplates, includeFutureDatedTemplates);

            // Returns the same collection so calls can be chained.
            return this;
        }

        // #O0000234 We need to know what templates were imported and from which data source, so we need to keep track
        // of that here when we're loading and importing templates.

        internal bool Import(DataChangeManager manager, DataSourceCollection sources)
        {
            // Update the data source identifiers for each template in this collection so that they are in sync again, otherwise
            // we're trying to reference data source ids that don't exist in the current file.

            foreach (Template template in this.Where(c => c.DataSourceId > 0))
            {
                // ImportLookup maps a source id from the imported file to a DataSource. If there
                // is no mapping, or no lookup at all, the template is detached by setting
                // DataSourceId to 0. Example: a lookup holding only 3 → source with Id 17 turns 3
                // into 17 and turns 5 into 0.
                DataSource source;
                if (sources?.ImportLookup != null && sources.ImportLookup.TryGetValue(template.DataSourceId, out source))
                    template.DataSourceId = source.Id;
                else
                    template.DataSourceId = 0;
            }

            // The appended-to remapping below runs only when this base import succeeds and
            // ImportLookup is set.
            bool success = base.Import(manager);

            // Update all appendable templates - since the 'appended to' value is the source id
            // of the templates we need to lookup the new template ids and use those - if we
            // can't find a lookup just set it to all

            if (success == true && ImportLookup != null)
            {
                // Templates appended to all signatures keep their AppendTo value as it is.
                foreach (AppendableTemplate template in this.GetAppendableTemplates().Where(c => c.IsAppendedToAllSignatures == false))
                {
                    IEnumerable<int> ids = template.GetAppendedToIdentifiers();
                    if (ids != null)
                    {
                        StringBuilder builder = new StringBuilder();

                        foreach (int id in ids)
                        {
                            Template c;
                            // Old ids with no lookup entry are dropped. Example: appended-to ids 4
                            // and 9, where 4 maps to a template with Id 12 and 9 is unmapped, give
                            // AppendTo "12". If no id maps, AppendTo becomes null.
                            if (ImportLookup.TryGetValue(id, out c) == true)
                                builder.AppendIfNotEmpty(",", false).Append(c.Id);
                        }

                        if (builder.Length > 0)
                            template.AppendTo = builder.ToString();
                        else
                            template.AppendTo = null;

                        // Each rewritten template is saved on its own and committed. The
                        // non-short-circuit &= still calls Save after an earlier failure, but any
                        // one failure makes the result false.
                        success &= template.Save(manager, SaveObjectMode.LocateRecord, true);
                    }
                }
            }

            return success;
        }

        internal void InternalRemove(Template item)
        {
            // Removing a template that is not present does nothing.
            if (Contains(item) == true)
                ProtectedRemove(item);
        }

        #endregion
        #region Serialisation

        /// <summary>
        /// Writes the Templates element with each template serialised inside it, in collection
        /// order. limited is passed unchanged to every template.
        /// </summary>
        internal void Serialise(XmlWriter writer, bool limited)
        {
            Guard.NotNull("writer", writer);

            writer.WriteStartElement(TemplateCollection.Constants.XML_ELEMENT_NAME_ROOT);

            foreach (Template template in this)
                template.Serialise(writer, limited);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Expects the reader positioned on the collection element. An empty element is skipped and
        /// yields an empty collection. Otherwise the reader steps into the children, records their
        /// depth, and keeps reading while the depth stays at or below that level. Each Template
        /// element is deserialised and other nodes are passed over.
        /// </summary>
        internal static TemplateCollection Deserialise(XmlReader reader)
        {
            Guard.NotNull("reader", reader);

            TemplateCollection collection = new TemplateCollection();

            if (reader.IsEmptyElement == true)
            {
                reader.Skip();
            }
            else
            {
                bool isReading = reader.Read();
                int startDepth = reader.Depth;

                while (isReading == true && reader.Depth >= startDepth)
                {
                    if (reader.NodeType == XmlNodeType.Element && reader.Name == "Template")
                    {
                        // The Read that follows moves on from wherever Template.Deserialise leaves
                        // the reader.
                        Template template = Template.Deserialise(reader);
                        collection.Add(template);
                    }
                    isReading = reader.Read();
                }
            }

            return collection;
        }

        #endregion
    }
}
