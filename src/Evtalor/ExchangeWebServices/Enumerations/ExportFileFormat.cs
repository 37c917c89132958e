/*
 * File formats an export can be written in, plus Unknown.
 */
namespace Evtalor.ExchangeWebServices.Enumerations
{
	#region ExportFileFormat Enumeration

	public enum ExportFileFormat
	{
		XML,
		CSV,
		Unknown
	}
	#endregion
}
