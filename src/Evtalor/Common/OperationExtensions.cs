using System.Collections.Generic;
using System.Threading;
using Serilog;
using System;

namespace Evtalor.Common
{
    /// <summary>
    /// Provides common operation extension methods.
    /// </summary>
    public static class OperationExtensions
    {
        #region Logging

        /// <summary>
        /// Sets (overrides if set) the specified logger.
        /// </summary>
        public static TOperationType WithLogger<TOperationType>(this TOperationType operation, ILogger logger) where TOperationType : OperationBase
        {
            operation.SetLogger(logger);
            return operation;
        }

        /// <summary>
        /// Sets (overrides if set) the specified parent operation.
        /// </summary>
        public static TOperationType WithParentOperation<TOperationType>(this TOperationType operation, OperationBase parentOperation, bool isOptional = false) where TOperationType : OperationBase
        {
            if (parentOperation != null || !isOptional)
            {
                operation.SetParent(parentOperation);
            }
            return operation;
        }

        #endregion

        #region Cache

        /// <summary>
        /// Creates an own cache instance against the operation if it doesn't already have one.
        /// </summary>
        public static TOperationType WithOwnCache<TOperationType>(this TOperationType operation) where TOperationType : OperationBase
        {
            operation.CreateCache();
            return operation;
        }

        #endregion

        #region Context data

        /// <summary>
        /// Adds the context data of the parent (on a best-effort basis) to the operation.
        /// </summary>
        public static TOperationType WithContextData<TOperationType>(this TOperationType operation, OperationBase parentOperation) where TOperationType : OperationBase
        {
            if (parentOperation != null)
            {
                return operation.WithContextData(parentOperation.ContextData);
            }
            return operation;
        }

        /// <summary>
        /// Adds the context data to the operation.
        /// </summary>
        public static TOperationType WithContextData<TOperationType>(this TOperationType operation, IDictionary<string, object> contextData) where TOperationType : OperationBase
        {
            if (contextData != null)
            {
                operation.EnsureContextData(contextData.Count);
                foreach (var kvp in contextData)
                {
                    operation.AddContextData(kvp.Key, kvp.Value);
                }
            }
            return operation;
        }

        /// <summary>
        /// Adds the specified key-value-pair to the operation's context data.
        /// </summary>
        public static TOperationType AddContextData<TOperationType>(this TOperationType operation, string key, object value, bool addIfValueIsNull = true) where TOperationType : OperationBase
        {
            operation.EnsureContextData();
            if (value != null)
            {
                operation.ContextData[key] = value;
            }
            else if (addIfValueIsNull)
            {
                operation.ContextData[key] = "<null>";
            }
            return operation;
        }

        private static void EnsureContextData(this OperationBase operation, int? capacity = null)
        {
            if (operation.ContextData == null)
            {
                if (capacity.HasValue && capacity.Value > 0)
                {
                    operation.ContextData = new Dictionary<string, object>(capacity.Value);
                }
                else
                {
                    operation.ContextData = new Dictionary<string, object>();
                }
            }
        }

        #endregion

        #region Control

        /// <summary>
        /// Sets (overrides if set) the specified cancellation token.
        /// </summary>
        public static TOperationType WithCancellationToken<TOperationType>(this TOperationType operation, CancellationToken cancellationToken) where TOperationType : OperationBase
        {
            operation.SetCancellationToken(cancellationToken);
            return operation;
        }

        #endregion

        #region Factory

        /// <summary>
        /// Builds a child instance of the operation (propagating our parent and cancellation token to allow for easier caller code).
        /// </summary>
        public static TOperationType BuildChild<TOperationType>(this OperationBase parent, string className, string methodName) where TOperationType : OperationBase
        {
            var result = OperationFactory.Default.Build<TOperationType>(className, methodName);
            return result.WithParentOperation(parent, true);
        }

        #endregion
    }
}
