namespace Evtalor.RuntimeSupport.ActiveDirectory
{
    /// <summary>
    /// Values of the 'msExchRemoteRecipientType' attribute, read into <see cref="ADUser.ExchangeRemoteRecipientType"/>.
    /// </summary>
    public static class ExchangeRemoteRecipientType
    {
        /// <summary>
        /// The attribute is not set: the user is not a remote (hybrid) recipient.
        /// </summary>
        public const long None = 0;
    }
}
