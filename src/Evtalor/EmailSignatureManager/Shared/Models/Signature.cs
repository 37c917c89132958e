/*
 * A template of type Signature that adds the CanDefineClientSettings characteristic and keeps
 * Settings in its own field, marking the template changed only when the value actually differs.
 * Name, HTML and plain text are also exposed through an explicit ISignature implementation, so
 * those members are reachable only through an ISignature reference.
 */
using System;
using System.Data;
using System.Diagnostics;
using Evtalor.Common.Signatures.Injection;
using Evtalor.EmailSignatureManager.Shared.Enumerations;

namespace Evtalor.EmailSignatureManager.Shared.Models
{
    public class Signature : TopLevelTemplate, ISignature
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        private string _clientSettings;

        public Signature()
        {
        }

        internal Signature(IDataReader reader, Store sourceStore, bool loadDefinitionsOnDemand)
            : base(reader, sourceStore, loadDefinitionsOnDemand)
        {
        }

        public override TemplateType Type
        {
            get { return TemplateType.Signature; }
        }

        public override TemplateCharacteristics Characteristics
        {
            get { return base.Characteristics | TemplateCharacteristics.CanDefineClientSettings; }
        }

        public override string Settings
        {
            get { return _clientSettings; }
            set
            {
                // String != compares by value, so assigning identical text does not mark the
                // template changed.
                if (value != _clientSettings)
                {
                    _clientSettings = value;
                    IsChanged = true;
                }
            }
        }

        #region ISignature Members

        string ISignature.Name
        {
            get { return Name; }
        }

        string ISignature.Html
        {
            get { return HTML; }
        }

        string ISignature.PlainText
        {
            get { return Text; }
        }

        SignatureDefinition ISignature.ToSignatureDefinition()
        {
            return new SignatureDefinition(this, null);
        }

        #endregion
    }
}
