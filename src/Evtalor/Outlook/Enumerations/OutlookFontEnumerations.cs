namespace Evtalor.Outlook.Enumerations
{
    /// <summary>Font weights, as the Win32 FW_* values.</summary>
    public enum OutlookFontWeight : ushort
    {
        FW_NORMAL = 400,
        FW_BOLD = 700
    }

    /// <summary>Font character sets, as the Win32 *_CHARSET values.</summary>
    public enum OutlookFontCharacterSet : byte
    {
        DEFAULT_CHARSET = 1
    }

    /// <summary>Font pitch, the low two bits of the Win32 pitch-and-family byte.</summary>
    public enum OutlookFontPitch : byte
    {
        DEFAULT_PITCH = 0,
        FIXED_PITCH = 1,
        VARIABLE_PITCH = 2
    }

    /// <summary>Font family, the upper bits of the Win32 pitch-and-family byte.</summary>
    public enum OutlookFontFamily : byte
    {
        FF_DONTCARE = 0,
        FF_SWISS = 32
    }
}
