// Stand-in for what ADSI does under System.DirectoryServices (System.DirectoryServices.dll is not referenced; these
// classes take its place): finding the domain controller, binding paths and talking LDAP, here through Mono's own
// Novell.Directory.Ldap.
// - The domain controller: the EVTALOR_DOMAIN_CONTROLLER environment variable (host:port, port 389 if left out); unset,
//   the computer's domain (its DNS name) on port 389, as on Windows. A path without a server, RootDSE, GC:// and
//   Domain/Forest go there; so does a server that is a domain name the controller holds (DNS or NetBIOS name, from its
//   crossRef objects); a server named without a port is reached on the controller's port.
// - Paths: LDAP://[server[:port]/]object and GC://…, the object a DN ("\/" for "/"), <GUID=…>, <SID=…>, RootDSE or
//   nothing (the default naming context). Binds are anonymous.
// - Values are typed by the attribute's syntax in the server's subschema, as ADSI types them: octet strings (and
//   security descriptors) byte[], integers int, large integers long, times DateTime (UTC), booleans bool, the rest
//   strings. All properties ("*") also bring distinguishedName, as Active Directory does.
// - "attr;range=low-high" is answered as Active Directory answers it: that slice of the values, named
//   "attr;range=low-*" when it reaches the last one.
// - LDAP errors come back as DirectoryServicesCOMException with the HRESULT ADSI gives; a bad filter as ArgumentException.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;
using System.Text.RegularExpressions;
using Novell.Directory.Ldap;

namespace System.DirectoryServices
{
    /// <summary>An ADSI path taken apart: scheme, server (null: the domain controller) and object.</summary>
    internal sealed class AdsPath
    {
        internal string Scheme { get; private set; }
        internal string Server { get; private set; }
        internal string Object { get; private set; }

        internal static AdsPath Parse(string path)
        {
            int scheme = path == null ? -1 : path.IndexOf("://", StringComparison.Ordinal);
            if (scheme <= 0)
                throw new COMException("Unknown error (0x80005000)", unchecked((int)0x80005000));
            var parsed = new AdsPath { Scheme = path.Substring(0, scheme).ToUpperInvariant() };
            string rest = path.Substring(scheme + 3);
            int slash = -1;
            for (int i = 0; i < rest.Length && slash < 0; i++)
            {
                if (rest[i] == '\\')
                    i++;
                else if (rest[i] == '/')
                    slash = i;
            }
            if (slash >= 0)
            {
                parsed.Server = rest.Substring(0, slash);
                parsed.Object = rest.Substring(slash + 1);
            }
            else if (rest.StartsWith("<") || rest.Contains("=") || rest.Equals("RootDSE", StringComparison.OrdinalIgnoreCase))
                parsed.Object = rest;
            else
                parsed.Server = rest;
            if (parsed.Server == "") parsed.Server = null;
            if (parsed.Object == "") parsed.Object = null;
            return parsed;
        }

        /// <summary>The path of another object on the same server.</summary>
        internal string For(string distinguishedName) =>
            Scheme + "://" + (Server == null ? "" : Server + "/") + distinguishedName.Replace("/", "\\/");
    }

    /// <summary>One LDAP connection to the server a path names, with the lookups ADSI makes there.</summary>
    internal sealed class DirectoryServer : IDisposable
    {
        internal const string Setting = "EVTALOR_DOMAIN_CONTROLLER";
        private static readonly Dictionary<string, Dictionary<string, string>> sSyntaxes = new Dictionary<string, Dictionary<string, string>>();
        private static readonly Dictionary<string, Dictionary<string, string>> sDomainNames = new Dictionary<string, Dictionary<string, string>>();
        private readonly LdapConnection _connection = new LdapConnection();
        private readonly string _key;

        private DirectoryServer(string host, int port)
        {
            _key = host + ":" + port;
            Call(() => _connection.Connect(host, port));
        }

        internal static DirectoryServer Open(AdsPath path)
        {
            string[] controller = DomainController();
            int port = int.Parse(controller[1]);
            if (path.Server == null)
                return new DirectoryServer(controller[0], port);
            string host = path.Server;
            int colon = host.LastIndexOf(':');
            if (colon > 0 && !host.EndsWith("]"))
            {
                port = int.Parse(host.Substring(colon + 1));
                host = host.Substring(0, colon);
            }
            if (DomainNames(controller).ContainsKey(host))
                host = controller[0];
            return new DirectoryServer(host, port);
        }

