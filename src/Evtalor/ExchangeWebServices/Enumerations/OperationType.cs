/*
 * Kinds of operation performed, such as export, import or setting permissions.
 */
namespace Evtalor.ExchangeWebServices.Enumerations
{
	#region OperationType Enumeration

	public enum OperationType
	{
		Exported,
		Imported,
		TemplateApplied,
		SetPermissions,
		Unknown
	}
	#endregion
}
