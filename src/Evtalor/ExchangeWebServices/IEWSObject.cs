/*
 * Contract for an Exchange object with a display name and type that lists its EWS servers and
 * tracks the last one used.
 */
using Independentsoft.Exchange;


namespace Evtalor.ExchangeWebServices
{
	#region IEWSObject Interface

	public interface IEWSObject
	{
		#region Properties

		string DisplayName { get; }
		string DisplayType { get; }

		#endregion

		#region Methods

		EWSServerCollection GetServers( bool throwIfNoServersFound );
		EWSServer GetLastUsedServer();
		void SetLastUsedServer( EWSServer server, Service service );

		#endregion
	}
	#endregion
}
