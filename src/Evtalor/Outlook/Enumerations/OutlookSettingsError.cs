namespace Evtalor.Outlook.Enumerations
{
    /// <summary>The category of an <see cref="Exceptions.OutlookSettingsException"/>.</summary>
    public enum OutlookSettingsError
    {
        AppDataUndefined
    }
}
