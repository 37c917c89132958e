using Evtalor.RuntimeSupport.Operations;

namespace Evtalor.Licensing.Operations
{
    public class LicensingOperation : LegacyOperationBase
    {
        /// <summary>
        /// The operation name becomes "Evtalor.Licensing." plus the method name plus "()".
        /// </summary>
        internal LicensingOperation(string methodName)
            : base(string.Concat("Evtalor.Licensing.", methodName, "()"))
        {
        }
    }
}
