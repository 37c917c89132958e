namespace Evtalor.ExchangeWebServices.Enumerations
{
	/// <summary>
	/// Defines the way the validation process should react to invalid responses.
	/// </summary>
	public enum InvalidResponseAction
	{
		/// <summary>
		/// This sets how strictly a response is validated. ThrowForAll throws on any invalid
		/// response.
		/// </summary>
		ExitNormally,
		ThrowForAccessDenied,
		ThrowForAll
	}
}
