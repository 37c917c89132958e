namespace Evtalor.ExchangeWebServices.Enumerations
{
	/// <summary>
	/// Defines allowed values for the type of an Exchange ApplyToObject.
	/// </summary>
	public enum ApplyToObjectType
	{
		/// <summary>
		/// Unknown is last, so every other value keeps its number.
		/// </summary>
		Mailbox,
		Group,
		AddressList,
		MailboxFolder,
		PublicFolder,
		Unknown
	};
}
