/*
 * Serialises any enum value by delegating it and the alternate flag to SerialisationUtilities.
 */
namespace System
{
    using Evtalor.Common;

    public static class EnumExtensions
    {
        public static string Serialise( this Enum value, bool useAlternate = false )
        {
            return SerialisationUtilities.SerialiseEnumValue( value, useAlternate );
        }
    }
}
