/*
 * Concrete appendable template that adds nothing except reporting its type as Campaign; both
 * constructors pass straight to the base.
 */
namespace Evtalor.EmailSignatureManager.Shared.Models
{
    using Evtalor.EmailSignatureManager.Shared.Enumerations;
    using System.Data;

    public class Campaign : AppendableTemplate
    {
        public Campaign()
            :
            base()
        {
        }

        internal Campaign(IDataReader reader, Store sourceStore, bool loadDefinitionsOnDemand)
            :
            base(reader, sourceStore, loadDefinitionsOnDemand)
        {
        }

        public override TemplateType Type => TemplateType.Campaign;
    }
}
