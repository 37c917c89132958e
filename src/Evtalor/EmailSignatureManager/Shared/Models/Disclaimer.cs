/*
 * A template whose Type always reports Disclaimer; everything else, including the reader
 * constructor that passes its arguments straight through, comes from AppendableTemplate.
 */
using System.Data;
using Evtalor.EmailSignatureManager.Shared.Enumerations;

namespace Evtalor.EmailSignatureManager.Shared.Models
{
    public class Disclaimer : AppendableTemplate
    {
        public Disclaimer()
        {
        }

        internal Disclaimer(IDataReader reader, Store sourceStore, bool loadDefinitionsOnDemand)
            : base(reader, sourceStore, loadDefinitionsOnDemand)
        {
        }

        public override TemplateType Type
        {
            get { return TemplateType.Disclaimer; }
        }
    }
}
