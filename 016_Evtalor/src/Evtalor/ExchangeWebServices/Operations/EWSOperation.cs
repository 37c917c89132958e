using Evtalor.RuntimeSupport.Operations;

namespace Evtalor.ExchangeWebServices.Operations
{
	/// <summary>
	/// Names an operation as the full method name in the Evtalor.ExchangeWebServices namespace for
	/// logging, for example "Evtalor.ExchangeWebServices.GetMailbox()".
	/// </summary>
	public class EWSOperation : LegacyOperationBase
	{
		internal EWSOperation(string methodName, bool recordEntryAndExit)
			: base("Evtalor.ExchangeWebServices." + methodName + "()")
		{
			mRecordEntryAndExit = recordEntryAndExit;
		}


		/// <summary>
		/// Raw data is always logged for these operations.
		/// </summary>
		protected override bool ForceRawDataLogging
		{
			get
			{
				return true;
			}
		}


		protected override bool ForceRecordMethodEntryExit
		{
			get
			{
				return mRecordEntryAndExit;
			}
		}


		private bool mRecordEntryAndExit = true;
	}
}
