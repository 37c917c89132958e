/*
 * Converts a UInt32 to Int32, capping values above Int32.MaxValue instead of letting
 * Convert.ToInt32 overflow, then applies an optional lower bound.
 */
namespace System;

public static class UInt32Extensions
{
    public static int AsInt32( this UInt32 value, UInt32 minimumValue = 0 )
    {
        if ( value > Int32.MaxValue )
        {
            return Int32.MaxValue;
        }

        int result = Convert.ToInt32( value );
        if ( minimumValue != 0 )
        {
            int min = minimumValue.AsInt32();
            return Math.Max( result, min );
        }

        return result;
    }
}
