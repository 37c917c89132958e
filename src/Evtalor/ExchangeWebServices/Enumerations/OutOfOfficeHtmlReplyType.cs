/*
 * Selects whether an out-of-office HTML reply is the internal one or the external one.
 */
namespace Evtalor.ExchangeWebServices.Enumerations
{
	#region OutOfOfficeHtmlReplyType Enumeration

	public enum OutOfOfficeHtmlReplyType
	{
		Internal,
		External
	}
	#endregion
}
