/*
 * Specializes OperationBase for this namespace by supplying a fixed NamespaceName; other code
 * builds it from a class name, a method name and a parent operation.
 */
using SmartAssembly.Attributes;
using Evtalor.Common;
using System;

namespace Evtalor.EmailSignatureManager.Shared
{
  [DoNotObfuscateType, DoNotPruneType]
  internal class SharedOperation : OperationBase
  {
    /// <summary>
    /// Only code inside this class can call this constructor, which takes no parent operation.
    /// </summary>
    private SharedOperation(String className, String methodName) : base(className, methodName) { }

    internal SharedOperation(String className, String methodName, OperationBase parentOperation) : base(className, methodName, parentOperation) { }

    /// <summary>
    /// Returns a constant, so every instance reports the same namespace whatever class name it was
    /// given.
    /// </summary>
    protected override string NamespaceName
    {
      get { return "Evtalor.EmailSignatureManager.Shared"; }
    }
  }
}
