/*
 * Creates an empty template object for a requested type through the shared Instance; the protected
 * constructor lets subclasses override BuildNewTemplate. Only Signature, Campaign, Disclaimer and
 * Stationery are handled; any other type throws ArgumentException.
 */
using Evtalor.EmailSignatureManager.Shared.Enumerations;

namespace Evtalor.EmailSignatureManager.Shared.Models
{
    public class TemplateFactory
    {
        protected TemplateFactory()
        {
        }

        public virtual Template BuildNewTemplate(TemplateType type)
        {
            Template template;

            switch (type)
            {
                case TemplateType.Signature:
                    template = new Signature();
                    break;
                case TemplateType.Campaign:
                    template = new Campaign();
                    break;
                case TemplateType.Disclaimer:
                    template = new Disclaimer();
                    break;
                case TemplateType.Stationery:
                    template = new Stationery();
                    break;
                default:
                    throw new System.ArgumentException("Unsupported template type");
            }

            return template;
        }

        /// <summary>
        /// Not readonly, so code within the assembly can replace it, which changes what
        /// TemplateHelper.BuildNewTemplate builds.
        /// </summary>
        internal static TemplateFactory Instance = new TemplateFactory();
    }
}
