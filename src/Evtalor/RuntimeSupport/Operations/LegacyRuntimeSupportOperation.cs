namespace Evtalor.RuntimeSupport.Operations
{
	/// <summary>This class represents an operation originally defined outside of the Audit Support System.</summary>
	public class LegacyRuntimeSupportOperation : LegacyOperationBase
	{
		internal LegacyRuntimeSupportOperation(string methodName) : base($"Evtalor.RuntimeSupport.{methodName}()")
		{
		}
	}
}
