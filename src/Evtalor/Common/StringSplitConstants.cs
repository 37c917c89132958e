using System;

namespace Evtalor.Common;

/// <summary>
/// Provides commonly used constants for splitting strings.
/// </summary>
public static class StringSplitConstants
{
    /// <summary>
    /// The split character of a semicolon (;) as an array.
    /// </summary>
    public static readonly char[] SemiColon = new char[] { ';' };

    /// <summary>
    /// The split characters of a semicolon (;) and comma (,) as an array.
    /// </summary>
    public static readonly char[] SemiColonAndComma = new[] { ';', ',' };

    /// <summary>
    /// The split character of an at-sign (@) as an array.
    /// </summary>
    public static readonly char[] AtSign = new char[] { '@' };

    /// <summary>
    /// The split characters of a semicolon (;), equals sign (=), and space character ( ) as an array.
    /// </summary>
    public static readonly char[] SemiColonEqualsAndSpace = new char[] { ';', '=', ' ' };

    /// <summary>
    /// The split character of a comma (,) as an array.
    /// </summary>
    public static readonly char[] Comma = new char[] { ',' };

    /// <summary>
    /// The split character of a new line (<see cref="System.Environment.NewLine"/>) as an array.
    /// </summary>
    public static readonly string[] NewLine = new string[] { System.Environment.NewLine };
}
