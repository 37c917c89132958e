/*
 * Lets any enum value be serialised through SerialisationUtilities, optionally in its alternate
 * form.
 */
namespace Evtalor.Common
{
	public static class EnumExtensions
	{
		public static string Serialise(this System.Enum value, bool useAlternate = false)
		{
			return SerialisationUtilities.SerialiseEnumValue(value, useAlternate);
		}
	}
}
