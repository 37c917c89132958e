/*
 * Base for templates that can use a custom data source: stores DataSourceId, marking the template
 * changed only on a real change, and keeps _inUseBy, the TemplateUser entries whose deployment
 * data refers to this template's Id. UpdateInUseBy only adds entries, so stale ones remain until
 * ResetInUseBy empties the list; both return this for chaining.
 */
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using Evtalor.EmailSignatureManager.Shared.Enumerations;

namespace Evtalor.EmailSignatureManager.Shared.Models
{
    public abstract class TopLevelTemplate : Template
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        private int _dataSourceId;

        protected TopLevelTemplate()
        {
        }

        internal TopLevelTemplate(IDataReader reader, Store sourceStore, bool loadDefinitionsOnDemand)
            : base(reader, sourceStore, loadDefinitionsOnDemand)
        {
        }

        public override TemplateCharacteristics Characteristics
        {
            get { return TemplateCharacteristics.CanUseCustomDataSource; }
        }

        public override int DataSourceId
        {
            get { return _dataSourceId; }
            set
            {
                // Assigning the current id again leaves IsChanged untouched.
                if (value != _dataSourceId)
                {
                    _dataSourceId = value;
                    IsChanged = true;
                }
            }
        }

        internal TopLevelTemplate ResetInUseBy()
        {
            // Clearing rather than replacing keeps the same list object, so anything already
            // holding it sees it emptied.
            if (_inUseBy == null)
            {
                _inUseBy = new List<TemplateUser>();
            }
            else
            {
                _inUseBy.Clear();
            }

            return this;
        }

        /// <summary>
        /// Adds every user (or group, or send-on-behalf identity) whose deployment installs this template, in any
        /// role, and returns this so calls can be chained.
        /// </summary>
        internal TopLevelTemplate UpdateInUseBy(IDictionary<TemplateUser, DeploymentData> users)
        {
            // Creates the list on first use, so an update works without a prior reset.
            if (_inUseBy == null)
            {
                ResetInUseBy();
            }

            if (users != null)
            {
                foreach (KeyValuePair<TemplateUser, DeploymentData> user in users)
                {
                    DeploymentData data = user.Value;
                    // A null entry counts as not using; otherwise any listed template or any
                    // default slot equal to Id counts. Example: Id 5 with DefaultStationery 5 and
                    // no templates list gives true.
                    bool uses = data != null &&
                        ((data.Templates != null && data.Templates.Contains(Id)) ||
                         data.DefaultSignature == Id || data.ReplyForwardSignature == Id || data.DefaultStationery == Id ||
                         data.OWADefaultSignature == Id || data.MobileSignature == Id);

                    // Contains compares TemplateUser by reference, so duplicates are avoided only
                    // when the same instance is passed again across calls.
                    if (uses && !_inUseBy.Contains(user.Key))
                    {
                        _inUseBy.Add(user.Key);
                    }
                }
            }

            return this;
        }
    }
}
