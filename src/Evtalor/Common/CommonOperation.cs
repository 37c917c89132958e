/*
 * Ties an operation to the fixed namespace name it reports; only the internal constructor, which
 * requires a parent operation, can be called from outside the class.
 */
using System;


namespace Evtalor.Common
{
	internal class CommonOperation : OperationBase
	{

		private CommonOperation(String className, String methodName) : base(className, methodName)
		{
		}

		internal CommonOperation(String className, String methodName, OperationBase parentOperation) : base(className, methodName, parentOperation)
		{
		}

		protected override String NamespaceName => "Evtalor.Common";

	}

}
