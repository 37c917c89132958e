// Stand-in for System.DirectoryServices.DirectoryServicesCOMException, ActiveDirectorySecurity, ActiveDirectoryAccessRule
// and ActiveDirectoryRights (the members part 022 calls). ObjectSecurity is the object's nTSecurityDescriptor (a new
// descriptor if it has none); an access rule for an account name gets the account's SID as Windows looks it up on the
// domain controller (the sAMAccountName in the domain named), and CommitChanges writes the descriptor back.
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using Novell.Directory.Ldap;

namespace System.DirectoryServices
{
    public class DirectoryServicesCOMException : COMException
    {
        internal DirectoryServicesCOMException(string message, int errorCode, int extendedError, string extendedErrorMessage)
            : base(message, errorCode)
        {
            ExtendedError = extendedError;
            ExtendedErrorMessage = extendedErrorMessage;
        }

        public int ExtendedError { get; }

        public string ExtendedErrorMessage { get; }
    }

    public enum ActiveDirectoryRights
    {
        /// <summary>
        /// Only GenericAll is defined here, with the value the real enum gives it. The real
        /// ActiveDirectoryRights also names single rights such as ReadProperty and WriteProperty.
        /// </summary>
        GenericAll = 0xF01FF,
    }

    public class ActiveDirectoryAccessRule : ObjectAccessRule
    {
        public ActiveDirectoryAccessRule(IdentityReference identity, ActiveDirectoryRights adRights, AccessControlType type)
            : base(identity, (int)adRights, false, InheritanceFlags.None, PropagationFlags.None, Guid.Empty, Guid.Empty, type)
        {
        }

        internal int Mask => AccessMask;
    }

    /// <summary>
    /// The real class derives from DirectoryObjectSecurity. This one only wraps one descriptor, and
    /// AddAccessRule is its only public member.
    /// </summary>
    public class ActiveDirectorySecurity
    {
        private readonly DirectoryEntry _entry;
        private readonly CommonSecurityDescriptor _descriptor;

        internal ActiveDirectorySecurity(DirectoryEntry entry, byte[] descriptor)
        {
            _entry = entry;
            _descriptor = descriptor != null ? new CommonSecurityDescriptor(true, true, descriptor, 0)
                : new CommonSecurityDescriptor(true, true, ControlFlags.DiscretionaryAclPresent, null, null, null, new DiscretionaryAcl(true, true, 0));
        }

        internal bool Modified { get; private set; }

        public void AddAccessRule(ActiveDirectoryAccessRule rule)
        {
            _descriptor.DiscretionaryAcl.AddAccess(rule.AccessControlType, Translate(rule.IdentityReference), rule.Mask,
                rule.InheritanceFlags, rule.PropagationFlags, rule.ObjectFlags, rule.ObjectType, rule.InheritedObjectType);
            Modified = true;
        }

        internal byte[] GetBinaryForm()
        {
            var bytes = new byte[_descriptor.BinaryLength];
            _descriptor.GetBinaryForm(bytes, 0);
            return bytes;
        }

        private SecurityIdentifier Translate(IdentityReference identity)
        {
            if (identity is SecurityIdentifier sid)
                return sid;
            string[] account = identity.Value.Split('\\');
            var domain = new DirectoryEntry(_entry.Parsed.Scheme + "://" + (account.Length > 1 ? account[0] : _entry.Parsed.Server ?? ""));
            using (DirectoryServer server = domain.Open())
            {
                var found = server.Search(domain.DistinguishedName, LdapConnection.SCOPE_SUB, "(sAMAccountName=" + account[account.Length - 1] + ")", new[] { "objectSid" }, 1, null);
                if (found.Count == 0 || !(DirectoryServer.First(found[0].Value, "objectSid") is byte[] bytes))
                    throw new IdentityNotMappedException("Some or all identity references could not be translated.");
                return new SecurityIdentifier(bytes, 0);
            }
        }
    }
}
