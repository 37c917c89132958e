/*
 * Treats an encoding as the injection Unicode encoding when its WebName matches
 * InjectionEngineBase.UnicodeEncoding case-insensitively, so a null encoding always requires
 * updating.
 */
namespace System.Text;

public static class EncodingExtensions
{
	public static bool IsInjectionUnicodeEncoding(this Encoding? encoding)
	{
		if (encoding != null)
		{
			return encoding.WebName.Equals(Evtalor.Common.Signatures.Injection.InjectionEngineBase.UnicodeEncoding.WebName, StringComparison.OrdinalIgnoreCase);
		}
		return false;
	}

	public static bool RequiresUpdateToUnicode(this Encoding? encoding)
	{
		return !encoding.IsInjectionUnicodeEncoding();
	}
}
