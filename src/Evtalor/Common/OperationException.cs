using System;

namespace Evtalor.Common
{
  /// <summary>
  /// An exception object to be associated with specific operation.
  /// </summary>
  public class OperationException : ExceptionBase
  {
    internal OperationException(OperationBase operation, string message, Exception innerException)
      : base(operation, message, innerException)
    {
    }
  }
}
