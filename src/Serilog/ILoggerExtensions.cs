/*
 * Chains ForContext once per dictionary entry, without destructuring values, and returns the
 * logger unchanged for a null dictionary.
 */
using System.Collections.Generic;


namespace Serilog
{
	public static class ILoggerExtensions
	{

		public static ILogger ForContext(this ILogger logger, IDictionary<string, object> contextData)
		{
			ILogger result = logger;

			if (contextData != null) {
				foreach (var kvp in contextData) {
					result = result.ForContext(kvp.Key, kvp.Value, false);
				}
			}

			return result;
		}

	}

}
