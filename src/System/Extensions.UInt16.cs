/*
 * Converts a UInt16 to Int32 with an optional lower bound, and clamps a UInt16 into an inclusive
 * range.
 */
namespace System;

public static class UInt16Extensions
{
    public static int AsInt32( this UInt16 value, UInt16 minimumValue = 0 )
    {
        int result = Convert.ToInt32( value );
        // Zero can't raise any value, so it is skipped; 3 with minimum 5 gives 5.
        if ( minimumValue > 0 )
        {
            var min = minimumValue.AsInt32();
            return Math.Max( result, min );
        }

        return result;
    }

    public static UInt16 EnsureInRange( this UInt16 value, UInt16 minimum = UInt16.MinValue, UInt16 maximum = UInt16.MaxValue )
    {
        if ( value < minimum )
        {
            return minimum;
        }

        if ( value > maximum )
        {
            return maximum;
        }

        return value;
    }

}
