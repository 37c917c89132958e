using Evtalor.DataAccessShared;
using Evtalor.EmailSignatureManager.Shared;
using Evtalor.EmailSignatureManager.Shared.Enumerations;
using Evtalor.EmailSignatureManager.Shared.Models;
using System;
using System.Data;
using System.Linq;

namespace System.Data
{
    /// <summary>
    /// A static class containing instance methods that extend the functionality of the <see cref="IDataReader"/> interface.
    /// </summary>
    public static class IDataReaderExtensions
    {
        #region Methods - Internal

        /// <summary>
        /// Initialise a Template entity from an external data source.
        /// </summary>
        /// <param name="reader">Data source.</param>
        /// <param name="sourceStore">Parent store of the source data.</param>
        /// <param name="loadDefinitionsOnDemand">True to enable on-demand Definition loading, false to disable.</param>
        internal static Template LoadTemplate(this IDataReader reader, Store sourceStore, bool loadDefinitionsOnDemand)
        {
            // If the reader falls back to the given default, a missing Type comes back as a
            // Signature.
            TemplateType templateType = reader.GetFieldValue(
                "Type",
                TemplateType.Signature);

            // Each template type is built by its own class from the current reader row. Any type
            // value without a case here throws.
            switch (templateType)
            {
                case TemplateType.Signature:
                    {
                        return new Signature(reader, sourceStore, loadDefinitionsOnDemand);
                    }

                case TemplateType.Campaign:
                    {
                        return new Campaign(reader, sourceStore, loadDefinitionsOnDemand);
                    }

                case TemplateType.Disclaimer:
                    {
                        return new Disclaimer(reader, sourceStore, loadDefinitionsOnDemand);
                    }

                case TemplateType.Stationery:
                    {
                        return new Stationery(reader, sourceStore, loadDefinitionsOnDemand);
                    }

                default:
                    {
                        // Stops loading the template when the Type value is not one of the four
                        // handled here.
                        throw new ApplicationException("Unsupported template type");
                    }
            }
        }

        #endregion
    }
}
