using System.Text;
using System.Xml;

namespace Evtalor.RuntimeSupport.Exceptions
{
    /// <summary>Defines properties on exceptions supported by the Evtalor Exception System.</summary>
    /// <remarks>An exception which implements this interface can provide additional data within the log, or other locations such as
    /// drop files or supporting documents.
    /// <para><b>Important</b>: Although it is permitted to implement the methods defined within this interface, <b>please</b> use
    /// the class <c>ExceptionInformationBase</c> as the base class for an exception which requires these facilities. That class
    /// provides void default implementations - so avoiding the need to redefine the methods, only those methods which matter need
    /// their default implementation to be overridden.</para></remarks>
    public interface IExtendedExceptionDetails
    {
        /// <summary>Adds user-defined objects to the formatted exception report.</summary>
        /// <param name="sb">An instance of a <c>StringBuilder</c> to which any UDO objects should be appended.</param>
        void AddToStringBuilder(StringBuilder sb);

        /// <summary>Serialises user-defined objects to the formatted exception report.</summary>
        /// <param name="writer">An instance of an <c>XmlWriter</c> to which any UDO objects should be appended.</param>
        void Serialise(XmlWriter writer);
    }
}
