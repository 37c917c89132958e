/*
 * Outcomes of an operation; unlike EWSCallResult, it adds SuccessWithErrors and NotLicensed.
 */
namespace Evtalor.ExchangeWebServices.Enumerations
{
	#region OperationResult Enumeration

	public enum OperationResult
	{
		Success,
		SuccessWithErrors,
		NoEWSServersFound,
		ImpersonationError,
		ExceptionThrown,
		NotLicensed,
		Failed,
		Cancelled
	}
	#endregion
}
