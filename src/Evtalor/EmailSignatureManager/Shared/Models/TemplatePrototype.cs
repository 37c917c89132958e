/*
 * A template with no concrete type: reading Type throws InvalidOperationException, Characteristics
 * reports only CanUseCustomDataSource, and DataSourceId and Settings are plain stored values that,
 * unlike in TopLevelTemplate and Signature, never mark the template changed.
 */
using Evtalor.EmailSignatureManager.Shared.Enumerations;

namespace Evtalor.EmailSignatureManager.Shared.Models
{
    internal class TemplatePrototype : Template
    {
        private int _dataSourceId;
        private string _clientSettings;

        internal TemplatePrototype()
        {
        }

        public override TemplateType Type
        {
            get { throw new System.InvalidOperationException("Template prototypes do not define their type"); }
        }

        public override TemplateCharacteristics Characteristics
        {
            get { return TemplateCharacteristics.CanUseCustomDataSource; }
        }

        public override int DataSourceId
        {
            get { return _dataSourceId; }
            set { _dataSourceId = value; }
        }

        public override string Settings
        {
            get { return _clientSettings; }
            set { _clientSettings = value; }
        }
    }
}
