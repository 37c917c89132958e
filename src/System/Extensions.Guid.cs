namespace System;

public static class GuidExtensions
{

    /// <summary>
    /// Convert the Guid to a string, with the bytes expressed in ASCII hexidecimal, octets and a prefix between each one.
    /// </summary>
    /// <remarks>
    /// This pattern is often used in LDAP strings.  For example, "\01\FE\0A\C3".
    /// </remarks>
    /// <param name="identifier">
    /// The unique identifier.
    /// </param>
    /// <param name="prefix">
    /// The prefix character to put at the start of each octet.
    /// Defaults to '\' - set to null to omit any prefix.
    /// </param>
    /// <returns>
    /// String with the octet byte values as 2-character strings with A-F as upper-case characters.
    /// </returns>
    public static string ToOctetString( this Guid identifier, char? prefix = '\\' )
    {
        byte[] bytes = identifier.ToByteArray();
        return bytes.ToOctetString( prefix );
    }
}
