/*
 * Empty abstract base for restriction kinds; it holds no state.
 */
namespace Independentsoft.Exchange
{
	/// <summary>
	/// Represents a restriction used in folders operations.
	/// </summary>
	public abstract class Restriction
	{
		protected Restriction()
		{
		}
	}
}
