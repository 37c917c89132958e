namespace Evtalor.Outlook.Enumerations
{
    /// <summary>Whether the installed Outlook is a 32-bit or 64-bit program.</summary>
    public enum OutlookBitnessSetting
    {
        Unknown,
        OutlookIs32Bit,
        OutlookIs64Bit
    }

    /// <summary>Outlook versions, by the major version of the executable.</summary>
    public enum OutlookVersions
    {
        Unknown,
        Outlook2003,
        Outlook2007,
        Outlook2010,
        Outlook2013,
        OutlookVersion16OrHigher
    }

    /// <summary>Where the Autodiscover settings were read from.</summary>
    public enum AutodiscoverSettingsSource
    {
        NotConfigured,
        GroupPolicy,
        UserSettings
    }

    /// <summary>The message format Outlook composes new mail in. Stored by number in the client settings.</summary>
    public enum OutlookComposeInFormat
    {
        NotSpecified = -1,
        OutlookDefault = 0,
        HTML = 1,
        RichText = 2,
        PlainText = 3
    }
}
