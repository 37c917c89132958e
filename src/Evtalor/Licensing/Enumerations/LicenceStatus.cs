namespace Evtalor.Licensing.Enumerations
{
    /// <summary>
    /// An enumeration defining the licence status.
    /// </summary>
    public enum LicenceStatus
    {
        /// <summary>
        /// Valid Licence.
        /// </summary>
        ValidLicence = 0x00,

        /// <summary>
        /// Pending Licence.
        /// </summary>
        PendingLicence = 0x01,

        /// <summary>
        /// Expired Licence.
        /// </summary>
        ExpiredLicence = 0x02,

        /// <summary>
        /// Product version invalid.
        /// </summary>
        InvalidVersion = 0x03,

        /// <summary>
        /// Invalid Licence.
        /// </summary>
        InvalidLicence = 0x04,

        /// <summary>
        /// Unlicensed.
        /// </summary>
        Unlicensed = 0x05,

        /// <summary>
        /// Beta Release.
        /// </summary>
        BetaRelease = 0x06
    }
}
