namespace Evtalor.RuntimeSupport.Operations
{
	/// <summary>This class represents the Cryptography general type in the RuntimeSupport assembly.</summary>
	public class CryptographyOperation : LegacyOperationBase
	{
		internal CryptographyOperation(string methodName) : base($"Evtalor.RuntimeSupport.Cryptography.{methodName}()")
		{
		}

		/// <summary>Cryptography operations force raw-data logging.</summary>
		protected internal override bool ForceRawDataLogging => true;
	}
}