        public void Dispose() => _connection.Disconnect();

        /// <summary>The domain controller as host and port.</summary>
        internal static string[] DomainController()
        {
            string setting = Environment.GetEnvironmentVariable(Setting);
            if (string.IsNullOrWhiteSpace(setting))
                return new[] { IPGlobalProperties.GetIPGlobalProperties().DomainName, "389" };
            int colon = setting.LastIndexOf(':');
            return colon > 0 ? new[] { setting.Substring(0, colon), setting.Substring(colon + 1) } : new[] { setting, "389" };
        }

        /// <summary>The domains the controller holds: each DNS and NetBIOS name (of its crossRef objects) to its DNS name.</summary>
        internal static Dictionary<string, string> DomainNames(string[] controller)
        {
            string key = controller[0] + ":" + controller[1];
            Dictionary<string, string> known;
            lock (sDomainNames)
            {
                if (sDomainNames.TryGetValue(key, out known))
                    return known;
            }
            known = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            using (var server = new DirectoryServer(controller[0], int.Parse(controller[1])))
            {
                var rootDse = server.Read("", "defaultNamingContext", "configurationNamingContext");
                string domain = DnsName(First(rootDse, "defaultNamingContext") as string);
                if (domain != null)
                    known[domain] = domain;
                if (First(rootDse, "configurationNamingContext") is string configuration)
                {
                    foreach (var crossRef in server.Search("CN=Partitions," + configuration, LdapConnection.SCOPE_ONE, "(&(objectClass=crossRef)(nETBIOSName=*))", new[] { "nETBIOSName", "dnsRoot" }, 0, null))
                    {
                        if (First(crossRef.Value, "dnsRoot") is string dns)
                        {
                            known[dns] = dns;
                            known[(string)First(crossRef.Value, "nETBIOSName")] = dns;
                        }
                    }
                }
            }
            lock (sDomainNames)
                sDomainNames[key] = known;
            return known;
        }

        /// <summary>"DC=a,DC=b" to "a.b".</summary>
        internal static string DnsName(string namingContext) => namingContext == null ? null :
            string.Join(".", namingContext.Split(',').Select(part => part.Trim()).Where(part => part.StartsWith("DC=", StringComparison.OrdinalIgnoreCase)).Select(part => part.Substring(3)));

        internal static object First(Dictionary<string, List<object>> properties, string name) =>
            properties != null && properties.TryGetValue(name, out var values) && values.Count > 0 ? values[0] : null;

        /// <summary>The DN a path's object names: RootDSE is "", no object the default naming context, &lt;GUID=&gt;/&lt;SID=&gt; the holder.</summary>
        internal string Resolve(AdsPath path)
        {
            string name = path.Object;
            if (name == null)
                return RootDse("defaultNamingContext");
            if (name.Equals("RootDSE", StringComparison.OrdinalIgnoreCase))
                return "";
            if (name.StartsWith("<GUID=", StringComparison.OrdinalIgnoreCase) || name.StartsWith("<SID=", StringComparison.OrdinalIgnoreCase))
            {
                bool guid = name.StartsWith("<GUID=", StringComparison.OrdinalIgnoreCase);
                string value = name.Substring(guid ? 6 : 5).TrimEnd('>');
                byte[] bytes;
                if (guid && value.Contains("-"))
                    bytes = new Guid(value).ToByteArray();
                else if (!guid && value.StartsWith("S-", StringComparison.OrdinalIgnoreCase))
                {
                    var sid = new SecurityIdentifier(value);
                    bytes = new byte[sid.BinaryLength];
                    sid.GetBinaryForm(bytes, 0);
                }
                else
                    bytes = Enumerable.Range(0, value.Length / 2).Select(i => Convert.ToByte(value.Substring(i * 2, 2), 16)).ToArray();
                string filter = "(" + (guid ? "objectGUID" : "objectSid") + "=" + string.Concat(bytes.Select(b => "\\" + b.ToString("x2"))) + ")";
                foreach (object context in Read("", "namingContexts")["namingContexts"])
                {
                    var found = Search((string)context, LdapConnection.SCOPE_SUB, filter, new[] { "1.1" }, 1, null);
                    if (found.Count > 0)
                        return found[0].Key;
                }
                throw Error(LdapException.NO_SUCH_OBJECT, null);
            }
            return name.Replace("\\/", "/");
        }

