using Evtalor.RuntimeSupport.Operations;

namespace Evtalor.DataAccessShared.Operations
{
	public class VistaDBOperation : LegacyOperationBase
	{
		/// <summary>
		/// The name is always expanded the same way, e.g. "Load" becomes
		/// "Evtalor.DataAccessShared.Load()".
		/// </summary>
		internal VistaDBOperation(string methodName) :
			base("Evtalor.DataAccessShared." + methodName + "()")
		{ }
	}
}
