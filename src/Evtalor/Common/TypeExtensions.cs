using System;

namespace Evtalor.Common
{
    /// <summary>
    /// Additional methods for dealing with <see cref="Type"/> types.
    /// </summary>
    public static class TypeExtensions
    {
        /// <summary>
        /// Given a <see cref="Type"/> object <c>type</c>, indicates whether it implements the interface <c>interfaceType</c>.
        /// </summary>
        /// <param name="type">Type to examine</param>
        /// <param name="interfaceType">Interface type for which to search</param>
        /// <returns>True if the interface is found on the object, false otherwise</returns>
        /// <seealso href="http://stackoverflow.com/a/3876852"/>
        public static bool ImplementsInterface( this Type type, Type interfaceType )
        {
            return interfaceType.IsAssignableFrom( type );
        }

        /// <summary>
        /// Extension method to determine if an enumeration has the <see cref="FlagsAttribute"/> set (indicating the enumeration is bit-wise).
        /// <para>
        /// <c>typeof(TYPE).HasFlagsAttribute()</c>
        /// </para>
        /// </summary>
        /// <param name="type">Enumeration type to check</param>
        /// <returns>True if the enumeration has the <see cref="FlagsAttribute"/>, false otherwise</returns>
        /// <remarks>
        /// Internal use only.
        /// </remarks>
        internal static bool HasFlagsAttribute( this Type type )
        {
            return type.GetCustomAttributes( typeof( FlagsAttribute ), false ).Length > 0;
        }
    }
}