        /// <summary>A naming context the server's RootDSE names.</summary>
        internal string RootDse(string name) => (string)First(Read("", name), name);

        /// <summary>One object's attributes (all with none named); a missing object throws.</summary>
        internal Dictionary<string, List<object>> Read(string distinguishedName, params string[] attributes)
        {
            if (attributes.Length == 0)
                attributes = distinguishedName == "" ? new[] { "*", "+" } : null;
            var found = Search(distinguishedName, LdapConnection.SCOPE_BASE, "(objectClass=*)", attributes, 0, null);
            if (found.Count == 0)
                throw Error(LdapException.NO_SUCH_OBJECT, null);
            return found[0].Value;
        }

        /// <summary>A search: each object's DN and its typed attributes.</summary>
        internal List<KeyValuePair<string, Dictionary<string, List<object>>>> Search(string baseDn, int scope, string filter, string[] attributes, int sizeLimit, TimeSpan? timeout)
        {
            var ranges = new List<string[]>();
            string[] wanted = null;
            if (attributes != null && attributes.Length > 0)
            {
                wanted = attributes.Select(attribute =>
                {
                    Match range = Regex.Match(attribute, "^(.+);range=(\\d+)-(\\d+|\\*)$", RegexOptions.IgnoreCase);
                    if (!range.Success)
                        return attribute;
                    ranges.Add(new[] { range.Groups[1].Value, range.Groups[2].Value, range.Groups[3].Value });
                    return range.Groups[1].Value;
                }).Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
            }
            else
                wanted = new[] { "*", "distinguishedName" };

            var constraints = new LdapSearchConstraints { MaxResults = sizeLimit, BatchSize = 0, ServerTimeLimit = (int)(timeout?.TotalSeconds ?? 0) };
            var results = new List<KeyValuePair<string, Dictionary<string, List<object>>>>();
            Call(() =>
            {
                try
                {
                    Dictionary<string, string> syntaxes = Syntaxes();
                    LdapSearchResults found = _connection.Search(baseDn, scope, filter ?? "(objectClass=*)", wanted, false, constraints);
                    while (found.hasMore())
                    {
                        LdapEntry entry = found.next();
                        results.Add(new KeyValuePair<string, Dictionary<string, List<object>>>(entry.DN, Typed(entry, syntaxes, ranges, attributes)));
                    }
                }
                catch (LdapException e) when (e.ResultCode == LdapException.SIZE_LIMIT_EXCEEDED && sizeLimit > 0)
                {
                    // ADSI gives the first SizeLimit objects.
                }
                catch (LdapException e) when (e.ResultCode == LdapException.FILTER_ERROR)
                {
                    throw new ArgumentException("The (" + filter + ") search filter is invalid.");
                }
            });
            return results;
        }

        private static Dictionary<string, List<object>> Typed(LdapEntry entry, Dictionary<string, string> syntaxes, List<string[]> ranges, string[] requested)
        {
            var properties = new Dictionary<string, List<object>>(StringComparer.OrdinalIgnoreCase);
            foreach (LdapAttribute attribute in entry.getAttributeSet())
            {
                syntaxes.TryGetValue(attribute.getBaseName(), out string syntax);
                properties[attribute.Name] = attribute.ByteValueArray.Select(raw => Value(syntax, raw)).ToList();
            }
            foreach (string[] range in ranges)
            {
                if (!properties.TryGetValue(range[0], out var all))
                    continue;
                int low = int.Parse(range[1]);
                int high = range[2] == "*" ? int.MaxValue : int.Parse(range[2]);
                if (low < all.Count)
                    properties[range[0] + ";range=" + low + "-" + (high >= all.Count - 1 ? "*" : range[2])] = all.Skip(low).Take(Math.Min(high, all.Count - 1) - low + 1).ToList();
                if (!requested.Contains(range[0], StringComparer.OrdinalIgnoreCase))
                    properties.Remove(range[0]);
            }
            return properties;
        }

