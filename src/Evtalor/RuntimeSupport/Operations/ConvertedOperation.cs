using System;
using Evtalor.Common;

namespace Evtalor.RuntimeSupport.Operations
{
	/// <summary>This class represents an operation originally driven by <see cref="LegacyOperationBase"/>.</summary>
	/// <pubternal />
	public sealed class ConvertedOperation : OperationBase
	{
		private ConvertedOperation(string className, string methodName)
			: base(className, methodName)
		{
		}

		/// <summary>Constructs a new operation to enable logging in situations where the Audit Support System needs to be used in an assembly that does
        /// not reference the Audit Support System, or only indirectly uses it.</summary>
        /// <param name="basis">A legacy operation from which the class and method name will be used to create the operation results.</param>
        /// <returns>The new operation.</returns>
        internal static ConvertedOperation Build(LegacyOperationBase basis)
		{
            int posDot = basis.MethodName.LastIndexOf(".");
            var className = basis.MethodName.Substring(0, posDot);
            var methodName = basis.MethodName.Substring(posDot + 1);
            
            if (methodName.EndsWith("()"))
            {
                methodName = methodName.Substring(0, methodName.Length-2);
            }

            return ApplicationLog.OperationFactory.Build<ConvertedOperation>(className, methodName);
		}

        /// <summary>Overrides to return a non-<c>null</c> reference.</summary>
        /// <remarks>This class is used to contain "converted" legacy operations which, in earlier implementations,
        /// were only ever declared with a method name and not a class name. Consequently, there is no class name
        /// which can be included; for example, the <c>ApplicationLog</c> class does not have one.</remarks>
        protected override string NamespaceName
        {
            get
            {
                return string.Empty;
            }
        }
    }
}
