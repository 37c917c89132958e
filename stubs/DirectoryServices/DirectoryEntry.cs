// Stand-in for System.DirectoryServices.DirectoryEntry, DirectoryEntries, PropertyCollection and PropertyValueCollection
// (the members part 022 calls), over DirectoryServer.cs. As ADSI: the object is bound at first use; properties load all at
// once on first read ("*"), or by name through RefreshCache; Guid comes from objectGUID; Children.Add makes an
// object of the class given that CommitChanges adds (with its naming attribute and a new objectGUID, as the server sets them), and CommitChanges
// otherwise replaces the properties changed and the security descriptor if ObjectSecurity was changed.
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using Novell.Directory.Ldap;

namespace System.DirectoryServices
{
    public class DirectoryEntry : Component
    {
        private AdsPath _parsed;
        private string _distinguishedName;
        private string _newClass;
        private PropertyCollection _properties;
        private ActiveDirectorySecurity _security;

        public DirectoryEntry(string path)
        {
            Path = path;
        }

        private DirectoryEntry(string path, string distinguishedName, string newClass)
        {
            Path = path;
            _distinguishedName = distinguishedName;
            _newClass = newClass;
        }

        public string Path { get; }

        internal AdsPath Parsed => _parsed ?? (_parsed = AdsPath.Parse(Path));

        internal string DistinguishedName
        {
            get
            {
                if (_distinguishedName == null)
                {
                    using (DirectoryServer server = Open())
                        _distinguishedName = server.Resolve(Parsed);
                }
                return _distinguishedName;
            }
        }

        internal DirectoryServer Open() => DirectoryServer.Open(Parsed);

        public PropertyCollection Properties => _properties ?? (_properties = new PropertyCollection(this, _newClass != null));

        public DirectoryEntries Children => new DirectoryEntries(this);

        public string Name => DistinguishedName.Length == 0 ? "RootDSE" : Split(DistinguishedName)[0];

        public DirectoryEntry Parent => new DirectoryEntry(Parsed.For(Split(DistinguishedName)[1]));

        public string SchemaClassName => _newClass ?? (string)DirectoryServer.First(Load("structuralObjectClass"), "structuralObjectClass");

        public Guid Guid => Properties["objectGUID"].Count > 0 ? new Guid((byte[])Properties["objectGUID"][0]) : Guid.Empty;

        public ActiveDirectorySecurity ObjectSecurity
        {
            get
            {
                if (_security == null)
                {
                    object descriptor = _newClass != null ? null : DirectoryServer.First(Load("nTSecurityDescriptor"), "nTSecurityDescriptor");
                    _security = new ActiveDirectorySecurity(this, descriptor as byte[]);
                }
                return _security;
            }
        }

        public void RefreshCache(string[] propertyNames)
        {
            foreach (var loaded in Load(propertyNames))
                Properties.Fill(loaded.Key, loaded.Value);
        }

        public object InvokeGet(string propertyName)
        {
            PropertyValueCollection values = Properties[propertyName];
            if (values.Count == 0)
                throw new COMException("The directory property cannot be found in the cache.", unchecked((int)0x8000500D));
            return values.Count == 1 ? values[0] : values.Cast<object>().ToArray();
        }

        public void CommitChanges()
        {
            using (DirectoryServer server = Open())
            {
                if (_newClass != null)
                {
                    var all = Properties.Changed(true);
                    string[] naming = Name.Split(new[] { '=' }, 2);
                    if (!all.ContainsKey(naming[0]))
                        all[naming[0]] = new List<object> { naming[1].Replace("\\,", ",") };
                    if (!all.ContainsKey("objectGUID"))
                        all["objectGUID"] = new List<object> { Guid.NewGuid().ToByteArray() };
                    server.Add(DistinguishedName, all);
                    _newClass = null;
                }
                else
                    server.Modify(DistinguishedName, Properties.Changed(false));
                if (_security != null && _security.Modified)
                    server.Modify(DistinguishedName, new Dictionary<string, List<object>> { ["nTSecurityDescriptor"] = new List<object> { _security.GetBinaryForm() } });
            }
            _properties = null;
            _security = null;
        }

        public void DeleteTree()
        {
            using (DirectoryServer server = Open())
                server.DeleteTree(DistinguishedName);
        }