        /// <summary>The syntax of each attribute type (by every name) in the server's subschema, a subtype taking its parent's.</summary>
        private Dictionary<string, string> Syntaxes()
        {
            lock (sSyntaxes)
            {
                if (sSyntaxes.TryGetValue(_key, out var known))
                    return known;
            }
            var syntaxes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            var parents = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            string subschema = _connection.Read("", new[] { "subschemaSubentry" }).getAttribute("subschemaSubentry")?.StringValue;
            LdapAttribute types = subschema == null ? null : _connection.Read(subschema, new[] { "attributeTypes" }).getAttribute("attributeTypes");
            foreach (string definition in types?.StringValueArray ?? new string[0])
            {
                Match names = Regex.Match(definition, @"NAME\s+(?:'([^']*)'|\(([^)]*)\))");
                string syntax = Regex.Match(definition, @"SYNTAX\s+'?([\d.]+)").Groups[1].Value;
                string parent = Regex.Match(definition, @"SUP\s+'?([\w;-]+)").Groups[1].Value;
                foreach (string name in (names.Groups[1].Success ? names.Groups[1].Value : names.Groups[2].Value).Split(new[] { ' ', '\'' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (syntax != "")
                        syntaxes[name] = syntax;
                    else if (parent != "")
                        parents[name] = parent;
                }
            }
            foreach (var child in parents)
            {
                string type = child.Value;
                while (!syntaxes.ContainsKey(type) && parents.TryGetValue(type, out string up) && up != type)
                    type = up;
                if (syntaxes.TryGetValue(type, out string syntax))
                    syntaxes[child.Key] = syntax;
            }
            lock (sSyntaxes)
                sSyntaxes[_key] = syntaxes;
            return syntaxes;
        }

        private static object Value(string syntax, sbyte[] raw)
        {
            var bytes = new byte[raw.Length];
            Buffer.BlockCopy(raw, 0, bytes, 0, raw.Length);
            switch (syntax)
            {
                case "1.3.6.1.4.1.1466.115.121.1.40":   // octet string
                case "1.3.6.1.4.1.1466.115.121.1.5":    // binary
                case "1.2.840.113556.1.4.907":          // security descriptor
                    return bytes;
            }
            string text = Encoding.UTF8.GetString(bytes);
            switch (syntax)
            {
                case "1.3.6.1.4.1.1466.115.121.1.27":   // integer
                    return unchecked((int)long.Parse(text, CultureInfo.InvariantCulture));
                case "1.2.840.113556.1.4.906":          // large integer
                    // Large integers come back as long, as DirectorySearcher results give them.
                    // The real DirectoryEntry.Properties gives such an attribute as an
                    // IADsLargeInteger COM object instead.
                    return long.Parse(text, CultureInfo.InvariantCulture);
                case "1.3.6.1.4.1.1466.115.121.1.7":    // boolean
                    return text.Equals("TRUE", StringComparison.OrdinalIgnoreCase);
                case "1.3.6.1.4.1.1466.115.121.1.24":   // generalized time
                case "1.3.6.1.4.1.1466.115.121.1.53":   // UTC time
                    bool utcTime = syntax.EndsWith(".53");
                    string digits = Regex.Match(text, utcTime ? @"^\d{12}" : @"^\d{14}").Value;
                    return DateTime.SpecifyKind(DateTime.ParseExact(digits, utcTime ? "yyMMddHHmmss" : "yyyyMMddHHmmss", CultureInfo.InvariantCulture), DateTimeKind.Utc);
                default:
                    return text;
            }
        }

        internal void Add(string distinguishedName, Dictionary<string, List<object>> properties) =>
            Call(() => _connection.Add(new LdapEntry(distinguishedName, Attributes(properties.Where(p => p.Value.Count > 0)))));

        internal void Modify(string distinguishedName, Dictionary<string, List<object>> changes)
        {
            if (changes.Count > 0)
                Call(() => _connection.Modify(distinguishedName, changes.Select(change => new LdapModification(LdapModification.REPLACE, Attribute(change.Key, change.Value))).ToArray()));
        }

        /// <summary>Deletes an object and everything below it.</summary>
        internal void DeleteTree(string distinguishedName)
        {
            foreach (var child in Search(distinguishedName, LdapConnection.SCOPE_ONE, "(objectClass=*)", new[] { "1.1" }, 0, null))
                DeleteTree(child.Key);
            Call(() => _connection.Delete(distinguishedName));
        }

        private static LdapAttributeSet Attributes(IEnumerable<KeyValuePair<string, List<object>>> properties)
        {
            var set = new LdapAttributeSet();
            foreach (var property in properties)
                set.Add(Attribute(property.Key, property.Value));
            return set;
        }

        private static LdapAttribute Attribute(string name, List<object> values)
        {
            var attribute = new LdapAttribute(name);
            foreach (object value in values)
            {
                if (value is byte[] bytes)
                {
                    var raw = new sbyte[bytes.Length];
                    Buffer.BlockCopy(bytes, 0, raw, 0, bytes.Length);
                    attribute.addValue(raw);
                }
                else if (value is bool flag)
                    attribute.addValue(flag ? "TRUE" : "FALSE");
                else if (value is DateTime time)
                    attribute.addValue(time.ToUniversalTime().ToString("yyyyMMddHHmmss'.0Z'", CultureInfo.InvariantCulture));
                else
                    attribute.addValue(Convert.ToString(value, CultureInfo.InvariantCulture));
            }
            return attribute;
        }

        private void Call(Action action)
        {
            try
            {
                action();
            }
            catch (LdapException e)
            {
                throw Error(e.ResultCode, e.LdapErrorMessage ?? e.Message);
            }
        }

        /// <summary>The error ADSI gives for an LDAP result: ERROR_DS_* (or the Win32 error) as an HRESULT.</summary>
        internal static DirectoryServicesCOMException Error(int resultCode, string serverMessage)
        {
            var errors = new Dictionary<int, KeyValuePair<int, string>>
            {
                [1] = new KeyValuePair<int, string>(8224, "An operations error occurred."),
                [3] = new KeyValuePair<int, string>(8226, "The time limit for this request was exceeded."),
                [16] = new KeyValuePair<int, string>(8202, "The specified directory service attribute or value does not exist."),
                [17] = new KeyValuePair<int, string>(8204, "The attribute type specified to the directory service is not defined."),
                [19] = new KeyValuePair<int, string>(8239, "A constraint violation occurred."),
                [20] = new KeyValuePair<int, string>(8205, "The specified directory service attribute or value already exists."),
                [21] = new KeyValuePair<int, string>(8203, "The attribute syntax specified to the directory service is invalid."),
                [32] = new KeyValuePair<int, string>(8240, "There is no such object on the server."),
                [34] = new KeyValuePair<int, string>(8242, "An invalid dn syntax has been specified."),
                [49] = new KeyValuePair<int, string>(1326, "The user name or password is incorrect."),
                [50] = new KeyValuePair<int, string>(5, "Access is denied."),
                [51] = new KeyValuePair<int, string>(8206, "The server is busy."),
                [52] = new KeyValuePair<int, string>(8207, "The directory service is unavailable."),
                [53] = new KeyValuePair<int, string>(8245, "The server is unwilling to process the request."),
                [64] = new KeyValuePair<int, string>(8247, "A naming violation occurred."),
                [65] = new KeyValuePair<int, string>(8212, "An object class violation occurred."),
                [66] = new KeyValuePair<int, string>(8213, "The operation cannot be performed on a non-leaf object."),
                [68] = new KeyValuePair<int, string>(5010, "The object already exists."),
                [81] = new KeyValuePair<int, string>(8250, "The server is not operational."),
                [85] = new KeyValuePair<int, string>(1460, "This operation returned because the timeout period expired."),
                [91] = new KeyValuePair<int, string>(8250, "The server is not operational."),
            };
            if (!errors.TryGetValue(resultCode, out var error))
                error = new KeyValuePair<int, string>(8341, "A directory service error has occurred.");
            return new DirectoryServicesCOMException(error.Value, unchecked((int)0x80070000) | error.Key, resultCode, serverMessage);
        }
    }
}
