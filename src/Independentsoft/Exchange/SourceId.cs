/*
 * Abstract base whose subclasses each render themselves as XML internally.
 */
namespace Independentsoft.Exchange
{
    public abstract class SourceId
    {
        internal abstract string ToXml();
    }
}
