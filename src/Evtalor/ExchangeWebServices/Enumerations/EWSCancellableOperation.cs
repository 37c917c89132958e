/*
 * EWS operations, including a cool-down period, that can be cancelled.
 */
namespace Evtalor.ExchangeWebServices.Enumerations
{
	public enum EWSCancellableOperation
	{
		Autodiscover,
		FindFolders,
		CoolDownPeriod
	}
}
