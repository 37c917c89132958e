/*
 * Abstract base for extended property paths, adding the typed equality test that path lookups
 * call.
 */
namespace Independentsoft.Exchange
{
	public abstract class ExtendedPropertyPath : PropertyPath
	{
		public new abstract bool IsEqual(ExtendedPropertyPath propertyPath);
	}
}
