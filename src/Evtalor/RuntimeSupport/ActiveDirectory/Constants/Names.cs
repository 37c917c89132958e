namespace Evtalor.RuntimeSupport.ActiveDirectory.Constants
{
    /// <summary>
    /// LDAP display names of the attributes read by name.
    /// </summary>
    public static class Names
    {
        public const string DistinguishedName = "distinguishedName";
        public const string ObjectGuid = "objectGUID";
    }
}
