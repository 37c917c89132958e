/*
 * Labels an export step for the base class as "Evtalor.ExchangeWebServices.<methodName>()".
 */
using Evtalor.RuntimeSupport.Operations;

namespace Evtalor.ExchangeWebServices.Operations
{
	public class ExportOperation : LegacyOperationBase
	{
		internal ExportOperation(string methodName)
			: base("Evtalor.ExchangeWebServices." + methodName + "()")
		{
		}
	}
}
