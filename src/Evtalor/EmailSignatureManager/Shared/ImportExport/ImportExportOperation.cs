/*
 * Marks import and export work as a tracked operation that hands OperationBase a fixed namespace
 * string.
 */
using SmartAssembly.Attributes;
using Evtalor.Common;

namespace Evtalor.EmailSignatureManager.Shared.ImportExport
{
    [DoNotObfuscateType]
    [DoNotPruneType()]
    public class ImportExportOperation : OperationBase
    {
        private ImportExportOperation(string className, string methodName) : base(className, methodName) { }

        /// <summary>
        /// Passes the parent operation on to OperationBase, so that work started here is tied to
        /// its caller.
        /// </summary>
        internal ImportExportOperation(string className, string methodName, OperationBase parentOperation)
            : base(className, methodName, parentOperation) { }

        /// <summary>
        /// Returns a literal, so the reported namespace stays the same even if this type is moved
        /// or renamed.
        /// </summary>
        protected override string NamespaceName
        {
            get
            {
                return "Evtalor.EmailSignatureManager.Shared.ImportExport";
            }
        }
    }
}
