using Evtalor.RuntimeSupport.Operations;

namespace Evtalor.ExchangeWebServices.Operations
{
	/// <summary>
	/// Names an operation as the full method name in the Evtalor.ExchangeWebServices namespace for
	/// logging, for example "Evtalor.ExchangeWebServices.GetMailbox()".
	/// </summary>
	public class EWSOperation : LegacyOperationBase
	{
		internal EWSOperation(string methodName, bool recordEntryAndExit = true)
			: base("Evtalor.ExchangeWebServices." + methodName + "()")
		{
			mRecordEntryAndExit = recordEntryAndExit;
		}

		internal EWSOperation(bool needAtom, string name)
			: this(name, needAtom)
		{
		}


		/// <summary>
		/// Raw data is always logged for these operations.
		/// </summary>
		protected internal override bool ForceRawDataLogging
		{
			get
			{
				return true;
			}
		}


		protected internal override bool ForceRecordMethodEntryExit
		{
			get
			{
				return mRecordEntryAndExit;
			}
		}


		private bool mRecordEntryAndExit = true;
	}
}
