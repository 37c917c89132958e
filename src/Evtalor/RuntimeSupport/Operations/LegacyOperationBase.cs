using System.Xml;
using Evtalor.ExceptionHandling;

namespace Evtalor.RuntimeSupport.Operations
{
	/// <summary>Acts as a base class for audit operation used in legacy code.</summary>
	public abstract class LegacyOperationBase : IHandlingOperation
	{
		/// <summary>The name of the root element for serialising (internal) representations of instances of this class.</summary>
		internal const string XML_ELEMENT_NAME_ROOT = "Operation";

		/// <summary>The name of the element that contains the method name for serialising (internal) representations of instances of this class.</summary>
		internal const string XML_ELEMENT_NAME_METHOD_NAME = "MethodName";

		/// <summary>The name of the element that contains a stack trace for serialising (internal) representations of instances of this class.</summary>
		internal const string XML_ELEMENT_NAME_STACK_TRACE = "StackTrace";

        /// <summary>Initialises an operation for tracking at the specified method.</summary>
        /// <param name="methodName">The method name, which should be qualified with the serialised name of the <c>Products</c> enumeration, the
        /// class name, then the method name. Data should comprise the name of the business object being processed, when available.</param>
		protected LegacyOperationBase(string methodName)
			: this(methodName, null)
		{
		}

        /// <summary>Initialises an operation for tracking at the specified method.</summary>
        /// <param name="methodName">The method name, which should be qualified with the serialised name of the <c>Products</c> enumeration, the
        /// class name, then the method name. Data should comprise the name of the business object being processed, when available.</param>
        /// <param name="stackTrace">The stack trace.</param>
		protected LegacyOperationBase(string methodName, string stackTrace)
		{
			MethodName = methodName;
			StackTrace = stackTrace;
		}

		/// <summary>The method being audited.</summary>
		public string MethodName
		{
			get;
			protected set;
		}

		string IHandlingOperation.Name => MethodName;

		/// <summary>A value indicating whether the operation must force raw-data logging.</summary>
        /// <remarks>The default implementation returns <c>false</c>. Overriding classes which need to force raw-data logging can
        /// redefine this property.</remarks>
		protected internal virtual bool ForceRawDataLogging
		{
			get
			{
				return false;
			}
		}

        /// <summary>A value indicating whether the operation must force recording of start and finish (of the method) within the log.</summary>
        /// <remarks>The default implementation returns <c>false</c>. Overriding classes which need to force recording of start and finish within
        /// the log can redefine this property.</remarks>
        protected internal virtual bool ForceRecordMethodEntryExit
		{
			get
			{
				return false;
			}
		}

        /// <summary>A value indicating whether the operation must force output caches to be written on disposal.</summary>
        /// <remarks>The default implementation returns <c>false</c>. Overriding classes which need to force output caches to be written on disposal
        /// can redefine this property.</remarks>
        protected internal virtual bool ForceWriteOutputCacheOnDisposal
		{
			get
			{
				return false;
			}
		}

        /// <summary>A value indicating whether the operation must suppress output for its parent operation block.</summary>
        /// <remarks>The default implementation returns <c>false</c>. Overriding classes which need to suppress output for the parent operation block
        /// can redefine this property.</remarks>
        protected internal virtual bool SuppressAuditedBlockOutput
		{
			get
			{
				return false;
			}
		}

		/// <summary>The stack trace at the parent operation.</summary>
		public string StackTrace
		{
			get;
			protected set;
		}

        /// <summary>Additional information that will be included when logging entries for this operation.</summary>
		public string EventLogDetail
		{
			get;
			set;
		}
		
        /// <summary>Serialises this instance to the specified <c>XmlWriter</c>.</summary>
        /// <param name="writer">The <c>XmlWriter</c> to use when serialising this instance.</param>
		internal void Serialise(XmlWriter writer)
		{
			writer.WriteStartElement(XML_ELEMENT_NAME_ROOT);
			writer.WriteElementString(XML_ELEMENT_NAME_METHOD_NAME, this.MethodName);
			writer.WriteElementString(XML_ELEMENT_NAME_STACK_TRACE, this.StackTrace, true);
			writer.WriteEndElement();
		}
	}
}
