using System;
using Evtalor.RuntimeSupport.Enumerations;

namespace Evtalor.DataAccessShared
{
	/// <summary>
	/// A grab-bag of support routines used by the database management routines.
	/// </summary>
	public static class QueryUtilities
	{
		#region Constants
		// constants used to filter out the high and low DateTime values returned by SQL Server
		internal static readonly DateTime SQLMinDateTime = new DateTime(1753, 1, 1);
		/// <summary>
		/// Stored dates equal to these boundary values are mapped back to DateTime.MinValue and
		/// DateTime.MaxValue by GetDateTimeFieldValue, so the comparison must be exact, down to the
		/// 997 milliseconds.
		/// </summary>
		internal static readonly DateTime SQLMaxDateTime = new DateTime(9999, 12, 31, 23, 59, 59, 997);
		#endregion

		#region Public Declarations
		/// <summary>
		/// The maximum number of seconds to wait on a command to execute is are result before
		/// cancelling it - 0 to disable command expiration.
		/// </summary>
		internal static TimeSpan CommandTimeout = TimeSpan.Zero;
		/// <summary>
		/// Apply a nee command timeout
		/// </summary>
		/// <param name="timeout">New timeout value</param>
		public static void SetCommandTimeout(TimeSpan timeout)
		{ CommandTimeout = timeout; }
		/// <summary>
		/// Clear the current timeout, essentially applying a value of zero,
		/// which is unlimited.
		/// </summary>
		public static void ClearCommandTimeout()
		{ CommandTimeout = TimeSpan.Zero; }
		#endregion

		#region String Conversion Functions
		/// <summary>
		/// Updates an input string using old Lifecycle wildcard characters with a new
		/// updated set of characters, as well as escaping the underlying characters
		/// for further escaping by SQL routines.
		/// </summary>
		/// <param name="input">The input to process</param>
		/// <param name="broadSearch">True to apply a broad search of any value found in the string,
		/// False to use the field alone as specified.</param>
		/// <returns>The modified input, suitable for use in the current database
		/// engine.</returns>
		public static string UpdateWildcards( string input, bool broadSearch = false )
		{
			// A null or empty input is returned as null rather than as an empty string.
			string data = null;
			if( !string.IsNullOrEmpty( input ) )
			{
				//	trim off any outer whitespace
				data = input.Trim();

				// before applying wildcards, escape any SQL wildcard characters
				data = data.Replace( "%", "[%]" );
				data = data.Replace( "_", "[_]" );
				
				//	apply broad search throughout field
				if( broadSearch )
				{
					//	if first value is a wildcard, already provided
					if( !data.StartsWith( "*" ) )
					{
						//	apply wildcard at the start
						data = "*" + data;
					}

					//	if last value is not a wildcard
					if( !data.EndsWith( "*" ) || data.EndsWith( "\\*" ) )
					{
						//	apply wildcard at the end
						data += "*";
					}
				}
				
				//	change literal '*' characters so that we can replace the wildcards
				var placeHolderString = char.ConvertFromUtf32( 0x1E );
				// Order matters here. Escaped "\*" is parked on the 0x1E placeholder first, so the
				// next step turns only unescaped '*' into '%'. Then the placeholder becomes a
				// literal '*'. For example, broad search on "ab\*" gives "*ab\**", which ends up
				// as "%ab*%".
				data = data.Replace( @"\*", placeHolderString );
				//	change any wildcard '*' from the front end to the '%' used by the DBs
				data = data.Replace( "*", "%" );
				//	replace the literal '*' characters
				data = data.Replace( placeHolderString, "*" );
			}
			return data;
		}
		#endregion

