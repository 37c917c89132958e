/*
 * Labels an import step for the base class as "Evtalor.ExchangeWebServices.<methodName>()".
 */
using Evtalor.RuntimeSupport.Operations;

namespace Evtalor.ExchangeWebServices.Operations
{
	public class ImportOperation : LegacyOperationBase
	{
		internal ImportOperation(string methodName)
			: base("Evtalor.ExchangeWebServices." + methodName + "()")
		{
		}
	}
}
