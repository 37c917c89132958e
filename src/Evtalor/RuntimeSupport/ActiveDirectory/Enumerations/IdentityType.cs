using Evtalor.Common;

namespace Evtalor.RuntimeSupport.ActiveDirectory.Enumerations
{
    /// <summary>
    /// Encapsulates the type of identity a particular user is known by.
    /// </summary>
    /// <remarks>
    /// This enumeration is serialised to XML and hence must not have its values changed.
    /// </remarks>
    public enum IdentityType
    {
        /// <summary>
        /// The user is identified by their mailbox, as saved in the Mail property of the user.
        /// </summary>
        [SerialisableEnum("MailProperty")]
        MailProperty,

        /// <summary>
        /// The user is identified by their mailbox, as saved in the PrimarySMTPAddress property of the user.
        /// </summary>
        [SerialisableEnum("PrimarySMTPAddress")]
        PrimarySMTPAddress,

        /// <summary>
        /// The user is identified by their mailbox, as saved in the SecondarySMTPAddress property of the user.
        /// </summary>
        [SerialisableEnum("SecondarySMTPAddress")]
        SecondarySMTPAddress,

        /// <summary>
        /// The user is identified by their UPN.
        /// </summary>
        [SerialisableEnum("UPN")]
        UserPrincipalName,

        /// <summary>
        /// An unknown type of identity.
        /// </summary>
        Unknown,

        /// <summary>
        /// The user is identified by their security identifier.
        /// </summary>
        Sid,

        // The names the Exchange code (016) uses for the identities above.
        PrimarySmtpAddress = PrimarySMTPAddress,
        SmtpAddress = PrimarySMTPAddress,
        EmailAddress = MailProperty,
        UnknownLikelytoBeSmtpAddress = MailProperty,
        PrincipalName = UserPrincipalName
    }
}
