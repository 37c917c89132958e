/*
 * Outcomes of an EWS call; None is an alias with Success's value.
 */
namespace Evtalor.ExchangeWebServices.Enumerations
{
	public enum EWSCallResult
	{
		Success,
		NoEWSServersFound,
		ImpersonationError,
		ExceptionThrown,
		Failure,
		Cancelled,
		PartialSuccess,
		None = Success
	}
}
