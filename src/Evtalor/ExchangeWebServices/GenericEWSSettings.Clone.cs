namespace Evtalor.ExchangeWebServices
{
    public sealed partial class GenericEWSSettings
    {
        /// <summary>
        /// Generic settings hold only values and credentials, so a member-wise copy is a full clone.
        /// </summary>
        protected override EWSSettingsBase CloneImplementation()
        {
            return (GenericEWSSettings)MemberwiseClone();
        }
    }
}