		#region Field Conversion Functions
		/// <summary>
		/// Converts a value from an underlying source to the specified field value.
		/// </summary>
		/// <typeparam name="DataType">The target value type, which may be a nullable
		/// value type or nullable type.</typeparam>
		/// <param name="value">The field's value from the underlying database engine</param>
		/// <param name="defaultIfNull">Use this value if the field's value is null</param>
		/// <returns>The specified field's value.</returns>
		internal static DataType GetFieldValue<DataType>(Object value, DataType defaultIfNull)
		{
			// The result stays default(DataType) only if every branch below skips assigning it;
			// each branch shown does assign it.
			DataType returnValue = default(DataType);
			
			var baseType = typeof(DataType);
			// see if the value is null
			if( value == null
			||	value == DBNull.Value )
			{
				returnValue = defaultIfNull;
			}
			else
			{
				bool customHandling = false;
				// A Guid or Version held as a string is parsed explicitly, because
				// Convert.ChangeType cannot build either type from a string. A blank string counts
				// as null and yields defaultIfNull.
				if( baseType == typeof( Guid ) )
				{
					if( value is String stringValue )
					{
						if( !String.IsNullOrWhiteSpace( stringValue ) )
						{
							returnValue = (DataType) Convert.ChangeType( new Guid( stringValue ), baseType );
						}
						else
						{
							returnValue = defaultIfNull;
						}
						customHandling = true;
					}
				}
				// Same string handling as the Guid case. Non-string values fall through to the
				// general conversion below.
				if( baseType == typeof( Version ) )
				{
					if( value is String stringValue )
					{
						if( !String.IsNullOrWhiteSpace( stringValue ) )
						{
							returnValue = (DataType) Convert.ChangeType( new Version( stringValue ), baseType );
						}
						else
						{
							returnValue = defaultIfNull;
						}
						customHandling = true;
					}
				}
				// TripleState is checked before the general enum branch so that strings and
				// booleans go through GetTripleStateValue.
				if( !customHandling )
				{
					if( baseType == typeof( TripleState ) )
					{
						returnValue = (DataType) Convert.ChangeType( GetTripleStateValue( value ), baseType );
					}
					else if( baseType.IsEnum )
					{
						// for enumeration (which is its own converter)
						Type storageType = Enum.GetUnderlyingType( baseType );
						// The value is converted to the enum's underlying type. The boxed result
						// then unboxes to DataType, because an enum unboxes from its underlying
						// type.
						returnValue = (DataType) Convert.ChangeType( value, storageType );
					}
					else 
					{
						returnValue = (DataType) Convert.ChangeType( value, Nullable.GetUnderlyingType( baseType ) ?? baseType );
					}
				}
			}
			return returnValue;
		}
		
		/// <summary>
		/// Fix the Kind of the field
		/// </summary>
		/// <param name="basis">The value to adjust</param>
		/// <param name="kind">The correct kind to apply</param>
		/// <returns>The adjusted value.</returns>
		internal static DateTime GetDateTimeFieldValue( DateTime basis, DateTimeKind kind )
		{
			DateTime returnValue = basis;
			// Boundary values from the database become the .NET extremes, so callers can test for
			// "no date" against DateTime.MinValue or DateTime.MaxValue.
			if (basis == SQLMinDateTime)
			{
				returnValue = DateTime.MinValue;
			}
			else if (basis == SQLMaxDateTime)
			{
				returnValue = DateTime.MaxValue;
			}
			else 
			{
				if( basis.Kind != kind )
				{
					// The value keeps all of its ticks, and relabels the Kind without converting
					// the time.
					returnValue = DateTime.SpecifyKind( basis, kind );
				}
			}
			return returnValue;
		}

		/// <summary>
		/// Offers a common path to allow storage or retreival of a TripleState enumerated value
		/// from a given genric object.
		/// </summary>
		/// <param name="valueAsObject">The value for which to retreive the TripleState.</param>
		/// <returns>The resulting TripleState value.</returns>
		internal static TripleState GetTripleStateValue( Object valueAsObject )
		{
			// Null, DBNull and unparsable strings all give UseDefault.
			TripleState returnValue = TripleState.UseDefault;
			if( valueAsObject != null && valueAsObject != DBNull.Value )
			{
				// check for a string representation
				if( valueAsObject is string )
				{
					// A string must hold a number that fits in a short, such as "1". Words like
					// "Yes" leave UseDefault in place.
					if( short.TryParse( (string) valueAsObject, out short localValue ) )
					{
						returnValue = (TripleState) localValue;
					}
				}
				// else, check for a boolean representation
				else if( valueAsObject is bool )
				{
					bool localValue = (bool) valueAsObject;
					returnValue = localValue ? TripleState.Yes : TripleState.No;
				}
				// else, assume it is a number
				else  
				{
					// Any other value must be convertible to Int16, otherwise Convert throws. The
					// number is cast without checking that it is a defined TripleState member.
					returnValue = (TripleState) Convert.ToInt16( valueAsObject );
				}
			}
			return returnValue;
		}
		#endregion

		#region SQL Related Functions
		/// <summary>
		/// Only single quotes are doubled, so O'Brien becomes O''Brien. Null and empty input are
		/// returned unchanged.
		/// </summary>
		internal static string EscapeSQL( string sql )
		{
			// start by assuming the same value
			string sqlString = sql;
			// see if there is a useful string
			if (!String.IsNullOrEmpty(sql))
			{
				// escape single quotes
				sqlString = sql.Replace( "'", "''" );
			}
			return sqlString;
		}
		#endregion
	}
}
