using System;
using System.Collections.Generic;


namespace Evtalor.Common
{
	/// <summary>
	/// Provides static methods to assist with general Collections functionality.
	/// </summary>

	public static class CollectionHelpers
	{
		/// <summary>
		/// Builds and returns a List of <typeparamref name="TElementType"/> when the <paramref name="when"/> parameter is true. Null otherwise.
		/// </summary>

		public static List<TElementType> BuildList<TElementType>(Boolean when = true)
		{
			if (when) {
				return new List<TElementType>();
			}
			else {
				return null;
			}

		}

	}

}
