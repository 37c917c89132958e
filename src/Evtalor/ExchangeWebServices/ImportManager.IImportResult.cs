using System;

namespace Evtalor.ExchangeWebServices
{
    public partial class ImportManager
    {
        // NOTE: We do _NOT_ support DistributionLists or DistributionGroups because they
        //       cannot be imported in a reliable fashion.  Instead of importing them,
        //       you should instead add/remove their members to the correct ones


        public interface IImportResult
        {
            bool Success { get; }
        }

        /// <summary>
        /// Error result for an object that threw before producing a result; Success is always
        /// false.
        /// </summary>
        public class ImportObjectError : IImportResult
        {
            // Constructor

            internal ImportObjectError(ImportableObject obj, Exception ex)
            {
                Object = obj;

                ThrownException = ex;
            }


            // Properties

            public ImportableObject Object { get; private set; }

            public Exception ThrownException { get; private set; }


            // IImportResult Members

            bool IImportResult.Success => false;
        }
    }
}
