/*
 * A top-level template of type Stationery whose Text is fixed: it always reads as an empty string
 * and assignments are ignored, which Characteristics advertises by adding TextPropertyIsFixed.
 */
using System.Data;
using Evtalor.EmailSignatureManager.Shared.Enumerations;

namespace Evtalor.EmailSignatureManager.Shared.Models
{
    public class Stationery : TopLevelTemplate
    {
        public Stationery()
        {
        }

        internal Stationery(IDataReader reader, Store sourceStore, bool loadDefinitionsOnDemand)
            : base(reader, sourceStore, loadDefinitionsOnDemand)
        {
        }

        public override TemplateType Type
        {
            get { return TemplateType.Stationery; }
        }

        public override TemplateCharacteristics Characteristics
        {
            get { return base.Characteristics | TemplateCharacteristics.TextPropertyIsFixed; }
        }

        public override string Text
        {
            get { return string.Empty; }
            // Discarding the value lets generic code such as TemplateHelper assign Text on any
            // template without failing.
            set { }
        }
    }
}
