/*
 * Recognised cache formats; Unknown is 0, so default means unrecognised.
 */
namespace Evtalor.MSAL.Enumerations
{
	public enum TokenCacheDataFormat
	{
		MsalV3 = 1,
		AdalV3,
		Unknown = 0
	}
}
