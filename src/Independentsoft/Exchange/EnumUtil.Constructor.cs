/*
 * Declares the public parameterless constructor of the partial EnumUtil class.
 */
namespace Independentsoft.Exchange
{
	public partial class EnumUtil
	{
		public EnumUtil()
		{

		}
	}
}
