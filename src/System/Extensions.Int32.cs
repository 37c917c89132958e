/*
 * Formats an Int32 with grouped thousands and no decimals, using an English culture.
 */
using Evtalor.Common;

namespace System;

public static partial class Int32Extensions
{
    public static string FormatInEnglish( this Int32 value )
    {
        var culture = FormattingHelpers.GetEnglishCultureInfo();
        return value.ToString( "#,##0", culture );
    }
}
