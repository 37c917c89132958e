/*
 * Abstract subclass of View that adds no members and can only be constructed by derived types.
 */
namespace Independentsoft.Exchange
{
    public abstract class PageView : View
    {
        protected PageView()
        {
        }
    }
}
