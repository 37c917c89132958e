using Evtalor.Common;

namespace Evtalor.RuntimeSupport
{
	/// <summary>Provides a mechanism for Evtalor Audit to considerably extend the configuration settings available to Logging System.</summary>
	/// <seealso cref="ILoggingConfiguration"/>
	public interface IExtendedLoggingConfiguration
        : ILoggingConfiguration
    {
		/// <summary>Returns the log file name.</summary>
		string LogFileName
		{
			get;
		}

		/// <summary>Returns a value indicating whether or not to log operations using TCP/IP, if any sink configuration has not explicitly requested otherwise.</summary>
		bool? TcpIpLogging
		{
			get;
		}

        /// <summary>Returns a value indicating whether or not to log operations that access the Windows Registry, if any sink configuration has not explicitly requested otherwise.</summary>
        bool? RegistryLogging
		{
			get;
		}

		/// <summary>Returns a value indicating whether or not to write to the Trace static object, if any sink configuration has not explicitly requested otherwise.</summary>
		bool? WriteToTraceObject
		{
			get;
		}
    }
}
