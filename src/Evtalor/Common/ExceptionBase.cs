using System;

namespace Evtalor.Common
{
    /// <summary>
    /// Provides the base for all custom exceptions.
    /// </summary>
    public abstract class ExceptionBase : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ExceptionBase"/> class.
        /// </summary>
        protected ExceptionBase(OperationBase operation, string message)
            : base(message)
        {
            OperationFullName = operation?.FullName;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExceptionBase"/> class.
        /// </summary>
        protected ExceptionBase(OperationBase operation, string message, Exception innerException)
            : base(message, innerException)
        {
            OperationFullName = operation?.FullName;
        }

        public string OperationFullName { get; }
    }
}
