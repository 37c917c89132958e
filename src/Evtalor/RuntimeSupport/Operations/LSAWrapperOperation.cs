namespace Evtalor.RuntimeSupport.Operations
{
	/// <summary>This class represents the LSAWrapper general type in the RuntimeSupport assembly.</summary>
	public class LSAWrapperOperation : LegacyOperationBase
	{
		internal LSAWrapperOperation(string methodName) : base($"Evtalor.RuntimeSupport.LSAWrapper.{methodName}()")
		{
		}
	}
}
