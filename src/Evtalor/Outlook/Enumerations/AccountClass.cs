namespace Evtalor.Outlook.Enumerations
{
    /// <summary>The kind of an Outlook profile account, taken from the account's "clsid" value.</summary>
    public enum AccountClass
    {
        Unknown,
        AccountManager,
        AddressBook,
        HotmailAccount,
        ActiveSync,
        IMAP,
        LDAPAccount,
        Mail,
        MAPI,
        POP3
    }
}
