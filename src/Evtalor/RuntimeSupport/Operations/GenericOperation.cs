namespace Evtalor.RuntimeSupport.Operations
{
    /// <summary>This class represents any generic operation, given a method name.</summary>
    /// <remarks>This is an empty class.</remarks>
    public sealed class GenericOperation : LegacyOperationBase
    {
        /// <summary>Constructs an operation for use with the audit support system.</summary>
        public GenericOperation(string methodName)
                : base(methodName)
        {
        }

        /// <summary>Constructs an operation for use with the audit support system.</summary>
        public GenericOperation(string methodName, params object[] args)
                : this(string.Format(methodName, args))
        {
        }
    }
}