        internal Dictionary<string, List<object>> Load(params string[] propertyNames)
        {
            using (DirectoryServer server = Open())
                return server.Read(DistinguishedName, propertyNames);
        }

        internal DirectoryEntry Child(string name, string newClass) =>
            new DirectoryEntry(Parsed.For(name + "," + DistinguishedName), name + "," + DistinguishedName, newClass);

        /// <summary>A DN's first component and the rest.</summary>
        private static string[] Split(string distinguishedName)
        {
            for (int i = 0; i < distinguishedName.Length; i++)
            {
                if (distinguishedName[i] == '\\')
                    i++;
                else if (distinguishedName[i] == ',')
                    return new[] { distinguishedName.Substring(0, i), distinguishedName.Substring(i + 1) };
            }
            return new[] { distinguishedName, "" };
        }
    }

    public class DirectoryEntries : IEnumerable
    {
        private readonly DirectoryEntry _parent;

        internal DirectoryEntries(DirectoryEntry parent)
        {
            _parent = parent;
        }

        public DirectoryEntry Find(string name)
        {
            DirectoryEntry child = _parent.Child(name, null);
            child.Load("1.1");
            return child;
        }

        public DirectoryEntry Add(string name, string schemaClassName)
        {
            DirectoryEntry child = _parent.Child(name, schemaClassName);
            child.Properties["objectClass"].Add(schemaClassName);
            return child;
        }

        public IEnumerator GetEnumerator()
        {
            using (DirectoryServer server = _parent.Open())
            {
                return server.Search(_parent.DistinguishedName, LdapConnection.SCOPE_ONE, "(objectClass=*)", new[] { "1.1" }, 0, null)
                    .Select(child => new DirectoryEntry(_parent.Parsed.For(child.Key))).ToList().GetEnumerator();
            }
        }
    }

    public class PropertyCollection
    {
        private readonly DirectoryEntry _entry;
        private readonly Dictionary<string, PropertyValueCollection> _values = new Dictionary<string, PropertyValueCollection>(StringComparer.OrdinalIgnoreCase);
        private bool _loaded;

        internal PropertyCollection(DirectoryEntry entry, bool isNew)
        {
            _entry = entry;
            _loaded = isNew;
        }

        public PropertyValueCollection this[string propertyName]
        {
            get
            {
                LoadAll();
                if (!_values.TryGetValue(propertyName, out var values))
                    _values[propertyName] = values = new PropertyValueCollection();
                return values;
            }
        }

        public bool Contains(string propertyName)
        {
            LoadAll();
            return _values.TryGetValue(propertyName, out var values) && values.Count > 0;
        }

        internal void Fill(string propertyName, List<object> values)
        {
            var collection = new PropertyValueCollection();
            collection.Fill(values);
            _values[propertyName] = collection;
        }

        /// <summary>The properties changed since loading (all that have values, for an object not yet added).</summary>
        internal Dictionary<string, List<object>> Changed(bool all) =>
            _values.Where(p => all ? p.Value.Count > 0 : p.Value.Modified)
                .ToDictionary(p => p.Key, p => p.Value.Cast<object>().ToList(), StringComparer.OrdinalIgnoreCase);

        private void LoadAll()
        {
            if (_loaded)
                return;
            _loaded = true;
            foreach (var loaded in _entry.Load())
            {
                if (!_values.ContainsKey(loaded.Key))
                    Fill(loaded.Key, loaded.Value);
            }
        }
    }

    public class PropertyValueCollection : CollectionBase
    {
        internal bool Modified { get; private set; }

        /// <summary>
        /// This indexer only reads here, while the real PropertyValueCollection indexer can also
        /// replace the value at an index.
        /// </summary>
        public object this[int index] => InnerList[index];

        /// <summary>
        /// Value can only be read here, while the real class can also set it, where null clears the
        /// values, an array gives one value for each item and anything else becomes the single
        /// value.
        /// </summary>
        public object Value => Count == 0 ? null : Count == 1 ? InnerList[0] : InnerList.ToArray();

        public int Add(object value) => List.Add(value);

        public void CopyTo(object[] array, int index) => InnerList.CopyTo(array, index);

        internal void Fill(IEnumerable<object> values) => InnerList.AddRange(values.ToList());

        protected override void OnInsertComplete(int index, object value) => Modified = true;

        protected override void OnClearComplete() => Modified = true;
    }
}
