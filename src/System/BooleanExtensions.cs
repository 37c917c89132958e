namespace System
{
	using Evtalor.Common;
	using System.Diagnostics.CodeAnalysis;

	public static class BooleanExtensions
	{
		/// <summary>
		/// Return a boolean value or null, indicating true or nothing (essentially setting false to null).
		/// </summary>
		/// <param name="value">
		/// The value.
		/// </param>
		/// <returns>
		/// Boolean (or null)
		/// </returns>
		public static bool? ToNullOrTrue( this bool value )
		{
			bool? output = null;
			if ( value )
			{
				output = true;
			}

			return output;
		}

        public static string Serialise( this bool value, BooleanSerialisationMode mode = BooleanSerialisationMode.Default )
        {
            return SerialisationUtilities.SerialiseBoolean( value, mode );
        }
    }
}
